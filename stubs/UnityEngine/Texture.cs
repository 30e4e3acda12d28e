// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12 }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public TextureWrapMode wrapMode;
        public FilterMode filterMode = FilterMode.Bilinear;
        public int anisoLevel = 1;
        public float mipMapBias;
    }

    /// <summary>A picture's size only; pixels are not kept.</summary>
    public class Texture2D : Texture
    {
        public TextureFormat format = TextureFormat.RGBA32;

        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }

        public void Apply() { }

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
