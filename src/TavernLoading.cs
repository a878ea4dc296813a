/*
 * Drives the loading screen shown before the tavern menu. When Global.gameLevels is null, Awake
 * loads the save data, starts a lightning animation and turns on the audio system, and FixedUpdate
 * fills a progress bar by 0.01 per physics step. When the bar reaches 1, the screen's CanvasGroup
 * fades out over 0.5 s, and then the main menu is enabled and this object is deactivated. When the
 * levels already exist, Awake skips the bar, hands the menu over and hides both objects at once.
 * While this object is enabled, every finished scene load triggers a save.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class TavernLoading : MonoBehaviour {
	public GameObject mainMenu;
	public GameObject map;
	public GameObject mapItems;
	public Image lighting1;
	public Image lighting2;
	public Image panel1;
	public Image panel2;
	private float currentTime;
	public GameObject audioSystem;
	public Image slider1;
	public RectTransform slider2;
	private float sliderValue = 0f;
	private CanvasGroup canvasGroup;
	private bool changeOpacity = false;
	
	void Awake()
	{		
		ResourceManager.ResourcesLoad();
		SaveManager.inst.Awake();

		// Global.gameLevels being set means the loading bar is skipped. Deactivating this object
		// here also stops FixedUpdate, so the fade, which needs canvasGroup (only fetched in the
		// else branch), cannot run.
		if (Global.gameLevels != null)
		{
			Global.gamePaused = false;
			Global.activeScreen = ActiveScreenType.None;

			if (SaveManager.inst.initialSave.dungeonData != null)
			{
				Global.GetCurrentLevelIndex = SaveManager.inst.initialSave.dungeonData.level;
			}

			// The menu is handed over at once, as the fade's end hands it over on the first load, so that its
			// OnEnable (when the exit door shows it) makes its buttons interactable.
			mainMenu.GetComponent<TavernMainMenu>().enableMainMenu = true;
			mainMenu.SetActive(false);
			gameObject.SetActive(false);
		} 
		else
		{
			canvasGroup = gameObject.GetComponent<CanvasGroup>();
			
			// Casting the long tick count to int keeps only its low 32 bits, which is enough for a
			// seed that differs between launches.
			UnityEngine.Random.seed = (int)DateTime.Now.Ticks;
			SetSlider(sliderValue);
			SaveManager.inst.LoadData();
			SaveManager.inst.initialSave.LoadData();
			StartCoroutine(BackgroundAnimation());
			StartCoroutine(LoadAudioResources());
		}
	}
	
	void FixedUpdate () {
		sliderValue += 0.01f;
		SetSlider(sliderValue);

		// changeOpacity makes the fade start only once. sliderValue keeps growing past 1, and
		// SetSlider then ignores it, so the bar stays full.
		if (sliderValue >= 1f && !changeOpacity)
		{
			changeOpacity = true;

			LTDescr lt = LeanTween.value(gameObject, updateOpacity , 1f, 0f ,0.5f).setEase(LeanTweenType.easeInQuad);

			lt.onComplete = () =>
			{
				mainMenu.GetComponent<TavernMainMenu>().enableMainMenu = true;
				mainMenu.GetComponent<TavernMainMenu>().OnEnable();
				gameObject.SetActive(false);
			};
		}
	}

	private IEnumerator LoadAudioResources()
	{
		audioSystem.SetActive(true);
		yield return null;
	}

	/// <summary>
	/// Values outside 0..1 are ignored. At 0 both bar parts are hidden. Otherwise the knob is
	/// placed at 277.4 - (1 - value) * 544. For example, 0.5 gives 5.4, 1 gives 277.4, and 0.01
	/// gives about -261.2.
	/// </summary>
	public void SetSlider(float value )
	{
		if (0f <= value && value <= 1f)
		{
			if (value == 0f)
			{
				slider1.gameObject.SetActive(false);
				slider2.gameObject.SetActive(false);
			}
			else
			{
				slider1.gameObject.SetActive(true);
				slider2.gameObject.SetActive(true);
				slider1.fillAmount = value;
				slider2.anchoredPosition = new Vector2(277.4f - (1f - value) * 272f * 2f , 0);
			}
		}
	}
	
	private void updateOpacity(float val)
	{
		canvasGroup.alpha = val;
	}

	/// <summary>
	/// Runs once, not in a loop. It waits 1 to 4 s, since the integer Range excludes its maximum. A
	/// draw of 26 to 99 (74 of 100 values) plays a double flash on panel1, and then a single flash
	/// always plays on panel2.
	/// </summary>
	private IEnumerator BackgroundAnimation()
	{
		UnityEngine.Random.seed = (int)DateTime.Now.Ticks;
		
		yield return new WaitForSeconds(UnityEngine.Random.Range(1,5));

		if (UnityEngine.Random.Range(0, 100) > 25)
		{
			lighting1.enabled = true;
			LeanTween.value(gameObject, updateValue1 , 0f, 0.8f, 0.15f).setEase(LeanTweenType.easeInQuad);	
			yield return new WaitForSeconds(0.25f);
			LeanTween.value(gameObject, updateValue1 , 0.8f, 0f, 0.25f).setEase(LeanTweenType.easeInQuad);	
			lighting1.enabled = false;	
			yield return new WaitForSeconds(0.35f);
			LeanTween.value(gameObject, updateValue1 , 0f, 0.8f, 0.15f).setEase(LeanTweenType.easeInQuad);	
			yield return new WaitForSeconds(0.25f);
			LeanTween.value(gameObject, updateValue1 , 0.8f, 0f, 0.25f).setEase(LeanTweenType.easeInQuad);
			yield return new WaitForSeconds(UnityEngine.Random.Range(3, 10));
		}

		lighting2.enabled = true;
		LeanTween.value(gameObject, updateValue2 , 0f, 0.8f, 0.15f).setEase(LeanTweenType.easeInQuad);	
		yield return new WaitForSeconds(0.25f);
		lighting2.enabled = false;	
		LeanTween.value(gameObject, updateValue2 , 0.8f, 0f, 0.25f).setEase(LeanTweenType.easeInQuad);
		yield return new WaitForSeconds(UnityEngine.Random.Range(3, 10));
		currentTime = Time.time;
		yield return new WaitForEndOfFrame();
	}
	
	/// <summary>
	/// Only the alpha changes, so the panel's tint is kept while the tween drives it.
	/// </summary>
	private void updateValue1(float val)
	{
		Color color = panel1.color;
		panel1.color = new Color(color.r, color.g, color.b, val);
	}
	
	private void updateValue2(float val)
	{
		Color color = panel2.color;
		panel2.color = new Color(color.r, color.g, color.b, val);
	}

	/// <summary>
	/// Subscribing here and removing it in OnDisable keeps the save handler registered only while
	/// this object is active.
	/// </summary>
	void OnEnable()
	{
		SceneManager.sceneLoaded += OnLevelFinishedLoading;
	}
	
	void OnDisable()
	{
		SceneManager.sceneLoaded -= OnLevelFinishedLoading;
	}
	
	public void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
	{
		SaveManager.inst.SaveGame(0f);
	}
}
