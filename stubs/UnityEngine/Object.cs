// Stand-in for Unity (UnityEngine): not the engine; UnityEngine.Object: identity, names, Instantiate, deferred Destroy, Find, fake-null compare.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int lastId;
        int id;
        string objName;
        // true once the object is really gone (end of frame after Destroy, or DestroyImmediate): it then compares equal to null
        internal bool destroyed;

        public HideFlags hideFlags { get; set; }

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => objName;
        internal virtual void SetName(string value) => objName = value;

        public int GetInstanceID() => id != 0 ? id : (id = ++lastId);
        public override int GetHashCode() => GetInstanceID();
        public override bool Equals(object other) => other is null ? !Alive(this) : ReferenceEquals(this, other);
        public override string ToString() => Alive(this) ? $"{name} ({GetType().FullName})" : "null";

        static bool Alive(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object x, Object y)
        {
            if (x is null || y is null) return !Alive(x) && !Alive(y);
            return ReferenceEquals(x, y) || (x.destroyed && y.destroyed);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => Alive(o);

        // ---- Instantiate ----
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        // Copy of a non-GameObject asset (Material, ScriptableObject, ...): all fields, new identity.
        internal virtual Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.id = 0;
            return copy;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj is null || obj.destroyed) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }
        public static void DestroyObject(Object obj, float t = 0f) => Destroy(obj, t);
        /// <summary>
        /// The allowDestroyingAssets argument is ignored, so any object is destroyed at once. Unity
        /// refuses to destroy an asset this way unless that flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => EngineLoop.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.MoveToScene(SceneManagement.SceneManager.dontDestroyScene);
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => FindLive(typeof(T)).Cast<T>().ToArray();
        public static Object FindObjectOfType(Type type) => FindLive(type).FirstOrDefault();
        public static Object[] FindObjectsOfType(Type type) => FindLive(type).ToArray();

        // Objects in loaded scenes whose GameObject is active (Unity returns no assets and nothing inactive).
        static IEnumerable<Object> FindLive(Type type)
        {
            foreach (var go in EngineLoop.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                else foreach (var c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }
    }
}
