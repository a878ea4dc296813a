// Stand-in for Unity (UnityEngine.UI): not the engine; images hold their sprite and fill settings, nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic, ILayoutElement
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        Sprite m_Sprite;
        Sprite m_OverrideSprite;
        float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { if (m_Sprite != value) { m_Sprite = value; SetAllDirty(); } } }
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; SetAllDirty(); } }
        public Type type = Type.Simple;
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }

        public override Texture mainTexture { get { var s = overrideSprite; return s != null ? s.texture : null; } }

        // Sprite size in canvas units (100 canvas units per world unit, as a default canvas has).
        Vector2 SpriteSize()
        {
            var s = overrideSprite;
            if (s == null) return Vector2.zero;
            // Unity divides by the canvas's referencePixelsPerUnit instead of a fixed 100.
            return new Vector2(s.rect.width, s.rect.height) * (100f / s.pixelsPerUnit);
        }

        public override void SetNativeSize()
        {
            if (overrideSprite == null) return;
            var rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = SpriteSize();
            SetAllDirty();
        }

        public virtual float minWidth { get { return 0f; } }
        public virtual float minHeight { get { return 0f; } }
        /// <summary>
        /// Here the preferred sizes ignore type, while Unity gives Sliced and Tiled images only the
        /// sprite's border size.
        /// </summary>
        public virtual float preferredWidth { get { return SpriteSize().x; } }
        public virtual float preferredHeight { get { return SpriteSize().y; } }
    }

    public class RawImage : MaskableGraphic
    {
        Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { if (m_Texture != value) { m_Texture = value; SetAllDirty(); } } }
        public override Texture mainTexture { get { return m_Texture; } }
    }
}
