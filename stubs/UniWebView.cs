// Stand-in for the UniWebView plug-in: there is no browser here, so showing a page prints its address and frame.
using System;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    string url;
    public Rect Frame { get; set; }
    public void Load(string url) => this.url = url;
    public void Show() => Console.WriteLine($"UniWebView {url} frame ({Frame.x}, {Frame.y}, {Frame.width}, {Frame.height})");
}
