using UnityEngine;
using UnityEngine.SceneManagement;
#if UNITY_EDITOR
using UnityEditor;
#endif
using System;

public class TavernLightControl : MonoBehaviour
{
    private bool changeLight = true;
    private int rndIntens;
    private float newIntens;
    private float startIntens;

    private Light light;
    #region START
    public void Start()
    {
        light = gameObject.GetComponent<Light>();
    }
    #endregion

    private void FixedUpdate()
    {
        if (SceneManager.GetActiveScene().name == "Tavern")
        {
            if (changeLight == true)
            {
                startIntens = light.intensity;
                changeLight = false;
                rndIntens = UnityEngine.Random.Range(0, 101);
                if (rndIntens > 60)
                {
                    newIntens = 0.5f;
                }
                else if (rndIntens > 30)
                {
                    newIntens = UnityEngine.Random.Range(0.25f, 0.45f);
                }
                else if (rndIntens > 15)
                {
                    newIntens = UnityEngine.Random.Range(0.05f, 0.25f);
                }
                else
                {
                    newIntens = UnityEngine.Random.Range(0.55f, 0.7f);
                }
            }
            else if (newIntens < startIntens && light.intensity > newIntens)
            {
                light.intensity -= 0.005f;
            }
            else if (newIntens > startIntens && light.intensity < newIntens)
            {
                light.intensity += 0.005f;
            }
            else
            {
                changeLight = true;
            }
        }
    }
}
