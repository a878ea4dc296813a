/*
 * Shows a fill level from 0 to 1 using three parts: a frame, a filled Image, and a marker that
 * travels with the fill's edge. At 0 all three parts are hidden. Values outside 0 to 1 are
 * ignored, and the slider keeps its last state.
 */
using UnityEngine;
using UnityEngine.UI;


public class SliderMotion : MonoBehaviour 
{
    public RectTransform slider1;
    public Image slider2;
    public RectTransform slider3;
    


    public void SetSlider(float value)
    {
        if (value >= 0  && value <= 1 )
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
                // The marker's x runs from -110 to 110 as the value goes from 0 to 1. For example,
                // 0.5 gives 0 and 0.75 gives 55.
                slider3.anchoredPosition = new Vector2(110 - (1-value)*110*2, 50);
            }

        }

       
    }
}
