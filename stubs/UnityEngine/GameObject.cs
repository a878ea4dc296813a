// Stand-in for Unity (UnityEngine): not the engine; GameObject: components, active state through the hierarchy, tags, Find, messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        bool activeFlag = true;
        string goName;
        // a template from Resources (a prefab): not in any scene, never active in the hierarchy, gets no messages
        internal bool isAsset;
        internal bool beingDestroyed;
        internal SceneManagement.SceneData sceneData;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            goName = name;
            Attach(typeof(Transform));
            EngineLoop.Register(this);
            foreach (var t in components) AddComponent(t);
        }
        // a GameObject that is not yet (or never) part of a scene: prefab templates and clones under construction
        private GameObject(Type transformType, string name)
        {
            goName = name;
            Attach(transformType ?? typeof(Transform));
        }

        internal static GameObject CreateDetached(string name, Type transformType) => new GameObject(transformType, name);

        internal override string GetName() => goName;
        internal override void SetName(string value) => goName = value;

        public GameObject gameObject => this;
        public Transform transform => tr;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when a tag that is not
        /// defined is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer here, while Unity rejects layers outside 0 to 31 with an
        /// error and keeps the old value.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public bool CompareTag(string t) => tag == t;

        // ---- active state ----
        public bool activeSelf => activeFlag;
        // activeSelf of this object and all its parents, ignoring whether it is in a scene (used for searches on templates)
        internal bool ActiveChain => activeFlag && !beingDestroyed && (tr.parent is null || tr.parent.gameObject.ActiveChain);
        public bool activeInHierarchy => !isAsset && !destroyed && sceneData != null && ActiveChain;

        public void SetActive(bool value)
        {
            if (destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (activeFlag == value) return;
            activeFlag = value;
            EngineLoop.Reconcile(this);
        }
        internal void SetActiveQuiet(bool value) => activeFlag = value;

        internal void MoveToScene(SceneManagement.SceneData s)
        {
            sceneData = s;
            foreach (var child in tr.children) child.gameObject.MoveToScene(s);
        }

        // ---- components ----
        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            if (c is Transform t) { tr = t; components.Insert(0, t); }
            else components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (tr.GetType() == componentType) return null;
                tr.ReplaceWith((Transform)Activator.CreateInstance(componentType, true));
                return tr;
            }
            var c = Attach(componentType);
            EngineLoop.Reconcile(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();

        // self first, then the children depth first; only objects active in the hierarchy unless includeInactive
        IEnumerable<T> InChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !ActiveChain) yield break;
            foreach (var c in components.ToArray()) if (!c.destroyed && c is T t) yield return t;
            foreach (var child in tr.children.ToArray())
                foreach (var c in child.gameObject.InChildren<T>(includeInactive)) yield return c;
        }
        IEnumerable<T> InParent<T>(bool includeInactive)
        {
            for (var p = tr; p != null; p = p.parent)
                if (includeInactive || p.gameObject.ActiveChain)
                    foreach (var c in p.gameObject.components.ToArray()) if (!c.destroyed && c is T t) yield return t;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).ToArray();
        public T GetComponentInParent<T>() => InParent<T>(false).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => InParent<T>(includeInactive).ToArray();

        // ---- messages ----
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                var m = Messages.FindMethod(c.GetType(), methodName, value != null ? 1 : 0) ?? Messages.FindMethod(c.GetType(), methodName, value != null ? 0 : 1);
                if (m == null) continue;
                any = true;
                Messages.Invoke(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        internal static IEnumerable<GameObject> Descendants(GameObject root)
        {
            yield return root;
            foreach (var child in root.tr.children.ToArray())
                foreach (var g in Descendants(child.gameObject)) yield return g;
        }

        // ---- Find ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split(new[] { '/' }, 2);
            foreach (var go in EngineLoop.SceneObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[0]) continue;
                if (parts.Length == 1) { if (!rooted || go.tr.parent == null) return go; continue; }
                if (rooted && go.tr.parent != null) continue;
                var found = go.tr.Find(parts[1]);
                if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
            }
            return null;
        }
        /// <summary>
        /// A tag that is not defined gives null here, and an empty array from
        /// FindGameObjectsWithTag, unlike Unity, which throws for an undefined tag in both.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) => EngineLoop.SceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            // A Cylinder gets a MeshCollider here, whereas Unity gives it a CapsuleCollider; this
            // stub also assigns no mesh.
            string collider = type == PrimitiveType.Sphere ? "SphereCollider" : type == PrimitiveType.Capsule ? "CapsuleCollider"
                : type == PrimitiveType.Cube ? "BoxCollider" : "MeshCollider";
            foreach (var n in new[] { "MeshFilter", "MeshRenderer", collider })
            {
                var t = typeof(GameObject).Assembly.GetType("UnityEngine." + n);
                // A component type that this assembly does not define is skipped without an error,
                // while Unity always adds the mesh filter, renderer and collider.
                if (t != null) go.AddComponent(t);
            }
            return go;
        }
    }
}
