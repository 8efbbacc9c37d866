// Stand-in for Unity's Color, Texture, Texture2D and WebCamTexture: pixels kept in an array
// (rows bottom-up as Unity keeps them), images decoded and encoded with SkiaSharp.
using System;
using System.IO;
using SkiaSharp;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color32(Color c) => new Color32(B(c.r), B(c.g), B(c.b), B(c.a));
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        static byte B(float v) => (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color32[] px;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height; format = textureFormat;
            px = new Color32[width * height];
        }

        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color c00 = At(x0, y0), c10 = At(x0 + 1, y0), c01 = At(x0, y0 + 1), c11 = At(x0 + 1, y0 + 1);
            Color Mix(Color p, Color q, float t) =>
                new Color(p.r + (q.r - p.r) * t, p.g + (q.g - p.g) * t, p.b + (q.b - p.b) * t, p.a + (q.a - p.a) * t);
            return Mix(Mix(c00, c10, fx), Mix(c01, c11, fx), fy);
        }

        /// <summary>
        /// Out-of-range coordinates clamp to the edge, like Unity's Clamp wrap mode; under Unity's
        /// default, Repeat, they would wrap around.
        /// </summary>
        Color At(int x, int y) => px[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];

        public Color32[] GetPixels32() => (Color32[])px.Clone();
        public void SetPixels32(Color32[] colors) => Array.Copy(colors, px, px.Length);
        public void SetPixels(Color[] colors) { for (int i = 0; i < px.Length; i++) px[i] = colors[i]; }
        /// <summary>
        /// Empty: pixel writes take effect at once, where Unity needs Apply to upload them to the
        /// GPU.
        /// </summary>
        public void Apply() { }

        public bool LoadImage(byte[] data)
        {
            using var codec = SKCodec.Create(new MemoryStream(data));
            if (codec == null) return false;
            var info = codec.Info.WithColorType(SKColorType.Rgba8888).WithAlphaType(SKAlphaType.Unpremul);
            using var bmp = SKBitmap.Decode(codec, info);
            if (bmp == null) return false;
            width = bmp.Width; height = bmp.Height;
            px = new Color32[width * height];
            var bytes = bmp.Bytes;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int s = y * bmp.RowBytes + x * 4;
                    px[(height - 1 - y) * width + x] = new Color32(bytes[s], bytes[s + 1], bytes[s + 2], bytes[s + 3]);
                }
            return true;
        }

        public byte[] EncodeToJPG()
        {
            var bytes = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var c = px[(height - 1 - y) * width + x];
                    int d = (y * width + x) * 4;
                    bytes[d] = c.r; bytes[d + 1] = c.g; bytes[d + 2] = c.b; bytes[d + 3] = 255;
                }
            var info = new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Opaque);
            using var img = SKImage.FromPixelCopy(info, bytes);
            using var enc = img.Encode(SKEncodedImageFormat.Jpeg, 75);
            return enc.ToArray();
        }

        internal Color[] Pixels() => Array.ConvertAll(px, c => (Color)c);
    }

    public struct WebCamDevice
    {
        public string name { get; init; }
    }

    // Device stand-in for the phone camera: each frame is the image file named by FARM_CAMERA
    // (read at Play); without it, a black frame of the requested size.
    public class WebCamTexture : Texture
    {
        /// <summary>
        /// A fixed single device named Camera, where Unity lists the device's actual cameras.
        /// </summary>
        public static WebCamDevice[] devices => new[] { new WebCamDevice { name = "Camera" } };
        Texture2D frame;

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            // The requested size is reported at once; Unity's WebCamTexture reports 16 by 16 until
            // the camera delivers a frame.
            width = requestedWidth; height = requestedHeight;
        }

        public void Play()
        {
            frame = new Texture2D(width, height);
            var path = Environment.GetEnvironmentVariable("FARM_CAMERA");
            if (!string.IsNullOrEmpty(path)) frame.LoadImage(File.ReadAllBytes(path));
            width = frame.width; height = frame.height;
        }

        public void Stop() { }
        public Color[] GetPixels() => frame.Pixels();
    }
}
