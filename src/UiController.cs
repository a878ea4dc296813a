/*
 * Runs the in-level interface. Start resets the active screen, turns on ice or lava particles by
 * level index, forces four camera post effects on and refreshes the inventory view. Update then
 * maps the Escape key to closing whichever screen Global.activeScreen names, and FixedUpdate
 * advances characters' floating text. OnGUI draws an immediate-mode debug panel whose tabs pass
 * their work on to DeveloperScript, SaveManager, the item generator and the dungeon controller.
 * The static UpdateFillAmount tweens an Image fill for other UI code.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class UiController : MonoBehaviour
{
    public GameObject manaBarHighlight;
    /// <summary>
    /// One of the two gates OnGUI checks. Start overwrites the inspector value with true, so after
    /// Start only DeveloperScript.instance.showDebugTools can hide the panel.
    /// </summary>
    public bool showDebugTools = true;
    public GameObject inventory;
    /// <summary>
    /// Activated by the debug "Skills Book" button.
    /// </summary>
    public GameObject skillsBook;
    /// <summary>
    /// Must carry an ActionBarMapView component, because Escape calls HideMap on it while the map
    /// is open.
    /// </summary>
    public GameObject actionBarMapView;
    /// <summary>
    /// Must carry an Achievements component, whose Exit is called by Escape.
    /// </summary>
    public GameObject achievements; //var for achievements screen
    public GameObject pause;
    public GameObject monstropedia;
    public EndTurnButton endTurnButton;

    /// <summary>
    /// Set to the options view's controller each time Escape closes the options screen.
    /// </summary>
    private IOptionScreenController optionsWindow;

    //DEBUGER WINDOWS
    public bool hideToolIfUseSpectateMode = false;
    /// <summary>
    /// Toggled by the "Tools" button. Shows or hides the whole row of tabs and the open tab's
    /// panel.
    /// </summary>
    private bool showTools;
    /// <summary>
    /// Tab flags. Clicking a tab flips its own flag and clears the six others, so normally only one
    /// tab's panel is drawn.
    /// </summary>
    private bool showMainTools;
    private bool showFXTools;
    private bool showInventoryTools;
    private bool showSkillsBookTools;
    private bool showStatsTools;
    private bool showItemGenerationTools;
    private bool showOtherTools;

    public HighlightObject highlightObject;
    /// <summary>
    /// Switched on in Start for level indices 11 to 20.
    /// </summary>
    public GameObject iceParticles;
    /// <summary>
    /// Switched on in Start for level indices 21 to 30.
    /// </summary>
    public GameObject lavaParticles;

    /// <summary>
    /// Stays false until the end of Start, and Update ignores Escape while it is false.
    /// </summary>
    public bool isActive = false;

    private void Start()
    {
        // Starting from no open screen means the first Escape press matches none of the branches
        // in Update.
        Global.activeScreen = ActiveScreenType.None;

        int currentLevelIndex = Global.GetCurrentLevelIndex;

        // Index 15 turns on ice and 25 turns on lava. Indices 10, 31 or anything outside 11 to 30
        // turn on neither. Neither object is switched off here, so otherwise each keeps its scene
        // state.
        if (currentLevelIndex > 10 && currentLevelIndex <= 20)
        {
            iceParticles.SetActive(true);
        }
        else if (currentLevelIndex > 20 && currentLevelIndex <= 30)
        {
            lavaParticles.SetActive(true);
        }
        MovementArrow.LoadPathResources();

        // Overrides any value set in the inspector.
        showDebugTools = true;

        // Forces on the same four effects that the FX 1 to FX 4 debug buttons toggle. The camera
        // is looked up by the name "Main Camera" for each one.
        GameObject.Find("Main Camera").GetComponent<PostEffectsBase>().enabled = true;
        GameObject.Find("Main Camera").GetComponent<BloomOptimized>().enabled = true;
        GameObject.Find("Main Camera").GetComponent<ScreenSpaceAmbientOcclusion>().enabled = true;
        GameObject.Find("Main Camera").GetComponent<Tonemapping>().enabled = true;
        // Refreshes the inventory view so it matches the player's items at level start.
        Inventory.inst.currentView.UpdateItems();
        // Set last so that Escape handling only begins once setup above has finished.
        isActive = true;
    }

    void FixedUpdate()
    {
        // Floating text is advanced at the fixed physics rate rather than once per rendered frame.
        UpdateFloatingText();
    }

    private void Update()
    {
        // Escape is ignored while the left mouse button is held. Each press closes at most one
        // screen, chosen by the else-if chain on Global.activeScreen.
        if (isActive && Input.GetKeyDown(KeyCode.Escape) && !Input.GetKey(KeyCode.Mouse0))
        {
            // if inventory open
            if (Global.activeScreen == ActiveScreenType.Inventory && !Inventory.inst.dragging)
            {
                // ActionBar's openMenu is cleared for the inventory, map and achievements screens,
                // but not for the skill book, tooltips, loot or options.
                ActionBar.inst.openMenu = false;
                Inventory.inst.CloseWindow();
            }
            else if (Global.activeScreen == ActiveScreenType.SkillsBook)
            {
                SkillBook.inst.Exit();
            }
            // if map open
            else if (Global.activeScreen == ActiveScreenType.MapView)
            {
                ActionBar.inst.openMenu = false;
                actionBarMapView.GetComponent<ActionBarMapView>().HideMap();
            }
            //if achievements opens
            else if (Global.activeScreen == ActiveScreenType.Achievements)
            {
                ActionBar.inst.openMenu = false; 
                achievements.GetComponent<Achievements>().Exit();
            }
            //if skill tooltip opened
            else if (Global.activeScreen == ActiveScreenType.SkillTooltip)
            {
                // The tooltip is found by the name Unity gives an instantiated copy, so it relies
                // on tooltips being created with Instantiate and left unrenamed. ShowItemTooltip
                // creates item tooltips that way.
                GameObject.Find("SkillTooltip(Clone)").GetComponent<SkillTooltip>().CloseTooltip();
            }
            // if item tooltip opened
            else if (Global.activeScreen == ActiveScreenType.ItemTooltip)
            {
                GameObject.Find("ItemTooltip(Clone)").GetComponent<ItemTooltip>().CloseTooltip();
            }
            // if loot opened
            else if (Global.activeScreen == ActiveScreenType.LootScreen)
            {
                // Unlike the tooltip branches, the loot branch checks for the object before using
                // it. If no loot item exists, Escape does nothing here.
                if (GameObject.Find("LootItem(Clone)") != null)
                {
                    GameObject.Find("LootItem(Clone)").GetComponent<LootScript>().CloseLootScreen();
                }
            }
            // if options opened
            else if (Global.activeScreen == ActiveScreenType.Options)
            {
                // The options view is reached through the views dictionary held by the
                // DoNotDestroyObject on "UserInterfaceCamera", under the key "OptionsScreen". The
                // cast to Component is what allows GetComponent to fetch the view interface.
                DoNotDestroyObject obj = GameObject.Find("UserInterfaceCamera").GetComponent<DoNotDestroyObject>();

                IOptionsScreenView optionsWindow = ((Component)obj.views["OptionsScreen"]).GetComponent<IOptionsScreenView>();

                // The local optionsWindow hides the field of the same name, so "this." is needed
                // to store the controller into the field.
                this.optionsWindow = optionsWindow.GetController();

                optionsWindow.SetViewState(false);
            }
            // if monstropedia opened
            else if (Global.activeScreen == ActiveScreenType.Monstropedia)
            {
                // Escape is deliberately ignored while the monstropedia is open.
                return;
            }
        }
    }

    public void PlayInterfaceSound()
    {
    }

    /// <summary>
    /// Skips everything when there is no dungeon controller or character list. For each character,
    /// floatingText.Update is called only while that text has a current message.
    /// </summary>
    void UpdateFloatingText()
    {
        if (Global.dungeonController != null && Global.dungeonController.characters != null)
        {
            for (int i = 0; i < Global.dungeonController.characters.Count; i++)
            {
                if (Global.dungeonController.characters[i].floatingText.currentMessage != null)
                {
                    Global.dungeonController.characters[i].floatingText.Update();
                }
            }
        }
    }

    /// <summary>
    /// Unity can call OnGUI several times per frame, one pass per GUI event. GUI.Button returns
    /// true only on the pass that handles the click, so each toggle below flips once per click.
    /// </summary>
    void OnGUI()
    {
        if (!showDebugTools || !DeveloperScript.instance.showDebugTools)
        {
            return;
        }

        // Setting hideToolIfUseSpectateMode only hides the Tools button. If showTools is already
        // true, the tabs stay drawn.
        if (!hideToolIfUseSpectateMode && GUI.Button(new Rect(10, 10, 60, 40), "Tools"))
        {
            showTools = !showTools;
        }
        if (showTools && DeveloperScript.instance.showDebugTools == true)
        {
            // The tab row sits at y 10, with each tab 100 pixels to the right of the last. "Other"
            // starts a second row at x 0, y 60.
            if (GUI.Button(new Rect(100, 10, 100, 40), "Main"))
            {
                showMainTools = !showMainTools;
                showFXTools = false;
                showInventoryTools = false;
                showSkillsBookTools = false;
                showStatsTools = false;
                showItemGenerationTools = false;
                showOtherTools = false;
            }
            if (GUI.Button(new Rect(200, 10, 100, 40), "FX"))
            {
                showFXTools = !showFXTools;
                showMainTools = false;
                showInventoryTools = false;
                showSkillsBookTools = false;
                showStatsTools = false;
                showItemGenerationTools = false;
                showOtherTools = false;
            }
            if (GUI.Button(new Rect(300, 10, 100, 40), "Inventory"))
            {
                showInventoryTools = !showInventoryTools;
                showMainTools = false;
                showFXTools = false;
                showSkillsBookTools = false;
                showStatsTools = false;
                showItemGenerationTools = false;
                showOtherTools = false;
            }
            if (GUI.Button(new Rect(400, 10, 100, 40), "Skills Book"))
            {
                showSkillsBookTools = !showSkillsBookTools;
                showMainTools = false;
                showFXTools = false;
                showInventoryTools = false;
                showStatsTools = false;
                showItemGenerationTools = false;
                showOtherTools = false;
            }
            if (GUI.Button(new Rect(500, 10, 100, 40), "Stats"))
            {
                showStatsTools = !showStatsTools;
                showMainTools = false;
                showFXTools = false;
                showInventoryTools = false;
                showSkillsBookTools = false;
                showItemGenerationTools = false;
                showOtherTools = false;
            }
            if (GUI.Button(new Rect(600, 10, 100, 40), "Generate"))
            {
                showItemGenerationTools = !showItemGenerationTools;
                showMainTools = false;
                showFXTools = false;
                showInventoryTools = false;
                showSkillsBookTools = false;
                showStatsTools = false;
                showOtherTools = false;
            }
            if (GUI.Button(new Rect(0, 60, 100, 40), "Other"))
            {
                showOtherTools = !showOtherTools;
                showMainTools = false;
                showFXTools = false;
                showInventoryTools = false;
                showSkillsBookTools = false;
                showStatsTools = false;
                showItemGenerationTools = false;
            }

                   
            // The open tab's panel is drawn after the tab row, mostly in the column under its tab.
            if (showMainTools)
            {
                ShowMainTools();
            }
            if (showFXTools)
            {
                ShowFXTools();
            }
            if (showInventoryTools)
            {
                ShowInventoryTools();
            }
            if (showSkillsBookTools)
            {
                ShowSkillsBookTools();
            }
            if (showStatsTools)
            {
                ShowStatsTools();
            }
            if (showItemGenerationTools)
            {
                ShowGenerateTools();
            }
            if (showOtherTools)
            {
                ShowOtherTools();
            }
        }
    }

    /// <summary>
    /// Save and Load only act while the player has no current action. Save always writes slot 0.
    /// </summary>
    void ShowMainTools()
    {
        if (GUI.Button(new Rect(100, 60, 50, 40), "Save"))
        {
            if(Global.player.currentAction == null)
            {
                SaveManager.inst.SaveGame(0);
            }
        }
        if (GUI.Button(new Rect(160, 60, 50, 40), "Load"))
        {
            if(Global.player.currentAction == null)
            {
                // Reloads the active scene without setting Global.reset, unlike ReloadScene. The
                // return skips drawing the rest of this panel on this pass.
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                return;
            }
        }

        if (GUI.Button(new Rect(100, 110, 50, 40), "Reload"))
        {
            ReloadScene();
        }
        if (GUI.Button(new Rect(160, 110, 100, 40), "Level Complete"))
        {
            // Instantiates the level complete screen prefab from ResourceManager and activates the
            // copy.
            GameObject completeScreen = Instantiate(ResourceManager.GetObject<GameObject>("LevelCompleteScreen"));
            completeScreen.SetActive(true);
        }
        if (GUI.Button(new Rect(100, 160, 150, 40), "Destroy all enemies"))
        {
            Global.developerScript.DestroyAllEnemies();
        }
        if (GUI.Button(new Rect(100,210,150,40), "Open all rooms"))
        {
            RevealAllRooms();
        }
        if (GUI.Button(new Rect(100, 260, 150, 40), "Collision map"))
        {
            // Toggles the dungeon controller's collision map coloring.
            Global.dungeonController.collisionMapColorUpdate = !Global.dungeonController.collisionMapColorUpdate;
        }
        // The value typed into the field is discarded, so this only displays the current
        // character's name and distanceLeft, labeled as actions.
        GUI.TextField(new Rect(100, 310, 150, 40), "" + Global.dungeonController.currentCharacter.name + " actions = " + Global.dungeonController.currentCharacter.distanceLeft);
        if (GUI.Button(new Rect(100, 360, 150, 40), "Reset index"))
        {
            // Sets the dungeon controller's current character index back to the first character.
            Global.dungeonController.currentCharacterIndex = 0;
        }

        // fix all doors in all rooms, if somehow broken
        if (GUI.Button(new Rect(320, 360, 100, 40), "FIX DOORS"))
        {
            // For every SimpleDoor among each room's interactable entities, this reruns
            // DoorDirection (and AdjacentTiles for DoorScript) on door scripts found on the object
            // or its children. GetComponentInChildren also searches the object itself, so a script
            // on the door's own GameObject gets its calls twice.
            for (int i = 0; i < Global.dungeonController.rooms.Count; i++)
            {
                for (int j = 0; j < Global.dungeonController.rooms[i].interactableEntities.Count; j++)
                {
                    if (Global.dungeonController.rooms[i].interactableEntities[j] is SimpleDoor)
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
        
        if (GUI.Button(new Rect(320, 110, 100, 40), "Enable Save"))
        {
            
            // Flips SaveManager's enableSave flag.
            SaveManager.inst.enableSave = !SaveManager.inst.enableSave;
        }

    }

    /// <summary>
    /// Sets Global.reset before reloading the active scene. This is the difference from the Load
    /// button.
    /// </summary>
    public void ReloadScene()
    {
        Global.reset = true;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Rooms already revealed are skipped, so each room is marked and has CombineMesh called at
    /// most once through this method.
    /// </summary>
    public void RevealAllRooms()
    {
        foreach (Room room in Global.dungeonController.rooms)
        {
            if (!room.roomRevealed)
            {
                room.roomRevealed = true;
                room.CombineMesh();

                // After combining, every MeshRenderer under the room's non-interactable entities,
                // including nested children, is disabled.
                for (int i = 0; i < room.noninteractableEnties.Count; i++)
                {
                    MeshRenderer[] mr = room.noninteractableEnties[i].gameObject.transform.GetComponentsInChildren<MeshRenderer>();
                    for (int j = 0; j < mr.Length; j++)
                    {
                        mr[j].enabled = false;
                    }
                }
            }
        }
    }


    /// <summary>
    /// FX 1 to FX 4 each flip one of the four camera effects that Start enables. The camera is
    /// looked up by name twice per click.
    /// </summary>
    void ShowFXTools()
    {
        if (GUI.Button(new Rect(200, 60, 40, 40), "FX 1"))
        {
            GameObject.Find("Main Camera").GetComponent<PostEffectsBase>().enabled = !GameObject.Find("Main Camera").GetComponent<PostEffectsBase>().enabled;
        }
        if (GUI.Button(new Rect(250, 60, 40, 40), "FX 2"))
        {
            GameObject.Find("Main Camera").GetComponent<BloomOptimized>().enabled = !GameObject.Find("Main Camera").GetComponent<BloomOptimized>().enabled;
        }
        if (GUI.Button(new Rect(200, 110, 40, 40), "FX 3"))
        {
            GameObject.Find("Main Camera").GetComponent<ScreenSpaceAmbientOcclusion>().enabled = !GameObject.Find("Main Camera").GetComponent<ScreenSpaceAmbientOcclusion>().enabled;
        }
        if (GUI.Button(new Rect(250, 110, 40, 40), "FX 4"))
        {
            GameObject.Find("Main Camera").GetComponent<Tonemapping>().enabled = !GameObject.Find("Main Camera").GetComponent<Tonemapping>().enabled;
        }
        if (GUI.Button(new Rect(200, 210, 150, 40), "Shadows ON"))
        {
            // Collects the Light on each brazier emitter's lightSource. Only lights whose
            // GameObject is named "LightSource" are changed.
            BrazierEmitterScript[] allEmitters = FindObjectsOfType<BrazierEmitterScript>();
            Light[] lights = new Light[allEmitters.Length];
            for (int i = 0; i < allEmitters.Length; i++)
            {
                lights[i] = allEmitters[i].lightSource.gameObject.GetComponent<Light>();
            }
            for (int i = 0; i < lights.Length; i++)
            {
                if (lights[i].gameObject.name == "LightSource")
                {
                    lights[i].shadows = LightShadows.Soft;
                    lights[i].renderMode = LightRenderMode.ForcePixel;
                    // ORs in layers 10 and 12. For example, a mask holding neither bit gains 1024
                    // and 4096, which is 5120 in total.
                    lights[i].cullingMask = lights[i].cullingMask | 1 << 10;
                    lights[i].cullingMask = lights[i].cullingMask | 1 << 12;
                }
            }
        }
        if (GUI.Button(new Rect(200, 260, 150, 40), "Shadows OFF"))
        {
            BrazierEmitterScript[] allEmitters = FindObjectsOfType<BrazierEmitterScript>();
            Light[] lights = new Light[allEmitters.Length];
            for (int i = 0; i < allEmitters.Length; i++)
            {
                lights[i] = allEmitters[i].lightSource.gameObject.GetComponent<Light>();
            }
            for (int i = 0; i < lights.Length; i++)
            {
                if (lights[i].gameObject.name == "LightSource")
                {
                    lights[i].shadows = LightShadows.None;
                    lights[i].renderMode = LightRenderMode.ForceVertex;
                    // Subtraction removes layers 10 (1024) and 12 (4096) only when those bits are
                    // set, as they are after Shadows ON. For example, 5120 becomes 0.
                    lights[i].cullingMask = lights[i].cullingMask - (1 << 10);
                    lights[i].cullingMask = lights[i].cullingMask - (1 << 12);
                }
            }
        }
        if (GUI.Button(new Rect(200, 310, 150, 40), "Light System 1"))
        {
            BrazierEmitterScript[] allEmitters = FindObjectsOfType<BrazierEmitterScript>();
            Light[] lights = new Light[allEmitters.Length];
            for (int i = 0; i < allEmitters.Length; i++)
            {
                lights[i] = allEmitters[i].lightSource.gameObject.GetComponent<Light>();
            }
            for (int i = 0; i < lights.Length; i++)
            {
                // lights was filled in the same order as allEmitters, so index i pairs each light
                // with its own emitter.
                if (lights[i].gameObject.name == "LightSource")
                {
                    // Disables the brazier emitter script and deactivates its LightSource object.
                    allEmitters[i].enabled = false;
                    lights[i].gameObject.SetActive(false);
                }
            }

                // After the brazier lights are turned off, the directional light drops shadows and
                // adds layers 8 (256) and 0 (1) to its mask.
                GameObject.Find("Directional light").GetComponent<Light>().shadows = LightShadows.None;
                GameObject.Find("Directional light").GetComponent<Light>().cullingMask = GameObject.Find("Directional light").GetComponent<Light>().cullingMask | 1 << 8;
                GameObject.Find("Directional light").GetComponent<Light>().cullingMask = GameObject.Find("Directional light").GetComponent<Light>().cullingMask | 1 << 0;

        }
        if (GUI.Button(new Rect(200, 360, 150, 40), "Light System 2"))
        {
            BrazierEmitterScript[] allEmitters = FindObjectsOfType<BrazierEmitterScript>();
            Light[] lights = new Light[allEmitters.Length];
            for (int i = 0; i < allEmitters.Length; i++)
            {
                lights[i] = allEmitters[i].lightSource.gameObject.GetComponent<Light>();
            }
            for (int i = 0; i < lights.Length; i++)
            {
                if (lights[i].gameObject.name == "LightSource")
                {
                    // Reverses Light System 1 by re-enabling each emitter script and reactivating
                    // its LightSource object.
                    allEmitters[i].enabled = true;
                    lights[i].gameObject.SetActive(true);
                }
            }
            GameObject.Find("Directional light").GetComponent<Light>().shadows = LightShadows.Soft;
            // Subtracts layers 8 (256) and 0 (1). This matches clearing them only when both bits
            // are set, as after Light System 1.
            GameObject.Find("Directional light").GetComponent<Light>().cullingMask = GameObject.Find("Directional light").GetComponent<Light>().cullingMask - (1 << 8);
            GameObject.Find("Directional light").GetComponent<Light>().cullingMask = GameObject.Find("Directional light").GetComponent<Light>().cullingMask - (1 << 0);
        }
    }

    void ShowInventoryTools()
    {
        // Adds twelve gems: for each of six elements, one with second argument 1 and one with 2,
        // all with 500 as the third argument.
        if (GUI.Button(new Rect(300, 60, 150, 40), "Increase gems count"))
        {
            Global.player.AddItemToInventory(Global.itemGenerator.GenerateConsumableGem(ElementType.Air, 1, 500));
            Global.player.AddItemToInventory(Global.itemGenerator.GenerateConsumableGem(ElementType.Air, 2, 500));
            Global.player.AddItemToInventory(Global.itemGenerator.GenerateConsumableGem(ElementType.Fire, 1, 500));
            Global.player.AddItemToInventory(Global.itemGenerator.GenerateConsumableGem(ElementType.Fire, 2, 500));
            Global.player.AddItemToInventory(Global.itemGenerator.GenerateConsumableGem(ElementType.Nature, 1, 500));
            Global.player.AddItemToInventory(Global.itemGenerator.GenerateConsumableGem(ElementType.Nature, 2, 500));
            Global.player.AddItemToInventory(Global.itemGenerator.GenerateConsumableGem(ElementType.Physical, 1, 500));
            Global.player.AddItemToInventory(Global.itemGenerator.GenerateConsumableGem(ElementType.Physical, 2, 500));
            Global.player.AddItemToInventory(Global.itemGenerator.GenerateConsumableGem(ElementType.Void, 1, 500));
            Global.player.AddItemToInventory(Global.itemGenerator.GenerateConsumableGem(ElementType.Void, 2, 500));
            Global.player.AddItemToInventory(Global.itemGenerator.GenerateConsumableGem(ElementType.Water, 1, 500));
            Global.player.AddItemToInventory(Global.itemGenerator.GenerateConsumableGem(ElementType.Water, 2, 500));
        }
        if (GUI.Button(new Rect(300, 110, 150, 40), "Get loot items"))
        {
            // Adds every item from every LootObjectScript in the scene to the inventory. The items
            // are not removed from those loot objects here.
            LootObjectScript[] objects = FindObjectsOfType<LootObjectScript>();
            for (int i = 0; i < objects.Length; i++)
            {
                for (int j = 0; j < objects[i].items.Count; j++)
                {
                    Global.player.AddItemToInventory(objects[i].items[j]);
                }
            }
        }
        if (GUI.Button(new Rect(300, 160, 150, 40), "Set basic items"))
        {
            // Assigns the equipment slots directly, replacing what was equipped without putting it
            // in the inventory. The weapon is a staff of a random element. UpdateItems is then
            // called so the view shows the new slots.
            Global.player.rightHand = Global.itemGenerator.GenerateWeapon(1, 1, 2, Global.itemGenerator.GetRandomElement, ItemType.staff);
            Global.player.helmet = Global.itemGenerator.GenerateHemlet(1, 1, ItemMaterialType.None);
            Global.player.armor = Global.itemGenerator.GenerateArmor(1, 1, ItemMaterialType.None);
            Global.player.ringL = Global.itemGenerator.GenerateRing(1, 1, ItemMaterialType.None);
            Global.player.ringR = Global.itemGenerator.GenerateRing(1, 1, ItemMaterialType.None);
            Global.player.amulet = Global.itemGenerator.GenerateAmulet(1, 1, ItemMaterialType.None);
            Inventory.inst.currentView.UpdateItems();
        }
        if (GUI.Button(new Rect(300, 210, 150, 40), "Set legendary items"))
        {
            // Same slots as the basic set, with generator arguments 9 and 5 in place of 1 and 1.
            Global.player.rightHand = Global.itemGenerator.GenerateWeapon(9, 5, 2, Global.itemGenerator.GetRandomElement, ItemType.staff);
            Global.player.helmet = Global.itemGenerator.GenerateHemlet(9, 5, ItemMaterialType.None);
            Global.player.armor = Global.itemGenerator.GenerateArmor(9, 5, ItemMaterialType.None);
            Global.player.ringL = Global.itemGenerator.GenerateRing(9, 5, ItemMaterialType.None);
            Global.player.ringR = Global.itemGenerator.GenerateRing(9, 5, ItemMaterialType.None);
            Global.player.amulet = Global.itemGenerator.GenerateAmulet(9, 5, ItemMaterialType.None);
            Inventory.inst.currentView.UpdateItems();
        }
    }

    void ShowSkillsBookTools()
    {
        if (GUI.Button(new Rect(400, 60, 100, 40), "Skills Book"))
        {
            // Opens the skills book and flips showTools. Since showTools must be true to reach
            // this button, the debug tabs are hidden.
            skillsBook.SetActive(true);
            showTools = !showTools;
        }
        if (GUI.Button(new Rect(400, 110, 150, 40), "Enable skill"))
        {
            // Caps enabledSkills at 7. From 6 it goes to 7, and at 7 the button has no effect.
            // UserInterface.EnableSkills is called only when the count changes.
            if(Global.player.enabledSkills < 7)
            {
                Global.player.enabledSkills++;
                UserInterface.EnableSkills();
            }
        }
    }

    /// <summary>
    /// Each button forwards to one DeveloperScript method. The last two buttons sit in the x 300
    /// column instead of x 500.
    /// </summary>
    void ShowStatsTools()
    {
        if (GUI.Button(new Rect(500, 60, 150, 40), "Increase player health"))
        {
            Global.developerScript.IncreasePlayerHealth();
        }
        if (GUI.Button(new Rect(500, 110, 150, 40), "Increase player mana"))
        {
            Global.developerScript.IncreasePlayerMana();
        }
        if (GUI.Button(new Rect(500, 160, 150, 40), "Decrease player health"))
        {
            Global.developerScript.DecreasePlayerHealth();
        }
        if (GUI.Button(new Rect(500, 210, 150, 40), "Decrease player mana"))
        {
            Global.developerScript.DecreasePlayerMana();
        }
        if (GUI.Button(new Rect(500, 260, 150, 40), "Increase strength"))
        {
            Global.developerScript.IncreaseStrength();
        }
        if (GUI.Button(new Rect(500, 310, 150, 40), "Increase agility"))
        {
            Global.developerScript.IncreaseAgility();
        }
        if (GUI.Button(new Rect(500, 360, 150, 40), "Increase intellect"))
        {
            Global.developerScript.IncreaseIntellect();
        }
        if (GUI.Button(new Rect(500, 410, 150, 40), "Increase strength 100"))
        {
            Global.developerScript.IncreaseStrength100();
        }
        if (GUI.Button(new Rect(500, 460, 150, 40), "Increase agility 100"))
        {
            Global.developerScript.IncreaseAgility100();
        }
        if (GUI.Button(new Rect(300, 410, 150, 40), "Increase intellect 100"))
        {
            Global.developerScript.IncreaseIntellect100();
        }
        if (GUI.Button(new Rect(300, 460, 150, 40), "Increase endurance 100"))
        {
            Global.developerScript.IncreaseEndurance100();
        }
    }
    /// <summary>
    /// Laid out in three columns at x 600, 760 and 920. All buttons call DeveloperScript except
    /// legacy points, which goes to the initial save's legacyStats.
    /// </summary>
    void ShowGenerateTools()
    {
        if (GUI.Button(new Rect(600, 60, 150, 40), "Generate axe"))
        {
            Global.developerScript.GenerateAxe();
        }
        if (GUI.Button(new Rect(600, 110, 150, 40), "Generate bow"))
        {
            Global.developerScript.GenerateBow();
        }
        if (GUI.Button(new Rect(600, 160, 150, 40), "Generate dagger"))
        {
            Global.developerScript.GenerateDagger();
        }
        if (GUI.Button(new Rect(600, 210, 150, 40), "Generate hammer"))
        {
            Global.developerScript.GenerateHammer();
        }
        if (GUI.Button(new Rect(600, 260, 150, 40), "Generate shuriken"))
        {
            Global.developerScript.GenerateShuriken();
        }
        if (GUI.Button(new Rect(600, 310, 150, 40), "Generate staff"))
        {
            Global.developerScript.GenerateStaff();
        }
        if (GUI.Button(new Rect(600, 360, 150, 40), "Generate sword 1"))
        {
            Global.developerScript.GenerateSword1();
        }
        if (GUI.Button(new Rect(600, 410, 150, 40), "Generate sword 2"))
        {
            Global.developerScript.GenerateSword2();
        }
        if (GUI.Button(new Rect(760, 60, 150, 40), "Generate amulet"))
        {
            Global.developerScript.GenerateAmulet();
        }
        if (GUI.Button(new Rect(760, 110, 150, 40), "Generate armor"))
        {
            Global.developerScript.GenerateArmor();
        }
        if (GUI.Button(new Rect(760, 160, 150, 40), "Generate helmet"))
        {
            Global.developerScript.GenerateHelmet();
        }
        if (GUI.Button(new Rect(760, 210, 150, 40), "Generate ring"))
        {
            Global.developerScript.GenerateRing();
        }
        if (GUI.Button(new Rect(760, 260, 150, 40), "Generate shield"))
        {
            Global.developerScript.GenerateShield();
        }
        if (GUI.Button(new Rect(760, 310, 150, 40), "Generate gem"))
        {
            Global.developerScript.GenerateGem();
        }
        if (GUI.Button(new Rect(760, 360, 150, 40), "Generate food"))
        {
            Global.developerScript.GenerateFood();
        }
        if (GUI.Button(new Rect(760, 410, 150, 40), "Generate potion"))
        {
            Global.developerScript.GeneratePotion();
        }
        if (GUI.Button(new Rect(920, 60, 150, 40), "Generate gold"))
        {
            Global.developerScript.GenerateGold();
        }
        if (GUI.Button(new Rect(920, 100, 150, 40), "Generate legacy points"))
        {
            SaveManager.inst.initialSave.legacyStats.AddStats();
        }
    }
    void ShowOtherTools()
    {
        // The label is rebuilt from spamEndTurn on every OnGUI pass, so it shows whatever state
        // StartSpammingEndTurn leaves behind.
        string active = Global.developerScript.spamEndTurn ? "On" : "Off";
        if (GUI.Button(new Rect(25, 110, 150, 40), "EndTurn Spam " + active))
        {
            Global.developerScript.StartSpammingEndTurn();
        }
    }

    /// <summary>
    /// Returns without creating anything when the item is null or its ShowTooltip result is null.
    /// ShowTooltip is called once for this check and again for the data passed on.
    /// </summary>
    public void ShowItemTooltip(BaseItem item)
    {
        if(item == null || item.ShowTooltip() == null)
        {
            return;
        }
        // The copy's default name, "ItemTooltip(Clone)", is what the Escape handling in Update
        // searches for.
        GameObject itemTooltip = Instantiate(ResourceManager.GetObject<GameObject>("ItemTooltip"));
        ItemTooltip tooltip = itemTooltip.GetComponent<ItemTooltip>();
        tooltip.GetInfo(item.ShowTooltip());
    }

    /// <summary>
    /// Clamps the target to the range 0 to 1 and tweens the image's fill from its current amount to
    /// that target over the given time, 0.5 seconds by default. For example, 1.3 becomes 1 and -0.2
    /// becomes 0.
    /// </summary>
    public static void UpdateFillAmount(Image image, float value, float time = 0.5f, LeanTweenType interpolation = LeanTweenType.easeInOutQuad)
    {
        // LeanTween calls this with each intermediate value, writing it straight into fillAmount.
        Action<float> lambdaAlpha = (float temp) =>
        {
            image.fillAmount = temp;
        };

        value = value > 1 ? 1 : value < 0 ? 0 : value;

        // Cancels every tween on the image's GameObject, not only earlier fill tweens. This way
        // the new tween starts from the current fill without an older one fighting it.
        LeanTween.cancel(image.gameObject);
        LeanTween.value(image.gameObject, lambdaAlpha, image.fillAmount, value, time).setEase(interpolation);
    }
}
