/*
 * Shows current and maximum health as text and tweens a fill image plus a sliding marker toward a
 * 0..1 fraction; the first constructor name is the marker, the second the fill image.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar
{
    public Image slider1;
    public RectTransform slider2;
    private GameObject HealthValue;
    private Text hpValue;
    private Text hpValue2;

    public HealthBar(string imageName1, string imageName2)
    {
        HealthValue = GameObject.Find("HealthValue");

        hpValue = HealthValue.GetComponent<Text>();
        hpValue2 = HealthValue.GetComponent<Text>();

        slider1 = GameObject.Find(imageName2).GetComponent<Image>();
        slider2 = GameObject.Find(imageName1).GetComponent<RectTransform>();
    }

    public void SetSlider(float value)
    {

        hpValue.text = Global.player.health.current + " / " + Global.player.health.max;
        hpValue2.text = Global.player.health.current + " / " + Global.player.health.max;

        if (value >= 0f && value <= 1f)
        {
            LeanTween.cancel(slider1.gameObject);
            LeanTween.value(slider1.gameObject, updateValue1, slider1.fillAmount, value, 0.1f).setEase(LeanTweenType.easeInOutQuad);
            // Marker x is -440.2 + (1 - value) * 369: full health gives -440.2, half gives -255.7
            // and empty -71.2. Both tweens are keyed to the fill image, so the cancel above stops
            // both earlier ones.
            LeanTween.value(slider1.gameObject, updateValue2, slider2.anchoredPosition.x, -440.2f + ((1f - value) * 184.5f * 2), 0.1f).setEase(LeanTweenType.easeInOutQuad);
        }
    }

    private void updateValue1(float val)
    {
        slider1.fillAmount = val;

        
    }

    private void updateValue2(float val)
    {
        Vector2 pos = slider2.anchoredPosition;
        slider2.anchoredPosition = new Vector2(val, pos.y);
    }
}
