// Stands in for Unity's asset side: Resources (read from the resources folder), async operations, asset bundles and asset types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal int m_ReadyFrame;
        bool m_Done;
        Action<AsyncOperation> m_Completed;

        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Progress never rises gradually. It reads 0 until the operation is done while activation
        /// is allowed, 0.9 while activation is held back, and then 1. In Unity, progress climbs as
        /// the work proceeds.
        /// </summary>
        public float progress { get { return m_Done ? 1f : allowSceneActivation ? 0f : 0.9f; } }
        /// <summary>
        /// The value is only stored: queued operations finish by frame number, not by priority.
        /// Unity uses the priority to order pending async operations.
        /// </summary>
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        /// <summary>Raised once the operation is done; a handler added after that runs at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add { if (m_Done) value(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }

        internal virtual bool Ready { get { return allowSceneActivation; } }

        internal void Finish()
        {
            if (!Ready) { Engine.AddAsync(this); return; }
            OnFinish();
            m_Done = true;
            var c = m_Completed; m_Completed = null;
            try { c?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
        }

        internal virtual void OnFinish() { }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }

    public static class Resources
    {
        static string s_Root;
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        /// <summary>The folder the assets are read from: a setting of the Player; by default src/Resources found above the working folder.</summary>
        internal static string root
        {
            get
            {
                if (s_Root != null) return s_Root;
                foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    {
                        var p = Path.Combine(d.FullName, "src", "Resources");
                        if (Directory.Exists(p)) return s_Root = p;
                    }
                return s_Root = Path.Combine(Directory.GetCurrentDirectory(), "src", "Resources");
            }
            set { s_Root = value; s_Cache.Clear(); }
        }

        /// <summary>The file for a resources path: the path with any extension (Unity paths carry none).</summary>
        internal static string FindFile(string path)
        {
            path = path.Replace('\\', '/').TrimStart('/');
            var full = Path.Combine(root, path);
            if (File.Exists(full)) return full;
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(full);
            foreach (var f in Directory.GetFiles(dir, name + ".*"))
                if (Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta")) return f;
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            var key = systemTypeInstance.FullName + ":" + path;
            if (s_Cache.TryGetValue(key, out var cached) && cached) return cached;
            // A path with no file still gives an object for the types Placeholder covers, such as
            // GameObject, textures, sprites and components. Unity's Resources.Load returns null
            // when nothing is found.
            var o = AssetFactory.Make(path, FindFile(path), systemTypeInstance);
            if (o != null) s_Cache[key] = o;
            return o;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The asset is loaded during this call, and the request always finishes on the next
            // frame whatever the asset's size. In Unity the load runs in the background for as
            // long as it takes.
            var r = new ResourceRequest { m_Asset = Load(path, type) };
            Engine.AddAsync(r);
            return r;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var list = new List<Object>();
            var dir = Path.Combine(root, path.Replace('\\', '/').Trim('/'));
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir))
                {
                    if (f.EndsWith(".meta")) continue;
                    var rel = Path.GetRelativePath(root, Path.Combine(Path.GetDirectoryName(f), Path.GetFileNameWithoutExtension(f))).Replace('\\', '/');
                    var o = Load(rel, systemTypeInstance);
                    if (o != null) list.Add(o);
                }
            else
            {
                var single = FindFile(path);
                if (single != null) { var o = Load(path, systemTypeInstance); if (o != null) list.Add(o); }
            }
            return list.ToArray();
        }

        /// <summary>
        /// This only drops the cached entry, so a later Load builds a new object. Unity unloads the
        /// asset's loaded data.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var kv in new List<KeyValuePair<string, Object>>(s_Cache))
                if (kv.Value == (object)assetToUnload) s_Cache.Remove(kv.Key);
        }

        /// <summary>
        /// Nothing is freed; the operation just finishes on the next frame. Unity unloads the
        /// assets no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            Engine.AddAsync(op);
            return op;
        }
    }

    /// <summary>Makes the asset for a path: files become textures (images), text, data or filled tables, a .prefab file a placeholder prefab whose components take its fields; missing art becomes a blank placeholder.</summary>
    internal static class AssetFactory
    {
        internal static Object Make(string path, string file, Type type)
        {
            string name = Path.GetFileName(path.TrimEnd('/'));
            if (file != null)
            {
                // An untyped load gets the table type its file names under m_Script, as a Unity asset records its script.
                if (!typeof(ScriptableObject).IsAssignableFrom(type) && type.IsAssignableFrom(typeof(ScriptableObject)) && file.EndsWith(".json"))
                    type = ScriptType(File.ReadAllText(file)) ?? type;
                if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    var so = ScriptableObject.CreateInstance(type);
                    so.name = name;
                    Fill(so, File.ReadAllText(file));
                    return so;
                }
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if ((ext == ".png" || ext == ".jpg") && type.IsAssignableFrom(typeof(Texture2D)))
                {
                    var tex = new Texture2D(2, 2) { name = name };
                    tex.LoadImage(File.ReadAllBytes(file));
                    return tex;
                }
                if (ext == ".prefab" && (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type)))
                {
                    var prefab = GameObject.MakeAsset(name, true);
                    using (var doc = JsonDocument.Parse(File.ReadAllText(file))) prefab.m_PrefabData = doc.RootElement.Clone();
                    // m_Children: objects the prefab holds that no code looks up by path (by their path, then
                    // their components by type name, each with its fields).
                    if (prefab.m_PrefabData.Value.TryGetProperty("m_Children", out var children))
                        foreach (var child in children.EnumerateObject())
                        {
                            var go = prefab.transform.Find(child.Name).gameObject;
                            foreach (var component in child.Value.EnumerateObject())
                            {
                                var ct = ComponentType(component.Name);
                                if (ct != null) FillFrom(go.GetComponent(ct), component.Value);
                            }
                        }
                    return type == typeof(GameObject) || type == typeof(Object) ? prefab : prefab.GetComponent(type);
                }
                if (type.IsAssignableFrom(typeof(TextAsset)))
                    return new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            return Placeholder(name, type);
        }

        internal static Object Placeholder(string name, Type type)
        {
            Object o = null;
            if (type == typeof(GameObject) || type == typeof(Object)) o = GameObject.MakeAsset(name, true);
            else if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            else if (type == typeof(Texture2D) || type == typeof(Texture)) o = new Texture2D(1, 1);
            else if (type == typeof(AudioClip)) o = new AudioClip();
            else if (type == typeof(Video.VideoClip)) o = new Video.VideoClip();
            else if (type == typeof(Material)) o = new Material((Shader)null) { mainTexture = new Texture2D(1, 1) };
            else if (type == typeof(Font)) o = new Font();
            else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                return GameObject.MakeAsset(name, true).GetComponent(type);
            if (o != null) o.name = name;
            return o;
        }

        static Type ScriptType(string text)
        {
            using var doc = JsonDocument.Parse(text);
            if (doc.RootElement.ValueKind != JsonValueKind.Object || !doc.RootElement.TryGetProperty("m_Script", out var script)) return null;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = assembly.GetType(script.GetString());
                if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) return t;
            }
            return null;
        }

        static Type ComponentType(string name)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var t in types)
                    if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) return t;
            }
            return null;
        }

        /// <summary>Fills a table's serialized fields from its file: a JSON object keyed by field name.</summary>
        internal static void Fill(object target, string text)
        {
            using var doc = JsonDocument.Parse(text);
            FillFrom(target, doc.RootElement);
        }

        internal static void FillFrom(object target, JsonElement e)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            for (var t = target.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsStatic || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    // A serialized property's field goes by the property's name.
                    string name = f.Name.StartsWith("<") ? f.Name.Substring(1, f.Name.IndexOf('>') - 1) : f.Name;
                    if (e.TryGetProperty(name, out var v)) f.SetValue(target, Convert(v, f.FieldType));
                }
        }

        static object Convert(JsonElement v, Type t)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive) return t == typeof(bool) ? (object)(v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetInt32() != 0)) : System.Convert.ChangeType(v.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
            // An asset the file holds itself (such as an animation clip) is written out in place, its name under m_Name.
            if (typeof(Object).IsAssignableFrom(t) && v.ValueKind == JsonValueKind.Object && !t.IsAbstract && !typeof(Component).IsAssignableFrom(t))
            {
                var asset = (Object)Activator.CreateInstance(t, true);
                if (v.TryGetProperty("m_Name", out var n)) asset.name = n.GetString();
                FillFrom(asset, v);
                return asset;
            }
            if (typeof(Object).IsAssignableFrom(t)) return v.ValueKind == JsonValueKind.String ? Resources.Load(v.GetString(), t) : null;
            if (t.IsArray)
            {
                var et = t.GetElementType();
                var a = Array.CreateInstance(et, v.GetArrayLength());
                int i = 0;
                foreach (var item in v.EnumerateArray()) a.SetValue(Convert(item, et), i++);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(t);
                var et = t.GetGenericArguments()[0];
                foreach (var item in v.EnumerateArray()) list.Add(Convert(item, et));
                return list;
            }
            // A row class with no parameterless constructor is made without one, as Unity's serializer does.
            var o = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            FillFrom(o, v);
            return o;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;
        internal Object[] m_All;
        public Object asset { get { return m_Asset; } }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_Bundle;
        public AssetBundle assetBundle { get { return m_Bundle; } }
    }

    /// <summary>A bundle opened from a file; its assets are looked up in the resources folder by name, missing art is a placeholder.</summary>
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        internal string m_Path;

        public static AssetBundle LoadFromFile(string path)
        {
            // The file is only checked for existence and never read, so any existing file opens as
            // a bundle. Unity fails on a file that is not a valid bundle.
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            var b = new AssetBundle { m_Path = path, name = Path.GetFileName(path) };
            s_Loaded.Add(b);
            return b;
        }

        /// <summary>
        /// The bytes are ignored, so any array, even an empty one, gives a bundle named memory.
        /// Unity parses them as a bundle.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary) { var b = new AssetBundle { name = "memory" }; s_Loaded.Add(b); return b; }
        /// <summary>
        /// This is true for any name with a file in the resources folder, whichever bundle is
        /// asked. Unity checks the bundle's own contents.
        /// </summary>
        public bool Contains(string name) { return Resources.FindFile(name) != null; }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            var path = name;
            var ext = Path.GetExtension(path);
            if (ext.Length > 0) path = path.Substring(0, path.Length - ext.Length);
            // A name such as Assets/Resources/Icons/Star.png is cut to Icons/Star. Any other name
            // is taken as a resources path, never as an entry of the bundle.
            if (path.StartsWith("Assets/Resources/", StringComparison.OrdinalIgnoreCase)) path = path.Substring("Assets/Resources/".Length);
            return Resources.Load(path, type);
        }

        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var r = new AssetBundleRequest { m_Asset = LoadAsset(name, type) };
            Engine.AddAsync(r);
            return r;
        }

        public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
        public T[] LoadAllAssets<T>() where T : Object { return Array.ConvertAll(LoadAllAssets(typeof(T)), o => (T)o); }
        /// <summary>
        /// This always returns an empty array; Unity returns every asset in the bundle.
        /// </summary>
        public Object[] LoadAllAssets(Type type) { return new Object[0]; }
        /// <summary>
        /// The flag is ignored, so objects loaded from the bundle stay alive. Unity destroys them
        /// when the flag is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { s_Loaded.Remove(this); m_Destroyed = true; }
    }

    public class AssetBundleManifest : Object
    {
        /// <summary>
        /// The manifest always lists nothing and gives a default hash, unlike a built Unity
        /// manifest.
        /// </summary>
        public string[] GetAllAssetBundles() { return new string[0]; }
        public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
        public Hash128 GetAssetBundleHash(string assetBundleName) { return new Hash128(); }
    }

    public struct Hash128
    {
        /// <summary>
        /// Every hash is invalid and prints as zeros, which in Unity holds only for an unset
        /// Hash128.
        /// </summary>
        public bool isValid { get { return false; } }
        public override string ToString() { return "00000000000000000000000000000000"; }
    }
}
