// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
using System;
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    /// <summary>A picture's size only; pixels are not kept.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Reads the size from a PNG file's IHDR; name is the file name without extension.</summary>
        internal static Texture2D LoadFile(string fullPath)
        {
            int w = 0, h = 0;
            using (var s = File.OpenRead(fullPath))
            {
                var header = new byte[24];
                if (s.Read(header, 0, 24) == 24 && header[12] == 'I' && header[13] == 'H' && header[14] == 'D' && header[15] == 'R')
                {
                    w = (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19];
                    h = (header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23];
                }
            }
            return new Texture2D(w, h) { name = Path.GetFileNameWithoutExtension(fullPath) };
        }
    }
}
