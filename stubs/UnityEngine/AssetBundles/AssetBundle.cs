// Stand-in for Unity's AssetBundle and AssetBundleCreateRequest: working replacement reading plain bundles (a folder of text assets, plain views, and blank placeholders for art and sound: .png/.jpg sprites, .wav/.ogg/.mp3 clips, .mixer mixers), written for this headless build.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        // Asset name (file name without extension, lower case) -> file content.
        readonly Dictionary<string, KeyValuePair<string, byte[]>> files = new Dictionary<string, KeyValuePair<string, byte[]>>();
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        AssetBundle(string name, IEnumerable<KeyValuePair<string, byte[]>> content)
        {
            this.name = name;
            foreach (var f in content) files[Path.GetFileNameWithoutExtension(f.Key).ToLowerInvariant()] = f;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!Directory.Exists(path)) return null;
            return new AssetBundle(Path.GetFileName(path.TrimEnd('/')), Directory.GetFiles(path).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => new KeyValuePair<string, byte[]>(Path.GetFileName(f), File.ReadAllBytes(f))));
        }

        // The bytes of a plain bundle as WWW.bytes gives them: the folder's files in a zip.
        internal static byte[] Pack(string folder)
        {
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                foreach (var f in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
                    using (var s = zip.CreateEntry(Path.GetFileName(f)).Open()) { var b = File.ReadAllBytes(f); s.Write(b, 0, b.Length); }
            return ms.ToArray();
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                    return new AssetBundle("", zip.Entries.Select(e =>
                    {
                        var ms = new MemoryStream();
                        using (var s = e.Open()) s.CopyTo(ms);
                        return new KeyValuePair<string, byte[]>(e.Name, ms.ToArray());
                    }).ToList());
            }
            catch (InvalidDataException) { Debug.LogError("AssetBundle.LoadFromMemory: data is not a bundle"); return null; }
        }

        /// <summary>
        /// The bundle is read before this returns, whereas Unity's version reads it in the
        /// background.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return new AssetBundleCreateRequest { assetBundle = LoadFromMemory(binary) }; }

        Object Load(string key)
        {
            if (loaded.TryGetValue(key, out var o) && o != null) return o;
            if (!files.TryGetValue(key, out var f)) return null;
            string text = Encoding.UTF8.GetString(f.Value);
            string asset = Path.GetFileNameWithoutExtension(f.Key);
            switch (Path.GetExtension(f.Key).ToLowerInvariant())
            {
                case ".png": case ".jpg": o = Sprite.Create(new Texture2D(8, 8) { name = asset }, new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f), 100f); break;
                case ".wav": case ".ogg": case ".mp3": o = new AudioClip(asset); break;
                case ".mixer": o = new Audio.AudioMixer(asset); break;
                default: o = text.StartsWith(":") ? PlainView.Build(asset, text) : new TextAsset(asset, f.Value); break;
            }
            return loaded[key] = o;
        }

        static string Key(string name) { return Path.GetFileNameWithoutExtension(name ?? "").ToLowerInvariant(); }

        public Object LoadAsset(string name) { return Load(Key(name)); }
        public Object LoadAsset(string name, Type type) { var o = Load(Key(name)); return type.IsInstanceOfType(o) ? o : null; }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object[] LoadAllAssets() { return files.Keys.Select(Load).ToArray(); }

        /// <summary>
        /// The files stay after Unload, so LoadAsset still works and builds fresh objects, whereas
        /// Unity can load nothing more from a bundle it has unloaded.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (var o in loaded.Values) DestroyImmediate(o is GameObject g ? g.transform.root.gameObject : o);
            loaded.Clear();
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }
}
