/*
 * Flickers a brazier's light and shows its particle child while the player is near enough. Each
 * FixedUpdate compares the player's distance with a radius scaled by the camera zoom. Inside that
 * radius, a light that was faded out is tweened back up; otherwise its intensity drifts 0.01 per
 * step toward a randomly picked target. Outside it, the child emitter is hidden at once and the
 * light fades to zero before being deactivated. The finished flag stays false while either
 * 0.4-second tween runs, so neither branch starts new work until the tween completes.
 */
using UnityEngine;
using System;

public class BrazierEmitterScript : MonoBehaviour {

    public GameObject lightSource;

    int rndIntens;
    float newIntens, startIntens;

    Light light;
    MeshRenderer renderer;
    bool changeLight = true;
   
    CameraMovement _cameraMov;
    GameObject _emitter;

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
    /// <summary>
    /// Scans the direct children once for one named exactly "BrazierEmitter" and caches it. When
    /// none exists it returns null and scans again on the next access.
    /// </summary>
    private GameObject emitter
    {
        get
        {
            if (_emitter == null)
            {
                for(int i = 0; i < transform.childCount; i++)
                {
                    if (transform.GetChild(i).name == "BrazierEmitter")
                    {
                        _emitter = transform.GetChild(i).gameObject;
                        break;
                    }
                }
            }
            return _emitter;
        }
    }

    public void Start()
    {
        renderer = this.gameObject.GetComponent<MeshRenderer>();
        light = lightSource.gameObject.GetComponent<Light>();
    }

    void FixedUpdate()
    {
        // The radius is 1.5 times the camera's zoomLevel, or 15 units when the main camera has no
        // CameraMovement; with zoomLevel 4 the player must be closer than 6 units.
        if (renderer.enabled && Vector3.Distance(Global.player.gameObject.transform.position, transform.position) < 1.5f * (cameraMov == null ? 10 : cameraMov.zoomLevel) && finished)
        {
            lightSource.SetActive(true);
            emitter.SetActive(true);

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
            else
            {                   
                if (changeLight)
                {            
                    startIntens = light.intensity;                      
                    changeLight = false;
                    // Range(0, 101) yields 0 to 100, so the targets split into about 40% full
                    // intensity 1, 30% dim, 15% very dim and 16% bright.
                    rndIntens = UnityEngine.Random.Range(0, 101);
                    if (rndIntens > 60)
                    {
                        newIntens = 1;
                    }
                    else if (rndIntens > 30)
                    {
                        newIntens = UnityEngine.Random.Range(0.6f, 0.8f);
                    }
                    else if (rndIntens > 15)
                    {
                        newIntens = UnityEngine.Random.Range(0.2f, 0.5f);
                    }
                    else
                    {
                        newIntens = UnityEngine.Random.Range(1.2f, 1.5f);
                    }
                }
                else if (newIntens < startIntens && light.intensity > newIntens)
                {
                    // The light steps 0.01 per fixed step, so going from 1.0 to 0.7 takes about 30
                    // steps before a new target is requested.
                    light.intensity -= 0.01f;
                }
                else if (newIntens > startIntens && light.intensity < newIntens)
                {
                    light.intensity += 0.01f;
                }
                else
                {
                    // This branch is also reached when the target equals the start intensity,
                    // because neither step branch applies; a new target is then picked on the next
                    // step.
                    changeLight = true;
                }

                turnedOff = false;
            }
        }
        else
        {
            if (finished && !turnedOff)
            {
                emitter.SetActive(false);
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
