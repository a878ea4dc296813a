/*
 * Runs the trade window. Items move between the active character's bag and a randomly generated
 * shop stock by double-click, right-click or drag-and-drop, and gold changes with each purchase or
 * sale. Awake finds child UI elements by name, builds a cell wrapper for every bag and shop slot,
 * and attaches event triggers that send clicks and drags to the handlers below. Shop stock is kept
 * per tab in savedItems, and ChangeTab loads one row of it into the shop cells. Any change to the
 * bag or shop must be followed by UpdateItems, which mirrors the bag into its cells, writes the
 * shop cells back into savedItems and refreshes the gold labels. During a click or drag, the item
 * in transit is passed through the shared fields item, currentCell and sourceIndex and through
 * DragableObject.inst.data.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using System.Linq;
using I2.Loc;

/// <summary>
/// Awake reads this Canvas with GetComponent and enables it, and clicks and drags are later
/// converted through its worldCamera.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class TradeScreen : MonoBehaviour
{
    /// <summary>
    /// One wrapper per child of the bag grid, in child order. UpdateItems copies
    /// currentbag.items[i] into entry i, so the grid must not have more children than the bag has
    /// slots.
    /// </summary>
    private InventoryCell[] inventoryCells;
    /// <summary>
    /// Seven character ribbons, indexed by the name match in Awake. The same index is used as
    /// tavernCharacters.selectedCharacterIndex and as the drop target found by NearestElement in
    /// OnDragEnd.
    /// </summary>
    private MyToggleButton[] ribbons = new MyToggleButton[7];
    /// <summary>
    /// Five shop tab toggles. The index of each is the tab number used by ChangeTab and as the
    /// first index of savedItems.
    /// </summary>
    private MyToggleButton[] tradeRibbons = new MyToggleButton[5];
    /// <summary>
    /// Shop stock as [tab, slot]. UpdateItems walks all 24 slots and indexes tradeCells with them,
    /// and ChangeTab walks tradeCells and indexes the 24 slots, so together they need the shop grid
    /// to have exactly 24 cells. GenerateItems fills rows 0 to 4.
    /// </summary>
    public BaseItem[,] savedItems = new BaseItem[6, 24];
    private TavernCharacters _tavernCharacters;
    private InventoryCell[] tradeCells;
    /// <summary>
    /// Slot index the dragged item came from, taken from the third entry of DragableObject data
    /// when the drag ends.
    /// </summary>
    private int sourceIndex;
    /// <summary>
    /// Item in transit, shared by the click, buy, sell and drag handlers. Each of those operations
    /// sets it to null when it finishes, so it carries nothing from one operation to the next.
    /// </summary>
    private BaseItem item;
    /// <summary>
    /// Hold the item waiting on the dispose confirmation box, so ReturnItem can still give it back
    /// if the player answers No.
    /// </summary>
    private BaseItem returnItem;
    private int returnIndex;
    /// <summary>
    /// True while either shift key is held, as tracked by Update. A click on a bag cell then also
    /// calls Split.
    /// </summary>
    private bool shiftSelected;
    public bool isOpen;
    /// <summary>
    /// -1 means no tab has been chosen. The getter reports 0 in that case, and OpenWindow resets
    /// the field to -1 so the first tab assignment is seen as a change.
    /// </summary>
    private int _selectedTabIndex = -1;
    private Button exitBtn;
    private Button refreshBtn;
    private Text coins;
    private Text refreshCoins;
    private Canvas mainCanvas;
    /// <summary>
    /// Local scale of the first child, read once in Awake and passed to the open animation.
    /// </summary>
    private Vector3 defaultSize;
    private BoxCollider[] _colliders;
    bool[] tabState = new bool[5];
    private static TradeScreen _instance;
    /// <summary>
    /// Cost of restocking the shop. It starts at 300, rises by 50 with each paid refresh, and
    /// returns to 300 when the stock is generated on opening.
    /// </summary>
    private int refreshPrice = 300;
    /// <summary>
    /// When true, the next OpenWindow generates fresh stock and then clears this flag.
    /// </summary>
    private bool _generate = true;
    private InventoryCell currentCell;
    private CharactersEnums characterType;
    /// <summary>
    /// Disabled sprite of the refresh button, captured in Awake.
    /// </summary>
    private Sprite sprite;
    /// <summary>
    /// Seconds after the first click during which further clicks count toward a double-click.
    /// </summary>
    private float mouseTimerLimit = .25f;
    /// <summary>
    /// mouseClicks counts clicks inside the window. mouseClicksStarted stops a second
    /// CheckMouseDoubleClick from being scheduled while one is pending.
    /// </summary>
    private int mouseClicks;
    private bool mouseClicksStarted;
    /// <summary>
    /// True between drag start and drag end, so Escape cannot close the window while an item is
    /// held only in DragableObject.data.
    /// </summary>
    private bool dragging;
    /// <summary>
    /// Set at the end of a drag, so that the next SetCursor call resets the cursor to the default
    /// once and clears this flag.
    /// </summary>
    private bool player;
    private float highlightTimer = 4;
    private Button sortingButton;
    /// <summary>
    /// Used by GetSellPrice: a bag item sells for its itemValue minus this percentage, so 50 means
    /// half price.
    /// </summary>
    readonly float tradeTax = 50; //in % percentage

    /// <summary>
    /// Looks up the scene's TavernCharacters the first time it is read and caches it. The setter
    /// can replace it.
    /// </summary>
    public TavernCharacters tavernCharacters
    {
        get
        {
            if (_tavernCharacters == null)
                _tavernCharacters = FindObjectOfType<TavernCharacters>();

            return _tavernCharacters;
        }
        set { _tavernCharacters = value; }
    }
    /// <summary>
    /// The getter maps the unset value -1 to tab 0. The setter acts only on a real change and
    /// pushes the matching tab toggle on, so the value must be between 0 and 4.
    /// </summary>
    public int selectedTabIndex
    {
        get
        {
            return _selectedTabIndex > -1 ? _selectedTabIndex : 0;
        }
        set
        {
            if (value != _selectedTabIndex)
            {
                _selectedTabIndex = value;
                // The field is stored before the toggle is driven. If the toggle's listener
                // assigns the same index again, that nested assignment finds no change and does
                // nothing.
                ToggleController.inst.OnMouseDown(tradeRibbons[value], true);
            }
        }
    }
    /// <summary>
    /// On first access it calls OnEnable on each UICollider child, then collects every BoxCollider
    /// below this object and caches the array. Colliders added later are not picked up.
    /// </summary>
    public BoxCollider[] colliders
    {
        get
        {
            if (_colliders == null)
            {
                UICollider[] uiColliders = gameObject.GetComponentsInChildren<UICollider>();
                foreach (UICollider c in uiColliders) c.OnEnable();

                _colliders = gameObject.GetComponentsInChildren<BoxCollider>();
            }
            return _colliders;
        }
    }
    /// <summary>
    /// Falls back to searching the scene when Awake has not yet registered an instance, and keeps
    /// the found object across scene loads.
    /// </summary>
    public static TradeScreen inst
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TradeScreen>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }
    /// <summary>
    /// Loads the texture from Resources on every read; nothing here caches it.
    /// </summary>
    private Texture2D texture
    {
        get
        {
            return Resources.Load<Texture2D>("Sprites/RepairScreen/Hammer");
        }
    }
    public bool generate
    {
        get
        {
            return _generate;
        }
        set
        {
            _generate = value;
        }
    }
    /// <summary>
    /// Tab 2 uses the player's second bag and every other tab uses the first, so switching into or
    /// out of tab 2 changes which bag the grid shows. The bag is read through SaveManager on each
    /// access.
    /// </summary>
    Bag currentbag
    {
        get
        {
            //0 means the non consumable gems tab
            return SaveManager.inst.initialSave.GetPlayerData.inventory[selectedTabIndex == 2 ? 1 : 0];
        }
    }
    /// <summary>
    /// Keeps a single persistent instance, then walks the child hierarchy once to bind UI elements
    /// by exact object name. Next it attaches pointer and drag triggers to every cell, and finally
    /// deactivates the window until OpenWindow shows it.
    /// </summary>
    public void Awake()
    {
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

        // The canvas and colliders are switched on here, while the object is still active, and the
        // object is only deactivated at the end of Awake.
        mainCanvas.enabled = true;

        for (int i = 0; i < colliders.Length; i++)
            colliders[i].enabled = true;

        // Every Transform below this object is checked by name. A child whose name does not match
        // any case leaves its field null; refreshBtn is read right after the loop.
        var xx = gameObject.GetComponentsInChildren<Transform>();
        MyToggleButton[] myToggles;

        for (int i = 0; i < xx.Length; i++)
        {
            switch (xx[i].name)
            {
                case "CoinText":
                    coins = xx[i].GetComponent<Text>();
                    break;
                case "RefreshCoinText":
                    refreshCoins = xx[i].GetComponent<Text>();
                    break;
                case "ExitBtn":
                    exitBtn = xx[i].GetComponent<Button>();
                    exitBtn.onClick.AddListener(() =>
                    {
                        CloseWindow();
                        Global.uiSound.ButtonClick();
                    });
                    break;
                case "RefreshButton":
                    refreshBtn = xx[i].GetComponent<Button>();
                    refreshBtn.onClick.AddListener(() =>
                    {
                        ReGenerate();
                        Global.uiSound.ButtonClick();
                    });
                    break;
                // Each tab toggle is bound by name to a fixed index from 0 to 4. The listener
                // ignores the new value, so ChangeTab runs whether the toggle turns on or off.
                case "Trade Tabs":
                    myToggles = xx[i].GetComponentsInChildren<MyToggleButton>();
                    for (int j = 0; j < myToggles.Length; j++)
                    {
                        if (myToggles[j].name == "WeaponTab")
                        {
                            tradeRibbons[0] = myToggles[j];
                            tradeRibbons[0].button.onValueChanged.AddListener((value) =>
                            {
                                ChangeTab(0);
                            });
                        }
                        else if (myToggles[j].name == "ArmorTab")
                        {
                            tradeRibbons[1] = myToggles[j];
                            tradeRibbons[1].button.onValueChanged.AddListener((value) =>
                            {
                                ChangeTab(1);
                            });
                        }
                        else if (myToggles[j].name == "GemTab")
                        {
                            tradeRibbons[2] = myToggles[j];
                            tradeRibbons[2].button.onValueChanged.AddListener((value) =>
                            {
                                ChangeTab(2);
                            });
                        }
                        else if (myToggles[j].name == "ConsumableTab")
                        {
                            tradeRibbons[3] = myToggles[j];
                            tradeRibbons[3].button.onValueChanged.AddListener((value) =>
                            {
                                ChangeTab(3);
                            });
                        }
                        else if (myToggles[j].name == "JewelryTab")
                        {
                            tradeRibbons[4] = myToggles[j];
                            tradeRibbons[4].button.onValueChanged.AddListener((val) =>
                            {
                                ChangeTab(4);
                            });
                        }
                    }
                    break;
                // The character ribbons are matched by name to indices 0 to 6, the same indices
                // that tavernCharacters uses for its selected character.
                case "SharedStashRibbonGroup ":
                    myToggles = xx[i].GetComponentsInChildren<MyToggleButton>();

                    for (int j = 0; j < myToggles.Length; j++)
                    {
                        if (myToggles[j].name == "Mage ribbon")
                        {
                            ribbons[0] = myToggles[j];
                        }
                        else if (myToggles[j].name == "Archer ribbon")
                        {
                            ribbons[1] = myToggles[j];
                        }
                        else if (myToggles[j].name == "Paladin ribbon")
                        {
                            ribbons[2] = myToggles[j];
                        }
                        else if (myToggles[j].name == "Warlock ribbon")
                        {
                            ribbons[3] = myToggles[j];
                        }
                        else if (myToggles[j].name == "Rogue ribbon")
                        {
                            ribbons[4] = myToggles[j];
                        }
                        else if (myToggles[j].name == "Warrior ribbon")
                        {
                            ribbons[5] = myToggles[j];
                        }
                        else if (myToggles[j].name == "Summoner ribbon")
                        {
                            ribbons[6] = myToggles[j];
                        }
                    }

                    // Any ribbon change redraws the bag grid. This loop needs all seven ribbon
                    // names to have been found above.
                    for (int j = 0; j < ribbons.Length; j++)
                    {
                        ribbons[j].button.onValueChanged.AddListener((val) =>
                        {
                            UpdateItems();
                        });
                    }
                    break;
                // Each bag-grid child is wrapped in a new InventoryCell in child order, and that
                // order is the bag slot order that UpdateItems relies on.
                case "PlayersGrid":
                    inventoryCells = new InventoryCell[xx[i].childCount];
                    for (int j = 0; j < xx[i].childCount; j++)
                    {
                        InventoryCell invCel = new InventoryCell();
                        invCel.gameObject = xx[i].GetChild(j).gameObject;
                        inventoryCells[j] = invCel;
                    }
                    break;
                // Shop cells are wrapped the same way. Their order is the slot order of one
                // savedItems row.
                case "TradeGrid":
                    tradeCells = new InventoryCell[xx[i].childCount];
                    for (int j = 0; j < xx[i].childCount; j++)
                    {
                        InventoryCell invCel = new InventoryCell();
                        invCel.gameObject = xx[i].GetChild(j).gameObject;
                        tradeCells[j] = invCel;
                    }
                    break;
                case "SortingButton":
                    sortingButton = xx[i].GetComponent<Button>();
                    sortingButton.onClick.AddListener(() =>
                    {
                        SortItems();
                    });
                    break;
            }
        }

        sprite = refreshBtn.spriteState.disabledSprite;

        // The shop cells are included in this first pass, but the second loop below gives each of
        // them a fresh triggers list. In the end only the bag cells keep this set of handlers.
        List<InventoryCell> cellsList = new List<InventoryCell>(inventoryCells);

        cellsList.AddRange(tradeCells);

        for (int i = 0; i < cellsList.Count; i++)
        {
            InventoryCell cell = cellsList[i];

            EventTrigger trigger = cellsList[i].gameObject.GetComponent<EventTrigger>() ?? cellsList[i].gameObject.AddComponent<EventTrigger>();
            // Replacing the list drops any trigger entries that were already on the cell.
            trigger.triggers = new List<EventTrigger.Entry>();

            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.Drag;
            // Drag events are acted on only while the left button is held.
            entry.callback.AddListener((eventData) => {
                if (!Input.GetMouseButton(0))
                    return;
                OnDrag(); 
            });
            trigger.triggers.Add(entry);

            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.BeginDrag;
            entry.callback.AddListener((eventData) => {
                if (!Input.GetMouseButton(0))
                    return;
                OnDragStart(cell);
                SetCursor(cell, true);
            });
            trigger.triggers.Add(entry);

            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.EndDrag;
            // A drop is handled only if the left button was released in this frame; otherwise
            // OnDragEnd does not run and DragableObject data stays set.
            entry.callback.AddListener((eventData) => {
                if (!Input.GetMouseButtonUp(0))
                    return;
                OnDragEnd(cell);
                SetCursor(cell);
            });
            trigger.triggers.Add(entry);

            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            // Both PointerClick entries on a bag cell run for the same click, in the order they
            // were added. A right click here identifies or unseals the item, and the tooltip is
            // then hidden and shown again so it describes the changed item.
            entry.callback.AddListener((eventData) =>
            {
                if (Input.GetMouseButtonDown(1))
                {
                    UnsealItem(cell);
                    UpdateItems();
                }

                SetCursor(cell, false, true);
                Tooltip.inst.HideTooltip();
                Tooltip.inst.ShowTooltip(eventData as PointerEventData, cell);
            });
            trigger.triggers.Add(entry);

            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.Deselect;
            entry.callback.AddListener((eventData) => 
            {
                SetCursor(cell);
            });
            trigger.triggers.Add(entry);

            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerEnter;
            entry.callback.AddListener((eventData) => { //this even will trigger also for slots when dragging
                if (DragableObject.inst.data == null) //this will skip the tooltip function also for slots when dragging
                {
                    SetCursor(cell);
                }
                Tooltip.inst.ShowTooltip(eventData as PointerEventData, cell);
            });
            trigger.triggers.Add(entry);

            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerExit;
            entry.callback.AddListener((eventData) => { //this even will trigger also for slots when dragging
                if (DragableObject.inst.data == null)
                    UnSetCursor();
                Tooltip.inst.HideTooltip();
            });
            trigger.triggers.Add(entry);

            // A left click counts toward the double-click sale. A shift click splits a stack
            // whichever button was used.
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener((eventData) => {

                if (Input.GetMouseButtonDown(0))
                {
                    OnLeftClick(cell);
                }

                if (shiftSelected)
                {
                    Split(cell);
                }
            });
            trigger.triggers.Add(entry);

        }

        // Shop cells get their own handler set. Unlike bag cells, a right click on them buys at
        // once, and they have no unseal or split.
        cellsList = new List<InventoryCell>(tradeCells);

        for (int i = 0; i < cellsList.Count; i++)
        {
            InventoryCell cell = cellsList[i];

            EventTrigger trigger = cellsList[i].gameObject.GetComponent<EventTrigger>() ?? cellsList[i].gameObject.AddComponent<EventTrigger>();
            trigger.triggers = new List<EventTrigger.Entry>();

            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.Drag;
            entry.callback.AddListener((eventData) => {
                if (!Input.GetMouseButton(0))
                    return;
                OnDrag();
            });
            trigger.triggers.Add(entry);

            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.BeginDrag;
            entry.callback.AddListener((eventData) => {
                if (!Input.GetMouseButton(0))
                    return;
                OnDragStart(cell);
                SetCursor(cell, true);
            });
            trigger.triggers.Add(entry);

            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.EndDrag;
            entry.callback.AddListener((eventData) => {
                if (!Input.GetMouseButtonUp(0))
                    return;
                OnDragEnd(cell);
                SetCursor(cell);
            });
            trigger.triggers.Add(entry);

            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerEnter;
            entry.callback.AddListener((eventData) => { //this even will trigger also for slots when dragging
                if (DragableObject.inst.data == null) //this will skip the tooltip function also for slots when dragging
                {
                    SetCursor(cell);
                }
                Tooltip.inst.ShowTooltip(eventData as PointerEventData, cell);
            });
            trigger.triggers.Add(entry);

            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerExit;
            entry.callback.AddListener((eventData) => { //this even will trigger also for slots when dragging
                if (DragableObject.inst.data == null)
                    UnSetCursor();
                Tooltip.inst.HideTooltip();

            });
            trigger.triggers.Add(entry);

            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            // A left click starts the double-click buy check; a right click buys straight away
            // through OnRightClick.
            entry.callback.AddListener((eventData) =>
            {
                if (Input.GetMouseButtonDown(0))
                {
                    OnLeftClick(cell);
                }
                else if (Input.GetMouseButtonDown(1))
                {
                    OnRightClick(cell);
                }
                SetCursor(cell, false, true);
            });
            trigger.triggers.Add(entry);

            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.Deselect;
            entry.callback.AddListener((eventData) => {
                // On deselect the cursor is reset only when the left button was just released or
                // the cursor is not already the default.
                if (Input.GetMouseButtonUp(0) || !DefaultCursorIsActive())
                {
                    SetCursor(cell);
                }
            });
            trigger.triggers.Add(entry);
        }

        // The refresh button keeps any trigger entries it already has, and gains tooltip show and
        // hide handlers.
        EventTrigger.Entry entryExit = new EventTrigger.Entry();
        EventTrigger triggerX = refreshBtn.gameObject.GetComponent<EventTrigger>() ?? refreshBtn.gameObject.AddComponent<EventTrigger>();

        EventTrigger.Entry entryEnter = new EventTrigger.Entry();
        entryEnter.eventID = EventTriggerType.PointerEnter;
        entryEnter.callback.AddListener((eventData) => {
            Tooltip.inst.ShowTooltip(eventData as PointerEventData, "GeneralTooltip", ScriptLocalization.Get("Refresh"), ScriptLocalization.Get("Refresh Description"));
        });
        triggerX.triggers.Add(entryEnter);

        triggerX = refreshBtn.gameObject.GetComponent<EventTrigger>() ?? refreshBtn.gameObject.AddComponent<EventTrigger>();
        entryExit = new EventTrigger.Entry();
        entryExit.eventID = EventTriggerType.PointerExit;
        entryExit.callback.AddListener((eventData) => {
            Tooltip.inst.HideTooltip();
        });
        triggerX.triggers.Add(entryExit);

        // The open animation scales the first child back to this size.
        defaultSize = gameObject.transform.GetChild(0).gameObject.transform.localScale;

        // The window stays hidden until OpenWindow activates it.
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Escape closes the window unless a drag is in progress. Shift is tracked by key down and key
    /// up events, so a press made while the window is inactive, when Update does not run, is not
    /// seen.
    /// </summary>
    public void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && !dragging)
        {
            Tooltip.inst.HideTooltip();
            CloseWindow();
        }
        if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift))
        {
            shiftSelected = true;
        }
        if (Input.GetKeyUp(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.RightShift))
        {
            shiftSelected = false;
        }
    }
    /// <summary>
    /// Buys the clicked shop item when CanBuy allows it. The grid is redrawn either way, and the
    /// shared item field is cleared afterward.
    /// </summary>
    private void OnRightClick(InventoryCell cell)
    {
        if (cell == null) return;

        item = cell.item;

        if (CanBuy(item, cell))
        {
            Buy(ref item); //shopping functions
        }

        UpdateItems();

        item = null;
    }
    /// <summary>
    /// Charges the full itemValue, then removes the same item instance from whichever shop cell
    /// holds it. It tries Combineitems against each bag slot and stops at the first merge. If the
    /// reference is still non-null after that, the item goes into the first empty slot, and
    /// reaching that slot is what triggers the legendary or gem-stack achievement.
    /// </summary>
    void Buy(ref BaseItem item)
    {
        Global.uiSound.TradingSound();
        Global.player.goldValue -= item.itemValue;

        for (int i = 0; i < tradeCells.Length; i++)
        {
            if (tradeCells[i].item == item)
            {
                tradeCells[i].item = null;
                break;
            }
        }

        for (int i = 0; i < currentbag.items.Length; i++)
        {
            // Both arguments are passed by reference, so Combineitems can change the bag slot and
            // the carried item.
            if (Inventory.inst.Combineitems(ref currentbag.items[i].item, ref item))
                break;
        }

        if (item != null)
        {
            for (int i = 0; i < currentbag.items.Length; i++)
            {
                if (currentbag.items[i].item == null)
                {
                    if (item is EquipableItem && item.qualitylevel == 5)
                        AchievementsController.inst.LegendaryItemLooted(1);
                    else if (item is ConsumableGem || item is LegacyGem)
                    {
                        int itemsInStack;
                        if (item is ConsumableGem gem)
                            itemsInStack = gem.itemsInStack;
                        else          
                            itemsInStack = (item as LegacyGem).itemsInStack;

                        AchievementsController.inst.GemsLooted(Global.player, itemsInStack);
                    }
                    currentbag.items[i].item = item;
                    item = null;
                    break;
                }
            }
        }
    }
    /// <summary>
    /// True only when the cell is one of the shop cells, the item exists, gold is at least its
    /// value and CheckInventoryItems accepts the bag cells. For example, 250 gold against a 300
    /// item gives false.
    /// </summary>
    bool CanBuy(BaseItem item, InventoryCell cell)
    {
        return ExtensionMethods.ContainsOne(tradeCells, cell) && item != null && Global.player.goldValue >= item.itemValue && ExtensionMethods.CheckInventoryItems(inventoryCells);
    }
    /// <summary>
    /// Credits the taxed price, switches the shop to the item's tab so the item lands in the row it
    /// belongs to, and adds it to the shop when CheckInventoryItems accepts the shop cells. The
    /// caller's reference is cleared.
    /// </summary>
    void Sell(ref BaseItem item)
    {
        Global.uiSound.TradingSound();
        Global.player.goldValue += GetSellPrice(item.itemValue);
        ItemTabCheck(item);
        if (ExtensionMethods.CheckInventoryItems(tradeCells))
        {
            AddItem(item);
        }
        item = null;
    }
    /// <summary>
    /// With a tax of 50, the factor is 1 - 50/100 = 0.5. An item worth 300 sells for 150, and one
    /// worth 250 sells for 125.
    /// </summary>
    int GetSellPrice(int itemPrice)
    {
        return Mathf.RoundToInt(itemPrice * (1f - tradeTax / 100f));
    }
    /// <summary>
    /// An item currently in any shop cell, matched by reference, shows its full buy price; any
    /// other item shows what it would sell for. A 400 item shows 400 in the shop and 200 in the
    /// bag.
    /// </summary>
    public int GetItemDisplayPrice(BaseItem item)
    {
        if (tradeCells.Any(cell => cell.item == item))
        {
            return item.itemValue;
        }
        return GetSellPrice(item.itemValue);
    }
    /// <summary>
    /// Acts as a toggle: if the window is already active it is closed instead. Otherwise the tab is
    /// reset and the window is shown and animated. Ribbons of captured characters are disabled,
    /// stock is generated if flagged, tab 0 is loaded and the current character's ribbon is turned
    /// on.
    /// </summary>
    public void OpenWindow()
    {
        if (gameObject.activeSelf)
        {
            CloseWindow();
            return;
        }
        Global.uiSound.OpenUISound();
        Global.activeScreen = ActiveScreenType.Trade;
        _selectedTabIndex = -1;
        isOpen = true;

        gameObject.SetActive(true);
        gameObject.transform.GetChild(0).gameObject.OpenWindowAnimation(defaultSize);

        for (int i = 0; i < colliders.Length; i++)
            colliders[i].enabled = true;

        if (currentbag == null || characterType != Global.player.type)
            characterType = Global.player.type;

        for (int i = 0; i < ribbons.Length; i++)
            ribbons[i].button.interactable = true;

        // A captured character's ribbon is found by checking whether the ribbon object's name
        // contains the character enum's text, and that ribbon is made non-interactable.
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

        if (generate)
        {
            GenerateItems();
            refreshPrice = 300;
            generate = false;
        }

        // selectedTabIndex reads 0 here because the field is -1, and assigning 0 inside ChangeTab
        // counts as a change, so the first tab toggle is driven on. No tab crosses into or out of
        // gems, so ChangeTab skips its own refresh and the call below does it.
        ChangeTab(selectedTabIndex);
        ribbons[tavernCharacters.selectedCharacterIndex].isOn = true;

        UpdateItems();
    }
    /// <summary>
    /// Hides the window, shows the character information window, resets the cursor and advances the
    /// tutorial unless the save's tutorial flag is set. isOpen is cleared only in the Tavern scene
    /// branch, which also stores the player's current data in the save and writes the save.
    /// </summary>
    public void CloseWindow()
    {
        gameObject.SetActive(false);

        CharacterInformationUIController.inst.ShowInformationWindow(Global.player);
        UnSetCursor();

        if (!SaveManager.inst.initialSave.tutorial)
            TutorialUI.inst.NextTutorial();
        Global.uiSound.CloseUISound();

        if (isOpen)
        {
            if (SceneManager.GetActiveScene().name == "Tavern")
            {
                ribbons[tavernCharacters.selectedCharacterIndex].isOn = false;
                isOpen = false;

                for (int i = 0; i < SaveManager.inst.initialSave.players.Count; i++)
                {
                    if (SaveManager.inst.initialSave.players[i].characterEnum == Global.player.type)
                    {
                        // The player entry with the same character type is overwritten with a
                        // fresh SaveCharacter snapshot. If that snapshot has no skills array, an
                        // empty one of seven is created before saving.
                        SaveManager.inst.initialSave.players[i] = Global.player.SaveCharacter();
                        if (SaveManager.inst.initialSave.players[i].skills == null)
                        {
                            SaveManager.inst.initialSave.players[i].skills = new BaseSkill[7];
                        }
                        SaveManager.inst.SaveGame(0.0f);
                        break;
                    }
                }
            }
        }
        Global.activeScreen = ActiveScreenType.None;
    }
    /// <summary>
    /// Halves a stackable consumable into the first empty bag slot, and needs at least two in the
    /// stack plus one empty slot. For a stack of 7, a clone with 7/2 = 3 goes to the empty slot and
    /// the original keeps 4. The grid shows the new stack after the next UpdateItems.
    /// </summary>
    public void Split(InventoryCell cell)
    {
        if (cell.item is ConsumableItem && cell.item.stackable)
        {
            ConsumableItem consumableItem = (ConsumableItem)cell.item;
            if (consumableItem.itemsInStack > 1 && ExtensionMethods.EmptySlotCount(currentbag) >= 1)
            {
                for (int i = 0; i < currentbag.items.Length; i++)
                {
                    if (currentbag.items[i].item == null)
                    {
                        int startStack = consumableItem.itemsInStack / 2;


                        currentbag.items[i].item = consumableItem.Clone();
                        (currentbag.items[i].item as ConsumableItem).itemsInStack = startStack;

                        consumableItem.itemsInStack -= startStack;
                        if (consumableItem.itemsInStack <= 0)
                            consumableItem = null;

                        cell.item = consumableItem;

                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Rebuilds the bag cells from currentbag and marks equipment above the player's level. It
    /// shows the broken frame for gear at zero durability, or hides the frame, and copies the shop
    /// cells back into savedItems. Finally it refreshes the refresh button, the potion bar and both
    /// gold labels.
    /// </summary>
    public void UpdateItems()
    {
        //this will update the level compared to player level
        if (selectedTabIndex != 2)
        {
            for (int i = 0; i < inventoryCells.Length; i++)
            {
                inventoryCells[i].item = currentbag.items[i].item;
                // Only identified equipment can be marked. An identified item of level 12 with a
                // level 10 player is marked; an unidentified one never is.
                inventoryCells[i].levelToBig = inventoryCells[i].item != null && inventoryCells[i].item is EquipableItem && ((EquipableItem)inventoryCells[i].item).isIdentified && inventoryCells[i].item.itemLevel > Global.player.level;

                var x = inventoryCells[i].gameObject.GetComponentsInChildren<Image>();
                for (int j = 0; j < x.Length; j++)
                {
                    // Only the first Image whose sprite name contains "frame" is changed; the loop
                    // breaks after it in both branches.
                    if (x[j].sprite != null && x[j].sprite.name.Contains("frame") && inventoryCells[i].item != null && inventoryCells[i].item is EquipableItem && ((EquipableItem)inventoryCells[i].item).durability.current == 0)
                    {
                        x[j].sprite = Inventory.inst.brokenFrame;
                        x[j].enabled = true;
                        break;
                    }
                    else if (x[j].sprite != null && x[j].sprite.name.Contains("frame"))
                    {
                        x[j].enabled = false;
                        break;
                    }
                }
            }
        }
        else//if selected tab index is 2 it will turn off the frames, this is only for gems
        {
            // The gem bag never shows frames or level marks, so both are cleared for every cell.
            for (int i = 0; i < inventoryCells.Length; i++)
            {
                inventoryCells[i].levelToBig = false;//setting to false becasue no gems have levels
                inventoryCells[i].item = currentbag.items[i].item;

                var x = inventoryCells[i].gameObject.GetComponentsInChildren<Image>();
                for (int j = 0; j < x.Length; j++)
                {
                    if (x[j].sprite != null && x[j].sprite.name.Contains("frame"))
                    {
                        x[j].enabled = false;
                        break;
                    }
                }
            }
        }

        // Writing the shop cells back keeps the current savedItems row in step with purchases and
        // sales, so they survive a tab switch.
        for (int i = 0; i < savedItems.GetLength(1); i++)
        {
            //this will show if an item is above players level and the frame with highlight/anaimate
            tradeCells[i].levelToBig = tradeCells[i].item != null && tradeCells[i].item is EquipableItem && ((EquipableItem)tradeCells[i].item).isIdentified && tradeCells[i].item.itemLevel > Global.player.level;
            savedItems[selectedTabIndex, i] = tradeCells[i].item;
        }

        // The refresh button is disabled and its price turned red when gold is below the current
        // refresh price.
        if (Global.player.goldValue < refreshPrice)
        {
            refreshBtn.interactable = false;
            refreshCoins.color = Color.red;
        }
        else
        {
            refreshBtn.interactable = true;
            SpriteState refreshSpriteState = refreshBtn.spriteState;
            refreshSpriteState.disabledSprite = sprite;
            refreshCoins.color = new Color(0.4196079f, 0.3098039f, 0.2235294f);
        }

        ActionBar.inst.PotionUpdate();

        refreshCoins.text = refreshPrice.ToString();
        // Formats gold with the current culture's group separators, and shows a lone 0 for zero.
        coins.text = Global.player.goldValue.ToString("##,##0"); // currency format with commas
    }
    /// <summary>
    /// An unidentified piece of equipment is identified in place. A sealed item is replaced by what
    /// UnsealItem returns, and that result is written into the bag slot whose cell matches by
    /// reference. The caller redraws the grid afterward.
    /// </summary>
    void UnsealItem(InventoryCell cell)
    {
        if (cell.item is EquipableItem && !((EquipableItem)cell.item).isIdentified)
        {
            ((EquipableItem)cell.item).IdentifyItem(true, true);
            UpdateItems();
        }
        else if (cell.item != null && cell.item is SealedItem)
        {
            cell.item = ((SealedItem)cell.item).UnsealItem();

            for (int i = 0; i < inventoryCells.Length; i++)
            {
                if (inventoryCells[i] == cell)
                {
                    currentbag.items[i].item = inventoryCells[i].item;
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Clears the player flag and, when the cell holds an item, builds the drag visual from a copy
    /// of the cell's first child. It then takes the item out of its source, either a shop cell or a
    /// bag slot, redraws the grid, and stores the visual, the item and the source index for
    /// OnDragEnd.
    /// </summary>
    void OnDragStart(InventoryCell cell)
    {
        dragging = true;

        player = false;

        if (cell.item != null)
        {
            DragableObject.inst.transform.SetParent(gameObject.transform);
            DragableObject.inst.transform.localScale = new Vector3(2.8f, 2.8f, 2.8f);

            GameObject go = (GameObject)Instantiate(cell.gameObject.transform.GetChild(0).gameObject, Vector3.one, Quaternion.identity);
            go.transform.SetParent(DragableObject.inst.gameObject.transform);
            go.transform.localScale = gameObject.transform.localScale;
            // The carried object is placed at the mouse through the canvas camera and keeps its
            // current depth.
            DragableObject.inst.transform.position = mainCanvas.worldCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, DragableObject.inst.transform.position.z));
            go.transform.localPosition = Vector3.one;

            int index = 0;

            item = null;

            if (ExtensionMethods.ContainsOne(tradeCells, cell))
            {
                for (int i = 0; i < tradeCells.Length; i++)
                {
                    if (cell.Equals(tradeCells[i]))
                    {
                        index = i;
                        item = tradeCells[i].item;
                        tradeCells[i].item = null;
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < inventoryCells.Length; i++)
                {
                    if (cell.Equals(inventoryCells[i]))
                    {
                        item = currentbag.items[i].item;
                        currentbag.items[i].item = null;
                        index = i;
                        break;
                    }
                }
            }
            UpdateItems();

            // OnDragEnd reads these entries by position: 0 is the visual copy, 1 is the item and 2
            // is the source slot index.
            DragableObject.inst.data = new object[] { go, item, index };
            cell.item = null;
            DragableObject.inst.image.enabled = false;
            DragableObject.inst.gameObject.SetActive(true); //turn on the gameobject everytime that a reference is asigned
        }
    }
    /// <summary>
    /// Keeps the carried object under the mouse while a drag payload exists.
    /// </summary>
    void OnDrag()
    {
        if (DragableObject.inst.data != null)
        {
            DragableObject.inst.transform.position = mainCanvas.worldCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, DragableObject.inst.transform.position.z));
        }
    }
    /// <summary>
    /// The cell here is the one the drag started from. Drop targets are tried in order: bag grid,
    /// shop grid, character ribbons, then a raycast fallback. Each grid accepts the drop only if
    /// the nearest element is no farther than the spacing between that grid's first two cells. With
    /// cells 1.0 apart, a drop 0.6 from a bag cell lands in the bag.
    /// </summary>
    void OnDragEnd(InventoryCell cell)
    {
        dragging = false;
        if (DragableObject.inst.data == null) return;

        currentCell = cell;

        item = (BaseItem)DragableObject.inst.data[1];
        sourceIndex = (int)DragableObject.inst.data[2];

        float minDistance = 0.0f;
        float distance = 0.0f;

        int index = 0;

        bool itemIsDone = false;
        //this first if will run two times
        minDistance = Vector2.Distance(inventoryCells[0].gameObject.transform.position, inventoryCells[1].gameObject.transform.position); //find the distance to place the item when draging to another cell
        DragableObject.inst.transform.SetParent(inventoryCells[0].gameObject.transform.parent);
        index = inventoryCells.NearestElement(DragableObject.inst.transform.position, out distance); // what is the closest cell to cause a refrence to it

        // A drop on the bag from the shop is a purchase, if gold and bag space allow; otherwise
        // the item goes back to its shop slot. A drop from the bag rearranges the bag.
        if (distance <= minDistance)
        {
            if (ExtensionMethods.ContainsOne(tradeCells, cell))
            {
                if (item != null && Global.player.goldValue >= item.itemValue && ExtensionMethods.CheckInventoryItems(currentbag))
                {
                    Global.player.AddItemToInventory(item);
                    Global.uiSound.TradingSound();
                    Global.player.goldValue -= item.itemValue;
                }
                else
                {
                    tradeCells[sourceIndex].item = item;
                }
            }
            else
            {
                // Dragging from slot 3 onto slot 7: the item first returns to slot 3. If it does
                // not combine with slot 7's item, the two slots swap. If it does combine,
                // Combineitems has merged them.
                currentbag.items[sourceIndex].item = item;
                if (index != sourceIndex && !Inventory.inst.Combineitems(ref currentbag.items[sourceIndex].item, ref currentbag.items[index].item))
                {
                    currentbag.items[sourceIndex].item = currentbag.items[index].item;
                    currentbag.items[index].item = item; // puts your item in the place of the replaced item
                }
            }

            itemIsDone = true;
        }

        // A drop on the shop from the shop only puts the item back in its original slot. A drop
        // from the bag sells it.
        if (!itemIsDone)
        {
            DragableObject.inst.transform.SetParent(tradeCells[0].gameObject.transform);
            minDistance = Vector2.Distance(tradeCells[0].gameObject.transform.position, tradeCells[1].gameObject.transform.position);
            index = tradeCells.NearestElement(DragableObject.inst.transform.position, out distance); // what is the closest cell to cause a refrence to it

            if (distance <= minDistance)
            {
                if (ExtensionMethods.ContainsOne(tradeCells, cell))
                {
                    tradeCells[sourceIndex].item = item;
                }
                else
                {
                    Sell(ref item);
                }

                itemIsDone = true;
            }
        }

        if (!itemIsDone)
        {
            DragableObject.inst.transform.SetParent(inventoryCells[0].gameObject.transform);
            minDistance = Vector2.Distance(inventoryCells[0].gameObject.transform.position, inventoryCells[1].gameObject.transform.position); //find the distance to place the item when draging to another cell

            // Ribbons use the bag cell spacing as their drop threshold.
            index = ribbons.NearestElement(DragableObject.inst.transform.position, out distance);

            if (distance <= minDistance)
            {
                // From the shop, dropping on a ribbon selects that character and then runs the
                // same purchase as a bag drop. From the bag, the item moves only if the target
                // character's bag passes CheckInventoryItems: the gem bag (index 1) while the gem
                // tab is open, the main bag otherwise. Otherwise the item is returned, as it is
                // first when the ribbon is not interactable (a captured hero's).
                if (!ribbons[index].button.interactable)
                {
                    ReturnItem();
                }
                else if (ExtensionMethods.ContainsOne(tradeCells, cell))
                {
                    ribbons[tavernCharacters.selectedCharacterIndex].isOn = false;
                    tavernCharacters.selectedCharacterIndex = index;
                    ribbons[tavernCharacters.selectedCharacterIndex].isOn = true;
                    if (item != null && Global.player.goldValue >= item.itemValue && ExtensionMethods.CheckInventoryItems(currentbag))
                    {
                        Global.uiSound.TradingSound();
                        Global.player.AddItemToInventory(item);
                        Global.player.goldValue -= item.itemValue;
                    }
                    else
                    {
                        tradeCells[sourceIndex].item = item;
                    }
                }
                else if (ExtensionMethods.CheckInventoryItems(SaveManager.inst.initialSave.GetPlayerDataByType(tavernCharacters.GetPLayerType(index)).inventory[selectedTabIndex == 2 ? 1 : 0]))
                {
                    ribbons[tavernCharacters.selectedCharacterIndex].isOn = false;
                    tavernCharacters.selectedCharacterIndex = index;
                    ribbons[tavernCharacters.selectedCharacterIndex].isOn = true;

                    Global.player.AddItemToInventory(item, false, false);
                }
                else
                {
                    ReturnItem();
                }
                itemIsDone = true;
            }
        }

        // Nothing was hit, so the code raycasts from the mouse. A hit on the object named
        // Background returns the item. Otherwise a bag item triggers a dispose confirmation, and a
        // shop item is returned.
        if (!itemIsDone)
        {
            RaycastHit[] hits;
            hits = Physics.RaycastAll(mainCanvas.worldCamera.ScreenPointToRay(Input.mousePosition));
            if (hits != null)
            {
                //this goes through all the raycasts until it hits background
                for (int i = 0; i < hits.Length; i++)
                {
                    if (hits[i].collider.gameObject.transform.name == "Background")
                    {
                        ReturnItem();
                        itemIsDone = true;
                        break;
                    }
                }

                if (!itemIsDone && ExtensionMethods.ContainsOne(inventoryCells, cell))
                {
                    // A copy is kept in returnItem so that No in the box can still give the item
                    // back, even if the shared item field is cleared before the player answers.
                    returnItem = item;
                    returnIndex = sourceIndex;

                    Global.messageBox.CallMessageBox(string.Format(ScriptLocalization.Get("Dispose item"), item.itemName), 2,
                        string.Format(ScriptLocalization.Get("Yes"), new object[0]).ToUpper(),
                        string.Format(ScriptLocalization.Get("No"), new object[0]).ToUpper(),
                        delegate
                        {
                            // Choosing Yes drops the only reference to the item, which is how
                            // disposal happens.
                            item = null;
                            Inventory.inst.UpdateInventory();
                        }, ReturnItem);
                }
                else
                    ReturnItem();
            }
            else if (ExtensionMethods.ContainsOne(tradeCells, cell))
            {
                ReturnItem();
            }
        }

        // The flag makes the next SetCursor call reset the cursor to the default once.
        player = true;
        UpdateItems();

        // The carrier is hidden and its payload cleared, and its first child, the visual copy made
        // at drag start, is destroyed. The carrier's scale is reset for the next drag.
        DragableObject.inst.gameObject.SetActive(false);
        DragableObject.inst.image.enabled = true;

        DragableObject.inst.data = null;

        Destroy(DragableObject.inst.transform.GetChild(0).gameObject);
        DragableObject.inst.transform.localScale = Vector3.one;
    }
    /// <summary>
    /// Counts clicks on a cell. The first click records the cell and schedules
    /// CheckMouseDoubleClick after mouseTimerLimit seconds; further clicks inside that window only
    /// raise the count.
    /// </summary>
    void OnLeftClick(InventoryCell cell)
    {
        item = cell.item;
        if (cell != null && item == cell.item)
        {
            mouseClicks++;
            if (mouseClicksStarted) return;
            currentCell = cell;
            mouseClicksStarted = true;
            // Invoke calls the method by its string name, so renaming CheckMouseDoubleClick would
            // stop double-clicks without a compile error.
            Invoke("CheckMouseDoubleClick", mouseTimerLimit);
        }
    }
    /// <summary>
    /// Puts an item into the shop grid. A consumable is first merged into shop items it Equals.
    /// Overflow above maxStack stays on the incoming item and the loop moves on to the next match.
    /// What remains goes as a clone into the first empty cell. Returns true only for that
    /// placement; a full merge leaves the item null and returns false.
    /// </summary>
    bool AddItem(BaseItem item)
    {
        if (item is ConsumableItem)
        {
            for (int i = 0; i < tradeCells.Length; i++)
            {
                if (tradeCells[i].item != null && tradeCells[i].item.Equals(item))
                {
                    ConsumableItem consumableItem = item as ConsumableItem;
                    ConsumableItem sameConsumableItem = tradeCells[i].item as ConsumableItem;

                    sameConsumableItem.itemsInStack += consumableItem.itemsInStack;

                    // A shop stack of 18 with a max of 20 receiving 5 reaches 23. The shop stack
                    // is capped at 20 and 3 stays on the incoming item for the next match or an
                    // empty cell.
                    if (sameConsumableItem.itemsInStack > sameConsumableItem.maxStack)
                    {
                        int diff = sameConsumableItem.itemsInStack - sameConsumableItem.maxStack;
                        consumableItem.itemsInStack = diff;
                        sameConsumableItem.itemsInStack = sameConsumableItem.maxStack;
                        UpdateItems();
                    }
                    else
                    {
                        item = null;
                        tradeCells[i].item = sameConsumableItem;
                        UpdateItems();
                        break;
                    }
                    tradeCells[i].item = sameConsumableItem;
                }
            }
        }

        for (int i = 0; i < tradeCells.Length; i++)
        {
            if (tradeCells[i].item == null && item != null)
            {
                tradeCells[i].item = item.Clone();

                // The shop cell gets a clone, but the original sold potion fills the action bar
                // slot if it is empty: slot 0 for health potions, slot 1 for any other type.
                if (item is Potion)
                {
                    int index = (((ConsumableItem)item).consumableType == BuffEffectType.Health) ? 0 : 1;
                    if (item != null && ActionBar.inst.potionButtons[index].potion == null)
                    {
                        ActionBar.inst.potionButtons[index].potion = Global.player.potions[index] = item as Potion;
                    }
                }

                UpdateItems();
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Runs once the double-click window ends. With exactly two clicks, a bag item is removed from
    /// its slot by reference and sold, and a shop item is bought if CanBuy allows. Any other count
    /// only resets the counter, and the grid is redrawn in every case.
    /// </summary>
    void CheckMouseDoubleClick()
    {
        item = currentCell.item;

        if (mouseClicks == 2)
        {
            if (ExtensionMethods.ContainsOne(inventoryCells, currentCell) && item != null)
            {
                for (int i = 0; i < currentbag.items.Length; i++)
                {
                    if (currentbag.items[i].item == item)
                    {
                        currentbag.items[i].item = null;
                        break;
                    }
                }
                Sell(ref item); //remove items
            }
            else if (CanBuy(item, currentCell))
            {
                Buy(ref item); //shopping functions
            }
        }

        mouseClicksStarted = false;
        mouseClicks = 0;
        UpdateItems();
        item = null;
    }
    /// <summary>
    /// If the drag began in the shop, the item goes back through AddItem, into the first free cell
    /// or merged with a matching stack rather than its original slot. Otherwise it is given to the
    /// player through AddItemToInventory, using item or else returnItem. Both fields are cleared
    /// afterward.
    /// </summary>
    void ReturnItem()
    {
        if (ExtensionMethods.ContainsOne(tradeCells, currentCell))
        {
            AddItem(item);
        }
        else if (item != null)
        {
            Global.player.AddItemToInventory(item);
        }
        else if (returnItem != null)
        {
            Global.player.AddItemToInventory(returnItem);
        }
        returnIndex = 0;
        item = returnItem = null;
        UpdateItems();
    }
    /// <summary>
    /// Clears tab rows 0 to 4 and refills each from a temporary list. The list is emptied front to
    /// back, so items keep their insertion order and the list is empty again for the next tab.
    /// </summary>
    void GenerateItems()//this is for trade screen items gererated
    {
        int itemsInTab;

        List<BaseItem> tempoItems = new List<BaseItem>();
        SealedItem item;

        for (int j = 0; j < 5; j++)
        {
            for (int i = 0; i < savedItems.GetLength(1); i++)
            {
                savedItems[j, i] = null;
            }
        }

        // Random.Range with int arguments excludes the maximum, so (1, 4) gives 1 to 3. This makes
        // tab 0 hold 1 to 3 sealed weapons plus 5 to 8 weapons, 6 to 11 items in all.
        itemsInTab = UnityEngine.Random.Range(1, 4);
        for (int i = 0; i < itemsInTab; i++)                //adds sealed weapon to list
        {
            item = new SealedItem();
            // Sealed items get quality 1, 2, 3 in turn, so a count of 2 yields qualities 1 and 2.
            item.quality = i + 1;
            item.isWeapon = true;
            item.itemValue = Global.itemGenerator.GenerateSealedItemValue(Global.GetCurrentLevelIndex, item.quality);
            tempoItems.Add(item);
        }

        itemsInTab = UnityEngine.Random.Range(5, 9);
        for (int i = 0; i < itemsInTab; i++)                //adds generated weapon to list
        {
            tempoItems.Add(Global.itemGenerator.GenerateWeapon(ItemType.empty, ItemMaterialType.None));
        }

        itemsInTab = tempoItems.Count;
        for (int i = 0; i < itemsInTab; i++)                     //moves all items from list into the first tab
        {
            // The item is always taken from index 0 and then removed, so slot i receives the i-th
            // item added.
            savedItems[0, i] = tempoItems[0];
            tempoItems.RemoveAt(0);
        }

        //-------------------------------------------------------------------------------

        itemsInTab = UnityEngine.Random.Range(1, 4);
        for (int i = 0; i < itemsInTab; i++)                //adds sealed armor to list
        {
            item = new SealedItem();
            item.quality = i + 1;
            item.isArmor = true;
            item.itemValue = Global.itemGenerator.GenerateSealedItemValue(Global.GetCurrentLevelIndex, item.quality);
            tempoItems.Add(item);
        }

        itemsInTab = UnityEngine.Random.Range(2, 4);
        for (int i = 0; i < itemsInTab; i++)                //adds generated armor to list
        {
            tempoItems.Add(Global.itemGenerator.GenerateArmor(0, 0, ItemMaterialType.None));
        }

        itemsInTab = UnityEngine.Random.Range(1, 3);
        for (int i = 0; i < itemsInTab; i++)                //adds generated shield to list
        {
            tempoItems.Add(Global.itemGenerator.GenerateShield(0, 0, ItemMaterialType.None));
        }

        itemsInTab = UnityEngine.Random.Range(2, 4);
        for (int i = 0; i < itemsInTab; i++)                //adds generated helmet to list
        {
            tempoItems.Add(Global.itemGenerator.GenerateHemlet(0, 0, ItemMaterialType.None));
        }

        // Tab 1 holds 1 to 3 sealed armors, 2 to 3 armors, 1 to 2 shields and 2 to 3 helmets, 6 to
        // 11 items in all.
        itemsInTab = tempoItems.Count;
        for (int i = 0; i < itemsInTab; i++)                     //moves all items from list into the second tab
        {
            savedItems[1, i] = tempoItems[0];
            tempoItems.RemoveAt(0);
        }

        //---------------------------------------------------------------------

        itemsInTab = UnityEngine.Random.Range(1, 7);
        // Tab 2 is written directly with 1 to 6 consumable gems of grade 1 to 3, without using the
        // temporary list.
        for (int i = 0; i < itemsInTab; i++)                //adds generated gem to list
        {
            savedItems[2, i] = Global.itemGenerator.GenerateConsumableGem(elementType: Global.itemGenerator.GetConsumableElements, grade: UnityEngine.Random.Range(1, 4));
        }

        //-------------------------------------------------------------------

        itemsInTab = UnityEngine.Random.Range(1, 3);
        for (int i = 0; i < itemsInTab; i++)                //adds generated heal potion to list
        {
            tempoItems.Add(Global.itemGenerator.GeneratePotion(BuffEffectType.Health, UnityEngine.Random.Range(1, 4)));
        }

        itemsInTab = UnityEngine.Random.Range(1, 3);
        for (int i = 0; i < itemsInTab; i++)                //adds generated mana potion to list
        {
            tempoItems.Add(Global.itemGenerator.GeneratePotion(BuffEffectType.Mana, UnityEngine.Random.Range(1, 4)));
        }

        itemsInTab = UnityEngine.Random.Range(1, 4);
        for (int i = 0; i < itemsInTab; i++)                //adds generated health food to list
        {
            tempoItems.Add(Global.itemGenerator.GenerateFood(BuffEffectType.Health, UnityEngine.Random.Range(1, 4)));
        }

        itemsInTab = UnityEngine.Random.Range(1, 4);
        for (int i = 0; i < itemsInTab; i++)                //adds generated food to list
        {
            tempoItems.Add(Global.itemGenerator.GenerateFood(BuffEffectType.Mana, UnityEngine.Random.Range(1, 4)));
        }

        // Tab 3 holds 1 to 2 health potions, 1 to 2 mana potions and 1 to 3 of each food type, 4
        // to 10 items in all.
        itemsInTab = tempoItems.Count;
        for (int i = 0; i < itemsInTab; i++)                     //moves all items from list into the fourth tab
        {
            savedItems[3, i] = tempoItems[0];
            tempoItems.RemoveAt(0);
        }

        // itemsInTab still holds the count just moved, so the scroll takes the first free slot.
        // With 7 items in slots 0 to 6, it goes into slot 7.
        savedItems[3, itemsInTab] = new ScrollOfReturn(1);

        //------------------------------------------------------------------

        itemsInTab = UnityEngine.Random.Range(1, 4);
        for (int i = 0; i < itemsInTab; i++)                //adds sealed gem to list
        {
            item = new SealedItem();
            item.quality = i + 1;
            item.isGem = true;
            item.itemValue = Global.itemGenerator.GenerateSealedItemValue(Global.GetCurrentLevelIndex, item.quality);
            tempoItems.Add(item);
        }

        itemsInTab = UnityEngine.Random.Range(2, 4);
        for (int i = 0; i < itemsInTab; i++)                //adds generated ring to list
        {
            tempoItems.Add(Global.itemGenerator.GenerateRing(0, 0, ItemMaterialType.None));
        }

        // Range(2, 3) can only return 2, so the last tab always gets two amulets and two gems.
        // Together with 1 to 3 sealed gems and 2 to 3 rings, that makes 7 to 10 items.
        itemsInTab = UnityEngine.Random.Range(2, 3);
        for (int i = 0; i < itemsInTab; i++)                //adds generated amulet to list
        {
            tempoItems.Add(Global.itemGenerator.GenerateAmulet(0, 0, ItemMaterialType.None));
        }

        itemsInTab = UnityEngine.Random.Range(2, 3);
        for (int i = 0; i < itemsInTab; i++)                //adds generated gem to list
        {
            tempoItems.Add(Global.itemGenerator.GenerateGem(type: Global.itemGenerator.GetRandomGemElement, quality: 0));
        }

        itemsInTab = tempoItems.Count;
        for (int i = 0; i < itemsInTab; i++)                     //moves all items from list into the fifth tab
        {
            savedItems[4, i] = tempoItems[0];
            tempoItems.RemoveAt(0);
        }
    }
    /// <summary>
    /// The bag redraw is needed only when moving into or out of tab 2, because that is when
    /// currentbag switches bags. Going from 0 to 3 skips it; going from 3 to 2 runs it. The old tab
    /// is read before the assignment below.
    /// </summary>
    void ChangeTab(int index) //this is to change a tab of the shop window to another tab of of the shop window 
    {
        bool refreshInventory = ((selectedTabIndex != 2 && index == 2) || (selectedTabIndex == 2 && index != 2));

        // Assigning through the property also drives the matching tab toggle on.
        selectedTabIndex = index;
        for (int i = 0; i < tradeCells.Length; i++)
        {
            tradeCells[i].item = savedItems[index, i];
            // The level mark is computed here as well as in UpdateItems, so it is correct even
            // when no redraw follows.
            tradeCells[i].levelToBig = tradeCells[i].item != null && tradeCells[i].item is EquipableItem && ((EquipableItem)tradeCells[i].item).isIdentified && tradeCells[i].item.itemLevel > Global.player.level;
        }

        if (refreshInventory) UpdateItems();
    }
    /// <summary>
    /// Chooses the shop tab for an item by its type and loads that tab. A type matching none of the
    /// checks leaves the current tab, which is still reloaded.
    /// </summary>
    void ItemTabCheck(BaseItem item)
    {
        if (item is Weapon)
            selectedTabIndex = 0;
        else if (item is Armor || item is Helmet || item is Shield)
            selectedTabIndex = 1;
        else if (item is Amulet || item is Ring || item is Gem)
            selectedTabIndex = 4;
        else if (item is Food || item is Potion || item is ScrollOfReturn || item is Miscellaneous)
            selectedTabIndex = 3;
        else if (item is ConsumableGem)
            selectedTabIndex = 2;

        ChangeTab(selectedTabIndex);
    }
    /// <summary>
    /// Needs enough gold for the current price. It regenerates every tab, charges the price, raises
    /// it by 50 (300, then 350, then 400) and reloads the open tab into the shop cells.
    /// </summary>
    void ReGenerate()//this is for regenerating trade screen shop item stock
    {
        if (Global.player.goldValue >= refreshPrice)
        {
            GenerateItems();
            Global.player.goldValue -= refreshPrice;
            refreshPrice += 50;

            for (int i = 0; i < tradeCells.Length; i++)
            {
                tradeCells[i].item = savedItems[selectedTabIndex, i];
            }

            UpdateItems();
        }
    }
    /// <summary>
    /// Precedence: a click shows the grab hand; a pending player flag resets to the default and
    /// clears the flag; a drag shows the grab hand; otherwise a cell holding an item shows the open
    /// hand. An empty cell with no flags leaves the cursor as it is.
    /// </summary>
    void SetCursor(InventoryCell cell, bool drag = false, bool click = false)
    {
        if (click)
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
        if (drag)
        {
            CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.grabHand;
            return;
        }
        if (cell.item != null)
            CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.enableHand;
    }
    void UnSetCursor()
    {
        CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
    }
    /// <summary>
    /// Compares the current cursor texture with the default by reference.
    /// </summary>
    bool DefaultCursorIsActive()
    {
        return CursorHandler.Instance.currentCursorTexture == CursorHandler.Instance.defaultCursor;
    }

    /// <summary>
    /// Direction of the next sort, flipped after each one; true means the next sort is descending.
    /// </summary>
    bool sortDown = true;

    /// <summary>
    /// Gives each bag item a sortingWeight, collects the non-empty bag slots, orders them by
    /// weight, then item level, then name, and writes them back to the front of the bag with empty
    /// slots after. It then flips the direction and swaps the sort button's sprites. An item that
    /// matches no weighting branch keeps whatever weight it already had.
    /// </summary>
    void SortItems()
    {
        List<BagItem> bagItemsList = new List<BagItem>();

        for (int i = 0; i < currentbag.items.Length; i++)
        {
            if (currentbag.items[i].item != null)
            {
                // The main-bag weights apply only when currentbag is the same object as the
                // player's first bag; otherwise the gem weights below are used.
                if (currentbag == Global.player.inventory[0])
                {
                    // Main-bag ranking from top to bottom: scroll of return 111, health potions
                    // 106 to 110, mana potions 101 to 105, other potions 100, health food 90 to
                    // 99, mana food 80 to 89, sealed items 75 to 79, equipment 5 to 74 and books 1
                    // to 4.
                    if (currentbag.items[i].item is ScrollOfReturn)
                    {
                        currentbag.items[i].item.sortingWeight = 111;
                    }
                    else if (currentbag.items[i].item is Potion)
                    {
                        if (((Potion)currentbag.items[i].item).effects[0].type == BuffEffectType.Health)
                        {
                            // Potion size comes from a substring of the name, tested from the
                            // largest down, so a name containing none of the words gets the lowest
                            // weight of its group.
                            if (((Potion)currentbag.items[i].item).itemName.Contains("Perfect"))
                                currentbag.items[i].item.sortingWeight = 110;
                            else if (((Potion)currentbag.items[i].item).itemName.Contains("Huge"))
                                currentbag.items[i].item.sortingWeight = 109;
                            else if (((Potion)currentbag.items[i].item).itemName.Contains("Large"))
                                currentbag.items[i].item.sortingWeight = 108;
                            else if (((Potion)currentbag.items[i].item).itemName.Contains("Medium"))
                                currentbag.items[i].item.sortingWeight = 107;
                            else
                                currentbag.items[i].item.sortingWeight = 106;
                        }
                        else if (((Potion)currentbag.items[i].item).effects[0].type == BuffEffectType.Mana)
                        {
                            if (((Potion)currentbag.items[i].item).itemName.Contains("Perfect"))
                                currentbag.items[i].item.sortingWeight = 105;
                            else if (((Potion)currentbag.items[i].item).itemName.Contains("Huge"))
                                currentbag.items[i].item.sortingWeight = 104;
                            else if (((Potion)currentbag.items[i].item).itemName.Contains("Large"))
                                currentbag.items[i].item.sortingWeight = 103;
                            else if (((Potion)currentbag.items[i].item).itemName.Contains("Medium"))
                                currentbag.items[i].item.sortingWeight = 102;
                            else
                                currentbag.items[i].item.sortingWeight = 101;
                        }
                        else
                        {
                            currentbag.items[i].item.sortingWeight = 100;
                        }
                    }
                    else if (currentbag.items[i].item is Food)
                    {
                        if (((Food)currentbag.items[i].item).effects[0].type == BuffEffectType.Health)
                        {
                            // Food is ranked by exact itemValue in steps of 100. A health food
                            // worth 700 gets 97, and any value not listed gets 90 (80 for mana
                            // food).
                            if (((Food)currentbag.items[i].item).itemValue == 900)
                                currentbag.items[i].item.sortingWeight = 99;
                            else if (((Food)currentbag.items[i].item).itemValue == 800)
                                currentbag.items[i].item.sortingWeight = 98;
                            else if (((Food)currentbag.items[i].item).itemValue == 700)
                                currentbag.items[i].item.sortingWeight = 97;
                            else if (((Food)currentbag.items[i].item).itemValue == 600)
                                currentbag.items[i].item.sortingWeight = 96;
                            else if (((Food)currentbag.items[i].item).itemValue == 500)
                                currentbag.items[i].item.sortingWeight = 95;
                            else if (((Food)currentbag.items[i].item).itemValue == 400)
                                currentbag.items[i].item.sortingWeight = 94;
                            else if (((Food)currentbag.items[i].item).itemValue == 300)
                                currentbag.items[i].item.sortingWeight = 93;
                            else if (((Food)currentbag.items[i].item).itemValue == 200)
                                currentbag.items[i].item.sortingWeight = 92;
                            else if (((Food)currentbag.items[i].item).itemValue == 100)
                                currentbag.items[i].item.sortingWeight = 91;
                            else
                                currentbag.items[i].item.sortingWeight = 90;
                        }
                        else if (((Food)currentbag.items[i].item).effects[0].type == BuffEffectType.Mana)
                        {
                            if (((Food)currentbag.items[i].item).itemValue == 900)
                                currentbag.items[i].item.sortingWeight = 89;
                            else if (((Food)currentbag.items[i].item).itemValue == 800)
                                currentbag.items[i].item.sortingWeight = 88;
                            else if (((Food)currentbag.items[i].item).itemValue == 700)
                                currentbag.items[i].item.sortingWeight = 87;
                            else if (((Food)currentbag.items[i].item).itemValue == 600)
                                currentbag.items[i].item.sortingWeight = 86;
                            else if (((Food)currentbag.items[i].item).itemValue == 500)
                                currentbag.items[i].item.sortingWeight = 85;
                            else if (((Food)currentbag.items[i].item).itemValue == 400)
                                currentbag.items[i].item.sortingWeight = 84;
                            else if (((Food)currentbag.items[i].item).itemValue == 300)
                                currentbag.items[i].item.sortingWeight = 83;
                            else if (((Food)currentbag.items[i].item).itemValue == 200)
                                currentbag.items[i].item.sortingWeight = 82;
                            else if (((Food)currentbag.items[i].item).itemValue == 100)
                                currentbag.items[i].item.sortingWeight = 81;
                            else
                                currentbag.items[i].item.sortingWeight = 80;
                        }
                    }
                    else if (currentbag.items[i].item is SealedItem)
                    {
                        // Sealed quality 5 gets 79, down to quality 1 at 75.
                        if (((SealedItem)currentbag.items[i].item).quality == 5)
                            currentbag.items[i].item.sortingWeight = 79;
                        else if (((SealedItem)currentbag.items[i].item).quality == 4)
                            currentbag.items[i].item.sortingWeight = 78;
                        else if (((SealedItem)currentbag.items[i].item).quality == 3)
                            currentbag.items[i].item.sortingWeight = 77;
                        else if (((SealedItem)currentbag.items[i].item).quality == 2)
                            currentbag.items[i].item.sortingWeight = 76;
                        else if (((SealedItem)currentbag.items[i].item).quality == 1)
                            currentbag.items[i].item.sortingWeight = 75;
                    }
                    else if (currentbag.items[i].item.qualitylevel == 5)
                    {
                        // Within each quality band, 14 item types are ranked from bow at the top
                        // down to gem. Quality 5 spans 74 to 61, and each lower quality drops the
                        // whole band by 14, so a quality 4 sword gets 56.
                        if (currentbag.items[i].item.itemType == ItemType.bow)
                        {
                            currentbag.items[i].item.sortingWeight = 74;
                        }
                        else if (currentbag.items[i].item.itemType == ItemType.shuriken)
                        {
                            currentbag.items[i].item.sortingWeight = 73;
                        }
                        else if (currentbag.items[i].item.itemType == ItemType.staff)
                        {
                            currentbag.items[i].item.sortingWeight = 72;
                        }
                        else if (currentbag.items[i].item.itemType == ItemType.sword2)
                        {
                            currentbag.items[i].item.sortingWeight = 71;
                        }
                        else if (currentbag.items[i].item.itemType == ItemType.sword)
                        {
                            currentbag.items[i].item.sortingWeight = 70;
                        }
                        else if (currentbag.items[i].item.itemType == ItemType.axe)
                        {
                            currentbag.items[i].item.sortingWeight = 69;
                        }
                        else if (currentbag.items[i].item.itemType == ItemType.hammer)
                        {
                            currentbag.items[i].item.sortingWeight = 68;
                        }
                        else if (currentbag.items[i].item.itemType == ItemType.dagger)
                        {
                            currentbag.items[i].item.sortingWeight = 67;
                        }
                        else if (currentbag.items[i].item.itemType == ItemType.shield)
                        {
                            currentbag.items[i].item.sortingWeight = 66;
                        }
                        else if (currentbag.items[i].item.itemType == ItemType.helmet)
                        {
                            currentbag.items[i].item.sortingWeight = 65;
                        }
                        else if (currentbag.items[i].item.itemType == ItemType.armor)
                        {
                            currentbag.items[i].item.sortingWeight = 64;
                        }
                        else if (currentbag.items[i].item.itemType == ItemType.amulet)
                        {
                            currentbag.items[i].item.sortingWeight = 63;
                        }
                        else if (currentbag.items[i].item.itemType == ItemType.ring)
                        {
                            currentbag.items[i].item.sortingWeight = 62;
                        }
                        else if (currentbag.items[i].item.itemType == ItemType.gem)
                        {
                            currentbag.items[i].item.sortingWeight = 61;
                        }
                    }
                    else if (currentbag.items[i].item.qualitylevel == 4)
                    {
                        if (currentbag.items[i].item.itemType == ItemType.bow)
                            currentbag.items[i].item.sortingWeight = 60;
                        else if (currentbag.items[i].item.itemType == ItemType.shuriken)
                            currentbag.items[i].item.sortingWeight = 59;
                        else if (currentbag.items[i].item.itemType == ItemType.staff)
                            currentbag.items[i].item.sortingWeight = 58;
                        else if (currentbag.items[i].item.itemType == ItemType.sword2)
                            currentbag.items[i].item.sortingWeight = 57;
                        else if (currentbag.items[i].item.itemType == ItemType.sword)
                            currentbag.items[i].item.sortingWeight = 56;
                        else if (currentbag.items[i].item.itemType == ItemType.axe)
                            currentbag.items[i].item.sortingWeight = 55;
                        else if (currentbag.items[i].item.itemType == ItemType.hammer)
                            currentbag.items[i].item.sortingWeight = 54;
                        else if (currentbag.items[i].item.itemType == ItemType.dagger)
                            currentbag.items[i].item.sortingWeight = 53;
                        else if (currentbag.items[i].item.itemType == ItemType.shield)
                            currentbag.items[i].item.sortingWeight = 52;
                        else if (currentbag.items[i].item.itemType == ItemType.helmet)
                            currentbag.items[i].item.sortingWeight = 51;
                        else if (currentbag.items[i].item.itemType == ItemType.armor)
                            currentbag.items[i].item.sortingWeight = 50;
                        else if (currentbag.items[i].item.itemType == ItemType.amulet)
                            currentbag.items[i].item.sortingWeight = 49;
                        else if (currentbag.items[i].item.itemType == ItemType.ring)
                            currentbag.items[i].item.sortingWeight = 48;
                        else if (currentbag.items[i].item.itemType == ItemType.gem)
                            currentbag.items[i].item.sortingWeight = 47;
                    }
                    else if (currentbag.items[i].item.qualitylevel == 3)
                    {
                        if (currentbag.items[i].item.itemType == ItemType.bow)
                            currentbag.items[i].item.sortingWeight = 46;
                        else if (currentbag.items[i].item.itemType == ItemType.shuriken)
                            currentbag.items[i].item.sortingWeight = 45;
                        else if (currentbag.items[i].item.itemType == ItemType.staff)
                            currentbag.items[i].item.sortingWeight = 44;
                        else if (currentbag.items[i].item.itemType == ItemType.sword2)
                            currentbag.items[i].item.sortingWeight = 43;
                        else if (currentbag.items[i].item.itemType == ItemType.sword)
                            currentbag.items[i].item.sortingWeight = 42;
                        else if (currentbag.items[i].item.itemType == ItemType.axe)
                            currentbag.items[i].item.sortingWeight = 41;
                        else if (currentbag.items[i].item.itemType == ItemType.hammer)
                            currentbag.items[i].item.sortingWeight = 40;
                        else if (currentbag.items[i].item.itemType == ItemType.dagger)
                            currentbag.items[i].item.sortingWeight = 39;
                        else if (currentbag.items[i].item.itemType == ItemType.shield)
                            currentbag.items[i].item.sortingWeight = 38;
                        else if (currentbag.items[i].item.itemType == ItemType.helmet)
                            currentbag.items[i].item.sortingWeight = 37;
                        else if (currentbag.items[i].item.itemType == ItemType.armor)
                            currentbag.items[i].item.sortingWeight = 36;
                        else if (currentbag.items[i].item.itemType == ItemType.amulet)
                            currentbag.items[i].item.sortingWeight = 35;
                        else if (currentbag.items[i].item.itemType == ItemType.ring)
                            currentbag.items[i].item.sortingWeight = 34;
                        else if (currentbag.items[i].item.itemType == ItemType.gem)
                            currentbag.items[i].item.sortingWeight = 33;
                    }
                    else if (currentbag.items[i].item.qualitylevel == 2)
                    {
                        if (currentbag.items[i].item.itemType == ItemType.bow)
                            currentbag.items[i].item.sortingWeight = 32;
                        else if (currentbag.items[i].item.itemType == ItemType.shuriken)
                            currentbag.items[i].item.sortingWeight = 31;
                        else if (currentbag.items[i].item.itemType == ItemType.staff)
                            currentbag.items[i].item.sortingWeight = 30;
                        else if (currentbag.items[i].item.itemType == ItemType.sword2)
                            currentbag.items[i].item.sortingWeight = 29;
                        else if (currentbag.items[i].item.itemType == ItemType.sword)
                            currentbag.items[i].item.sortingWeight = 28;
                        else if (currentbag.items[i].item.itemType == ItemType.axe)
                            currentbag.items[i].item.sortingWeight = 27;
                        else if (currentbag.items[i].item.itemType == ItemType.hammer)
                            currentbag.items[i].item.sortingWeight = 26;
                        else if (currentbag.items[i].item.itemType == ItemType.dagger)
                            currentbag.items[i].item.sortingWeight = 25;
                        else if (currentbag.items[i].item.itemType == ItemType.shield)
                            currentbag.items[i].item.sortingWeight = 24;
                        else if (currentbag.items[i].item.itemType == ItemType.helmet)
                            currentbag.items[i].item.sortingWeight = 23;
                        else if (currentbag.items[i].item.itemType == ItemType.armor)
                            currentbag.items[i].item.sortingWeight = 22;
                        else if (currentbag.items[i].item.itemType == ItemType.amulet)
                            currentbag.items[i].item.sortingWeight = 21;
                        else if (currentbag.items[i].item.itemType == ItemType.ring)
                            currentbag.items[i].item.sortingWeight = 20;
                        else if (currentbag.items[i].item.itemType == ItemType.gem)
                            currentbag.items[i].item.sortingWeight = 19;
                    }
                    else if (currentbag.items[i].item.qualitylevel == 1)
                    {
                        if (currentbag.items[i].item.itemType == ItemType.bow)
                            currentbag.items[i].item.sortingWeight = 18;
                        else if (currentbag.items[i].item.itemType == ItemType.shuriken)
                            currentbag.items[i].item.sortingWeight = 17;
                        else if (currentbag.items[i].item.itemType == ItemType.staff)
                            currentbag.items[i].item.sortingWeight = 16;
                        else if (currentbag.items[i].item.itemType == ItemType.sword2)
                            currentbag.items[i].item.sortingWeight = 15;
                        else if (currentbag.items[i].item.itemType == ItemType.sword)
                            currentbag.items[i].item.sortingWeight = 14;
                        else if (currentbag.items[i].item.itemType == ItemType.axe)
                            currentbag.items[i].item.sortingWeight = 13;
                        else if (currentbag.items[i].item.itemType == ItemType.hammer)
                            currentbag.items[i].item.sortingWeight = 12;
                        else if (currentbag.items[i].item.itemType == ItemType.dagger)
                            currentbag.items[i].item.sortingWeight = 11;
                        else if (currentbag.items[i].item.itemType == ItemType.shield)
                            currentbag.items[i].item.sortingWeight = 10;
                        else if (currentbag.items[i].item.itemType == ItemType.helmet)
                            currentbag.items[i].item.sortingWeight = 9;
                        else if (currentbag.items[i].item.itemType == ItemType.armor)
                            currentbag.items[i].item.sortingWeight = 8;
                        else if (currentbag.items[i].item.itemType == ItemType.amulet)
                            currentbag.items[i].item.sortingWeight = 7;
                        else if (currentbag.items[i].item.itemType == ItemType.ring)
                            currentbag.items[i].item.sortingWeight = 6;
                        else if (currentbag.items[i].item.itemType == ItemType.gem)
                            currentbag.items[i].item.sortingWeight = 5;
                    }

                    else if (currentbag.items[i].item is Book)
                    {
                        // A Book is weighted here only when its qualitylevel is none of 1 to 5,
                        // because those branches are tested first. Experience 20 gets 4, 15 gets
                        // 3, 10 gets 2 and anything else gets 1.
                        if (((Book)currentbag.items[i].item).experience == 20)
                            currentbag.items[i].item.sortingWeight = 4;
                        else if (((Book)currentbag.items[i].item).experience == 15)
                            currentbag.items[i].item.sortingWeight = 3;
                        else if (((Book)currentbag.items[i].item).experience == 10)
                            currentbag.items[i].item.sortingWeight = 2;
                        else
                            currentbag.items[i].item.sortingWeight = 1;
                    }
                }
                else if (currentbag.items[i].item is LegacyGem)
                {
                    // In the gem bag, legacy gems rank at 100, and consumable gems take pairs from
                    // 99 down to 88 by element. Grade 2 sits one above the other grades, so a
                    // grade 2 fire gem gets 97 and any other fire gem gets 96.
                    currentbag.items[i].item.sortingWeight = 100;
                }
                else if (currentbag.items[i].item is ConsumableGem)
                {
                    if (((ConsumableGem)currentbag.items[i].item).elementType == ElementType.Air)
                    {
                        if (((ConsumableGem)currentbag.items[i].item).grade == 2)
                            currentbag.items[i].item.sortingWeight = 99;
                        else
                            currentbag.items[i].item.sortingWeight = 98;
                    }
                    else if (((ConsumableGem)currentbag.items[i].item).elementType == ElementType.Fire)
                    {
                        if (((ConsumableGem)currentbag.items[i].item).grade == 2)
                            currentbag.items[i].item.sortingWeight = 97;
                        else
                            currentbag.items[i].item.sortingWeight = 96;
                    }
                    else if (((ConsumableGem)currentbag.items[i].item).elementType == ElementType.Nature)
                    {
                        if (((ConsumableGem)currentbag.items[i].item).grade == 2)
                            currentbag.items[i].item.sortingWeight = 95;
                        else
                            currentbag.items[i].item.sortingWeight = 94;
                    }
                    else if (((ConsumableGem)currentbag.items[i].item).elementType == ElementType.Physical)
                    {
                        if (((ConsumableGem)currentbag.items[i].item).grade == 2)
                            currentbag.items[i].item.sortingWeight = 93;
                        else
                            currentbag.items[i].item.sortingWeight = 92;
                    }
                    else if (((ConsumableGem)currentbag.items[i].item).elementType == ElementType.Void)
                    {
                        if (((ConsumableGem)currentbag.items[i].item).grade == 2)
                            currentbag.items[i].item.sortingWeight = 91;
                        else
                            currentbag.items[i].item.sortingWeight = 90;
                    }
                    else if (((ConsumableGem)currentbag.items[i].item).elementType == ElementType.Water)
                    {
                        if (((ConsumableGem)currentbag.items[i].item).grade == 2)
                            currentbag.items[i].item.sortingWeight = 89;
                        else
                            currentbag.items[i].item.sortingWeight = 88;
                    }
                }

                // The whole slot object is collected, not just its item, so each item is written
                // back together with its slot object.
                bagItemsList.Add(currentbag.items[i]);
            }
        }

        if (sortDown)
        {
            // Descending by weight, then level, then name. Two swords both weighted 56, at levels
            // 12 and 9, come out with the level 12 one first.
            bagItemsList = bagItemsList.OrderByDescending(i => i.item.sortingWeight).ThenByDescending(i => i.item.itemLevel).ThenByDescending(i => i.item.itemName).ToList();

            // Sorted slots fill the front of the bag and the remaining slots get new empty BagItem
            // objects, so gaps collect at the end.
            for (int i = 0; i < currentbag.items.Length; i++)
            {
                if (i < bagItemsList.Count)
                    currentbag.items[i] = bagItemsList[i];
                else
                    currentbag.items[i] = new BagItem();
            }
            sortDown = !sortDown;

            // After a descending sort the button shows the Up sprites, since the next click sorts
            // ascending.
            Sprite sprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Up disabled");
            SpriteState spriteState = new SpriteState();
            spriteState.disabledSprite = sprite;
            sprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Up hover");
            spriteState.highlightedSprite = sprite;
            sprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Up pressed");
            spriteState.pressedSprite = sprite;
            sortingButton.spriteState = spriteState;
            sortingButton.image.sprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Up normal");

        }
        else
        {
            // Ascending by weight, then level, then name: the reverse of the other branch.
            bagItemsList = bagItemsList.OrderBy(i => i.item.sortingWeight).ThenBy(i => i.item.itemLevel).ThenBy(i => i.item.itemName).ToList(); //sort the list

            for (int i = 0; i < currentbag.items.Length; i++)
            {
                if (i < bagItemsList.Count)
                    currentbag.items[i] = bagItemsList[i];
                else
                    currentbag.items[i] = new BagItem();
            }

            sortDown = !sortDown;

            // After an ascending sort the button shows the Down sprites again.
            Sprite sprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Down disabled");
            SpriteState spriteState = new SpriteState();
            spriteState.disabledSprite = sprite;
            sprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Down hover");
            spriteState.highlightedSprite = sprite;
            sprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Down pressed");
            spriteState.pressedSprite = sprite;
            sortingButton.spriteState = spriteState;
            sortingButton.image.sprite = Resources.Load<Sprite>("Sprites/CharacterScreen/SortingButton/Down normal");
        }

        // The bag slots were replaced, so the grid is redrawn from them.
        UpdateItems();
    }
}
