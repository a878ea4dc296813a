/*
 * Shows a fill level from 0 to 1 for a skill item, with a frame, a filled Image and a moving
 * marker; a value of 0 hides all three parts.
 */
using UnityEngine;
using UnityEngine.UI;
public class SliderMotionSkillItem : MonoBehaviour
{
    public RectTransform slider1;
    public Image slider2;
    public RectTransform slider3;
    public void SetSlider(float value)
    {
        if (value >= 0 && value <= 1)
        {
            if (value == 0)
            {
                slider1.gameObject.SetActive(false);
                slider2.gameObject.SetActive(false);
                slider3.gameObject.SetActive(false);
            }
            else
            {
                slider1.gameObject.SetActive(true);
                slider2.gameObject.SetActive(true);
                slider3.gameObject.SetActive(true);
                slider2.fillAmount = value;
                // The marker spans -41 to 41, so 0.5 gives 0 and 0.25 gives 41 - 0.75 * 82 =
                // -20.5.
                slider3.anchoredPosition = new Vector2(41 - (1 - value) * 41 * 2, 50);
            }
        }
    }

}
