/*
 * Runs a shared stash window with six tabs of 24 slots each, stored in savedItems and shown beside
 * the player's bag, where items move by drag and drop, double-click, right-click or a shift-press
 * split. Awake finds the UI pieces by object name, wires the buttons and per-cell event triggers,
 * loads the stash from the save and hides the window; EnableWindow reopens it and Exit closes it,
 * writing the cells back and, in the Tavern scene, saving the game. The two cell arrays are only
 * views: UpdateItems copies the current tab's row and the bag into them, and with reverseUpdate
 * copies them back, so a change that reaches neither savedItems nor the bag is lost on the next
 * forward refresh. Tabs 0 to 4 pair with bag 0 and tab 5 with bag 1, and sorting weights the two
 * groups differently. The item, sourceIndex and currentCell fields carry one pending move between
 * the click, drag and return methods.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

public class SharedStash : MonoBehaviour
{
    /// <summary>
    /// View cells for the current tab's 24 stash slots. Awake binds each one to the first child of
    /// a StashGrid slot, and UpdateItems fills them from savedItems[selectedTabIndex, j].
    /// </summary>
    public InventoryCell[] stashItems = new InventoryCell[24];
    /// <summary>
    /// View cells for the 24 slots of currentbag, bound in Awake to the children of PlayersGrid.
    /// OnDragEnd also measures the cell pitch from the first two of them, so their on-screen
    /// spacing sets how close a drop must land.
    /// </summary>
    InventoryCell[] playerItems = new InventoryCell[24];
    /// <summary>
    /// Tab toggles, placed by their names Tab1 to Tab6 so that index i is stash tab i.
    /// </summary>
    MyToggleButton[] tabs = new MyToggleButton[6];
    /// <summary>
    /// Character ribbons in the fixed order Mage, Archer, Paladin, Warlock, Rogue, Warrior,
    /// Summoner. EnableWindow and Exit index this array with the tavern's selected character index,
    /// so that index must follow the same order.
    /// </summary>
    MyToggleButton[] ribbons = new MyToggleButton[7];
    /// <summary>
    /// The stash contents. The first index is the tab (0 to 5) and the second the slot (0 to 23).
    /// SaveStash and LoadStash move this array to and from the save, and stashItems only mirrors
    /// one row of it.
    /// </summary>
    public BaseItem[,] savedItems = new BaseItem[6, 24];
    SqueezeButton purchaseBtn;
    Button exitBtn;
    Text money;
    Text cost;
    Canvas mainCanvas;
    GameObject purchableItem;
    GameObject stashGrid;
    /// <summary>
    /// Backing field of selectedTabIndex. A value of -1 means no tab has been chosen; the getter
    /// reads it as tab 0, and EnableWindow sets it so that the next assignment counts as a change.
    /// </summary>
    int _selectedTabIndex = -1;
    /// <summary>
    /// Gold price of each tab, by tab index. The panel shows it with the format ##,##0, so 50000
    /// reads 50,000 with the current culture's group separator.
    /// </summary>
    int[] stashCost = { 1000, 5000, 10000, 50000, 100000, 10000 };
    BoxCollider[] _colliders;
    TavernCharacters _tavernCharacters;
    /// <summary>
    /// Slot the pending item was taken from, in the tab row or in the bag depending on currentCell.
    /// ReturnItem puts the item back there when a move cannot finish.
    /// </summary>
    int sourceIndex;
    BaseItem returnItem;
    int returnIndex;
    /// <summary>
    /// Item in transit between a source slot and a target. OnClick, checkMouseDoubleClick,
    /// OnDragStart and OnDragEnd set it, and ReturnItem reads it and then clears it.
    /// </summary>
    BaseItem item;

    /// <summary>
    /// Finds every BoxCollider under this object on the first read and caches the array, so
    /// colliders added later are not included.
    /// </summary>
    public BoxCollider[] colliders
    {
        get
        {
            if (_colliders == null)
                _colliders = gameObject.GetComponentsInChildren<BoxCollider>();
            return _colliders;
        }
    }

    /// <summary>
    /// Looks up the scene's TavernCharacters on the first read, and again whenever the cached
    /// reference compares as null, which for a Unity object includes one that has been destroyed.
    /// </summary>
    public TavernCharacters tavernCharacters
    {
        get
        {
            if (_tavernCharacters == null)
                _tavernCharacters = FindObjectOfType<TavernCharacters>();
            return _tavernCharacters;
        }
        set
        {
            _tavernCharacters = value;
        }
    }

    /// <summary>
    /// Index of the shown stash tab. The getter never returns -1.
    /// </summary>
    public int selectedTabIndex
    {
        get
        {
            return _selectedTabIndex > -1 ? _selectedTabIndex : 0;
        }
        // Acts only on a real change: it stores the index and asks ToggleController to press that
        // tab's toggle. If the press raises the tab's listener, ChangeElementTab re-enters with
        // the same index, and this check stops it there.
        set
        {
            if (value != _selectedTabIndex)
            {
                _selectedTabIndex = value;
                ToggleController.inst.OnMouseDown(tabs[value], true);
            }
        }
    }

    /// <summary>
    /// Bag that pairs with the current tab: inventory 0 for tabs 0 to 4 and inventory 1 for tab 5.
    /// It is read fresh on every access, so moving between tab 4 and tab 5 also changes which bag
    /// the player grid shows.
    /// </summary>
    Bag currentbag
    {
        get
        {
            return SaveManager.inst.initialSave.GetPlayerData.inventory[selectedTabIndex < 5 ? 0 : 1];
        }
    }

    static SharedStash _instance;
    /// <summary>
    /// Returns the stored instance. If there is none, it finds one in the scene and keeps it across
    /// scene loads.
    /// </summary>
    public static SharedStash inst
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType<SharedStash>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    Sprite lockImage;
    Sprite moneyImage;
    bool[] _tabState;
    /// <summary>
    /// Which tabs have been bought, by tab index. When devTool is set, both the getter and the
    /// setter use devState instead, so test purchases stay out of the real flags. The real array is
    /// created with six false entries on the first read.
    /// </summary>
    public bool[] tabState
    {
        get
        {
            if (_tabState == null)
                _tabState = new bool[6];
            if (devTool)
                return devState;
            return _tabState;
        }

        set
        {
            if (devTool)
                devState = value;
            else
                _tabState = value;
        }
    }
    /// <summary>
    /// Cell whose clicks are being counted, or the source cell of the current drag. ReturnItem
    /// checks it to choose between the stash row and the bag.
    /// </summary>
    InventoryCell currentCell;
    /// <summary>
    /// Set by EnableWindow. Exit only saves the character and resets the ribbon while this is true,
    /// and it clears the flag only in the Tavern scene.
    /// </summary>
    bool isOpen;
    /// <summary>
    /// Clicks counted since the current double-click window opened. A count of exactly 2 when
    /// checkMouseDoubleClick runs means a transfer.
    /// </summary>
    int mouseClicks;
    bool mouseClicksStarted;
    /// <summary>
    /// Seconds after a first click within which a second click counts as a double click.
    /// checkMouseDoubleClick runs once after this delay.
    /// </summary>
    float mouseTimerLimit = 0.25f;
    float highlightTimer = 4f;
    /// <summary>
    /// True from BeginDrag to EndDrag. Update reads it so that Escape does not close the window
    /// during a drag.
    /// </summary>
    bool dragging;
    public bool wasActivated;
    public bool devTool;
    /// <summary>
    /// Tab flags used in place of the real ones while devTool is set.
    /// </summary>
    bool[] devState = new bool[6];
    /// <summary>
    /// Shift-held state kept by Update. A press on a cell while it is set also splits that cell's
    /// stack.
    /// </summary>
    bool shiftSelected;

    /// <summary>
    /// Tabs that are offered for purchase (coin icon) but not yet bought. At start only tab 0 and
    /// tab 5 are offered, and BuyTab then offers the next tab in sequence.
    /// </summary>
    bool[] activeTabs = { true, false, false, false, false, true};

    /// <summary>
    /// Scale of the window's second child, which EnableWindow animates back to each time the window
    /// opens.
    /// </summary>
    Vector3 defaultSize;
    /// <summary>
    /// True only while Awake runs. The Exit call at the end of Awake then reloads the cells instead
    /// of writing their not-yet-filled contents over the save.
    /// </summary>
    bool dontDoOnAwake;
    bool player;

    Button inventorySortingButton;
    Button stashSortingButton;

    /// <summary>
    /// Direction of each grid's next sort. The sort methods flip it after every press, so presses
    /// alternate between descending and ascending, starting with descending.
    /// </summary>
    bool sortInventoryDown = true;
    bool sortStashDown = true;

    public void Awake()
    {
        // Marks the Awake pass for Exit; the flag is cleared on the last line of this method.
        dontDoOnAwake = true;
        // Singleton set-up: the first instance keeps itself across scene loads, and a later one
        // schedules its own GameObject for destruction. Destroy takes effect at the end of the
        // frame and this method does not return there, so the set-up below still runs for that
        // copy.
        if (_instance == null)
        {
            _instance = this;

            DontDestroyOnLoad(this);
        }
        else if (this != _instance)
        {
            Destroy(gameObject);
        }

        // The window's Canvas is enabled here, while visibility itself is controlled through the
        // GameObject's active state.
        mainCanvas = GetComponent<Canvas>();
        mainCanvas.enabled = true;
        // Walks the active descendants and wires each one whose object name matches a case below.
        // Names are matched exactly, so renaming an object in the hierarchy drops its wiring
        // without any error.
        Transform[] transforms = GetComponentsInChildren<Transform>();
        for (int i = 0; i < transforms.Length; i++)
        {
            switch (transforms[i].name)
            {
                case "PlayersGrid":
                    // Each direct child of PlayersGrid becomes one bag view cell, in child order.
                    // The grid can have at most 24 children, the size of the array.
                    for (int j = 0; j < transforms[i].transform.childCount; j++)
                    {
                        InventoryCell cell = new InventoryCell();
                        cell.gameObject = transforms[i].GetChild(j).gameObject;
                        playerItems[j] = cell;
                    }
                    break;
                case "StashGrid":
                    // Stash slots hold the cell object one level deeper: the cell is the first
                    // child of each StashGrid child. The grid itself is kept so that a tab not yet
                    // bought can hide it.
                    stashGrid = transforms[i].gameObject;
                    for (int j = 0; j < transforms[i].transform.childCount; j++)
                    {
                        InventoryCell cell = new InventoryCell();
                        cell.gameObject = transforms[i].GetChild(j).transform.GetChild(0).gameObject;
                        stashItems[j] = cell;
                    }
                    break;
                case "Money":
                    money = transforms[i].GetComponentInChildren<Text>();
                    break;
                case "SharedStashRibbonGroup":
                    MyToggleButton[] childToggles = transforms[i].GetComponentsInChildren<MyToggleButton>();
                    // Places each ribbon by its exact name. The loop after this one reads all
                    // seven slots, so the group must contain all seven names.
                    for (int j = 0; j < childToggles.Length; j++)
                    {
                        if (childToggles[j].name == "Mage ribbon")
                            ribbons[0] = childToggles[j];
                        else if (childToggles[j].name == "Archer ribbon")
                            ribbons[1] = childToggles[j];
                        else if (childToggles[j].name == "Paladin ribbon")
                            ribbons[2] = childToggles[j];
                        else if (childToggles[j].name == "Warlock ribbon")
                            ribbons[3] = childToggles[j];
                        else if (childToggles[j].name == "Rogue ribbon")
                            ribbons[4] = childToggles[j];
                        else if (childToggles[j].name == "Warrior ribbon")
                            ribbons[5] = childToggles[j];
                        else if (childToggles[j].name == "Summoner ribbon")
                            ribbons[6] = childToggles[j];
                    }
                    // Any ribbon change reloads the cells and redraws the tabs, including the
                    // changes EnableWindow and Exit make through isOn.
                    for (int j = 0; j < ribbons.Length; j++)
                    {
                        ribbons[j].button.onValueChanged.AddListener( (bool a) =>
                        {
                            UpdateItems();
                            UpdateTabs();
                        });
                    }
                    break;
                case "Tab group":
                    MyToggleButton[] toggles = transforms[i].GetComponentsInChildren<MyToggleButton>();
                    for (int j = 0; j < toggles.Length; j++)
                    {
                        // Copy of j for the closures below, so that each listener keeps its own
                        // index. The index is the toggle's position in the group's child order,
                        // not the number in its name, so tab j and tabs[j] agree only when Tab1 to
                        // Tab6 appear in that order.
                        int tempIndex = j;
                        if (toggles[j].name == "Tab1")
                        {
                            tabs[0] = toggles[j];
                            tabs[0].button.onValueChanged.AddListener((bool a) =>
                            {
                                ChangeElementTab(tempIndex);
                            });
                        }
                        else if (toggles[j].name == "Tab2")
                        {
                            tabs[1] = toggles[j];
                            tabs[1].button.onValueChanged.AddListener((bool a) =>
                            {
                                ChangeElementTab(tempIndex);
                            });
                        }
                        else if (toggles[j].name == "Tab3")
                        {
                            tabs[2] = toggles[j];

                            tabs[2].button.onValueChanged.AddListener((bool a) =>
                            {
                                ChangeElementTab(tempIndex);
                            });
                        }
                        else if (toggles[j].name == "Tab4")
                        {
                            tabs[3] = toggles[j];

                            tabs[3].button.onValueChanged.AddListener((bool a) =>
                            {
                                ChangeElementTab(tempIndex);
                            });
                        }
                        else if (toggles[j].name == "Tab5")
                        {
                            tabs[4] = toggles[j];
                            tabs[4].button.onValueChanged.AddListener((bool a) =>
                            {
                                ChangeElementTab(tempIndex);
                            });
                        }
                        else if (toggles[j].name == "Tab6")
                        {
                            tabs[5] = toggles[j];
                            tabs[5].button.onValueChanged.AddListener((bool a) =>
                            {
                                ChangeElementTab(tempIndex);
                            });
                        }
                    }
                    break;
                case "Purchaseable":
                    {
                        // The purchase panel: CoinText shows the price and the SqueezeButton buys
                        // the tab. The panel's own Canvas is removed, and the panel stays hidden
                        // until a tab that is not bought is chosen.
                        purchableItem = transforms[i].gameObject;
                        Text[] texts = purchableItem.GetComponentsInChildren<Text>();
                        for (int j = 0; j < texts.Length; j++)
                        {
                            if (texts[j].name == "CoinText")
                            {
                                cost = texts[j].GetComponent<Text>();
                                break;
                            }
                        }
                        purchaseBtn = purchableItem.GetComponentInChildren<SqueezeButton>();
                        purchaseBtn.onClick.AddListener(() =>
                        {
                            BuyTab();
                            Global.uiSound.ButtonClick();
                        });
                        Destroy(purchableItem.GetComponent<Canvas>());
                        purchableItem.SetActive(false);
                        break;
                    }
                case "Exit":
                    {
                        exitBtn = transforms[i].GetComponent<Button>();
                        exitBtn.onClick.AddListener(() =>
                        {
                            Exit();
                            Global.uiSound.ButtonClick();
                        });
                        break;
                    }
                case "InventorySortingButton":
                    // The two sort buttons each sort one grid and flip that grid's direction;
                    // GetSortedItems also swaps the button's sprites to match.
                    inventorySortingButton = transforms[i].GetComponent<Button>();
                    inventorySortingButton.onClick.AddListener(() =>
                    {
                        SortInventoryItems();
                    });
                    break;
                case "StashSortingButton":
                    stashSortingButton = transforms[i].GetComponent<Button>();
                    stashSortingButton.onClick.AddListener(() =>
                    {
                        SortStashItems();
                    });
                    break;
                default:
                    break;
            }
        }
        // Gives every stash and bag cell the same set of triggers. Each closure captures its own
        // cell, so the handlers know which view cell was hit.
        List<InventoryCell> items = new List<InventoryCell>(stashItems);
        items.AddRange(playerItems);
        for (int i = 0; i < items.Count; i++)
        {
            EventTrigger evt = items[i].gameObject.GetComponent<EventTrigger>();
            if (evt == null)
                evt = items[i].gameObject.AddComponent<EventTrigger>();
            // Replaces any trigger entries the cell already had instead of adding to them.
            evt.triggers = new List<EventTrigger.Entry>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            InventoryCell cell = items[i];
            entry.eventID = EventTriggerType.Drag;
            // While the left button is held, keeps the dragged icon under the pointer.
            entry.callback.AddListener((eventData) =>
            {
                if (Input.GetMouseButton(0))
                {
                    OnDrag();
                    return;
                }
            });
            evt.triggers.Add(entry);
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.BeginDrag;
            // Only a left-button drag picks the item up, and the cursor then shows the grabbing
            // hand.
            entry.callback.AddListener((eventData) =>
            {

                if (Input.GetMouseButton(0))
                {
                    OnDragStart(cell);
                    SetCursor(cell, true);
                    return;                                       
                }
            });
            evt.triggers.Add(entry);
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.EndDrag;
            // Unity sends EndDrag to the object that received BeginDrag, so this cell is the
            // drag's source and not the drop target; OnDragEnd finds the target by position. The
            // drop is handled only when the left button was released in this frame.
            entry.callback.AddListener((eventData) =>
            {
                if (Input.GetMouseButtonUp(0))
                {
                    OnDragEnd(cell);
                    SetCursor(cell);
                    return;                                      
                }
            });
            evt.triggers.Add(entry);
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerEnter;
            // Hovering always shows the item tooltip. The cursor changes only when nothing is
            // being carried, so a drag keeps its grabbing hand.
            entry.callback.AddListener((eventData) =>
            {
                if (DragableObject.inst.data == null)
                {
                    SetCursor(cell);
                }
                Tooltip.inst.ShowTooltip(eventData as PointerEventData, cell);
                return;
            });
            evt.triggers.Add(entry);
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerExit;
            // Leaving a cell hides the tooltip, and it restores the default cursor only when
            // nothing is being carried.
            entry.callback.AddListener((eventData) =>
            {
                if (DragableObject.inst.data == null)
                {
                    UnSetCursor();
                }
                Tooltip.inst.HideTooltip();
                return;
            });
            evt.triggers.Add(entry);
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerDown;
            // Right press. An item that may move is sent across at once: mouseClicks is set to 1,
            // OnClick raises it to 2, and the delayed check then treats it as a double click. An
            // unidentified equipable item or a sealed item is opened instead. An empty cell also
            // takes the transfer branch.
            entry.callback.AddListener((eventData) =>
            {
                if (Input.GetMouseButtonDown(1))
                {
                    if ((!(cell.item is EquipableItem) || (cell.item as EquipableItem).isIdentified) && !(cell.item is SealedItem)) 
                    {
                        mouseClicks = 1;
                        OnClick(cell);
                    }
                    else
                        UnsealItem(cell);
                    // Reloads both grids right away, so an identified or unsealed item shows at
                    // once.
                    UpdateItems();
                }
                // With any button, the cursor becomes the grabbing hand and the tooltip is rebuilt
                // for the cell's current content, which the right-press action may just have
                // changed.
                SetCursor(cell, false, true);
                Tooltip.inst.HideTooltip();
                Tooltip.inst.ShowTooltip(eventData as PointerEventData, cell);
                return;
            });
            evt.triggers.Add(entry);
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerUp;
            // After a left release the cursor returns to this cell's hover form. After any other
            // release it is reset the same way, unless it is already the default.
            entry.callback.AddListener((eventData) =>
            {
                if (Input.GetMouseButtonUp(0))
                {
                    SetCursor(cell);
                    return;                   
                }
                if (!DefaultCursorIsActive())
                {
                    SetCursor(cell);
                }
            });
            evt.triggers.Add(entry);
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerDown;
            // A left press counts toward a double click. With shift held, a press of any button
            // also splits the stack in this cell, so a shift-click can both count and split.
            entry.callback.AddListener((eventData) =>
            {
                if (Input.GetMouseButtonDown(0))
                {
                    OnClick(cell);                    
                }
                if (shiftSelected)
                    Split(cell);
                return;                               
            });
            evt.triggers.Add(entry);
        }
        // Icons for tabs that are offered and tabs that are locked, drawn by UpdateTabs.
        moneyImage = Resources.Load<Sprite>("Sprites/CharacterScreen/Coin");
        lockImage = Resources.Load<Sprite>("Sprites/SharedStash/Lock icon");
        defaultSize = gameObject.transform.GetChild(1).gameObject.transform.localScale;

        // Reads the saved stash, then closes the window without sound. Exit runs while
        // dontDoOnAwake is still true, so it refreshes the cells from the save instead of writing
        // them back.
        LoadStash(SaveManager.inst.initialSave.stash);
        wasActivated = true;
        Exit(false);
        dontDoOnAwake = false;
    }

    void Start()
    {
        // Runs after Awake has loaded tabState, so the stash sort button starts in the right
        // state.
        UpdateStashButtonState();
    }

    void UpdateStashButtonState()
    {
        // The stash sort button is shown only on a tab that has been bought.
        stashSortingButton.gameObject.SetActive(tabState[selectedTabIndex]);
    }

    public void Update()
    {
        // Escape closes the window, but not during a drag, when an item is still held by the drag
        // carrier.
        if (Input.GetKeyUp(KeyCode.Escape) && !dragging)
        {
            Tooltip.inst.HideTooltip();
            Exit();
        }
        // Tracks either shift key. The press and release events keep the flag set only while a
        // shift key is down.
        if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift))
            shiftSelected = true;
        if (Input.GetKeyUp(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.RightShift))
            shiftSelected = false;
    }

    /// <summary>
    /// Splits a stackable consumable stack in half into the first empty slot of currentbag,
    /// whichever grid the clicked cell is in. A stack of 7 gives cutValue 7 / 2 = 3, so the new
    /// stack holds 3 and the original keeps 4. A stack of 1, a full bag or a non-stackable item is
    /// left alone.
    /// </summary>
    public void Split(InventoryCell cell)
    {
        if (!(cell.item is ConsumableItem) || !cell.item.stackable) 
            return;
        ConsumableItem consumable = cell.item as ConsumableItem;
        if (consumable.itemsInStack > 1 && currentbag.EmptySlotCount() >= 1)
        {
            for (int j = 0; j < currentbag.items.Length; j++)
            {
                if (currentbag.items[j].item == null)
                {
                    int cutValue = consumable.itemsInStack / 2;
                    // The new stack starts as Clone() of the source and then has its count set to
                    // cutValue, and the source loses the same amount. The grids are not refreshed
                    // here.
                    currentbag.items[j].item = consumable.Clone();
                    (currentbag.items[j].item as ConsumableItem).itemsInStack = cutValue;
                    consumable.itemsInStack -= cutValue;
                    if (consumable.itemsInStack <= 0)
                        consumable = null;
                    cell.item = consumable;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Switches the stash view to tabIndex. A bought tab shows its grid; any other tab shows the
    /// purchase panel with its price, and the buy button is enabled only when the gold covers it.
    /// Nothing happens before player data exists.
    /// </summary>
    public void ChangeElementTab(int tabIndex)
    {
        if (SaveManager.inst.initialSave.GetPlayerData == null)
            return;

        // Assigning through the property presses the tab's toggle when the index really changes.
        selectedTabIndex = tabIndex;
        if (tabState[selectedTabIndex])
        {
            stashGrid.SetActive(true);
            purchableItem.SetActive(false);
        }
        else
        {
            stashGrid.SetActive(false);
            purchableItem.SetActive(true);
            purchaseBtn.interactable = SaveManager.inst.initialSave.goldValue >= stashCost[selectedTabIndex];
            cost.text = stashCost[selectedTabIndex].ToString("##,##0");
        }
        // Reloads both grids from the model. This also swaps the bag between inventory 0 and 1
        // when crossing to or from tab 5.
        UpdateItems();
        UpdateStashButtonState();
    }

    /// <summary>
    /// Charges the current tab's price and marks the tab bought. It relies on the buy button being
    /// enabled only when the gold covers the price, as ChangeElementTab and UpdateTabs set it.
    /// </summary>
    void BuyTab()
    {
        Global.uiSound.TradingSound();
        SaveManager.inst.initialSave.goldValue -= stashCost[selectedTabIndex];
        money.text = SaveManager.inst.initialSave.goldValue.ToString("##,##0");
        // Buying one of tabs 0 to 3 offers the next tab for purchase, while buying tab 4 or 5 only
        // marks the tab itself. For example, buying tab 0 for 1000 gold makes tab 1 show the coin
        // icon, priced at 5000.
        if (tabs.Length - 1 != selectedTabIndex && tabs.Length - 2 != selectedTabIndex) 
            activeTabs[selectedTabIndex + 1] = true;
        else
            activeTabs[selectedTabIndex] = true;
        tabState[selectedTabIndex] = true;
        purchableItem.SetActive(false);
        stashGrid.SetActive(true);
        // Fills the stash cells from the new tab's row, so any items already stored in it appear.
        for (int j = 0; j < savedItems.GetLength(1); j++)
        {
            stashItems[j].item = savedItems[selectedTabIndex, j];
        }
        UpdateTabs();
        UpdateStashButtonState();
    }

    /// <summary>
    /// Redraws each tab from its two flags. A bought tab hides its icon, an offered tab shows a
    /// coin and is clickable, and any other tab shows a lock and is disabled. A bought tab keeps
    /// whatever interactable state it already had.
    /// </summary>
    public void UpdateTabs()
    {
        Image img = null;
        for (int i = 0; i < tabs.Length; i++)
        {
            img = tabs[i].gameObject.transform.GetChild(0).GetComponent<Image>();
            if (tabState[i])
                img.enabled = false;
            else if (tabState[i] || activeTabs[i])
            {
                img.sprite = moneyImage;
                img.enabled = true;
                tabs[i].button.interactable = true;
            }
            else
            {
                img.sprite = lockImage;
                img.enabled = true;
                tabs[i].button.interactable = false;
            }
        }
        // Then shows either the grid or the purchase panel for the current tab, and it recomputes
        // the buy button from the current gold, so gold spent elsewhere takes effect on the next
        // redraw.
        if (tabState[selectedTabIndex])
        {
            stashGrid.SetActive(true);
            purchableItem.SetActive(false);
        }
        else
        {
            stashGrid.SetActive(false);
            purchableItem.SetActive(true);
            cost.text = stashCost[selectedTabIndex].ToString("##,##0");
        }
        purchaseBtn.interactable = SaveManager.inst.initialSave.goldValue >= stashCost[selectedTabIndex];
    }

    /// <summary>
    /// Opens the window: it marks the shared stash as the active screen, plays the open animation
    /// and sound, restores the last tab, sets the ribbons and refreshes the grids.
    /// </summary>
    public void EnableWindow()
    {
        gameObject.SetActive(true);
        Global.activeScreen = ActiveScreenType.SharedStash;

        gameObject.transform.GetChild(1).gameObject.OpenWindowAnimation(defaultSize);
        Global.uiSound.OpenUISound();
        isOpen = true;
        // Remembers the last tab and sets the index to -1, so that the ChangeElementTab call below
        // counts as a change and presses the toggle again.
        int tempIndex = _selectedTabIndex;
        _selectedTabIndex = -1;
        // At first only bought tabs are clickable; UpdateTabs then enables the tabs that are
        // offered.
        for (int i = 0; i < tabState.Length; i++)
            tabs[i].button.interactable = tabState[i];
        UpdateTabs();
        // Reopens the last tab if it is still bought, and tab 0 otherwise.
        if (tempIndex != -1 && tabState[tempIndex])
            ChangeElementTab(tempIndex);
        else
            ChangeElementTab(0);

        // Enables every ribbon, then disables the ribbon of each captured character. The ribbon is
        // found by the character enum's name appearing in the ribbon object's name, and only the
        // first match is disabled.
        for (int i = 0; i < ribbons.Length; i++)
            ribbons[i].button.interactable = true;
        for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++)
        {
            if (SaveManager.inst.initialSave.players[i].characterStatus.Contains(CharacterStatus.Captured))
            {
                for (int j = 0; j < ribbons.Length; j++)
                {
                    if (ribbons[j].transform.name.Contains(SaveManager.inst.initialSave.players[i].characterEnum.ToString()))
                    {
                        ribbons[j].button.interactable = false;
                        break;
                    }
                }
            }
        }
        money.text = SaveManager.inst.initialSave.goldValue.ToString("##,##0");
        // Turning on the selected character's ribbon raises its listener, which reloads the items
        // and redraws the tabs.
        ribbons[tavernCharacters.selectedCharacterIndex].isOn = true;
        UpdateItems();
    }

    /// <summary>
    /// Hides the window and shows the character information window for the current player. Outside
    /// Awake it first writes the cells back into the save model, so the contents of both grids are
    /// kept.
    /// </summary>
    public void Exit(bool playsound = true)
    {
        gameObject.SetActive(false);
        CharacterInformationUIController.inst.ShowInformationWindow(Global.player);
        Global.activeScreen = ActiveScreenType.None;
        ToggleController.inst.DeselectAll();
        // During Awake the cells have not yet been filled, so a write-back would overwrite the
        // saved bag and the current tab's row with them; a forward load is done instead.
        if (dontDoOnAwake)
            UpdateItems();
        else
            UpdateItems(true);
        if (playsound)
            Global.uiSound.CloseUISound();
        // Only after an opening and only in the Tavern scene: stores the current character into
        // its save entry, makes sure a skills array exists, saves at once, turns the ribbon off
        // and clears the open state. In any other scene isOpen stays set.
        if (isOpen)
        {
            if (SceneManager.GetActiveScene().name == "Tavern")
            {
                for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++)
                {
                    // Matches the save entry by character type, and only the first match is
                    // replaced.
                    if (SaveManager.inst.initialSave.players[i].characterEnum == Global.player.type)
                    {
                        SaveManager.inst.initialSave.players[i] = Global.player.SaveCharacter();
                        // A saved character always leaves here with a skills array, seven empty
                        // slots if it had none.
                        if (SaveManager.inst.initialSave.players[i].skills == null)
                            SaveManager.inst.initialSave.players[i].skills = new BaseSkill[7];
                        SaveManager.inst.SaveGame(0f);
                        break;
                    }
                }
                ribbons[tavernCharacters.selectedCharacterIndex].isOn = false;
                isOpen = false;
                UnSetCursor();
                TutorialUI.inst.NextTutorial();
            }
        }        
    }

    /// <summary>
    /// Syncs the views with the model. In forward mode it copies the bag and the current tab's row
    /// into the cells; in reverse mode it copies the cells back into the bag and that row. Both
    /// modes then recompute the level flag and the durability frame of every cell. Nothing happens
    /// before player data exists.
    /// </summary>
    void UpdateItems(bool reverseUpdate = false)
    {
        if (SaveManager.inst.initialSave.GetPlayerData == null)
            return;
        // The gold label is refreshed on every sync, so buying a tab or any other gold change
        // shows here.
        money.text = SaveManager.inst.initialSave.goldValue.ToString("##,##0");
        if (!reverseUpdate)
        {
            for (int i = 0; i < playerItems.Length; i++)
            {
                playerItems[i].item = SaveManager.inst.initialSave.GetPlayerData.inventory[selectedTabIndex < 5 ? 0 : 1].items[i].item;
            }
            for (int j = 0; j < savedItems.GetLength(1); j++)
            {
                stashItems[j].item = savedItems[selectedTabIndex, j];
            }
        }
        else
        {
            // Reverse mode writes every one of the 24 cells, empty ones included, so a cell
            // cleared in the view clears its model slot too.
            for (int i = 0; i < playerItems.Length; i++)
            {
                SaveManager.inst.initialSave.GetPlayerData.inventory[selectedTabIndex < 5 ? 0 : 1].items[i].item = playerItems[i].item;
            }
            for (int j = 0; j < savedItems.GetLength(1); j++)
            {
                savedItems[selectedTabIndex, j] = stashItems[j].item;
            }
        }
        for (int i = 0; i < playerItems.Length; i++)
        {
            // Marks identified equipable items whose item level is above the player's level;
            // unidentified items never get the mark.
            playerItems[i].levelToBig = playerItems[i].item != null && playerItems[i].item is EquipableItem && (playerItems[i].item as EquipableItem).isIdentified && playerItems[i].item.itemLevel > Global.player.level;
            Image[] itemImages = playerItems[i].gameObject.GetComponentsInChildren<Image>();
            for (int j = 0; j < itemImages.Length; j++)
            {
                // Sets the first border image found on the cell. Durability 0 gets the broken
                // frame, below half gets the half-broken frame, and anything else hides the
                // border. The ratio uses integer math: 4 of 10 gives 400 / 10 = 40, which is below
                // 50, while 5 of 10 gives 50 and hides the border. Only images that have a sprite
                // and a name containing itemBorder count, and the scan stops at the first one.
                if (itemImages[j].sprite != null && itemImages[j].transform.name.Contains("itemBorder") && playerItems[i].item!=null && playerItems[i].item is EquipableItem && (playerItems[i].item as EquipableItem).durability.current == 0)
                {
                    itemImages[j].enabled = true;
                    itemImages[j].sprite = Inventory.inst.brokenFrame;
                    break;
                }
                else if (itemImages[j].sprite != null && itemImages[j].transform.name.Contains("itemBorder") && playerItems[i].item!=null && playerItems[i].item is EquipableItem && (playerItems[i].item as EquipableItem).durability.current * 100 / (playerItems[i].item as EquipableItem).durability.initial < 50)
                {
                    itemImages[j].enabled = true;
                    itemImages[j].sprite = Inventory.inst.brokenFrame50;
                    break;
                }
                else if (itemImages[j].sprite != null && itemImages[j].transform.name.Contains("itemBorder"))
                {
                    itemImages[j].enabled = false;
                    break;
                }
            }
        }
        // Same level flag and durability frame for the stash cells.
        for (int i = 0; i < stashItems.Length; i++)
        {
            stashItems[i].levelToBig = stashItems[i].item != null && stashItems[i].item is EquipableItem && (stashItems[i].item as EquipableItem).isIdentified && stashItems[i].item.itemLevel > Global.player.level;
            Image[] itemImages = stashItems[i].gameObject.GetComponentsInChildren<Image>();

            for (int j = 0; j < itemImages.Length; j++)
            {
                if (itemImages[j].sprite != null && itemImages[j].transform.name.Contains("itemBorder") && stashItems[i].item != null && stashItems[i].item is EquipableItem && (stashItems[i].item as EquipableItem).durability.current == 0)
                {
                    itemImages[j].enabled = true;
                    itemImages[j].sprite = Inventory.inst.brokenFrame;
                    break;
                }
                else if (itemImages[j].sprite != null && itemImages[j].transform.name.Contains("itemBorder") && stashItems[i].item != null && stashItems[i].item is EquipableItem && (stashItems[i].item as EquipableItem).durability.current * 100 / (stashItems[i].item as EquipableItem).durability.initial < 50)
                {
                    itemImages[j].enabled = true;
                    itemImages[j].sprite = Inventory.inst.brokenFrame50;
                    break;
                }
                else if (itemImages[j].sprite != null && itemImages[j].transform.name.Contains("itemBorder"))
                {
                    itemImages[j].enabled = false;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Picks up the item of the cell a left drag starts on.
    /// </summary>
    void OnDragStart(InventoryCell cell)
    {
        // dragging is set even on an empty cell. There DragableObject.data stays null, so OnDrag
        // and OnDragEnd ignore the gesture.
        dragging = true;
        if (cell.item != null)
        {
            // Puts the drag carrier under this window at a fixed scale of 2.8 and gives it a copy
            // of the cell's icon, the cell's first child. The carrier is placed at the pointer in
            // world space through the canvas camera and keeps its own z.
            DragableObject.inst.transform.SetParent(gameObject.transform);
            DragableObject.inst.transform.localScale = new Vector3(2.8f, 2.8f, 2.8f);
            GameObject parent = Instantiate(cell.gameObject.transform.GetChild(0).gameObject, new Vector3(1, 1, 1), Quaternion.identity) as GameObject;
            parent.transform.SetParent(DragableObject.inst.gameObject.transform);
            parent.transform.localScale = gameObject.transform.localScale;
            DragableObject.inst.transform.position = mainCanvas.worldCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, DragableObject.inst.transform.position.z));
            parent.transform.localPosition = Vector3.one;
            int index = 0;
            item = null;
            // Takes the item out of the model at once, from the tab row or from the bag, so the
            // slot reads as empty during the drag. index records the source slot for ReturnItem.
            if (stashItems.ContainsOne(cell))
            {
                for (int i = 0; i < stashItems.Length; i++)
                {
                    if (cell.Equals(stashItems[i]))
                    {
                        index = i;
                        item = savedItems[selectedTabIndex, i];
                        savedItems[selectedTabIndex, i] = null;
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < playerItems.Length;i++)
                {
                    if (cell.Equals(playerItems[i]))
                    {
                        item = currentbag.items[i].item;
                        currentbag.items[i].item = null;
                        index = i;
                        break;
                    }
                }
            }
            // The forward refresh redraws the source slot as empty before the carrier is shown.
            UpdateItems();
            // The carrier data is the icon copy, the item and the source index; OnDragEnd reads
            // entries 1 and 2, and a non-null data marks a drag in progress for the hover
            // handlers.
            DragableObject.inst.data = new object[] { parent, item, index };
            cell.item = null;
            // The carrier's own image is hidden, so only the icon copy shows under the pointer.
            DragableObject.inst.image.enabled = false;
            DragableObject.inst.gameObject.SetActive(true);                        
        }
    }

    /// <summary>
    /// Follows the pointer only while a picked-up item is being carried.
    /// </summary>
    void OnDrag()
    {
        if (DragableObject.inst.data != null)
        {
            DragableObject.inst.transform.position = mainCanvas.worldCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, DragableObject.inst.transform.position.z));            
        }
    }

    /// <summary>
    /// Puts an item into the current stash tab and reports whether all of it fit. On a tab not
    /// bought it returns false at once. A consumable first tops up matching stacks: a stack of 8
    /// with a max of 10 and 5 incoming becomes 10, and the remaining 3 carry on to the next match.
    /// Whatever is left goes as a clone into the first empty cell.
    /// </summary>
    bool AddItem(BaseItem item)
    {
        if (!tabState[selectedTabIndex])
            return false;
        // Matching uses the items' Equals. A stack that absorbs everything sets item to null and
        // ends the search.
        if (item is ConsumableItem)
        {
            for (int i = 0; i < stashItems.Length; i++)
            {
                if (stashItems[i].item != null && stashItems[i].item.Equals(item))
                {

                    ConsumableItem consumableItem = item as ConsumableItem;
                    ConsumableItem invItem = stashItems[i].item as ConsumableItem;
                    invItem.itemsInStack += consumableItem.itemsInStack;
                    // Over the cap, the incoming item keeps only the overflow and the loop moves
                    // on to the next matching stack.
                    if (invItem.itemsInStack > invItem.maxStack)
                    {
                        int diff = invItem.itemsInStack - invItem.maxStack;
                        consumableItem.itemsInStack = diff;
                        invItem.itemsInStack = invItem.maxStack;
                        UpdateItems();
                    }
                    else
                    {
                        item = null;
                        stashItems[i].item = invItem;
                        UpdateItems();
                        break;
                    }
                    stashItems[i].item = invItem;
                }
            }
        }
        // The first empty cell takes a clone of what is left. If no cell is empty, item stays as
        // it was and the method falls through to the checks at the end.
        for (int i = 0; i < stashItems.Length; i++)
        {
            if (stashItems[i].item == null && item!=null)
            {
                stashItems[i].item = item.Clone();

                // A potion placed this way also fills an empty action-bar potion slot, index 0 for
                // health and 1 for any other effect, and points both the bar and the player's
                // potion at the stash copy.
                if (item is Potion)
                {
                    int index = (item as ConsumableItem).consumableType == BuffEffectType.Health ? 0 : 1;

                    if (item != null && ActionBar.inst.potionButtons[index].potion == null)
                    {
                        ActionBar.inst.potionButtons[index].potion = Global.player.potions[index] = stashItems[i].item as Potion;
                    }
                }
                // Reverse refresh: the new stash cell contents and the bag cells are written into
                // savedItems and currentbag.
                UpdateItems(true);
                return true;
            }
        }
        // Reached only when no cell was empty. The result is true if stacking absorbed the whole
        // item.
        if (item == null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts clicks toward a double click. The first click records currentCell and schedules
    /// checkMouseDoubleClick after mouseTimerLimit seconds. Later clicks inside that window only
    /// raise the count, even on another cell, because currentCell stays the first one.
    /// </summary>
    void OnClick(InventoryCell cell)
    {
        item = cell.item;

        if (item == cell.item)
        {
            mouseClicks += 1;
            if (mouseClicksStarted)
                return;
            currentCell = cell;
            mouseClicksStarted = true;
            // Invoke calls the method by its name, so renaming checkMouseDoubleClick breaks
            // double-clicking without a compile error.
            Invoke("checkMouseDoubleClick", mouseTimerLimit);
        }
    }

    /// <summary>
    /// Runs once per click window. With exactly two clicks it moves currentCell's item across: from
    /// the bag into the stash through AddItem, or from the stash into the player's inventory
    /// through AddItemToInventory. ReturnItem puts the item back when the target refuses it. One
    /// click, or three or more, moves nothing, and in every case the counters reset and all views
    /// refresh.
    /// </summary>
    void checkMouseDoubleClick()
    {
        bool isShared = false;
        bool isOneClick = false;
        sourceIndex = 0;
        item = currentCell.item;
        if (mouseClicks == 2)
        {
            // isOneClick is set when the cell is a bag cell. The view cell and the bag slot are
            // both emptied first, so the item exists only in the field while AddItem runs.
            for (int i = 0; i < playerItems.Length; i++)
            {
                if (playerItems[i] == currentCell)
                {
                    playerItems[i].item = null;
                    currentbag.items[i].item = null;
                    sourceIndex = i;
                    isOneClick = true;
                    break;
                }
            }
            if (isOneClick)
            {
                if (!AddItem(item) && item != null)
                    ReturnItem();
            }
            else
            {
                // From the stash, the model slot is emptied before the inventory call, so a
                // successful move leaves no copy in the tab.
                for (int i = 0; i < stashItems.Length; i++)
                {
                    if (stashItems[i] == currentCell)
                    {
                        savedItems[selectedTabIndex, i] = null;
                        sourceIndex = i;
                        break;
                    }
                }
                if (!Global.player.AddItemToInventory(item, false, false) && item != null)
                    ReturnItem();
            }
        }        
        // Resetting here lets the next click open a new window.
        mouseClicksStarted = false;
        mouseClicks = 0;
        Inventory.inst.UpdateInventory(true, true, true);
        UpdateItems();
        UpdateTabs();
        item = null;
    }

    /// <summary>
    /// Puts the pending item back where it came from, at sourceIndex: in the current tab's row when
    /// currentCell is a stash cell, and in the bag otherwise. It then clears the pending state and
    /// refreshes the grids.
    /// </summary>
    void ReturnItem()
    {
        // The choice follows the cell where the move began, so the current tab must still be the
        // source tab when this runs.
        if (stashItems.ContainsOne(currentCell))
        {
            if (item != null)
                savedItems[selectedTabIndex, sourceIndex] = item;
            else if (returnItem != null)
                savedItems[selectedTabIndex, returnIndex] = returnItem;
        }
        else
        {
            if (item != null)
                currentbag.items[sourceIndex].item = item;
            else if (returnItem != null)
                currentbag.items[returnIndex].item = returnItem;
        }
        returnIndex = 0;
        item = returnItem = null;
        UpdateItems();
    }

    /// <summary>
    /// Packs the tab flags, the offered-tab flags and the slot contents into a new container for
    /// the save.
    /// </summary>
    public SharedStashContainer SaveStash()
    {
        return new SharedStashContainer(tabState, activeTabs, savedItems);
    }

    /// <summary>
    /// Restores the stash from a save. With no container, every tab is not bought and only tabs 0
    /// and 5 are offered, while savedItems is left unchanged. Otherwise the flags are taken from
    /// the container and every slot is copied from its jagged [tab][slot] array, which must hold at
    /// least 6 rows of 24.
    /// </summary>
    public void LoadStash(SharedStashContainer stash)
    {
        if (stash == null)
        {
            tabState[0] = false;
            tabState[1] = false;
            tabState[2] = false;
            tabState[3] = false;
            tabState[4] = false;
            tabState[5] = false;

            activeTabs = new bool[] { true, false, false, false, false, true };
        }
        else
        {
            // Goes through the tabState setter, so with devTool set the loaded flags land in
            // devState.
            tabState = stash.tabStates;
            activeTabs = stash.activeTabs;
            for (int i = 0; i < savedItems.GetLength(0); i++)
            {
                for (int j = 0; j < savedItems.GetLength(1); j++)
                {
                    savedItems[i, j] = stash.savedItems[i][j];
                }
            }
        }
    }

    /// <summary>
    /// Merges two stacks of the same consumable type that are Equal, working through ref, and
    /// returns false for anything else. If either stack is full, the counts are swapped: 4 dragged
    /// onto a full stack of 10 leaves 4 on the target and brings 10 back. Otherwise item2 takes all
    /// it can: 7 onto 8 with a max of 10 makes item2 10 and item1 5, while 3 onto 4 makes item2 7
    /// and sets item1 to null.
    /// </summary>
    public bool Combineitems(ref BaseItem item1, ref BaseItem item2)
    {
        if (item1 != null && item2 != null && item1.Inherits<ConsumableItem>() && item2.Inherits<ConsumableItem>() && item1.GetType() == item2.GetType() && item1.Equals(item2))
        {
            ConsumableItem c = item1 as ConsumableItem;
            ConsumableItem d = item2 as ConsumableItem;
            if (c.itemsInStack == c.maxStack || d.itemsInStack == d.maxStack)
            {
                int a = c.itemsInStack;
                c.itemsInStack = d.itemsInStack;
                d.itemsInStack = a;
                return true;
            }
            d.itemsInStack += c.itemsInStack;
            if (d.itemsInStack > d.maxStack)
            {
                int a = d.itemsInStack - d.maxStack;
                c.itemsInStack = a;
                d.itemsInStack = d.maxStack;
            }
            else
            {
                // A null item1 tells the caller that nothing is left to put back.
                item1 = null;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Marks all six tabs bought and fills every row with generated test items, overwriting the
    /// slots; the grids are not refreshed. With devTool set, the flags land in devState.
    /// </summary>
    public void DevTool()
    {
        tabState[0] = true;
        tabState[1] = true;
        tabState[2] = true;
        tabState[3] = true;
        tabState[4] = true;
        tabState[5] = true;

        savedItems[0, 0] = Global.itemGenerator.GenerateWeapon(ItemType.sword2, ItemMaterialType.Bronze, 2, -1);
        savedItems[0, 1] = Global.itemGenerator.GenerateWeapon(ItemType.sword, ItemMaterialType.Bronze, 2, -1);
        savedItems[0, 2] = Global.itemGenerator.GenerateWeapon(ItemType.axe, ItemMaterialType.Bronze, 2, -1);
        savedItems[0, 3] = Global.itemGenerator.GenerateWeapon(ItemType.bow, ItemMaterialType.Bronze, 2, -1);
        savedItems[0, 4] = Global.itemGenerator.GenerateWeapon(ItemType.dagger, ItemMaterialType.Bronze, 2, -1);
        savedItems[0, 5] = Global.itemGenerator.GenerateWeapon(ItemType.hammer, ItemMaterialType.Bronze, 2, -1);
        savedItems[0, 6] = Global.itemGenerator.GenerateWeapon(ItemType.shuriken, ItemMaterialType.Bronze, 2, -1);
        savedItems[0, 7] = Global.itemGenerator.GenerateWeapon(ItemType.staff, ItemMaterialType.Bronze, 2, -1);
        savedItems[0, 8] = Global.itemGenerator.GenerateWeapon(ItemType.sword2, ItemMaterialType.Iron, 2, -1);
        savedItems[0, 9] = Global.itemGenerator.GenerateWeapon(ItemType.sword, ItemMaterialType.Iron, 2, -1);
        savedItems[0, 10] = Global.itemGenerator.GenerateWeapon(ItemType.axe, ItemMaterialType.Iron, 2, -1);
        savedItems[0, 11] = Global.itemGenerator.GenerateWeapon(ItemType.bow, ItemMaterialType.Iron, 2, -1);
        savedItems[0, 12] = Global.itemGenerator.GenerateWeapon(ItemType.dagger, ItemMaterialType.Iron, 2, -1);
        savedItems[0, 13] = Global.itemGenerator.GenerateWeapon(ItemType.hammer, ItemMaterialType.Iron, 2, -1);
        savedItems[0, 14] = Global.itemGenerator.GenerateWeapon(ItemType.shuriken, ItemMaterialType.Iron, 2, -1);
        savedItems[0, 15] = Global.itemGenerator.GenerateWeapon(ItemType.staff, ItemMaterialType.Iron, 2, -1);
        savedItems[0, 16] = Global.itemGenerator.GenerateWeapon(ItemType.sword2, ItemMaterialType.Obsidian, 2, -1);
        savedItems[0, 17] = Global.itemGenerator.GenerateWeapon(ItemType.sword, ItemMaterialType.Obsidian, 2, -1);
        savedItems[0, 18] = Global.itemGenerator.GenerateWeapon(ItemType.axe, ItemMaterialType.Obsidian, 2, -1);
        savedItems[0, 19] = Global.itemGenerator.GenerateWeapon(ItemType.bow, ItemMaterialType.Obsidian, 2, -1);
        savedItems[0, 20] = Global.itemGenerator.GenerateWeapon(ItemType.dagger, ItemMaterialType.Obsidian, 2, -1);
        savedItems[0, 21] = Global.itemGenerator.GenerateWeapon(ItemType.hammer, ItemMaterialType.Obsidian, 2, -1);
        savedItems[0, 22] = Global.itemGenerator.GenerateWeapon(ItemType.shuriken, ItemMaterialType.Obsidian, 2, -1);
        savedItems[0, 23] = Global.itemGenerator.GenerateWeapon(ItemType.staff, ItemMaterialType.Obsidian, 2, -1);
        savedItems[1, 0] = Global.itemGenerator.GenerateArmor(1, 2, ItemMaterialType.Adamantite);
        savedItems[1, 1] = Global.itemGenerator.GenerateArmor(1, 2, ItemMaterialType.Bronze);
        savedItems[1, 2] = Global.itemGenerator.GenerateArmor(1, 2, ItemMaterialType.Cloth);
        savedItems[1, 3] = Global.itemGenerator.GenerateArmor(1, 2, ItemMaterialType.Dragonhide);
        savedItems[1, 4] = Global.itemGenerator.GenerateArmor(1, 2, ItemMaterialType.Iron);
        savedItems[1, 5] = Global.itemGenerator.GenerateArmor(1, 2, ItemMaterialType.Leather);
        savedItems[1, 6] = Global.itemGenerator.GenerateArmor(1, 2, ItemMaterialType.Steel);
        savedItems[1, 7] = Global.itemGenerator.GenerateShield(1, 2, ItemMaterialType.Adamantite);
        savedItems[1, 8] = Global.itemGenerator.GenerateShield(1, 2, ItemMaterialType.Bronze);
        savedItems[1, 9] = Global.itemGenerator.GenerateShield(1, 2, ItemMaterialType.Dragonhide);
        savedItems[1, 10] = Global.itemGenerator.GenerateShield(1, 2, ItemMaterialType.Iron);
        savedItems[1, 11] = Global.itemGenerator.GenerateShield(1, 2, ItemMaterialType.Wooden);
        savedItems[1, 12] = Global.itemGenerator.GenerateShield(1, 2, ItemMaterialType.Steel);
        savedItems[1, 13] = Global.itemGenerator.GenerateGem(ElementType.Air, 2, 1, 0);
        savedItems[1, 14] = Global.itemGenerator.GenerateGem(ElementType.Air, 2, 2, 1);
        savedItems[1, 15] = Global.itemGenerator.GenerateGem(ElementType.Fire, 2, 1, 2);
        savedItems[1, 16] = Global.itemGenerator.GenerateGem(ElementType.Fire, 2, 2, 3);
        savedItems[1, 17] = Global.itemGenerator.GenerateGem(ElementType.Nature, 2, 1, 4);
        savedItems[1, 18] = Global.itemGenerator.GenerateGem(ElementType.Nature, 2, 2, 5);
        savedItems[1, 19] = Global.itemGenerator.GenerateGem(ElementType.Void, 2, 1, 6);
        savedItems[1, 20] = Global.itemGenerator.GenerateGem(ElementType.Void, 2, 2, 7);
        savedItems[1, 21] = Global.itemGenerator.GenerateGem(ElementType.Water, 2, 1, 8);
        savedItems[1, 22] = Global.itemGenerator.GenerateGem(ElementType.Water, 2, 2, 9);
        savedItems[1, 23] = Global.itemGenerator.GenerateArmor(45, 5, ItemMaterialType.Adamantite);
        savedItems[2, 0] = Global.itemGenerator.GenerateAmulet(1, 2, ItemMaterialType.Adamantite);
        savedItems[2, 1] = Global.itemGenerator.GenerateAmulet(1, 2, ItemMaterialType.Bone);
        savedItems[2, 2] = Global.itemGenerator.GenerateAmulet(1, 2, ItemMaterialType.Bronze);
        savedItems[2, 3] = Global.itemGenerator.GenerateAmulet(1, 2, ItemMaterialType.Peridot);
        savedItems[2, 4] = Global.itemGenerator.GenerateAmulet(1, 2, ItemMaterialType.Gold);
        savedItems[2, 5] = Global.itemGenerator.GenerateAmulet(1, 2, ItemMaterialType.Iron);
        savedItems[2, 6] = Global.itemGenerator.GenerateAmulet(1, 2, ItemMaterialType.Obsidian);
        savedItems[2, 7] = Global.itemGenerator.GenerateAmulet(1, 2, ItemMaterialType.Platinum);
        savedItems[2, 8] = Global.itemGenerator.GenerateAmulet(1, 2, ItemMaterialType.Silver);
        savedItems[2, 9] = Global.itemGenerator.GenerateAmulet(1, 2, ItemMaterialType.Steel);
        savedItems[2, 10] = Global.itemGenerator.GenerateRing(1, 2, ItemMaterialType.Adamantite);
        savedItems[2, 11] = Global.itemGenerator.GenerateRing(1, 2, ItemMaterialType.Bone);
        savedItems[2, 12] = Global.itemGenerator.GenerateRing(1, 2, ItemMaterialType.Bronze);
        savedItems[2, 13] = Global.itemGenerator.GenerateRing(1, 2, ItemMaterialType.Peridot);
        savedItems[2, 14] = Global.itemGenerator.GenerateRing(1, 2, ItemMaterialType.Gold);
        savedItems[2, 15] = Global.itemGenerator.GenerateRing(1, 2, ItemMaterialType.Iron);
        savedItems[2, 16] = Global.itemGenerator.GenerateRing(1, 2, ItemMaterialType.Obsidian);
        savedItems[2, 17] = Global.itemGenerator.GenerateRing(1, 2, ItemMaterialType.Platinum);
        savedItems[2, 18] = Global.itemGenerator.GenerateRing(1, 2, ItemMaterialType.Silver);
        savedItems[2, 19] = Global.itemGenerator.GenerateRing(1, 2, ItemMaterialType.Steel);
        savedItems[2, 20] = Global.itemGenerator.GenerateHemlet(1, 2, ItemMaterialType.Leather);
        savedItems[2, 21] = Global.itemGenerator.GenerateHemlet(1, 2, ItemMaterialType.Steel);
        // After this row is filled, slots 10 to 14 are set to durability 0 and slot 9 to 2, so
        // UpdateItems draws broken frames on them.
        savedItems[3, 0] = Global.itemGenerator.GenerateWeapon(ItemType.sword2, ItemMaterialType.Steel, 2, -1);
        savedItems[3, 1] = Global.itemGenerator.GenerateWeapon(ItemType.sword, ItemMaterialType.Steel, 2, -1);
        savedItems[3, 2] = Global.itemGenerator.GenerateWeapon(ItemType.axe, ItemMaterialType.Steel, 2, -1);
        savedItems[3, 3] = Global.itemGenerator.GenerateWeapon(ItemType.bow, ItemMaterialType.Steel, 2, -1);
        savedItems[3, 4] = Global.itemGenerator.GenerateWeapon(ItemType.dagger, ItemMaterialType.Steel, 2, -1);
        savedItems[3, 5] = Global.itemGenerator.GenerateWeapon(ItemType.hammer, ItemMaterialType.Steel, 2, -1);
        savedItems[3, 6] = Global.itemGenerator.GenerateWeapon(ItemType.shuriken, ItemMaterialType.Steel, 2, -1);
        savedItems[3, 7] = Global.itemGenerator.GenerateWeapon(ItemType.staff, ItemMaterialType.Steel, 2, -1);
        savedItems[3, 8] = Global.itemGenerator.GenerateWeapon(ItemType.axe, ItemMaterialType.Adamantite, 3, -1);
        savedItems[3, 9] = Global.itemGenerator.GenerateWeapon(ItemType.hammer, ItemMaterialType.Adamantite, 3, -1);
        savedItems[3, 10] = Global.itemGenerator.GenerateWeapon(ItemType.hammer, ItemMaterialType.Adamantite, 3, -1);
        savedItems[3, 11] = Global.itemGenerator.GenerateShield(1, 2, ItemMaterialType.Steel);
        savedItems[3, 12] = Global.itemGenerator.GenerateWeapon(ItemType.sword2, ItemMaterialType.Adamantite, 3, -1);
        savedItems[3, 13] = Global.itemGenerator.GenerateWeapon(ItemType.shuriken, ItemMaterialType.Adamantite, 3, -1);
        savedItems[3, 14] = Global.itemGenerator.GenerateArmor(45, 5, ItemMaterialType.Adamantite);
        savedItems[3, 15] = Global.itemGenerator.GenerateHemlet(1, 2, ItemMaterialType.Leather);
        savedItems[3, 16] = Global.itemGenerator.GenerateWeapon(ItemType.bow, ItemMaterialType.Adamantite, 2, -1);
        savedItems[3, 17] = Global.itemGenerator.GenerateWeapon(ItemType.staff, ItemMaterialType.Adamantite, 2, -1);
        savedItems[3, 18] = Global.itemGenerator.GenerateWeapon(ItemType.dagger, ItemMaterialType.Adamantite, 2, -1);
        savedItems[3, 19] = Global.itemGenerator.GenerateWeapon(ItemType.shuriken, ItemMaterialType.Adamantite, 3, -1);
        savedItems[3, 20] = Global.itemGenerator.GenerateWeapon(ItemType.sword, ItemMaterialType.Adamantite, 3, -1);
        savedItems[3, 21] = Global.itemGenerator.GenerateWeapon(ItemType.sword2, ItemMaterialType.Adamantite, 3, -1);
        savedItems[3, 22] = Global.itemGenerator.GenerateHemlet(1, 2, ItemMaterialType.Bronze);
        (savedItems[3, 9] as EquipableItem).durability.current = 2;
        (savedItems[3, 10] as EquipableItem).durability.current = 0;
        (savedItems[3, 11] as EquipableItem).durability.current = 0;
        (savedItems[3, 12] as EquipableItem).durability.current = 0;
        (savedItems[3, 13] as EquipableItem).durability.current = 0;
        (savedItems[3, 14] as EquipableItem).durability.current = 0;
        savedItems[4, 0] = Global.itemGenerator.GeneratePotion(BuffEffectType.Health, 1, 1);
        savedItems[4, 1] = Global.itemGenerator.GeneratePotion(BuffEffectType.Health, 1, 2);
        savedItems[4, 2] = Global.itemGenerator.GeneratePotion(BuffEffectType.Health, 1, 3);
        savedItems[4, 3] = Global.itemGenerator.GeneratePotion(BuffEffectType.Health, 1, 4);
        savedItems[4, 4] = Global.itemGenerator.GeneratePotion(BuffEffectType.Health, 1, 5);
        savedItems[4, 5] = Global.itemGenerator.GeneratePotion(BuffEffectType.Mana, 1, 1);
        savedItems[4, 6] = Global.itemGenerator.GeneratePotion(BuffEffectType.Mana, 1, 2);
        savedItems[4, 7] = Global.itemGenerator.GeneratePotion(BuffEffectType.Mana, 1, 3);
        savedItems[4, 8] = Global.itemGenerator.GeneratePotion(BuffEffectType.Mana, 1, 4);
        savedItems[4, 9] = Global.itemGenerator.GeneratePotion(BuffEffectType.Mana, 1, 5);
        savedItems[4, 10] = Global.itemGenerator.GenerateFood(BuffEffectType.Health, 1, 1);
        savedItems[4, 11] = Global.itemGenerator.GenerateFood(BuffEffectType.Health, 1, 2);
        savedItems[4, 12] = Global.itemGenerator.GenerateFood(BuffEffectType.Health, 1, 3);
        savedItems[4, 13] = Global.itemGenerator.GenerateFood(BuffEffectType.Health, 1, 4);
        savedItems[4, 14] = Global.itemGenerator.GenerateFood(BuffEffectType.Health, 1, 5);
        savedItems[4, 15] = Global.itemGenerator.GenerateFood(BuffEffectType.Mana, 1, 1);
        savedItems[4, 16] = Global.itemGenerator.GenerateFood(BuffEffectType.Mana, 1, 2);
        savedItems[4, 17] = Global.itemGenerator.GenerateFood(BuffEffectType.Mana, 1, 3);
        savedItems[4, 18] = Global.itemGenerator.GenerateFood(BuffEffectType.Mana, 1, 4);
        savedItems[4, 19] = Global.itemGenerator.GenerateFood(BuffEffectType.Mana, 1, 5);
        savedItems[4, 20] = Global.itemGenerator.GenerateHemlet(1, 2, ItemMaterialType.Adamantite);
        savedItems[4, 21] = Global.itemGenerator.GenerateHemlet(1, 2, ItemMaterialType.Cloth);
        savedItems[4, 22] = Global.itemGenerator.GenerateHemlet(1, 2, ItemMaterialType.Dragonhide);
        savedItems[4, 23] = Global.itemGenerator.GenerateHemlet(1, 2, ItemMaterialType.Iron);
        // Tab 5 gets consumable gems and one LegacyGem, the kinds the gem sort weights rank.
        savedItems[5, 0] = Global.itemGenerator.GenerateConsumableGem(ElementType.Physical, 1, 100);
        savedItems[5, 1] = Global.itemGenerator.GenerateConsumableGem(ElementType.Physical, 1, 100);
        savedItems[5, 2] = Global.itemGenerator.GenerateConsumableGem(ElementType.Physical, 2, 100);
        savedItems[5, 3] = Global.itemGenerator.GenerateConsumableGem(ElementType.Physical, 2, 100);
        savedItems[5, 4] = Global.itemGenerator.GenerateConsumableGem(ElementType.Air, 1, 100);
        savedItems[5, 5] = Global.itemGenerator.GenerateConsumableGem(ElementType.Air, 1, 100);
        savedItems[5, 6] = Global.itemGenerator.GenerateConsumableGem(ElementType.Air, 2, 100);
        savedItems[5, 7] = Global.itemGenerator.GenerateConsumableGem(ElementType.Air, 2, 100);
        savedItems[5, 8] = Global.itemGenerator.GenerateConsumableGem(ElementType.Fire, 1, 100);
        savedItems[5, 9] = Global.itemGenerator.GenerateConsumableGem(ElementType.Fire, 1, 100);
        savedItems[5, 10] = Global.itemGenerator.GenerateConsumableGem(ElementType.Fire, 2, 100);
        savedItems[5, 11] = Global.itemGenerator.GenerateConsumableGem(ElementType.Fire, 2, 100);
        savedItems[5, 12] = Global.itemGenerator.GenerateConsumableGem(ElementType.Nature, 1, 100);
        savedItems[5, 13] = Global.itemGenerator.GenerateConsumableGem(ElementType.Nature, 1, 100);
        savedItems[5, 14] = Global.itemGenerator.GenerateConsumableGem(ElementType.Nature, 2, 100);
        savedItems[5, 15] = Global.itemGenerator.GenerateConsumableGem(ElementType.Nature, 2, 100);
        savedItems[5, 16] = Global.itemGenerator.GenerateConsumableGem(ElementType.Void, 1, 100);
        savedItems[5, 17] = Global.itemGenerator.GenerateConsumableGem(ElementType.Void, 1, 100);
        savedItems[5, 18] = Global.itemGenerator.GenerateConsumableGem(ElementType.Void, 2, 100);
        savedItems[5, 19] = Global.itemGenerator.GenerateConsumableGem(ElementType.Void, 2, 100);
        savedItems[5, 20] = Global.itemGenerator.GenerateConsumableGem(ElementType.Water, 1, 100);
        savedItems[5, 21] = Global.itemGenerator.GenerateConsumableGem(ElementType.Water, 1, 100);
        savedItems[5, 22] = Global.itemGenerator.GenerateConsumableGem(ElementType.Water, 2, 100);
        savedItems[5, 23] = new LegacyGem(20);
    }

    /// <summary>
    /// Marks all six tabs bought and refills rows 0 to 2 with equipment and row 3 with one ring and
    /// 23 Book items, then empties rows 4 and 5. The grids are not refreshed.
    /// </summary>
    public void NewItems()
    {
        tabState[0] = true;
        tabState[1] = true;
        tabState[2] = true;
        tabState[3] = true;
        tabState[4] = true;
        tabState[5] = true;

        savedItems[0, 0] = Global.itemGenerator.GenerateWeapon(ItemType.sword2, ItemMaterialType.Wooden, 2, -1);
        savedItems[0, 1] = Global.itemGenerator.GenerateWeapon(ItemType.sword, ItemMaterialType.Wooden, 2, -1);
        savedItems[0, 2] = Global.itemGenerator.GenerateWeapon(ItemType.axe, ItemMaterialType.Wooden, 2, -1);
        savedItems[0, 3] = Global.itemGenerator.GenerateWeapon(ItemType.bow, ItemMaterialType.Wooden, 2, -1);
        savedItems[0, 4] = Global.itemGenerator.GenerateWeapon(ItemType.dagger, ItemMaterialType.Wooden, 2, -1);
        savedItems[0, 5] = Global.itemGenerator.GenerateWeapon(ItemType.hammer, ItemMaterialType.Wooden, 2, -1);
        savedItems[0, 6] = Global.itemGenerator.GenerateWeapon(ItemType.shuriken, ItemMaterialType.Wooden, 2, -1);
        savedItems[0, 7] = Global.itemGenerator.GenerateWeapon(ItemType.staff, ItemMaterialType.Wooden, 2, -1);
        savedItems[0, 8] = Global.itemGenerator.GenerateWeapon(ItemType.sword2, ItemMaterialType.Bone, 2, -1);
        savedItems[0, 9] = Global.itemGenerator.GenerateWeapon(ItemType.sword, ItemMaterialType.Bone, 2, -1);
        savedItems[0, 10] = Global.itemGenerator.GenerateWeapon(ItemType.axe, ItemMaterialType.Bone, 2, -1);
        savedItems[0, 11] = Global.itemGenerator.GenerateWeapon(ItemType.bow, ItemMaterialType.Bone, 2, -1);
        savedItems[0, 12] = Global.itemGenerator.GenerateWeapon(ItemType.dagger, ItemMaterialType.Bone, 2, -1);
        savedItems[0, 13] = Global.itemGenerator.GenerateWeapon(ItemType.hammer, ItemMaterialType.Bone, 2, -1);
        savedItems[0, 14] = Global.itemGenerator.GenerateWeapon(ItemType.shuriken, ItemMaterialType.Bone, 2, -1);
        savedItems[0, 15] = Global.itemGenerator.GenerateWeapon(ItemType.staff, ItemMaterialType.Bone, 2, -1);
        savedItems[0, 16] = Global.itemGenerator.GenerateWeapon(ItemType.sword2, ItemMaterialType.Osmium, 2, -1);
        savedItems[0, 17] = Global.itemGenerator.GenerateWeapon(ItemType.sword, ItemMaterialType.Osmium, 2, -1);
        savedItems[0, 18] = Global.itemGenerator.GenerateWeapon(ItemType.axe, ItemMaterialType.Osmium, 2, -1);
        savedItems[0, 19] = Global.itemGenerator.GenerateWeapon(ItemType.bow, ItemMaterialType.Osmium, 2, -1);
        savedItems[0, 20] = Global.itemGenerator.GenerateWeapon(ItemType.dagger, ItemMaterialType.Osmium, 2, -1);
        savedItems[0, 21] = Global.itemGenerator.GenerateWeapon(ItemType.hammer, ItemMaterialType.Osmium, 2, -1);
        savedItems[0, 22] = Global.itemGenerator.GenerateWeapon(ItemType.shuriken, ItemMaterialType.Osmium, 2, -1);
        savedItems[0, 23] = Global.itemGenerator.GenerateWeapon(ItemType.staff, ItemMaterialType.Osmium, 2, -1);
        savedItems[1, 0] = Global.itemGenerator.GenerateWeapon(ItemType.sword2, ItemMaterialType.Silver, 2, -1);
        savedItems[1, 1] = Global.itemGenerator.GenerateWeapon(ItemType.sword, ItemMaterialType.Silver, 2, -1);
        savedItems[1, 2] = Global.itemGenerator.GenerateWeapon(ItemType.axe, ItemMaterialType.Silver, 2, -1);
        savedItems[1, 3] = Global.itemGenerator.GenerateWeapon(ItemType.bow, ItemMaterialType.Silver, 2, -1);
        savedItems[1, 4] = Global.itemGenerator.GenerateWeapon(ItemType.dagger, ItemMaterialType.Silver, 2, -1);
        savedItems[1, 5] = Global.itemGenerator.GenerateWeapon(ItemType.hammer, ItemMaterialType.Silver, 2, -1);
        savedItems[1, 6] = Global.itemGenerator.GenerateWeapon(ItemType.shuriken, ItemMaterialType.Silver, 2, -1);
        savedItems[1, 7] = Global.itemGenerator.GenerateWeapon(ItemType.staff, ItemMaterialType.Silver, 2, -1);
        savedItems[1, 8] = Global.itemGenerator.GenerateWeapon(ItemType.sword2, ItemMaterialType.Meteor, 2, -1);
        savedItems[1, 9] = Global.itemGenerator.GenerateWeapon(ItemType.sword, ItemMaterialType.Meteor, 2, -1);
        savedItems[1, 10] = Global.itemGenerator.GenerateWeapon(ItemType.axe, ItemMaterialType.Meteor, 2, -1);
        savedItems[1, 11] = Global.itemGenerator.GenerateWeapon(ItemType.bow, ItemMaterialType.Meteor, 2, -1);
        savedItems[1, 12] = Global.itemGenerator.GenerateWeapon(ItemType.dagger, ItemMaterialType.Meteor, 2, -1);
        savedItems[1, 13] = Global.itemGenerator.GenerateWeapon(ItemType.hammer, ItemMaterialType.Meteor, 2, -1);
        savedItems[1, 14] = Global.itemGenerator.GenerateWeapon(ItemType.shuriken, ItemMaterialType.Meteor, 2, -1);
        savedItems[1, 15] = Global.itemGenerator.GenerateWeapon(ItemType.staff, ItemMaterialType.Meteor, 2, -1);
        savedItems[1, 16] = Global.itemGenerator.GenerateArmor(1, 2, ItemMaterialType.Silk);
        savedItems[1, 17] = Global.itemGenerator.GenerateHemlet(1, 2, ItemMaterialType.Silk);
        savedItems[1, 18] = Global.itemGenerator.GenerateArmor(1, 2, ItemMaterialType.Hide);
        savedItems[1, 19] = Global.itemGenerator.GenerateHemlet(1, 2, ItemMaterialType.Hide);
        savedItems[1, 20] = Global.itemGenerator.GenerateArmor(1, 2, ItemMaterialType.Bone);
        savedItems[1, 21] = Global.itemGenerator.GenerateHemlet(1, 2, ItemMaterialType.Bone);
        savedItems[1, 22] = Global.itemGenerator.GenerateArmor(1, 2, ItemMaterialType.Brass);
        savedItems[1, 23] = Global.itemGenerator.GenerateHemlet(1, 2, ItemMaterialType.Brass);
        savedItems[2, 0] = Global.itemGenerator.GenerateArmor(1, 2, ItemMaterialType.Orichalcum);
        savedItems[2, 1] = Global.itemGenerator.GenerateHemlet(1, 2, ItemMaterialType.Orichalcum);
        savedItems[2, 2] = Global.itemGenerator.GenerateArmor(1, 2, ItemMaterialType.Osmium);
        savedItems[2, 3] = Global.itemGenerator.GenerateHemlet(1, 2, ItemMaterialType.Osmium);
        savedItems[2, 4] = Global.itemGenerator.GenerateArmor(1, 2, ItemMaterialType.Silver);
        savedItems[2, 5] = Global.itemGenerator.GenerateHemlet(1, 2, ItemMaterialType.Silver);
        savedItems[2, 6] = Global.itemGenerator.GenerateArmor(1, 2, ItemMaterialType.Meteor);
        savedItems[2, 7] = Global.itemGenerator.GenerateHemlet(1, 2, ItemMaterialType.Meteor);
        savedItems[2, 8] = Global.itemGenerator.GenerateShield(1, 2, ItemMaterialType.Bone);
        savedItems[2, 9] = Global.itemGenerator.GenerateShield(1, 2, ItemMaterialType.Brass);
        savedItems[2, 10] = Global.itemGenerator.GenerateShield(1, 2, ItemMaterialType.Orichalcum);
        savedItems[2, 11] = Global.itemGenerator.GenerateShield(1, 2, ItemMaterialType.Osmium);
        savedItems[2, 12] = Global.itemGenerator.GenerateShield(1, 2, ItemMaterialType.Silver);
        savedItems[2, 13] = Global.itemGenerator.GenerateShield(1, 2, ItemMaterialType.Meteor);
        savedItems[2, 14] = Global.itemGenerator.GenerateAmulet(1, 2, ItemMaterialType.Brass);
        savedItems[2, 15] = Global.itemGenerator.GenerateAmulet(1, 2, ItemMaterialType.Orichalcum);
        savedItems[2, 16] = Global.itemGenerator.GenerateAmulet(1, 2, ItemMaterialType.Osmium);
        savedItems[2, 17] = Global.itemGenerator.GenerateAmulet(1, 2, ItemMaterialType.Amber);
        savedItems[2, 18] = Global.itemGenerator.GenerateAmulet(1, 2, ItemMaterialType.Meteor);
        savedItems[2, 19] = Global.itemGenerator.GenerateRing(1, 2, ItemMaterialType.Wooden);
        savedItems[2, 20] = Global.itemGenerator.GenerateRing(1, 2, ItemMaterialType.Brass);
        savedItems[2, 21] = Global.itemGenerator.GenerateRing(1, 2, ItemMaterialType.Orichalcum);
        savedItems[2, 22] = Global.itemGenerator.GenerateRing(1, 2, ItemMaterialType.Osmium);
        savedItems[2, 23] = Global.itemGenerator.GenerateRing(1, 2, ItemMaterialType.Amber);
        savedItems[3, 0] = Global.itemGenerator.GenerateRing(1, 2, ItemMaterialType.Meteor);
        savedItems[3, 1] = new Book();
        savedItems[3, 2] = new Book();
        savedItems[3, 3] = new Book();
        savedItems[3, 4] = new Book();
        savedItems[3, 5] = new Book();
        savedItems[3, 6] = new Book();
        savedItems[3, 7] = new Book();
        savedItems[3, 8] = new Book();
        savedItems[3, 9] = new Book();
        savedItems[3, 10] = new Book();
        savedItems[3, 11] = new Book();
        savedItems[3, 12] = new Book();
        savedItems[3, 13] = new Book();
        savedItems[3, 14] = new Book();
        savedItems[3, 15] = new Book();
        savedItems[3, 16] = new Book();
        savedItems[3, 17] = new Book();
        savedItems[3, 18] = new Book();
        savedItems[3, 19] = new Book();
        savedItems[3, 20] = new Book();
        savedItems[3, 21] = new Book();
        savedItems[3, 22] = new Book();
        savedItems[3, 23] = new Book();
        // Rows 4 and 5 are cleared slot by slot, so items stored there before are dropped.
        savedItems[4, 0] = null;
        savedItems[4, 1] = null;
        savedItems[4, 2] = null;
        savedItems[4, 3] = null;
        savedItems[4, 4] = null;
        savedItems[4, 5] = null;
        savedItems[4, 6] = null;
        savedItems[4, 7] = null;
        savedItems[4, 8] = null;
        savedItems[4, 9] = null;
        savedItems[4, 10] = null;
        savedItems[4, 11] = null;
        savedItems[4, 12] = null;
        savedItems[4, 13] = null;
        savedItems[4, 14] = null;
        savedItems[4, 15] = null;
        savedItems[4, 16] = null;
        savedItems[4, 17] = null;
        savedItems[4, 18] = null;
        savedItems[4, 19] = null;
        savedItems[4, 20] = null;
        savedItems[4, 21] = null;
        savedItems[4, 22] = null;
        savedItems[4, 23] = null;
        savedItems[5, 0] = null;
        savedItems[5, 1] = null;
        savedItems[5, 2] = null;
        savedItems[5, 3] = null;
        savedItems[5, 4] = null;
        savedItems[5, 5] = null;
        savedItems[5, 6] = null;
        savedItems[5, 7] = null;
        savedItems[5, 8] = null;
        savedItems[5, 9] = null;
        savedItems[5, 10] = null;
        savedItems[5, 11] = null;
        savedItems[5, 12] = null;
        savedItems[5, 13] = null;
        savedItems[5, 14] = null;
        savedItems[5, 15] = null;
        savedItems[5, 16] = null;
        savedItems[5, 17] = null;
        savedItems[5, 18] = null;
        savedItems[5, 19] = null;
        savedItems[5, 20] = null;
        savedItems[5, 21] = null;
        savedItems[5, 22] = null;
        savedItems[5, 23] = null;
    }

    /// <summary>
    /// Opens a cell's item in place. An unidentified equipable item is identified; a sealed item is
    /// replaced by what UnsealItem returns. Any other item is left alone.
    /// </summary>
    void UnsealItem(InventoryCell cell)
    {
        if (cell.item is EquipableItem && !(cell.item as EquipableItem).isIdentified)
        {
            (cell.item as EquipableItem).IdentifyItem(true, true);
            UpdateItems();
        }
        else if (cell.item != null && cell.item is SealedItem)
        {
            // The unsealed result goes into the cell and then into the matching model slot, either
            // the bag or the current tab's row, so the next forward refresh keeps it.
            cell.item = (cell.item as SealedItem).UnsealItem();
            if (playerItems.ContainsOne(cell))
            {
                for (int i = 0; i < playerItems.Length; i++)
                {
                    if(playerItems[i] == cell)
                    {
                        currentbag.items[i].item = playerItems[i].item;
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < stashItems.Length; i++)
                {
                    if(stashItems[i] == cell)
                    {
                        savedItems[selectedTabIndex, i] = stashItems[i].item;
                        break;
                    }
                }
            }            
        }
    }

    /// <summary>
    /// Chooses the cursor. A click or a drag shows the grabbing hand; otherwise the cursor is an
    /// open hand over a filled cell and the default over an empty one.
    /// </summary>
    void SetCursor(InventoryCell cell, bool drag = false, bool click = false)
    {
        if (click)
        {
            CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.grabHand;
            return;
        }
        if (drag)
        {
            CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.grabHand;
            return;
        }
        if (player)
        {
            UnSetCursor();
            player = false;
            return;
        }
        // Reads the view cell, so it reflects the content as of the last refresh.
        if (cell.item != null)
        {
            CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.enableHand;
        }
        else
        {
            CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
        }
    }

    void UnSetCursor()
    {
        CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
    }

    /// <summary>
    /// Sorts the current tab's row. It copies the row out, sorts it with the normal weights on tabs
    /// 0 to 4 and the gem weights on tab 5, flips the direction for the next press, writes the row
    /// back and refreshes.
    /// </summary>
    void SortStashItems()
    {
        BaseItem[] items = new BaseItem[savedItems.GetLength(1)];

        for (int i = 0; i < items.Length; i++)
        {
            items[i] = savedItems[selectedTabIndex, i];
        }

        items = GetSortedItems(items, stashSortingButton, sortStashDown, (selectedTabIndex < 5));

        sortStashDown = !sortStashDown;

        for (int i = 0; i < items.Length; i++)
        {
            savedItems[selectedTabIndex, i] = items[i];
        }

        UpdateItems();
    }

    /// <summary>
    /// Sorts the shown bag in the same way, as 24 item slots.
    /// </summary>
    void SortInventoryItems()
    {
        BaseItem[] items = new BaseItem[currentbag.items.Length];

        for (int i = 0; i < items.Length; i++)
        {
            items[i] = currentbag.items[i].item;
        }

        // The normal weights apply when currentbag is Global.player.inventory[0]; otherwise the
        // gem weights are used.
        items = GetSortedItems(items, inventorySortingButton, sortInventoryDown, (currentbag == Global.player.inventory[0]));

        sortInventoryDown = !sortInventoryDown;
        
        for (int i = 0; i < items.Length; i++)
        {
            currentbag.items[i].item = items[i];
        }

        UpdateItems();
    }

    /// <summary>
    /// PointerUp uses this to skip resetting a cursor that is already the default.
    /// </summary>
    bool DefaultCursorIsActive()
    {
        return CursorHandler.Instance.currentCursorTexture == CursorHandler.Instance.defaultCursor;
    }

    /// <summary>
    /// Returns the same array with its non-null items packed to the front in sorted order and nulls
    /// after them. Each item first gets a sortingWeight written onto it, and an item that matches
    /// no rule keeps the weight it already had. The order is by weight, then itemLevel, then
    /// itemName, all descending or all ascending.
    /// </summary>
    BaseItem[] GetSortedItems(BaseItem[] items, Button sortingButton, bool sortDown, bool sortNormally = true)
    {
        List<BaseItem> ListItems = new List<BaseItem>();

        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] != null)
            {
                // Normal weights, highest first: the return scroll at 111, potions 110 to 100,
                // food 99 to 80, sealed items 79 to 75, equipment 74 to 5 by quality and type, and
                // books 4 to 1.
                if (sortNormally)
                {
                    if (items[i] is ScrollOfReturn)
                        items[i].sortingWeight = 111;
                    else if (items[i] is Potion)
                    {
                        // Potions rank by the first effect and then by a size word in the name. A
                        // health potion named Large gets 108 and a mana potion with no size word
                        // gets 101.
                        if ((items[i] as Potion).effects[0].type == BuffEffectType.Health)
                        {
                            if ((items[i] as Potion).itemName.Contains("Perfect"))
                                items[i].sortingWeight = 110;
                            else if ((items[i] as Potion).itemName.Contains("Huge"))
                                items[i].sortingWeight = 109;
                            else if ((items[i] as Potion).itemName.Contains("Large"))
                                items[i].sortingWeight = 108;
                            else if ((items[i] as Potion).itemName.Contains("Medium"))
                                items[i].sortingWeight = 107;
                            else
                                items[i].sortingWeight = 106;
                        }
                        else if ((items[i] as Potion).effects[0].type == BuffEffectType.Mana)
                        {
                            if ((items[i] as Potion).itemName.Contains("Perfect"))
                                items[i].sortingWeight = 105;
                            else if ((items[i] as Potion).itemName.Contains("Huge"))
                                items[i].sortingWeight = 104;
                            else if ((items[i] as Potion).itemName.Contains("Large"))
                                items[i].sortingWeight = 103;
                            else if ((items[i] as Potion).itemName.Contains("Medium"))
                                items[i].sortingWeight = 102;
                            else
                                items[i].sortingWeight = 101;
                        }
                        else
                            items[i].sortingWeight = 100;
                    }
                    else if (items[i] is Food)
                    {
                        // Food ranks by exact itemValue in steps of 100. A health food worth 700
                        // gets 97, and any value not listed gets 90, or 80 for mana. Food with
                        // another first effect keeps its old weight.
                        if ((items[i] as Food).effects[0].type == BuffEffectType.Health)
                        {
                            if ((items[i] as Food).itemValue == 900)
                                items[i].sortingWeight = 99;
                            else if ((items[i] as Food).itemValue == 800)
                                items[i].sortingWeight = 98;
                            else if ((items[i] as Food).itemValue == 700)
                                items[i].sortingWeight = 97;
                            else if ((items[i] as Food).itemValue == 600)
                                items[i].sortingWeight = 96;
                            else if ((items[i] as Food).itemValue == 500)
                                items[i].sortingWeight = 95;
                            else if ((items[i] as Food).itemValue == 400)
                                items[i].sortingWeight = 94;
                            else if ((items[i] as Food).itemValue == 300)
                                items[i].sortingWeight = 93;
                            else if ((items[i] as Food).itemValue == 200)
                                items[i].sortingWeight = 92;
                            else if ((items[i] as Food).itemValue == 100)
                                items[i].sortingWeight = 91;
                            else
                                items[i].sortingWeight = 90;
                        }
                        else if ((items[i] as Food).effects[0].type == BuffEffectType.Mana)
                        {
                            if ((items[i] as Food).itemValue == 900)
                                items[i].sortingWeight = 89;
                            else if ((items[i] as Food).itemValue == 800)
                                items[i].sortingWeight = 88;
                            else if ((items[i] as Food).itemValue == 700)
                                items[i].sortingWeight = 87;
                            else if ((items[i] as Food).itemValue == 600)
                                items[i].sortingWeight = 86;
                            else if ((items[i] as Food).itemValue == 500)
                                items[i].sortingWeight = 85;
                            else if ((items[i] as Food).itemValue == 400)
                                items[i].sortingWeight = 84;
                            else if ((items[i] as Food).itemValue == 300)
                                items[i].sortingWeight = 83;
                            else if ((items[i] as Food).itemValue == 200)
                                items[i].sortingWeight = 82;
                            else if ((items[i] as Food).itemValue == 100)
                                items[i].sortingWeight = 81;
                            else
                                items[i].sortingWeight = 80;
                        }
                    }
                    else if (items[i] is SealedItem)
                    {
                        // A sealed item of quality 1 to 5 gets 75 to 79; any other quality keeps
                        // its old weight.
                        if ((items[i] as SealedItem).quality == 5)
                            items[i].sortingWeight = 79;
                        else if ((items[i] as SealedItem).quality == 4)
                            items[i].sortingWeight = 78;
                        else if ((items[i] as SealedItem).quality == 3)
                            items[i].sortingWeight = 77;
                        else if ((items[i] as SealedItem).quality == 2)
                            items[i].sortingWeight = 76;
                        else if ((items[i] as SealedItem).quality == 1)
                            items[i].sortingWeight = 75;
                    }
                    else if (items[i].qualitylevel == 5)
                    {
                        // Items of quality 5 rank by type, from bow at 74 down to gem at 61. Each
                        // lower quality repeats the same order 14 lower, so a quality 4 bow gets
                        // 60 and a quality 1 gem gets 5. A type not listed keeps its old weight.
                        if (items[i].itemType == ItemType.bow)
                            items[i].sortingWeight = 74;
                        else if (items[i].itemType == ItemType.shuriken)
                            items[i].sortingWeight = 73;
                        else if (items[i].itemType == ItemType.staff)
                            items[i].sortingWeight = 72;
                        else if (items[i].itemType == ItemType.sword2)
                            items[i].sortingWeight = 71;
                        else if (items[i].itemType == ItemType.sword)
                            items[i].sortingWeight = 70;
                        else if (items[i].itemType == ItemType.axe)
                            items[i].sortingWeight = 69;
                        else if (items[i].itemType == ItemType.hammer)
                            items[i].sortingWeight = 68;
                        else if (items[i].itemType == ItemType.dagger)
                            items[i].sortingWeight = 67;
                        else if (items[i].itemType == ItemType.shield)
                            items[i].sortingWeight = 66;
                        else if (items[i].itemType == ItemType.helmet)
                            items[i].sortingWeight = 65;
                        else if (items[i].itemType == ItemType.armor)
                            items[i].sortingWeight = 64;
                        else if (items[i].itemType == ItemType.amulet)
                            items[i].sortingWeight = 63;
                        else if (items[i].itemType == ItemType.ring)
                            items[i].sortingWeight = 62;
                        else if (items[i].itemType == ItemType.gem)
                            items[i].sortingWeight = 61;
                    }
                    else if (items[i].qualitylevel == 4)
                    {
                        if (items[i].itemType == ItemType.bow)
                            items[i].sortingWeight = 60;
                        else if (items[i].itemType == ItemType.shuriken)
                            items[i].sortingWeight = 59;
                        else if (items[i].itemType == ItemType.staff)
                            items[i].sortingWeight = 58;
                        else if (items[i].itemType == ItemType.sword2)
                            items[i].sortingWeight = 57;
                        else if (items[i].itemType == ItemType.sword)
                            items[i].sortingWeight = 56;
                        else if (items[i].itemType == ItemType.axe)
                            items[i].sortingWeight = 55;
                        else if (items[i].itemType == ItemType.hammer)
                            items[i].sortingWeight = 54;
                        else if (items[i].itemType == ItemType.dagger)
                            items[i].sortingWeight = 53;
                        else if (items[i].itemType == ItemType.shield)
                            items[i].sortingWeight = 52;
                        else if (items[i].itemType == ItemType.helmet)
                            items[i].sortingWeight = 51;
                        else if (items[i].itemType == ItemType.armor)
                            items[i].sortingWeight = 50;
                        else if (items[i].itemType == ItemType.amulet)
                            items[i].sortingWeight = 49;
                        else if (items[i].itemType == ItemType.ring)
                            items[i].sortingWeight = 48;
                        else if (items[i].itemType == ItemType.gem)
                            items[i].sortingWeight = 47;
                    }
                    else if (items[i].qualitylevel == 3)
                    {
                        if (items[i].itemType == ItemType.bow)
                            items[i].sortingWeight = 46;
                        else if (items[i].itemType == ItemType.shuriken)
                            items[i].sortingWeight = 45;
                        else if (items[i].itemType == ItemType.staff)
                            items[i].sortingWeight = 44;
                        else if (items[i].itemType == ItemType.sword2)
                            items[i].sortingWeight = 43;
                        else if (items[i].itemType == ItemType.sword)
                            items[i].sortingWeight = 42;
                        else if (items[i].itemType == ItemType.axe)
                            items[i].sortingWeight = 41;
                        else if (items[i].itemType == ItemType.hammer)
                            items[i].sortingWeight = 40;
                        else if (items[i].itemType == ItemType.dagger)
                            items[i].sortingWeight = 39;
                        else if (items[i].itemType == ItemType.shield)
                            items[i].sortingWeight = 38;
                        else if (items[i].itemType == ItemType.helmet)
                            items[i].sortingWeight = 37;
                        else if (items[i].itemType == ItemType.armor)
                            items[i].sortingWeight = 36;
                        else if (items[i].itemType == ItemType.amulet)
                            items[i].sortingWeight = 35;
                        else if (items[i].itemType == ItemType.ring)
                            items[i].sortingWeight = 34;
                        else if (items[i].itemType == ItemType.gem)
                            items[i].sortingWeight = 33;
                    }
                    else if (items[i].qualitylevel == 2)
                    {
                        if (items[i].itemType == ItemType.bow)
                            items[i].sortingWeight = 32;
                        else if (items[i].itemType == ItemType.shuriken)
                            items[i].sortingWeight = 31;
                        else if (items[i].itemType == ItemType.staff)
                            items[i].sortingWeight = 30;
                        else if (items[i].itemType == ItemType.sword2)
                            items[i].sortingWeight = 29;
                        else if (items[i].itemType == ItemType.sword)
                            items[i].sortingWeight = 28;
                        else if (items[i].itemType == ItemType.axe)
                            items[i].sortingWeight = 27;
                        else if (items[i].itemType == ItemType.hammer)
                            items[i].sortingWeight = 26;
                        else if (items[i].itemType == ItemType.dagger)
                            items[i].sortingWeight = 25;
                        else if (items[i].itemType == ItemType.shield)
                            items[i].sortingWeight = 24;
                        else if (items[i].itemType == ItemType.helmet)
                            items[i].sortingWeight = 23;
                        else if (items[i].itemType == ItemType.armor)
                            items[i].sortingWeight = 22;
                        else if (items[i].itemType == ItemType.amulet)
                            items[i].sortingWeight = 21;
                        else if (items[i].itemType == ItemType.ring)
                            items[i].sortingWeight = 20;
                        else if (items[i].itemType == ItemType.gem)
                            items[i].sortingWeight = 19;
                    }
                    else if (items[i].qualitylevel == 1)
                    {
                        if (items[i].itemType == ItemType.bow)
                            items[i].sortingWeight = 18;
                        else if (items[i].itemType == ItemType.shuriken)
                            items[i].sortingWeight = 17;
                        else if (items[i].itemType == ItemType.staff)
                            items[i].sortingWeight = 16;
                        else if (items[i].itemType == ItemType.sword2)
                            items[i].sortingWeight = 15;
                        else if (items[i].itemType == ItemType.sword)
                            items[i].sortingWeight = 14;
                        else if (items[i].itemType == ItemType.axe)
                            items[i].sortingWeight = 13;
                        else if (items[i].itemType == ItemType.hammer)
                            items[i].sortingWeight = 12;
                        else if (items[i].itemType == ItemType.dagger)
                            items[i].sortingWeight = 11;
                        else if (items[i].itemType == ItemType.shield)
                            items[i].sortingWeight = 10;
                        else if (items[i].itemType == ItemType.helmet)
                            items[i].sortingWeight = 9;
                        else if (items[i].itemType == ItemType.armor)
                            items[i].sortingWeight = 8;
                        else if (items[i].itemType == ItemType.amulet)
                            items[i].sortingWeight = 7;
                        else if (items[i].itemType == ItemType.ring)
                            items[i].sortingWeight = 6;
                        else if (items[i].itemType == ItemType.gem)
                            items[i].sortingWeight = 5;
                    }
                    else if (items[i] is Book)
                    {
                        // Reached only for items whose quality is not 1 to 5. Experience 20, 15
                        // and 10 give 4, 3 and 2, and anything else gives 1.
                        if ((items[i] as Book).experience == 20)
                            items[i].sortingWeight = 4;
                        else if ((items[i] as Book).experience == 15)
                            items[i].sortingWeight = 3;
                        else if ((items[i] as Book).experience == 10)
                            items[i].sortingWeight = 2;
                        else
                            items[i].sortingWeight = 1;
                    }
                }
                else if (items[i] is LegacyGem)
                {
                    // Gem weights, used for tab 5 and for any bag other than the first: a
                    // LegacyGem ranks highest at 100.
                    items[i].sortingWeight = 100;
                }
                else if (items[i] is ConsumableGem)
                {
                    // Consumable gems rank by element in the order Air, Fire, Nature, Physical,
                    // Void, Water, two points per element from 99 down, with grade 2 one point
                    // above any other grade. A grade 2 Void gem gets 91 and a grade 1 Water gem
                    // gets 88.
                    if ((items[i] as ConsumableGem).elementType == ElementType.Air)
                    {
                        if ((items[i] as ConsumableGem).grade == 2)
                            items[i].sortingWeight = 99;
                        else
                            items[i].sortingWeight = 98;
                    }
                    else if ((items[i] as ConsumableGem).elementType == ElementType.Fire)
                    {
                        if ((items[i] as ConsumableGem).grade == 2)
                            items[i].sortingWeight = 97;
                        else
                            items[i].sortingWeight = 96;
                    }
                    else if ((items[i] as ConsumableGem).elementType == ElementType.Nature)
                    {
                        if ((items[i] as ConsumableGem).grade == 2)
                            items[i].sortingWeight = 95;
                        else
                            items[i].sortingWeight = 94;
                    }
                    else if ((items[i] as ConsumableGem).elementType == ElementType.Physical)
                    {
                        if ((items[i] as ConsumableGem).grade == 2)
                            items[i].sortingWeight = 93;
                        else
                            items[i].sortingWeight = 92;
                    }
                    else if ((items[i] as ConsumableGem).elementType == ElementType.Void)
                    {
                        if ((items[i] as ConsumableGem).grade == 2)
                            items[i].sortingWeight = 91;
                        else
                            items[i].sortingWeight = 90;
                    }
                    else if ((items[i] as ConsumableGem).elementType == ElementType.Water)
                    {
                        if ((items[i] as ConsumableGem).grade == 2)
                            items[i].sortingWeight = 89;
                        else
                            items[i].sortingWeight = 88;
                    }
                }
                // Every non-null item is kept, with or without a new weight.
                ListItems.Add(items[i]);
            }
        }

        if (sortDown)
        {
            // Descending, for example a row of [empty, Book 1, Potion 110, Food 95] becomes
            // [Potion, Food, Book, empty...]. Items with equal weight and level are ordered by
            // name, and LINQ keeps equal keys in their original order.
            ListItems = ListItems.OrderByDescending(i => i.sortingWeight).ThenByDescending(i => i.itemLevel).ThenByDescending(i => i.itemName).ToList();

            // Writes the sorted items back from slot 0 and fills the rest with null, so gaps close
            // up.
            for (int i = 0; i < items.Length; i++)
            {
                if (i < ListItems.Count)
                    items[i] = ListItems[i];
                else
                    items[i] = null;
            }

            sortDown = !sortDown;
            // After a descending sort the button gets the Up sprite set, and after an ascending
            // one the Down set, all loaded from Resources.
            Sprite newsprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Up disabled");
            SpriteState spriteState = new SpriteState();

            spriteState.disabledSprite = newsprite;
            newsprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Up hover");
            spriteState.highlightedSprite = newsprite;
            newsprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Up pressed");
            spriteState.pressedSprite = newsprite;

            sortingButton.spriteState = spriteState;
            sortingButton.image.sprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Up normal");
        }
        else
        {
            // Ascending is the same order reversed, with the lowest weight first and the empty
            // slots still at the end.
            ListItems = ListItems.OrderBy(i => i.sortingWeight).ThenBy(i => i.itemLevel).ThenBy(i => i.itemName).ToList();

            for (int i = 0; i < items.Length; i++)
            {
                if (i < ListItems.Count)
                    items[i] = ListItems[i];
                else
                    items[i] = null;
            }

            sortDown = !sortDown;
            Sprite newsprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Down disabled");
            SpriteState spriteState = new SpriteState();

            spriteState.disabledSprite = newsprite;
            newsprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Down hover");
            spriteState.highlightedSprite = newsprite;
            newsprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Down pressed");
            spriteState.pressedSprite = newsprite;

            sortingButton.spriteState = spriteState;
            sortingButton.image.sprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Down normal");
        }

        return items;
    }

    /// <summary>
    /// Puts the dragged item in the bag or stash cell nearest the drop point, when that is within one cell's pitch: into
    /// an empty cell, onto a stack it joins, or in exchange for what is there, which goes to the dragged item's old place.
    /// Anywhere else, or on a stash tab not bought, the item goes back where it came from.
    /// </summary>
    void OnDragEnd(InventoryCell cell)
    {
        // Cleared first, so Escape works again even when the drag carried nothing.
        dragging = false;
        if (DragableObject.inst.data == null)
            return;
        // Entries 1 and 2 are the item and the source index that OnDragStart stored.
        item = (BaseItem)DragableObject.inst.data[1];
        sourceIndex = (int)DragableObject.inst.data[2];
        // cell is the source cell, because EndDrag goes to the drag's origin. currentCell
        // therefore tells ReturnItem which container to restore.
        currentCell = cell;
        Vector2 drop = DragableObject.inst.transform.position;
        // One cell's pitch is the distance between the first two bag cells. A drop counts only
        // when its nearest cell is no farther than that.
        float pitch = Vector2.Distance(playerItems[0].gameObject.transform.position, playerItems[1].gameObject.transform.position);
        float toBag, toStash;
        int bagIndex = playerItems.NearestElement(drop, out toBag);
        int stashIndex = stashItems.NearestElement(drop, out toStash);
        // toBag and toStash are the distances NearestElement reports for the two grids. On a tie
        // the bag wins.
        bool intoStash = toStash < toBag;
        // A drop on a stash tab that is not bought is treated like a miss, and the item goes home.
        if (Mathf.Min(toBag, toStash) <= pitch && (!intoStash || tabState[selectedTabIndex]))
        {
            // Reads the target's content from the model and not from the view.
            BaseItem there = intoStash ? savedItems[selectedTabIndex, stashIndex] : currentbag.items[bagIndex].item;
            // If the two items do not merge, they swap. Dragging a sword from bag slot 2 onto a
            // stash slot holding a ring writes the sword to the stash, and the ring becomes the
            // pending item and returns to bag slot 2.
            if (!Combineitems(ref item, ref there))
            {
                BaseItem dragged = item;
                item = there;
                there = dragged;
            }
            // The target slot takes whatever Combineitems or the swap left in there.
            if (intoStash)
                savedItems[selectedTabIndex, stashIndex] = there;
            else
                currentbag.items[bagIndex].item = there;
        }
        // item is now what must go back to the source: a displaced item, a stack remainder, or the
        // dragged item itself after a miss. Dropping an item back on its own slot gives a null
        // there, since the slot was emptied at pick-up, so the swap restores the item and nothing
        // is returned.
        if (item != null)
            ReturnItem();
        item = null;
        UpdateItems();
        // Resets the carrier: it is hidden, its image is re-enabled, its data is cleared and its
        // scale is set back to 1.
        DragableObject.inst.gameObject.SetActive(false);
        DragableObject.inst.image.enabled = true;
        DragableObject.inst.data = null;
        // Removes the icon copy made in OnDragStart, taken as the carrier's first child. Destroy
        // takes effect at the end of the frame.
        Destroy(DragableObject.inst.transform.GetChild(0).gameObject);
        DragableObject.inst.transform.localScale = Vector3.one;
        // Refreshes the main inventory window, since the bag model may have changed.
        Inventory.inst.UpdateInventory(false, false, true);
    }
}
