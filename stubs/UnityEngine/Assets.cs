// A stand-in for the Unity engine (not Unity itself): assets (textures, sprites, text, clips, materials),
// Resources reading the project's Resources folder, and PlayerPrefs kept in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { DXT1 = 10 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        // Reads the size from a PNG or JPEG header; the pixels are not decoded.
        public bool LoadImage(byte[] data)
        {
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = BigEndian(data, 16);
                height = BigEndian(data, 20);
                return true;
            }
            for (int i = 2; data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length;)
            {
                if (data[i] != 0xFF)
                    return false;
                int marker = data[i + 1], length = (data[i + 2] << 8) | data[i + 3];
                if (marker >= 0xC0 && marker <= 0xC3)
                {
                    height = (data[i + 5] << 8) | data[i + 6];
                    width = (data[i + 7] << 8) | data[i + 8];
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }

        static int BigEndian(byte[] d, int at) { return (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3]; }
    }

    public sealed class Sprite : Object
    {
        public Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// pivot and pixelsPerUnit are dropped here, unlike Unity, where the sprite keeps both and
        /// sizes its bounds from them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name yields a new shader, even one that no project defines, while Unity's
        /// Shader.Find returns null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name) { return Animator.StringToHash(name); }
    }

    public class Material : Object
    {
        readonly Dictionary<int, object> properties = new Dictionary<int, object>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; name = source.name; properties = new Dictionary<int, object>(source.properties); }

        public Shader shader;

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        object Get(int id, object fallback) { object v; return properties.TryGetValue(id, out v) ? v : fallback; }

        public Color GetColor(string name) { return (Color)Get(Shader.PropertyToID(name), Color.white); }
        public void SetColor(string name, Color value) { properties[Shader.PropertyToID(name)] = value; }
        public void SetColor(int id, Color value) { properties[id] = value; }
        public void SetTexture(string name, Texture value) { properties[Shader.PropertyToID(name)] = value; }
        public void SetTexture(int id, Texture value) { properties[id] = value; }
        public Vector2 GetTextureScale(string name) { return (Vector2)Get(Shader.PropertyToID(name + "_ST_scale"), Vector2.one); }
        public void SetTextureOffset(string name, Vector2 value) { properties[Shader.PropertyToID(name + "_ST_offset")] = value; }
        public void SetTextureOffset(int id, Vector2 value) { properties[id] = value; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>The project's Resources folder: Resources beside the program.</summary>
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir))
                return null;
            foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f))
            {
                string key = file + "|" + type.Name;
                Object asset;
                if (!loaded.TryGetValue(key, out asset) || !asset)
                    asset = loaded[key] = Read(file, type);
                if (asset != null && type.IsInstanceOfType(asset))
                    return asset;
            }
            return null;
        }

        static Object Read(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png":
                case ".jpg":
                    var tex = new Texture2D(2, 2) { name = name };
                    if (!tex.LoadImage(File.ReadAllBytes(file)))
                        return null;
                    if (type == typeof(Texture2D) || type == typeof(Texture))
                        return tex;
                    return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                case ".mat":
                    return new Material((Shader)null) { name = name };
                case ".wav":
                    byte[] wav = File.ReadAllBytes(file);
                    int rate = BitConverter.ToInt32(wav, 24), bytesPerSample = BitConverter.ToInt16(wav, 32);
                    return AudioClip.Create(name, (wav.Length - 44) / Math.Max(1, bytesPerSample), 1, Math.Max(1, rate), false);
                default:
                    return new TextAsset(File.ReadAllText(file, Encoding.UTF8)) { name = name };
            }
        }

        /// <summary>
        /// Nothing is freed and the loaded cache keeps every asset, unlike Unity, which unloads
        /// assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        internal static void Load()
        {
            values.Clear();
            if (!File.Exists(FilePath))
                return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0)
                    values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
            }
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int v;
            return values.ContainsKey(key) && int.TryParse(values[key], out v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return values.TryGetValue(key, out v) ? v : defaultValue;
        }

        /// <summary>
        /// Each setter rewrites the whole file at once, while Unity keeps changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { values[key] = value.ToString(); Save(); }
        public static void SetString(string key, string value) { values[key] = value; Save(); }
        public static void DeleteKey(string key) { values.Remove(key); Save(); }
    }
}
