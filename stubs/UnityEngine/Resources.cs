// Stand-in for Unity (UnityEngine): not the engine; Resources reads a folder on disk: text files are TextAssets, <path>.prefab.json
// files are prefabs, <path>.asset.json files are ScriptableObjects or blank art of a named type; art that is not there is a blank placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public byte[] bytes => data;
        // like Unity, the text is the file decoded as UTF-8 without a byte order mark
        public string text => new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd();
        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            so.CallMessage("Awake");
            so.CallMessage("OnEnable");
            return so;
        }
        void CallMessage(string message)
        {
            for (var t = GetType(); t != typeof(ScriptableObject); t = t.BaseType)
            {
                var m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) { m.Invoke(this, null); return; }
            }
        }
    }

    public static class Resources
    {
        enum Kind { Text, Prefab, Asset }
        sealed class Entry { public string file, name; public Kind kind; public Object loaded; }

        static readonly string[] TextExtensions = { ".txt", ".html", ".htm", ".xml", ".bytes", ".json", ".csv", ".yaml", ".fnt" };
        static Dictionary<string, List<Entry>> index;
        static readonly Dictionary<(string, Type), Object> placeholders = new Dictionary<(string, Type), Object>();
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        internal static string Root => Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH") is string p && p.Length > 0
            ? p : Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void ResetState() { index = null; placeholders.Clear(); }

        static string Key(string path) => string.Join("/", path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)).ToLowerInvariant();

        // every loadable file under the root, by its path without extension (Unity's paths ignore case)
        static Dictionary<string, List<Entry>> Index()
        {
            if (index != null) return index;
            index = new Dictionary<string, List<Entry>>();
            var root = Root;
            if (!Directory.Exists(root)) return index;
            foreach (var file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                var rel = Path.GetRelativePath(root, file).Replace('\\', '/');
                Kind kind;
                string stem;
                if (rel.EndsWith(".prefab.json", StringComparison.OrdinalIgnoreCase)) { kind = Kind.Prefab; stem = rel.Substring(0, rel.Length - 12); }
                else if (rel.EndsWith(".asset.json", StringComparison.OrdinalIgnoreCase)) { kind = Kind.Asset; stem = rel.Substring(0, rel.Length - 11); }
                else if (TextExtensions.Contains(Path.GetExtension(rel).ToLowerInvariant())) { kind = Kind.Text; stem = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length); }
                else continue;
                var key = Key(stem);
                if (!index.TryGetValue(key, out var list)) index[key] = list = new List<Entry>();
                list.Add(new Entry { file = file, kind = kind, name = stem.Substring(stem.LastIndexOf('/') + 1) });
            }
            return index;
        }

        static Object Get(Entry e)
        {
            if (e.loaded is null)
            {
                try
                {
                    e.loaded = e.kind == Kind.Text ? new TextAsset(File.ReadAllBytes(e.file))
                        : e.kind == Kind.Prefab ? PrefabReader.ReadPrefab(e.file) : PrefabReader.ReadAsset(e.file);
                    e.loaded.name = e.name;
                }
                catch (Exception ex)
                {
                    Debug.LogError($"Resources: could not read {e.file}: {ex.Message}");
                    return null;
                }
            }
            return e.loaded;
        }

        // the asset as the asked type: the object itself, or for component types the component on a prefab's root
        static Object As(Object o, Type type)
        {
            if (o is null) return null;
            if (type.IsInstanceOfType(o)) return o;
            if (o is GameObject go && (typeof(Component).IsAssignableFrom(type) || type.IsInterface)) return go.GetComponent(type);
            return null;
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = Key(path);
            if (Index().TryGetValue(key, out var entries))
                foreach (var e in entries)
                {
                    var o = As(Get(e), systemTypeInstance);
                    if (o != null) return o;
                }
            // Unity's Resources.Load gives null when nothing at the path holds the asked type.
            // This stub gives null only for the types excluded in Placeholder. For any other type
            // it returns a blank object of that type, named after the path's last segment. That
            // object is cached per lower-cased path and type, so asking again returns the same
            // instance.
            return Placeholder(key, path, systemTypeInstance);
        }

        static Object Placeholder(string key, string path, Type type)
        {
            if (type == typeof(Object) || type.IsAbstract || type.IsInterface || type == typeof(GameObject) || type == typeof(TextAsset)
                || typeof(Component).IsAssignableFrom(type) || !typeof(Object).IsAssignableFrom(type)) return null;
            if (placeholders.TryGetValue((key, type), out var ph)) return ph;
            Object o;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) o = ScriptableObject.CreateInstance(type);
            else
            {
                try { o = (Object)Activator.CreateInstance(type, true); }
                catch (MissingMethodException) { o = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
            }
            o.name = path.TrimEnd('/').Substring(path.TrimEnd('/').LastIndexOf('/') + 1);
            return placeholders[(key, type)] = o;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        // the files in the folder and its subfolders (or the file itself) that hold the asked type
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var key = Key(path);
            var prefix = key.Length == 0 ? "" : key + "/";
            return Index().Where(kv => kv.Key == key || kv.Key.StartsWith(prefix)).OrderBy(kv => kv.Key, StringComparer.Ordinal)
                .SelectMany(kv => kv.Value).Select(e => As(Get(e), systemTypeInstance)).Where(o => o != null).ToArray();
        }

        // assets stay cached: what the game still holds is what it would get again
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }

        // a type by full or simple name, in any loaded assembly (the game's types live in Assembly-CSharp)
        internal static Type FindType(string name)
        {
            if (typeCache.TryGetValue(name, out var t)) return t;
            var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(x => x != null).ToArray(); } });
            t = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));
            if (t != null) typeCache[name] = t;
            return t;
        }
    }
}
