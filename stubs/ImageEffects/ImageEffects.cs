// Stand-in for Unity Standard Assets (UnityStandardAssets.ImageEffects): not the package; nothing is rendered, the camera effects hold the settings the game sets.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour { }

    public class TiltShift : PostEffectsBase
    {
        public float blurArea;
    }

    public class BloomOptimized : PostEffectsBase
    {
        public float intensity;
    }

    public class ScreenSpaceAmbientOcclusion : PostEffectsBase
    {
        public float m_OcclusionIntensity;
    }

    public class Tonemapping : PostEffectsBase
    {
        public float exposureAdjustment;
    }

    public class BlurOptimized : PostEffectsBase
    {
        public float blurSize;
        public int blurIterations;
    }
}
