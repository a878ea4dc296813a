/*
 * Drives the world map: a persistent singleton canvas that builds its locations and road images
 * from the "MapBase" child hierarchy, restores revealed and completed levels from the save, and
 * animates cloud and road reveals as levels open. Levels are addressed by a flat index where index
 * / 10 picks the location and index % 10 the entrance. The camera travels between the tavern view
 * and the map through LeanTween, tweening post-effect values along with the move. The
 * isInteractable setter switches the camera, the tavern button and every dungeon button together.
 * characterLocation and each GameLevel's players list are kept in step by UpdateCharacter, and
 * UpdateAllRibbons turns them into counters.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityStandardAssets.ImageEffects;

public class WorldMap : MonoBehaviour {

	//=======================================//
	//------------LINKS FOR BUTTONS----------//
	//=======================================//
	private Button _moveToTavernButton;
	/// <summary>
	/// The first read searches the scene for a MoveToTavernUIController and caches its button;
	/// later reads reuse the cached reference. Such a controller must exist on the first read, or
	/// the .button access throws.
	/// </summary>
	public Button moveToTavernButton {
		get {
			// warning Not fast if used always
			return _moveToTavernButton ?? (_moveToTavernButton = FindObjectOfType<MoveToTavernUIController> ().button);
		}
	}

	private static WorldMap _instance; // реализация синглетона
	/// <summary>
	/// Awake normally sets the instance first; this getter covers reads that come before it, and
	/// also marks the found object to survive scene loads. A WorldMap must exist in the scene, or
	/// _instance.gameObject throws.
	/// </summary>
	public static WorldMap inst
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<WorldMap> ();
				DontDestroyOnLoad (_instance.gameObject);
			}
			
			return _instance;
		}
	}

	private TavernCharacters _tavernCharacters;
	/// <summary>
	/// The getter finds and caches the scene's TavernCharacters on first read; DisbandParty
	/// replaces the cached value through the setter.
	/// </summary>
	public TavernCharacters tavernCharacters {
		get {
			return _tavernCharacters ?? (_tavernCharacters = FindObjectOfType<TavernCharacters> ());
		}
		set {
			_tavernCharacters = value;
		}
	}
    /// <summary>
    /// Maps each character to the GameLevel it currently sits on. Start seeds it from the save, and
    /// UpdateCharacter keeps it in step with the levels' players lists.
    /// </summary>
    public Dictionary<CharactersEnums,GameLevel> characterLocation = new Dictionary<CharactersEnums, GameLevel> ();

	/// <summary>
	/// Built in Awake, one entry per child of MapBase. Location j is constructed with j * 10, which
	/// matches the index / 10 addressing used elsewhere.
	/// </summary>
	public WorldMapLocation[] locations;

	private Animation animator;

	/// <summary>
	/// Added to an entrance's world position to place the camera over that entrance; LoadLevel and
	/// MoveToMap both use it.
	/// </summary>
	private Vector3 cameraOffset = new Vector3 (0, 2f, 1.5f);

    private bool _isInteractable = false;
    /// <summary>
    /// True while RevealLevel is animating and false again once it finishes.
    /// </summary>
    public bool isActivatedRevealAnimation = false;
    /// <summary>
    /// Set at the start of MoveToMap and cleared when the camera move completes, or at once for an
    /// instant move.
    /// </summary>
    public bool movingToMap = false;
    public bool dontDoAfterDeleteSave;

	/// <summary>
	/// Localized word the player must type to disband the party. MoveToTavern sets it and
	/// DisbandParty compares against it.
	/// </summary>
	private string keyWord;
	#region Animation 

	private Sprite[] revealedDungeon;

	#endregion

	//=======================================//
	//----------------TRADER-----------------//
	//=======================================//
	private GameObject _trader;
	/// <summary>
	/// GameObject.Find only returns active objects, so the reference has to be cached while the
	/// trader is still active. Awake reads this getter before it deactivates the trader, so the
	/// cached reference survives later hiding.
	/// </summary>
	public GameObject trader {
		get {
			if (_trader == null) {
				_trader = GameObject.Find ("TraderModel");
			}
			return _trader;
		}
		set {
			this._trader = value;
		}
	}

	//=======================================//
	//----------Interactable-Function--------//
	//=======================================//
	public bool isInteractable {
		get {
			return _isInteractable;
		} set {
			// A chained assignment gives the backing field and the camera's canMove flag the same
			// value.
			_isInteractable = WorldMapCameraController.inst.canMove = value;
			moveToTavernButton.gameObject.SetActive (value);
			moveToTavernButton.enabled = value;
			
			// Every entrance button in every location gets the same flag.
			for (int i = 0; i < locations.Length; i++)
			{
				foreach (var enterance in locations [i].enterances) {
					enterance.dungeon.interactable = _isInteractable;
				}
			}
			// The condition reads the first button's state, which was just set, so it only passes
			// when interaction is being enabled and the save shows level 0 never revealed. In that
			// case the first reveal starts instead of plain interaction.
			if (locations [0].enterances [0].dungeon.interactable && !SaveManager.inst.initialSave.gameLevels [0].isRevealed) {
				StartCoroutine ("FirstLevelRevealCoroutine");
			}
		}
	}

	/// <summary>
	/// Locks the camera and hides the tavern button, then plays the first cloud animation while the
	/// cloud images fade. It waits 1.1 times the clip length so the fade is done before the first
	/// entrance pops. It then marks level 0 revealed in the save and restores camera movement and
	/// the button. When the save's tutorial flag is unset, it also starts tutorial step 7.
	/// </summary>
	private IEnumerator FirstLevelRevealCoroutine() {
		Global.inviromentalSound.PlayWorldLevelReveal ();
		Global.inviromentalSound.PlayCloudSound ();
		WorldMapCameraController.inst.canMove = false;
		moveToTavernButton.gameObject.SetActive (false);

		animator.Play ("CloudAnimation1");
		locations [0].clouds.GetComponentsInChildren<Image> ().ChangeImageAlpha (0f, 1.7f);

		yield return new WaitForSeconds (animator ["CloudAnimation1"].length * 1.1f);

		// A level index of -1 makes LoadLevel animate the entrance only, without loading a
		// dungeon. Passing false for moveCamera keeps the camera where it is.
		LoadLevel (-1, locations [0].enterances [0].dungeon, 1, false);
		SaveManager.inst.initialSave.gameLevels [0].isRevealed = true;

		WorldMapCameraController.inst.canMove = true;
		if (!SaveManager.inst.initialSave.tutorial) {
			TutorialUI.inst.StartTutorial (I2.Loc.ScriptLocalization.Get ("Tutorial Dungeon"), 7);
		}
		moveToTavernButton.gameObject.SetActive (true);
	}

	//=======================================//
	//------------Map-Cashed-Links-----------//
	//=======================================//
	public Vector3 position
	{
		get{
			// World position of the first entrance of the first location, used by MoveToMap as the
			// default camera target.
			return locations[0].enterances[0].dungeon.transform.position;
		}
	}

#region UNITY METHODS
    
	public void Awake()
	{
		// The first instance is kept and persisted across scene loads. Later duplicates destroy
		// their GameObject, but Unity defers Destroy to the end of the frame, so the rest of Awake
		// still runs for them.
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(this);
		}
		else if (this != _instance)
		{
			Destroy(gameObject);
		}

		animator = gameObject.GetComponent<Animation> ();

		revealedDungeon = Resources.LoadAll<Sprite> ("Sprites/WorldMap/Gates v3-min");

		// Only the child named MapBase is used; each of its children becomes one location.
		for (int i = 0; i < gameObject.transform.childCount; i++) {
			if (gameObject.transform.GetChild (i).name == "MapBase") {
				locations = new WorldMapLocation[gameObject.transform.GetChild (i).childCount];
				for (int j = 0; j < locations.Length; j++) {
					locations [j] = new WorldMapLocation (gameObject.transform.GetChild (i).GetChild (j).gameObject, j * 10);
				}
				// Roads are matched to entrances by name, with t as the entrance cursor, which
				// advances after every road. A "fromPrevios" or plain road goes to entrance t's
				// beforeRevieal, and "toNext" goes to the last entrance's afterRevieal. A "Start"
				// road first bumps t once more. Example with roads [fromPrevios, a, b, toNext]:
				// entrances 0, 1 and 2 get the first three roads as beforeRevieal, and the last
				// entrance gets toNext. With roads [Start, a], entrance 1 gets Start, entrance 2
				// gets a, and entrance 0 keeps a null beforeRevieal.
				for (int k = 0; k < locations.Length; k++) {
					int t = 0;
					for (int e = 0; e < locations [k].roads.Length; e++) {
						if (locations [k].roads [e].name.Contains ("fromPrevios")) {
							locations [k].enterances [t].beforeRevieal = locations [k].roads [e];
						}
						else if (locations [k].roads [e].name.Contains ("toNext")) {
							locations [k].enterances [locations [k].enterances.Length - 1].afterRevieal = locations [k].roads [e];
						} else if (locations [k].roads [e].name.Contains ("Start")) {
							t++;
							locations [k].enterances [t].beforeRevieal = locations [k].roads [e];

						} else {
							locations [k].enterances [t].beforeRevieal = locations [k].roads [e];
						}
						t++;
					}
				}
			}
		}
		if (trader != null) {
			// The trader appears only once level 0 is completed. OnLevelWasLoaded applies the same
			// rule. The save's levels are read, as Start does: on the first load Global.gameLevels is
			// not set yet.
			trader.SetActive (SaveManager.inst.initialSave.gameLevels[0].isCompleted);
		}
	}

	/// <summary>
	/// Walks the saved levels in order and stops at the first unrevealed one, so only a leading run
	/// of revealed levels is restored. For each revealed level it hides its location's clouds,
	/// shows its entrance, registers its players and fills the road leading in. A completed level
	/// also gets its outgoing road filled. Example: level 23 maps to location 2, entrance 3.
	/// </summary>
	public void Start(){
		if (SaveManager.inst.initialSave.gameLevels != null) {
			for (int i = 0; i < SaveManager.inst.initialSave.gameLevels.Length; i++) {
				GameLevel lvl = SaveManager.inst.initialSave.gameLevels[i];
				if (lvl.isRevealed) {
					int mapLocation = i / 10;
					int e = i % 10;
					if (locations [mapLocation].clouds.activeSelf) {
						locations [mapLocation].clouds.SetActive (false);
					}
					locations [mapLocation].enterances[e].dungeon.gameObject.SetActive(true);
					// ToArray copies the list, because UpdateCharacter removes from and adds to
					// the players lists while this loop runs.
					CharactersEnums[] levelPlayers = lvl.players.ToArray ();
					for (int j = 0; j < levelPlayers.Length; j++) {
						// If a character is already mapped, the first level it was found on stays
						// as its entry until UpdateCharacter moves it.
						if (!characterLocation.ContainsKey (levelPlayers [j])) {
							characterLocation.Add (levelPlayers [j], lvl);
						}
						UpdateCharacter (levelPlayers [j], lvl.levelIndex);
					}
					if (lvl.isRevealed) {
						if (locations [mapLocation].enterances [e].beforeRevieal != null) {
							locations [mapLocation].enterances [e].beforeRevieal.fillAmount = 1f;
						}
					}
					if (lvl.isCompleted) {
						if (locations [mapLocation].enterances [e].afterRevieal != null) {
							locations [mapLocation].enterances [e].afterRevieal.fillAmount = 1f;
						}
					}
				} else {
					break;
				}
			}
		}
	}

	/// <summary>
	/// Sets every location's clouds to the opposite of location 0's current state, so all layers
	/// stay in sync after a toggle.
	/// </summary>
	public void CloudSwitch(){
		bool state = !locations [0].clouds.activeSelf;
		for (int i = 0; i < locations.Length; i++) {
			locations [i].clouds.SetActive (state);
		}
	}

	/// <summary>
	/// Reveals everything at once with no animation: clouds off, all entrances shown and clickable,
	/// all roads full. Every saved level is marked revealed and completed. Ribbons are not
	/// refreshed here; OnGUI calls UpdateAllRibbons right after.
	/// </summary>
	public void RevealAllMap(){
		for(int i = 0; i < locations.Length; i++){
			locations[i].clouds.SetActive(false);
			for(int a = 0; a < locations[i].enterances.Length; a++){
				locations[i].enterances[a].dungeon.gameObject.SetActive(true);
				locations[i].enterances[a].dungeon.interactable = true;
			}
			for(int q = 0; q < locations[i].roads.Length; q++){
				locations[i].roads[q].fillAmount = 1f;
			}
		}
		for (int i = 0; i < SaveManager.inst.initialSave.gameLevels.Length; i++) {
			SaveManager.inst.initialSave.gameLevels[i].isRevealed = true;
			SaveManager.inst.initialSave.gameLevels[i].isCompleted = true;
		}
	}

    public void RevealAllMapSmooth()
    {
        StartCoroutine(RevealCoroutine());
    }

    /// <summary>
    /// For each location it plays that location's cloud clip, waits for it, then walks the roads in
    /// order, filling roads and popping entrances. The tween lambdas capture the loop variables i
    /// and j. Each 1.1 s wait outlasts its 1 s tween, so those variables still hold the same values
    /// while the callbacks run.
    /// </summary>
    private IEnumerator RevealCoroutine()
    {
	    for (int i = 0; i < locations.Length; i++)
	    {
		    // Cloud clips are numbered from 1, one clip per location.
		    animator.Play ("CloudAnimation" + (i + 1));
			Global.inviromentalSound.PlayWorldLevelReveal ();
			Global.inviromentalSound.PlayCloudSound ();
			locations [i].clouds.GetComponentsInChildren<Image> ().ChangeImageAlpha (0f, 1.7f);
			yield return new WaitForSeconds (animator ["CloudAnimation" + (i + 1)].length * 1.1f);

			for (int j = 0; j < locations [i].roads.Length; j++) {
				// A "fromPrevios" road fills, entrance j pops, and then road j + 1 fills ahead of
				// time. On the next iteration, road j + 1 already has a fillAmount of 1, so the
				// third branch skips the refill and only pops entrance j + 1.
				if (locations [i].roads [j].name.Contains ("fromPrevios")) {
					LeanTween.value (locations [i].roads [j].gameObject, val => {
						locations [i].roads [j].fillAmount = val;
					}, 0f, 1f, 1f).setEase (LeanTweenType.easeInOutSine);
					yield return new WaitForSeconds (1.1f);
					LoadLevel (-1, locations [i].enterances [j].dungeon, 1f, true);
					yield return new WaitForSeconds(1.1f);
					LeanTween.value (locations [i].roads [j + 1].gameObject, val => {
						locations [i].roads [j + 1].fillAmount = val;
					}, 0f, 1f, 1f).setEase (LeanTweenType.easeInOutSine);
					yield return new WaitForSeconds (1.1f);
				} else if (locations [i].roads [j].name.Contains ("toNext")) {
					// The last road can have an index past the entrance array, in which case no
					// entrance is popped before the road fills.
					if (j < locations [i].enterances.Length) {
						LoadLevel (-1, locations [i].enterances [j].dungeon, 1f, true);
						yield return new WaitForSeconds (1.1f);
					}
					LeanTween.value (locations [i].roads [j].gameObject, val => {
						locations [i].roads [j].fillAmount = val;
					}, 0f, 1f, 1f).setEase (LeanTweenType.easeInOutSine);
					yield return new WaitForSeconds (1.1f);
				} else if (locations [i].roads [0].name.Contains ("fromPrevios")) {
					if (locations [i].roads [j].fillAmount == 0f) {
						LeanTween.value (locations [i].roads [j].gameObject, val => {
							locations [i].roads [j].fillAmount = val;
						}, 0f, 1f, 1f).setEase (LeanTweenType.easeInOutSine);
						yield return new WaitForSeconds (1.1f);
					}
					LoadLevel (-1, locations [i].enterances [j].dungeon, 1f, true);
					yield return new WaitForSeconds(1.1f);
				}
				else {
					// This path handles locations whose first road is not "fromPrevios": entrance
					// j pops first and road j fills after it. Here the entrance index equals the
					// road index, unlike the t cursor used in Awake.
					LoadLevel (-1, locations [i].enterances [j].dungeon, 1f, true);
					yield return new WaitForSeconds(1.1f);
					if (locations [i].roads [j].fillAmount == 0f) {
						LeanTween.value (locations [i].roads [j].gameObject, val => {
							locations [i].roads [j].fillAmount = val;
						}, 0f, 1f, 1f).setEase (LeanTweenType.easeInOutSine);
						yield return new WaitForSeconds (1.1f);
					}
				}
			}
	    }
    }

	/// <summary>
	/// Acts only on the first unrevealed level in Global.gameLevels and does nothing when every
	/// level is already revealed. Level 0 goes to FirstLevelRevealCoroutine, so RevealLevel never
	/// gets 0 and never has to look at a location before the first.
	/// </summary>
	public void LoadNextLevel(){
        for (int i = 0; i < Global.gameLevels.Length; i++)
		{
			if (!Global.gameLevels[i].isRevealed)
			{
				// The first hidden level is marked revealed and completed, and the level before it,
				// if any, is marked completed, before its reveal plays.
				Global.gameLevels[i].isRevealed = Global.gameLevels[i].isCompleted = true;
				if (i > 0) {
					Global.gameLevels[i-1].isCompleted = true;
					StartCoroutine(RevealLevel(i));
				} else {
					StartCoroutine("FirstLevelRevealCoroutine");
				}
				return;
			}
		}
    }

	/// <summary>
	/// Does two jobs. First, it pops a hidden entrance into view by pushing its image out in z and
	/// tweening it back with easeOutBack. Second, when levelIndex is not -1, it starts the dungeon
	/// load. Example: originalZ -5 and offset 20 give newZ 25, which is set at once, then a 0.75 *
	/// time tween runs from 45 back to -5. With moveCamera false, nothing here sets canMove back to
	/// true.
	/// </summary>
	public void LoadLevel(int levelIndex, Button enterance, float time = 1f, bool moveCamera = true){
		Global.player.pathRecreateAllowed = false;
		// Entering level 1 while the save's tutorial flag is unset hides the tutorial message and
		// advances its counter.
		if (!SaveManager.inst.initialSave.tutorial && levelIndex == 1) {
			TutorialUI.inst.HideMessage ();
			TutorialUI.inst.count++;
		}
		if (!enterance.gameObject.activeSelf) {
			Global.uiSound.ButtonClick ();
			// Entrances whose name contains "last" are pushed twice as far out, 40 instead of 20.
			float offset = enterance.name.Contains ("last") ? 40 : 20;
			float originalZ = enterance.image.rectTransform.anchoredPosition3D.z;
			float newZ = Mathf.Abs(enterance.image.rectTransform.anchoredPosition3D.z) + offset;
			Vector3 originalPos = enterance.image.rectTransform.anchoredPosition3D;
			originalPos.z = newZ;
			enterance.image.rectTransform.anchoredPosition3D = originalPos;
			enterance.gameObject.SetActive (true);
			System.Action<float> callback = delegate (float val) {
				originalPos.z = val;
				enterance.image.rectTransform.anchoredPosition3D = originalPos;
			};
			WorldMapCameraController.inst.canMove = false;
			LeanTween.value (enterance.gameObject, callback, newZ + offset, originalZ, time * 0.75f).setEase (LeanTweenType.easeOutBack).onComplete = () => {
				if (moveCamera) {
					LeanTween.move (Camera.main.gameObject, enterance.transform.position + cameraOffset, time).setEase (LeanTweenType.easeInOutSine).onComplete = () => {
						WorldMapCameraController.inst.canMove = true;	
						enterance.interactable = true;
					};
				} else {
					enterance.interactable = true;
				}

			};
		}
		if (levelIndex != -1) {
			// A Captured status on the selected player stops the dungeon load, but any entrance
			// pop started above still plays.
			if (SaveManager.inst.initialSave.GetPlayerData.characterStatus.Contains (CharacterStatus.Captured)) {
				return;
			}
			StartCoroutine (LoadDungeonLevel(levelIndex));
		}
	}

	/// <summary>
	/// Locks the camera, and the zero wait defers the rest by at least one frame. On the first
	/// level of each group of ten (indices 1, 11 through 91), it plays that group's intro if the
	/// save flag is not set yet, and waits until CheckMoviePlaying returns true. It then hides the
	/// intro loader, opens the objective window, stores a fresh snapshot of the current player,
	/// saves and deactivates the map.
	/// </summary>
	public IEnumerator LoadDungeonLevel(int levelIndex) {
		WorldMapCameraController.inst.canMove = false;
		yield return new WaitForSeconds (0f);
		if (levelIndex % 10 == 1) {
			if ((levelIndex == 1 && !SaveManager.inst.initialSave.dungeonIntro)
				|| (levelIndex == 11 && !SaveManager.inst.initialSave.snowIntro) 
				|| (levelIndex == 21 && !SaveManager.inst.initialSave.lavaIntro)
				|| (levelIndex == 31 && !SaveManager.inst.initialSave.sandIntro)
				|| (levelIndex == 41 && !SaveManager.inst.initialSave.netherIntro)
				|| (levelIndex == 51 && !SaveManager.inst.initialSave.swampIntro)
				|| (levelIndex == 61 && !SaveManager.inst.initialSave.minesIntro)
				|| (levelIndex == 71 && !SaveManager.inst.initialSave.jungleIntro)
				|| (levelIndex == 81 && !SaveManager.inst.initialSave.magicIntro)
				|| (levelIndex == 91 && !SaveManager.inst.initialSave.gemIntro)) {
				StartCoroutine (TilesetIntroLoader.inst.PlayTilesetIntro (levelIndex));
				yield return new WaitUntil (() => TilesetIntroLoader.inst.CheckMoviePlaying());
			}
		}
		if (TilesetIntroLoader.inst.gameObject.activeSelf) {
			TilesetIntroLoader.inst.gameObject.SetActive (false);
		}
		ObjectiveScreen.inst.OpenWindow (levelIndex);
		// Only the first save entry with the current character's enum is replaced.
		for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++) {
			var p = SaveManager.inst.initialSave.players [i];
			if (p.characterEnum == Global.player.type) {
				SaveManager.inst.initialSave.players [i] = Global.player.SaveCharacter ();
				break;
			}
		}
		SaveManager.inst.SaveGame ();
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Aims the camera at the entrance where the given character, or the current player when
	/// character is null, is registered. An unregistered character falls back to the first
	/// entrance. Example: levelIndex 14 targets location 1, entrance 4.
	/// </summary>
	public void MoveToMap(bool instantMove = false, CharacterContainer character = null) {
		movingToMap = true;
		if (characterLocation == null)
			return;
		
		Global.musicManager.PlayWorldMapMusic (forcePlayMusic: true);
		if (Global.inviromentalSound.tavernFire) {
			Global.inviromentalSound.tavernFire.Stop ();
		}
		Global.inviromentalSound.StopPlaying ();

		CharacterInformationUIController.inst.HideInformationWindow ();



		float moveDuration = 1.5f;


		Vector3 position = inst.position;

		if (character == null) {
			if (characterLocation.ContainsKey (Global.player.type)) {
				var lvl = characterLocation [Global.player.type];
				position = locations [lvl.levelIndex / 10].enterances [lvl.levelIndex % 10].dungeon.transform.position;
			}
		} else {
			if (characterLocation.ContainsKey (character.characterEnum)) {
				var lvl = characterLocation [character.characterEnum];
				position = locations [lvl.levelIndex / 10].enterances [lvl.levelIndex % 10].dungeon.transform.position;		
			}
		}
            
		if (instantMove) {
			Camera.main.gameObject.transform.position = position + cameraOffset;
			Camera.main.gameObject.transform.localEulerAngles = new Vector3 (45f, 180f, 0f);
			// These are the same end values the tweens below reach, so an instant move and an
			// animated move leave the effects in the same state.
			updateEffect1 (0f);
			updateEffect2 (0f);
			updateEffect3 (0.5f);
			updateEffect4(1.8f);
            movingToMap = false;
			return;
		}

		LTDescr move = LeanTween.move (Camera.main.gameObject, position + cameraOffset, moveDuration).setEase (LeanTweenType.easeInOutSine);
		move.onComplete = delegate {
			inst.isInteractable = true;
			// The post effects stay off on the map; MoveToTavern turns them back on.
			Camera.main.gameObject.GetComponent<PostEffectsBase> ().enabled = false;
			Camera.main.gameObject.GetComponent<BloomOptimized> ().enabled = false;
			Camera.main.gameObject.GetComponent<ScreenSpaceAmbientOcclusion> ().enabled = false;
			Camera.main.gameObject.GetComponent<Tonemapping> ().enabled = false;           
			if (!SaveManager.inst.initialSave.tutorial && Global.gameLevels[0].isRevealed) {
				TutorialUI.inst.StartTutorial (I2.Loc.ScriptLocalization.Get ("Tutorial Dungeon"), 3);
			}
            movingToMap = false;
        };
		LeanTween.rotate (Camera.main.gameObject, new Vector3 (45f, 180f, 0f), moveDuration).setEase (LeanTweenType.easeInOutSine);
		LeanTween.value (Camera.main.gameObject, updateEffect1, 2.5f, 0.0f, moveDuration).setEase (LeanTweenType.easeInOutSine);
		LeanTween.value (Camera.main.gameObject, updateEffect2, 0.25f, 0.0f, moveDuration).setEase (LeanTweenType.easeInOutSine);
		LeanTween.value (Camera.main.gameObject, updateEffect3, 1f, 0.5f, moveDuration).setEase (LeanTweenType.easeInOutSine);
		LeanTween.value (Camera.main.gameObject, updateEffect4, 2.5f, 1.8f, moveDuration).setEase (LeanTweenType.easeInOutSine);

	}

	public void MoveToTavern(bool instantMove = false) {
        // The float comparison is exact, so only an aspect equal to 16/10 gets 50; any other ratio
        // gets 46.
        if (Camera.main.aspect == (16f/10f))
        {
            Camera.main.fieldOfView = 50f;
        }
        else
        {
            Camera.main.fieldOfView = 46f;
        }
		InputBlocker.inst.blockEnable = true;
		inst.isInteractable = false;
		WorldMapCameraController.inst.canMove = false;

		// An instant move still tweens, just over 0.1 s, so the effect callbacks and the
		// onComplete below still run.
		float moveDuration = instantMove ? 0.1f : 1.5f;
		LeanTween.move (Camera.main.gameObject, new Vector3 (0f, 2.35f, 13.07f), moveDuration).setEase (LeanTweenType.easeInOutSine);
        LeanTween.rotate(Camera.main.gameObject, new Vector3(30f, 180f, 0f), moveDuration).setEase(LeanTweenType.easeInOutSine);
		if (Camera.main.gameObject.GetComponent<PostEffectsBase> () != null) {
			Camera.main.gameObject.GetComponent<PostEffectsBase> ().enabled = true;
		}
		Camera.main.gameObject.GetComponent<BloomOptimized> ().enabled = true; // glow
		// Ambient occlusion and tonemapping follow the game options, while bloom is always
		// switched on here.
		Camera.main.gameObject.GetComponent<ScreenSpaceAmbientOcclusion> ().enabled = SaveManager.inst.gameOptions.ambientOcclusion; // shadows of small objects
		Camera.main.gameObject.GetComponent<Tonemapping> ().enabled = SaveManager.inst.gameOptions.toneMapping; // color correction for water and for his intensity

		LeanTween.value (Camera.main.gameObject, updateEffect1, 0.0f, 2.5f, moveDuration).setEase (LeanTweenType.easeInOutSine);
		LeanTween.value (Camera.main.gameObject, updateEffect2, 0.0f, 0.25f, moveDuration).setEase (LeanTweenType.easeInOutSine);
		LeanTween.value (Camera.main.gameObject, updateEffect3, 0.5f, 1f, moveDuration).setEase (LeanTweenType.easeInOutSine);
		// Input stays blocked until the last effect tween ends. The completion callback then
		// restores input, may show the player's information window, picks a tutorial step and
		// checks for a fully captured party.
		LeanTween.value (Camera.main.gameObject, updateEffect4, 1.8f, 2.5f, moveDuration).setEase (LeanTweenType.easeInOutSine).onComplete = delegate {
            InputBlocker.inst.blockEnable = false;
            tavernCharacters.canShowCharacterInformationUI = true;
            if (tavernCharacters.selectedCharacterIndex != 10 && tavernCharacters.selectedCharacter && !Global.player.characterStatus.Contains(CharacterStatus.Captured))
            {
                if (SceneManager.GetActiveScene().name == "Tavern")
                {
                    CharacterInformationUIController.inst.canShowCharacterInformationUI = true;
                    CharacterInformationUIController.inst.ShowInformationWindow(Global.player);
                }
            }
			if (SceneManager.GetActiveScene ().name == "Tavern") {
				// When the tutorial flag is unset, these branches are checked in order. A
				// completed level 0 leads to inventory step 4. An animated move steps the counter
				// back and shows world map step 1. An instant move with a selected, uncaptured
				// player resets the counter to 1 for world map step 1. Any other instant move
				// resets it to 0 for characters step 0.
				if (!SaveManager.inst.initialSave.tutorial && Global.gameLevels[0].isCompleted) {
					TutorialUI.inst.StartTutorial (I2.Loc.ScriptLocalization.Get ("Tutorial Inventory"), 4);
				} else if (!SaveManager.inst.initialSave.tutorial && !Global.gameLevels[0].isCompleted && !instantMove) {
					TutorialUI.inst.count--;
					TutorialUI.inst.StartTutorial (I2.Loc.ScriptLocalization.Get ("Tutorial WorldMap"), 1);
				} else if (!SaveManager.inst.initialSave.tutorial && !Global.gameLevels[0].isCompleted && instantMove && SaveManager.inst.initialSave.selectedPlayer != CharactersEnums.Empty && !SaveManager.inst.initialSave.GetPlayerData.characterStatus.Contains (CharacterStatus.Captured)) {
					TutorialUI.inst.count = 1;
					TutorialUI.inst.StartTutorial (I2.Loc.ScriptLocalization.Get ("Tutorial WorldMap"), 1);
				} else if (!SaveManager.inst.initialSave.tutorial && !Global.gameLevels[0].isCompleted && instantMove) {
					TutorialUI.inst.count = 0;
					TutorialUI.inst.StartTutorial (I2.Loc.ScriptLocalization.Get ("Tutorial Characters"), 0);
				} 
                CharacterInformationUIController.inst.canShowCharacterInformationUI = true;
             }
			// caught stays true only when every saved character is Captured, and also when the
			// players list is empty; either way the disband prompt opens.
			bool caught = true;
			for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++) {
				if (!SaveManager.inst.initialSave.players [i].characterStatus.Contains (CharacterStatus.Captured)) {
					caught = false;
					break;
				}
			}
			if (caught) {
				FindObjectOfType<MessageBoardController> ().highlight.FlashingOff ();
				InputBlocker.inst.blockEnable = true;
				keyWord = I2.Loc.ScriptLocalization.Get ("Disband");
				// The input's character limit equals the keyword's length, so the player cannot
				// type past it.
				Global.messageBoxWithInput.GetComponentInChildren<InputField> ().characterLimit = keyWord.Length;
				Global.messageBoxWithInput.CallMessageBox (I2.Loc.ScriptLocalization.Get ("Party disband"), I2.Loc.ScriptLocalization.Get ("Disband party message"), 2, 
					I2.Loc.ScriptLocalization.Get ("Yes").ToUpper (), I2.Loc.ScriptLocalization.Get ("No").ToUpper (), delegate {
						DisbandParty ();
						Global.messageBoxWithInput.GetComponentInChildren<InputField> ().text = string.Empty;
					}, delegate {
						Global.messageBoxWithInput.GetComponentInChildren<InputField> ().text = string.Empty;
						FindObjectOfType<MessageBoardController> ().highlight.FlashingOn (Color.yellow, Color.clear, 0.5f);
						InputBlocker.inst.blockEnable = false;
					});

			}
		};
		Global.inviromentalSound.PlayTavernAmbientSound ();
		Global.inviromentalSound.tavernFire.Play ();

    }

	/// <summary>
	/// Compares the typed text with keyWord, ignoring case. On a match it wipes the save, refreshes
	/// inventory and achievements, and resets the tavern models. Either outcome opens a message box
	/// whose two buttons both release the input block.
	/// </summary>
	public void DisbandParty(){
		if (Global.messageBoxWithInput.GetComponentInChildren<InputField> ().text.Equals (keyWord, StringComparison.OrdinalIgnoreCase)) {
			SaveManager.inst.DeleteAllSaveData (true);
			Inventory.inst.UpdateItems ();
			AchievementsController.inst.NewParty ();

			tavernCharacters = FindObjectOfType<TavernCharacters> ();
			tavernCharacters.CharacterModelReset ();
			Global.messageBox.CallMessageBox (I2.Loc.ScriptLocalization.Get ("Disband party complete message"), 1, I2.Loc.ScriptLocalization.Get ("OK"), I2.Loc.ScriptLocalization.Get ("OK"), delegate {
				InputBlocker.inst.blockEnable = false;
			}, delegate {
				InputBlocker.inst.blockEnable = false;
			});
			Debug.Log ("Party Disbaned");
		} else {
			Global.messageBox.CallMessageBox (I2.Loc.ScriptLocalization.Get ("Disband party wrong message"), 1, I2.Loc.ScriptLocalization.Get ("OK"), I2.Loc.ScriptLocalization.Get ("OK"), delegate {
				InputBlocker.inst.blockEnable = false;
			}, delegate {
				InputBlocker.inst.blockEnable = false;
			});
		}
	}

	/// <summary>
	/// updateEffect1 to updateEffect4 are LeanTween value callbacks; each writes one camera effect
	/// parameter and looks up its component on every call.
	/// </summary>
	void updateEffect1(float val)
	{
		Camera.main.gameObject.GetComponent<TiltShift> ().blurArea = val;
	}
    void updateEffect2(float val)
    {
		Camera.main.gameObject.GetComponent<BloomOptimized> ().intensity = val;
    }
    void updateEffect3(float val)
    {
		Camera.main.gameObject.GetComponent<ScreenSpaceAmbientOcclusion> ().m_OcclusionIntensity = val;
    }
    void updateEffect4(float val)
    {
		Camera.main.gameObject.GetComponent<Tonemapping> ().exposureAdjustment = val;           
    }

	/// <summary>
	/// A character that is already mapped has one occurrence removed from its current level's list,
	/// is added to currentLevel's list and is remapped there. An unmapped character is registered
	/// only when Global.GetCurrentLevelIndex is above zero. Because that index was just checked,
	/// the ternary then uses GetCurrentLevelIndex - 1, overwriting the entry Add made; for example,
	/// 5 gives level 4. This path then strips the character from every other revealed level but
	/// adds it to no players list.
	/// </summary>
	public void UpdateCharacter(CharactersEnums player, int currentLevel = 0){
		if (characterLocation.ContainsKey (player)) {
			GameLevel lvl = Global.gameLevels[characterLocation [player].levelIndex];
			for (int i = 0; i < lvl.players.Count; i++) {
				if (lvl.players [i] == player) {
					lvl.players.RemoveAt (i);
					break;
				}
			}
			Global.gameLevels[currentLevel].players.Add (player);
			characterLocation [player] = Global.gameLevels[currentLevel];
			UpdateAllRibbons ();
			return;
		} else {
			if(Global.GetCurrentLevelIndex > 0)
				characterLocation.Add (player, Global.gameLevels[currentLevel]);
			else
				return;
			currentLevel = Global.GetCurrentLevelIndex == 0 ? currentLevel : Global.GetCurrentLevelIndex - 1;
			characterLocation[player] = Global.gameLevels[currentLevel];

			for (int j = 0; j < Global.gameLevels.Length; j++) {
				if (Global.gameLevels[j].isRevealed && j != currentLevel && Global.gameLevels[j].players.Contains (player)) {
					for (int i = 0; i < Global.gameLevels[j].players.Count; i++) {
						if (Global.gameLevels[j].players [i] == player) {
							Global.gameLevels[j].players.RemoveAt (i);
							// RemoveAt shifts later elements down, so i steps back to recheck the
							// same slot for duplicates.
							i--;
						}
					}
				}
			}
			UpdateAllRibbons();
		}
	}

	/// <summary>
	/// Each level owns two text slots in its location: slot 2 * (i % 10) shows free players and the
	/// next slot shows captured ones. Example: level 13 uses location 1, slots 6 and 7. The free
	/// count is players minus captured, and each badge is shown only when its count is above zero.
	/// </summary>
	public void UpdateAllRibbons() {
		GameLevel[] lvls = SaveManager.inst.initialSave.gameLevels;
		for (int i = 0; i < lvls.Length; i++) {
			int mapLocation = i / 10;
			// should be value of enterance not just i % 10
			int enterance = (i - 10 * mapLocation) * 2;
			if (lvls [i].players.Count == 0) {
				locations [mapLocation].playerText [enterance].transform.parent.parent.gameObject.SetActive (false);
				locations [mapLocation].playerText [enterance + 1].transform.parent.parent.gameObject.SetActive (false);
			} else {
				int val = lvls [i].players.Count - lvls [i].capturedPlayers.Length;
				locations [mapLocation].playerText [enterance].text = val.ToString ();
				locations [mapLocation].playerText [enterance].transform.parent.parent.gameObject.SetActive (val > 0);
				locations [mapLocation].playerText [enterance + 1].text = lvls [i].capturedPlayers.Length.ToString ();
				locations [mapLocation].playerText [enterance + 1].transform.parent.parent.gameObject.SetActive (lvls [i].capturedPlayers.Length > 0);
			}
		}
	}

	/// <summary>
	/// Restores the cloud layers to their stored positions, empties all roads and hides all
	/// entrances. Only level 0's save flags are reset here; other levels keep theirs.
	/// </summary>
	public void ResetMap(){
		SaveManager.inst.initialSave.gameLevels [0].isRevealed = false;
		SaveManager.inst.initialSave.gameLevels [0].levelIndex = 0;
		for (int i = 0; i < locations.Length; i++) {
			locations[i].clouds.SetActive(true);
			for(int k = 0; k < locations[i].cloudsRect.Length; k++){
				locations[i].cloudsRect[k].anchoredPosition = locations[i].cloudsPosition[k];
			}
			for(int a = 0; a < locations[i].roads.Length; a++){
				locations[i].roads[a].fillAmount = 0f;
			}
			for(int a = 0; a < locations[i].enterances.Length; a++){
				locations[i].enterances[a].dungeon.gameObject.SetActive(false);
			}
		}
		UpdateAllRibbons ();
	}

    /// <summary>
    /// In DungeonScene the map just hides. In any other scene it rebinds the canvas camera,
    /// re-registers the level just left, reveals the next level if this one was completed, and
    /// snaps the camera to the map.
    /// </summary>
    public void OnLevelWasLoaded(int level)
    {
		if (SceneManager.GetActiveScene().name == "DungeonScene")
        {
			gameObject.SetActive (false);
		} else {
			gameObject.GetComponent<Canvas>().worldCamera = Camera.main;
			WorldMapCameraController.inst.canMove = true;

			// GetCurrentLevelIndex - 1 is the level just played, so the index must be at least 1
			// here. Captured players are re-registered before the others.
			GameLevel lvl = Global.gameLevels[Global.GetCurrentLevelIndex - 1];
			for (int i = 0; i < lvl.capturedPlayers.Length; i++) {
				UpdateCharacter (lvl.capturedPlayers[i], lvl.levelIndex);
			}
			CharactersEnums[] levelPlayers = lvl.players.ToArray ();
			for (int i = 0; i < levelPlayers.Length; i++) {
				UpdateCharacter (levelPlayers [i], lvl.levelIndex);
			}


			Camera.main.gameObject.GetComponent<Tonemapping> ().enabled = false;

			// The length check guards the read of the next level, which is the one at
			// GetCurrentLevelIndex.
			if (lvl.isCompleted && (Global.GetCurrentLevelIndex) < Global.gameLevels.Length && !Global.gameLevels [Global.GetCurrentLevelIndex].isRevealed) {
				AchievementsController.inst.HighestDungeonLevel (Global.GetCurrentLevelIndex);
				StartCoroutine (RevealLevel (Global.GetCurrentLevelIndex));
			} else {
				// When no reveal follows, the saved dungeon data is cleared here; RevealLevel
				// clears it after its own animation.
				SaveManager.inst.initialSave.dungeonData = null;
				isInteractable = true;
			}
		}
		if (trader != null) {
			trader.SetActive (Global.gameLevels [0].isCompleted);
		}
		MoveToMap (instantMove: true);

		if (Global.showCredits) {
			Global.showCredits = false;
			WorldMapCameraController.inst.canMove = false;
			CreditScreenController.inst.gameObject.SetActive (true);
		}

		if (!SaveManager.inst.initialSave.tutorial && !Global.gameLevels[0].isCompleted) {
			TutorialUI.inst.count = 2;
			TutorialUI.inst.StartTutorial (I2.Loc.ScriptLocalization.Get ("Tutorial Dungeon"), 2);
		}

    }

	/// <summary>
	/// Debug button, drawn only when the developer tools are on and the map is interactable.
	/// </summary>
	public void OnGUI() {
		if (DeveloperScript.instance.showDebugTools && isInteractable) {
			if (GUI.Button (new Rect (10, 10, 150, 40), "Reveal all map")) {
				RevealAllMap ();
				UpdateAllRibbons ();
			}
		}
	}

    /// <summary>
    /// Locks interaction, waits one second and then animates by case. When e is above zero, it
    /// fills the entrance's incoming road and pops the entrance. When e is zero and the previous
    /// location's last entrance has an outgoing road, it fills that road, lifts this location's
    /// clouds, then fills and pops. Otherwise it lifts the clouds, then fills and pops. The whole
    /// branch runs only when gameLevels[mapLocation] is completed.
    /// </summary>
    private IEnumerator RevealLevel(int locationLevel) {
		Global.inviromentalSound.PlayWorldLevelReveal ();
		isInteractable = false;
		isActivatedRevealAnimation = true;

		int mapLocation = locationLevel / 10;
		int e = locationLevel % 10;

		float time = 1.0f;

		yield return new WaitForSeconds (time);
		if (Global.gameLevels [mapLocation].isCompleted) {
			Image img = null;
			if (e > 0) {
				img = locations [mapLocation].enterances [e].beforeRevieal;
				LeanTween.value (img.gameObject, val => {
					img.fillAmount = val;
				}, 0f, 1f, time).setEase (LeanTweenType.easeInOutSine).onComplete = () => {
					LoadLevel (-1, locations [mapLocation].enterances [e].dungeon, time);
				}; 
			} else if (locations[mapLocation - 1].enterances[locations [mapLocation - 1].enterances.Length - 1].afterRevieal != null) {
				img = locations [mapLocation - 1].enterances [locations [mapLocation - 1].enterances.Length - 1].afterRevieal;
				LeanTween.value (img.gameObject, val => {
					img.fillAmount = val;                
				}, 0f, 1f, time).setEase (LeanTweenType.easeInOutSine).onComplete = () => {                    
					animator.Play ("CloudAnimation" + (mapLocation + 1));
					locations [mapLocation].clouds.GetComponentsInChildren<Image> ().ChangeImageAlpha (0f, 1.7f);
					Global.inviromentalSound.PlayCloudSound ();
					if (locations [mapLocation].enterances [e].beforeRevieal != null) {
						// img is shared by the outer and inner closures, so reassigning it here
						// redirects the nested tween's updates to this entrance's road.
						img = locations [mapLocation].enterances [e].beforeRevieal;
						LeanTween.value (img.gameObject, val => {
							img.fillAmount = val;
						}, 0f, 1f, time).setEase (LeanTweenType.easeInOutSine).onComplete = () => {
							LoadLevel (-1, locations [mapLocation].enterances [e].dungeon, time);
						}; 
					}
				}; 
			} else {
				animator.Play ("CloudAnimation" + (mapLocation + 1));
				locations [mapLocation].clouds.GetComponentsInChildren<Image> ().ChangeImageAlpha (0f, 1.7f);
				Global.inviromentalSound.PlayCloudSound ();
				img = locations [mapLocation].enterances [e].beforeRevieal;
				LeanTween.value (img.gameObject, val => {
					img.fillAmount = val;
				}, 0f, 1f, time).setEase (LeanTweenType.easeInOutSine).onComplete = () => {
					LoadLevel (-1, locations [mapLocation].enterances [e].dungeon, time);
				}; 

			}
			// For e above zero, the chained steps take a 1 s fill, a 0.75 s pop and a 1 s camera
			// move, about 2.75 s, which fits in this 3 s wait. The path through the previous
			// location's road adds another 1 s fill.
			yield return new WaitForSeconds(time * 3f);
			Global.gameLevels [locationLevel].isRevealed = true;
			isInteractable = true;
			isActivatedRevealAnimation = false;
			SaveManager.inst.initialSave.dungeonData = null;
			SaveManager.inst.SaveGame ();
		} 
		else {
			isInteractable = true;
			isActivatedRevealAnimation = false;
		}
		// During the tutorial, once level 0 is completed, the camera returns to the tavern after
		// the reveal.
		if (!SaveManager.inst.initialSave.tutorial && Global.gameLevels[0].isCompleted) {
			MoveToTavern ();
		}
    }

	/// <summary>
	/// Keeps the map and the tavern button shown or hidden together.
	/// </summary>
	public void ChangeState(bool value) {
		gameObject.SetActive (value);
		moveToTavernButton.gameObject.SetActive (value);
	}


    #endregion
}
