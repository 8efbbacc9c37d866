// Stand-in for the NativeGallery plug-in (the phone's gallery, a device): the picked file's path
// is the next line of standard input; an empty line or end of input cancels.
using System;

public class NativeGallery
{
    public enum Permission { Denied, Granted, ShouldAsk }
    public delegate void MediaPickCallback(string path);

    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        string line = Console.In.ReadLine()?.Trim();
        callback(string.IsNullOrEmpty(line) ? null : line);
        return Permission.Granted;
    }
}
