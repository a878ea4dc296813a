/*
 * Drives one potion quick-slot in the UI: the slot number picks scene objects by name,
 * Global.player.potions[index] holds the potion bound to the slot, and overallPotionsCount caches
 * how many matching potions the player's inventories hold. Construction binds the slot to an
 * inventory stack, counts it and draws the button. StartCooldown consumes one potion and shows a
 * full cooldown overlay; each updateCooldown call tweens that overlay down, and updateValue
 * restores the ready look once it reaches zero. SetPotion and UpdatePotion redraw the slot from
 * the shared player state and unbind it when nothing is left.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class DrinkPotionButton
{
    public Button drinkPotionButton;
    public Image drinkPotion;
    public Image drinkPotionCooldown;
    /// <summary>
    /// Count shown on the button while the potion is ready; drinkPotionsCount2 takes its place
    /// while the cooldown overlay is visible.
    /// </summary>
    public Text drinkPotionsCount1;
    public Text drinkPotionsCount2;
    public GameObject drinkPotionInventoryHighlight;
    public Image drinkPotionInventoryImage;
    public Text drinkPotionsInventoryCount;
    public Image drinkPotionBackground;
    public Image drinkPotionCooldownBackground;
    public Image drinkPotionInventoryImageBackground;
    /// <summary>
    /// Sum of itemsInStack over all inventory stacks whose itemName matches the slot's potion,
    /// recomputed by UpdatePotionsCount.
    /// </summary>
    public int overallPotionsCount;		

    public bool activateButton = true;
    private UISoundController _uiSoundController;
    /// <summary>
    /// Divisor for the in-combat cooldown step: each updateCooldown call in combat removes
    /// 1/cooldown of the overlay plus 0.01.
    /// </summary>
    private int cooldown;
    private int index;
    private GameObject highlightItem;
    private RectTransform highlightRect;
    public Image highlightImage;
    /// <summary>
    /// Arms updateCooldown; while false, a visible overlay is only armed on that call and not
    /// drained.
    /// </summary>
    public bool setCooldown;
    /// <summary>
    /// Time.time when the button or its cooldown image was pressed, and 0 once the press is
    /// released.
    /// </summary>
    public float clickTime;
	
    public bool isClicked;

    private UISoundController uiSoundController
    {
        get
        {
            // Looks up the SoundManager object on first use and caches its UISoundController.
            return _uiSoundController ??
                   (_uiSoundController = GameObject.Find("SoundManager").GetComponent<UISoundController>());
        }
    }

    /// <summary>
    /// Slot indices are zero-based while scene names are one-based, so index 0 binds PotionButton1,
    /// PotionImage1 and so on; every named object must exist or GetComponent on a null lookup
    /// throws. Order matters: the cooldown fill is zeroed so SetPotion draws the ready state,
    /// CheckPotionAvailability rebinds the slot before UpdatePotionsCount counts it, and the count
    /// is set before SetPotion decides whether the slot is empty.
    /// </summary>
    public DrinkPotionButton(int index)
    {
		
        this.index = index;
        GameObject drinkPotionItem = GameObject.Find("PotionButton" + (index + 1));
        drinkPotionButton = drinkPotionItem.GetComponent<Button>();
        AddButtonAction();
        AddTooltip(drinkPotionItem);
        drinkPotion = GameObject.Find("PotionImage" + (index + 1)).GetComponent<Image>();
        drinkPotionCooldown = GameObject.Find("PotionCooldownImage" + (index + 1)).GetComponent<Image>();
        drinkPotionInventoryImage = GameObject.Find("PotionHighlightImage" + (index + 1)).GetComponent<Image>();
        drinkPotionBackground = drinkPotionItem.GetComponent<Image>();
        drinkPotionCooldownBackground = GameObject.Find("PotionButtonCooldown" + (index + 1)).GetComponent<Image>();
        drinkPotionsCount1 = GameObject.Find("PotionsCountButton" + (index + 1)).GetComponent<Text>();
        drinkPotionsCount2 = GameObject.Find("PotionsCount" + (index + 1)).GetComponent<Text>();
        drinkPotionInventoryImageBackground = GameObject.Find("PotionButtonItem" + (index + 1)).GetComponent<Image>();
        drinkPotionsInventoryCount = GameObject.Find("PotionsCountItem" + (index + 1)).GetComponent<Text>();
        // The inventory highlight is the parent of the PotionButtonItem image and starts hidden.
        drinkPotionInventoryHighlight = drinkPotionInventoryImageBackground.gameObject.transform.parent.gameObject;
        drinkPotionInventoryHighlight.SetActive(false);
        drinkPotionCooldownBackground.fillAmount = 0;


        CheckPotionAvailability();

        UpdatePotionsCount();
        SetPotion();

        highlightItem = GameObject.Find("Highlight");
        highlightImage = highlightItem.GetComponent<Image>();
    }


    public void AddButtonAction()
    {
        drinkPotionButton.onClick.AddListener(delegate { OnClick(); });
    }

    private void AddTooltip(GameObject drinkPotionItem)
    {
        // The button and its cooldown image each get PointerDown and PointerUp entries, so
        // clickTime is tracked whether the press lands on the button or on the overlay covering
        // it.
        drinkPotionItem.AddComponent<EventTrigger>();

        EventTrigger eventTrigger = drinkPotionItem.GetComponent<EventTrigger>();
        eventTrigger.triggers = new List<EventTrigger.Entry>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener((eventData) => { OnMouseDown(); });
        eventTrigger.triggers.Add(entry);

        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerUp;
        entry.callback.AddListener((eventData) => { OnMouseUp(); });
        eventTrigger.triggers.Add(entry);
        
        EventTrigger drinkPotionCooldown = GameObject.Find("PotionCooldownImage" + (index + 1)).AddComponent<EventTrigger>();

        drinkPotionCooldown.triggers = new List<EventTrigger.Entry>();
        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener((eventData) => { OnMouseDown(); });
        drinkPotionCooldown.triggers.Add(entry);

        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerUp;
        entry.callback.AddListener((eventData) => { OnMouseUp(); });
        drinkPotionCooldown.triggers.Add(entry);
    }


    /// <summary>
    /// With potionFound true the inventory loops are skipped and nothing is consumed; with false,
    /// potions[index] must be set because its itemName is read for each potion stack.
    /// </summary>
    public void StartCooldown(int cooldown, bool potionFound)
    {
		
        // When the overlay exists it is shown full, the counts switch to the cooldown text, and
        // setCooldown arms updateCooldown.
        if (drinkPotionCooldown != null)
        { 
            drinkPotionCooldown.enabled = true;
            drinkPotionCooldownBackground.enabled = true;

            // Tausche PotionsCount1 mit PotionsCount2
            drinkPotionsCount1.enabled = false;
            drinkPotionsCount2.enabled = true;

            // Set cooldown image to filled, so we have possibility to update it for time-based cooldown
            drinkPotionCooldownBackground.fillAmount = 1;

            this.cooldown = cooldown;
            setCooldown = true;

            highlightImage.enabled = false;
        }

        // Only the first matching non-empty stack loses one potion. If that empties it, its
        // inventory slot is cleared and the search goes on, binding the slot to the next matching
        // stack without touching it; stacks of 1 and 3 leave the first slot null and bind the
        // 3-stack. If the first stack keeps potions, it stays bound.
        bool decreasePotion = false;

        for (int i = 0; i < Global.player.inventory.Length; i++)
        {
            if (potionFound)
            {
                break;
            }

            for (int x = 0; x < Global.player.inventory[i].items.Length; x++)
            {
                if (potionFound)
                {
                    break;
                }

                if (Global.player.inventory[i].items[x].item is Potion &&
                    Global.player.inventory[i].items[x].item.itemName == Global.player.potions[index].itemName &&
                    ((Potion)Global.player.inventory[i].items[x].item).itemsInStack > 0)
                {
                    Potion potion = (Potion)Global.player.inventory[i].items[x].item;

                    if (!decreasePotion)
                    {
                        potion.itemsInStack--;
                        decreasePotion = true;
                    }

                    if (potion.itemsInStack == 0)
                    {
                        Global.player.inventory[i].items[x].item = null;
                    }
                    else
                    {
                        Global.player.potions[index] = potion;
                        potionFound = true;
                    }
                }
            }
        }

        // No matching stack remains, so the slot is unbound and UpdatePotion then draws it empty.
        if (!potionFound)
        {
            Global.player.potions[index] = null;
        }

        UpdatePotion();
    }
	


    /// <summary>
    /// Out of combat the overlay is tweened to zero over half a second. In combat it drops by
    /// 1/cooldown + 0.01 per call; with cooldown 3 the step is about 0.343, giving 1, 0.657, 0.313,
    /// then a negative target that the Image clamps to 0, so the extra 0.01 makes the last step
    /// land on zero despite rounding.
    /// </summary>
    public void updateCooldown()
    {
        // Update cooldown for time-based potions
        if (drinkPotionCooldown != null && drinkPotionCooldown.enabled && setCooldown)
        {
            if (!Global.player.inCombat)
            {
                LeanTween.value(drinkPotion.gameObject, updateValue, drinkPotionCooldownBackground.fillAmount, 0, 0.5f).setEase(LeanTweenType.easeInOutQuad);
            }

            else
            {
                LeanTween.value(drinkPotion.gameObject, updateValue, drinkPotionCooldownBackground.fillAmount, drinkPotionCooldownBackground.fillAmount - (
                    (1f / cooldown) + 0.01f), 0.5f).setEase(LeanTweenType.easeInOutQuad);
            }
        }
        else if (drinkPotionCooldown != null && drinkPotionCooldown.enabled)
        {
            setCooldown = true;
        }
    }

    /// <summary>
    /// Tween callback run each frame. Once the fill reaches exactly 0 while the slot still holds a
    /// potion, the cooldown ends: isClicked is cleared, both overlays hide and the ready count
    /// returns.
    /// </summary>
    void updateValue(float val)
    {
        drinkPotionCooldownBackground.fillAmount = val;

        if (Global.player.potions[index] != null && drinkPotionCooldownBackground.fillAmount == 0)
        {
            isClicked = false;
            drinkPotionCooldown.enabled = false;
            drinkPotionCooldownBackground.enabled = false;

            // Tausche PotionsCount1 mit PotionsCount2
            drinkPotionsCount1.enabled = true;
            drinkPotionsCount2.enabled = false;
        }
    }


    /// <summary>
    /// Only records the click, and only while the player's current action is a DrinkPotionAction;
    /// no potion is consumed here.
    /// </summary>
    public void OnClick()
    {
		
        if (Global.player.currentAction is DrinkPotionAction)
        {
            isClicked = true;
			
			
        }
    }

    public void SetPotion()
    {
		
		
        // Update PotionsCount via usage of items or new pickups 
        if (Global.player.potions[index] != null && overallPotionsCount == 0)
        {
            UpdatePotionsCount();
        }

        // Potion = null
        if (Global.player.potions[index] == null || overallPotionsCount == 0)
        {
			
            activateButton = false;

            drinkPotion.enabled = false;
            drinkPotionCooldown.enabled = false;

            // Both trigger for amounts
            drinkPotionsCount1.enabled = false;
            drinkPotionsCount2.enabled = false;

            drinkPotionInventoryImage.enabled = false;
            drinkPotionInventoryImage.sprite = ResourceManager.GetObject<Sprite>("EmptySlot");
            drinkPotionsInventoryCount.enabled = false;
            drinkPotionBackground.enabled = false;
            drinkPotionCooldownBackground.enabled = false;
            drinkPotionInventoryImageBackground.enabled = false;

            if (Global.player.potions[index] != null)
            {
                Global.player.potions[index] = null;
            }
        }
        else
        {
            // Check all inventories and count potion with same type for displaying on button
            UpdatePotionsCount(); 

            // A zero fill means no cooldown is running, so cooldown and setCooldown are reset and
            // the ready count is shown; otherwise the overlay and cooldown count stay visible.
            if (drinkPotionCooldownBackground.fillAmount == 0)
            {
                cooldown = 0;
                setCooldown = false;
                drinkPotion.enabled = true;
                drinkPotionCooldown.enabled = false;

                drinkPotionsCount1.enabled = true;
                drinkPotionsCount2.enabled = false;

                drinkPotionInventoryImage.enabled = true;
                drinkPotionsInventoryCount.enabled = true;
                
                drinkPotionBackground.enabled = true;
                drinkPotionCooldownBackground.enabled = false;
                drinkPotionInventoryImageBackground.enabled = true;
            } 
            else
            {
                drinkPotion.enabled = true;
                drinkPotionCooldown.enabled = true;

                drinkPotionsCount1.enabled = false;
                drinkPotionsCount2.enabled = true;

                drinkPotionInventoryImage.enabled = true;
                drinkPotionsInventoryCount.enabled = true;

                drinkPotionBackground.enabled = true;
                drinkPotionCooldownBackground.enabled = true;
                drinkPotionInventoryImageBackground.enabled = true;
            }

            drinkPotion.sprite = ResourceManager.GetObject<Sprite>(Global.player.potions[index].iconName);
            drinkPotionCooldown.sprite = ResourceManager.GetObject<Sprite>(Global.player.potions[index].iconName);

            // A single potion shows no number; counts of 2 or more are written to all three texts.
            if (overallPotionsCount > 1)
            {
                drinkPotionsCount1.text = overallPotionsCount.ToString();
                drinkPotionsCount2.text = overallPotionsCount.ToString();
                drinkPotionsInventoryCount.text = overallPotionsCount.ToString();
            }
            else
            {
                drinkPotionsCount1.text = string.Empty;
                drinkPotionsCount2.text = string.Empty;
                drinkPotionsInventoryCount.text = string.Empty;
            }
            
            drinkPotionInventoryImage.sprite = ResourceManager.GetObject<Sprite>(Global.player.potions[index].iconName);

            // The background follows the first effect, so effects must hold at least one entry:
            // Health and Mana each load their own texture, and any other type keeps a new empty
            // Sprite.
            Sprite background = new Sprite();
            if (Global.player.potions[index].effects[0].type == BuffEffectType.Health)
            {
                background = Resources.Load<Sprite>("Textures/ItemImages/ItemBackground/6");
            }
            else if (Global.player.potions[index].effects[0].type == BuffEffectType.Mana)
            {
                background = Resources.Load<Sprite>("Textures/ItemImages/ItemBackground/8");
            }

            drinkPotionBackground.sprite = background;
            drinkPotionCooldownBackground.sprite = background;
            drinkPotionInventoryImageBackground.sprite = background;
        }
    }

    /// <summary>
    /// Lighter redraw after a potion is consumed: emptiness is judged by the bound stack's
    /// itemsInStack rather than the overall count, and a filled slot only has its counts rewritten,
    /// leaving image visibility and sprites as they are.
    /// </summary>
    private void UpdatePotion()
    {
        // Potion = null
        if (Global.player.potions[index] == null || Global.player.potions[index].itemsInStack == 0)
        {
            activateButton = false;

            drinkPotion.enabled = false;
            drinkPotionCooldown.enabled = false;

            drinkPotionsCount1.enabled = false;
            drinkPotionsCount2.enabled = false;

            drinkPotionInventoryImage.enabled = false;
            drinkPotionInventoryImage.sprite = ResourceManager.GetObject<Sprite>("EmptySlot");
            drinkPotionsInventoryCount.enabled = false;
            drinkPotionBackground.enabled = false;
            drinkPotionCooldownBackground.enabled = false;
            drinkPotionInventoryImageBackground.enabled = false;

            if (Global.player.potions[index] != null)
            {
                Global.player.potions[index] = null;
            }
        }
        else
        {
            // Check all inventories and count potion with same type for displaying on button
            UpdatePotionsCount(); 

            if (overallPotionsCount > 1)
            {
                drinkPotionsCount1.text = overallPotionsCount.ToString();
                drinkPotionsCount2.text = overallPotionsCount.ToString();
                drinkPotionsInventoryCount.text = overallPotionsCount.ToString();
            }
            else
            {
                drinkPotionsCount1.text = string.Empty;
                drinkPotionsCount2.text = string.Empty;
                drinkPotionsInventoryCount.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Counts across every inventory, so two matching stacks of 2 and 3 give 5; with no bound
    /// potion CheckPotionType rejects every stack and the count is 0.
    /// </summary>
    private void UpdatePotionsCount()
    {
        overallPotionsCount = 0;
        for (int i = 0; i < Global.player.inventory.Length; i++)
        {
            for (int j = 0; j < Global.player.inventory[i].items.Length; j++)
            {
                Potion potion = Global.player.inventory[i].items[j].item as Potion;
                if (potion != null &&
                    potion.itemsInStack > 0 &&
                    CheckPotionType(potion))
                {
                    overallPotionsCount += potion.itemsInStack;
                }
            }
        }
    }

    /// <summary>
    /// Stacks match the slot by itemName alone.
    /// </summary>
    private bool CheckPotionType(Potion potion)
    {
		if(Global.player.potions[index] == null) {
		   return false;	
		}
		
        if (potion.itemName == Global.player.potions[index].itemName)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Rebinds the slot to the first non-empty inventory stack with the same itemName, or unbinds
    /// it if none is found or the slot was already empty.
    /// </summary>
    private void CheckPotionAvailability()
    {
        bool potionFound = false;

        for (int i = 0; i < Global.player.inventory.Length; i++)
        {
            if (potionFound)
            {
                break;
            }

            for (int x = 0; x < Global.player.inventory[i].items.Length; x++)
            {
                if (potionFound)
                {
                    break;
                }

                if (Global.player.potions[index] != null && Global.player.inventory[i].items[x].item is Potion &&
                    Global.player.inventory[i].items[x].item.itemName == Global.player.potions[index].itemName &&
                    ((Potion)Global.player.inventory[i].items[x].item).itemsInStack > 0)
                {
                    if (((Potion)Global.player.inventory[i].items[x].item).itemsInStack == 0)
                    {
                        Global.player.inventory[i].items[x].item = null;
                    }
                    else
                    {
                        Global.player.potions[index] = (Potion)Global.player.inventory[i].items[x].item;
                        potionFound = true;
                    }
                }
            }
        }

        if (!potionFound)
        {
            Global.player.potions[index] = null;
        }
    }

    void OnMouseDown()
    {
        clickTime = Time.time;
    }

    void OnMouseUp()
    {
        clickTime = 0;
    }

    
}
