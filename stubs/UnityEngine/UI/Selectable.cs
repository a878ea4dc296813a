// Stand-in for Unity (UnityEngine.UI): not the engine; selectables track pointer/selection state and apply their transition to the target graphic.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color(1f, 1f, 1f, 1f), highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f), selectedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1f, fadeDuration = 0.1f
                };
            }
        }
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite, pressedSprite, selectedSprite, disabledSprite;
    }

    [Serializable]
    public struct Navigation
    {
        [Flags] public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode;
        public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler,
        ISelectHandler, IDeselectHandler
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }
        protected enum SelectionState { Normal = 0, Highlighted = 1, Pressed = 2, Selected = 3, Disabled = 4 }

        Navigation m_Navigation = Navigation.defaultNavigation;
        Transition m_Transition = Transition.ColorTint;
        ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        SpriteState m_SpriteState;
        Graphic m_TargetGraphic;
        bool m_Interactable = true;
        bool isPointerInside, isPointerDown, hasSelection;

        public Transition transition { get { return m_Transition; } set { m_Transition = value; Refresh(true); } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; Refresh(true); } }
        public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; Refresh(true); } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; Refresh(true); } }
        public Image image { get { return m_TargetGraphic as Image; } set { targetGraphic = value; } }
        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
                Refresh(false);
            }
        }

        // False when this or any CanvasGroup above it (up to one that ignores its parents) is not interactable.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (isPointerDown) return SelectionState.Pressed;
                if (hasSelection) return SelectionState.Selected;
                if (isPointerInside) return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        void Refresh(bool instant)
        {
            if (!isActiveAndEnabled) return;
            var s = currentSelectionState;
            if (m_Transition == Transition.ColorTint && m_TargetGraphic != null)
            {
                Color c = s == SelectionState.Disabled ? m_Colors.disabledColor : s == SelectionState.Pressed ? m_Colors.pressedColor
                    : s == SelectionState.Selected ? m_Colors.selectedColor : s == SelectionState.Highlighted ? m_Colors.highlightedColor : m_Colors.normalColor;
                m_TargetGraphic.CrossFadeColor(c * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
            }
            else if (m_Transition == Transition.SpriteSwap && image != null)
            {
                image.overrideSprite = s == SelectionState.Disabled ? m_SpriteState.disabledSprite : s == SelectionState.Pressed ? m_SpriteState.pressedSprite
                    : s == SelectionState.Selected ? m_SpriteState.selectedSprite : s == SelectionState.Highlighted ? m_SpriteState.highlightedSprite : null;
            }
        }

        protected override void Awake() { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); base.Awake(); }
        protected override void OnEnable() { base.OnEnable(); Refresh(true); }
        /// <summary>
        /// Only the flags are reset here, so the target graphic keeps its last tint or sprite,
        /// while Unity also snaps the transition back to its normal look.
        /// </summary>
        protected override void OnDisable() { isPointerInside = isPointerDown = hasSelection = false; base.OnDisable(); }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && m_Navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
            Refresh(false);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
            Refresh(false);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; Refresh(false); }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; Refresh(false); }
        public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; Refresh(false); }
        public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; Refresh(false); }
    }
}
