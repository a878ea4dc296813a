/*
 * Fades a speech bubble's images to 40% alpha over hideTime after waiting half the given delay,
 * then hides it through SpeechBubble.inst and re-allows path recreation inside a dungeon.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HideSpeechBubble : MonoBehaviour
{
	public float delayTime = 2f;

	private Image[] images;

    private Text[] text;

    private Action<Text, float, float> textFadeOut;

    public float hideTime = 2f;

    private bool started;

	public HideSpeechBubble()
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

	public void OnEnable(int delay)
	{
		// started blocks a second run until a fade completes and clears it.
		if(started)
		{
			return;
		}

		started=true;

		if (images == null)
		{
			images = GetComponentsInChildren<Image>();
		    text = GetComponentsInChildren<Text>();
        }

		StopCoroutine(Coroutine(delay));

		StartCoroutine(Coroutine(delay));
	}

	public void OnDisable()
	{
		// Full alpha is restored on disable so the bubble is opaque when shown again.
		Image[] array = images;
		for (int i = 0; i < array.Length; i++)
		{
			Image image = array[i];
			image.color = new Color(image.color.r, image.color.g, image.color.b, 1f);
		}
	}

	private IEnumerator Coroutine(float delay)
	{
		yield return new WaitForSeconds(delay / 2f);
		for (int i = 0; i < images.Length; i++)
		{
			Image img = images[i];

			LeanTween.alpha(img.rectTransform, 0.4f, hideTime).setEase(LeanTweenType.easeInOutQuad).onComplete = () =>
			{
				if (Global.player.enteredDungeon)
					Global.player.pathRecreateAllowed = true;
				
				SpeechBubble.inst.HideBubble();
				started=false;

			};
		}
	}
}
