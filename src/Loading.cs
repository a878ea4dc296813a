/*
 * Drives the startup loading screen. Start either skips straight to the map when level data is
 * already held in Global, or seeds the random generator and loads resources, options and save
 * data. FixedUpdate then raises a progress value by 0.01 per fixed step, draws it with SetSlider,
 * and shows the main menu after 100 steps.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Loading : MonoBehaviour
{
	public GameObject mainMenu;
	public GameObject map;
	public GameObject mapItems;
	public GameObject audioSystem;
	public Image slider1;
	public RectTransform slider2;
	
	private float sliderValue;
	
	private void Start()
	{
		// If skip load scene if data on game exists
		if (Global.gameLevels != null)
		{
			Global.gamePaused = false;
			Global.activeScreen = ActiveScreenType.None;
			
			map.SetActive(true);
			mapItems.SetActive(true);
			mainMenu.SetActive(false);
			gameObject.SetActive(false);

			
			return;
		}
		
		// Seed initialize
		Random.seed = (int)DateTime.Now.Ticks;
		
		// Setup initial view
		SetSlider(sliderValue);
		
		// Load game resources and data
		ResourceManager.ResourcesLoad();
		SaveManager.inst.LoadOptions();
		SaveManager.inst.LoadData();

		StartCoroutine(LoadSavedPlayers());
		StartCoroutine(LoadAudioResources());
	}
	
	private void FixedUpdate()
	{
		sliderValue += 0.01f;
		SetSlider(sliderValue);

		// Deactivating this object stops further FixedUpdate calls, so the menu is activated only
		// once.
		if (sliderValue >= 1) 
		{
			mainMenu.SetActive (true);
			gameObject.SetActive(false);
		}
	}
	
	private IEnumerator LoadAudioResources()
	{
		audioSystem.SetActive(true);
		
		yield return null;
	}
	
	private IEnumerator LoadSavedPlayers()
	{
		SaveManager.inst.LoadData();
		
		yield return null;
	}
	
	/// <summary>
	/// Values outside 0 to 1 are ignored and exactly 0 hides both parts. Otherwise slider2's x is
	/// 277.4 - (1 - value) * 544, so 0.5 gives 5.4 and 1 gives 277.4.
	/// </summary>
	public void SetSlider(float value)
	{
		if (value >= 0f && value <= 1f)
		{
			if (value == 0f)
			{
				slider1.gameObject.SetActive(false);
				slider2.gameObject.SetActive(false);
				return;
			}
			
			slider1.gameObject.SetActive(true);
			slider2.gameObject.SetActive(true);

			slider1.fillAmount = value;
			slider2.anchoredPosition = new Vector2(277.4f - (1f - value) * 272f * 2f, 0);
		}
	}
}
