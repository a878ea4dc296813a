/*
 * Loading screen that leads into a dungeon. Awake caches the objective title, text and image from
 * list and blocks input, and SetObjective fills them from a Condition and then loads
 * "DungeonScene". Once loading finishes, OnLevelLoadingComplete readies the dungeon in a fixed
 * order: map geometry from the initial save, achievement counters, door and floor state,
 * first-room reveal, then music, UI and camera options.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using UnityStandardAssets.ImageEffects;

public class DungeonTransition : SceneTransitionManager, IDungeonTransition
{
	private Text objectiveTitle, objectiveText;
	private Image objectiveImage;

	public Sprite[] conditionImages;

	private void Awake()
	{
		GetReferences();

		objectiveTitle = list["ObjectiveTitle"].GetComponent<Text>();
		objectiveText = list["ObjectiveText"].GetComponent<Text>();
		objectiveImage = list["ObjectiveImage"].GetComponent<Image>();

		// Setting blockEnable turns the blocker's Image on while the transition runs.
		InputBlocker.inst.blockEnable = true;
	}

	public void SetObjective(Condition condition)
	{
		objectiveTitle.text = ScriptLocalization.Get(condition.conditionTitle);

		// The boss name follows the current level in bands of ten, e.g. level 15 gives "Ice giant"
		// and any level above 90 gives the last name; the localized name fills the description's
		// format placeholder. The test reads Global.dungeonEvent.currentCondition, not the
		// condition argument.
		if (Global.dungeonEvent.currentCondition is DefeatBossConditions) {
			string name = string.Empty;
			if (Global.GetCurrentLevelIndex <= 10) {
				name = ScriptLocalization.Get("Werewolf");
			} else if (Global.GetCurrentLevelIndex <= 20) {
				name = ScriptLocalization.Get("Ice giant");
			} else if (Global.GetCurrentLevelIndex <= 30) {
				name = ScriptLocalization.Get("Fire dragon");
			} else if (Global.GetCurrentLevelIndex <= 40) {
				name = ScriptLocalization.Get("Giant mauler");
			} else if (Global.GetCurrentLevelIndex <= 50) {
				name = ScriptLocalization.Get("Ent");
			} else if (Global.GetCurrentLevelIndex <= 60) {
				name = ScriptLocalization.Get("Frog King");
			} else if (Global.GetCurrentLevelIndex <= 70) {
				name = ScriptLocalization.Get("Crazed miner");
			} else if (Global.GetCurrentLevelIndex <= 80) {
				name = ScriptLocalization.Get("Troll Shaman");
			} else if (Global.GetCurrentLevelIndex <= 90) {
				name = ScriptLocalization.Get("Magical horror");
			} else {
				name = ScriptLocalization.Get("Wizard of Gems");
			}
			string format = ScriptLocalization.Get(condition.descriptionFormat);
			objectiveText.text = string.Format(format, name);
		} else {
			objectiveText.text = ScriptLocalization.Get(condition.conditionDescription);
		}

		//set sprite for objective image
		string iconName = condition.iconName;
		// The icon is the first sprite in conditionImages whose name equals iconName; with no
		// match the previous sprite stays.
		for(int i=0; i<conditionImages.Length; i++)
		{
			if (conditionImages[i].name == iconName)
			{
				objectiveImage.sprite = conditionImages[i];
				break;
			}
		}

		// The scene load starts only after the objective panel is filled.
		LoadScene("DungeonScene");
	}

	protected override void OnLevelLoadingComplete()
	{
		// Without a dungeon controller the method stops here, which is what lets the floor loop
		// below use it without its own null check.
		if (Global.dungeonController != null) {
			for (int i = 0; i < Global.dungeonController.characters.Count; i++) {
				Character character = Global.dungeonController.characters [i];
				character.inCombat = character.inCombat;
			}
		} else {
			return;
		}

		// The ambient sound lists are emptied so entries from the previous dungeon do not stay
		// registered.
		Global.inviromentalSound.lightSources.Clear();
		Global.inviromentalSound.drainfloor.Clear();
		Global.inviromentalSound.skills.Clear();
		
		// Map geometry is rebuilt only when a save holding dungeon data exists.
		if (SaveManager.inst != null && SaveManager.inst.initialSave.dungeonData != null)
		{
			DungeonMap.inst.GenerateGeometry(SaveManager.inst.initialSave.dungeonData.dungeonMap);
		}
        if (Global.dungeonController != null)
		{
		    Global.dungeonController.dungeonIsLoaded = true;
                ResetStatsForAchievements();
        }
	    // From level 2 on, each door in every room recomputes its direction and adjacent tiles,
	    // whether its DoorScript sits on the door object or on a child.
	    if (Global.dungeonController != null && Global.GetCurrentLevelIndex > 1)
	    {
	        for (int i = 0; i < Global.dungeonController.rooms.Count; i++)
	        {
	            for (int j = 0; j < Global.dungeonController.rooms[i].interactableEntities.Count; j++)
	            {
	                if (Global.dungeonController.rooms[i].interactableEntities[j] is SimpleDoor)
	                {
	                    if (
	                        Global.dungeonController.rooms[i].interactableEntities[j].gameObject.GetComponent<DoorScript>() != null)
	                    {
	                        Global.dungeonController.rooms[i].interactableEntities[j].gameObject.GetComponent<DoorScript>().DoorDirection();
	                        Global.dungeonController.rooms[i].interactableEntities[j].gameObject.GetComponent<DoorScript>().AdjacentTiles();
	                    }
	                    if (
	                        Global.dungeonController.rooms[i].interactableEntities[j].gameObject.GetComponentInChildren<DoorScript>() !=
	                        null)
	                    {
	                        Global.dungeonController.rooms[i].interactableEntities[j].gameObject.GetComponentInChildren<DoorScript>()
	                            .DoorDirection();
	                        Global.dungeonController.rooms[i].interactableEntities[j].gameObject.GetComponentInChildren<DoorScript>()
	                            .AdjacentTiles();
	                    }
	                }
	            }
	        }
	    }
        for (int i = 0; i < Global.dungeonController.rooms.Count; i++)
	    {
	        for (int j = 0; j < Global.dungeonController.rooms[i].noninteractableEnties.Count; j++)
	        {
	            // Each floor's collision state is made to match the floor: a recorded entity whose
	            // object is gone is dropped and its tile freed, and a tile marked occupied with no
	            // recorded entity is freed too.
	            if (Global.dungeonController.rooms[i].noninteractableEnties[j].gameObject.GetComponentInChildren<FloorScript>() != null)
	            {
	                FloorScript script = Global.dungeonController.rooms[i].noninteractableEnties[j].gameObject.GetComponentInChildren<FloorScript>();
	                if (script.entityAbove != null)
	                {
	                    if (script.entityAbove.gameObject == null)
	                    {
	                        Debug.Log("entity above game object null");
	                        PathController.ChangeCollisionMapTileState(new CollisionElement(script.entity.location, false,1));
	                        script.entityAbove = null;
	                    }
	                }
	                else if (PathController.GetColisionMapState(script.entity.location,1))
	                {
	                    Debug.Log("entity above null");
                        PathController.ChangeCollisionMapTileState(new CollisionElement(script.entity.location, false, 1));
                    }
	            }
	            
	        }
	    }
	    if (Global.dungeonBuilder != null)
	    {
	        Global.dungeonBuilder.RevealFirstRoom();
	    }
	    // Music, developer UI, combat log and action bar are turned on, the world map is closed,
	    // and the log and tooltip are cleared.
	    Global.musicManager.PlayDungeonMusicMusic(true);
		DeveloperScript.instance.enableUI = true;
		Global.uiController.isActive = true;
		CombatLog.inst.gameObject.SetActive(true);

		WorldMap.inst.ChangeState(false);
		ActionBar.inst.OpenActionBar(true);
		CombatLog.inst.ClearLog();
		
		Tooltip.inst.HideTooltip();        

	    // The SceneProps object is hidden on every level after the first.
	    if (Global.GetCurrentLevelIndex > 1)
	    {
	        GameObject.Find("SceneProps").SetActive(false);
	    }
		// Tilt-shift on the main camera follows the saved game option, when the camera has that
		// effect.
		if (Camera.main.GetComponent<TiltShift>() != null) {
			Camera.main.GetComponent<TiltShift> ().enabled = SaveManager.inst.gameOptions.tiltshift;
		}
        
        CombatLog.inst.SetCamera();
	}

    /// <summary>
    /// Records the start time and zeroes the per-dungeon counters and damage flags on
    /// Global.player, so achievement checks count only from this load; it runs right after the
    /// dungeon is marked loaded.
    /// </summary>
    private void ResetStatsForAchievements()
    {
        Global.dungeonController.timeStarted = Time.time;
        Global.player.goldLooted = 0;
        Global.player.legendaryItemsLooted = 0;
        Global.player.potionsDrunk = 0;
        Global.player.gemsLooted = 0;
        Global.player.stepsTaken = 0;
        Global.player.bossDefeated = 0;
        Global.player.totalEnemiesDefeated = 0;
        Global.player.defeatedEnemyBySpellReflection = 0;
        Global.player.defetedEnemyByMinion = 0;
        Global.player.receivedDamageFromMonster = false;
        Global.player.receivedDamageInDungen = false;
        Global.player.enemiesDefetedWithAirDamage = 0;
        Global.player.enemiesDefetedWithEarthDamage = 0;
        Global.player.enemiesDefetedWithFireDamage = 0;
        Global.player.enemiesDefetedWithWaterDamage = 0;
        Global.player.enemiesDefetedWithVoidDamage = 0;
        Global.player.enemiesDefetedWithPhysicalDamage = 0;
    }
}
