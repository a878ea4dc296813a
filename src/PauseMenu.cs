/*
 * Runs the in-game pause menu as a single instance. Awake wires the named child buttons and then
 * hides the object, so it appears only through EnableWindow. The open sub-screen flags (options,
 * exit-to-map prompt, Monstropedia) decide whether Escape closes the menu or only clears one flag.
 * Exit undoes the pause state shared through Global and ActionBar, and ExitToMap settles the
 * dungeon's skill, cooldown and save state before loading the Tavern scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using I2.Loc;

public class PauseMenu : MonoBehaviour {
    /// <summary>
    /// Set by the first Awake, or looked up lazily by inst if accessed before any Awake has run.
    /// </summary>
    private static PauseMenu _instance;
    private GameObject background;
    private Canvas canvas;
    /// <summary>
    /// Resolved on the first OpenOptions call and reused after that.
    /// </summary>
    private IOptionScreenController optionsWindow;

    public bool optionsOpen = false;
    public bool exitToMapOpen = false;
    public bool monstropediaOpen = false;
        
    /// <summary>
    /// The background's scale as authored, captured in Awake and passed back to the open animation
    /// each time the menu is shown.
    /// </summary>
    private Vector3 defaultSize;

    public static PauseMenu inst {
        get
        {
            if (_instance == null) {
                _instance = FindObjectOfType<PauseMenu>();
            }
            return _instance;
        }
    }

    public void Awake() {
        // A later copy whose Awake runs while another instance is registered destroys its own
        // GameObject.
        if (_instance == null) {
            _instance = this;
        }
        else if (this != _instance) {
            Destroy(gameObject);
        }

        Button[] mainButtons = gameObject.GetComponentsInChildren<Button>();
        canvas = GetComponent<Canvas>();
        // Keyed by GameObject name, so two child buttons with the same name make Add throw, and a
        // missing name below throws on lookup.
        Dictionary<string, Button> buttons = new Dictionary<string, Button>();

        for (int i = 0; i < mainButtons.Length; i++) {
            buttons.Add(mainButtons[i].name, mainButtons[i]);
        }

        buttons["Options"].onClick.AddListener(delegate { 
            OpenOptions();
            Global.uiSound.ButtonClick();
        });

        buttons["ExitButton"].onClick.AddListener(delegate {
            Exit();
            Global.uiSound.ButtonClick();
        });

        buttons["ExitToMap"].onClick.AddListener(delegate {
            ExitMessage();
            Global.uiSound.ButtonClick();
        });

        // Resume and ExitButton run the same path: both close the menu without leaving the
        // dungeon.
        buttons["Resume"].onClick.AddListener(delegate { 
            Exit();
            Global.uiSound.ButtonClick();
        });

        buttons["Monstropedia"].onClick.AddListener(delegate {
            Monstropedia.inst.OpenMonstropedia();
            monstropediaOpen = true;
            Global.uiSound.OpenUISound();
        });

        background = gameObject.GetComponentsInChildren<Transform>().GetTransform("Background").gameObject;
        defaultSize = background.transform.localScale;

        // The canvas is switched on while the object itself is deactivated, so activating the
        // object later is enough to show it.
        canvas.enabled = true;
        gameObject.SetActive(false);
    }
      
    public void Update() {
        // Update runs only while the menu object is active, so these Escape checks apply only
        // while the menu is shown.
        if (!InputBlocker.inst.blockEnable) {
            if (Input.GetKeyUp(KeyCode.Escape) && !optionsOpen && !exitToMapOpen && !monstropediaOpen && Global.activeScreen != ActiveScreenType.Inventory) {
                Exit();
                ActionBar.inst.openMenu = false;
            } else if (Input.GetKeyUp(KeyCode.Escape) && optionsOpen) {
                optionsOpen = !optionsOpen;                    
            } else if (Input.GetKeyUp(KeyCode.Escape) && exitToMapOpen) {
                exitToMapOpen = !exitToMapOpen;
            } else if (Input.GetKeyUp(KeyCode.Escape) && monstropediaOpen) {
                monstropediaOpen = !monstropediaOpen;
            }
        }
    }

    private void ExitMessage() {
        // Passes ExitToMap, an empty handler and SetDefaultValuesForExitMessage as the box's three
        // callbacks. The flag stays set until one of them clears it or Escape does.
        Global.messageBox.CallMessageBox(ScriptLocalization.Get("Warning message dungeon exit"), 2, ScriptLocalization.Get("Leave"), ScriptLocalization.Get("Stay"),
        new UnityEngine.Events.UnityAction(ExitToMap),
        new UnityEngine.Events.UnityAction(EventHolderForExitMessageBox),
        new UnityEngine.Events.UnityAction(SetDefaultValuesForExitMessage));

        exitToMapOpen = true;
        // The pause panel stays visible, but with activeScreen at None a following EnableWindow
        // call takes the open branch instead of closing the menu.
        Global.activeScreen = ActiveScreenType.None;
    }

    private void EventHolderForExitMessageBox() {
    }

    private void SetDefaultValuesForExitMessage() {
        exitToMapOpen = false;
    }

    private void OpenOptions() {
        if (optionsWindow == null) {
            DoNotDestroyObject DNDO = GameObject.Find("UserInterfaceCamera").GetComponent<DoNotDestroyObject>();
            IOptionsScreenView ret = DNDO.views["OptionsScreen"].GetComponent<IOptionsScreenView>();
            optionsWindow = ret.GetController();
        }
        optionsOpen = true;
        optionsWindow.OpenWindow();
    }

    /// <summary>
    /// Acts as a toggle. From None it opens the menu, from Pause it closes it, and any other active
    /// screen leaves it unchanged.
    /// </summary>
    public void EnableWindow() {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GameEnter") return;
        if (Global.player != null && Global.player.movingTowardsExit) return;
        // Without player data in the initial save, the menu is closed instead of opened.
        if (SaveManager.inst.initialSave.GetPlayerData == null) {
            Exit();
            return;
        }
        if (Global.activeScreen == ActiveScreenType.None) {
            // If the game is already paused, the activation steps are skipped, but the action bar
            // state and sorting order below are still applied.
            if (!Global.gamePaused) {
                Global.uiSound.OpenUISound();

                Global.gamePaused = true;
                
                SpeechBubble.inst.HideBubble();
                Global.activeScreen = ActiveScreenType.Pause;
                gameObject.SetActive(true);
                background.OpenWindowAnimation(defaultSize);
            }
            ActionBar.inst.dungeonMap.enabled = false;
            ActionBar.inst.inventory.enabled = false;
            ActionBar.inst.pause.enabled = true;
            ToolTip.inst.HideToolTip(null);
            canvas.sortingOrder = 108;
        }
        else if (Global.activeScreen == ActiveScreenType.Pause) {
            Exit();
        }
    }

    public void Exit() {
        Global.uiSound.CloseUISound();
        Global.gamePaused = false;
        Global.activeScreen = ActiveScreenType.None;
        gameObject.SetActive(false);
        ActionBar.inst.dungeonMap.enabled = true;
        ActionBar.inst.inventory.enabled = true;
        // Returns the canvas to sorting order 200 from the 108 set while the menu is open.
        canvas.sortingOrder = 200;
    }

    public void ExitToMap() {
        Global.player.inCombat = false;
        // GetCurrentLevelIndex is treated as 1-based here, so index 3 reads gameLevels[2].
        if (Global.gameLevels[Global.GetCurrentLevelIndex - 1].lootedSkills != null) {
            for (int i = 0; i < Global.gameLevels[Global.GetCurrentLevelIndex - 1].lootedSkills.Count; i++) {
                SkillBook.inst.LearnSkill(Global.gameLevels[Global.GetCurrentLevelIndex - 1].lootedSkills[i], false);
            }
        }
        for (int i = 0; i < SkillBook.inst.allSkills.Count; i++) {
            if (SkillBook.inst.allSkills[i] != null) {
                SkillBook.inst.allSkills[i].experienceGainInDungeon = 0;
                // The shown-enough-experience flag is cleared only for skills still short of
                // experienceForLevel.
                if (SkillBook.inst.allSkills[i].experience < SkillBook.inst.allSkills[i].experienceForLevel && SkillBook.inst.allSkills[i].isShowedMessageAboutEnoughExperience) {
                    SkillBook.inst.allSkills[i].isShowedMessageAboutEnoughExperience = false;
                }
            }
        }
        for (int i = 0; i < Global.player.skills.Length; i++) {
            if (Global.player.skills[i] != null && Global.player.skills[i].currentCooldown != 0) {
                Global.player.skills[i].currentCooldown = 0;
                ActionBar.inst.UpdateCooldown(Global.player.skills[i], false);
            }
        }
        if (ActionBar.inst.currentButton != null) {
            ActionBar.inst.currentButton.isSelected = false;
        }
        if (ActionBar.inst.levelUp.gameObject.activeSelf) {
            ActionBar.inst.levelUp.GetComponent<Animator>().Stop();
            ActionBar.inst.levelUp.gameObject.SetActive(false);
        }

        // Clearing dungeonData drops the run from the initial save before the Tavern loads.
        SaveManager.inst.initialSave.dungeonData = null;
        TavernMainMenu.currentLevelStatus = true;

        // Exit runs before the transition so that pause, active screen and action bar states are
        // reset when the scene changes.
        Exit();
        GameObject transition = Instantiate(Resources.Load("Prefabs/UI/TavernTransition")) as GameObject;
        transition.GetComponent<SceneTransitionManager>().LoadScene("Tavern");
    }
}
