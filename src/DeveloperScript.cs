/*
 * A developer tool that lives on one persistent object. Each frame Update reads keyboard shortcuts
 * and acts on the player, dungeon, UI, stash and world map through Global and other singletons. It
 * does so only while Global flags enable it and no input blocker or character edit is active. The
 * public methods are one-shot actions that add items, stats, health or mana, kill enemies or open
 * the entrance door. Shapes queued through DrawGizmoSquare and DrawGizmoSphere, and the collision
 * map built by F9 from the dungeon grid, are redrawn on every gizmo pass until cleared. Some state
 * carries over between calls: visibleCanvases links the hide and restore halves of
 * ChangeUIVisibility, and killAllEnemies makes the first DestroyAllEnemies call differ from later
 * ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DeveloperScript : MonoBehaviour
{

    /// <summary>
    /// Overwritten in Awake from Global.developerScriptShowDebugTools, so an Inspector value does
    /// not last; Update returns at once while this is false.
    /// </summary>
    public bool showDebugTools;
    /// <summary>
    /// Flipped by ChangeUIVisibility, which hides canvases when the new value is false. Awake sets
    /// it to false, so the first toggle makes it true and only runs the restore branch, which does
    /// nothing while visibleCanvases is null. Hiding happens on the second toggle.
    /// </summary>
    public bool enableUI;
    bool showHelp;
    public FPSCount fpsCounter;
    /// <summary>
    /// When above zero, Awake creates the two StatisticData objects for this many runs and sets
    /// currentGenerationCount one higher, e.g. 5 gives 6.
    /// </summary>
    public int dungeonGenerationCount;
    private Text _eventText;
    private GameObject _map;
    private GameObject _actionBar;
    /// <summary>
    /// The canvases the last hide turned off. Entries that were already disabled are set to null,
    /// so the restore pass leaves them off.
    /// </summary>
    private Canvas[] visibleCanvases;
    private static DeveloperScript _instance;

    // Statistic
    [HideInInspector]
    public int currentGenerationCount;
    public StatisticData roomData;
    public StatisticData characterData;

    // Dungeon builder
    private bool killAllEnemies = false;
    private SpectateCameraController spectateCameraController;

    // Collision map
    private List<Vector3> collisionMap;
    private List<Color> collisionMapColors;
    /// <summary>
    /// All four overlay colours use alpha 75 of 255, so the cubes stay see-through over the level.
    /// </summary>
    private Color walkableColor = new Color32(244, 213, 11, 75);
    private Color nonWalkableColor = new Color32(244, 27, 11, 75);
    private Color doorColor = new Color32(108, 244, 11, 75);
    private Color floorColor = new Color32(11, 147, 244, 75);
    private DungeonBuilder dungeonBuilder;

    // Gizmos
    private List<Vector3> squarePositions = new List<Vector3>();
    private List<float> squareSizes = new List<float>();
    private List<Color> squareColors = new List<Color>();
    private List<Vector3> spherePositions = new List<Vector3>();
    private List<float> sphereRadiuses = new List<float>();
    private List<Color> sphereColors = new List<Color>();

    // DB controller
    bool _spamEndTurn = false;
    #region Event Text
    /// <summary>
    /// Found on first use as the Text on the first child of the EventText object, then cached.
    /// </summary>
    Text eventText
    {
        get
        {
            if (_eventText == null)
            {
                _eventText = FindObjectOfType<EventText>().gameObject.transform.GetChild(0).gameObject.GetComponent<Text>();
            }

            return _eventText;
        }
    }
    #endregion
    #region Map
    /// <summary>
    /// Cached only once a Map exists; while none is in the scene it returns null and searches again
    /// on every access.
    /// </summary>
    GameObject map
    {
        get
        {
            if (_map == null)
            {
                if (FindObjectOfType<Map>() != null)
                {
                    _map = FindObjectOfType<Map>().gameObject;
                }
            }

            return _map;
        }
    }
    #endregion
    #region ActionBar
    /// <summary>
    /// Looked up by object name, with the same null-until-found caching as map.
    /// </summary>
    GameObject actionBar
    {
        get
        {
            if (_actionBar == null)
            {
                if (GameObject.Find("PanelBG") != null)
                {
                    _actionBar = GameObject.Find("PanelBG").gameObject;
                }
            }

            return _actionBar;
        }
    }
    #endregion

    /// <summary>
    /// Not cached, so every access runs a fresh scene search.
    /// </summary>
    MapItems revealMap
    {
        get
        {
            return FindObjectOfType<MapItems>();
        }
    }


    #region Instance
    /// <summary>
    /// If Awake has not yet set the singleton, this finds one in the scene and marks it to survive
    /// scene loads.
    /// </summary>
    public static DeveloperScript instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(DeveloperScript)) as DeveloperScript;
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }
    #endregion

    #region DB spam controller
    /// <summary>
    /// Readable by anyone but only changed through StartSpammingEndTurn, which also starts the loop
    /// that reads it.
    /// </summary>
    public bool spamEndTurn
    {
        get
        {
            return _spamEndTurn;
        }

        private set
        {
            _spamEndTurn = value;
        }
    }
    #endregion

    /// <summary>
    /// The first instance becomes the persistent singleton, and later copies destroy their own
    /// object. The rest of Awake still runs on those copies, because Unity defers Destroy to the
    /// end of the frame.
    /// </summary>
    void Awake()
    {
        // singleton
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            if (this != _instance)
            {
                Destroy(this.gameObject);
            }
        }

        showDebugTools = Global.developerScriptShowDebugTools;
        // A disabled component gets no Update or OnGUI calls, so Global.showDeveloperScript turns
        // off every shortcut.
        this.enabled = Global.showDeveloperScript;
        enableUI = false;

        if (dungeonGenerationCount > 0)
        {
            currentGenerationCount = dungeonGenerationCount + 1;
            roomData = new StatisticData("rooms", dungeonGenerationCount);
            characterData = new StatisticData("mosters", dungeonGenerationCount);
        }

        // Starts hidden; the F key in the dungeon toggles it.
        fpsCounter.enabled = false;
        // Found by object name. The dungeon Ctrl+U spectate toggle depends on this lookup
        // succeeding.
        spectateCameraController = GameObject.Find("SpectateCamera").GetComponent<SpectateCameraController>();
    }

    /// <summary>
    /// The guards come first, so no shortcut fires while input is blocked, while debug tools are
    /// off or while a character is being edited.
    /// </summary>
    void Update()
    {
        if (InputBlocker.inst.blockEnable) return;

        if (showDebugTools == false || CharacterInformationUIController.inst.isActiveEdit) return;



        // show-hide ui
        if (Input.GetKeyDown("u") && !Input.GetKey(KeyCode.LeftControl))
        {
            // Plain U only; the LeftControl check keeps this from also firing alongside the Ctrl+U
            // spectate and world-map shortcuts below.
            ChangeUIVisibility();
        }


        // Open/close non locked doors
        if (Input.GetKeyDown("n"))
        {
            // Walks every room's interactable entities and, for each SimpleDoor, calls the door
            // scripts found on it or its children. GetComponentInChildren also checks the object
            // itself, so a script on the entity root is reached by both the GetComponent and the
            // GetComponentInChildren block.
            if (SceneManager.GetActiveScene().name == "DungeonScene")
            {
                for (int i = 0; i < Global.dungeonController.rooms.Count; i++)
                {
                    for (int j = 0; j < Global.dungeonController.rooms[i].interactableEntities.Count; j++)
                    {
                        if (Global.dungeonController.rooms[i].interactableEntities[j] is SimpleDoor )
                        {
                            if (Global.dungeonController.rooms[i].interactableEntities[j].gameObject.GetComponent<DoorScript>() != null)
                            {
                                Global.dungeonController.rooms[i].interactableEntities[j].gameObject.GetComponent<DoorScript>().DoorDirection();
                                Global.dungeonController.rooms[i].interactableEntities[j].gameObject.GetComponent<DoorScript>().AdjacentTiles();
                            }

                            if (Global.dungeonController.rooms[i].interactableEntities[j].gameObject.GetComponentInChildren<DoorScript>() != null)
                            {
                                Global.dungeonController.rooms[i].interactableEntities[j].gameObject.GetComponentInChildren<DoorScript>().DoorDirection();
                                Global.dungeonController.rooms[i].interactableEntities[j].gameObject.GetComponentInChildren<DoorScript>().AdjacentTiles();
                            }

                            if (Global.dungeonController.rooms[i].interactableEntities[j].gameObject.GetComponent<PrisonDoorScript>() != null)
                            {
                                Global.dungeonController.rooms[i].interactableEntities[j].gameObject.GetComponent<PrisonDoorScript>().DoorDirection();
                            }

                            if (Global.dungeonController.rooms[i].interactableEntities[j].gameObject.GetComponentInChildren<PrisonDoorScript>() != null)
                            {
                                Global.dungeonController.rooms[i].interactableEntities[j].gameObject.GetComponentInChildren<PrisonDoorScript>().DoorDirection();
                            }
                        }
                    }
                }
            }
        }

        // Spectate Mode
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown("u"))
        {
            // Hides or restores canvases and swaps the spectate camera. hideToolIfUseSpectateMode
            // is set to true exactly when the camera is being shown.
            if (SceneManager.GetActiveScene().name == "DungeonScene")
            {
                ChangeUIVisibility();

                if (spectateCameraController.isActiveCamera)
                {
                    Global.uiController.hideToolIfUseSpectateMode = false;
                    spectateCameraController.HideCamera();
                }
                else
                {
                    Global.uiController.hideToolIfUseSpectateMode = true;
                    spectateCameraController.ShowCamera();
                }
            }
        }


        // Freeze Particles
        if (SceneManager.GetActiveScene().name == "DungeonScene")
        {

            if (Input.GetKeyDown("t"))
            {

                // Any scale other than exactly 1, e.g. 0.5, is reset to 1 rather than frozen.
                if (Time.timeScale == 1)
                {
                    Time.timeScale = 0;
                }
                else
                {
                    Time.timeScale = 1;
                }
            }

            if (Input.GetKeyDown("f"))
            {
                // Shift+F also triggers this, so the health shortcut below toggles the FPS counter
                // as well.
                fpsCounter.enabled = !fpsCounter.enabled;
            }

            if (Input.GetKeyDown("z"))
            {
                Global.uiController.showDebugTools = !Global.uiController.showDebugTools;
            }

            //*save game
            if (Input.GetKeyDown(KeyCode.F5))
            {
                // Saving and reloading wait until the player has no action in progress.
                if (Global.player.currentAction == null)
                {
                    SaveManager.inst.SaveGame(0f);
                }
            }
            //*load game
            if (Input.GetKeyDown(KeyCode.F6))
            {
                if (Global.player.currentAction == null)
                {
                    // Reloads the active scene. The return skips the remaining checks for this
                    // frame, since the scene is being replaced.
                    SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                    return;
                }
            }

            // generate new dungeon
            if (Input.GetKeyDown(KeyCode.F7))
            {
                // Sets the reset flag before the loading panel is created, so the flag is already
                // in place when the panel takes over.
                Global.reset = true;
                GameObject panelClone = Instantiate(Resources.Load<GameObject>("Prefabs/UI/GameLevelLoading"));
                panelClone.SetActive(true);
            }


            if (Input.GetKeyDown(KeyCode.F8))
            {
                Global.uiController.RevealAllRooms();
            }

            // player health increase
            if (Input.GetKeyDown("f") && Input.GetKey(KeyCode.LeftShift) && !Global.gamePaused)
            {
                // Adds a full max to current, e.g. 30 of 100 becomes 130 unless the health type
                // limits it.
                Global.player.health.current += Global.player.health.max;
            }


            // Shift+Y adds NextLevel() − CurrentLevel() to experience and then stops the player's
            // action. Plain Y adds 8 × level, e.g. 40 at level 5, and zeroes distanceLeft. With
            // Shift held the else branch is never reached, and both skip level 100.
            if (Input.GetKeyDown("y") && Input.GetKey(KeyCode.LeftShift) && !Global.gamePaused && Global.player.level != 100)
            {
                Global.player.experience += Global.player.NextLevel() - Global.player.CurrentLevel();
                Global.player.StopAct();
            }
            else if(Input.GetKeyDown("y") && !Global.gamePaused && Global.player.level != 100)
            {
                Global.player.experience += 8 * Global.player.level;
                Global.player.distanceLeft = 0;
            }

            // Kill all enemies
            if (Input.GetKeyDown("j") && !Global.gamePaused)
            {
                DestroyAllEnemies();
            }
        }

        // Reveal all skills
        if (!Input.GetKey(KeyCode.LeftControl) && Input.GetKeyUp("l"))
        {
            // These fire on key release. Without Ctrl, L reveals all skills; with Ctrl, it
            // upgrades them all to gold instead.
            SkillBook.inst.RevealAllSkills();
        }
        // all skills gold
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyUp("l"))
        {
            SkillBook.inst.UpgradeAllSkillToGold();
        }

        // Enable/disable devtool items
        if (Input.GetKeyDown("s"))
        {
            // S and D share the devTool flag. The first press of either fills the stash with its
            // own items, and the next press of either clears the flag and reloads the saved stash.
            // So S followed by D reloads the stash rather than calling NewItems.
            if (!SharedStash.inst.devTool)
            {
                SharedStash.inst.devTool = true;
                SharedStash.inst.DevTool();
            }
            else
            {
                SharedStash.inst.devTool = false;
                SharedStash.inst.LoadStash(SaveManager.inst.currentSave.stash);
            }

        }

        if (Input.GetKeyDown("d"))
        {
            if (!SharedStash.inst.devTool)
            {
                SharedStash.inst.devTool = true;
                SharedStash.inst.NewItems();
            }
            else
            {
                SharedStash.inst.devTool = false;
                SharedStash.inst.LoadStash(SaveManager.inst.currentSave.stash);
            }

        }

        // World Map devtool access
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown("u"))
        {
            // In the tavern, Ctrl+U toggles the world map's move-to-tavern button and the WorldMap
            // component together.
            if (SceneManager.GetActiveScene().name == "Tavern")
            {
                WorldMap.inst.moveToTavernButton.gameObject.SetActive(!WorldMap.inst.moveToTavernButton.gameObject.activeSelf);
                WorldMap.inst.enabled = !WorldMap.inst.enabled;
            }
        }

        // Creates a collision map
        if (Input.GetKeyDown(KeyCode.F9))
        {
            // Outside the dungeon this only erases the overlay; inside it, it also refreshes
            // dungeonBuilder first.
            ToggleCollisionMap();
        }

        // Fix holes in the grid
        if (Input.GetKeyDown(KeyCode.F10))
        {
            // dungeonBuilder is only assigned by SetDungeonBuilder during F9, so F10 depends on an
            // earlier F9 in the dungeon scene.
            dungeonBuilder.FixCollisionHoles();
        }
    }



    #region GUI
    void OnGUI()
    {
        // The help box is drawn only while showHelp is true.
        if (showHelp)
        {
            GUI.TextField(new Rect(10, 100, 200, 270),
            "U - Show/Hide UI\nT - Particles freeze\nI - Inventory\nA - Achievements\nM - Monstropedia\nS - Skills Book\nD - Debug tools\nF - FPS counter" +
                "\nW - Legendary items\nE - Set all skills\nY - Increase experience\nJ - Destroy all enemies\nO - Open last door" +
                "\nF5 - Save game\nF6 - Load game\nSpace - End Turn\nESC - Close window/Pause");
        }
    }
    #endregion

    public void WriteRoomStatistic(int count)
    {
    }

    #region ChangeUIVisibility
    /// <summary>
    /// Disable/enable UI
    /// </summary>
    void ChangeUIVisibility()
    {
        // Flip first, then branch on the new value. A false value snapshots every Canvas and
        // disables the enabled ones; a true value re-enables only the canvases kept from the last
        // snapshot.
        enableUI = !enableUI;

        if (!enableUI)
        {
            visibleCanvases = FindObjectsOfType<Canvas>();
            for (int i = 0; i < visibleCanvases.Length; i++)
            {

                if (visibleCanvases[i].enabled)
                {
                    visibleCanvases[i].enabled = false;
                }
                else
                {
                    // Nulling canvases that were already off keeps the restore pass from turning
                    // on UI that was hidden for other reasons.
                    visibleCanvases[i] = null;
                }
            }
        }
        else
        {
            // Guards the case where a restore comes before any hide.
            if (visibleCanvases != null)
            {
                for (int i = 0; i < visibleCanvases.Length; i++)
                {
                    if (visibleCanvases[i] != null)
                    {
                        visibleCanvases[i].enabled = true;

                    }
                }
            }
        }
    }

    #endregion


    /// <summary>
    /// These four methods add or subtract a fixed 10 from the current health or mana value.
    /// </summary>
    public void IncreasePlayerHealth()
    {
        Global.player.health.current += 10;
    }

    public void IncreasePlayerMana()
    {
        Global.player.mana.current += 10;
    }

    public void DecreasePlayerHealth()
    {
        Global.player.health.current -= 10;
    }


    public void DecreasePlayerMana()
    {
        Global.player.mana.current -= 10;
    }

    public void GenerateGem()
    {
        // Picks a random gem element from the item generator, creates the gem and adds it to the
        // player's inventory.
        Global.player.AddItemToInventory(Global.itemGenerator.GenerateGem(Global.itemGenerator.GetRandomGemElement, 0, 0),true,true);
    }

    public void GenerateFood()
    {
        Global.player.AddItemToInventory(Global.itemGenerator.GenerateFood(BuffEffectType.None, 0, 0),true,true);
    }

    public void GeneratePotion()
    {
        Global.player.AddItemToInventory(Global.itemGenerator.GeneratePotion(BuffEffectType.None, 0, 0), true, true);
    }

    public void GenerateGold()
    {
        // Adds a fixed 500 gold to the inventory.
        Global.player.AddItemToInventory(new Gold(500),true,true);
    }

    /// <summary>
    /// Has three modes. After the first call, every character except the player and prisoners is
    /// killed. The first call spares bosses when the dungeon event is boss-based, and otherwise
    /// spares the first non-player character in list order.
    /// </summary>
    public void DestroyAllEnemies()
    {


        if (killAllEnemies)
            {
            for (int i = 0; i < Global.dungeonController.characters.Count; i++)
            {
                if (!(Global.dungeonController.characters[i] is Player) && !(Global.dungeonController.characters[i].behavior is PrisonerBehavior))
                {
                    // Health is zeroed before DyingAction runs, so the death logic sees a dead
                    // character.
                    Global.dungeonController.characters[i].health.current = 0;
                    DyingAction da = new DyingAction(Global.dungeonController.characters[i]);
                    da.Execute();
                    // Each DyingAction is executed at once and also queued on the player.
                    Global.player.AddAction(da);
                    // The dead leave the list at once, so the next character now stands at i.
                    if (!Global.dungeonController.characters.Contains(da.sourceCharacter)) i--;
                }
            }
        }
        else
        {
            // Set before killing anything, so the next call always takes the kill-all branch
            // above.
            killAllEnemies = true;

            // Checks the first condition of the saved initial dungeon event, when there is one, or
            // else of the current Global event.
            if ((SaveManager.inst.initialSave.dungeonData.dungeonEvent != null && (SaveManager.inst.initialSave.dungeonData.dungeonEvent.GetConditions[0] is DefeatBossConditions)) || (Global.dungeonEvent.GetConditions[0] is DefeatBossConditions))
            {
                for (int i = 0; i < Global.dungeonController.characters.Count; i++)
                {
                    if (!(Global.dungeonController.characters[i] is Player) && !(Global.dungeonController.characters[i].IsOrInherits<Boss>()) && !(Global.dungeonController.characters[i].behavior is PrisonerBehavior))
                    {
                        Global.dungeonController.characters[i].health.current = 0;
                        DyingAction da = new DyingAction(Global.dungeonController.characters[i]);
                        da.Execute();
                        // Same index adjustment as above for removed characters. This branch does
                        // not queue the DyingAction on the player.
                        if (!Global.dungeonController.characters.Contains(da.sourceCharacter)) i--;

                    }
                }
            }
            else
            {
                // Despite its name, this flag marks that the first non-player character has been
                // skipped. With [Player, A, B, C], A is spared and B and C are killed. A prisoner
                // in that first slot is the one spared.
                bool isBossDead = false;
                for (int i = 0; i < Global.dungeonController.characters.Count; i++)
                {
                    if (!(Global.dungeonController.characters[i] is Player) && isBossDead && !(Global.dungeonController.characters[i].behavior is PrisonerBehavior))
                    {
                        Global.dungeonController.characters[i].health.current = 0;
                        DyingAction da = new DyingAction(Global.dungeonController.characters[i]);
                        da.Execute();
                        Global.player.AddAction(da);
                        if (!Global.dungeonController.characters.Contains(da.sourceCharacter)) i--;
                    }
                    else if (!(Global.dungeonController.characters[i] is Player) && !isBossDead)
                    {
                        isBossDead = true;
                    }
                }
            }
        }
    }

    #region OpenLastDoor
    /// <summary>
    /// Makes entrance door interatable
    /// </summary>
    public void OpenLastDoor()
    {
        // Acts only once the dungeon event is Complete, and hands each unopened entrance door to
        // the dungeon controller to open.
        DungeonEnteranceDoor[] doors = FindObjectsOfType<DungeonEnteranceDoor>();

        for (int i = 0; i < doors.Length; i++)
        {
            if (!doors[i].doorOpened && Global.dungeonEvent.status == EventStatus.Complete)
            {
                Global.dungeonController.PlayerOpenDoor(doors[i].interactableEntity);
            }
        }
    }
    #endregion

    public void IncreaseStrength()
    {
        // These raise the base (initial) value of a stat by 5, or by 100 in the *100 variants.
        Global.player.strength.initial += 5;
    }

    public void IncreaseAgility()
    {
        Global.player.agility.initial += 5;
    }

    public void IncreaseIntellect()
    {
        Global.player.intellect.initial += 5;
    }

    public void IncreaseStrength100()
    {
        Global.player.strength.initial += 100;
    }

    public void IncreaseAgility100()
    {
        Global.player.agility.initial += 100;
    }

    public void IncreaseIntellect100()
    {
        Global.player.intellect.initial += 100;
    }
    public void IncreaseEndurance100()
    {
        Global.player.endurance.initial += 100;
    }

    public void GenerateAxe()
    {
        // The weapon generators get no material and 0, and only the ItemType differs between them.
        Global.player.AddItemToInventory(Global.itemGenerator.GenerateWeapon(ItemType.axe, ItemMaterialType.None, 0),true,true);
    }
    public void GenerateBow()
    {
        Global.player.AddItemToInventory(Global.itemGenerator.GenerateWeapon(ItemType.bow, ItemMaterialType.None, 0), true, true);
    }
    public void GenerateDagger()
    {
        Global.player.AddItemToInventory(Global.itemGenerator.GenerateWeapon(ItemType.dagger, ItemMaterialType.None, 0), true, true);
    }
    public void GenerateHammer()
    {
        Global.player.AddItemToInventory(Global.itemGenerator.GenerateWeapon(ItemType.hammer, ItemMaterialType.None, 0), true, true);
    }
    public void GenerateShuriken()
    {
        Global.player.AddItemToInventory(Global.itemGenerator.GenerateWeapon(ItemType.shuriken, ItemMaterialType.None, 0), true, true);
    }
    public void GenerateStaff()
    {
        Global.player.AddItemToInventory(Global.itemGenerator.GenerateWeapon(ItemType.staff, ItemMaterialType.None, 0), true, true);
    }
    public void GenerateSword1()
    {
        Global.player.AddItemToInventory(Global.itemGenerator.GenerateWeapon(ItemType.sword, ItemMaterialType.None, 0), true, true);
    }
    public void GenerateSword2()
    {
        Global.player.AddItemToInventory(Global.itemGenerator.GenerateWeapon(ItemType.sword2, ItemMaterialType.None, 0), true, true);
    }

    public void GenerateAmulet()
    {
        // The armour-piece generators all get 0, 0 and no material.
        Global.player.AddItemToInventory(Global.itemGenerator.GenerateAmulet(0, 0, ItemMaterialType.None),true,true);
    }
    public void GenerateArmor()
    {
        Global.player.AddItemToInventory(Global.itemGenerator.GenerateArmor(0, 0, ItemMaterialType.None),true,true);
    }
    public void GenerateHelmet()
    {
        Global.player.AddItemToInventory(Global.itemGenerator.GenerateHemlet(0, 0, ItemMaterialType.None),true,true);
    }
    public void GenerateRing()
    {
        Global.player.AddItemToInventory(Global.itemGenerator.GenerateRing(0, 0, ItemMaterialType.None),true,true);
    }
    public void GenerateShield()
    {
        Global.player.AddItemToInventory(Global.itemGenerator.GenerateShield(0, 0, ItemMaterialType.None),true,true);
    }


    #region SpamEndTurn
    /// <summary>
    ///Controls End Turn spam
    /// </summary>
    public void StartSpammingEndTurn()
    {
        // The flag is flipped before the coroutine starts. When it is switched off, the new
        // coroutine ends at once, and the running one exits at its next check.
        spamEndTurn = !spamEndTurn;
        StartCoroutine(RepeatEndTurn());
    }

    /// <summary>
    /// Clicks the action bar's sand-clock button until spamEndTurn turns false.
    /// </summary>
    IEnumerator RepeatEndTurn()
    {
        while (spamEndTurn == true)
        {
            ActionBar.inst.sandClock.onClick.Invoke();
            // WaitForSeconds counts scaled time, so dividing by timeScale keeps the real gap at
            // 0.5 s, e.g. 0.25 scaled seconds at scale 2. While T has frozen time (scale 0), the
            // wait does not end.
            yield return new WaitForSeconds(0.5f / Time.timeScale);
        }
    }
    #endregion


    #region OnDrawGizmos
    /// <summary>
    /// Draws the collision overlay as unit cubes, then every queued square and wire sphere. The
    /// queued shapes persist across passes until ClearAllGizmos.
    /// </summary>
    void OnDrawGizmos()
    {
        if (CollisionMapActive())
        {
            for (int i = 0; i < collisionMap.Count; i++)
            {
                Gizmos.color = collisionMapColors[i];
                Gizmos.DrawCube(collisionMap[i], Vector3.one);
            }
        }

        for (int i = 0; i < squarePositions.Count; i++)
        {
            Gizmos.color = squareColors[i];
            Gizmos.DrawCube(squarePositions[i], new Vector3(squareSizes[i], squareSizes[i], squareSizes[i]));
        }

        for (int i = 0; i < spherePositions.Count; i++)
        {
            Gizmos.color = sphereColors[i];
            Gizmos.DrawWireSphere(spherePositions[i], sphereRadiuses[i]);
        }
    }

    public void DrawGizmoSquare(Vector3 position, float size, Color color)
    {
        squarePositions.Add(position);
        squareSizes.Add(size);
        squareColors.Add(color);
    }

    public void DrawGizmoSphere(Vector3 position, float radius, Color color)
    {
        spherePositions.Add(position);
        sphereRadiuses.Add(radius);
        sphereColors.Add(color);
    }

    public void ClearAllGizmos()
    {
        squarePositions.Clear();
        squareSizes.Clear();
        squareColors.Clear();

        spherePositions.Clear();
        sphereRadiuses.Clear();
        sphereColors.Clear();
    }

    #endregion

    #region Collision Map Display
    private void GenerateCollisionMap()
    {
        // New lists are created on each run, and a non-null collisionMap is what marks the overlay
        // as active.
        collisionMap = new List<Vector3>();
        collisionMapColors = new List<Color>();

        int[,] map = dungeonBuilder.dungeon;
        
        for (int i = 0; i < map.GetLength(0); i++)
        {
            for (int j = 0; j < map.GetLength(1); j++)
            {
                // Grid row i maps to world x = −i and column j to z = j. For example, cell (2,3)
                // sits at (−2,0,3) and its cube is drawn at (−2,1,3).
                Vector3 pos = new Vector3(-i, 0, j);
                // A true entry in PathController.collisionMap marks a blocked cell. Free cells
                // show the floor colour when a FloorScript is there, and blocked cells show the
                // door colour when a DoorScript is there.
                if (!PathController.collisionMap[i,j])
                {
                    if (dungeonBuilder.HasObjectInPosition<FloorScript>(pos))
                    {
                        collisionMapColors.Add(floorColor);
                    }
                    else
                    {
                        collisionMapColors.Add(walkableColor);
                    }
                }
                else
                {
                    if (dungeonBuilder.HasObjectInPosition<DoorScript>(pos))
                    { 
                        collisionMapColors.Add(doorColor);
                    }
                    else
                    {
                        collisionMapColors.Add(nonWalkableColor);
                    }
                }

                // Added once per cell, matching the single colour added above, so both lists keep
                // the same index.
                collisionMap.Add(pos + Vector3.up);
            }
        }
        Debug.Log("collision map generated");
    }

    /// <summary>
    /// Generates collision map if it's not active. If active, then erase it.
    /// </summary>
    private void ToggleCollisionMap()
    {
        // Check if current scene is dungeon scene
        if (SceneManager.GetActiveScene().name != "DungeonScene")
        {
            // Outside the dungeon there is no grid to show, so F9 only clears any overlay left
            // over from before.
            EraseCollisionMap();
            return;
        }

        // If Global.dungeonBuilder is null, the previous value of dungeonBuilder stays in place.
        SetDungeonBuilder();
                
        if (!CollisionMapActive())
            GenerateCollisionMap();
        else
            EraseCollisionMap();
    }

    /// <summary>
    /// Try to asign dungeon builder if it's not null.
    /// </summary>
    private void SetDungeonBuilder()
    {
        if (Global.dungeonBuilder != null)
        {
            dungeonBuilder = Global.dungeonBuilder;
        }
        else
        {
            Debug.LogWarning("Dungeon builder not found!");
        }
    }

    private bool CollisionMapActive()
    {
        return collisionMap != null;
    }

    private void EraseCollisionMap()
    {
        // Both lists are cleared together, so OnDrawGizmos never reads one without the other.
        collisionMap = null;
        collisionMapColors = null;

        Debug.Log("collision map erased");
    }

    #endregion
  
}
