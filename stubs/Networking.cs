// Stand-in for UnityEngine.Networking: requests go out for real over HTTP, finished before SendWebRequest returns so
// runs are repeatable. FARM_WEB (e.g. http://127.0.0.1:5080) replaces the scheme and host of https addresses, so
// the outside services are answered by the replacement in stubs/web; file:// reads the file.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        /// <summary>
        /// Requests give up after ten seconds, whereas Unity's UnityWebRequest has no timeout
        /// unless timeout is set.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly string url;
        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; private set; }

        internal UnityWebRequest(string url, DownloadHandler handler) { this.url = url; downloadHandler = handler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, new DownloadHandler());

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            byte[] body = null;
            try
            {
                if (url.StartsWith("file://")) body = File.ReadAllBytes(url.Substring(7));
                else
                {
                    var web = Environment.GetEnvironmentVariable("FARM_WEB");
                    var uri = new Uri(url);
                    var target = web != null && uri.Scheme == "https" ? web.TrimEnd('/') + uri.PathAndQuery : url;
                    using var response = client.Send(new HttpRequestMessage(HttpMethod.Get, target));
                    body = response.Content.ReadAsByteArrayAsync().Result;
                    if (!response.IsSuccessStatusCode) { result = Result.ProtocolError; error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase; }
                }
            }
            catch (Exception e) { result = Result.ConnectionError; error = e.Message; }
            // Body text is filled only on success here, whereas Unity also keeps the response body
            // of an HTTP error status in downloadHandler.text.
            if (result == Result.InProgress)
            {
                result = Result.Success;
                downloadHandler.text = Encoding.UTF8.GetString(body);
                if (downloadHandler is DownloadHandlerTexture t)
                {
                    t.texture = new Texture2D(2, 2);
                    if (!t.texture.LoadImage(body)) { result = Result.DataProcessingError; error = "Failed to decode the texture"; }
                }
            }
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, new DownloadHandlerTexture());
    }
}
