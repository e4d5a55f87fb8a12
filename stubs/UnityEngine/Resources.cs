// Stand-in for Unity's UnityEngine.Resources and the asset types (TextAsset, Sprite, AudioClip, Font,
// Texture/Texture2D/RenderTexture, Material, AssetBundle...): assets under a folder (a setting; by
// default src/Assets/Resources), names case-insensitive; text files as TextAssets; prefabs as the start
// declared them, else blank placeholders; art and sound as blank assets. Texture2D.EncodeToPNG writes
// a real PNG of its (blank) pixels.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static string folder;
        static Dictionary<string, string> index; // "dir/name" lower-case, no extension → file
        static readonly Dictionary<string, Func<GameObject>> prefabDecls = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly HashSet<string> written = new HashSet<string>(); // roots that are not placeholders
        static readonly string[] textExt = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".md" };

        /// <summary>The Resources folder (a setting). Default: the nearest src/Assets/Resources
        /// walking up from the current directory or the program's.</summary>
        public static string Folder
        {
            get => folder ??= FindDefault();
            set { folder = value; index = null; cache.Clear(); }
        }

        static string FindDefault()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string p = Path.Combine(d.FullName, "src", "Assets", "Resources");
                    if (Directory.Exists(p)) return p;
                    if (d.Name == "Resources" && d.Parent?.Name == "Assets") return d.FullName;
                }
            return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
        }

        static string Key(string path) => (path ?? "").Replace('\\', '/').Trim('/').ToLowerInvariant();

        static Dictionary<string, string> Index()
        {
            if (index != null) return index;
            index = new Dictionary<string, string>();
            if (Directory.Exists(Folder))
                foreach (string f in Directory.EnumerateFiles(Folder, "*", SearchOption.AllDirectories).OrderBy(f => f))
                {
                    if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                    string rel = Path.GetRelativePath(Folder, f);
                    string key = Key(Path.Combine(Path.GetDirectoryName(rel) ?? "", Path.GetFileNameWithoutExtension(rel)));
                    index.TryAdd(key, f);
                }
            return index;
        }

        /// <summary>The start's prefab for a path: built on first Load, kept outside the scene (its
        /// scripts do not run), cloned by Instantiate. Objects made in build are placeholders.</summary>
        public static void DeclarePrefab(string path, Func<GameObject> build)
        {
            prefabDecls[Key(path)] = build;
            cache.Remove("go:" + Key(path));
            written.Remove(Key(path));
        }

        /// <summary>As DeclarePrefab, for a prefab whose root the start writes in full: there
        /// GetComponent finds only what build added, as in Unity (its children stay placeholders).</summary>
        public static void DeclareWrittenPrefab(string path, Func<GameObject> build)
        {
            DeclarePrefab(path, build);
            written.Add(Key(path));
        }

        static GameObject Prefab(string path, bool orBlank)
        {
            string key = Key(path);
            if (cache.TryGetValue("go:" + key, out Object o) && !Object.IsNull(o)) return (GameObject)o;
            prefabDecls.TryGetValue(key, out Func<GameObject> build);
            if (build == null && !orBlank) return null;
            Engine.BeginBuild();
            GameObject root;
            try
            {
                root = build != null ? build() : new GameObject((path ?? "").Replace('\\', '/').Trim('/').Split('/').Last());
                if (root != null) { root.transform.SetParent(null, false); root.assetRoot = true; root.placeholder = !written.Contains(key); }
            }
            finally { Engine.EndBuild(); }
            if (root != null) cache["go:" + key] = root;
            return root;
        }

        internal static Object BlankAsset(Type t, string name)
        {
            if (t.IsAbstract || t.IsInterface || !typeof(Object).IsAssignableFrom(t) || t.GetConstructor(Type.EmptyTypes) == null) return null;
            var a = (Object)Activator.CreateInstance(t);
            a.name = name;
            return a;
        }

        static Object Asset(string path, Type type)
        {
            string key = Key(path);
            string ck = type.Name + ":" + key;
            if (cache.TryGetValue(ck, out Object o)) return o;
            Index().TryGetValue(key, out string file);
            if (type == typeof(TextAsset))
            {
                if (file == null) return null;
                o = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            else o = BlankAsset(type, file != null ? Path.GetFileNameWithoutExtension(file) : (path ?? "").Replace('\\', '/').Trim('/').Split('/').Last());
            if (o != null) cache[ck] = o;
            return o;
        }

        public static Object Load(string path)
        {
            if (prefabDecls.ContainsKey(Key(path))) return Prefab(path, false);
            if (Index().TryGetValue(Key(path), out string file))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (textExt.Contains(ext)) return Asset(path, typeof(TextAsset));
                if (ext == ".wav" || ext == ".mp3" || ext == ".ogg") return Asset(path, typeof(AudioClip));
                if (ext == ".ttf" || ext == ".otf") return Asset(path, typeof(Font));
                if (ext == ".png" || ext == ".jpg" || ext == ".jpeg") return Asset(path, typeof(Texture2D));
                return Prefab(path, true);
            }
            // No file: a prefab path (in a folder) gets a blank placeholder; a bare name is a missing text.
            return Key(path).Contains('/') ? Prefab(path, true) : null;
        }
        public static Object Load(string path, Type type)
        {
            // Any path gives a GameObject here, a blank placeholder when nothing is declared or
            // stored under it, where Unity gives null for a path with no asset.
            if (type == typeof(GameObject)) return Prefab(path, true);
            if (type == typeof(Object)) return Load(path);
            if (typeof(Component).IsAssignableFrom(type)) return Prefab(path, true).GetComponent(type);
            return Asset(path, type);
        }
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        /// <summary>One asset per file under the folder, named by the file name.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Key(path);
            // Each file under the folder is loaded as T whatever its kind, so LoadAll<Sprite>
            // gives a blank sprite even for a .txt file; Unity returns only the assets that are of
            // type T.
            return Index().Keys.Where(k => dir.Length == 0 || k.StartsWith(dir + "/"))
                .Select(k => Load(k, typeof(T)) as T).Where(a => a != null).ToArray();
        }
        public static Object[] LoadAll(string path) => LoadAll<Object>(path);

        /// <summary>
        /// Frees nothing and is done at once, while Unity unloads unreferenced assets over the
        /// following frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1 };

        internal static void ResetAll()
        {
            foreach (Object o in cache.Values) if (o is GameObject g && !g.destroyed) Engine.DestroyNow(g);
            cache.Clear(); prefabDecls.Clear(); written.Clear(); index = null;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public byte[] bytes => data;
        public override string ToString() => text;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 100, 100);
        /// <summary>
        /// rect and pivot are settable here and start at fixed values, where Unity's are read-only
        /// and come from the texture the sprite was made with.
        /// </summary>
        public Vector2 pivot { get; set; } = new Vector2(50, 50);
    }
    /// <summary>
    /// Always zero seconds here, where Unity gives the clip's real length.
    /// </summary>
    public class AudioClip : Object { public float length => 0f; }
    public class Font : Object { public int fontSize { get; set; } = 14; }
    public class Material : Object { public Color color { get; set; } = Color.white; }
    public class GUISkin : Object { }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32, Default }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 2;
        public virtual int height { get; set; } = 2;
    }

    /// <summary>Blank pixels; ReadPixels copies nothing drawn (nothing is).</summary>
    public class Texture2D : Texture
    {
        readonly byte[] pixels;
        readonly int channels;
        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = Math.Max(1, width); this.height = Math.Max(1, height);
            // Every format but RGB24 is held as four bytes a pixel, so an Alpha8 texture encodes
            // as an RGBA PNG, where Unity's Alpha8 holds one byte a pixel.
            channels = format == TextureFormat.RGB24 ? 3 : 4;
            pixels = new byte[this.width * this.height * channels];
        }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        /// <summary>A real PNG of the pixels (8-bit RGB or RGBA, zlib-compressed, CRC-checked).</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            int stride = width * channels;
            for (int y = height - 1; y >= 0; y--) // Unity's rows run bottom-up; PNG's top-down
            {
                raw.WriteByte(0);
                raw.Write(pixels, y * stride, stride);
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var hdr = new byte[13];
            BE(hdr, 0, (uint)width); BE(hdr, 4, (uint)height);
            hdr[8] = 8; hdr[9] = (byte)(channels == 3 ? 2 : 6);
            Chunk(png, "IHDR", hdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void BE(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BE(head, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head);
            s.Write(data);
            uint crc = Crc(Crc(0xFFFFFFFFu, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFFu;
            var c = new byte[4]; BE(c, 0, crc); s.Write(c);
        }
        static uint[] crcTable;
        static uint Crc(uint crc, byte[] b, int off, int len)
        {
            if (crcTable == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
                crcTable = t;
            }
            for (int i = off; i < off + len; i++) crc = crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        /// <summary>
        /// depth and format are dropped here, so only the size is kept, where Unity's RenderTexture
        /// keeps both.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
    }

    /// <summary>Only loaded, never used: null when the file does not exist.</summary>
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path) =>
            File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;
    }
}
