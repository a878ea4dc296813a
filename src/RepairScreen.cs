/*
 * Runs a Unity canvas screen that shows the current hero's bag grid and eight equipment slots,
 * lets the player move, equip, use, split, sort and dispose items, and repairs item durability for
 * gold. Awake finds child widgets by exact name, attaches button listeners and an identical set of
 * EventTrigger entries to every cell, then deactivates the object until OpenWindow shows it.
 * UpdateItems copies Global.player's first bag and gear into the cells and recomputes repair
 * totals, and UpdatePlayerItems writes the equipment cells back to the hero. A drag lifts an item
 * out of the model into DragableObject.inst.data, and OnDragEnd places it by distance checks and a
 * raycast, falling back to ReturnItem or a dispose prompt. The fields item, sourceIndex,
 * currentCell and price carry state between these calls, and each pass that totals price ends by
 * setting it back to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using I2.Loc;


/// <summary>
/// Awake reads the Canvas through GetComponent and enables it, so the attribute makes sure one is
/// present on the same object.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class RepairScreen : MonoBehaviour
{
	private TavernCharacters _tavernCharacters;
	/// <summary>
	/// Looks up the scene's TavernCharacters on the first read and caches it. Ribbon selection and
	/// the drop-on-ribbon path both index ribbons with its selectedCharacterIndex.
	/// </summary>
	public TavernCharacters tavernCharacters { get { return _tavernCharacters ?? (_tavernCharacters = FindObjectOfType<TavernCharacters>()); } set { _tavernCharacters = value; } }

    /// <summary>
    /// One cell per child of "PlayersGrid", in child order. UpdateItems copies currentbag.items[i]
    /// into inventoryCells[i], so the grid cannot have more children than the bag has slots.
    /// </summary>
    InventoryCell[] inventoryCells;
    /// <summary>
    /// Fixed eight slots: 0 helmet, 1 armor, 2 rightHand (main hand), 3 ringL, 4 gem, 5 amulet, 6
    /// leftHand (off hand), 7 ringR. A two-handed weapon sits in both 2 and 6 as the same object,
    /// which is why many branches write both indices together.
    /// </summary>
    public InventoryCell[] equippedItems;
    /// <summary>
    /// The item being moved, repaired or double-clicked. OnClick, checkMouseDoubleClick, OnDragEnd
    /// and ReturnItem all read and clear this shared field instead of passing it along.
    /// </summary>
    BaseItem item;
    /// <summary>
    /// Held while the dispose message box is open, so that answering "No" lets ReturnItem put the
    /// dropped item back into its source slot.
    /// </summary>
    BaseItem returnItem;
    int returnIndex;
    /// <summary>
    /// Updated each frame by Update while either Shift key is down. The second PointerDown entry
    /// then splits the pressed stack.
    /// </summary>
    bool shiftSelected;

    /// <summary>
    /// Set by OpenWindow and cleared when the window closes in the Tavern scene, where it gates
    /// writing the hero back into the save.
    /// </summary>
    private bool isOpen;
    private Button exitBtn;
    private SqueezeButton repairAllButton, repairItemButton;
    private Image expBar;
    private Text coins, repairAllCoins, repairItemCoins, level, experience;
    private Canvas mainCanvas;
	private BoxCollider[] _colliders;
	/// <summary>
	/// On the first read, runs OnEnable on each active UICollider child and then collects every
	/// active BoxCollider below this object. Later reads return the cached array, so colliders
	/// added afterwards are not included.
	/// </summary>
	public BoxCollider[] colliders 
	{
		get 
		{ 
			if (_colliders == null) 
			{ 
				var uicolliders = gameObject.GetComponentsInChildren<UICollider>();
				foreach (UICollider col in uicolliders)
				{
					col.OnEnable();
				} 
				_colliders = gameObject.GetComponentsInChildren<BoxCollider>();  
			} 
			return _colliders; 
		} 
	}
    /// <summary>
    /// Backing field for inst. Awake sets it to the first RepairScreen that wakes.
    /// </summary>
    private static RepairScreen _instance;
    /// <summary>
    /// One view per child of "PlayerImage". currentView picks the view whose root object name
    /// equals the hero type's enum name.
    /// </summary>
    private PlayerView[] playerView;
    /// <summary>
    /// sourceIndex is the bag or equipment index a dragged item came from. price is a scratch total
    /// that UpdateItems accumulates and Repair overwrites, and both set it back to zero before they
    /// finish.
    /// </summary>
    private int sourceIndex, price;
    private InventoryCell currentCell;
    /// <summary>
    /// Repair mode, switched by the RepairItem button. While it is on, left-clicking an equipable
    /// repairs it instead of counting a double-click. A right-click, closing the window or
    /// RepairAll turns it off and restores the default cursor.
    /// </summary>
    private bool itemRepair;
    CharactersEnums characterType;
	/// <summary>
	/// Seven hero tabs, filled in Awake in the fixed order Mage, Archer, Paladin, Warlock, Rogue,
	/// Warrior, Summoner. The array index is used directly as
	/// tavernCharacters.selectedCharacterIndex.
	/// </summary>
	private MyToggleButton[] ribbons = new MyToggleButton[7];

	#region Instance
	/// <summary>
	/// Returns the cached instance. On the first read without one, it finds a RepairScreen in the
	/// scene and marks its object to survive scene loads, so a RepairScreen must exist in the scene
	/// at that point.
	/// </summary>
	public static RepairScreen inst {
        get {
            if (_instance == null) {
                _instance = GameObject.FindObjectOfType<RepairScreen>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }
    #endregion Instance  

	/// <summary>
	/// With no hero selected (Empty) it returns a new PlayerView that is not attached to the scene.
	/// Otherwise it returns the view whose root object name equals the hero type's name, and throws
	/// if no view matches.
	/// </summary>
	public PlayerView currentView {
		get {
			if (Global.player.type == CharactersEnums.Empty) { return new PlayerView(); }
			string type = Global.player.type.ToString();
			for (int i = 0; i < playerView.Length; i++) {
				if (type.Equals(playerView[i].mainObject.transform.name)) {
					return playerView[i];
				}
			}
			throw new Exception("error in player view");
		}
	}

	/// <summary>
	/// Every bag index on this screen refers to the hero's first bag. Drops and double-clicks put
	/// displaced items back through this property.
	/// </summary>
	private Bag currentbag {
		get {
			return Global.player.inventory[0];
		}
	}

	/// <summary>
	/// Double-click state. The first click schedules checkMouseDoubleClick after mouseTimerLimit
	/// (0.25 s). Further clicks in that window only raise mouseClicks, and the check acts only when
	/// the count is exactly 2.
	/// </summary>
	int mouseClicks = 0;
    float mouseTimerLimit = 0.25f, highlightTimer = 4f;
    /// <summary>
    /// draging is true from OnDragStart until the end of OnDragEnd, and it blocks Escape and
    /// clicks. player is raised when a drop resolves on the hero image or merges in the bag; the
    /// next SetCursor then restores the default cursor and clears it.
    /// </summary>
    bool mouseClicksStarted = false, draging, player;
#pragma warning disable 0649
    private Button sortingButton;
#pragma warning restore 0649
    /// <summary>
    /// Direction of the next sort. SortItems flips it on every press, so the button alternates
    /// between descending and ascending order.
    /// </summary>
    private bool sortDown = true;
    /// <summary>
    /// Scale of the first child, captured in Awake and handed to the open animation so that each
    /// opening animates toward the same size.
    /// </summary>
    private Vector3 defaultSize;



    /// <summary>
    /// Per-frame input handling. This only runs while the object is active, which is between
    /// OpenWindow and CloseWindow.
    /// </summary>
    void Update()
    {
        // A right-click anywhere cancels repair mode and puts back the default cursor.
        if (Input.GetMouseButtonDown(1) && itemRepair) {
            itemRepair = !itemRepair;
            CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
        }
        // During a drag, the lifted item exists only in DragableObject.inst.data and not in the
        // bag or gear, so Escape does not close the window then.
        if (Input.GetKeyUp(KeyCode.Escape) && !draging) {
            Tooltip.inst.HideTooltip();
            CloseWindow();
        }
        if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift))
            shiftSelected = true;
        if (Input.GetKeyUp(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.RightShift))
            shiftSelected = false;
    }
	/// <summary>
	/// Claims the singleton, enables the canvas and colliders, binds named child widgets, attaches
	/// the cell event triggers and finally hides the screen. It must run before OpenWindow, because
	/// every later method uses the fields it fills.
	/// </summary>
	public void Awake () 
	{
        // The first instance keeps itself across scene loads. A later duplicate schedules its own
        // destruction, but Unity destroys objects at the end of the frame, so the rest of Awake
        // still runs on it.
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }
        else if (this != _instance)
        {
            Destroy(gameObject);
        }
        mainCanvas = gameObject.GetComponent<Canvas>();
        mainCanvas.enabled = true;
        for (int i = 0; i < colliders.Length; i++)
			colliders [i].enabled = true;

		// GetComponentsInChildren returns this object and its active descendants. Each case
		// matches an exact object name, so renaming a child in the hierarchy leaves the matching
		// field null.
		Transform[] children = gameObject.GetComponentsInChildren<Transform> ();
		for (int i = 0; i < children.Length; i++) {
			switch (children [i].name) {
			case "Level Text":
				level = children [i].GetComponent<Text> ();
				break;
			case "Exp Text":
				experience = children [i].GetComponent<Text> ();
				break;
			case "ExpBarImage":
				expBar = children [i].GetComponent<Image> ();
				break;
			case "CoinText":
				coins = children [i].GetComponent<Text> ();
				break;
			case "RepairAllCoins":
				repairAllCoins = children [i].GetComponent<Text> ();
				break;
			case "RepairItem":
				repairItemButton = children [i].GetComponent<SqueezeButton> ();
				// Each button runs its action first and then plays the shared click sound.
				repairItemButton.onClick.AddListener (() => { ItemRepair(); Global.uiSound.ButtonClick(); });
				break;
			case "RepairAll":
				repairAllButton = children [i].GetComponent<SqueezeButton> ();
				repairAllButton.onClick.AddListener (() => { RepairAll(); Global.uiSound.ButtonClick(); });
				break;
			case "RepairItemCoins":
				repairItemCoins = children [i].GetComponent<Text> ();
				break;
			case "ExitBtn":
				exitBtn = children [i].GetComponent<Button> ();
				exitBtn.onClick.AddListener (() => { CloseWindow (); Global.uiSound.ButtonClick();});
				break;
            case "SharedStashRibbonGroup":
                // All seven named ribbons must exist under this group, because the loop below
                // registers a listener on every slot of the array.
                MyToggleButton[] ribbonTemp = children[i].GetComponentsInChildren<MyToggleButton>();
                for (int j = 0; j < ribbonTemp.Length; j++) {
                    if (ribbonTemp[j].name == "Mage ribbon")
                        ribbons[0] = ribbonTemp[j];
                    else if (ribbonTemp[j].name == "Archer ribbon")
                        ribbons[1] = ribbonTemp[j];
                    else if (ribbonTemp[j].name == "Paladin ribbon")
                        ribbons[2] = ribbonTemp[j];
                    else if (ribbonTemp[j].name == "Warlock ribbon")
                        ribbons[3] = ribbonTemp[j];
                    else if (ribbonTemp[j].name == "Rogue ribbon")
                        ribbons[4] = ribbonTemp[j];
                    else if (ribbonTemp[j].name == "Warrior ribbon")
                        ribbons[5] = ribbonTemp[j];
                    else if (ribbonTemp[j].name == "Summoner ribbon")
                        ribbons[6] = ribbonTemp[j];
                }
                // Any toggle change, on or off, refreshes the display. Selecting a ribbon in
                // OpenWindow or OnDragEnd therefore also calls UpdateItems.
                for (int j = 0; j < ribbons.Length; j++) {
                    ribbons[j].button.onValueChanged.AddListener ((bool a) => {UpdateItems();});
                }
                break;
            case "PlayerImage":
                // In the Tavern scene, each view is filled with the gear of the saved hero whose
                // enum name equals the view's child name, so all portraits show something before a
                // hero is opened.
                playerView = new PlayerView[children[i].childCount];
                for (int j = 0; j < playerView.Length; j++) {
                    playerView[j] = new PlayerView(children[i].GetChild(j).gameObject);
                    Scene scene = SceneManager.GetActiveScene();
                    if (scene.name == "Tavern") {
                        for (int k = 0; k < SaveManager.inst.initialSave.players.Count; k++) {
                            if (playerView[j].mainObject.transform.name == SaveManager.inst.initialSave.players[k].characterEnum.ToString()) {
                                playerView[j].UpdateItems(new Player(SaveManager.inst.initialSave.players[k]));
                                break;
                            }
                        }
                    }
                }
                break;
			case "PlayersGrid":
				// Wraps each grid child in a new InventoryCell, keeping child order as bag index
				// order.
				inventoryCells = new InventoryCell[children [i].childCount];
				for (int j = 0; j < children [i].childCount; j++) {
					InventoryCell tmpCell = new InventoryCell ();
					tmpCell.gameObject = children [i].GetChild (j).gameObject;
					inventoryCells [j] = tmpCell;
				}
				break;
			case "EquipableSlots":
				// The array always has eight entries. Each cell is the first child of a slot
				// object, so the slot object itself (the cell's parent) carries the names tested
				// later, such as "Helmet", "MainHand", "OffHand" or a name containing "Ring".
				// Child order defines the slot index mapping.
				equippedItems = new InventoryCell[8];
				for (int j = 0; j < children [i].childCount; j++) {
					InventoryCell tmpCell = new InventoryCell ();
					tmpCell.gameObject = children [i].GetChild (j).transform.GetChild (0).gameObject;
					equippedItems [j] = tmpCell;
				}
				break;
            case "SortingButton":
                sortingButton = children[i].GetComponent<Button>();
                sortingButton.onClick.AddListener(() => { SortItems(); });
                break;
			}
		}
		// Bag cells come first, then equipment cells. Every cell gets the same seven trigger
		// entries, and any trigger list already present is replaced.
		List<InventoryCell> allCells = new List<InventoryCell> (inventoryCells);
		allCells.AddRange (equippedItems);
		for(int i=0; i < allCells.Count; i++)
		{
			// The cell is copied into a local variable on each pass, so every lambda below
			// captures its own cell rather than the shared loop counter.
			InventoryCell cell = allCells[i];
			EventTrigger trigger = allCells[i].gameObject.GetComponent<EventTrigger>();
			if (trigger == null)
			{
				trigger = allCells[i].gameObject.AddComponent<EventTrigger>();
			}

			trigger.triggers = new List<EventTrigger.Entry>();
			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.Drag;
			// Drag moves the floating icon only while the left button is held, so dragging with
			// another button does nothing.
			entry.callback.AddListener((eventData) => { if (!Input.GetMouseButton(0)) { return;}  OnDrag(); });
			trigger.triggers.Add(entry);
			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.BeginDrag;
			// BeginDrag lifts the item out of the model and shows the grab cursor.
			entry.callback.AddListener((eventData) => { if (!Input.GetMouseButton(0)) { return;}  OnDragStart(cell);  SetCursor (cell, true); });
			trigger.triggers.Add(entry);
			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.EndDrag;
            // EndDrag is handled only when the left button is released in that frame.
            entry.callback.AddListener((eventData) => { if (!Input.GetMouseButtonUp(0)) { return; } OnDragEnd(cell, eventData as PointerEventData); SetCursor(cell); });
			trigger.triggers.Add(entry);
			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerDown;
            // First PointerDown entry. Outside repair mode, a right-click on an identified
            // equipable sets mouseClicks to 1 and OnClick raises it to 2, so checkMouseDoubleClick
            // treats the right-click as a double-click and equips or unequips. UnsealItem then
            // identifies or unseals the item. Every press shows the grab cursor and reopens the
            // tooltip.
            entry.callback.AddListener((eventData) => {
                if (!itemRepair) {
                    if (Input.GetMouseButtonDown(1)) {
                        if (cell.item is EquipableItem && (cell.item as EquipableItem).isIdentified) {
                            mouseClicks = 1;
                            OnClick(cell);
                        }
                        UnsealItem(cell);
                        UpdateItems(); 
                    }

                    SetCursor(cell, false, true);
                    Tooltip.inst.HideTooltip();
                    Tooltip.inst.ShowTooltip (eventData as PointerEventData, cell);                        
                }
            });
			trigger.triggers.Add(entry);

			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerUp;
            // PointerUp puts the hand cursor back after a left release, or whenever a non-default
            // cursor is showing.
            entry.callback.AddListener((eventData) => { if (Input.GetMouseButtonUp(0) || !DefaultCursorIsActive()) SetCursor(cell); });
            trigger.triggers.Add(entry);
            entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerEnter;
			// The hand cursor is shown only when nothing is being dragged. In repair mode, the
			// cost of repairing the hovered equipable is previewed in repairItemCoins.
			entry.callback.AddListener((eventData) => {
                if (DragableObject.inst.data == null) { SetCursor(cell); }
                Tooltip.inst.ShowTooltip (eventData as PointerEventData, cell);
				if (cell.item != null && cell.item is EquipableItem && itemRepair) {
					repairItemCoins.text = Price(cell.item).ToString();
				}
			});
			trigger.triggers.Add(entry);

			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerExit;
			// Leaving a cell resets the preview cost to 0 and hides the tooltip. The default
			// cursor comes back unless a drag is in progress.
			entry.callback.AddListener((eventData) => {
                if (DragableObject.inst.data == null) { UnSetCursor(); }
				Tooltip.inst.HideTooltip();
				repairItemCoins.text = 0.ToString();
			});
			trigger.triggers.Add(entry);

			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerDown;
			// Second PointerDown entry, which fires on the same press after the first one. A left
			// click goes to OnClick (double-click or repair), and while Shift is held the stack is
			// also split.
			entry.callback.AddListener((eventData) => { 
				if (Input.GetMouseButtonDown(0)) {
					OnClick(cell);
				}
				if (shiftSelected) {
					Split(cell);
				}
			});
			trigger.triggers.Add(entry);
		}
        // Captured before the object is hidden, so the open animation always targets the layout's
        // original scale.
        defaultSize = gameObject.transform.GetChild(0).gameObject.transform.localScale;


        // The screen starts hidden, so Update does not run until OpenWindow activates it.
        gameObject.SetActive(false);
    }

	/// <summary>
	/// Works as a toggle: calling it while the window is open closes it. Otherwise it shows the
	/// window, enables the colliders and the current hero's portrait, and prepares the ribbons
	/// before the first UpdateItems.
	/// </summary>
	public void OpenWindow() {
        if (gameObject.activeSelf) {
            CloseWindow();
            return;
        }
        Global.activeScreen = ActiveScreenType.RepairScreen;
        Global.uiSound.OpenUISound();
        isOpen = true;
        gameObject.SetActive(true);
        ExtensionMethods.OpenWindowAnimation(gameObject.transform.GetChild(0).gameObject, defaultSize);
        for (int i = 0; i < colliders.Length; i++)
			colliders [i].enabled = true;
        currentView.mainObject.SetActive(true);
        // Records which hero type the screen is showing.
        if (currentbag == null || characterType != Global.player.type) {
			characterType = Global.player.type;
        }

        // Every ribbon is first made clickable. Then any ribbon whose object name contains the
        // enum name of a captured hero in the save is disabled.
        for (int i = 0; i < ribbons.Length; i++) {
            ribbons[i].button.interactable = true;
        }
        for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++) {
            if (SaveManager.inst.initialSave.players[i].characterStatus.Contains(CharacterStatus.Captured)) {
                for (int j = 0; j < ribbons.Length; j++) {
                    if (ribbons[j].transform.name.Contains(SaveManager.inst.initialSave.players[i].characterEnum.ToString())) {
                        ribbons[j].button.interactable = false;
                        break;
                    }
                }
            }
        }

        // Resets the cost preview and selects the current hero's ribbon, whose toggle listener
        // refreshes the items. The single-item repair button starts disabled until UpdateItems
        // finds a damaged item the hero can afford.
        repairItemCoins.text = 0.ToString();
        ribbons[tavernCharacters.selectedCharacterIndex].isOn = true;
        repairItemButton.interactable = false;
        UpdateItems();
    }
    /// <summary>
    /// Splits a stackable consumable with more than one item in the stack into the first empty slot
    /// of the first bag. The clone gets half the stack rounded down and the original keeps the
    /// rest. For example, 7 becomes 3 in the new slot and 4 in the original.
    /// </summary>
    public void Split(InventoryCell cell) {
        if (cell.item is ConsumableItem && cell.item.stackable == true) {
            ConsumableItem item = cell.item as ConsumableItem;
            // Nothing happens without a free slot, or when the stack holds a single item. In every
            // case the display is refreshed afterwards.
            if (item.itemsInStack > 1 && currentbag.EmptySlotCount() >= 1) {
                for (int i = 0; i < currentbag.items.Length; i++) {
                    if (currentbag.items [i].item == null) {
                        int newStackValue = item.itemsInStack / 2;

                        currentbag.items [i].item = item.Clone();
                        (currentbag.items [i].item as ConsumableItem).itemsInStack = newStackValue;
                        item.itemsInStack -= newStackValue;
                        if (item.itemsInStack <= 0) {
                            item = null;
                        }
                        cell.item = item;
                        break;
                    }
                }
            }
        }
        UpdateItems();
    }
    /// <summary>
    /// Hides the screen, shows the character information window, leaves repair mode and resets the
    /// cursor and the repair button colour. It then clears the active screen and advances the
    /// tutorial.
    /// </summary>
    public void CloseWindow() {
        gameObject.SetActive(false);
        CharacterInformationUIController.inst.ShowInformationWindow(Global.player);
        currentView.mainObject.SetActive(false);
        if (itemRepair) {
            itemRepair = !itemRepair;
            CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
        }
        Global.uiSound.CloseUISound();
        repairItemButton.image.color = Color.white;
        UnSetCursor();
        // The save only happens in the Tavern scene after a real OpenWindow. The hero's save entry
        // with the same type is replaced by a fresh SaveCharacter snapshot and written to disk.
        if (isOpen) {
            Scene activeScene = SceneManager.GetActiveScene();
            if (activeScene.name == "Tavern") {
                ribbons[tavernCharacters.selectedCharacterIndex].isOn = false;
                isOpen = false;
                
                for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++) {
                    if (SaveManager.inst.initialSave.players[i].characterEnum == Global.player.type) {
                        // A snapshot with no skills gets an empty seven-slot skill array before
                        // saving.
                        SaveManager.inst.initialSave.players[i] = Global.player.SaveCharacter();
                        if (SaveManager.inst.initialSave.players[i].skills == null)
                            SaveManager.inst.initialSave.players[i].skills = new BaseSkill[7];
                        SaveManager.inst.SaveGame();
                        break;
                    }
                }
            }
        }
        Global.activeScreen = ActiveScreenType.None;
        TutorialUI.inst.NextTutorial();
    }
    /// <summary>
    /// Rebuilds the whole display from Global.player: level and experience, bag cells, durability
    /// borders, equipment cells, the repair-all total, button states and the hero portrait, then
    /// recalculates stats. Edits made to equippedItems must be written back with UpdatePlayerItems
    /// before this runs, because this method overwrites the cells from the hero.
    /// </summary>
    public void UpdateItems() {
        level.text = Global.player.level.ToString();
        // At level 100 and above, the experience text is replaced by the localized "MAX" string.
        if (Global.player.level < 100)
            experience.text = Global.player.experience.ToString() + " / " + Global.player.NextLevel();
        else
            experience.text = I2.Loc.ScriptLocalization.Get("MAX");
        // The percentage is divided by 100 to map it onto the Image fill range. Unity clamps
        // fillAmount to 0..1, so the value 100 at the level cap shows a full bar.
        if (Global.player.level < 100)
            expBar.fillAmount = Global.player.GetExperiencePercent() / 100;
        else
            expBar.fillAmount = 100;

        // Copies each bag item reference into its cell and adds the repair cost of every equipable
        // to price.
        for (int i = 0; i < inventoryCells.Length; i++) {
            inventoryCells[i].item = currentbag.items[i].item;
            if (inventoryCells[i].item != null && inventoryCells[i].item is EquipableItem) {
                price += Price(inventoryCells[i].item);
                // Only the first damaged item decides the button: once it becomes interactable,
                // this check is skipped for the rest of the call. For example, with 50 gold, a
                // first damaged item costing 60 makes it false, and a later one costing 10 then
                // makes it true.
                if (!repairItemButton.interactable && Price(inventoryCells[i].item) != 0) {
                    repairItemButton.interactable = (Price(inventoryCells[i].item) < Global.player.goldValue);
                }
            }
            // Only the first image in the cell that has a sprite and a name containing
            // "itemBorder" is changed. Broken items (0 durability) get brokenFrame, items below
            // half durability get brokenFrame50, and otherwise the border is hidden.
            var images = inventoryCells[i].gameObject.GetComponentsInChildren<Image>();
            for (int j = 0; j < images.Length; j++) {
                // The half-durability test uses integer percent, truncated. For example, 49 of 100
                // gives 49 and shows the warning frame, while 5 of 10 gives exactly 50 and hides
                // the border.
                if (images[j].sprite != null &&
                    images[j].transform.name.Contains("itemBorder") &&
                    inventoryCells[i].item != null &&
                    inventoryCells[i].item is EquipableItem &&
                    ((EquipableItem)inventoryCells[i].item).durability.current == 0) {
                    
                    images[j].enabled = true;
                    images[j].sprite = Inventory.inst.brokenFrame;
                    break;
                } else if (images[j].sprite != null && 
                    images[j].transform.name.Contains("itemBorder") &&
                    inventoryCells[i].item != null &&
                    inventoryCells[i].item is EquipableItem &&
                    100 * ((EquipableItem)(inventoryCells[i].item)).durability.current / ((EquipableItem)(inventoryCells[i].item)).durability.initial < 50) {
                    images[j].enabled = true;
                    images[j].sprite = Inventory.inst.brokenFrame50;
                    break;
                } else if (images[j].sprite != null && images[j].transform.name.Contains("itemBorder")) {
                    images[j].enabled = false;
                    break;
                }
            }
			// Marks identified equipables whose item level is above the hero's level, so the cell
			// can show them as too high.
			inventoryCells[i].levelToBig = inventoryCells[i].item != null && inventoryCells[i].item is EquipableItem && (inventoryCells[i].item as EquipableItem).isIdentified && inventoryCells[i].item.itemLevel > Global.player.level;
        }

        // The format groups thousands, so 1234567 gold shows as "1,234,567", with the separator
        // depending on the culture.
        coins.text = Global.player.goldValue.ToString("##,##0");
        // Same slot order as the equippedItems mapping. A two-handed weapon held in both hands
        // appears in cells 2 and 6.
        equippedItems [0].item = Global.player.helmet;
        equippedItems [1].item = Global.player.armor;
        equippedItems [2].item = Global.player.rightHand;
        equippedItems [3].item = Global.player.ringL;
        equippedItems [4].item = Global.player.gem;
        equippedItems [5].item = Global.player.amulet;
        equippedItems [6].item = Global.player.leftHand;
        equippedItems [7].item = Global.player.ringR;

        // Equipment cells add their repair cost the same way. Their frame image is searched among
        // the cell and its parents by sprite name containing "frame": a broken item shows
        // brokenFrame, and otherwise the frame is hidden.
        for (int i = 0; i < equippedItems.Length; i++) {
            if (equippedItems[i].item != null && equippedItems[i].item is EquipableItem) {
                price += Price(equippedItems[i].item);
                if (!repairItemButton.interactable && Price(equippedItems[i].item) != 0) {
                    repairItemButton.interactable = (Price(equippedItems[i].item) < Global.player.goldValue);
                }
            }
            var images = equippedItems[i].gameObject.GetComponentsInParent<Image>();
            for (int j = 0; j < images.Length; j++) {
                if (images[j].sprite != null && 
                    images[j].sprite.name.Contains("frame") && 
                    equippedItems[i].item != null &&
                    ((EquipableItem)equippedItems[i].item).durability.current == 0) {

                    images[j].sprite = Inventory.inst.brokenFrame;
                    images[j].enabled = true;
                    break;
                } else if (images[j].sprite != null && images[j].sprite.name.Contains("frame")) {
                    images[j].enabled = false;
                    break;
                }
            }
        }
        // When one two-handed weapon fills both hand cells, it was counted twice in price, so one
        // copy of its cost is taken off again.
        if (equippedItems [2].item != null && equippedItems [6].item != null && equippedItems [2].item == equippedItems [6].item) {
            price -= Price (equippedItems [6].item);
            if (!repairItemButton.interactable && Price(equippedItems[6].item) != 0) {
                repairItemButton.interactable = (Price (equippedItems [6].item) < Global.player.goldValue);
            }
        }
        // Repair All is enabled only for a nonzero total that is strictly below the hero's gold.
        // For example, a total of 100 with exactly 100 gold leaves it disabled.
        repairAllCoins.text = price.ToString ();
        if (!repairItemButton.interactable && Global.player.goldValue == 0) {
            repairItemButton.interactable = false;
        }
        repairAllButton.interactable = (price != 0 && price < Global.player.goldValue);

        // Resets the scratch total so that the next UpdateItems, which runs after almost every
        // action, starts from zero.
        price = 0;
        // Refreshes the current portrait, shows only the view that equals currentView, and
        // recalculates stats for the gear just displayed.
        currentView.UpdateItems(null);
        for(int i = 0; i < playerView.Length; i++)
        {
            playerView[i].mainObject.SetActive(playerView[i].Equals(currentView));
        }

        Global.player.RecalculateStats();
    }

    /// <summary>
    /// Writes the eight equipment cells back into the hero's gear fields, the reverse of the
    /// mapping in UpdateItems. The `as` casts turn anything that is not an EquipableItem into null.
    /// </summary>
    private void UpdatePlayerItems() {
        Global.player.helmet = equippedItems[0].item as EquipableItem;
        Global.player.armor = equippedItems[1].item as EquipableItem;
        Global.player.leftHand = equippedItems[6].item as EquipableItem;
        Global.player.rightHand = equippedItems[2].item as EquipableItem;
        Global.player.ringL = equippedItems[3].item as EquipableItem;
        Global.player.gem = equippedItems[4].item as EquipableItem;
        Global.player.amulet = equippedItems[5].item as EquipableItem;
        Global.player.ringR = equippedItems[7].item as EquipableItem;
    }

    /// <summary>
    /// A right-click on an unidentified equipable identifies it and refreshes. A sealed item is
    /// replaced by the result of UnsealItem, which is written back only when the cell is a bag
    /// cell, at the same index.
    /// </summary>
    private void UnsealItem(InventoryCell cell) {
        if (cell.item is EquipableItem && !(cell.item as EquipableItem).isIdentified) {
            (cell.item as EquipableItem).IdentifyItem(true);
            UpdateItems();
            return;
        } else if (cell.item is SealedItem && cell.item != null) {
            cell.item = (cell.item as SealedItem).UnsealItem();
            for (int i = 0; i < inventoryCells.Length; i++) {
                if (inventoryCells[i] == cell) {
                    currentbag.items[i].item = inventoryCells[i].item;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Puts the dragged item back where it came from. When ContainsOne reports currentCell among
    /// the equipment cells, item goes back to its source slot (a two-handed weapon to both hands),
    /// or else returnItem goes back to returnIndex, and the gear is synced. Otherwise the same
    /// fallback applies to bag slots. The item fields are cleared and the display is refreshed.
    /// </summary>
    private void ReturnItem() {
        UnSetCursor();
        if (equippedItems.ContainsOne(currentCell)) {
            if (item is Weapon && (item as Weapon).handedness == 2) {
                equippedItems [2].item = item;
                equippedItems [6].item = item;
            } else if (item != null)
                equippedItems [sourceIndex].item = item;
            else if (returnItem is Weapon && (returnItem as Weapon).handedness == 2) {
                equippedItems[2].item = returnItem;
                equippedItems[6].item = returnItem;
            } else if (returnItem != null)
                equippedItems[returnIndex].item = returnItem;
            UpdatePlayerItems ();
        } else {
            if (item != null)
                currentbag.items [sourceIndex].item = item;
            else if(returnItem != null)
                currentbag.items[returnIndex].item = returnItem;
        }

        // Clearing both fields ends the drag or dispose cycle, so a later ReturnItem call has
        // nothing left to restore.
        item = returnItem = null;
        item = null;
        UpdateItems ();
    }
    /// <summary>
    /// Places an item into a bag. It uses preferedIndex when that index is in range and the slot is
    /// empty; otherwise it uses the first empty slot when EmptySlotCount reports at least one. It
    /// plays the unequip sound and returns true. It returns false without changes when there is no
    /// room.
    /// </summary>
    public bool UnequipItem(Bag bag, BaseItem item, int preferedIndex = -1) {
        // The default index of -1 skips straight to the first-empty-slot search.
        if (preferedIndex > -1 && preferedIndex < bag.items.Length && bag.items[preferedIndex].item == null) {
            bag.items[preferedIndex].item = item;
            Global.uiSound.ItemUnequip();
            return true;
        }
        if (bag.EmptySlotCount() >= 1) {
            for (int i = 0; i < bag.items.Length; i++) {
                if (bag.items[i].item == null) {
                    bag.items[i].item = item;
                    break;
                }
            }
            Global.uiSound.ItemUnequip();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Lifts the pressed cell's item: removes it from the bag or gear model, builds a floating copy
    /// of the icon and stores the drag state in DragableObject.inst.data for OnDrag and OnDragEnd.
    /// </summary>
    void OnDragStart(InventoryCell cell) {
        bool fromInventory = false;
        // Despite its name, the flag ends true only for an equipment cell while the hero is in
        // combat. In that case nothing is lifted, so gear cannot be removed mid-fight.
        for (int i = 0; i < equippedItems.Length; i++) {
            if (equippedItems[i] == cell && Global.player.inCombat) {
                fromInventory = true;
            }
        }
        if (cell.item != null && !fromInventory) {
            draging = true;
            // The floating object is parented to this screen at 1.5 scale, and a copy of the
            // cell's first child (its icon) becomes its child, so the icon follows the mouse.
            DragableObject.inst.transform.SetParent (gameObject.transform);
            DragableObject.inst.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            GameObject temp = Instantiate(cell.gameObject.transform.GetChild(0).gameObject, new Vector3(1, 1 , 1), Quaternion.identity) as GameObject;
            temp.transform.SetParent(DragableObject.inst.gameObject.transform);
            temp.transform.localScale = gameObject.transform.localScale * 1.5f;

            // Moves the floating object to the mouse position in world space, keeping its current
            // depth.
            DragableObject.inst.transform.position = mainCanvas.worldCamera.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, DragableObject.inst.transform.position.z));
            temp.transform.localPosition = Vector3.one;
			// A local variable that hides the field. Its value travels in data[2], and OnDragEnd
			// copies it back into the field.
			int sourceIndex = 0;
			item = null;
			// Bag cells are recognised by an object name containing "slot". The item is taken from
			// the bag model at the matching index, and that slot is emptied.
			if (cell.gameObject.transform.name.Contains ("slot")) {
				for (int i = 0; i < inventoryCells.Length; i++) {
					if (cell.Equals (inventoryCells [i])) {
						sourceIndex = i;
						item = currentbag.items[i].item;
						currentbag.items [i].item = null;
						break;
					}
				}
			} else {
				// For equipment cells, the slot is emptied. A two-handed weapon empties both hand
				// slots, so neither hand keeps a copy during the drag.
				for (int i = 0; i < equippedItems.Length; i++) {
					if (cell.Equals (equippedItems [i])) {
						item = equippedItems [i].item;
						if (item is Weapon && (item as Weapon).handedness == 2) {
							equippedItems [2].item = null;
							equippedItems [6].item = null;
						}
						equippedItems [i].item = null;
						sourceIndex = i;
						break;
					}
				}
			}
			// The hero and the display are updated right away, so stats and cells no longer
			// include the lifted item while it is in the air.
			UpdatePlayerItems ();
			UpdateItems ();
			// Drag payload layout: [0] the icon copy, [1] the item, [2] the source index.
			// OnDragEnd depends on this order.
			DragableObject.inst.data = new object [] { temp, item, sourceIndex };
            cell.item = null;
            // The floating object's own image is hidden because the icon copy already shows the
            // item.
            DragableObject.inst.image.enabled = false;
			DragableObject.inst.gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Decides where a dragged item lands, trying in order: the bag grid, the equipment slots, the
	/// hero ribbons, then a raycast for the portrait or potion buttons, and finally a dispose
	/// prompt. Unresolved drops during combat go back through ReturnItem. At the end it always
	/// tears down the drag visuals, syncs the gear and refreshes.
	/// </summary>
	void OnDragEnd(InventoryCell cell, PointerEventData eventData) {
		if (DragableObject.inst.data == null)
			return;
        // Records the cell where the drag began. ReturnItem uses it to tell a bag source from an
        // equipment source.
        currentCell = cell;
		item = DragableObject.inst.data [1] as BaseItem;
		sourceIndex = (int)DragableObject.inst.data [2];
        float neareastDist = 0, currentDist = 0;
		int index = 0;
		bool added = false;

		///inventory
        neareastDist = Vector2.Distance(inventoryCells[0].gameObject.transform.position, inventoryCells[1].gameObject.transform.position);
		DragableObject.inst.transform.SetParent (inventoryCells [0].gameObject.transform.parent);
		index = inventoryCells.NearestElement(DragableObject.inst.transform.position, out currentDist);
        if (currentDist <= neareastDist) {
			// Gear dropped on the bag. If the target holds an identified, unbroken item of the
			// same type that the hero's level allows, the two are swapped and the bag item is
			// equipped (to both hands if two-handed). An empty target simply takes the dragged
			// item.
			if (equippedItems.ContainsOne (cell)) { // whether the item was on the equipped list
				if (currentbag.Equals (Global.player.inventory [0]) && 
					currentbag.items [index].item != null && 
					currentbag.items [index].item.GetType () == item.GetType () &&
					(currentbag.items [index].item as EquipableItem).isIdentified &&
					(currentbag.items[index].item as EquipableItem).durability.current > 0 &&
                    (currentbag.items[index].item as EquipableItem).itemLevel <= Global.player.level) { // if it's swapping items
                    if (currentbag.items[index].item is Weapon && (currentbag.items[index].item as Weapon).handedness == 2) {
                        equippedItems[2].item = currentbag.items[index].item;
                        equippedItems[6].item = currentbag.items[index].item;
                    } else {
                        equippedItems[sourceIndex].item = currentbag.items[index].item;
                    }
					currentbag.items [index].item = item;
                } else if (currentbag.Equals(Global.player.inventory[0]) && currentbag.items[index].item == null) { // if items was draged on empty slot
					currentbag.items [index].item = item;
                }
				else if (currentbag.items [index].item is EquipableItem && (currentbag.items [index].item as EquipableItem).isIdentified) {
					// A target holding a different identified equipable is left alone. The dragged
					// item goes to the first empty bag slot, or back to its equipment slot if the
					// bag is full.
					bool fastCheck = false;
					for (int i = 0; i < Global.player.inventory [0].items.Length; i++) {
						if (Global.player.inventory [0].items [i].item == null) {
							Global.player.inventory [0].items [i].item = item;
							fastCheck = true;
							break;
						}
					}
					if (!fastCheck) {
                        if (item is Weapon && (item as Weapon).handedness == 2) {
                            equippedItems[2].item = item;
                            equippedItems[6].item = item;
                        }
						equippedItems [sourceIndex].item = item;
					}
				} else if (currentbag.items [index].item is EquipableItem && (currentbag.items [index].item as EquipableItem).isIdentified
				           && (currentbag.items[index].item as EquipableItem).durability.current > 0 &&
				           (currentbag.items [index].item as EquipableItem).isIdentified) { // if we reequit unequiped item & he's equiped
					if (currentbag.items [index].item is Weapon && (currentbag.items [index].item as Weapon).handedness == 2) {
						equippedItems[2].item = currentbag.items [index].item;
						equippedItems[6].item = currentbag.items [index].item;
					} else {
						equippedItems [sourceIndex].item = currentbag.items [index].item;
					}
				} else if (item is Weapon && (item as Weapon).handedness == 2) {
					equippedItems [2].item = item;
					equippedItems [6].item = item;
				} else {
					equippedItems [sourceIndex].item = item;
				}
				// Copies the changed equipment cells into the hero before the final refresh reads
				// them back.
				UpdatePlayerItems ();
			} else { //this item was from inventory
				// Bag to bag: the item goes back to its source slot, and then Combineitems tries
				// to merge it into the target. When that returns false, the two slots swap. For
				// example, dragging slot 3 onto slot 7, which holds a different item, leaves slot
				// 7's old item in slot 3.
				currentbag.items [sourceIndex].item = item;
				if (index != sourceIndex && !Inventory.inst.Combineitems(ref currentbag.items[sourceIndex].item, ref currentbag.items[index].item)) {
					currentbag.items [sourceIndex].item = currentbag.items [index].item;
					currentbag.items [index].item = item;
				} else {
					// A merge, or a drop on the source cell itself, raises player so that the next
					// SetCursor restores the default cursor.
					player = true;

				}
			}
			// The item is now back in the model, so clearing it keeps the later stages from
			// handling it again.
			added = true;
			item = null;
		}

		///equipment slot
		if (!added && !Global.player.inCombat && item is EquipableItem) {
			// The equipment-slot stage only runs out of combat for equipables that no earlier
			// stage took.
			DragableObject.inst.transform.SetParent (equippedItems [0].gameObject.transform);

			// The cutoff here is the distance between the helmet and armor cells, and the nearest
			// equipment cell must lie within it.
			neareastDist = Vector2.Distance (equippedItems [0].gameObject.transform.position, equippedItems [1].gameObject.transform.position);
			index = equippedItems.NearestElement (DragableObject.inst.transform.position, out currentDist);
			if (currentDist <= neareastDist) {
                // Gear to gear: rings dropped on a ring slot, or weapons dropped on a hand slot
                // that is empty or holds a weapon, swap with the target, and a two-handed weapon
                // fills both hands. Anything else returns to its source slot.
                if (equippedItems.ContainsOne(cell)) {
                    Global.uiSound.ItemEquip();
                    if (item is Ring && equippedItems [index].gameObject.transform.parent.name.Contains ("Ring") ||
					    item is Weapon && (equippedItems [index].item == null || equippedItems [index].item is Weapon) && equippedItems [index].gameObject.transform.parent.name.Contains ("Hand")) {
                        equippedItems[sourceIndex].item = equippedItems[index].item;
                        equippedItems[index].item = item;
                        if (equippedItems[index].item is Weapon && (equippedItems[index].item as Weapon).handedness == 2) {
                            equippedItems[2].item = item;
                            equippedItems[6].item = item;
                        }
				    } else if (item is Weapon && (item as Weapon).handedness == 2) {
                        equippedItems[2].item = item;
                        equippedItems[6].item = item;
                    } else {
                        equippedItems[sourceIndex].item = item;
				    }
                    Global.uiSound.ItemEquip();
                } else if (item is ConsumableItem) {
                    int potionIndex = (item as ConsumableItem).consumableType == BuffEffectType.Health ? 0 : 1;
                    if (Global.player.potions[potionIndex].consumeSkill.currentCooldown == 0) {
                        new ConsumeSkill(item as ConsumableItem).CreateAction(Global.player);
                    }
                    currentbag.items[sourceIndex].item = item;
                    item = null;
                } else if (item.Inherits<EquipableItem>() && item != null && 
					(item as EquipableItem).isIdentified &&
					(item as EquipableItem).durability.current > 0 &&
                    (item as EquipableItem).itemLevel <= Global.player.level) { // if its from inventory to equip slot
                    // Bag to gear, for items that are identified, unbroken and allowed by the
                    // hero's level. Failing those checks sends the item back to its bag slot.
                    Global.uiSound.ItemEquip();
                    // A non-weapon is placed only when its kind matches the slot object's name
                    // (Shield with "OffHand", Ring with any name containing "Ring"). The displaced
                    // item goes to the source bag slot, and a mismatch returns the dragged item to
                    // the bag.
                    if (!(item is Weapon)) { // if item is not a weapon
                        if (item is Helmet && equippedItems[index].gameObject.transform.parent.name == "Helmet" ||
                        item is Armor && equippedItems[index].gameObject.transform.parent.name == "Armor" ||
					    item is Gem && equippedItems[index].gameObject.transform.parent.name == "Gem" || 
					    item is Amulet && equippedItems[index].gameObject.transform.parent.name == "Amulet" ||
					    item is Ring && equippedItems[index].gameObject.transform.parent.name.Contains("Ring") ||
					    item is Shield && equippedItems[index].gameObject.transform.parent.name == "OffHand") {
                            // If the displaced item was a two-handed weapon, clearing main hand
                            // index 2 removes its other copy.
                            currentbag.items[sourceIndex].item = equippedItems[index].item;
                            if (equippedItems[index].item is Weapon && (equippedItems[index].item as Weapon).handedness == 2) {
                                equippedItems[2].item = null;
                            }
                            equippedItems[index].item = item;
					    } else {
                            currentbag.items[sourceIndex].item = item;
                        }
                    } else if (item is Weapon && equippedItems[index].gameObject.transform.parent.name == "MainHand") { // if weapon
                        Weapon weaponItem = (item as Weapon);
                        if (weaponItem.handedness == 1) { // if one hand weapon
                            if (equippedItems [6].item == null || UnequipItem(Global.player.inventory[0], equippedItems[6].item, sourceIndex)) {
                                if (equippedItems[index].item is Weapon && (equippedItems[index].item as Weapon).handedness == 2) {
                                    equippedItems[6].item = null;
                                }
                                currentbag.items [sourceIndex].item = equippedItems [index].item;
                                equippedItems [index].item = item;
                            } else {
                                currentbag.items [sourceIndex].item = item;
                            }
                        } else if (equippedItems [6].item != null && equippedItems [2].item != null
						           && currentbag.EmptySlotCount () > 1) { // if heavy weapon
							// Two-handed, both hands full and more than one free bag slot. The
							// main-hand item goes to the source slot unless it is itself a
							// two-hander. Both hands then take the weapon when the off hand is
							// empty or can be moved to the bag.
							if (!(equippedItems[index].item is Weapon) || (equippedItems[index].item as Weapon).handedness != 2) {
								currentbag.items [sourceIndex].item = equippedItems [index].item;
							}
							if (equippedItems [6].item == null || UnequipItem(Global.player.inventory[0], equippedItems[6].item, sourceIndex)) {
								equippedItems [6].item = item;
								equippedItems [index].item = item;
							} else {
								equippedItems [sourceIndex].item = item;
							}
						} else if ((equippedItems [6].item != null || equippedItems [2].item != null) && currentbag.EmptySlotCount () > 0) {
							// Two-handed with one hand occupied and at least one free slot: the
							// same placement as the previous case.
							if (!(equippedItems[index].item is Weapon) || (equippedItems[index].item as Weapon).handedness != 2) {
								currentbag.items [sourceIndex].item = equippedItems [index].item;
							}
							if (equippedItems [6].item == null || UnequipItem(Global.player.inventory[0], equippedItems[6].item, sourceIndex)) {
								equippedItems [6].item = item;
								equippedItems [index].item = item;
							} else {
								currentbag.items [sourceIndex].item = item;
							}
							Global.uiSound.ItemEquip();
						} else if (equippedItems [6].item == null && equippedItems [2].item == null) {
							// Two-handed with both hands empty: nothing needs to move out, and
							// both hands take the weapon.
							if (!(equippedItems[index].item is Weapon) || (equippedItems[index].item as Weapon).handedness != 2) {
								currentbag.items [sourceIndex].item = equippedItems [index].item;
							}
							if (equippedItems [6].item == null || UnequipItem(Global.player.inventory[0], equippedItems[6].item, sourceIndex)) {
								equippedItems [6].item = item;
								equippedItems [index].item = item;
							} else {
								equippedItems [sourceIndex].item = item;
							}
							Global.uiSound.ItemEquip();
						} else {
							// Any other state, such as both hands full with one free slot, puts
							// the weapon back where it came from.
							ReturnItem ();
						}
					} else if (item is Weapon && equippedItems [index].gameObject.transform.parent.name == "OffHand") { // if off hand
						// The off-hand drop mirrors the main-hand rules, with the roles of indices
						// 2 and 6 reversed.
						Weapon weaponItem = (item as Weapon);
						if (weaponItem.handedness == 1) {
							if (equippedItems [2].item == null || UnequipItem(Global.player.inventory[0], equippedItems[2].item, sourceIndex)) {
								if (equippedItems[index].item is Weapon && (equippedItems[index].item as Weapon).handedness == 2) {
									equippedItems[2].item = null;
								}
								currentbag.items [sourceIndex].item = equippedItems [index].item;
								equippedItems [index].item = item;
							} else {
								currentbag.items [sourceIndex].item = item;
							}
						} else if (equippedItems [6].item != null && equippedItems [2].item != null
						           && currentbag.EmptySlotCount () > 1) { // if thereis invenotry sapce and item isn't empty
							if (!(equippedItems[index].item is Weapon) || (equippedItems[index].item as Weapon).handedness != 2) {
								currentbag.items [sourceIndex].item = equippedItems [index].item;
							}
							if (equippedItems [2].item == null || UnequipItem(Global.player.inventory[0], equippedItems[2].item, sourceIndex)) {
								equippedItems [2].item = item;
								equippedItems [index].item = item;
							} else {
								equippedItems [sourceIndex].item = item;
							}
						} else if ((equippedItems [6].item != null || equippedItems [2].item != null) && currentbag.EmptySlotCount () > 0) {
							if (!(equippedItems[index].item is Weapon) || (equippedItems[index].item as Weapon).handedness != 2) {
								currentbag.items [sourceIndex].item = equippedItems [index].item;
							}
							if (equippedItems [2].item == null || UnequipItem(Global.player.inventory[0], equippedItems[2].item, sourceIndex)) {
								equippedItems [2].item = item;
								equippedItems [index].item = item;
							} else {
								currentbag.items [sourceIndex].item = item;
							}
							Global.uiSound.ItemEquip();
						} else if (equippedItems [6].item == null && equippedItems [2].item == null) {
							if (!(equippedItems[index].item is Weapon) || (equippedItems[index].item as Weapon).handedness != 2) {
								currentbag.items [sourceIndex].item = equippedItems [index].item;
							}
							if (equippedItems [2].item == null || UnequipItem(Global.player.inventory[0], equippedItems[2].item, sourceIndex)) {
								equippedItems [2].item = item;
								equippedItems [index].item = item;
							} else {
								equippedItems [sourceIndex].item = item;
							}
							Global.uiSound.ItemEquip();
						} else {
							ReturnItem ();
						}
					} else {
						// A weapon dropped on a slot that is neither hand goes back to its bag
						// slot.
						currentbag.items [sourceIndex].item = item;
					}
				} else {
					// The item did not pass the identified, durability and level checks, so it
					// returns to its bag slot.
					currentbag.items [sourceIndex].item = item;
				}
				added = true;
			}
		}

		///ribbons
		if (!added) {
            // Ribbons use the bag-cell pitch. The item is passed only when the target ribbon is
            // interactable and CheckInventoryItems accepts the target hero's saved first bag. The
            // target ribbon is selected before the item is added.
            neareastDist = Vector2.Distance(inventoryCells[0].gameObject.transform.position, inventoryCells[1].gameObject.transform.position);
            DragableObject.inst.transform.SetParent(inventoryCells[0].gameObject.transform.parent);
            index = ribbons.NearestElement(DragableObject.inst.transform.position, out currentDist);
            // Ribbons use the same one-pitch cutoff as bag cells, measured from the nearest
            // ribbon.
            if (currentDist <= neareastDist) {
                if(ribbons[index].button.interactable && ExtensionMethods.CheckInventoryItems(SaveManager.inst.initialSave.GetPlayerDataByType(tavernCharacters.GetPLayerType(index)).inventory[0])) {
                    ribbons[tavernCharacters.selectedCharacterIndex].isOn = false;
                    tavernCharacters.selectedCharacterIndex = index;
                    ribbons[tavernCharacters.selectedCharacterIndex].isOn = true;
                    Global.player.AddItemToInventory(item, false, false);
                } else {
                    // A refused ribbon drop returns the item. Either way, added is set, so the
                    // raycast stage is skipped.
                    ReturnItem();
                }
                added = true;
            }
        }

		if (!added) {
            // Casts a ray from the UI camera through the mouse and inspects every collider hit,
            // looking for the hero portrait ("PlayerImage") or the potion buttons.
            RaycastHit[] hits = Physics.RaycastAll(mainCanvas.worldCamera.ScreenPointToRay(Input.mousePosition));
            for (int i = 0; i < hits.Length; i++) {
                // A portrait hit accepts non-equipables, and equipables that are unbroken,
                // identified and allowed by the hero's level.
                if (hits[i].collider.name == "PlayerImage" && item != null && (!(item is EquipableItem) || (item is EquipableItem && (item as EquipableItem).durability.current > 0 && (item as EquipableItem).isIdentified && (item as EquipableItem).itemLevel <= Global.player.level))) {
                    // Chooses the target slot from the item type: helmet 0, shield 6, armor 1,
                    // ring 3, gem 4, amulet 5, any other weapon 2, anything else 0.
                    switch (item.itemType) {
                        case ItemType.helmet:
                            index = 0;
                            break;
                        case ItemType.shield:
                            index = 6;
                            break;
                        case ItemType.armor:
                            index = 1;
                            break;
                        case ItemType.ring:
                            index = 3;
                            break;
                        case ItemType.gem:
                            index = 4;
                            break;
                        case ItemType.amulet:
                            index = 5;
                            break;
                        default:
                            if (item is Weapon) {
                                index = 2;
                            } else {
                                index = 0;
                            }
                            break;
                    }
                    // Consumables dropped on the portrait are only used in DungeonScene. Outside
                    // it, the loop ends with added still false, so the dispose prompt below
                    // handles them.
                    if (item is ConsumableItem) {
                        // In the dungeon, a restricted hero trying a health consumable gets a
                        // floating and logged notice, and the item goes back to its bag slot.
                        if (Global.player.characterStatus.Contains(CharacterStatus.RestrictHeal) && (item as ConsumableItem).consumableType == BuffEffectType.Health) {
                            Scene activeScene = SceneManager.GetActiveScene();
                            if (activeScene.name == "DungeonScene") {
                                List<CombatLogText> combatLogTexts = new List<CombatLogText>();
                                combatLogTexts.Add(new CombatLogText(string.Format(ScriptLocalization.Get("Cannot use skill yet"), new CombatLogText(item.itemName, CombatLog.inst.skillNameColor))));
                                combatLogTexts.Add(new CombatLogText(ScriptLocalization.Get("Healing effects are restricted")));
                                CombatLog.inst.AddFloatingText(combatLogTexts);
                                CombatLog.inst.AddText(combatLogTexts);
                                currentbag.items[sourceIndex].item = item;
                                item = null;
                                added = true;
                                break;
                            }
                        }
                        Scene scene = SceneManager.GetActiveScene();
                        if (scene.name == "DungeonScene") {
                            // Health consumables use potion slot 0 and the others slot 1. They are
                            // consumed when that slot is empty or off cooldown; Food is consumed
                            // regardless of the cooldown.
                            int potionIndex = (item as ConsumableItem).consumableType == BuffEffectType.Health ? 0 : 1;
                            if (Global.player.potions[potionIndex] == null ||
                                (Global.player.potions[potionIndex] != null && Global.player.potions[potionIndex].consumeSkill.currentCooldown == 0)) {
                                new ConsumeSkill(item as ConsumableItem).CreateAction(Global.player);
                            } else if (item is Food) {
                                new ConsumeSkill(item as ConsumableItem).CreateAction(Global.player);
                            }
                            // An emptied stack is removed from the bag. Otherwise the remaining
                            // stack goes back and the action bar potions refresh.
                            if ((item as ConsumableItem).itemsInStack == 0) {
                                currentbag.items[sourceIndex].item = null;
                            } else {
                                currentbag.items[sourceIndex].item = item;
                                ActionBar.inst.PotionUpdate();
                            }
                            item = null;
                            added = true;
                            break;
                        }
                        break;
                    } else if (item is EquipableItem && !(item as EquipableItem).isIdentified && (item as EquipableItem).durability.current > 0) {
                        // An unidentified equipable dropped on the portrait goes back to its bag
                        // slot untouched.
                        currentbag.items[sourceIndex].item = item;
                        added = true;
                        item = null;
                        break;
                    } else if (item is Weapon && (item as Weapon).handedness == 2 && (Global.player.inCombat == false) && (item as EquipableItem).durability.current != 0 && (item as EquipableItem).itemLevel <= Global.player.level) { // if heavy weapon
                        // Two-handed weapon on the portrait, with the target slot set to index 2
                        // by the type switch. The branches below depend on what the main hand
                        // holds now.
                        Weapon existigWeapon = equippedItems[2].item as Weapon;
                        // Replacing a two-hander: the old one goes to the source slot, and both
                        // hands take the new weapon.
                        if (existigWeapon != null && existigWeapon.handedness == 2) { // if equiped a heavy weapon
                            if (equippedItems[index].item != null) {
                                currentbag.items[sourceIndex].item = equippedItems[index].item;
                            }
                            equippedItems[2].item = null;
                            equippedItems[6].item = null;
                            equippedItems[2].item = item;
                            equippedItems[6].item = item;
                        } else if (existigWeapon != null && existigWeapon.handedness == 1 && equippedItems[6].item != null) {
                            if (equippedItems[index].item != null) {
                                currentbag.items[sourceIndex].item = equippedItems[index].item;
                            }
                            // Main hand one-handed with an off-hand item: if UnequipItem moves the
                            // off-hand item into the bag, both hands take the weapon; otherwise it
                            // returns to its source slot.
                            if (UnequipItem(Global.player.inventory[0], equippedItems[6].item)) {
                                equippedItems[6].item = item;
                                equippedItems[index].item = item;
                            } else {
                                currentbag.items[sourceIndex].item = item;
                            }
                        } else if (existigWeapon != null && equippedItems[6].item == null) {
                            if (equippedItems[index].item != null) {
                                currentbag.items[sourceIndex].item = equippedItems[index].item;
                            }
                            equippedItems[index].item = item;
                        } else if (existigWeapon == null && equippedItems[6].item != null) {
                            currentbag.items[sourceIndex].item = equippedItems[6].item;
                            equippedItems[index].item = item;
                        } else {
                            if (equippedItems[index].item != null) {
                                currentbag.items[sourceIndex].item = equippedItems[index].item;
                            }
                            equippedItems[index].item = item;
                        }
                        // All two-handed branches end with the equip sound.
                        Global.uiSound.ItemEquip();
                    } else if (item is Weapon && equippedItems[2].item != null && equippedItems[6].item == null && (Global.player.inCombat == false) && (item as EquipableItem).durability.current != 0 && (item as EquipableItem).itemLevel <= Global.player.level) { // if off hand is free
                        // A weapon goes into the off hand when the main hand is filled and the off
                        // hand is empty.
                        if (equippedItems[6].item != null) {
                            currentbag.items[sourceIndex].item = equippedItems[6].item;
                        }
                        equippedItems[6].item = item;
                        Global.uiSound.ItemEquip();
                    } else if ((item is Ring && equippedItems[3].item != null && equippedItems[7].item == null && (Global.player.inCombat == false) && (item as EquipableItem).durability.current != 0 && (item as EquipableItem).itemLevel <= Global.player.level)) { // if the only ring slot is full
                        // A second ring goes into the right ring slot when the left one is filled
                        // and the right is empty.
                        if (equippedItems[7].item != null) {
                            currentbag.items[sourceIndex].item = equippedItems[7].item;
                        }
                        equippedItems[7].item = item;
                        Global.uiSound.ItemEquip();
                    } else if (item is Weapon && (Global.player.inCombat == false) && (item as EquipableItem).durability.current != 0 && (item as EquipableItem).itemLevel <= Global.player.level) { // if usual weapon
                        // Any other weapon replaces the main hand. If that held a two-hander, both
                        // hands are cleared first so no copy stays in the off hand.
                        Weapon existigWeapon = equippedItems[2].item as Weapon;
                        if (existigWeapon != null && existigWeapon.handedness == 2) { // if equiped a heavy weapon
                            if (equippedItems[index].item != null) {
                                currentbag.items[sourceIndex].item = equippedItems[index].item;
                            }
                            equippedItems[2].item = null;
                            equippedItems[6].item = null;
                            equippedItems[index].item = item;
                        } else {
                            if (equippedItems[index].item != null) {
                                currentbag.items[sourceIndex].item = equippedItems[index].item;
                            }
                            equippedItems[index].item = item;
                        }
                        Global.uiSound.ItemEquip();
                    } else if (item is Shield && (Global.player.inCombat == false) && (item as EquipableItem).durability.current != 0 && (item as EquipableItem).itemLevel <= Global.player.level) { // if shield
                        // A shield replaces the off hand. If the off hand held a two-hander, the
                        // main hand copy is cleared too.
                        if (equippedItems[index].item is Weapon && (equippedItems[index].item as Weapon).handedness == 2) {
                            equippedItems[2].item = null;
                        }
                        if (equippedItems[index].item != null) {
                            currentbag.items[sourceIndex].item = equippedItems[index].item;
                        }
                        equippedItems[index].item = item;
                        Global.uiSound.ItemEquip();
                    } else if (!(item is EquipableItem)) {
                        // Non-equipables that reach this point go back to their bag slot.
                        currentbag.items [sourceIndex].item = item;
                        added = true;
                        item = null;
                        break;
					} else if ((Global.player.inCombat == false) && (item as EquipableItem).durability.current != 0 && (item as EquipableItem).itemLevel <= Global.player.level) {
						// Remaining gear (helmet, armor, ring, gem, amulet) replaces whatever the
						// chosen slot holds, and the old item goes to the source slot.
						if (equippedItems [index].item != null) {
							currentbag.items [sourceIndex].item = equippedItems [index].item;
						}
						equippedItems [index].item = item;
						Global.uiSound.ItemEquip();
					}
                    // Out of combat with an unbroken item, the drop is resolved. Otherwise the
                    // loop continues to the next hit.
                    if (Global.player.inCombat == false && (item as EquipableItem).durability.current != 0){
                        added = true;
                        item = null;
                        break;
                    }
                    player = true;
                    continue;
                } else if (hits[i].collider.name == "PlayerImage" && (!Global.player.inCombat && item is EquipableItem && (!(item as EquipableItem).isIdentified || 
                    (item as EquipableItem).durability.current <= 0) || (item as EquipableItem).itemLevel > Global.player.level))
                {
                    // A portrait hit with an unusable equipable (unidentified, broken or above the
                    // hero's level) sends it back to its bag slot.
                    player = true;
                    currentbag.items[sourceIndex].item = item;
                    added = true;
                    continue;
				} else if (item is Potion && (item as ConsumableItem).consumableType == BuffEffectType.Health && hits[i].collider.name == "PotionButton1") {
                    // A health potion dropped on the first action-bar potion button becomes hero
                    // potion slot 0 and stays in its bag slot.
                    Potion tempPotion = item as Potion;
                    ActionBar.inst.potionButtons[0].potion = tempPotion;
                    Global.player.potions[0] = tempPotion;
                    added = true;
                    ActionBar.inst.potionButtons[0].buttonState = ButtonState.MouseOver;
                    ActionBar.inst.MouseExit(hits[i].collider.gameObject, eventData);
                    currentbag.items[sourceIndex].item = item;
                    break;
                } else if (item is Potion && (item as ConsumableItem).consumableType == BuffEffectType.Mana && hits[i].collider.name == "PotionButton2") {
                    // A mana potion dropped on the second action-bar potion button becomes hero
                    // potion slot 1 and stays in its bag slot.
                    Potion tempPotion = item as Potion;
                    ActionBar.inst.potionButtons[1].potion = tempPotion;
                    Global.player.potions[1] = tempPotion;
                    added = true;
                    ActionBar.inst.potionButtons[1].buttonState = ButtonState.MouseOver;
                    ActionBar.inst.MouseExit(hits[i].collider.gameObject, eventData);
                    currentbag.items[sourceIndex].item = item;
                    break;
                }
            }
            // Out of combat, a drop that nothing accepted asks whether to dispose of the item.
            // "Yes" drops the reference, and because the item already left the model at drag start
            // it is gone. "No" restores it through ReturnItem using returnItem and returnIndex.
            if (!added && !Global.player.inCombat && (item) is BaseItem) {
                player = true;
                SetCursor(cell);
                returnItem = item;
                returnIndex = sourceIndex;
                Global.messageBox.CallMessageBox(string.Format(ScriptLocalization.Get("Dispose item"), item.itemName), 2, ScriptLocalization.Get("Yes").ToUpper(), ScriptLocalization.Get("No").ToUpper(),
                    new UnityEngine.Events.UnityAction(() => { item = null; UpdateItems(); }),
                    new UnityEngine.Events.UnityAction(() => { ReturnItem(); }));
            }
		}
		// In combat nothing is disposed: any unresolved drop goes back to its source.
		if (!added && Global.player.inCombat) {
			ReturnItem ();
		}

		// Clears the drag state, destroys the icon copy and resets the scale, so the next
		// OnDragStart starts clean.
		DragableObject.inst.gameObject.SetActive (false);
		DragableObject.inst.image.enabled = true;
		DragableObject.inst.data = null;
		Destroy (DragableObject.inst.gameObject.transform.GetChild (0).gameObject);
		DragableObject.inst.transform.localScale = Vector3.one;
		// Syncs the gear cells to the hero and refreshes, whichever branch handled the drop.
		UpdatePlayerItems ();
		UpdateItems();
		draging = false;
	}

	/// <summary>
	/// Keeps the floating icon under the mouse while a payload exists, at its current depth.
	/// </summary>
	void OnDrag() {
		if(DragableObject.inst.data != null)
			DragableObject.inst.transform.position = mainCanvas.worldCamera.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, DragableObject.inst.transform.position.z));
	}

	/// <summary>
	/// Stores the pressed cell's item in the shared item field. In normal mode it counts toward a
	/// double-click. In repair mode, pressing an equipable repairs it.
	/// </summary>
	void OnClick(InventoryCell cell) {
		item = cell.item;
		// Counting is allowed only out of combat (or for consumables), outside repair mode and not
		// during a drag.
		if (cell != null && (!Global.player.inCombat || cell.item is ConsumableItem) && !itemRepair && !draging) {
            if (item == cell.item) {
                mouseClicks++;
                if (mouseClicksStarted) {
                    return;
                } 
				currentCell = cell;
				mouseClicksStarted = true;
                // Only the first click schedules the check. Clicks that arrive before the check
                // runs just raise the count.
                Invoke("checkMouseDoubleClick", mouseTimerLimit);
            }
        } else if (itemRepair && cell != null && cell.item is EquipableItem) {
            // After a repair, the preview shows the remaining cost, which is 0 when the item was
            // fully repaired.
            Repair(item);
            repairItemCoins.text = Price(item).ToString();
            item = null;
        }
	}
    /// <summary>
    /// Runs once after the double-click window. It reads currentCell's item, finds its bag index,
    /// and acts only if exactly two clicks were counted, so three quick clicks do nothing. It
    /// always resets the counters.
    /// </summary>
    private void checkMouseDoubleClick() {
        int index = 0;
        bool foundItem = false;
        sourceIndex = 0;
        // An empty cell ends the check at once and resets the counters.
        item = currentCell.item;
        if (item == null) {
            mouseClicksStarted = false;
            mouseClicks = 0;
            return;
        }
        // A cell that is not in the bag leaves foundItem false, which means an equipment cell
        // handled by the unequip path below.
        for (int i = 0; i < inventoryCells.Length; i++) {
            if (inventoryCells [i] == currentCell) {
                sourceIndex = i;
                foundItem = true;
                break;
            }
        }

        if (item != null && foundItem) {
            // Same type-to-slot mapping as the portrait drop: helmet 0, shield 6, armor 1, ring 3,
            // gem 4, amulet 5, weapon 2, otherwise 0.
            switch (item.itemType) {
                case ItemType.helmet:
                    index = 0;
                    break;
                case ItemType.shield:
                    index = 6;
                    break;
                case ItemType.armor:
                    index = 1;
                    break;
                case ItemType.ring:
                    index = 3;
                    break;
                case ItemType.gem:
                    index = 4;
                    break;
                case ItemType.amulet:
                    index = 5;
                    break;
                default:
                    if (item is Weapon) {
                        index = 2;
                    } else {
                        index = 0;
                    }
                    break;
            }
        }
        if (mouseClicks == 2) {
            if (foundItem) {
                // Double-clicking a consumable uses it. Here the healing restriction applies in
                // any scene, not only the dungeon.
                if (item is ConsumableItem) {
                    ConsumableItem tempItem = item as ConsumableItem;
                    if (Global.player.characterStatus.Contains(CharacterStatus.RestrictHeal) && tempItem.consumableType == BuffEffectType.Health) {
                        List<CombatLogText> combatLogTexts = new List<CombatLogText>();
                        string textHealing = ScriptLocalization.Get("Healing effects are restricted");
                        string textSkill = string.Format(ScriptLocalization.Get("Cannot use skill yet"), item.itemName.SetColor(CombatLog.inst.skillNameColor));
                        combatLogTexts.Add(new CombatLogText(textSkill));
                        combatLogTexts.Add(new CombatLogText(textHealing));
                        CombatLog.inst.AddFloatingText(combatLogTexts);
                        CombatLog.inst.AddText(combatLogTexts);
                        currentbag.items[sourceIndex].item = item;
                    } else {
                        // Uses potion slot 0 for health and 1 otherwise, and consumes only when
                        // that slot is empty or off cooldown.
                        int potionIndex = (item as ConsumableItem).consumableType == BuffEffectType.Health ? 0 : 1;
                        if (Global.player.potions[potionIndex] == null ||
                            (Global.player.potions[potionIndex] != null && Global.player.potions[potionIndex].consumeSkill.currentCooldown == 0)) {
                            new ConsumeSkill(item as ConsumableItem).CreateAction(Global.player);
                        }
                        // An emptied stack clears its bag slot; otherwise the stack stays and the
                        // potion bar refreshes.
                        if ((item as ConsumableItem).itemsInStack == 0) {
                            currentbag.items[sourceIndex].item = null;
                        } else {
                            currentbag.items[sourceIndex].item = item;
                            ActionBar.inst.PotionUpdate();
                        }
                    }
                } else if (item.Inherits<EquipableItem>() && (item as EquipableItem).durability.current > 0 && (item as EquipableItem).isIdentified && (item as EquipableItem).itemLevel <= Global.player.level) {
                    // Usable gear (unbroken, identified, within level) is equipped. Anything else
                    // is left in the bag unchanged.
                    Global.uiSound.ItemEquip();
                    if (!(item is Weapon)) {
                        // Non-weapons are equipped only when their kind matches the slot object's
                        // name, and the displaced item moves into the source bag slot.
                        if (((item is Helmet && equippedItems[index].gameObject.transform.parent.name == "Helmet") ||
                            (item is Armor && equippedItems[index].gameObject.transform.parent.name == "Armor") ||
                            (item is Gem && equippedItems[index].gameObject.transform.parent.name == "Gem") ||
                            (item is Amulet && equippedItems[index].gameObject.transform.parent.name == "Amulet") ||
                            (item is Ring && equippedItems[index].gameObject.transform.parent.name.Contains("Ring")) ||
                            (item is Shield && equippedItems[index].gameObject.transform.parent.name == "OffHand"))) {
                            // Replacing an off-hand two-hander also clears the main-hand copy.
                            if (equippedItems[index].item is Weapon && (equippedItems[index].item as Weapon).handedness == 2) {
                                equippedItems[2].item = null;
                            }
                            // A ring fills the right ring when the left ring is filled and the
                            // right is empty; otherwise it replaces the left ring.
                            if (item.itemType == ItemType.ring) {
                                if (equippedItems[3].item != null && equippedItems[7].item == null) {
                                    currentbag.items[sourceIndex].item = equippedItems[7].item;
                                    equippedItems[7].item = item;
                                } else {
                                    currentbag.items[sourceIndex].item = equippedItems[index].item;
                                    equippedItems[index].item = item;
                                }
                            } else if (item.itemType != ItemType.ring) {
                                currentbag.items[sourceIndex].item = equippedItems[index].item;
                                equippedItems[index].item = item;
                            }
                        }
                    } else if (item is Weapon && equippedItems[index].gameObject.transform.parent.name == "MainHand") { // if weapon
                        // Weapons from the bag are placed through the main-hand slot (index 2)
                        // chosen by the type switch.
                        Weapon weaponItem = (item as Weapon);
                        if (weaponItem.handedness == 1) { // if one hand weapon
                            // One-handed: with the main hand filled and the off hand empty, the
                            // weapon goes to the off hand and its bag slot is emptied. Otherwise
                            // it replaces the main hand.
                            if ((equippedItems[index].item != null && equippedItems[6].item == null)) {
                                equippedItems[6].item = item;
                                currentbag.items[sourceIndex].item = null;
                            } else {
                                currentbag.items[sourceIndex].item = equippedItems[index].item;
                                equippedItems[index].item = item;
                                // After replacing the main hand, a two-hander still in the off
                                // hand is the other copy of the old weapon, so it is cleared. A
                                // non-shield item in the off hand is assumed to be a Weapon.
                                if (equippedItems[6].item != null
                                    && equippedItems[6].item.itemType != ItemType.shield) { // if theres a weapon in left hand
                                    weaponItem = (equippedItems[6].item as Weapon);
                                    if (weaponItem.handedness == 2) {
                                        equippedItems[6].item = null;
                                    }
                                }
                            }
                        } else if (equippedItems[6].item != null && equippedItems[2].item != null
                            && currentbag.EmptySlotCount() > 1) { // if heavy weapon
                            // Two-handed with both hands full and more than one free slot: a
                            // one-handed weapon or shield in the off hand is moved to the bag.
                            if (equippedItems[6].item != null && equippedItems[6].item.itemType != ItemType.shield) { // if theres a one handed wepon equipped
                                weaponItem = equippedItems[6].item as Weapon;
                                if (equippedItems[6].item != null && weaponItem.handedness != 2) {
                                    UnequipItem(Global.player.inventory[0], equippedItems[6].item);
                                    equippedItems[6].item = null;
                                }
                            } else if (equippedItems[6].item != null) { // if theres a shield
                                UnequipItem(Global.player.inventory[0], equippedItems[6].item);
                                equippedItems[6].item = null;
                            }
                            if (equippedItems[2] != null) { // if theres a weapon in right hand
                                currentbag.items[sourceIndex].item = equippedItems[index].item;
                            }
                            // The two-hander occupies both hands as the same object.
                            equippedItems[6].item = item;
                            equippedItems[index].item = item;
                        } else if ((equippedItems[6].item != null || equippedItems[2].item != null) && currentbag.EmptySlotCount() > 0) {
                            // Two-handed with one hand occupied and at least one free slot: the
                            // old main-hand item (unless a two-hander) goes to the source slot,
                            // and the off-hand item goes to the bag at that index.
                            if (!(equippedItems[index].item is Weapon) ||
                                (equippedItems[index].item is Weapon && (equippedItems[index].item as Weapon).handedness != 2)) {
                                currentbag.items[sourceIndex].item = equippedItems[index].item;
                            }
                            if (equippedItems[6].item != null && !UnequipItem(Global.player.inventory[0], equippedItems[6].item, sourceIndex)) {
                                equippedItems[sourceIndex].item = item;
                            } else {
                                equippedItems[6].item = item;
                                equippedItems[index].item = item;
                            }
                            Global.uiSound.ItemEquip();
                        } else if (equippedItems[6].item == null && equippedItems[2].item == null) {
                            // Two-handed with both hands empty: both hands simply take the weapon.
                            if (!(equippedItems[index].item is Weapon) ||
                                (equippedItems[index].item is Weapon && (equippedItems[index].item as Weapon).handedness != 2)) {
                                currentbag.items[sourceIndex].item = equippedItems[index].item;
                            }

                            if (equippedItems[6].item != null && !UnequipItem(Global.player.inventory[0], equippedItems[6].item, sourceIndex)) {
                                equippedItems[sourceIndex].item = item;
                            } else {
                                equippedItems[6].item = item;
                                equippedItems[index].item = item;
                            }

                            Global.uiSound.ItemEquip();
                        } else {
                            // Otherwise the weapon is put back through ReturnItem.
                            ReturnItem();
                        }
                    }
				}
            }
            // Double-clicking an equipment cell unequips it into the first empty bag slot. A full
            // bag leaves everything as it is.
            if (!foundItem) {
                for (int i = 0; i < equippedItems.Length; i++) {
                    if (equippedItems[i] == currentCell) {
                        if (!UnequipItem(Global.player.inventory[0], equippedItems[i].item)) {
                            break;
                        }
                        // A two-hander clears both hands whichever of its two cells was clicked,
                        // so no copy remains equipped.
                        if(currentCell.item is Weapon) {
                            Weapon tempItem = item as Weapon;
                            if (tempItem.handedness == 2 && i == 6) {
                                equippedItems[2].item = null;
                                equippedItems[6].item = null;
                            } else if (tempItem.handedness == 2 && i == 2) {
                                equippedItems[2].item = null;
                                equippedItems[6].item = null;
                            } else {
                                equippedItems[i].item = null;
                            }
                        } else {
                            equippedItems[i].item = null;
                        }
                        break;
                    }
                }
            }
            // Clears the shared item and syncs the gear before the refresh, so the hero matches
            // the cells.
            item = null;
            UpdatePlayerItems ();
            UpdateItems ();
        }
        // Resets the click state so the next click starts a new double-click window.
        mouseClicksStarted = false;
        mouseClicks = 0;
	}

    /// <summary>
    /// Leaves repair mode, then repairs the equipped items and after them the bag equipables. Each
    /// group is repaired from the lowest current durability upward, so when gold runs short the
    /// most worn items are served first.
    /// </summary>
    void RepairAll() {
        if (itemRepair) {
            itemRepair = !itemRepair;
            CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
        }

		// Collects every filled equipment cell. A two-hander in both hands is listed twice, but
		// the second pass finds it already repaired.
		var itemList = new List<BaseItem>();
		for (int i = 0; i < equippedItems.Length; i++) {
			if(equippedItems[i].item != null)
				itemList.Add(equippedItems[i].item);
		}
		// Sorted ascending by current durability. For example, items at 5, 40 and 0 points are
		// repaired in the order 0, 5, 40.
		itemList.Sort((BaseItem x, BaseItem y) => { return (x as EquipableItem).durability.current.CompareTo((y as EquipableItem).durability.current); });
		var counter = itemList.Count;
		// Takes the head of the list and removes it each pass, so every collected item is visited
		// once, in sorted order.
		for (int j = 0; j < counter; j++) {
			// Fully repaired items are skipped. Equipped items repair silently, because one repair
			// sound plays at the end.
			if ((itemList[0] as EquipableItem).durability.current < (itemList[0] as EquipableItem).durability.initial) {
				Repair(itemList[0], false);
            }
			itemList.RemoveAt(0);
		}

		// Bag equipables go through the same ordering. Their individual repairs play their own
		// sound as well.
		for (int i = 0; i < inventoryCells.Length; i++) {
			if (inventoryCells[i].item != null && inventoryCells[i].item is EquipableItem) {
				itemList.Add(inventoryCells[i].item);
			}
		}
		itemList.Sort((BaseItem x, BaseItem y) => { return (x as EquipableItem).durability.current.CompareTo((y as EquipableItem).durability.current); });
		counter = itemList.Count;
		for (int j = 0; j < counter; j++) {
			if ((itemList[0] as EquipableItem).durability.current < (itemList[0] as EquipableItem).durability.initial) {
				Repair(itemList[0], true);
			}
			itemList.RemoveAt(0);
		}
		Global.uiSound.RepairSound();
	}

	/// <summary>
	/// Repairs one equipable for gold. With gold strictly above the full cost it restores all
	/// durability. Otherwise, if any gold is left, it buys durability point by point. Either way it
	/// resets price, disables the single-item button, refreshes and reloads the tooltip.
	/// </summary>
	void Repair(BaseItem item, bool playsound = true) {
        int i = ((EquipableItem)item).durability.current;
        int j = ((EquipableItem)item).durability.initial;
        // An undamaged item costs nothing and nothing is changed.
        if (i == j)
            return;
        // Full cost is a quarter of the item value times the missing fraction, rounded. For
        // example, value 400 at 30 of 100 durability gives 400 * 0.25 * 70 / 100 = 70 gold.
        price = Mathf.RoundToInt(item.itemValue * 0.25f * (j - i) / j);
		// The comparison is strict, so a hero with exactly 70 gold takes the point-by-point path
		// instead.
		if (Global.player.goldValue > price) {
            if (playsound) {
                Global.uiSound.RepairSound();
            }
            // A broken item that is currently worn gets its stats added back to the hero, and any
            // broken equipable is no longer disabled.
            if (i == 0) {
				if (item.Equals(Global.player.rightHand) || item.Equals(Global.player.leftHand) || item.Equals(Global.player.amulet)
				    || item.Equals(Global.player.armor) || item.Equals(Global.player.ringL) || item.Equals(Global.player.ringR)
				    || item.Equals(Global.player.helmet) || item.Equals(Global.player.gem)) {
					item.AddStats(Global.player);
				}
                if (item is EquipableItem) {
					(item as EquipableItem).isDisabled = false;
                }
            }
			// Any repair charges at least 1 gold, matching Price.
			if (price == 0) {
				price = 1;
			}
            Global.player.goldValue -= price;
			((EquipableItem)item).durability.current = ((EquipableItem)item).durability.initial;
        } else if (Global.player.goldValue != 0) {
            // Remembers whether the item started broken, because current durability changes during
            // the loop.
            bool wasBroken = i == 0;
            // Cost per point is the full cost divided by the missing points, using integer
            // division, with the result at least 1; points are then added from current taken as at
            // least 1. For example, a cost of 140 at 30 of 100 durability gives 2 gold per point.
            if (i == 0) i = 1;
            price = Mathf.RoundToInt(price/(j - ((EquipableItem)item).durability.current));
            if (price == 0)
                price = 1;
			// Each pass buys one point until full or until the hero cannot pay the per-point cost.
			// For example, at 2 gold per point with 9 gold, four points are bought and 1 gold is
			// left.
			for (var n = i; n < j; n++) {
				if (price > Global.player.goldValue) {
					break;
				}
                Global.player.goldValue -= price;
				((EquipableItem)item).durability.current += 1;
            }
            // A broken item that regained any durability is enabled again, and if worn its stats
            // are re-added.
            if (wasBroken && ((EquipableItem)item).durability.current > 0) {
				if (item.Equals(Global.player.rightHand) || item.Equals(Global.player.leftHand) || item.Equals(Global.player.amulet)
				    || item.Equals(Global.player.armor) || item.Equals(Global.player.ringL) || item.Equals(Global.player.ringR)
				    || item.Equals(Global.player.helmet) || item.Equals(Global.player.gem)) {
					item.AddStats(Global.player);
				}
				(item as EquipableItem).isDisabled = false;
            }
        } 
		// Resets the shared total so the refresh below starts from zero.
		price = 0;
		repairItemButton.interactable = false;
		UpdateItems ();
		Tooltip.inst.ReloadTooltip (item);
	}

	/// <summary>
	/// Toggles repair mode and swaps between the repair cursor and the default cursor.
	/// </summary>
	void ItemRepair() {
		itemRepair = !itemRepair;
		if(itemRepair)
			CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.repairCursor;
		else
			CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
	}

	/// <summary>
	/// Returns the cost of fully repairing an item: 0 for non-equipables and undamaged items,
	/// otherwise the same formula as Repair, with a minimum of 1. For example, value 10 with 1 of
	/// 100 points missing gives 0.025, which rounds to 0, so the cost is 1.
	/// </summary>
	int Price(BaseItem item) {
        if (!(item is EquipableItem)) {
            return 0;
        }
        int i = ((EquipableItem)item).durability.current;
        int j = ((EquipableItem)item).durability.initial;
        if (i == j)
            return 0;
		if (Mathf.RoundToInt(item.itemValue * 0.25f * (j - i) / j) == 0) {
			return 1;
		}
		return Mathf.RoundToInt(item.itemValue * 0.25f * (j - i) / j);
	}

	/// <summary>
	/// Chooses the cursor in a fixed order. A press on a filled cell shows the grab hand. A raised
	/// player flag restores the default cursor and clears the flag. A drag shows the grab hand. A
	/// filled cell outside repair mode shows the open hand. Otherwise the cursor is left as it is.
	/// </summary>
	void SetCursor(InventoryCell cell, bool drag = false, bool click = false) {
		if (click && cell.item != null) {
			CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.grabHand;
			return;
		}
        if (player) {
            UnSetCursor();
            player = false;
            return;
        }
		if (drag) {
			CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.grabHand;
			return;
		}
		if (cell.item != null && !itemRepair) {
			CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.enableHand;
		}
	}
	/// <summary>
	/// The repair cursor stays while repair mode is on.
	/// </summary>
	void UnSetCursor() {
		if(!itemRepair)
			CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
	}
    bool DefaultCursorIsActive() {
        return CursorHandler.Instance.currentCursorTexture == CursorHandler.Instance.defaultCursor;
    }
    /// <summary>
    /// Gives each filled bag item a sortingWeight, then packs the items to the front ordered by
    /// weight, item level and name, descending and ascending on alternate presses. Every slot after
    /// the last item is set to a new empty BagItem.
    /// </summary>
    void SortItems() {
        List<BagItem> temp = new List<BagItem>();
        for (int i = 0; i < currentbag.items.Length; i++) {
            if (currentbag.items[i].item != null) {
                // Weights for the hero's first bag, from highest to lowest: Scroll of Return 111,
                // potions 110 to 100, food 99 to 80, sealed items 79 to 75, gear by quality 5 to 1
                // (74 down to 5), books 4 to 1. Items that match no case keep the weight they
                // already had.
                if (currentbag == Global.player.inventory[0]) {
                    if (currentbag.items[i].item is ScrollOfReturn) {
                        currentbag.items[i].item.sortingWeight = 111;
                    } else if (currentbag.items[i].item is Potion) {
                        // Health potions rank by name keyword (Perfect 110, Huge 109, Large 108,
                        // Medium 107, any other 106), above mana potions (105 to 101). Potions
                        // with another first effect get 100. Each potion needs at least one
                        // effect.
                        if ((currentbag.items[i].item as Potion).effects[0].type == BuffEffectType.Health) {
                            if((currentbag.items[i].item as Potion).itemName.Contains("Perfect")) {
                                currentbag.items[i].item.sortingWeight = 110;
                            } else if((currentbag.items[i].item as Potion).itemName.Contains("Huge")) {
                                currentbag.items[i].item.sortingWeight = 109;
                            } else if((currentbag.items[i].item as Potion).itemName.Contains("Large")) {
                                currentbag.items[i].item.sortingWeight = 108;
                            } else if((currentbag.items[i].item as Potion).itemName.Contains("Medium")) {
                                currentbag.items[i].item.sortingWeight = 107;
                            } else {
                                currentbag.items[i].item.sortingWeight = 106;
                            }
                        } else if ((currentbag.items[i].item as Potion).effects[0].type == BuffEffectType.Mana) {
                            if((currentbag.items[i].item as Potion).itemName.Contains("Perfect")) {
                                currentbag.items[i].item.sortingWeight = 105;
                            } else if((currentbag.items[i].item as Potion).itemName.Contains("Huge")) {
                                currentbag.items[i].item.sortingWeight = 104;
                            } else if((currentbag.items[i].item as Potion).itemName.Contains("Large")) {
                                currentbag.items[i].item.sortingWeight = 103;
                            } else if((currentbag.items[i].item as Potion).itemName.Contains("Medium")) {
                                currentbag.items[i].item.sortingWeight = 102;
                            } else {
                                currentbag.items[i].item.sortingWeight = 101;
                            }
                        } else {
                            currentbag.items[i].item.sortingWeight = 100;
                        }
                    } else if (currentbag.items[i].item is Food) {
                        if ((currentbag.items[i].item as Food).effects[0].type == BuffEffectType.Health) {
                            // Food ranks by exact itemValue in steps of 100, so health food at 900
                            // gets 99 and one valued 250 falls to 90. Mana food uses the same
                            // steps from 89 to 80.
                            if ((currentbag.items[i].item as Food).itemValue == 900) {
                                currentbag.items[i].item.sortingWeight = 99;
                            } else if ((currentbag.items[i].item as Food).itemValue == 800) {
                                currentbag.items[i].item.sortingWeight = 98;
                            } else if ((currentbag.items[i].item as Food).itemValue == 700) {
                                currentbag.items[i].item.sortingWeight = 97;
                            } else if ((currentbag.items[i].item as Food).itemValue == 600) {
                                currentbag.items[i].item.sortingWeight = 96;
                            } else if ((currentbag.items[i].item as Food).itemValue == 500) {
                                currentbag.items[i].item.sortingWeight = 95;
                            } else if ((currentbag.items[i].item as Food).itemValue == 400) {
                                currentbag.items[i].item.sortingWeight = 94;
                            } else if ((currentbag.items[i].item as Food).itemValue == 300) {
                                currentbag.items[i].item.sortingWeight = 93;
                            } else if ((currentbag.items[i].item as Food).itemValue == 200) {
                                currentbag.items[i].item.sortingWeight = 92;
                            } else if ((currentbag.items[i].item as Food).itemValue == 100) {
                                currentbag.items[i].item.sortingWeight = 91;
                            } else {
                                currentbag.items[i].item.sortingWeight = 90;
                            }
                        } else if ((currentbag.items[i].item as Food).effects[0].type == BuffEffectType.Mana) {
                            if ((currentbag.items[i].item as Food).itemValue == 900) {
                                currentbag.items[i].item.sortingWeight = 89;
                            } else if ((currentbag.items[i].item as Food).itemValue == 800) {
                                currentbag.items[i].item.sortingWeight = 88;
                            } else if ((currentbag.items[i].item as Food).itemValue == 700) {
                                currentbag.items[i].item.sortingWeight = 87;
                            } else if ((currentbag.items[i].item as Food).itemValue == 600) {
                                currentbag.items[i].item.sortingWeight = 86;
                            } else if ((currentbag.items[i].item as Food).itemValue == 500) {
                                currentbag.items[i].item.sortingWeight = 85;
                            } else if ((currentbag.items[i].item as Food).itemValue == 400) {
                                currentbag.items[i].item.sortingWeight = 84;
                            } else if ((currentbag.items[i].item as Food).itemValue == 300) {
                                currentbag.items[i].item.sortingWeight = 83;
                            } else if ((currentbag.items[i].item as Food).itemValue == 200) {
                                currentbag.items[i].item.sortingWeight = 82;
                            } else if ((currentbag.items[i].item as Food).itemValue == 100) {
                                currentbag.items[i].item.sortingWeight = 81;
                            } else {
                                currentbag.items[i].item.sortingWeight = 80;
                            }
                        }
                    } else if (currentbag.items[i].item is SealedItem) {
                        // Sealed items rank by quality, with 5 highest at 79 and 1 at 75.
                        if ((currentbag.items[i].item as SealedItem).quality == 5) {
                            currentbag.items[i].item.sortingWeight = 79;
                        } else if ((currentbag.items[i].item as SealedItem).quality == 4) {
                            currentbag.items[i].item.sortingWeight = 78;
                        } else if ((currentbag.items[i].item as SealedItem).quality == 3) {
                            currentbag.items[i].item.sortingWeight = 77;
                        } else if ((currentbag.items[i].item as SealedItem).quality == 2) {
                            currentbag.items[i].item.sortingWeight = 76;
                        } else if ((currentbag.items[i].item as SealedItem).quality == 1) {
                            currentbag.items[i].item.sortingWeight = 75;
                        } 
                    } else if (currentbag.items[i].item.qualitylevel == 5) {
                        // Each quality tier spans 14 weights in the type order bow, shuriken,
                        // staff, sword2, sword, axe, hammer, dagger, shield, helmet, armor,
                        // amulet, ring, gem. For example, a quality-4 helmet gets 51.
                        if (currentbag.items[i].item.itemType == ItemType.bow) {
                            currentbag.items[i].item.sortingWeight = 74;
                        } else if (currentbag.items[i].item.itemType == ItemType.shuriken) {
                            currentbag.items[i].item.sortingWeight = 73;
                        } else if (currentbag.items[i].item.itemType == ItemType.staff) {
                            currentbag.items[i].item.sortingWeight = 72;
                        } else if (currentbag.items[i].item.itemType == ItemType.sword2) {
                            currentbag.items[i].item.sortingWeight = 71;
                        } else if (currentbag.items[i].item.itemType == ItemType.sword) {
                            currentbag.items[i].item.sortingWeight = 70;
                        } else if (currentbag.items[i].item.itemType == ItemType.axe) {
                            currentbag.items[i].item.sortingWeight = 69;
                        } else if (currentbag.items[i].item.itemType == ItemType.hammer) {
                            currentbag.items[i].item.sortingWeight = 68;
                        } else if (currentbag.items[i].item.itemType == ItemType.dagger) {
                            currentbag.items[i].item.sortingWeight = 67;
                        } else if (currentbag.items[i].item.itemType == ItemType.shield) {
                            currentbag.items[i].item.sortingWeight = 66;
                        } else if (currentbag.items[i].item.itemType == ItemType.helmet) {
                            currentbag.items[i].item.sortingWeight = 65;
                        } else if (currentbag.items[i].item.itemType == ItemType.armor) {
                            currentbag.items[i].item.sortingWeight = 64;
                        } else if (currentbag.items[i].item.itemType == ItemType.amulet) {
                            currentbag.items[i].item.sortingWeight = 63;
                        } else if (currentbag.items[i].item.itemType == ItemType.ring) {
                            currentbag.items[i].item.sortingWeight = 62;
                        } else if (currentbag.items[i].item.itemType == ItemType.gem) {
                            currentbag.items[i].item.sortingWeight = 61;
                        }
                    } else if (currentbag.items[i].item.qualitylevel == 4) {
                        if (currentbag.items[i].item.itemType == ItemType.bow) {
                            currentbag.items[i].item.sortingWeight = 60;
                        } else if (currentbag.items[i].item.itemType == ItemType.shuriken) {
                            currentbag.items[i].item.sortingWeight = 59;
                        } else if (currentbag.items[i].item.itemType == ItemType.staff) {
                            currentbag.items[i].item.sortingWeight = 58;
                        } else if (currentbag.items[i].item.itemType == ItemType.sword2) {
                            currentbag.items[i].item.sortingWeight = 57;
                        } else if (currentbag.items[i].item.itemType == ItemType.sword) {
                            currentbag.items[i].item.sortingWeight = 56;
                        } else if (currentbag.items[i].item.itemType == ItemType.axe) {
                            currentbag.items[i].item.sortingWeight = 55;
                        } else if (currentbag.items[i].item.itemType == ItemType.hammer) {
                            currentbag.items[i].item.sortingWeight = 54;
                        } else if (currentbag.items[i].item.itemType == ItemType.dagger) {
                            currentbag.items[i].item.sortingWeight = 53;
                        } else if (currentbag.items[i].item.itemType == ItemType.shield) {
                            currentbag.items[i].item.sortingWeight = 52;
                        } else if (currentbag.items[i].item.itemType == ItemType.helmet) {
                            currentbag.items[i].item.sortingWeight = 51;
                        } else if (currentbag.items[i].item.itemType == ItemType.armor) {
                            currentbag.items[i].item.sortingWeight = 50;
                        } else if (currentbag.items[i].item.itemType == ItemType.amulet) {
                            currentbag.items[i].item.sortingWeight = 49;
                        } else if (currentbag.items[i].item.itemType == ItemType.ring) {
                            currentbag.items[i].item.sortingWeight = 48;
                        } else if (currentbag.items[i].item.itemType == ItemType.gem) {
                            currentbag.items[i].item.sortingWeight = 47;
                        }
                    } else if (currentbag.items[i].item.qualitylevel == 3) {
                        if (currentbag.items[i].item.itemType == ItemType.bow) {
                            currentbag.items[i].item.sortingWeight = 46;
                        } else if (currentbag.items[i].item.itemType == ItemType.shuriken) {
                            currentbag.items[i].item.sortingWeight = 45;
                        } else if (currentbag.items[i].item.itemType == ItemType.staff) {
                            currentbag.items[i].item.sortingWeight = 44;
                        } else if (currentbag.items[i].item.itemType == ItemType.sword2) {
                            currentbag.items[i].item.sortingWeight = 43;
                        } else if (currentbag.items[i].item.itemType == ItemType.sword) {
                            currentbag.items[i].item.sortingWeight = 42;
                        } else if (currentbag.items[i].item.itemType == ItemType.axe) {
                            currentbag.items[i].item.sortingWeight = 41;
                        } else if (currentbag.items[i].item.itemType == ItemType.hammer) {
                            currentbag.items[i].item.sortingWeight = 40;
                        } else if (currentbag.items[i].item.itemType == ItemType.dagger) {
                            currentbag.items[i].item.sortingWeight = 39;
                        } else if (currentbag.items[i].item.itemType == ItemType.shield) {
                            currentbag.items[i].item.sortingWeight = 38;
                        } else if (currentbag.items[i].item.itemType == ItemType.helmet) {
                            currentbag.items[i].item.sortingWeight = 37;
                        } else if (currentbag.items[i].item.itemType == ItemType.armor) {
                            currentbag.items[i].item.sortingWeight = 36;
                        } else if (currentbag.items[i].item.itemType == ItemType.amulet) {
                            currentbag.items[i].item.sortingWeight = 35;
                        } else if (currentbag.items[i].item.itemType == ItemType.ring) {
                            currentbag.items[i].item.sortingWeight = 34;
                        } else if (currentbag.items[i].item.itemType == ItemType.gem) {
                            currentbag.items[i].item.sortingWeight = 33;
                        }
                    } else if (currentbag.items[i].item.qualitylevel == 2) {
                        if (currentbag.items[i].item.itemType == ItemType.bow) {
                            currentbag.items[i].item.sortingWeight = 32;
                        } else if (currentbag.items[i].item.itemType == ItemType.shuriken) {
                            currentbag.items[i].item.sortingWeight = 31;
                        } else if (currentbag.items[i].item.itemType == ItemType.staff) {
                            currentbag.items[i].item.sortingWeight = 30;
                        } else if (currentbag.items[i].item.itemType == ItemType.sword2) {
                            currentbag.items[i].item.sortingWeight = 29;
                        } else if (currentbag.items[i].item.itemType == ItemType.sword) {
                            currentbag.items[i].item.sortingWeight = 28;
                        } else if (currentbag.items[i].item.itemType == ItemType.axe) {
                            currentbag.items[i].item.sortingWeight = 27;
                        } else if (currentbag.items[i].item.itemType == ItemType.hammer) {
                            currentbag.items[i].item.sortingWeight = 26;
                        } else if (currentbag.items[i].item.itemType == ItemType.dagger) {
                            currentbag.items[i].item.sortingWeight = 25;
                        } else if (currentbag.items[i].item.itemType == ItemType.shield) {
                            currentbag.items[i].item.sortingWeight = 24;
                        } else if (currentbag.items[i].item.itemType == ItemType.helmet) {
                            currentbag.items[i].item.sortingWeight = 23;
                        } else if (currentbag.items[i].item.itemType == ItemType.armor) {
                            currentbag.items[i].item.sortingWeight = 22;
                        } else if (currentbag.items[i].item.itemType == ItemType.amulet) {
                            currentbag.items[i].item.sortingWeight = 21;
                        } else if (currentbag.items[i].item.itemType == ItemType.ring) {
                            currentbag.items[i].item.sortingWeight = 20;
                        } else if (currentbag.items[i].item.itemType == ItemType.gem) {
                            currentbag.items[i].item.sortingWeight = 19;
                        }
                    } else if (currentbag.items[i].item.qualitylevel == 1) {
                        if (currentbag.items[i].item.itemType == ItemType.bow) {
                            currentbag.items[i].item.sortingWeight = 18;
                        } else if (currentbag.items[i].item.itemType == ItemType.shuriken) {
                            currentbag.items[i].item.sortingWeight = 17;
                        } else if (currentbag.items[i].item.itemType == ItemType.staff) {
                            currentbag.items[i].item.sortingWeight = 16;
                        } else if (currentbag.items[i].item.itemType == ItemType.sword2) {
                            currentbag.items[i].item.sortingWeight = 15;
                        } else if (currentbag.items[i].item.itemType == ItemType.sword) {
                            currentbag.items[i].item.sortingWeight = 14;
                        } else if (currentbag.items[i].item.itemType == ItemType.axe) {
                            currentbag.items[i].item.sortingWeight = 13;
                        } else if (currentbag.items[i].item.itemType == ItemType.hammer) {
                            currentbag.items[i].item.sortingWeight = 12;
                        } else if (currentbag.items[i].item.itemType == ItemType.dagger) {
                            currentbag.items[i].item.sortingWeight = 11;
                        } else if (currentbag.items[i].item.itemType == ItemType.shield) {
                            currentbag.items[i].item.sortingWeight = 10;
                        } else if (currentbag.items[i].item.itemType == ItemType.helmet) {
                            currentbag.items[i].item.sortingWeight = 9;
                        } else if (currentbag.items[i].item.itemType == ItemType.armor) {
                            currentbag.items[i].item.sortingWeight = 8;
                        } else if (currentbag.items[i].item.itemType == ItemType.amulet) {
                            currentbag.items[i].item.sortingWeight = 7;
                        } else if (currentbag.items[i].item.itemType == ItemType.ring) {
                            currentbag.items[i].item.sortingWeight = 6;
                        } else if (currentbag.items[i].item.itemType == ItemType.gem) {
                            currentbag.items[i].item.sortingWeight = 5;
                        }
                    } else if (currentbag.items[i].item is Book) {
                        // Books rank by experience: 20 gets 4, 15 gets 3, 10 gets 2, anything else
                        // 1.
                        if ((currentbag.items[i].item as Book).experience == 20) {
                            currentbag.items[i].item.sortingWeight = 4;
                        } else if ((currentbag.items[i].item as Book).experience == 15) {
                            currentbag.items[i].item.sortingWeight = 3;
                        } else if ((currentbag.items[i].item as Book).experience == 10) {
                            currentbag.items[i].item.sortingWeight = 2;
                        } else {
                            currentbag.items[i].item.sortingWeight = 1;
                        }
                    }
                } else if(currentbag.items[i].item is LegacyGem) {
                    // For bags other than the hero's first, legacy gems get 100. Consumable gems
                    // follow from 99 to 88 in the element order Air, Fire, Nature, Physical, Void,
                    // Water, with grade 2 above other grades of the same element.
                    currentbag.items[i].item.sortingWeight = 100;
                } else if(currentbag.items[i].item is ConsumableGem) {
                    if ((currentbag.items[i].item as ConsumableGem).elementType == ElementType.Air) {
                        if ((currentbag.items[i].item as ConsumableGem).grade == 2) {
                            currentbag.items[i].item.sortingWeight = 99;
                        } else {
                            currentbag.items[i].item.sortingWeight = 98;
                        }
                    } else if ((currentbag.items[i].item as ConsumableGem).elementType == ElementType.Fire) {
                        if ((currentbag.items[i].item as ConsumableGem).grade == 2) {
                            currentbag.items[i].item.sortingWeight = 97;
                        } else {
                            currentbag.items[i].item.sortingWeight = 96;
                        }
                    } else if ((currentbag.items[i].item as ConsumableGem).elementType == ElementType.Nature) {
                        if ((currentbag.items[i].item as ConsumableGem).grade == 2) {
                            currentbag.items[i].item.sortingWeight = 95;
                        } else {
                            currentbag.items[i].item.sortingWeight = 94;
                        }
                    } else if ((currentbag.items[i].item as ConsumableGem).elementType == ElementType.Physical) {
                        if ((currentbag.items[i].item as ConsumableGem).grade == 2) {
                            currentbag.items[i].item.sortingWeight = 93;
                        } else {
                            currentbag.items[i].item.sortingWeight = 92;
                        }
                    } else if ((currentbag.items[i].item as ConsumableGem).elementType == ElementType.Void) {
                        if ((currentbag.items[i].item as ConsumableGem).grade == 2) {
                            currentbag.items[i].item.sortingWeight = 91;
                        } else {
                            currentbag.items[i].item.sortingWeight = 90;
                        }
                    } else if ((currentbag.items[i].item as ConsumableGem).elementType == ElementType.Water) {
                        if ((currentbag.items[i].item as ConsumableGem).grade == 2) {
                            currentbag.items[i].item.sortingWeight = 89;
                        } else {
                            currentbag.items[i].item.sortingWeight = 88;
                        }
                    }
                }
                // Only filled slots are collected. The same BagItem objects are placed back in
                // their new order.
                temp.Add(currentbag.items[i]);
            }
        }
        if (sortDown) {
            // Descending order: highest weight first, then higher item level, then names in
            // reverse order, all among equal weights.
            temp = temp.OrderByDescending(i => i.item.sortingWeight).ThenByDescending(i => i.item.itemLevel).ThenByDescending(i => i.item.itemName).ToList();
            // Slots past the sorted items are replaced with new empty BagItems, so all gaps end up
            // at the end of the bag.
            for (int i = 0; i < currentbag.items.Length; i++) {
                if (i < temp.Count)
                    currentbag.items[i] = temp[i];
                else
                    currentbag.items[i] = new BagItem();
            }
            // After a descending sort the button switches to the "Up" sprite set, and after an
            // ascending sort to "Down", showing which way the next press sorts.
            sortDown = !sortDown;
            SpriteState tempState;
            var tempSprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Up disabled");
            tempState = new SpriteState();
            tempState.disabledSprite = tempSprite;
            tempSprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Up hover");
            tempState.highlightedSprite = tempSprite;
            tempSprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Up pressed");
            tempState.pressedSprite = tempSprite;
            sortingButton.spriteState = tempState;
            sortingButton.image.sprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Up normal");
        } else {
            // Ascending order: the same three keys, lowest first.
            temp = temp.OrderBy(i => i.item.sortingWeight).ThenBy(i => i.item.itemLevel).ThenBy(i => i.item.itemName).ToList();
            for (int i = 0; i < currentbag.items.Length; i++) {
                if (i < temp.Count)
                    currentbag.items[i] = temp[i];
                else
                    currentbag.items[i] = new BagItem();
            }
            sortDown = !sortDown;
            SpriteState tempState;
            var tempSprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Down disabled");
            tempState = new SpriteState();
            tempState.disabledSprite = tempSprite;
            tempSprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Down hover");
            tempState.highlightedSprite = tempSprite;
            tempSprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Down pressed");
            tempState.pressedSprite = tempSprite;
            sortingButton.spriteState = tempState;
            sortingButton.image.sprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Down normal");
        }
        // Redraws the cells from the reordered bag.
        UpdateItems();
    }
}
