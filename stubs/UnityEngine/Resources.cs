// Stand-in for the Unity engine: Resources and the assets it loads. Every folder named Resources
// under Application.dataPath is searched; text files give a TextAsset, images, sounds and fonts give
// blank placeholders (the size or length of images and sounds read from the file), and prefabs come
// from the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();
        static readonly string[] s_text = { ".txt", ".bytes", ".csv", ".json", ".xml", ".byte" };
        static readonly string[] s_images = { ".png", ".jpg", ".jpeg" };
        static readonly string[] s_sounds = { ".wav", ".mp3", ".ogg" };
        static readonly string[] s_fonts = { ".ttf", ".otf" };

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                if (!s_loaded.TryGetValue(path, out Object prefab) || prefab == null)
                {
                    prefab = Engine.PrefabSource?.Invoke(path);
                    if (prefab != null) s_loaded[path] = prefab;
                }
                if (prefab != null) return prefab;
            }
            string file = Find(path, type);
            if (file == null) return null;
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Object asset;
            if (Array.IndexOf(s_images, ext) >= 0) asset = Texture2D.FromFile(file);
            else if (Array.IndexOf(s_sounds, ext) >= 0) asset = AudioClip.FromFile(file);
            else if (Array.IndexOf(s_fonts, ext) >= 0) asset = new Font();
            else asset = new TextAsset(File.ReadAllBytes(file));
            asset.name = Path.GetFileNameWithoutExtension(file);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        static string Find(string path, Type type)
        {
            string[] exts = type == typeof(TextAsset) ? s_text
                : typeof(Texture).IsAssignableFrom(type) ? s_images
                : type == typeof(AudioClip) ? s_sounds : type == typeof(Font) ? s_fonts : null;
            if (!Directory.Exists(Application.dataPath)) return null;
            foreach (string dir in Directory.GetDirectories(Application.dataPath, "Resources", SearchOption.AllDirectories))
            {
                string full = Path.Combine(dir, path);
                string folder = Path.GetDirectoryName(full);
                if (!Directory.Exists(folder)) continue;
                foreach (string f in Directory.GetFiles(folder, Path.GetFileName(full) + ".*"))
                {
                    string ext = Path.GetExtension(f).ToLowerInvariant();
                    if (Path.GetFileNameWithoutExtension(f) != Path.GetFileName(full) || ext == ".meta") continue;
                    if (exts == null || Array.IndexOf(exts, ext) >= 0) return f;
                }
            }
            return null;
        }

        public static void UnloadUnusedAssets() { }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset(byte[] bytes) { m_bytes = bytes; }
        public byte[] bytes { get { return m_bytes; } }
        public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
    }

    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    // A blank texture: only its size is known.
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        internal static Texture2D FromFile(string file)
        {
            byte[] b = File.ReadAllBytes(file);
            bool png = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
            return png ? new Texture2D(BigEndian(b, 16), BigEndian(b, 20)) : new Texture2D(0, 0);
        }
        static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public int antiAliasing { get; set; } = 1;
    }

    // A silent clip: only its length is known, read from a WAV file's header.
    public class AudioClip : Object
    {
        public float length { get; private set; }

        internal static AudioClip FromFile(string file)
        {
            byte[] b = File.ReadAllBytes(file);
            var clip = new AudioClip();
            if (b.Length < 44 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF") return clip;
            int byteRate = BitConverter.ToInt32(b, 28);
            for (int at = 12; at + 8 <= b.Length; at += 8 + BitConverter.ToInt32(b, at + 4))
                if (Encoding.ASCII.GetString(b, at, 4) == "data" && byteRate > 0)
                    clip.length = BitConverter.ToInt32(b, at + 4) / (float)byteRate;
            return clip;
        }
    }

    // A font with no glyphs: every character is as wide as the font size.
    public class Font : Object
    {
        public void RequestCharactersInTexture(string characters, int size) { }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            info = new CharacterInfo { advance = size };
            return true;
        }
    }

    public struct CharacterInfo
    {
        public int advance;
    }
}
