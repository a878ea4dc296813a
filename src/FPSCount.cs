using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Frames per second, counted over half-second spans and written to the Text on the same object.
/// DeveloperScript toggles the component (F key); the text is hidden while it is off.
/// </summary>
public class FPSCount : MonoBehaviour
{
    public float updateInterval = 0.5f;
    public float fps;
    private Text label;
    private int frames;
    private float intervalStart;

    void OnEnable()
    {
        label = GetComponent<Text>();
        frames = 0;
        intervalStart = Time.unscaledTime;
        if (label != null)
        {
            label.enabled = true;
        }
    }

    void OnDisable()
    {
        if (label != null)
        {
            label.enabled = false;
        }
    }

    void Update()
    {
        frames++;
        float elapsed = Time.unscaledTime - intervalStart;
        if (elapsed >= updateInterval)
        {
            fps = frames / elapsed;
            frames = 0;
            intervalStart = Time.unscaledTime;
            if (label != null)
            {
                label.text = fps.ToString("F1") + " FPS";
            }
        }
    }
}
