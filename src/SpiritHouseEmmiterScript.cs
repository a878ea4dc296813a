/*
 * Switches a brazier's emitter children and light on when its mesh is visible and the player is
 * near, and fades the light out otherwise. FixedUpdate checks visibility and distance on every
 * physics step. The finished flag blocks new decisions while a 0.4-second LeanTween fade runs, and
 * turnedOff records whether the next turn-on needs a fade-in from zero.
 */
using UnityEngine;

public class SpiritHouseEmmiterScript : MonoBehaviour
{
    private CameraMovement _cameraMov;

    public GameObject lightSource;
    Light light;

    MeshRenderer renderer;

    private bool turnedOff = false;

    /// <summary>
    /// Holds exactly two emitter children. A third child whose name contains BrazierEmitter
    /// overflows the array, and a missing one leaves a null slot that the SetActive calls throw on.
    /// </summary>
    private GameObject[] _emitter = new GameObject[2];
        
    float normalIntens = 1.5f;

    bool finished=true;

    /// <summary>
    /// Rescans the direct children on every access and refills the array in child order.
    /// </summary>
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
        renderer = gameObject.GetComponent<MeshRenderer>();

        light = lightSource.gameObject.GetComponent<Light>();
    }

    void FixedUpdate()
    {
        // The radius scales with camera zoom: zoomLevel 8 gives 12 units, and without a
        // CameraMovement component the fallback 10 gives 15.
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

            if (turnedOff)
            {
                finished = false;

                // Intensity is zeroed before the tween reads it as its start value, so the fade
                // always runs from 0 to 1.5.
                light.intensity = 0;
                LeanTween.value(lightSource.gameObject, (val) =>
                {
                    light.intensity = val;
                }, light.intensity, normalIntens, 0.4f).setOnComplete(()=>
                {
                    finished = true;
                    turnedOff = false;
                });
            }
        }
        else if (finished && !turnedOff)
        {
            for (var i = 0; i < emitter.Length; i++)
            {
                emitter[i].SetActive(false);
            }
            finished = false;
            turnedOff = true;
            LeanTween.value(lightSource.gameObject, (val) =>
            {
                light.intensity = val;
            }, light.intensity, 0, 0.4f).setOnComplete(() =>
            {
                lightSource.SetActive(false);
                finished = true;
            });
        }
    }
}
