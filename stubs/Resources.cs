// Stand-in for UnityEngine.Resources and TextAsset (Unity engine): assets read from a folder on disk
// (Resources.Root); text files become TextAssets, .png files blank placeholder sprites. Not the real engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        string content = "";
        byte[] data = new byte[0];

        public TextAsset() { }

        public TextAsset(string text)
        {
            content = text ?? "";
            data = Encoding.UTF8.GetBytes(content);
        }

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            data = bytes;
            content = Encoding.UTF8.GetString(bytes);
            if (content.Length > 0 && content[0] == '\uFEFF') content = content.Substring(1);
        }

        public string text => content;
        public byte[] bytes => data;

        // As in Unity, a TextAsset prints as its text.
        public override string ToString() => content;
    }

    public static class Resources
    {
        static readonly string[] extensions = { ".xml", ".txt", ".bytes", ".png" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static string Root { get; set; } = "Resources";

        internal static void ClearCache() => cache.Clear();

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        // Root/path + .xml, .txt, .bytes or .png; null when nothing there has the asked type.
        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (var ext in extensions)
            {
                string file = Path.Combine(Root, path + ext);
                if (!File.Exists(file)) continue;
                string key = Path.GetFullPath(file) + "|" + systemTypeInstance.FullName;
                if (cache.TryGetValue(key, out var hit) && !hit.destroyed) return hit;
                var asset = Make(file, ext, systemTypeInstance);
                if (asset is null) continue;
                cache[key] = asset;
                return asset;
            }
            return null;
        }

        static Object Make(string file, string ext, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (ext != ".png")
                return type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(name, File.ReadAllBytes(file)) : null;
            var texture = new Texture2D();
            texture.name = name;
            texture.LoadImage(File.ReadAllBytes(file));
            // Any .png loads as a Sprite here. Unity gives a Sprite only for a texture imported as
            // one.
            if (type.IsAssignableFrom(typeof(Sprite)))
            {
                return new Sprite { texture = texture, name = name };
            }
            return type.IsAssignableFrom(typeof(Texture2D)) ? texture : null;
        }
    }
}
