// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>Assets from the Resources folder next to the assemblies, by path without extension:
    /// .prefab (a layout, not live), .txt (TextAsset), .png (Texture2D), .wav (AudioClip), tried in that order.
    /// Each asset is loaded once and then shared.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] extensions = { ".prefab", ".txt", ".png", ".wav" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (string extension in extensions)
            {
                Object asset = LoadFile(path, extension);
                if (asset != null && systemTypeInstance.IsInstanceOfType(asset)) return asset;
            }
            return null;
        }

        static Object LoadFile(string path, string extension)
        {
            string key = path + extension;
            if (cache.TryGetValue(key, out Object cached)) return cached;
            string file = Path.Combine(Engine.DataPath("Resources"), key);
            if (!File.Exists(file)) return null;
            Object asset;
            switch (extension)
            {
                case ".prefab":
                    List<GameObject> roots = Layout.Load(file);
                    if (roots.Count != 1) throw new FormatException(file + ": a prefab has exactly one root object");
                    asset = roots[0];
                    break;
                case ".txt": asset = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllText(file)); break;
                case ".png": asset = Texture2D.LoadFile(file); break;
                default: asset = AudioClip.LoadFile(file); break;
            }
            cache[key] = asset;
            return asset;
        }

        internal static void ClearCache() { cache.Clear(); }
    }
}
