/*
 * Shows a level's objectives as a row of condition icons on a panel that slides in, then either
 * dismisses it or loads the level. OnEnable pauses the game, rebuilds the icons and starts the
 * open tween. Exit and Play do nothing until that tween has finished. The close tween's completion
 * unpauses, loads the level if Play was chosen, and deactivates the object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using I2.Loc;

public class DungeonObjective : MonoBehaviour {

	public GameObject mapItems;

	public Text title1;
	public Text title2;
	public GameObject objectiveImage;
	public GameObject gameLevelLoading;

	public int levelIndex;

	private bool allowToCloseObjective;

	private bool playLevel;

	private void OnEnable(){
		Global.gamePaused = true;
		Global.activeScreen = ActiveScreenType.DungeonObjective;

		// Every sibling of the template image is an icon from an earlier opening; Destroy is
		// deferred to the end of the frame, so the children are still there while the loop walks
		// them.
		if(objectiveImage.transform.parent.childCount > 1)
		{
			foreach(Transform child in objectiveImage.transform.parent.gameObject.transform) {
				if (child.gameObject != objectiveImage) {
					Destroy(child.gameObject);
				}
			}
		}

		objectiveImage.SetActive (true);

		// levelIndex is one-based; the event is generated once and stored on the level, so
		// reopening shows the same conditions.
		if (Global.gameLevels[levelIndex - 1].dungeonEvent == null) {
			EventGenerator eventGenerator = new EventGenerator();
			Global.gameLevels[levelIndex - 1].dungeonEvent = eventGenerator.dungeonEvent;
		}

		var conditionList = Global.gameLevels[levelIndex - 1].dungeonEvent.GetConditions;

		for (int i = 0; i < conditionList.Count; i++) {
			GameObject conditionImage = Instantiate(objectiveImage) as GameObject;
			conditionImage.transform.SetParent(objectiveImage.transform.parent.gameObject.transform);
			conditionImage.transform.localPosition = new Vector3(0f,0f,0f);
			conditionImage.transform.localEulerAngles = new Vector3(0f,0f,0f);
			conditionImage.transform.localScale = new Vector3(1f,1f,1f);
			conditionImage.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprites/DungeonObjectives/Icon " + (int)conditionList [i].conditionType);
			// Icons are spaced 200 apart and centred on zero: for three conditions x is -200, 0
			// and 200.
			conditionImage.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-(100 * (conditionList.Count - 1)) + 200 * i, 0);
		}

		if (conditionList.Count == 1) {
			Debug.Log("IF u see this message contact with DevTeam");
			title1.text = "DUNGEON OBJECTIVE";
			title2.text = "The dungeon has following objective:";
		} else {
			Debug.Log("IF u see this message contact with DevTeam");
			title1.text = "DUNGEON OBJECTIVES";
			title2.text = "The dungeon has following objectives:";
		}
		// The template is turned off only after cloning, so the clones stay active and only it is
		// hidden.
		objectiveImage.SetActive (false);

		allowToCloseObjective = false;
		playLevel = false;
		OpenObjective ();
	}

	private void OpenObjective() {
		GameObject image = gameObject.transform.GetChild(1).gameObject;
		float startPosY = image.GetComponent<RectTransform>().anchoredPosition.y;

		// Child 0 is an overlay faded to alpha 100/255, and child 1 is the panel moved down 565
		// units, both over half a second.
		LeanTween.value(image, updateValue1, 0, 100f / 255f, 0.5f).setEase(LeanTweenType.easeInOutQuad);
		var t = LeanTween.value(image, updateValue, startPosY,startPosY - 565, 0.5f).setEase(LeanTweenType.easeInOutQuad);
		t.onComplete = (() => { allowToCloseObjective = true; });
	}

	private void CloseObjective() {
		allowToCloseObjective = false;
		GameObject image = gameObject.transform.GetChild(1).gameObject;
		float startPosY = image.GetComponent<RectTransform>().anchoredPosition.y;

		LeanTween.value(image, updateValue1, 100f / 255f, 0, 0.5f).setEase(LeanTweenType.easeInOutQuad);
		var t = LeanTween.value(image, updateValue, startPosY,startPosY + 565, 0.5f).setEase(LeanTweenType.easeInOutQuad);
		// Pause and active screen are cleared only after the slide-out finishes.
		t.onComplete = (() => { 
			Global.gamePaused = false;
			Global.activeScreen = ActiveScreenType.None;
			if(playLevel)
			mapItems.GetComponent<MapItems>().LoadSelectedLevel(levelIndex);
			gameObject.SetActive(false);
		});
	}

	private void updateValue(float val){
		Vector2 anchPos = gameObject.transform.GetChild(1).gameObject.GetComponent<RectTransform>().anchoredPosition;
		gameObject.transform.GetChild(1).gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(anchPos.x,val);
	}
	
	private void updateValue1(float val){
		gameObject.transform.GetChild(0).gameObject.GetComponent<Image>().color = new Color(0,0,0,val);
	}

	public void Exit(){
		if(allowToCloseObjective)
		CloseObjective ();
	}

	public void Play(){
		if (!allowToCloseObjective)
			return;
		playLevel = true;
		CloseObjective ();
	}
}
