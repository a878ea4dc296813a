// Stand-in for Unity (UnityEngine.UI): not the engine; layout groups hold their settings and do not place children. ContentSizeFitter sizes its rect from the preferred/min sizes of its components.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }
        public Vector2 spacing;
        public Constraint constraint;
        int m_ConstraintCount = 2;
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }
    }

    // Its values (when not negative) override what the other components of the object ask for.
    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }
        public FitMode horizontalFit = FitMode.Unconstrained;
        public FitMode verticalFit = FitMode.Unconstrained;

        public virtual void SetLayoutHorizontal() { Fit(0, horizontalFit); }
        public virtual void SetLayoutVertical() { Fit(1, verticalFit); }

        void Fit(int axis, FitMode mode)
        {
            var rt = GetComponent<RectTransform>();
            if (mode == FitMode.Unconstrained || rt == null) return;
            float size = LayoutSize(gameObject, axis, mode == FitMode.PreferredSize);
            var parent = rt.parent as RectTransform;
            float stretch = parent != null ? parent.rect.size[axis] * (rt.anchorMax[axis] - rt.anchorMin[axis]) : 0f;
            var sd = rt.sizeDelta;
            sd[axis] = size - stretch;
            rt.sizeDelta = sd;
        }

        // The largest size asked for by the object's layout components; an enabled LayoutElement's own value wins.
        internal static float LayoutSize(GameObject go, int axis, bool preferred)
        {
            float size = 0f, over = -1f;
            foreach (var c in go.GetComponents<Component>())
            {
                var e = c as ILayoutElement;
                if (e == null) continue;
                var b = c as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                float min = axis == 0 ? e.minWidth : e.minHeight;
                float v = preferred ? Mathf.Max(min, axis == 0 ? e.preferredWidth : e.preferredHeight) : min;
                if (e is LayoutElement) over = Mathf.Max(over, v); else size = Mathf.Max(size, v);
            }
            return over >= 0f ? over : size;
        }

        // The layout pass Unity runs before drawing each frame.
        protected virtual void LateUpdate() { SetLayoutHorizontal(); SetLayoutVertical(); }
    }

    public class AspectRatioFitter : UIBehaviour
    {
    }

}
