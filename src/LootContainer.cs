/*
 * Shows a loot window whose grid cells can be taken one by one on click or all at once, moving
 * items from a caller-supplied list into the player's inventory. Awake builds the grid from the
 * children of a child named Grid, wires each cell's click, hover and exit events, then hides the
 * window; OpenWindow fills the cells from the list and shows it. TakeItem removes each taken item
 * from that shared list. When the list is empty, the window closes after 0.3 seconds through
 * CloseWindow, which notifies lootObj and lifts the action bar locks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class LootContainer : MonoBehaviour {

	static LootContainer _instance;
	/// <summary>
	/// Finds the scene instance on first access and keeps it across scene loads.
	/// </summary>
	public static LootContainer inst {
		get{
			if (_instance == null) {
				_instance = FindObjectOfType<LootContainer> ();
				DontDestroyOnLoad (_instance.gameObject);
			}
			return _instance;
		}
	}
	[HideInInspector]
	public LootObjectScript lootObj;
	BoxCollider[] colliders;
	Button exitBtn,takeAllBtn;
	public InventoryCell[] grid;
	Vector3 defaultSize;
	List<BaseItem> items;

	/// <summary>
	/// A second instance destroys its own GameObject so only the first one persists.
	/// </summary>
	public void Awake(){
		if (_instance == null) {
            _instance = this;
            DontDestroyOnLoad (this);
		} else {
            if (this != _instance) {
				Destroy (this.gameObject);
			}
        }
        colliders = GetComponentsInChildren<BoxCollider> ();
        GetComponent<Canvas> ().enabled = true;
        // The buttons and the grid are found by child name, so TakeAllBtn, ExitBtn and Grid must
        // exist under this object.
        Transform[] children = GetComponentsInChildren<Transform>();
        for (int i = 0; i < children.Length; i++) {
			if (children [i].name.Equals ("TakeAllBtn")) {
                takeAllBtn = children[i].gameObject.GetComponent<Button>();
            }
			else if (children [i].name.Equals ("ExitBtn")) {
                exitBtn = children[i].gameObject.GetComponent<Button>();
			}
			else if (children [i].name.Equals ("Grid")) {
				// One cell per child of Grid, each wrapping that child's GameObject.
				grid = new InventoryCell[children [i].childCount];
				for (int j = 0; j < grid.Length; j++) {
					grid [j] = new InventoryCell();
					grid [j].gameObject = children [i].GetChild (j).gameObject;
				}
			}
		}
		for (int i = 0; i < grid.Length; i++) {
            // Copied to a local inside the loop so each listener below keeps its own cell.
            InventoryCell cell = grid[i];
			EventTrigger trigger = grid [i].gameObject.GetComponent<EventTrigger> () == null ?
			grid [i].gameObject.AddComponent<EventTrigger> () :
			grid [i].gameObject.GetComponent<EventTrigger> ();
			// Replaces any triggers already on the cell, so only these three handlers fire.
			trigger.triggers = new List<EventTrigger.Entry> ();
			EventTrigger.Entry entry = new EventTrigger.Entry ();
			entry.eventID = EventTriggerType.PointerClick;
			entry.callback.AddListener ((eventData) => {
				if (cell.item != null)
					Global.uiSound.ButtonClick ();
				TakeItem (cell);
			});
			trigger.triggers.Add (entry);
			entry = new EventTrigger.Entry ();
			entry.eventID = EventTriggerType.PointerEnter;
			entry.callback.AddListener ((eventData) => {
				SetCursor(cell);
                Tooltip.inst.ShowTooltip((eventData as PointerEventData), cell);
			});
			trigger.triggers.Add (entry);
			entry = new EventTrigger.Entry ();
			entry.eventID = EventTriggerType.PointerExit;
			entry.callback.AddListener ((eventData) => {
				UnSetCursor();
                Tooltip.inst.HideTooltip();
			});
			trigger.triggers.Add (entry);
		}
		exitBtn.onClick.AddListener (delegate() {
			CloseWindow ();
			Global.uiSound.ButtonClick ();
		});
		
		takeAllBtn.onClick.AddListener(delegate() {
			TakeAll();
			Global.uiSound.ButtonClick ();
		});
		// Scale of the first child, used as the target size of the open animation.
		defaultSize = gameObject.transform.GetChild (0).gameObject.transform.localScale;
		// Hidden until OpenWindow.
		gameObject.SetActive (false);
	}

	private void SetCursor(InventoryCell cell) {
		if (cell.item != null) {
			// Hand cursor when a slot of the matching kind is free, and always for gold; otherwise
			// the disabled hand.
			if ((cell.item is ConsumableGem && Global.player.freeGemSlots != 0) ||
				(!(cell.item is ConsumableGem) && Global.player.freeItemSlots != 0) || cell.item is Gold) {
				CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.enableHand;
			}
			else {
				CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.disableHand;
			}
		}
	}

    /// <summary>
    /// Escape closes the window; Update only runs while the object is active.
    /// </summary>
    public void Update() {
        if (Input.GetKeyUp(KeyCode.Escape)) {
            Tooltip.inst.HideTooltip();
            CloseWindow();
            ActionBar.inst.openMenu = false;
        }
    }

    private void UnSetCursor() {
		CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;
	}

	void TakeItem(InventoryCell cell) {
		if (cell.item != null) {
			// Gems use gem slots, other items use item slots, and gold is added without a slot
			// check.
			if (cell.item is ConsumableGem || cell.item is LegacyGem) {
				if (Global.player.freeGemSlots > 0) {
					Global.player.AddItemToInventory(cell.item,true,true);
					// Removal matches by reference, so only that exact object leaves the list.
					for (int i = 0; i < items.Count; i++) {
						if (cell.item == items[i]) {
							items.RemoveAt(i);
							cell.item = null;
							break;
						}
					}
				}
				else {
					BaseItem item;
					// When item comes back non-null, the cell shows it and a localized full
					// message is logged, while the list keeps its entry.
					Global.player.AddItemToFullInventory(cell.item,out item,true,true);
					if (item == null) {
						for (int i = 0; i < items.Count; i++) {
							if (cell.item == items[i]) {
								items.RemoveAt(i);
								cell.item = null;
								break;
							}
						}
					}
					else {
						cell.item = item;
						List<CombatLogText> text = new List<CombatLogText>() { new CombatLogText(ScriptLocalization.Get("Gem inventory full")) };
						CombatLog.inst.AddText(text);
						CombatLog.inst.AddFloatingText(text);
					}
				}
			}
            else if (!(cell.item is ConsumableGem) && !(cell.item is Gold)) {
				if (Global.player.freeItemSlots > 0) {
					Global.player.AddItemToInventory(cell.item,true,true);
					for (int i = 0; i < items.Count; i++) {
						if (cell.item == items[i]) {
							items.RemoveAt(i);
							cell.item = null;
							break;
						}
					}
				}
                else {
                    BaseItem item;
                    Global.player.AddItemToFullInventory(cell.item,out item,true,true);
                    if (item == null) {
						for (int i = 0; i < items.Count; i++) {
							if (cell.item == items[i]) {
								items.RemoveAt(i);
								cell.item = null;
								break;
							}
						}
					}
                    else {
                        cell.item = item;
                        List<CombatLogText> text = new List<CombatLogText>() { new CombatLogText(ScriptLocalization.Get("Inventory full")) };
                        CombatLog.inst.AddText(text);
                        CombatLog.inst.AddFloatingText(text);
                    }
                }
			}
            else if (cell.item is Gold) {
                Global.player.AddItemToInventory(cell.item,true,true);
                for (int i = 0; i < items.Count; i++) {
                    if (cell.item == items[i]) {
                        items.RemoveAt(i);
                        cell.item = null;
                        break;
                    }
                }
            }
		}
		// Closing is delayed 0.3 seconds through Invoke once nothing is left.
		if (items.Count == 0) {
			Invoke ("CloseWindow", 0.3f);
		}
	}

	void TakeAll() {
		for (int i = 0; i < grid.Length; i++) {
			if (grid[i].item != null) {
				TakeItem (grid[i]);
			}
		}
		// Checked again after taking, since the inventory may now be full.
		takeAllBtn.interactable = Global.player.freeItemSlots > 0 || Global.player.freeGemSlots > 0;
		if (items.Count == 0) {
			Invoke ("CloseWindow", 0.3f);
		}
	}

    /// <summary>
    /// Ignored while already open. The list is kept by reference, so taking items also removes them
    /// from the caller's list, and items beyond the grid size are not shown.
    /// </summary>
    public void OpenWindow(List<BaseItem> items) {
        if (!gameObject.activeSelf) {
            this.items = items;
            for (int i = 0; i < grid.Length; i++) {
                if (i >= items.Count) {
                    grid[i].item = null;
                }
                else {
                    grid[i].item = items[i];
                }
            }
            Global.activeScreen = ActiveScreenType.LootScreen;
            takeAllBtn.interactable = Global.player.freeItemSlots > 0 || Global.player.freeGemSlots > 0;
            // Stops the inventory and dungeon map from opening while loot is shown; CloseWindow
            // lifts both.
            ActionBar.inst.dontOpenInventory = true;
            ActionBar.inst.dontOpenDungeonMap = true;
            gameObject.SetActive(true);
            gameObject.transform.GetChild(0).gameObject.OpenWindowAnimation(defaultSize);
        }
    }

    void CloseWindow() {
		// Calls LootUpdate on the source once, then forgets it.
		if (lootObj != null) {
			lootObj.LootUpdate ();
			lootObj = null;
		}
		Global.activeScreen = ActiveScreenType.None;
		gameObject.SetActive (false);
		ActionBar.inst.dontOpenInventory = false;
        ActionBar.inst.dontOpenDungeonMap = false;
		// A player in combat also has its current action stopped on close.
		if (Global.player.inCombat)
			Global.player.StopAct();
	}
}
