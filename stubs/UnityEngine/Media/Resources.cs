// Stand-in for the Unity engine (Resources, ResourceRequest, TextAsset): written from the scripts' calls and Unity's public documentation. Assets come from Engine.ResourcesPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public byte[] bytes => (byte[])m_bytes.Clone();
        public string text => Resources.Utf8(m_bytes);
        public override string ToString() => text;
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        readonly int frame = Time.frameCount;
        readonly Object m_asset;
        internal ResourceRequest(Object asset) { m_asset = asset; }
        // Done from the frame after the request.
        public override bool isDone { get { bool d = Time.frameCount > frame; if (d) InvokeCompleted(); return d; } }
        public override float progress => isDone ? 1f : 0f;
        public Object asset => isDone ? m_asset : null;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly string[] textExt = { "", ".json", ".txt", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };
        static readonly string[] audioExt = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };
        static readonly string[] imageExt = { ".png", ".jpg", ".jpeg" };

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(Engine.ResourcesPath)) return null;
            string dir = Path.Combine(Engine.ResourcesPath, Path.GetDirectoryName(path) ?? "");
            string file = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            var files = Directory.GetFiles(dir, file + "*");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (var f in files)
            {
                string name = Path.GetFileName(f), ext = Path.GetExtension(f).ToLowerInvariant();
                if (name != file && name != file + Path.GetExtension(f)) continue;
                if (ext == ".meta") continue;
                Type kind = Array.IndexOf(audioExt, ext) >= 0 ? typeof(AudioClip)
                    : Array.IndexOf(imageExt, ext) >= 0 ? (systemTypeInstance == typeof(Sprite) ? typeof(Sprite) : typeof(Texture2D))
                    : Array.IndexOf(textExt, ext) >= 0 ? typeof(TextAsset) : null;
                if (kind == null || !systemTypeInstance.IsAssignableFrom(kind)) continue;
                string key = kind.Name + ":" + Path.GetFullPath(f);
                if (loaded.TryGetValue(key, out var a) && a) return a;
                return loaded[key] = Read(f, kind);
            }
            return null;
        }

        static Object Read(string file, Type kind)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (kind == typeof(AudioClip)) return AudioClip.FromFile(file);
            if (kind == typeof(TextAsset)) return new TextAsset(File.ReadAllBytes(file)) { name = name };
            var tex = new Texture2D(1, 1) { name = name };
            tex.LoadImage(File.ReadAllBytes(file));
            if (kind == typeof(Texture2D)) return tex;
            var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>
        /// The asset is read synchronously here, and only isDone is held back a frame; Unity's
        /// LoadAsync reads the asset in the background.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest(Load(path));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest(Load<T>(path));

        public static void UnloadAsset(Object assetToUnload)
        {
            // This only drops the asset from the cache, so the next Load reads the file into a new
            // object and leaves the old one as it is; Unity's UnloadAsset frees the asset's data
            // from memory.
            foreach (var kv in loaded) if (ReferenceEquals(kv.Value, assetToUnload)) { loaded.Remove(kv.Key); break; }
        }

        // UTF-8 text without a leading byte order mark.
        internal static string Utf8(byte[] b)
        {
            if (b == null) return null;
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }
    }
}
