using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Toggle that moves obj horizontally to OnPosition or OffPosition to match its state.
/// </summary>
public class ToogleWithSlide : Toggle
{
    public RectTransform obj;
    public float OnPosition;
    public float OffPosition;

    protected override void Start()
    {
        base.Start();
        // The switch sound is hooked up only when obj is set.
        if (obj != null)
        {
            onValueChanged.AddListener(delegate (bool a)
            {
                Global.uiSound.ButtonSwitch();
            });
        }

        onValueChanged.AddListener(delegate (bool isOn)
        {
            OnValueChanged(isOn);
        });
        // Applies the starting state once, since onValueChanged does not fire for it; nothing moves
        // when obj is unset.
        OnValueChanged(isOn);
    }

    void OnValueChanged(bool value)
    {
        if (obj == null)
            return;
        Vector2 pos = obj.anchoredPosition;
        pos.x = value ? OnPosition : OffPosition;
        obj.anchoredPosition = pos;
    }

}
