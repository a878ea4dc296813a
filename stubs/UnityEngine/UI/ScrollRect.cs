// Stand-in for Unity (UnityEngine.UI): not the engine; drags and scrolls move the content at once (no inertia), normalized positions are computed from the content and view rects.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true, vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public bool inertia = true;
        public float scrollSensitivity = 1f;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public Vector2 velocity;
        bool m_Dragging;

        protected RectTransform viewRect { get { return viewport != null ? viewport : (RectTransform)transform; } }


        // Content's lower-left corner in the view's local space.
        Vector2 ContentMin() { return viewRect.InverseTransformPoint(content.TransformPoint(content.rect.min)); }

        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }
        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        float GetNormalized(int axis)
        {
            if (content == null) return 0f;
            float viewMin = viewRect.rect.min[axis], contentMin = ContentMin()[axis];
            float hidden = content.rect.size[axis] - viewRect.rect.size[axis];
            if (hidden <= 0f) return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / hidden;
        }

        protected virtual void SetNormalized(float value, int axis)
        {
            if (content == null) return;
            float hidden = content.rect.size[axis] - viewRect.rect.size[axis];
            float delta = viewRect.rect.min[axis] - value * hidden - ContentMin()[axis];
            if (Mathf.Abs(delta) < 0.01f) return;
            var pos = content.anchoredPosition;
            pos[axis] += delta;
            SetContentAnchoredPosition(pos);
            velocity[axis] = 0f;
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!horizontal) position.x = content.anchoredPosition.x;
            if (!vertical) position.y = content.anchoredPosition.y;
            if (position == content.anchoredPosition) return;
            content.anchoredPosition = position;
            // Elastic is clamped at once here, just like Clamped, while Unity lets elastic content
            // overshoot during a drag and springs it back over time.
            if (movementType != MovementType.Unrestricted) Clamp();
            // This is raised on every move here, while Unity raises onValueChanged from LateUpdate
            // once the frame's movement is done.
            onValueChanged.Invoke(normalizedPosition);
        }

        // Keeps the content covering the view (or, when smaller, inside it).
        void Clamp()
        {
            var pos = content.anchoredPosition;
            for (int axis = 0; axis < 2; axis++)
            {
                float viewMin = viewRect.rect.min[axis], viewMax = viewRect.rect.max[axis];
                float cMin = ContentMin()[axis], cMax = cMin + content.rect.size[axis];
                float lo = Mathf.Min(viewMin, viewMax - (cMax - cMin)), hi = Mathf.Max(viewMin, viewMax - (cMax - cMin));
                pos[axis] += Mathf.Clamp(cMin, lo, hi) - cMin;
            }
            content.anchoredPosition = pos;
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) velocity = Vector2.zero; }
        public virtual void OnBeginDrag(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left && IsActive()) m_Dragging = true; }
        public virtual void OnEndDrag(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) m_Dragging = false; }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            // The screen-pixel delta goes straight onto anchoredPosition, so canvas scale is not
            // applied, while Unity converts the pointer into the view's local space.
            SetContentAnchoredPosition(content.anchoredPosition + eventData.delta);
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || content == null) return;
            Vector2 delta = data.scrollDelta;
            delta.y *= -1f;
            if (vertical && !horizontal) { if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x; delta.x = 0f; }
            if (horizontal && !vertical) { if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y; delta.y = 0f; }
            SetContentAnchoredPosition(content.anchoredPosition + delta * scrollSensitivity);
        }

        protected override void OnDisable() { m_Dragging = false; velocity = Vector2.zero; base.OnDisable(); }
    }
}
