// Stand-in for Unity (UnityEngine.EventSystems): not the engine; nothing is raycast, the host/tests raise events through ExecuteEvents.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        // The last enabled EventSystem, as in Unity.
        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[systems.Count - 1] : null; }
            set { systems.Remove(value); if (value != null) systems.Add(value); }
        }

        // Stub-only: what IsPointerOverGameObject answers (nothing is raycast here).
        public bool pointerOverGameObject;
        GameObject m_Selected;
        bool m_Selecting;

        public GameObject currentSelectedGameObject { get { return m_Selected; } }
        public bool alreadySelecting { get { return m_Selecting; } }

        public bool IsPointerOverGameObject() { return pointerOverGameObject; }
        public bool IsPointerOverGameObject(int pointerId) { return pointerOverGameObject; }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_Selecting || selected == m_Selected) return;
            m_Selecting = true;
            ExecuteEvents.Execute<IDeselectHandler>(m_Selected, pointer, (h, d) => h.OnDeselect(d));
            m_Selected = selected;
            ExecuteEvents.Execute<ISelectHandler>(m_Selected, pointer, (h, d) => h.OnSelect(d));
            m_Selecting = false;
        }

        protected override void OnEnable() { base.OnEnable(); current = this; }
        protected override void OnDisable() { systems.Remove(this); base.OnDisable(); }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        // Calls functor on every active and enabled component of target that implements T; true if any did. As in Unity, an
        // exception a handler throws is logged and the event goes on.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in target.GetComponents<Component>())
            {
                if (!(c is T)) continue;
                var b = c as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                try { functor((T)(object)c, eventData); }
                catch (System.Exception e) { Debug.LogException(e); }
                any = true;
            }
            return any;
        }

        // The nearest object from root up its parents that handles T, or null.
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                foreach (var c in t.GetComponents<Component>())
                    if (c is T && (!(c is Behaviour) || ((Behaviour)c).isActiveAndEnabled)) return t.gameObject;
            return null;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var go = GetEventHandler<T>(root);
            return go != null && Execute(go, eventData, functor) ? go : null;
        }
    }
}
