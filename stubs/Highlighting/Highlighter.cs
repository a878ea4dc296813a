// Stand-in for HighlightingSystem: not the package; nothing is drawn, the Highlighter holds the highlight state the game sets.
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        public bool constantly;
        public Color constantColor;
        public bool flashing;
        public Color flashingColorMin;
        public Color flashingColorMax;
        public float flashingFreq;

        public void ConstantOn(Color color)
        {
            constantColor = color;
            constantly = true;
        }

        public void ConstantOffImmediate()
        {
            constantly = false;
        }

        public void FlashingOn(Color color1, Color color2, float freq)
        {
            flashingColorMin = color1;
            flashingColorMax = color2;
            flashingFreq = freq;
            flashing = true;
        }

        /// <summary>Flashes with the colors and frequency last given.</summary>
        public void FlashingOn()
        {
            flashing = true;
        }

        public void FlashingOff()
        {
            flashing = false;
        }

        /// <summary>Nothing is rendered, so there are no cached materials to rebuild.</summary>
        public void ReinitMaterials() { }
    }
}
