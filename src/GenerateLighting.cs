/*
 * Sets the directional light's culling mask and warm colour, plus the ambient sky colour,
 * intensity and light, once at start and only when enablePointLighting is true.
 */
using UnityEngine;

public class GenerateLighting : MonoBehaviour {

    public Light directionalLight;
    public bool enablePointLighting = true;

    void Start()
    {
        if (enablePointLighting)
        {
            directionalLight.cullingMask = 5120;
            directionalLight.color = new Color(219f / 255, 167f / 255, 81f / 255);
            RenderSettings.ambientSkyColor = new Color(214f / 255, 198f / 255, 189f / 255);
            RenderSettings.ambientIntensity = 0.25f;
            RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f);
        }
    }
}
