// Stand-in for Unity (UnityEngine): not the engine; reads the plain JSON form this stand-in gives prefabs and ScriptableObject assets.
//   <path>.prefab.json : {"name":"Child name (the root is named after the file)", "active":true, "tag":"Untagged", "layer":0,
//                         "components":[{"type":"FullTypeName", "enabled":true, "fields":{"field or property":value, ...}}, ...],
//                         "children":[ same shape ... ]}
//     Every object has a Transform; a "UnityEngine.Transform" entry sets its members ("localPosition":[0,1,0], ...), a
//     "UnityEngine.RectTransform" entry turns it into a RectTransform (UI objects need one). Component types are found by full or
//     simple name in any loaded assembly (game types live in Assembly-CSharp). All optional except "type".
//   <path>.asset.json  : {"type":"FullTypeName", "fields":{...}}   (a ScriptableObject)
// Values: numbers, strings, bools; enums by name (or number); vectors/colors as [x,y,z] or {"x":..}; arrays/lists as JSON arrays;
// plain classes as objects. A reference to a UnityEngine.Object is a string: "#" is the prefab root, "#Child/Grandchild" an object
// in the prefab (the GameObject, or its component of the field's type); any other string is a Resources path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    internal static class PrefabReader
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static GameObject ReadPrefab(string file)
        {
            using (var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                var pending = new List<(object target, JsonElement fields)>();
                var root = Build(doc.RootElement, null, pending);
                foreach (var (target, fields) in pending) SetMembers(target, fields, root);
                return root;
            }
        }

        internal static Object ReadAsset(string file)
        {
            using (var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                var e = doc.RootElement;
                var typeName = e.GetProperty("type").GetString();
                var type = Resources.FindType(typeName) ?? throw new InvalidOperationException($"type {typeName} not found");
                var so = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
                if (e.TryGetProperty("fields", out var f)) SetMembers(so, f, null);
                return so;
            }
        }

        static GameObject Build(JsonElement e, Transform parent, List<(object, JsonElement)> pending)
        {
            var go = GameObject.CreateDetached(e.TryGetProperty("name", out var n) ? n.GetString() : "", typeof(Transform));
            go.isAsset = true;
            if (e.TryGetProperty("active", out var a)) go.SetActiveQuiet(a.GetBoolean());
            if (e.TryGetProperty("tag", out var t)) go.tag = t.GetString();
            if (e.TryGetProperty("layer", out var l)) go.layer = l.GetInt32();
            if (parent != null) go.transform.SetParentQuiet(parent, false);
            var claimed = new HashSet<Component>();
            if (e.TryGetProperty("components", out var comps))
                foreach (var c in comps.EnumerateArray())
                {
                    var typeName = c.GetProperty("type").GetString();
                    var type = Resources.FindType(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type)) { Debug.LogWarning($"The referenced script ({typeName}) on prefab object '{go.name}' is missing!"); continue; }
                    Component comp;
                    if (typeof(Transform).IsAssignableFrom(type)) comp = go.transform.GetType() == type ? go.transform : go.AddComponent(type);
                    else
                    {
                        // one added before through [RequireComponent] is the one this entry describes
                        comp = go.components.FirstOrDefault(x => x.GetType() == type && !claimed.Contains(x)) ?? go.AddComponent(type);
                        claimed.Add(comp);
                    }
                    if (c.TryGetProperty("enabled", out var en) && comp is Behaviour b) b.SetEnabledQuiet(en.GetBoolean());
                    if (c.TryGetProperty("fields", out var f)) pending.Add((comp, f));
                }
            if (e.TryGetProperty("children", out var kids))
                foreach (var k in kids.EnumerateArray()) Build(k, go.transform, pending);
            return go;
        }

        static void SetMembers(object target, JsonElement fields, GameObject root)
        {
            var type = target.GetType();
            foreach (var p in fields.EnumerateObject())
            {
                var f = FindField(type, p.Name);
                var prop = f == null ? type.GetProperty(p.Name, Members) : null;
                var mt = f?.FieldType ?? prop?.PropertyType;
                if (mt == null || (prop != null && !prop.CanWrite)) { Debug.LogWarning($"{type.Name} has no settable member '{p.Name}'"); continue; }
                var v = Convert(p.Value, mt, root);
                if (f != null) f.SetValue(target, v); else prop.SetValue(target, v);
            }
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            return null;
        }

        static object Convert(JsonElement e, Type t, GameObject root)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            var u = Nullable.GetUnderlyingType(t);
            if (u != null) t = u;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.String ? bool.Parse(e.GetString()) : e.GetBoolean();
            if (t.IsPrimitive || t == typeof(decimal))
                return System.Convert.ChangeType(e.ValueKind == JsonValueKind.String ? e.GetString() : (object)e.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(t)) return Reference(e.GetString(), t, root);
            if (t.IsArray)
            {
                var items = e.EnumerateArray().Select(x => Convert(x, t.GetElementType(), root)).ToArray();
                var arr = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(items[i], i);
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in e.EnumerateArray()) list.Add(Convert(x, t.GetGenericArguments()[0], root));
                return list;
            }
            object o;
            try { o = Activator.CreateInstance(t, true); } catch (MissingMethodException) { o = RuntimeHelpers.GetUninitializedObject(t); }
            if (e.ValueKind == JsonValueKind.Array)
            {
                // [x, y, z, ...]: the public instance fields in declaration order (Vector3, Color, ...)
                var fs = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
                int i = 0;
                foreach (var x in e.EnumerateArray()) { if (i < fs.Length) fs[i].SetValue(o, Convert(x, fs[i].FieldType, root)); i++; }
            }
            else SetMembers(o, e, root);
            return o;
        }

        static Object Reference(string s, Type t, GameObject root)
        {
            if (string.IsNullOrEmpty(s)) return null;
            if (!s.StartsWith("#")) return Resources.Load(s, t);
            if (root == null) return null;
            var tr = s.Length <= 1 ? root.transform : root.transform.Find(s.Substring(1));
            if (tr == null) { Debug.LogWarning($"Prefab {root.name}: no object at {s}"); return null; }
            if (t == typeof(GameObject) || t == typeof(Object)) return tr.gameObject;
            return tr.GetComponent(t);
        }
    }
}
