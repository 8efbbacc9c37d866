// What every test shares: a fresh data folder and phone, the replacement web service, and the start's commands.
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using SkiaSharp;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public abstract class Farm : IDisposable
{
    static readonly string web = WebService.Start();
    protected readonly string data = Path.Combine(Path.GetTempPath(), "farm-" + Guid.NewGuid().ToString("N"));
    protected static readonly string Today = DateTime.Today.ToString("yyyyMMdd");
    protected static readonly string[] NewUser =
        { "click 註冊", "type 初姓名 王小明", "type 初電話 0912345678", "type 初地址 臺南市東區", "click 輸入確認" };

    protected Farm()
    {
        Environment.SetEnvironmentVariable("FARM_DATA", data);
        Environment.SetEnvironmentVariable("FARM_WEB", web);
        foreach (var n in new[] { "FARM_GOOGLE_ACCOUNT", "FARM_CAMERA", "FARM_MIC", "FARM_LOCATION", "FARM_DENY" }) Environment.SetEnvironmentVariable(n, null);
        Engine.Errors.Clear();
    }

    public void Dispose()
    {
        if (Directory.Exists(data)) Directory.Delete(data, true);
    }

    // Starts the app (a restart: its statics begin anew) and types these lines; returns what it printed.
    protected static string Run(params string[] lines)
    {
        Main.Global.回貼 = false;
        var output = new StringWriter();
        var (input, console) = (Console.In, Console.Out);
        Console.SetIn(new StringReader(string.Join("\n", lines) + "\n"));
        Console.SetOut(output);
        try { Host.Run(); }
        finally { Console.SetIn(input); Console.SetOut(console); }
        return output.ToString();
    }

    // The screen that the last `show` printed.
    protected static string Shown(string output) => output.Substring(output.LastIndexOf("Canvas\n"));

    protected static string MainDb { get { SQL_CommString.SQL_連線字串_正式_SQL(); return SQL_Module.ConString; } }

    protected static DataTable Sql(string connection, string query, params object[] values)
    {
        var adapter = new SqlDataAdapter(query, connection);
        for (int i = 0; i < values.Length; i++) adapter.SelectCommand.Parameters.AddWithValue("@p" + i, values[i]);
        var ds = new DataSet();
        adapter.Fill(ds);
        return ds.Tables[0];
    }

    protected static string Db(string name) => "database=" + name;

    // A JPEG of w×h, left half red and right half blue, with the Exif orientation tag when given.
    protected string Photo(string name, int w, int h, int orientation = 0)
    {
        using var bitmap = new SKBitmap(w, h);
        using (var canvas = new SKCanvas(bitmap))
        {
            canvas.Clear(SKColors.Blue);
            canvas.DrawRect(0, 0, w / 2, h, new SKPaint { Color = SKColors.Red });
        }
        var jpeg = bitmap.Encode(SKEncodedImageFormat.Jpeg, 95).ToArray();
        byte[] exif = { 0xFF, 0xE1, 0, 34, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0, (byte)'M', (byte)'M', 0, 42, 0, 0, 0, 8,
            0, 1, 0x01, 0x12, 0, 3, 0, 0, 0, 1, 0, (byte)orientation, 0, 0, 0, 0, 0, 0 };
        if (orientation > 0) jpeg = jpeg.Take(2).Concat(exif).Concat(jpeg.Skip(2)).ToArray();
        Directory.CreateDirectory(data);
        var path = Path.Combine(data, name);
        File.WriteAllBytes(path, jpeg);
        return path;
    }

    // A 16-bit mono WAV of a 440 Hz tone, for the microphone.
    protected string Voice(int seconds)
    {
        var clip = AudioClip.Create("voice", 44100 * seconds, 1, 44100, false);
        clip.SetData(Enumerable.Range(0, clip.samples).Select(i => 0.3f * (float)Math.Sin(i * 2 * Math.PI * 440 / 44100)).ToArray(), 0);
        var path = Path.Combine(data, "voice.wav");
        Directory.CreateDirectory(data);
        File.WriteAllBytes(path, WavUtility.FromAudioClip(clip));
        return path;
    }
}
