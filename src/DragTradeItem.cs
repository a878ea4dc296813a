/*
 * Makes one slot of the trade window draggable. It hooks pointer events at Start and shows a
 * tooltip after a half-second press. While dragging, it moves a cloned copy of the slot under the
 * cursor, highlights nearby slots and previews the gold change. On release it commits a buy, a
 * sell or a swap in the Global.player and Global.trader inventories, asks the Trade script to
 * redraw both grids, and redraws itself with SetItemImage. MouseDown, MouseDrag and MouseUp share
 * the mouseIsDown and mouseIsDragging flags and the itemInstance clone, so a press must come
 * before a drag and the release ends it; prices come from itemFullValue, which only SetItemImage
 * computes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class DragTradeItem : MonoBehaviour
{
    /// <summary>
    /// Item shown in this slot; null means an empty slot, which SetItemImage draws as a bare box
    /// and which the drag and drop handlers ignore.
    /// </summary>
    public BaseItem item;
    /// <summary>
    /// Owning trade window; Start reads its slot lists and slots container from it, so it must be
    /// assigned before Start runs.
    /// </summary>
    public Trade tradeScript;
    /// <summary>
    /// Which side owns the slot: true means the item is the trader's and dropping it on the player
    /// side buys it, false means it is the player's and dropping it on the trader side sells it.
    /// </summary>
    public bool isTraderItem = true;

    /// <summary>
    /// Slot rectangles of both panels, copied from tradeScript in Start; MouseUp indexes the
    /// player's current-tab inventory with the same index i as playerItems, so the two must line
    /// up.
    /// </summary>
    public List<RectTransform> traderItems;
    public List<RectTransform> playerItems;
    /// <summary>
    /// Parent object for the dragged clone.
    /// </summary>
    private GameObject slots;

    /// <summary>
    /// Clone that follows the cursor during a drag; it is created on the first MouseDrag of a press
    /// and destroyed in MouseUp. Unity makes a destroyed object compare equal to null, so the next
    /// drag creates a fresh clone.
    /// </summary>
    private GameObject itemInstance;
    /// <summary>
    /// Index of this slot in the owning side's inventory tab that is currently shown; used to clear
    /// or swap the source slot.
    /// </summary>
    public int itemIndex;

    /// <summary>
    /// Trade price set by SetItemImage: itemValue times stack size for consumables, e.g. 12 × 3 =
    /// 36, otherwise plain itemValue.
    /// </summary>
    public int itemFullValue;
    /// <summary>
    /// Time.time at the last pointer down, used by Update to detect a half-second hold.
    /// </summary>
    private float currentTime;
    private bool mouseIsDown;
    private bool mouseIsDragging;

    void Start()
    {
        this.traderItems = this.tradeScript.traderItems;
        this.playerItems = this.tradeScript.playerItems;
        this.slots = this.tradeScript.slots;
        // Registers PointerDown, Drag and PointerUp listeners on a newly added EventTrigger;
        // assigning a new triggers list drops any entries already on it.
        this.gameObject.AddComponent<EventTrigger>();
        EventTrigger trigger = this.gameObject.GetComponent<EventTrigger>();
        trigger.triggers = new System.Collections.Generic.List<EventTrigger.Entry>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener((eventData) => { this.MouseDown(); });
        trigger.triggers.Add(entry);
        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.Drag;
        entry.callback.AddListener((eventData) => { this.MouseDrag(); });
        trigger.triggers.Add(entry);
        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerUp;
        entry.callback.AddListener((eventData) => { this.MouseUp(); });
        trigger.triggers.Add(entry);
    }
    void Update()
    {
        // A press held over half a second with no drag, e.g. down at 10.0 and still held at 10.6,
        // opens a tooltip; clearing mouseIsDown makes it fire once per press and also stops a
        // later drag from this press, since MouseDrag requires mouseIsDown.
        if(this.mouseIsDown && !this.mouseIsDragging && this.item != null && this.currentTime < Time.time - 0.5f)
        {
            this.mouseIsDown = false;
            GameObject tooltip = Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("ItemTooltip"));
            ItemTooltip tooltipData = tooltip.GetComponent<ItemTooltip>();
            tooltipData.GetInfo(this.item.ShowTooltip());
        }
    }
    public void SetItemImage()
    {
        if(this.item != null)
        {
            // IsSubclassOf is true only for strict subclasses, so equipable items get a background
            // chosen by their quality level and everything else the plain box.
            if(this.item.GetType().IsSubclassOf(typeof(EquipableItem)))
            {
                this.gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/ItemImages/ItemBackground/" + ((EquipableItem)this.item).qualitylevel);
            }
            else
            {
                this.gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/ItemImages/box");
            }
            // Potions and food override the background by the type of their first effect, so
            // effects must hold at least one entry; other effect types keep the background chosen
            // above.
            if(this.item is Potion)
            {
                if(((Potion)this.item).effects[0].type == BuffEffectType.Health)
                {
                    this.gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/ItemImages/ItemBackground/6");
                }
                else
                    
                if(((Potion)this.item).effects[0].type == BuffEffectType.Mana)
                {
                    this.gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/ItemImages/ItemBackground/8");
                }
            }
            else
            
            if(this.item is Food)
            {
                if(((Food)this.item).effects[0].type == BuffEffectType.Health)
                {
                    this.gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/ItemImages/ItemBackground/7");
                }
                else
                    
                if(((Food)this.item).effects[0].type == BuffEffectType.Mana)
                {
                    this.gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/ItemImages/ItemBackground/9");
                }
            }
            // Child 0 is the icon image and child 1 the stack count text; the prefab hierarchy
            // must keep this order.
            this.gameObject.transform.GetChild(0).gameObject.GetComponent<Image>().enabled = true;
            this.gameObject.transform.GetChild(0).gameObject.GetComponent<RectTransform>().localScale = new Vector2(0.08f, 0.08f);
            if(this.item.GetType().IsSubclassOf(typeof(ConsumableItem)))
            {
                this.gameObject.transform.GetChild(1).gameObject.GetComponent<Text>().enabled = true;
                // A stack of one shows no number.
                if(((ConsumableItem)this.item).itemsInStack > 1)
                {
                    this.gameObject.transform.GetChild(1).gameObject.GetComponent<Text>().text = ((ConsumableItem)this.item).itemsInStack.ToString();
                }
                else
                {
                    this.gameObject.transform.GetChild(1).gameObject.GetComponent<Text>().text = string.Empty;
                }
            }
            else
            {
                this.gameObject.transform.GetChild(1).gameObject.GetComponent<Text>().enabled = false;
            }
            if(this.item.GetType().IsSubclassOf(typeof(ConsumableItem)))
            {
                // Recomputed on every redraw so price previews and purchases use the current stack
                // size.
                this.itemFullValue = this.item.itemValue * ((ConsumableItem)this.item).itemsInStack;
            }
            else
            {
                this.itemFullValue = this.item.itemValue;
            }
        }
        else
        {
            // Empty slot: plain box with icon and count hidden.
            this.gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/ItemImages/box");
            this.gameObject.transform.GetChild(0).gameObject.GetComponent<Image>().enabled = false;
            this.gameObject.transform.GetChild(1).gameObject.GetComponent<Text>().enabled = false;
        }
    }
    public void MouseDown()
    {
        this.mouseIsDown = true;
        // Starts the hold timer that Update checks.
        this.currentTime = Time.time;
    }
    public void MouseDrag()
    {
        // Drags of empty slots, and drags after the tooltip has consumed the press, do nothing.
        if(this.item == null || !this.mouseIsDown)
        {
            return;
        }
        if(itemInstance == null)
        {
            // First drag event of the press: clone this slot under slots at the same position,
            // rotation and scale, then blank the source slot so the item appears lifted out of it.
            this.itemInstance = (GameObject)Instantiate(this.gameObject);
            this.itemInstance.transform.SetParent(this.slots.transform);
            this.itemInstance.GetComponent<RectTransform>().anchoredPosition3D = this.gameObject.GetComponent<RectTransform>().anchoredPosition3D;
            this.itemInstance.GetComponent<RectTransform>().eulerAngles = this.gameObject.GetComponent<RectTransform>().eulerAngles;
            this.itemInstance.GetComponent<RectTransform>().localScale = this.gameObject.GetComponent<RectTransform>().localScale;
            this.gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/ItemImages/box");
            this.gameObject.transform.GetChild(0).gameObject.GetComponent<Image>().enabled = false;
            this.gameObject.transform.GetChild(1).gameObject.GetComponent<Text>().enabled = false;
            this.mouseIsDragging = true;
        }
        Vector3 realPos;
        // Converts the mouse screen position to a world point on the clone's plane so the clone
        // follows the cursor.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(this.itemInstance.GetComponent<RectTransform>(), Input.mousePosition, Camera.main, out realPos);
        this.itemInstance.transform.position = realPos;
        bool isPlayerSlot = false;
        // Each slot whose screen centre is within 28 pixels of the cursor is moved under
        // slotHighlight and enlarged to 1.35; all others go back under their panel at the normal
        // 1.25 scale.
        for(int i = 0; i < this.traderItems.Count; i++)
        {
            if(Vector2.Distance(Input.mousePosition, RectTransformUtility.WorldToScreenPoint(Camera.main, this.traderItems[i].gameObject.transform.position)) < 28)
            {
                this.traderItems[i].gameObject.transform.SetParent(this.tradeScript.slotHighlight.gameObject.transform);
                this.traderItems[i].localScale = new Vector3(1.35f, 1.35f, 1.35f);
            }
            else
            {
                this.traderItems[i].gameObject.transform.SetParent(this.tradeScript.traderObject.gameObject.transform);
                this.traderItems[i].localScale = new Vector3(1.25f, 1.25f, 1.25f);
            }
            // A wider 45-pixel radius drives the gold preview; a player item over a trader slot
            // shows the sell price, 75% of itemFullValue rounded, e.g. 15 gives 11, added to the
            // player and taken from the trader.
            if(Vector2.Distance(Input.mousePosition, RectTransformUtility.WorldToScreenPoint(Camera.main, this.traderItems[i].gameObject.transform.position)) < 45 && !this.isTraderItem)
            {
                this.tradeScript.traderGoldCount.text = Global.trader.goldCount + " <color=#B40404>(-" + Mathf.RoundToInt((float)this.itemFullValue * 0.75f) + ")</color>";
                this.tradeScript.playerGoldCount.text = Global.player.goldValue + " <color=#088A08>(+" + Mathf.RoundToInt((float)this.itemFullValue * 0.75f) + ")</color>";
                isPlayerSlot = true;
            }
        }
        for(int i = 0; i < this.playerItems.Count; i++)
        {
            if(Vector2.Distance(Input.mousePosition, RectTransformUtility.WorldToScreenPoint(Camera.main, this.playerItems[i].gameObject.transform.position)) < 28)
            {
                this.playerItems[i].gameObject.transform.SetParent(this.tradeScript.slotHighlight.gameObject.transform);
                this.playerItems[i].localScale = new Vector3(1.35f, 1.35f, 1.35f);
            }
            else
            {
                this.playerItems[i].gameObject.transform.SetParent(this.tradeScript.playerObject.gameObject.transform);
                this.playerItems[i].localScale = new Vector3(1.25f, 1.25f, 1.25f);
            }
            // A trader item over a player slot previews the full price moving the other way.
            if(Vector2.Distance(Input.mousePosition, RectTransformUtility.WorldToScreenPoint(Camera.main, this.playerItems[i].gameObject.transform.position)) < 45 && this.isTraderItem)
            {
                this.tradeScript.traderGoldCount.text = Global.trader.goldCount + " <color=#088A08>(+" + this.itemFullValue + ")</color>";
                this.tradeScript.playerGoldCount.text = Global.player.goldValue + " <color=#B40404>(-" + this.itemFullValue + ")</color>";
                isPlayerSlot = true;
            }
        }
        // Away from any slot of the other side, the plain gold totals come back.
        if(!isPlayerSlot)
        {
            this.tradeScript.traderGoldCount.text = Global.trader.goldCount.ToString();
            this.tradeScript.playerGoldCount.text = Global.player.goldValue.ToString();
        }
    }
    public void MouseUp()
    {
        // Resets the press state, the gold labels and every slot's parent and scale before the
        // drop is resolved.
        this.mouseIsDown = false;
        this.mouseIsDragging = false;
        this.tradeScript.traderGoldCount.text = Global.trader.goldCount.ToString();
        this.tradeScript.playerGoldCount.text = Global.player.goldValue.ToString();
        for(int i = 0; i < this.traderItems.Count; i++)
        {
            this.traderItems[i].gameObject.transform.SetParent(this.tradeScript.traderObject.gameObject.transform);
            this.traderItems[i].localScale = new Vector3(1.25f, 1.25f, 1.25f);
        }
        for(int i = 0; i < this.playerItems.Count; i++)
        {
            this.playerItems[i].gameObject.transform.SetParent(this.tradeScript.playerObject.gameObject.transform);
            this.playerItems[i].localScale = new Vector3(1.25f, 1.25f, 1.25f);
        }
        if(this.isTraderItem && this.item != null)
        {
            // Buying: the first loop looks for a player slot within 28 pixels that is empty in the
            // current tab and affordable, and places the item exactly there, paying itemFullValue
            // to the trader.
            bool playerEmptySpotExists = false;
            for(int i = 0; i < this.playerItems.Count; i++)
            {
                if(Vector2.Distance(Input.mousePosition, RectTransformUtility.WorldToScreenPoint(Camera.main, this.playerItems[i].gameObject.transform.position)) < 28 && this.itemFullValue <= Global.player.goldValue && Global.player.inventory[this.tradeScript.currentPlayerTabIndex].items[i].item == null)
                {
                    Global.player.goldValue -= this.itemFullValue;
                    Global.trader.goldCount += this.itemFullValue;
                    Global.player.inventory[this.tradeScript.currentPlayerTabIndex].items[i].item = this.item;
                    Global.trader.inventory[this.tradeScript.currentTraderTabIndex].items[this.itemIndex].item = null;
                    playerEmptySpotExists = true;
                    this.tradeScript.SetTraderItems(this.tradeScript.currentTraderTabIndex);
                    this.tradeScript.SetPlayerItems(this.tradeScript.currentPlayerTabIndex);
                }
            }
            // If the drop missed an exact empty slot but is within 45 pixels of a player slot, the
            // item is bought into whatever place AddItemToInventory picks; break keeps it to one
            // purchase.
            if(!playerEmptySpotExists)
            {
                for(int i = 0; i < this.playerItems.Count; i++)
                {
                    if(Vector2.Distance(Input.mousePosition, RectTransformUtility.WorldToScreenPoint(Camera.main, this.playerItems[i].gameObject.transform.position)) < 45 && this.itemFullValue <= Global.player.goldValue)
                    {
                        Global.player.goldValue -= this.itemFullValue;
                        Global.trader.goldCount += this.itemFullValue;
                        Global.player.AddItemToInventory(this.item, true, true);
                        Global.trader.inventory[this.tradeScript.currentTraderTabIndex].items[this.itemIndex].item = null;
                        this.tradeScript.SetTraderItems(this.tradeScript.currentTraderTabIndex);
                        this.tradeScript.SetPlayerItems(this.tradeScript.currentPlayerTabIndex);
                        break;
                    }
                }
            }
        }
        else if(!this.isTraderItem && this.item != null)
        {
            // Player item dropped within 28 pixels of a player slot: swaps the two items in the
            // current tab using the target slot's own itemIndex, so dropping on itself leaves the
            // tab unchanged and an empty target just receives the item.
            for(int i = 0; i < this.playerItems.Count; i++)
            {
                if(Vector2.Distance(Input.mousePosition, RectTransformUtility.WorldToScreenPoint(Camera.main, this.playerItems[i].gameObject.transform.position)) < 28)
                {
                    BaseItem tmpItem = this.playerItems[i].gameObject.GetComponent<DragTradeItem>().item;
                    Global.player.inventory[this.tradeScript.currentPlayerTabIndex].items[this.playerItems[i].gameObject.GetComponent<DragTradeItem>().itemIndex].item = this.item;
                    Global.player.inventory[this.tradeScript.currentPlayerTabIndex].items[this.itemIndex].item = tmpItem;
                    this.tradeScript.SetPlayerItems(this.tradeScript.currentPlayerTabIndex);
                }
            }
            for(int i = 0; i < this.traderItems.Count; i++)
            {
                // Selling needs a trader slot within 45 pixels and a trader who can pay 75% of
                // itemFullValue, rounded.
                if(Vector2.Distance(Input.mousePosition, RectTransformUtility.WorldToScreenPoint(Camera.main, this.traderItems[i].gameObject.transform.position)) < 45 && Mathf.RoundToInt((float)this.itemFullValue * 0.75f) <= Global.trader.goldCount)
                {
                    // Free trader slot as tab and position; -1 means none has been found.
                    int traderFreeCol = -1;
                    int traderFreeRow = -1;

                    // First, look in the same tab
                    for(int r = 0; r < Global.trader.inventory[this.tradeScript.currentTraderTabIndex].items.Length; r++)
                    {
                        if(Global.trader.inventory[this.tradeScript.currentTraderTabIndex].items[r].item == null)
                        {
                            traderFreeCol = this.tradeScript.currentTraderTabIndex;
                            traderFreeRow = r;
                            break;
                        }
                    }

                    // If not found, look in other tabs
                    if(traderFreeCol == -1)
                    {
                        // Scans every tab in order, including the current one, and takes the first
                        // empty slot.
                        for(int c = 0; c < Global.trader.inventory.Count; c++)
                        {
                            for(int r = 0; r < Global.trader.inventory[c].items.Length; r++)
                            {
                                if(Global.trader.inventory[c].items[r].item == null)
                                {
                                    traderFreeCol = c;
                                    traderFreeRow = r;
                                    break;
                                }
                            }
                            if(traderFreeCol != -1)
                                break;
                        }
                    }

                    // With no free trader slot the sale does not happen; in both cases break ends
                    // the search after the first trader slot in range.
                    if(traderFreeCol != -1)
                    {
                        Global.player.goldValue += Mathf.RoundToInt((float)this.itemFullValue * 0.75f);
                        Global.trader.goldCount -= Mathf.RoundToInt((float)this.itemFullValue * 0.75f);
                        Global.player.inventory[this.tradeScript.currentPlayerTabIndex].items[this.itemIndex].item = null;
                        Global.trader.inventory[traderFreeCol].items[traderFreeRow].item = this.item;
                        // Merges the sold consumable into matching trader stacks; false clears
                        // emptied slots instead of refilling them.
                        Global.trader.UpdateStackableItems(false);
                        this.tradeScript.SetTraderItems(this.tradeScript.currentTraderTabIndex);
                        this.tradeScript.SetPlayerItems(this.tradeScript.currentPlayerTabIndex);
                    }
                    break;
                }
            }
        }
        // Removes the drag clone and redraws this slot from its current item, undoing the blanking
        // done when the drag started.
        Destroy(this.itemInstance);
        this.SetItemImage();
    }
}
