/*
 * Drives a torch's emitter children and two lights: they fade in when the mesh is visible and the
 * player is near, and fade out otherwise, with finished and turnedOff gating the 0.4-second
 * tweens. While lit and idle, the torch also flickers. On each FixedUpdate it either picks a new
 * target intensity or steps both lights 0.01 toward it, and only the first light's intensity
 * decides when the target is reached.
 */
using UnityEngine;

public class TotemTorchEmmiterScript : MonoBehaviour
{
    int rndIntens;

    float newIntens;

    float startIntens;

    bool changeLight=true;

    Light light;
    Light light2;

    private CameraMovement _cameraMov;

    public GameObject lightSource;
    public GameObject lightSource2;

    MeshRenderer renderer;

    private bool turnedOff = false;

    /// <summary>
    /// The same two-slot rule as the brazier applies: children whose names contain BrazierEmitter
    /// must number exactly two.
    /// </summary>
    private GameObject[] _emitter = new GameObject[2];
    
    float normalIntens = 1.5f;

    bool finished=true;

    private GameObject[] emitter
    {
        get
        {
            var j = 0;
            for (var i = 0; i < this.transform.childCount; i++)
            {
                if (this.transform.GetChild(i).name.Contains("BrazierEmitter"))
                {
                    _emitter[j] = this.transform.GetChild(i).gameObject;
                    j += 1;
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
    // Start is called before the first frame update
    public void Start()
    {
        light = lightSource.gameObject.GetComponent<Light>();
        light2 = lightSource2.gameObject.GetComponent<Light>();

        renderer = gameObject.GetComponent<MeshRenderer>();
    }

    void FixedUpdate()
    {
        if (renderer.enabled
            && Vector3.Distance(Global.player.gameObject.transform.position, this.transform.position) <
                1.5 * ((cameraMov == null) ? 10 : cameraMov.zoomLevel)
            && finished)
        {
            for (var i = 0; i < emitter.Length; i++)
            {
                emitter[i].SetActive(true);
            }

            lightSource.SetActive(true);
            lightSource2.SetActive(true);

            if (turnedOff)
            {
                finished = false;

                light.intensity = 0;
                LeanTween.value(lightSource.gameObject, (val) =>
                {
                    light.intensity = val;
                }, light.intensity, normalIntens, 0.4f);

                light2.intensity = 0;
                LeanTween.value(lightSource2.gameObject, (val) =>
                {
                    light2.intensity = val;
                }, light2.intensity, normalIntens, 0.4f).setOnComplete(()=>
                {
                    // Only the second light's fade clears finished, so flickering waits for that
                    // tween. Both fades last 0.4 seconds, so they end together.
                    finished = true;
                    turnedOff = false;
                });
            }
            else
            {

                if (changeLight == true)
                {
                    // startIntens records where this flicker leg begins, and it fixes the step
                    // direction until the target is reached.
                    startIntens = light.intensity;
                    changeLight = false;

                    // Int Random.Range excludes 101, giving 0–100. Values 61–100 (40 of 101) pick
                    // full 1, 31–60 dim slightly to 0.6–0.8, 16–30 dim hard to 0.2–0.5, and 0–15
                    // flare to 1.2–1.5.
                    rndIntens = Random.Range(0, 101);
                    if (rndIntens > 60)
                    {
                        newIntens = 1;
                    }
                    else if (rndIntens > 30)
                    {
                        newIntens = Random.Range(0.6f, 0.8f);
                    }
                    else if (rndIntens > 15)
                    {
                        newIntens = Random.Range(0.2f, 0.5f);
                    }
                    else
                    {
                        newIntens = Random.Range(1.2f, 1.5f);
                    }
                }
                else
                {
                    // Steps 0.01 per FixedUpdate toward the target; going from 1.5 down to 0.7,
                    // for example, takes about 80 steps. If start equals target, or the target has
                    // been reached, the else branch runs and requests a new pick on the next step.
                    if ((newIntens < startIntens) && (light.intensity > newIntens))
                    {
                        // The second light gets the same delta without its own check. It tracks
                        // the first light only as long as both started level, as they do after a
                        // fade-in.
                        light.intensity -= 0.01f;
                        light2.intensity -= 0.01f;
                    }
                    else if ((newIntens > startIntens) && (light.intensity < newIntens))
                    {
                        light.intensity += 0.01f;
                        light2.intensity += 0.01f;
                    }
                    else
                    {
                        changeLight = true;
                    }
                }
            }
        }
        else if (finished && !turnedOff)
        {
            for (var i = 0; i < emitter.Length; i++)
            {
                emitter[i].SetActive(false);
            }
            finished = false;
            // Both fades start at once, and finished turns true only when the second light's fade
            // completes.
            turnedOff = true;
            LeanTween.value(lightSource.gameObject, (val) =>
            {
                light.intensity = val;
            }, light.intensity, 0, 0.4f).setOnComplete(() =>
            {
                lightSource.SetActive(false);
            });
            LeanTween.value(lightSource2.gameObject, (val) =>
            {
                light2.intensity = val;
            }, light2.intensity, 0, 0.4f).setOnComplete(() =>
            {
                lightSource2.SetActive(false);
                finished = true;
            });
        }
    }
}
