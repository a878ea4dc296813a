/*
 * Shows the player's level and tweens an experience fill image toward a fraction; values above 1
 * are capped and negative ones leave the bar unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpBar {

	public Image slider1;
    public Text levelText;
    private bool doLevelUp;

    public ExpBar(string imageName, string levelName)
    {

        slider1 = GameObject.Find(imageName).GetComponent<Image>();
        levelText = GameObject.Find(levelName).GetComponent<Text>();
    }

    public void SetSlider(float value)
    {
        levelText.text = Global.player.level.ToString();

		
		if(value > 1f)
		  value = 1f;

        if (value >= 0f && value <= 1f)
        {
			
			LeanTween.cancel(slider1.gameObject);
            LeanTween.value(slider1.gameObject, updateValue1, slider1.fillAmount,value, 0.1f).setEase(LeanTweenType.easeInOutQuad);
        }
    }

    private void updateValue1(float val)
    {
		slider1.fillAmount = val;

        // During a level-up the bar first fills to 1, then restarts at 0 and
        // UserInterface.SetPlayerExperience is called to redraw it.
        if (val == 1f && doLevelUp)
        {
			
			
            doLevelUp = false;
            slider1.fillAmount = 0;
            UserInterface.SetPlayerExperience();
        }
    }

    public void DoLevelUp()
    {
        doLevelUp = true;
        SetSlider(1f);
    }

	
}
