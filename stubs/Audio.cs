// Stand-in for Unity's AudioClip (samples in a float array) and Microphone.
using System;
using System.IO;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float[] data;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency,
                data = new float[lengthSamples * channels] };

        public bool GetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            Array.Copy(this.data, start, data, 0, Math.Min(data.Length, this.data.Length - start));
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            Array.Copy(data, 0, this.data, start, Math.Min(data.Length, this.data.Length - start));
            return true;
        }
    }

    // Device stand-in for the phone microphone: the recording is the 16-bit PCM WAV named by
    // FARM_MIC, mixed to mono and taken sample by sample; silence without it.
    public static class Microphone
    {
        /// <summary>
        /// The whole clip is filled at once, and loop and deviceName are not used, whereas Unity's
        /// Microphone.Start records from the device as time passes. End is a no-op here.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            var clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            var path = Environment.GetEnvironmentVariable("FARM_MIC");
            if (string.IsNullOrEmpty(path)) return clip;
            var wav = WavUtility.ToAudioClip(File.ReadAllBytes(path), 0, "mic");
            var src = new float[wav.samples * wav.channels];
            wav.GetData(src, 0);
            var mono = new float[Math.Min(wav.samples, clip.samples)];
            for (int i = 0; i < mono.Length; i++)
            {
                for (int c = 0; c < wav.channels; c++) mono[i] += src[i * wav.channels + c];
                mono[i] /= wav.channels;
            }
            clip.SetData(mono, 0);
            return clip;
        }

        public static void End(string deviceName) { }
    }
}
