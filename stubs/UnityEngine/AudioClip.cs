// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>A sound's length and format; samples are not kept.</summary>
    public class AudioClip : Object
    {
        public float length { get; internal set; }
        public int samples { get; internal set; }
        public int channels { get; internal set; } = 1;
        public int frequency { get; internal set; } = 44100;

        /// <summary>Reads a PCM .wav header: length = data bytes / (rate * channels * bytes per sample).</summary>
        internal static AudioClip LoadFile(string fullPath)
        {
            var clip = new AudioClip { name = Path.GetFileNameWithoutExtension(fullPath) };
            byte[] b = File.ReadAllBytes(fullPath);
            if (b.Length < 12 || b[0] != 'R' || b[1] != 'I' || b[2] != 'F' || b[3] != 'F') return clip;
            int rate = 0, chans = 0, bits = 0;
            long dataBytes = -1;
            int pos = 12;
            while (pos + 8 <= b.Length)
            {
                string id = System.Text.Encoding.ASCII.GetString(b, pos, 4);
                long size = BitConverter.ToUInt32(b, pos + 4);
                int body = pos + 8;
                if (id == "fmt " && body + 16 <= b.Length)
                {
                    chans = BitConverter.ToUInt16(b, body + 2);
                    rate = BitConverter.ToInt32(b, body + 4);
                    bits = BitConverter.ToUInt16(b, body + 14);
                }
                else if (id == "data")
                {
                    dataBytes = Math.Min(size, b.Length - body);
                    break;
                }
                // Chunks are padded to an even length, so a 7-byte chunk found at pos 12 moves pos
                // to 12 + 8 + 7 + 1 = 28, where the next chunk id is read.
                pos = (int)Math.Min(int.MaxValue, body + size + (size & 1));
            }
            if (rate > 0 && chans > 0 && bits > 0 && dataBytes >= 0)
            {
                int bytesPerSample = Math.Max(1, bits / 8);
                clip.channels = chans;
                clip.frequency = rate;
                clip.samples = (int)(dataBytes / (chans * bytesPerSample));
                clip.length = (float)(dataBytes / (double)(rate * chans * bytesPerSample));
            }
            return clip;
        }
    }
}
