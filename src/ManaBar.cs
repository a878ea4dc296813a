/*
 * Mirror of the health bar for mana: the text shows current and maximum mana, and a fill image and
 * sliding marker are tweened toward a 0..1 fraction.
 */
using UnityEngine;
using UnityEngine.UI;

public class ManaBar
{
    public Image slider1;
    public RectTransform slider2;
    private GameObject ManaValue;
    private Text mpValue;
    private Text mpValue2;

    public ManaBar(string imageName1, string imageName2)
    {
        ManaValue = GameObject.Find("ManaValue");
        mpValue = ManaValue.GetComponent<Text>();
        mpValue2 = ManaValue.GetComponent<Text>();

        slider1 = GameObject.Find(imageName2).GetComponent<Image>();
        slider2 = GameObject.Find(imageName1).GetComponent<RectTransform>();
    }

    public void SetSlider(float value)
    {
        mpValue.text = Global.player.mana.current + " / " + Global.player.mana.max;
        mpValue2.text = Global.player.mana.current + " / " + Global.player.mana.max;

        if (value >= 0f && value <= 1f)
        {
            LeanTween.cancel(slider1.gameObject);
            LeanTween.value(slider1.gameObject, updateValue1, slider1.fillAmount, value, 0.1f).setEase(LeanTweenType.easeInOutQuad);
            // The marker moves the other way: x = 441.9 - (1 - value) * 369, so full mana gives
            // 441.9, half 257.4 and empty 72.9; both tweens are keyed to the fill image, so the
            // cancel above stops earlier ones.
            LeanTween.value(slider1.gameObject, updateValue2, slider2.anchoredPosition.x, 441.9f - ((1f - value) * 184.5f * 2), 0.1f).setEase(LeanTweenType.easeInOutQuad);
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
