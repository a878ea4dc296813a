/*
 * Shows a loading screen while another scene loads additively. LoadScene blocks input and runs two
 * coroutines. LoadALevel starts the load with activation held back. ProgressCoroutine repeatedly
 * tweens the bar toward the load progress, allows activation once the bar nears 0.9, and unloads
 * the active scene when the bar reaches 1. Destroying this object runs OnLevelLoadingComplete,
 * which unblocks input and reloads options and inventory. In the GameEnter scene, Start fades the
 * screen in and then loads the Tavern.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

// used for loading levels
public class SceneTransitionManager : MonoBehaviour, ISceneTransitionManager {
	// show gui manager
	public bool GuiEnabled=true;

	// fade
	private CanvasGroup canvasGroup;

	// progress bar
	private Image progressBar;

	// progress text
	private Text progressText;

	// async
	private AsyncOperation async;
	private string name;

	protected Dictionary<string,Transform> list;

	void Awake () {
		GetReferences ();
	}

	protected void GetReferences () {
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tavern" || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "DungeonScene") CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;

		// ProgressBar and ProgressText children must exist; otherwise the dictionary indexer
		// throws during Awake.
		list = gameObject.GetChildrenAsDictionary<Transform>();
		progressBar = list ["ProgressBar"].GetComponent<Image> ();
		progressText = list ["ProgressText"].GetComponent<Text> ();

		progressBar.fillAmount = 0;
		progressText.text = "0%";

		// grab the canvas group
		canvasGroup = GetComponent<CanvasGroup> ();
	}
		
	protected void Start() {
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name == "GameEnter") {
			LTDescr descr = LeanTween.value (this.gameObject, updateOpacity, 0f, 1f, 1).setEase (LeanTweenType.easeInOutQuad);
			descr.onComplete = () => {
				TavernMainMenu.currentLevelStatus = false;
				LoadScene ("Tavern");
			};
		}
	}

	private IEnumerator LoadALevel(string levelName)
	{
		name = levelName;
		async=SceneManager.LoadSceneAsync (levelName, LoadSceneMode.Additive);
		// Unity stops an async load at progress 0.9 while activation is disabled, which is why the
		// bar check below waits for about 0.89 before it allows activation.
		async.allowSceneActivation = false;
		yield return async;
	}

	private IEnumerator ProgressCoroutine(float time) {
		if (async != null) {
			yield return new WaitForSeconds (time);
			// Each pass waits time seconds before this check, and the bar only follows
			// async.progress, so activation is allowed on the pass after the bar catches up with
			// the 0.9 hold.
			if (progressBar.fillAmount >= 0.89f) {
				async.allowSceneActivation = true;
			}
			LTDescr desc = LeanTween.value (progressBar.gameObject, (float value) => {
				progressBar.fillAmount = value;
				progressText.text = ((int)(value * 100)).ToString () + "%";
			}, progressBar.fillAmount, async.progress, time).setEase (LeanTweenType.easeInOutQuad);
			desc.onComplete = () => {
				// The scene unloaded here is the active one, not the scene loaded additively.
				if (progressBar.fillAmount == 1) {
					GuiEnabled=true;
					SceneManager.UnloadScene (SceneManager.GetActiveScene ().name);
				}
			};
			// The coroutine restarts itself, one pass per time interval, until the bar is full.
			if (progressBar.fillAmount != 1) {
				StartCoroutine (ProgressCoroutine (time));
			}
		}
	}

	public void LoadScene(string sceneName) {
		if (InputBlocker.inst != null) {
			InputBlocker.inst.blockEnable = true;
		}
		GuiEnabled=false;
		StartCoroutine (LoadALevel (sceneName));
		StartCoroutine (ProgressCoroutine(1f));
	}

	protected virtual void OnLevelLoadingComplete() {
		if (InputBlocker.inst != null) {
			InputBlocker.inst.blockEnable = false;
		}
		SaveManager.inst.LoadOptions ();
		SaveManager.inst.LoadOptions ();
		Inventory.inst.UpdateItems();

	}

	public void OnDestroy() {
		// Load completion runs when this object is destroyed, not when the load operation
		// finishes.
		OnLevelLoadingComplete ();
	}
		
	private void updateOpacity (float val) {
		canvasGroup.alpha = val;
	}

}
