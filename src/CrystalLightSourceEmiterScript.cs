/*
 * Fades a crystal's light in and out as the player enters or leaves a radius of 1.5 times the
 * camera zoomLevel, or 15 units without a CameraMovement. Entering after a fade-out resets the
 * intensity to zero and tweens it to 1.5 over 0.4 seconds. Leaving tweens it to zero and then
 * deactivates the light object. The finished flag stays false during either tween, so neither
 * branch starts another until the current one completes.
 */
using UnityEngine;

public class CrystalLightSourceEmiterScript : MonoBehaviour {

    public GameObject lightSource;

    Light light;
    MeshRenderer renderer;
    CameraMovement _cameraMov;

    bool turnedOff;
    float normalIntens = 1.5f;
    bool finished = true;

    private CameraMovement cameraMov
    {
        get
        {
            if (_cameraMov == null)
            {
                _cameraMov = Camera.main.GetComponent<CameraMovement>();
            }
            return _cameraMov;
        }
    }

    public void Start()
    {
        renderer = this.gameObject.GetComponent<MeshRenderer>();
        light = lightSource.gameObject.GetComponent<Light>();
        // Falls back to the first MeshRenderer found in the children when this object has none of
        // its own.
        if (renderer == null)
        {
            renderer = this.gameObject.GetComponentInChildren<MeshRenderer>();
        }
    }

    void FixedUpdate()
    {
        if (renderer.enabled && Vector3.Distance(Global.player.gameObject.transform.position, transform.position) < 1.5f * (cameraMov == null ? 10 : cameraMov.zoomLevel) && finished)
        {
            lightSource.SetActive(true);

            if (turnedOff)
            {
                finished = false;
                light.intensity = 0;
                LeanTween.value(lightSource.gameObject, (val) => light.intensity = val, light.intensity, normalIntens, 0.4f).setOnComplete(() =>
                {
                    finished = true;
                    turnedOff = false;
                });
            }
        }
        else
        {
            if (finished && !turnedOff)
            {
                finished = false;
                turnedOff = true;
                LeanTween.value(lightSource.gameObject, (val) => light.intensity = val, light.intensity, 0, 0.4f).setOnComplete(() =>
                {
                    lightSource.SetActive(false);
                    finished = true;
                });
            }
        }
    }
}
