// The start: loads scene 0 and plays the scenes from commands read one a line from standard input, running at
// least one frame after each (click, type, slide, drag, scroll, wait, show, quit; see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// FARM_WEB is set from WebService.Start only when it is unset, so a value given in the
    /// environment is kept and no local service is started.
    /// </summary>
    public static void Main()
    {
        if (Environment.GetEnvironmentVariable("FARM_WEB") == null)
            Environment.SetEnvironmentVariable("FARM_WEB", WebService.Start());
        Run();
    }

    public static void Run()
    {
        // Invariant culture keeps int.Parse and Show's 0.00 slider format on a dot decimal point,
        // whatever the machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        Engine.Load(0);
        Engine.Run(0.1f);
        string line;
        // Input stops at end of stream or at a quit line, and blank lines are skipped without
        // running a frame.
        while ((line = Console.In.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim() == "") continue;
            Execute(line.Trim());
            if (Engine.Frame()) Engine.Run(0.1f);
        }
    }

    static void Execute(string line)
    {
        // Empty entries are dropped, so repeated spaces are harmless. A missing argument or a bad
        // number becomes an IndexOutOfRangeException or FormatException, which the filtered catch
        // prints.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string name = words.Length > 1 ? words[1] : "";
        float Arg(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        try
        {
            switch (words[0])
            {
                case "click": Click(name, words.Length > 2 ? int.Parse(words[2]) : (int?)null); break;
                case "type":
                    // The text is the rest of the line after the name, searched from index 5 to
                    // pass over type and its space, so inner spaces survive: type 初姓名 a  b sets
                    // the field to a  b.
                    var rest = line.Substring(line.IndexOf(name, 5) + name.Length);
                    Find<TMP_InputField>(name).text = rest.StartsWith(" ") ? rest.Substring(1) : rest;
                    break;
                case "slide": Find<Slider>(name).value = Arg(2); break;
                case "drag":
                    var target = Find<Transform>(name).gameObject;
                    // Only the handlers on the target itself are called, in begin, drag, end
                    // order. They share one event whose delta, and from OnDrag on its position,
                    // are the given x and y.
                    var e = new PointerEventData { delta = new Vector2(Arg(2), Arg(3)) };
                    foreach (var h in target.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(e);
                    e.position = e.delta;
                    foreach (var h in target.GetComponents<IDragHandler>()) h.OnDrag(e);
                    foreach (var h in target.GetComponents<IEndDragHandler>()) h.OnEndDrag(e);
                    break;
                case "scroll":
                    var scroll = Find<ScrollRect>(name);
                    scroll.velocity = new Vector2(0, Arg(2));
                    scroll.normalizedPosition = new Vector2(scroll.normalizedPosition.x, Arg(3));
                    break;
                case "wait": Engine.Run(Arg(1)); break;
                case "show": Show(); break;
                default: Console.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is KeyNotFoundException)
        {
            // Expected input errors, such as Find's KeyNotFoundException, only print their
            // message. Anything else goes to Debug.LogException, including an exception thrown
            // inside a method that click invoked by reflection.
            Console.WriteLine(e.Message);
        }
        catch (Exception e) { Debug.LogException(e); }
    }

    /// <summary>
    /// A trailing #k picks the k-th match, counting from 1, among matches that carry T only. A
    /// match has the exact name or an Engine path ending in /name, so 顯示錄音/時間 tells apart the two
    /// objects named 時間.
    /// </summary>
    static T Find<T>(string name) where T : class
    {
        int k = 1;
        if (name.Contains('#')) { k = int.Parse(name.Substring(name.LastIndexOf('#') + 1)); name = name.Substring(0, name.LastIndexOf('#')); }
        var found = Engine.All(true).Where(g => g.name == name || Engine.PathOf(g).EndsWith("/" + name))
            .Select(g => g.GetComponent<T>()).Where(c => c != null).Skip(k - 1).FirstOrDefault();
        return found ?? throw new KeyNotFoundException($"no active {typeof(T).Name} named {name}");
    }

    /// <summary>
    /// A Button wins, and a non-interactable one is only reported. Otherwise the first
    /// MonoBehaviour with a public instance method of that name is called; the method must take no
    /// parameters, or one int when a number is given. For example, click 欄位刪除 2 runs 欄位刪除(2).
    /// </summary>
    static void Click(string name, int? number)
    {
        Button button = null;
        try { button = Find<Button>(name); } catch (KeyNotFoundException) { }
        if (button != null)
        {
            if (button.interactable) button.onClick.Invoke();
            else Console.WriteLine($"{name} is not interactable");
            return;
        }
        foreach (var script in Engine.All(true).SelectMany(g => g.GetComponents<MonoBehaviour>()))
        {
            var method = script.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public, null,
                number == null ? Type.EmptyTypes : new[] { typeof(int) }, null);
            if (method == null) continue;
            method.Invoke(script, number == null ? null : new object[] { number.Value });
            return;
        }
        Console.WriteLine($"no active button or public method named {name}");
    }

    static void Show()
    {
        foreach (var g in Engine.All(true))
        {
            var parts = new List<string> { new string(' ', 2 * (Engine.PathOf(g).Count(c => c == '/'))) + g.name };
            if (g.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI t && t.text != "") parts.Add($"\"{t.text.Replace("\n", "\\n")}\"");
            if (g.GetComponent<TMP_InputField>() is TMP_InputField i) parts.Add($"[input \"{i.text}\"]");
            if (g.GetComponent<Slider>() is Slider s) parts.Add($"[slider {s.value:0.00}]");
            // A RawImage with a texture shows the texture's pixel size; otherwise an Image shows
            // its RectTransform's sizeDelta.
            if (g.GetComponent<RawImage>() is RawImage r && r.texture != null) parts.Add($"[image {r.texture.width}x{r.texture.height}]");
            else if (g.GetComponent<Graphic>() is Image im) parts.Add($"[image {im.rectTransform.sizeDelta.x}x{im.rectTransform.sizeDelta.y}]");
            if (g.GetComponent<Selectable>() is Selectable b && !b.interactable) parts.Add("[not interactable]");
            Console.WriteLine(string.Join(" ", parts));
        }
    }
}
