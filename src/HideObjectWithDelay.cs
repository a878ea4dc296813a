/*
 * Fades a popup's images to 40% alpha and then deactivates it. OnEnable caches child images once
 * and starts a coroutine that waits half of delayTime and tweens over the other half, so the
 * default 2 seconds gives 1 second of wait and 1 of fade. Images named "NewSkillTooltip" are never
 * faded, and a root with that name is hidden through ResetColor instead.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HideObjectWithDelay : MonoBehaviour
{
	public float delayTime = 2f;

	private Image[] images;

    private Text[] text;

    private Action<Text, float, float> textFadeOut;

    public HideObjectWithDelay()
	{
	}

	public void OnEnable()
	{
		if (images == null)
		{
			images = GetComponentsInChildren<Image>();
			text = GetComponentsInChildren<Text>();
		}
		StartCoroutine(Coroutine(delayTime));
	}

	public void OnDisable()
	{
	    // Alpha goes back to 1 on disable so the next enable starts fully opaque; the
	    // NewSkillTooltip root and images are left alone.
	    if (transform.name != "NewSkillTooltip")
	    {
	        for (int i = 0; i < images.Length; i++)
	        {
	            if (images[i].transform.name != "NewSkillTooltip")
	            {
	                images[i].color = new Color(images[i].color.r, images[i].color.g, images[i].color.b, 1f);
	            }
	        }
	    }
	}

	private IEnumerator Coroutine(float delay)
	{
		yield return new WaitForSeconds(delay / 2f);
		for (int i = 0; i < images.Length; i++)
		{
			Image img = images[i];
		    if (img.transform.name != "NewSkillTooltip")
		    {
		        LeanTween.alpha(img.rectTransform, 0.4f, delayTime / 2f).setEase(LeanTweenType.easeInOutQuad).onComplete = ()
		            =>
		        {
		            // Each finished fade re-allows path recreation inside a dungeon, hides the
		            // object and unlocks the inventory; this runs once per faded image.
		            if (Global.player.enteredDungeon)
		                Global.player.pathRecreateAllowed = true;
		            if (transform.name != "NewSkillTooltip")
		            {
		                gameObject.SetActive(false);
		                ActionBar.inst.dontOpenInventory = false;
		            }
		        };
		    }
		}        
	    if (transform.name == "NewSkillTooltip")
	    {
	        LeanTween.delayedCall(delayTime/2f, ResetColor);
            ActionBar.inst.dontOpenInventory = false;
	        ActionBar.inst.dontOpenDungeonMap = false;
        }
	}
    private void ResetColor()
	{
        gameObject.SetActive(false);
        
        ActionBar.inst.dontOpenInventory = false;
	    for (int i = 0; i < images.Length; i++)
	    {
	        if (images[i].transform.name != "NewSkillTooltip")
	        {
	            images[i].color = new Color(images[i].color.r, images[i].color.g, images[i].color.b, 1f);
	        }
	    }
    }
}
