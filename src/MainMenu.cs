/*
 * Runs the main menu. Its buttons open the character selection, achievements and options panels,
 * quit the application or open external pages. Escape closes the achievements or options panel
 * that Global.activeScreen names. Two coroutines animate the decor: BackgroundAnimation flashes
 * lightning panels by tweening their alpha, and EyesItemAnimation blinks the eyes image. Each
 * coroutine sets its started flag on entry and clears it at the end.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Resources = UnityEngine.Resources;

public class MainMenu : MonoBehaviour
{
	public Image background;
	public Image middleground;
	public Image lighting1;
	public Image lighting2;
	public Image panel1;
	public Image panel2;
	public Image eyesItem;
	
	public GameObject characterSelection;

	public GameObject achievements;
	public GameObject options;
	
	private float currentTime;
	private bool animationStarted;
	private bool eyesAnimationStarted;
	public CursorMode cursorMode = CursorMode.Auto;
	public Vector2 hotSpot = Vector2.zero;

	/// <summary>
	/// Resets the cursor to the default whenever the menu is enabled.
	/// </summary>
	private void OnEnable()
	{
		CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
	}
	
	private void FixedUpdate()
	{
		if (currentTime < Time.time - 1f && animationStarted == false)
		{
		}
		
		if (eyesAnimationStarted == false)
		{
		}
	}
	
	
	private void Update()
	{
		// Escape closes only the achievements or options screen; with any other active screen it
		// does nothing here.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (Global.activeScreen == ActiveScreenType.Achievements)
			{
				achievements.GetComponent<Achievements>().Exit();
			}
			else if (Global.activeScreen == ActiveScreenType.Options)
			{
				options.GetComponent<Options>().Exit();
			}
		}
	}
	
	public void playButton()
	{
		characterSelection.SetActive(true);
	}
	
	public void achievementsButton()
	{
		achievements.SetActive(true);
	}
	
	public void optionsButton()
	{
		options.SetActive(true);
	}
	
	public void exitButton()
	{
		Application.Quit();
	}
	
	
	/// <summary>
	/// Opens a fixed external page in the system browser; the two methods below do the same for
	/// other pages.
	/// </summary>
	public void FacebookLink()
	{
		Application.OpenURL("https://www.facebook.example/pages/game-page");
	}
	
	public void TwitterLink()
	{
		Application.OpenURL("https://twitter.example/game-page");
	}
	
	public void GoogleLink()
	{
		Application.OpenURL("https://plus.google.example/game-page/");
	}
	
	/// <summary>
	/// One lightning cycle: an optional double flash on panel1, a single flash on panel2, then a
	/// random pause.
	/// </summary>
	private IEnumerator BackgroundAnimation()
	{
		animationStarted = true;
		Random.seed = (int)DateTime.Now.Ticks;
		
		// Integer Random.Range excludes its maximum, so this waits 1 to 4 whole seconds and the
		// later Range(3, 10) waits are 3 to 9.
		yield return new WaitForSeconds((float)Random.Range(1, 5));
		
		// Range(0, 100) yields 0 to 99, so the values 26 to 99, 74 cases in 100, get the panel1
		// double flash.
		if (Random.Range(0, 100) > 25)
		{
			lighting1.enabled = true;
			// Each flash tweens alpha up to 0.8 in 0.15 seconds, holds until 0.25 seconds have
			// passed, then fades back over 0.25 seconds.
			LeanTween.value(gameObject, updateValue1, 0f, 0.8f, 0.15f).setEase(LeanTweenType.easeInOutQuad);
			
			yield return new WaitForSeconds(0.25f);
			
			LeanTween.value(gameObject, updateValue1, 0.8f, 0f, 0.25f).setEase(LeanTweenType.easeInOutQuad);
			lighting1.enabled = false;
			
			yield return new WaitForSeconds(0.35f);
			
			LeanTween.value(gameObject, updateValue1, 0f, 0.8f, 0.15f).setEase(LeanTweenType.easeInOutQuad);
			
			yield return new WaitForSeconds(0.25f);
			
			LeanTween.value(gameObject, updateValue1, 0.8f, 0f, 0.25f).setEase(LeanTweenType.easeInOutQuad);
			
			yield return new WaitForSeconds((float)Random.Range(3, 10));
		}
		
		lighting2.enabled = true;
		LeanTween.value(gameObject, updateValue2, 0f, 0.8f, 0.15f).setEase(LeanTweenType.easeInOutQuad);
		
		yield return new WaitForSeconds(0.25f);
		
		lighting2.enabled = false;
		LeanTween.value(gameObject, updateValue2, 0.8f, 0f, 0.25f).setEase(LeanTweenType.easeInOutQuad);
		
		yield return new WaitForSeconds((float)Random.Range(3, 10));
		
		// Marks the end of the cycle and clears the flag so a new cycle may begin.
		currentTime = Time.time;
		animationStarted = false;
		
		yield return new WaitForEndOfFrame();
	}
	
	/// <summary>
	/// Changes only panel1's alpha and keeps its RGB; updateValue2 does the same for panel2.
	/// </summary>
	private void updateValue1(float val)
	{
		Color temp = panel1.color;
		panel1.color = new Color(temp.r, temp.g, temp.b, val);
	}
	
	private void updateValue2(float val)
	{
		Color temp = panel2.color;
		panel2.color = new Color(temp.r, temp.g, temp.b, val);
	}
	
	/// <summary>
	/// Hides the eyes image for 0.15 seconds between random waits of 1 to 4 seconds, which reads as
	/// a blink.
	/// </summary>
	private IEnumerator EyesItemAnimation()
	{
		eyesAnimationStarted = true;

		Random.seed = (int)DateTime.Now.Ticks;
		
		yield return new WaitForSeconds((float)Random.Range(1, 5));
		
		eyesItem.enabled = false;
		
		yield return new WaitForSeconds(0.15f);
		
		eyesItem.enabled = true;
		
		yield return new WaitForSeconds((float)Random.Range(1, 5));
		
		eyesAnimationStarted = false;

		yield return new WaitForEndOfFrame();
	}
}
