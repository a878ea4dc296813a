/*
 * Transition from a dungeon to the tavern. Awake marks the action bar as in transition, hides the
 * dungeon controller, stops the dungeon camera, and shows the localized tavern objective text.
 * When the level finishes loading, the override hides the dungeon UI, switches the world map and
 * music, resets and then drops the player reference, clears the environmental sound lists, and
 * clears the cached tavern character lists.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class TavernTransition : SceneTransitionManager
{

    private Text objectiveTitle;
    private Text objectiveText;
    private Image objectiveImage;

    void Awake()
    {
		if(ActionBar.inst != null)
			ActionBar.inst.sceneTransition = true;
        GetReferences();
        // The named entries are read from the base class's list, which GetReferences fills first.
        objectiveTitle = list["ObjectiveTitle"].GetComponent<Text>();
        objectiveText = list["ObjectiveText"].GetComponent<Text>();
        objectiveImage = list["ObjectiveImage"].GetComponent<Image>();

        if (Global.dungeonController != null)
            Global.dungeonController.gameObject.SetActive(false);
        // The dungeon's camera stops following Global.player, whose object becomes the Tavern's hero chip.
        if (CameraMovement.inst != null)
            CameraMovement.inst.enabled = false;

        objectiveTitle.text = ScriptLocalization.Get("Tavern");
        objectiveText.text = ScriptLocalization.Get("TavernTransitionText");
    }

    protected override void OnLevelLoadingComplete()
    {
		// Undoes the sceneTransition flag that Awake set.
		if(ActionBar.inst != null)
			ActionBar.inst.sceneTransition = false;
        CombatLog.inst.gameObject.SetActive(false);
        EventText.instance.gameObject.SetActive(false);

        WorldMap.inst.ChangeState(true);
        ActionBar.inst.CloseActionBar();

        TavernMainMenu menu = FindObjectOfType<TavernMainMenu>();
        if(menu != null)
            menu.Play();

        Global.musicManager.PlayWorldMapMusic(false, true);

        for (int i = 0; i < Camera.allCameras.Length; i++)
        {
            if (Camera.allCameras[i].name == "UserInterfaceCamera")
            {
                Transform c = Camera.allCameras[i].transform;
                for (int j = 0; j < c.childCount; j++)
                {
                    ILegacyForgeUI script = c.GetChild(j).GetComponent<ILegacyForgeUI>();
                }
            }
        }
        // The world map load handler runs only for a player who is not captured; this check needs
        // Global.player, so it must come before that reference is cleared.
        if (Global.player.characterStatus.Contains(CharacterStatus.Captured) == false)
        {
            WorldMap.inst.OnLevelWasLoaded(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        }

        // Empties the light source, floor and skill sound lists so that dungeon entries do not
        // carry over into the tavern.
        Global.inviromentalSound.lightSources.Clear();
        Global.inviromentalSound.drainfloor.Clear();
        Global.inviromentalSound.skills.Clear();

        Global.player.movingTowardsExit = false;
        Global.player.dungeonLevelCompleted = false;

        // The exit and completion flags are reset first, because after this line the player object
        // can no longer be reached through Global.player.
        Global.player = null;

        Inventory.inst.UpdateItems();
        // Clear Combat Log
        CombatLog.inst.ClearLog();
        // Updated tavern characters
        SharedStash.inst.tavernCharacters = null;
        TradeScreen.inst.tavernCharacters = null;
        RepairScreen.inst.tavernCharacters = null;

        WorldMap.inst.UpdateAllRibbons();
    }


}
