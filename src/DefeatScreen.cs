/*
 * Handles the player's defeat. On creation it closes an open pause, map or inventory screen and
 * blocks input. Start then reloads saved data, marks the player as captured, resets the player,
 * logs the defeat and saves. The button destroys the screen after half a second, and OnDestroy
 * unblocks input, unpauses and loads the Tavern scene through a transition prefab.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DefeatScreen : MonoBehaviour {

	private void Awake() {
		if (Global.activeScreen == ActiveScreenType.Pause) {
			PauseMenu.inst.Exit ();
		} else if (Global.activeScreen == ActiveScreenType.DungeonMap) {
			DungeonMap.inst.DisableObj ();
		}
		if (Global.activeScreen == ActiveScreenType.Inventory) {
			Inventory.inst.CloseWindow();
		}
		InputBlocker.inst.blockEnable = true;
	}
	
	private void Start() {

		Vector3 currentCameraPosition = CameraMovement.inst.transform.position;

		// Skills looted in the current level are learned before the save data reloads; level
		// indices are one-based, hence the minus one.
		if(Global.gameLevels[Global.GetCurrentLevelIndex - 1].lootedSkills != null)
		{
			for (int i = 0; i < Global.gameLevels[Global.GetCurrentLevelIndex - 1].lootedSkills.Count; i++) {
				SkillBook.inst.LearnSkill(Global.gameLevels[Global.GetCurrentLevelIndex - 1].lootedSkills[i], false);
			}
		}
		for (int i = 0; i < SkillBook.inst.allSkills.Count; i++) {
			if(SkillBook.inst.allSkills[i] != null)
			{
				SkillBook.inst.allSkills [i].experienceGainInDungeon = 0;
				// Dungeon experience is zeroed for every non-null skill, and skills still below
				// experienceForLevel get their enough-experience message flag cleared.
				if(SkillBook.inst.allSkills [i].experience < SkillBook.inst.allSkills [i].experienceForLevel)
				{
					if(SkillBook.inst.allSkills [i].isShowedMessageAboutEnoughExperience == true)
					{
						SkillBook.inst.allSkills [i].isShowedMessageAboutEnoughExperience = false;
					}
				}
			}
		}
		// The captured status, resets and clearing below all come after this reload, and the two
		// saves at the end of Start write them.
		SaveManager.inst.LoadData();
		StartCoroutine(WaitCoroutine(1f));
		
		Global.player.characterStatus.Add (CharacterStatus.Captured);

		CameraMovement.inst.transform.position = currentCameraPosition;

		AchievementsController.inst.TimesCaptured ();
		Button btn = gameObject.GetComponentInChildren<Button> ();
		// The button disables itself after a click, so ReturnToMap is not scheduled again during
		// the half-second delay.
		btn.onClick.AddListener (() => {
			ReturnToMap ();
			Global.uiSound.ButtonClick ();
			btn.interactable = false;
		});

		Text text = gameObject.GetComponentInChildren<Text> ();
		text.text = I2.Loc.ScriptLocalization.Get (Global.player.name) + " " + text.text;
		ActionLog ();

		SaveManager.inst.initialSave.roomsData = null;
		SaveManager.inst.initialSave.dungeonData = null;
		SaveManager.inst.initialSave.characters = null;

		Global.player.MainResourcesReset ();
		Global.player.inCombat = false;

		// Only the first Roulette buff gets OnEffectRemove before the list is cleared; any other
		// buffs are dropped without that call.
		for (int i = 0; i < Global.player.buffs.Count; i++) {
			if (Global.player.buffs[i].effectSource == BuffEffectSource.Roulette) {
				Global.player.buffs[i].OnEffectRemove (Global.player);
				Global.player.buffs.RemoveAt (i);
				break;
			}
		}
		Global.player.buffs.Clear ();
		
		Global.player.isRevealed = false;

		// Prisoners that have a liberator are marked Captured too, without adding the status
		// twice.
		foreach (var character in Global.dungeonController.characters) {
			if (character.behavior is PrisonerBehavior) {
				if (((PrisonerBehavior)character.behavior).liberator != null) {
					if (!character.characterStatus.Contains (CharacterStatus.Captured)) {
						character.characterStatus.Add(CharacterStatus.Captured);
					}
				}
			}
		}
		Global.gamePaused = true;
		ActionBar.inst.UpdateEffects ();
		SaveManager.inst.initialSave.SavePlayerData (null);
		SaveManager.inst.SaveGame (0f);
		gameObject.GetComponent<Canvas> ().worldCamera = Global.uiCamera;
	}

	public void OnDestroy(){
		InputBlocker.inst.blockEnable = false;

		WorldMap.inst.ChangeState(true);
		Global.gamePaused = false;

		GameObject sceneTransition = Instantiate (Resources.Load ("Prefabs/UI/TavernTransition")) as GameObject;
		sceneTransition.GetComponent<SceneTransitionManager> ().LoadScene ("Tavern");
	}

	public void ReturnToMap() {
		Destroy(gameObject, 0.5f);
	}

	public void ActionLog() {
		string text = I2.Loc.ScriptLocalization.Get ("Was defeated");
		CombatLog.inst.AddText (new CombatLogText(text = string.Format(text, I2.Loc.ScriptLocalization.Get("You"))));
	}

	private IEnumerator WaitCoroutine(float time)
	{
		yield return new WaitForSeconds (time);
	}
}
