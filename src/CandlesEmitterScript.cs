/*
 * Flickers a candle group's light and shows up to six particle children while the player is within
 * a zoom-scaled radius, and switches everything off at once outside it. The flicker picks a random
 * target intensity and steps the light 0.01 per FixedUpdate toward it, with the same odds as the
 * brazier script. There is no fade: the light and the emitters are toggled with SetActive directly
 * on every step.
 */
using UnityEngine;

public class CandlesEmitterScript : MonoBehaviour {

    public GameObject lightSource;

    int rndIntens;
    float newIntens, startIntens;

    Light light;
    MeshRenderer renderer;
    bool changeLight = true;
    GameObject[] _emitter = new GameObject[6];
    CameraMovement _cameraMov;

    /// <summary>
    /// Rescans the direct children on every access and fills slots in child order with objects
    /// whose names contain "BrazierEmitter", up to six. Slots past the last match keep whatever
    /// they held before, or stay null.
    /// </summary>
    private GameObject[] emitter
    {
        get
        {
            int k = 0;
            for (int i = 0; i < transform.childCount && k < _emitter.Length; i++)
            {
                if (transform.GetChild(i).name.Contains("BrazierEmitter"))
                {
                    _emitter[k] = transform.GetChild(i).gameObject;
                    k++;
                }
            }
            return _emitter;
        }
    }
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
        light = lightSource.gameObject.GetComponent<Light>();
        renderer = this.gameObject.GetComponent<MeshRenderer>();
    }

    void FixedUpdate()
    {
        // With no CameraMovement on the main camera, the radius falls back to 15 units.
        if (renderer.enabled && Vector3.Distance(Global.player.gameObject.transform.position, transform.position) < 1.5f * (cameraMov == null ? 10 : cameraMov.zoomLevel))
        {
            // Switches every filled slot; empty slots are skipped.
            for (int i = 0; i < emitter.Length; i++)
            {
                if (emitter[i] != null) emitter[i].SetActive(true);
            }
            lightSource.SetActive(true);
      
            if (changeLight)
            {
                startIntens = light.intensity;                   
                changeLight = false;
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
                light.intensity -= 0.01f;
            }
            else if (newIntens > startIntens && light.intensity < newIntens)
            {
                light.intensity += 0.01f;
            }
            else
            {
                // Reached once the light passes its target, and also when the start and target are
                // equal, since neither step branch then applies.
                changeLight = true;
            }
                            
        }
        else
        {
            for (int i = 0; i < emitter.Length; i++)
            {
                if (emitter[i] != null) emitter[i].SetActive(false);
            }
            lightSource.SetActive(false);
        }
    }

}
