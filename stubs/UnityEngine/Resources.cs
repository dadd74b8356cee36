// Stand-in for Unity's engine: Resources and AssetBundle loading from files under Assets/.
// Resources.Load("a/b") reads Assets/Resources/a/b.<ext>; a bundle file is a JSON list of the
// asset paths it holds, which are read from those paths. Prefabs (.prefab) and scriptable
// objects (.asset) go through PrefabLoader; missing art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    internal static class AssetStore
    {
        private static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".yml", ".md", ".fnt", ".conf", ".dat", ".lua" };
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".gif", ".bmp", ".exr", ".tif", ".tiff" };
        private static readonly string[] AudioExtensions = { ".mp3", ".wav", ".ogg", ".aif", ".aiff" };

        // Loaded assets by full file path and asked type, so a second load gives the same object.
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.Ordinal);

        public static IEnumerable<Object> Loaded { get { return s_Cache.Values; } }

        private static bool Is(string ext, string[] list) { return Array.IndexOf(list, ext.ToLowerInvariant()) >= 0; }

        // An "Assets/..." path (as bundles and the code name them) on disk.
        public static string FullPath(string assetPath)
        {
            string p = assetPath.Replace('\\', '/');
            if (p.StartsWith("Assets/", StringComparison.OrdinalIgnoreCase)) p = p.Substring(7);
            else if (p.Equals("Assets", StringComparison.OrdinalIgnoreCase)) p = string.Empty;
            return Path.Combine(Application.dataPath, p);
        }

        // Whether the type is art that is made a blank placeholder when its file is missing.
        public static bool IsPlaceholderType(Type t)
        {
            return typeof(Texture).IsAssignableFrom(t) || t == typeof(Sprite) || t == typeof(AudioClip) || t == typeof(Material)
                || t == typeof(Font) || t == typeof(Mesh) || t == typeof(Shader) || t == typeof(Video.VideoClip)
                || t == typeof(AnimationClip) || t == typeof(RuntimeAnimatorController);
        }

        // Loads the file with that path (extension included) as the asked type; null if it can't be that type.
        public static Object LoadFile(string file, Type type)
        {
            string key = file + "|" + type.FullName;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && !cached.m_Destroyed) return cached;
            Object asset = Read(file, type);
            if (!ReferenceEquals(asset, null))
            {
                if (string.IsNullOrEmpty(asset.name)) asset.name = Path.GetFileNameWithoutExtension(file);
                s_Cache[key] = asset;
            }
            return asset;
        }

        private static Object Read(string file, Type type)
        {
            string ext = Path.GetExtension(file);
            bool exists = File.Exists(file);
            bool component = typeof(Component).IsAssignableFrom(type);
            if (ext.Equals(".prefab", StringComparison.OrdinalIgnoreCase))
            {
                if (!exists || !(type == typeof(Object) || type == typeof(GameObject) || component)) return null;
                GameObject prefab = PrefabLoader.Load(file);
                if (prefab == null) return null;
                return component ? prefab.GetComponent(type) : prefab;
            }
            if (type == typeof(GameObject) || component) return null;
            if (ext.Equals(".asset", StringComparison.OrdinalIgnoreCase) && (type == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(type)))
            {
                return exists ? PrefabLoader.LoadScriptableObject(file) : null;
            }
            if (type == typeof(TextAsset) || (type == typeof(Object) && Is(ext, TextExtensions)))
            {
                if (!exists || Is(ext, ImageExtensions) || Is(ext, AudioExtensions)) return null;
                return new TextAsset(File.ReadAllBytes(file));
            }
            if (type == typeof(Object))
            {
                if (!exists) return null;
                if (Is(ext, ImageExtensions)) type = typeof(Texture2D);
                else if (Is(ext, AudioExtensions)) type = typeof(AudioClip);
                else return new TextAsset(File.ReadAllBytes(file));
            }
            // Art types never decode their file. Unity gives the real pixels, sound or data, but
            // here every such load is a blank object of the asked type, whether or not the file
            // exists.
            return IsPlaceholderType(type) ? Placeholder(type, file) : null;
        }

        // A blank stand-in for art: sized as the image file says, else 4x4.
        public static Object Placeholder(Type type, string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (type == typeof(Sprite))
            {
                Texture2D tex = (Texture2D)Placeholder(typeof(Texture2D), file);
                Sprite s = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                s.name = name;
                return s;
            }
            if (typeof(Texture).IsAssignableFrom(type))
            {
                int w = 4, h = 4;
                if (File.Exists(file))
                {
                    byte[] head = new byte[24];
                    using (FileStream fs = File.OpenRead(file)) fs.Read(head, 0, head.Length);
                    int pw, ph;
                    // Only a PNG header sets the size here; any other image keeps the 4x4 default,
                    // while Unity's texture takes the image's own size.
                    if (Texture2D.PngSize(head, out pw, out ph)) { w = pw; h = ph; }
                }
                Texture t = type == typeof(RenderTexture) ? (Texture)new RenderTexture(w, h, 0) : new Texture2D(w, h);
                t.name = name;
                return t;
            }
            if (type == typeof(Material)) return new Material((Shader)null) { name = name };
            if (type == typeof(Video.VideoClip)) return new Video.VideoClip { name = name };
            Object o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        // The file for a Resources path (no extension): the one holding the asked type, or the first of that name.
        public static string FindResource(string path, Type type)
        {
            string full = Path.Combine(Application.dataPath, "Resources", path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full);
            string name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            string fallback = null;
            foreach (string f in Directory.GetFiles(dir, name + ".*"))
            {
                string ext = Path.GetExtension(f);
                if (ext == ".meta" || Path.GetFileNameWithoutExtension(f) != name) continue;
                bool prefab = ext.Equals(".prefab", StringComparison.OrdinalIgnoreCase);
                bool wantsPrefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
                if (wantsPrefab == prefab && (type != typeof(TextAsset) || Is(ext, TextExtensions) || !(Is(ext, ImageExtensions) || Is(ext, AudioExtensions)))) return f;
                if (fallback == null) fallback = f;
            }
            return type == typeof(Object) ? fallback : null;
        }

        public static void Reset() { s_Cache.Clear(); }

        public static void Forget(Object asset)
        {
            foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(s_Cache))
            {
                if (ReferenceEquals(kv.Value, asset)) s_Cache.Remove(kv.Key);
            }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        internal ResourceRequest(Object asset) : base(true) { m_Asset = asset; }

        public Object asset { get { return m_Asset; } }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string file = AssetStore.FindResource(path, systemTypeInstance);
            if (file == null)
            {
                // Missing art is a blank placeholder; anything else missing is null, as Unity gives.
                if (!AssetStore.IsPlaceholderType(systemTypeInstance)) return null;
                // Unity gives null for a missing resource of any type, but here art gets a
                // placeholder named after the last part of the path.
                file = Path.Combine(Application.dataPath, "Resources", path);
            }
            return AssetStore.LoadFile(file, systemTypeInstance);
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        /// <summary>
        /// The asset is fully loaded before the request is returned, unlike Unity, which loads it
        /// over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest(Load(path, type)); }

        /// <summary>
        /// This does nothing here; Unity unloads the assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(true); }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var list = new List<Object>(PlayerLoop.LiveObjects(type, true));
            foreach (Object o in AssetStore.Loaded)
            {
                if (!o.m_Destroyed && type.IsInstanceOfType(o) && !list.Contains(o)) list.Add(o);
            }
            return list.ToArray();
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_Bundle;

        internal AssetBundleCreateRequest(AssetBundle bundle) : base(true) { m_Bundle = bundle; }

        public AssetBundle assetBundle { get { return m_Bundle; } }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;

        internal AssetBundleRequest(Object asset) : base(true) { m_Asset = asset; }

        public Object asset { get { return m_Asset; } }
    }

    public sealed class AssetBundle : Object
    {
        private static readonly Dictionary<string, AssetBundle> s_Loaded = new Dictionary<string, AssetBundle>(StringComparer.Ordinal);

        private string m_File;
        private string[] m_Assets;
        private readonly List<Object> m_LoadedAssets = new List<Object>();

        private AssetBundle() { }

        internal static bool HoldsScene(string nameOrPath)
        {
            string name = Path.GetFileNameWithoutExtension(nameOrPath);
            foreach (AssetBundle b in s_Loaded.Values)
            {
                foreach (string a in b.m_Assets)
                {
                    if (!a.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)) continue;
                    if (a.Equals(nameOrPath, StringComparison.OrdinalIgnoreCase) || Path.GetFileNameWithoutExtension(a).Equals(name, StringComparison.OrdinalIgnoreCase)) return true;
                }
            }
            return false;
        }

        internal static void Reset() { s_Loaded.Clear(); }

        public static AssetBundle LoadFromFile(string path)
        {
            string full = Path.GetFullPath(path);
            if (s_Loaded.ContainsKey(full))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            if (!File.Exists(full))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            var list = new List<string>();
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(full)))
                {
                    foreach (JsonElement e in doc.RootElement.EnumerateArray()) list.Add(e.GetString());
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + path + "': " + e.Message);
                return null;
            }
            var bundle = new AssetBundle { m_File = full, m_Assets = list.ToArray() };
            bundle.name = Path.GetFileName(full);
            s_Loaded[full] = bundle;
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            // The bundle is read at once, before the request is returned, where Unity's load runs
            // in the background.
            return new AssetBundleCreateRequest(LoadFromFile(path));
        }

        public string[] GetAllAssetNames()
        {
            var list = new List<string>();
            foreach (string a in m_Assets) if (!a.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)) list.Add(a.ToLowerInvariant());
            return list.ToArray();
        }

        // The listed path that a name stands for: the full path, the file name, or the file name without extension (any case).
        private string Match(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string n = name.Replace('\\', '/');
            foreach (string a in m_Assets) if (a.Equals(n, StringComparison.OrdinalIgnoreCase)) return a;
            foreach (string a in m_Assets) if (Path.GetFileName(a).Equals(n, StringComparison.OrdinalIgnoreCase)) return a;
            foreach (string a in m_Assets) if (Path.GetFileNameWithoutExtension(a).Equals(n, StringComparison.OrdinalIgnoreCase)) return a;
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

        public Object LoadAsset(string name, Type type)
        {
            if (m_Destroyed) return null;
            string listed = Match(name);
            if (listed == null) return null;
            Object asset = AssetStore.LoadFile(AssetStore.FullPath(listed), type);
            if (!ReferenceEquals(asset, null) && !m_LoadedAssets.Contains(asset)) m_LoadedAssets.Add(asset);
            return asset;
        }

        /// <summary>
        /// The asset is loaded before the request is returned, unlike Unity's background load.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return new AssetBundleRequest(LoadAsset(name, typeof(T))); }

        // With unloadAllLoadedObjects the assets loaded from it are destroyed as well.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (m_File != null) s_Loaded.Remove(m_File);
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in m_LoadedAssets)
                {
                    AssetStore.Forget(o);
                    o.m_Destroyed = true;
                }
            }
            m_LoadedAssets.Clear();
            m_Destroyed = true;
        }
    }
}
