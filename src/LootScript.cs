/*
 * Runs a loot window whose panel slides down 500 units when it opens. SetLootItems fills one slot
 * per entry of a BaseItem list. The player can take one item at a time or take them all. Each
 * taken item goes into the player's inventory, and a copy of its icon flies toward
 * inventoryPanelPosition. The slot is then reset and a combat log line is added. The window closes
 * by sliding back up, clearing the global pause and destroying itself. The items list, the
 * allowTakeSingleItem lock and buttonIndex tie the take methods to the tween callbacks.
 */
#region Using Directives
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
#endregion

public class LootScript : MonoBehaviour
{
    /// <summary>
    /// Holds the same list reference passed to SetLootItems, so the caller's list changes too.
    /// Taken entries are set to null, and null marks an empty slot.
    /// </summary>
    private List<BaseItem> items = new List<BaseItem>();
    /// <summary>
    /// Slot icons and their backgrounds share the same index as items, so each array needs at least
    /// items.Count entries.
    /// </summary>
    public Image[] lootItems;
    public Image[] lootsBG;
    private Sprite defaultLootImage;
    /// <summary>
    /// Target of the flying icon copies, in the anchored space of the slot's parent.
    /// </summary>
    private Vector2 inventoryPanelPosition = new Vector2(0, 0);
    /// <summary>
    /// Becomes true only when the opening slide finishes, and false again on the first close.
    /// Closing therefore cannot start mid-animation or run twice.
    /// </summary>
    bool allowToCloseLootScreen = false;
    /// <summary>
    /// Icon copies being animated, one per slot. The array has eight entries, as does
    /// allowTakeItem.
    /// </summary>
    GameObject[] skillItemInstance;
    /// <summary>
    /// The slot whose copy updateValue1 and updateValue2 move. It must be set before those tweens
    /// start.
    /// </summary>
    int buttonIndex;
    /// <summary>
    /// OnButtonDown stores the time and slot of the latest press here.
    /// </summary>
    public float currentTime;
    public bool startTooltipTimer = false;
    public int currentButton;
    /// <summary>
    /// Per slot, true when the inventory accepted that item.
    /// </summary>
    private bool[] allowTakeItem = new bool[8];
    /// <summary>
    /// Lock that is false while a single take or a take-all is in progress. It blocks another take
    /// until released.
    /// </summary>
    private bool allowTakeSingleItem = true;
    /// <summary>
    /// Set by TakeAll and never reset in this class. TakeAll therefore runs at most once, and
    /// OnButtonDown stops recording afterwards.
    /// </summary>
    bool takeAllPressed = false;

    private Sprite[] _itemBackgrounds;
    private Transform _inventoryButton;
    private Transform _spellBookButton;

    public Sprite[] itemBackgrounds
    {
        get
        {
            // Loads the ten background sprites once, on first access. Indexes 0 to 9 are used
            // directly as quality levels, and 6 and 8 are also used for health and mana potions.
            if(_itemBackgrounds == null)
            {
                _itemBackgrounds = new Sprite[10];
                _itemBackgrounds[0] = Resources.Load< Sprite >("Textures/ItemImages/ItemBackground/0");
                _itemBackgrounds[1] = Resources.Load< Sprite >("Textures/ItemImages/ItemBackground/1");
                _itemBackgrounds[2] = Resources.Load< Sprite >("Textures/ItemImages/ItemBackground/2");
                _itemBackgrounds[3] = Resources.Load< Sprite >("Textures/ItemImages/ItemBackground/3");
                _itemBackgrounds[4] = Resources.Load< Sprite >("Textures/ItemImages/ItemBackground/4");
                _itemBackgrounds[5] = Resources.Load< Sprite >("Textures/ItemImages/ItemBackground/5");
                _itemBackgrounds[6] = Resources.Load< Sprite >("Textures/ItemImages/ItemBackground/6");
                _itemBackgrounds[7] = Resources.Load< Sprite >("Textures/ItemImages/ItemBackground/7");
                _itemBackgrounds[8] = Resources.Load< Sprite >("Textures/ItemImages/ItemBackground/8");
                _itemBackgrounds[9] = Resources.Load< Sprite >("Textures/ItemImages/ItemBackground/9");
            }
            return _itemBackgrounds;
        }
    }

    public Transform inventoryButton
    {
        get
        {
            // Searches by name only while the cached field is null. A miss returns null, and the
            // search is repeated on the next access.
            if(_inventoryButton == null)
            {
                if(GameObject.Find("ActionBarButton1") != null)
                {
                    _inventoryButton = GameObject.Find("ActionBarButton1").transform;
                }
                else
                {
                    _inventoryButton = null;
                }
            }
            return _inventoryButton;
        }
    }

    public Transform spellBookButton
    {
        get
        {
            if(_spellBookButton == null)
            {
                if(GameObject.Find("ActionBarButton2") != null)
                {
                    _spellBookButton = GameObject.Find("ActionBarButton2").transform;
                }
                else
                {
                    _spellBookButton = null;
                }
            }
            return _spellBookButton;
        }
    }

    private void Start()
    {
        // The default box sprite is what emptied slots get back when their item is taken.
        defaultLootImage = Resources.Load<Sprite>("Textures/UI/LootScreen/Box");
        gameObject.GetComponent<Canvas>().worldCamera = Global.uiCamera;

        skillItemInstance = new GameObject[8];

        // Child 1 of this object is the panel that both the open and close slides move.
        GameObject lootPanel = gameObject.transform.GetChild (1).gameObject;

        float posY = lootPanel.GetComponent<RectTransform>().anchoredPosition.y;
        // Tweens the panel's y down by 500 over 0.5 s, for example from 200 to -300, through
        // updateValue.
        LTDescr topPanel = LeanTween.value (lootPanel, updateValue, posY, posY - 500f, 0.5f).setEase (LeanTweenType.easeInOutExpo);
        topPanel.onComplete = delegate ()
        {
            if(inventoryButton != null)
            {
            }
            // The close button and the close at the end of taking items only work after this
            // point.
            allowToCloseLootScreen = true;
        };
    }

    /// <summary>
    /// Applies a tweened y while keeping x. The opening and closing slides both use it.
    /// </summary>
    private void updateValue(float val)
    {
        GameObject lootPanel = gameObject.transform.GetChild (1).gameObject;
        Vector2 newPosition = lootPanel.GetComponent<RectTransform>().anchoredPosition;
        lootPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(newPosition.x, val);
    }

    private void Update()
    {
        // The gamePaused check makes this assign only once per pause. CloseLootScreen clears both
        // globals.
        if (gameObject.activeInHierarchy && !Global.gamePaused)
        {
            Global.gamePaused = true;
            Global.activeScreen = ActiveScreenType.LootScreen;
        }
    }

    /// <summary>
    /// Slot i shows items[i], and null entries leave their slot untouched.
    /// </summary>
    public void SetLootItems(List<BaseItem> items)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] != null)
            {
                if (!(items[i] is Gold))
                {
                    lootItems[i].sprite = ResourceManager.GetObject<Sprite>(items[i].iconName);

                    // IsSubclassOf matches only types derived from EquipableItem, not
                    // EquipableItem itself. Their background is picked by qualitylevel, so it must
                    // be 0 to 9.
                    if (items[i].GetType().IsSubclassOf(typeof(EquipableItem)))
                    {
                        lootItems[i].gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f, 0.75f);
                        lootsBG[i].sprite = itemBackgrounds[((EquipableItem)items[i]).qualitylevel];
                    }
                    else
                    {
                        lootsBG[i].sprite = itemBackgrounds[0];
                    }

                    // Potions read effects[0], so a potion needs at least one effect. Health gets
                    // background 6 and mana background 8, and other effect types keep the
                    // background set above.
                    if (items[i] is Potion)
                    {
                        lootItems[i].gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f, 0.75f);
                        if (((Potion)items[i]).effects[0].type == BuffEffectType.Health)
                        {
                            lootsBG[i].sprite = itemBackgrounds[6];
                        }
                        else if (((Potion)items[i]).effects[0].type == BuffEffectType.Mana)
                        {
                            lootsBG[i].sprite = itemBackgrounds[8];
                        }
                    }

                    if (items[i].GetType().IsSubclassOf(typeof(ConsumableItem)))
                    {
                        // The stack count goes in the icon's first child text and is shown only
                        // when above 1.
                        if(((ConsumableItem)items[i]).itemsInStack > 1)
                        {
                            lootItems[i].gameObject.transform.GetChild(0).gameObject.GetComponent<Text>().text = ((ConsumableItem)items[i]).itemsInStack.ToString();
                        }
                    }

                    // -- if Gem
                    if (items[i] is ConsumableGem)
                    {
                        lootItems[i].gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(51, 51);
                    }
                }
                // -- if Gold then show amount of gold instead of icon
                else
                {
                    lootItems[i].sprite = ResourceManager.GetObject<Sprite>(items[i].iconName);
                    GameObject instance = (GameObject)Instantiate(Resources.Load("Prefabs/UI/LootItem/GoldItem"));
                    instance.transform.SetParent( lootItems[i].gameObject.transform );
                    instance.GetComponentInChildren< Text >().text = items[i].itemValue.ToString();
                    // Position and scale are reset after reparenting so the gold label sits on the
                    // slot at normal size.
                    instance.GetComponent< RectTransform >().anchoredPosition3D = new Vector3(0f, 0f, 0f);
                    instance.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
                }
            }
        }

        this.items = items;
    }

    /// <summary>
    /// Ignores presses on indexes past the list, on empty slots and after TakeAll.
    /// </summary>
    public void OnButtonDown(int index)
    {
        if (index < items.Count)
        {
            if (items[index] != null)
            {
                if (!takeAllPressed)
                {
                    currentTime = Time.time;
                    currentButton = index;
                }
            }
        }
    }

    // -- take single item from loot inventory
    public void TakeLootItem(int index)
    {
        // The index must be within items. While the lock is held by a running take, further clicks
        // are ignored.
        if (items[index] != null && allowTakeSingleItem)
        {
            allowTakeSingleItem = false;
            // If the inventory refuses the item, the lock is released and nothing else happens for
            // this slot.
            if (Global.player.AddItemToInventory(items[index], true, true))
            {
                allowTakeItem[index] = true;
            }
            else
            {
                allowTakeItem[index] = false;
                allowTakeSingleItem = true;
            }

            if (allowTakeItem[index])
            {
                buttonIndex = index;
                // Clones the slot icon under the same parent at the same anchored position. Its
                // Button is removed so the copy cannot be clicked.
                skillItemInstance[index] = Instantiate(lootItems[index].gameObject) as GameObject;
                skillItemInstance[index].transform.SetParent(lootItems[index].gameObject.transform.parent.gameObject.transform);
                skillItemInstance[index].gameObject.GetComponent<RectTransform>().anchoredPosition3D = lootItems[index].gameObject.GetComponent<RectTransform>().anchoredPosition3D;
                skillItemInstance[index].gameObject.GetComponent<RectTransform>().localEulerAngles = new Vector3(0f, 0f, 0f);
                skillItemInstance[index].gameObject.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
                Destroy(skillItemInstance[index].GetComponent<Button>());

                if (items[index] is Gold)
                {
                    // For gold, the copy's own image is hidden, so only the cloned gold amount
                    // label is seen flying.
                    skillItemInstance[index].GetComponent<Image>().enabled = false;
                }

                // Separate x and y tweens of 0.5 s move the copy. Only the x tween's completion is
                // handled, and both tweens act on skillItemInstance[buttonIndex].
                LTDescr topPanel = LeanTween.value(skillItemInstance[index], updateValue1, skillItemInstance[index].gameObject.GetComponent<RectTransform>().anchoredPosition.x, inventoryPanelPosition.x, 0.5f).setEase(LeanTweenType.easeInOutExpo);
                LeanTween.value(skillItemInstance[index], updateValue2, skillItemInstance[index].gameObject.GetComponent<RectTransform>().anchoredPosition.y, inventoryPanelPosition.y, 0.5f).setEase(LeanTweenType.easeInOutExpo);
                // Releases the lock and counts the remaining non-null entries. items[index] is
                // already null by then, so taking the last item, for example from three slots with
                // two already taken, gives 0 and closes the window after 0.25 s.
                topPanel.onComplete = delegate ()
                {
                    // destroy instance on top
                    allowTakeSingleItem = true;
                    Destroy(skillItemInstance[index]);

                    // -- check count of inventory items and close wondow if there are now items in loot
                    int cnt = 0;
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (items[i] != null)
                        {
                            cnt++;
                        }
                    }

                    if (cnt == 0)
                    {
                        Invoke("CloseLootScreen", 0.25f);
                    }

                };


                // -- set loot button
                if (!(items[index] is Gold))
                {
                    // Resets the slot to the empty sprite, clears its count text and restores the
                    // box background. For gold, the GoldItem child is removed instead.
                    lootItems[index].sprite = Resources.Load<Sprite>("Textures/ItemImages/emptySlot");
                    lootItems[index].gameObject.transform.GetChild(0).gameObject.GetComponent<Text>().text = string.Empty;
                    lootsBG[index].sprite = defaultLootImage;
                }
                else
                {
                    Destroy(lootItems[index].gameObject.transform.GetChild(1).gameObject);
                }

                if (allowTakeItem[index])
                {
                    List<CombatLogText> combatTextList = new List<CombatLogText>();

                    string text = "You have received";
                    // The localized text is used as a format string, with the item name filled in
                    // as argument 0.
                    text = ScriptLocalization.Get(text);

                    // Replacement name with color
                    if (items[index] is Weapon || items[index] is Armor || items[index] is Helmet || items[index] is Amulet || items[index] is Ring || items[index] is Shield)
                    {
                        // The color list is indexed by qualitylevel minus one, one lower than the
                        // background index used for the same item.
                        text = string.Format(text, items[index].itemName.SetColor(Inventory.inst.qualityColors[((EquipableItem)items[index]).qualitylevel - 1], true));
                        combatTextList.Add(new CombatLogText(text));
                    }
                    else if (items[index] is Gem || items[index] is ConsumableGem)
                    {
                        text = string.Format(text, items[index].itemName.SetColor(CombatLog.inst.GetElementColor(items[index].elementType), true));
                        combatTextList.Add(new CombatLogText(text));
                    }
                    else if (items[index].itemType == ItemType.other || items[index] is Gold)
                    {
                        text = string.Format(text, items[index].itemName.SetColor(Color.yellow, true));
                        combatTextList.Add(new CombatLogText(text));
                    }
                    else if (items[index] is ConsumableItem)
                    {
                        text = string.Format(text, items[index].itemName);
                        combatTextList.Add(new CombatLogText(text));
                    }
                    // -- add text to combat log
                    CombatLog.inst.AddText(combatTextList);
                }

                // Nulling happens synchronously, before the tween completes, so the completion
                // count already excludes this slot.
                items[index] = null;
            }
        }
    }

    public void ShowItemInfo(int index)
    {
        // ShowTooltip is called twice, and a tooltip is spawned only when it returns non-null.
        if (items[index].ShowTooltip() != null)
        {
            var itemTooltip = Instantiate(ResourceManager.GetObject<GameObject>("ItemTooltip"));
            var tooltip = itemTooltip.GetComponent<ItemTooltip>();
            tooltip.GetInfo(items[index].ShowTooltip());
        }
    }

    public void CloseLootScreen()
    {
        if (allowToCloseLootScreen)
        {
            allowToCloseLootScreen = false;
            if (inventoryButton != null)
            {
            }
            GameObject lootPanel = gameObject.transform.GetChild (1).gameObject;
            float posY = lootPanel.GetComponent<RectTransform> ().anchoredPosition.y;
            // Reverses the opening slide by moving the panel up 500 over 0.5 s. The pause and
            // active screen are cleared, and the object destroyed, only when the slide ends.
            LTDescr topPanel = LeanTween.value (lootPanel, updateValue, posY, posY + 500f, 0.5f).setEase (LeanTweenType.easeInOutExpo);
            topPanel.onComplete = delegate ()
            {
                Global.gamePaused = false;
                Global.activeScreen = ActiveScreenType.None;
                Destroy (gameObject);
            };
        }
    }

    /// <summary>
    /// Adds every item to the inventory first and animates afterwards. The lock is taken only if at
    /// least one item was accepted. Refused items stay in the list, but the coroutine still closes
    /// the window.
    /// </summary>
    public void TakeAll()
    {
        if(!takeAllPressed && items.Count > 0 && allowTakeSingleItem)
        {
            takeAllPressed = true;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] != null && Global.player.AddItemToInventory(items[i], true, true))
                {
                    allowTakeSingleItem = false;
                    allowTakeItem[i] = true;
                }
                else
                {
                    allowTakeItem[i] = false;
                }
            }
            StartCoroutine(IconMoveCoroutine());
        }
    }

    // -- move value 1 for x axis
    private void updateValue1(float val)
    {
        // The x and y tweens each write one axis and keep the other, so together they move the
        // copy diagonally.
        skillItemInstance[buttonIndex].gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(val, skillItemInstance[buttonIndex].gameObject.GetComponent<RectTransform>().anchoredPosition.y);
    }

    // -- move value 2 for y axis
    private void updateValue2(float val)
    {
        skillItemInstance[buttonIndex].gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(skillItemInstance[buttonIndex].gameObject.GetComponent<RectTransform>().anchoredPosition.x, val);
    }

    /// <summary>
    /// Animates accepted items one after another. Each 0.25 s flight is followed by a 0.25 s wait,
    /// then the copy is destroyed and the entry nulled. Setting buttonIndex each pass lets the
    /// tween callbacks target the current copy. For example, three accepted items take about 0.75 s
    /// plus a final 0.25 s before closing.
    /// </summary>
    private System.Collections.IEnumerator IconMoveCoroutine()
    {
        for (int i = 0; i < items.Count; i++)
        {
            buttonIndex = i;
            if (items[i] != null && allowTakeItem[i])
            {
                skillItemInstance[i] = Instantiate(lootItems[i].gameObject) as GameObject;
                skillItemInstance[i].transform.SetParent(lootItems[i].gameObject.transform.parent.gameObject.transform);
                skillItemInstance[i].gameObject.GetComponent<RectTransform>().anchoredPosition3D = lootItems[i].gameObject.GetComponent<RectTransform>().anchoredPosition3D;
                skillItemInstance[i].gameObject.GetComponent<RectTransform>().localEulerAngles = new Vector3(0f, 0f, 0f);
                skillItemInstance[i].gameObject.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
                Destroy(skillItemInstance[i].GetComponent<Button>());

                if (items[i] is Gold)
                {
                    skillItemInstance[i].GetComponent<Image>().enabled = false;
                }


                // -- set loot button
                if (!(items[i] is Gold))
                {
                    lootItems[i].sprite = Resources.Load<Sprite>("Textures/ItemImages/emptySlot");
                    lootItems[i].gameObject.transform.GetChild(0).gameObject.GetComponent<Text>().text = string.Empty;
                    lootsBG[i].sprite = defaultLootImage;
                }
                else
                {
                    Destroy(lootItems[i].gameObject.transform.GetChild(1).gameObject);
                }


                LeanTween.value(skillItemInstance[i], updateValue1, skillItemInstance[i].gameObject.GetComponent<RectTransform>().anchoredPosition.x, inventoryPanelPosition.x, 0.25f).setEase(LeanTweenType.easeInOutExpo);
                LeanTween.value(skillItemInstance[i], updateValue2, skillItemInstance[i].gameObject.GetComponent<RectTransform>().anchoredPosition.y, inventoryPanelPosition.y, 0.25f).setEase(LeanTweenType.easeInOutExpo);

                // -- wait 0.25s until next item animation start
                yield return new WaitForSeconds(0.25f);
                Destroy(skillItemInstance[i]);
                items[i] = null;
            }
        }

        // -- wait 0.25s until next item animation start
        yield return new WaitForSeconds(0.25f);
        // Releases the lock and closes. CloseLootScreen does nothing if the opening slide has not
        // finished yet.
        allowTakeSingleItem = true;
        CloseLootScreen();
        yield return new WaitForEndOfFrame();
    }

}
