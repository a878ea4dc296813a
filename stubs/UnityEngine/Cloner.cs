// Stand-in for Unity (UnityEngine): not the engine; what Object.Instantiate does: copies a GameObject hierarchy with its components'
// serialized fields, pointing references inside the copied hierarchy at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags AllFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly StubAssembly = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                var asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = Shell(srcGo, map);
            foreach (var pair in PairsOf(map)) CopyFields(pair.Key, pair.Value, map, 0);
            copy.name = srcGo.name + "(Clone)";
            if (position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation; }
            EngineLoop.Register(copy);
            EngineLoop.Reconcile(copy);
            return original is Component c ? map.TryGetValue(c, out var cc) ? (Object)cc : null : copy;
        }

        static List<KeyValuePair<Component, Component>> PairsOf(Dictionary<object, object> map)
        {
            var list = new List<KeyValuePair<Component, Component>>();
            foreach (var kv in map) if (kv.Key is Component a) list.Add(new KeyValuePair<Component, Component>(a, (Component)kv.Value));
            return list;
        }

        // The new objects and components, not yet in any scene and with field values still to copy.
        static GameObject Shell(GameObject src, Dictionary<object, object> map)
        {
            var go = GameObject.CreateDetached(src.name, src.transform.GetType());
            go.tag = src.tag; go.layer = src.layer; go.isStatic = src.isStatic;
            go.SetActiveQuiet(src.activeSelf);
            map[src] = go;
            foreach (var c in src.components)
            {
                if (c.destroyed) continue;
                map[c] = c is Transform ? go.transform : go.Attach(c.GetType());
                if (c is Behaviour b) ((Behaviour)map[c]).SetEnabledQuiet(b.enabled);
            }
            foreach (var child in src.transform.children)
            {
                var cg = Shell(child.gameObject, map);
                cg.transform.SetParentQuiet(go.transform, false);
            }
            return go;
        }

        // Fields Unity would serialize: on game types the public and [SerializeField] ones; on stand-in types (the engine's own
        // components, whose state Unity copies natively) all of them, except the core bookkeeping of Object/Component/Transform.
        static FieldInfo[] FieldsOf(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(GameObject)) continue;
                bool stub = t.Assembly == StubAssembly;
                foreach (var f in t.GetFields(AllFields))
                {
                    if (f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (t == typeof(Transform) && f.FieldType != typeof(Vector3) && f.FieldType != typeof(Quaternion)) continue;
                    if (!stub && (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    list.Add(f);
                }
            }
            return fieldCache[type] = list.ToArray();
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var f in FieldsOf(src.GetType()))
                if (TryCopy(f.GetValue(src), f.FieldType, map, depth, out var v)) f.SetValue(dst, v);
        }

        // false: Unity does not serialize this value, so the copy keeps what its own constructor gave it
        static bool TryCopy(object value, Type declared, Dictionary<object, object> map, int depth, out object result)
        {
            result = value;
            if (value is null || value is string || declared.IsPrimitive || declared.IsEnum) return true;
            var type = value.GetType();
            // Every struct value is kept here, while Unity copies a custom struct field only when
            // its type is marked [Serializable] and otherwise leaves it at its default in the
            // clone.
            if (type.IsValueType) return true;
            if (value is Object o) { if (map.TryGetValue(o, out var m)) result = m; return true; }
            if (value is Delegate || depth > 10) return false;
            if (map.TryGetValue(value, out var done)) { result = done; return true; }
            if (value is Array arr)
            {
                var et = type.GetElementType();
                if (typeof(Delegate).IsAssignableFrom(et)) return false;
                var na = Array.CreateInstance(et, arr.Length);
                map[value] = na;
                for (int i = 0; i < arr.Length; i++) { if (!TryCopy(arr.GetValue(i), et, map, depth + 1, out var e)) return false; na.SetValue(e, i); }
                result = na;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = type.GetGenericArguments()[0];
                if (typeof(Delegate).IsAssignableFrom(et)) return false;
                var nl = (IList)Activator.CreateInstance(type);
                map[value] = nl;
                foreach (var item in (IList)value) { if (!TryCopy(item, et, map, depth + 1, out var e)) return false; nl.Add(e); }
                result = nl;
                return true;
            }
            // plain classes: [Serializable] ones, and the stand-ins' own (the engine copies its native state whole)
            if (!type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != StubAssembly) return false;
            object copy;
            try { copy = Activator.CreateInstance(type, true); } catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(type); }
            map[value] = copy;
            CopyFields(value, copy, map, depth + 1);
            result = copy;
            return true;
        }
    }
}
