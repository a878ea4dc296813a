// Stand-in for Unity (UnityEngine.UI): not the engine; graphics hold their state, nothing is drawn. Cross-fades act on the CanvasRenderer, over time.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;
        public static Material defaultGraphicMaterial { get { return s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default"))); } }

        protected Color m_Color = Color.white;
        protected Material m_Material;
        bool m_RaycastTarget = true;
        Coroutine m_Fade;

        public virtual Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
        public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; SetMaterialDirty(); } }
        /// <summary>
        /// This gives null for a graphic that has no texture, while Unity's Graphic gives its white
        /// texture.
        /// </summary>
        public virtual Texture mainTexture { get { return null; } }
        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public CanvasRenderer canvasRenderer
        {
            get { var r = GetComponent<CanvasRenderer>(); return r != null ? r : gameObject.AddComponent<CanvasRenderer>(); }
        }

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        /// <summary>
        /// The three dirty calls do nothing here, while Unity's register the graphic for a layout,
        /// vertex or material rebuild.
        /// </summary>
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetNativeSize() { }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            var r = canvasRenderer;
            Color from = r.GetColor();
            if (!useRGB) { targetColor.r = from.r; targetColor.g = from.g; targetColor.b = from.b; }
            if (!useAlpha) targetColor.a = from.a;
            if (m_Fade != null) { StopCoroutine(m_Fade); m_Fade = null; }
            if (duration <= 0f || !isActiveAndEnabled) { r.SetColor(targetColor); return; }
            m_Fade = StartCoroutine(Fade(r, from, targetColor, duration, ignoreTimeScale));
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
        }

        IEnumerator Fade(CanvasRenderer r, Color from, Color to, float duration, bool ignoreTimeScale)
        {
            for (float t = 0f; t < duration; )
            {
                yield return null;
                t += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                r.SetColor(Color.Lerp(from, to, Mathf.Clamp01(t / duration)));
            }
            m_Fade = null;
        }

        protected override void OnDisable() { if (m_Fade != null) { StopCoroutine(m_Fade); m_Fade = null; } base.OnDisable(); }
    }

    /// <summary>
    /// MaskableGraphic adds nothing here, while Unity's takes part in stencil masking and
    /// RectMask2D clipping.
    /// </summary>
    public abstract class MaskableGraphic : Graphic
    {
    }

    // What a ContentSizeFitter reads: the sizes a component asks for (negative means "no opinion" for a LayoutElement).
    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
    }
}
