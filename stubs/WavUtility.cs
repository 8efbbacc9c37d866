// Stand-in for the WavUtility helper: AudioClip to and from a 16-bit PCM WAV file.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class WavUtility
{
    public static byte[] FromAudioClip(AudioClip clip)
    {
        var data = new float[clip.samples * clip.channels];
        clip.GetData(data, 0);
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        int bytes = data.Length * 2;
        w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + bytes); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        w.Write(16); w.Write((short)1); w.Write((short)clip.channels); w.Write(clip.frequency);
        w.Write(clip.frequency * clip.channels * 2); w.Write((short)(clip.channels * 2)); w.Write((short)16);
        w.Write(Encoding.ASCII.GetBytes("data")); w.Write(bytes);
        foreach (var f in data) w.Write((short)Math.Clamp(Math.Round(f * 32768f), -32768, 32767));
        return ms.ToArray();
    }

    public static AudioClip ToAudioClip(byte[] bytes, int offset, string name)
    {
        int channels = 1, frequency = 44100, pos = offset + 12;
        while (pos + 8 <= bytes.Length)
        {
            string id = Encoding.ASCII.GetString(bytes, pos, 4);
            int size = BitConverter.ToInt32(bytes, pos + 4);
            pos += 8;
            if (id == "fmt ")
            {
                channels = BitConverter.ToInt16(bytes, pos + 2);
                frequency = BitConverter.ToInt32(bytes, pos + 4);
            }
            else if (id == "data")
            {
                size = Math.Min(size, bytes.Length - pos);
                var data = new float[size / 2];
                for (int i = 0; i < data.Length; i++) data[i] = BitConverter.ToInt16(bytes, pos + i * 2) / 32768f;
                var clip = AudioClip.Create(name, data.Length / channels, channels, frequency, false);
                clip.SetData(data, 0);
                return clip;
            }
            pos += size + (size & 1);
        }
        throw new InvalidDataException("WAV has no data chunk");
    }
}
