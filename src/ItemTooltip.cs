/*
 * Fills and animates an item tooltip window. A caller builds an ItemTooltipStruct from a BaseItem,
 * fills its stats list with StatsStruct rows (each compares an item value with the player's), and
 * passes it to GetInfo. GetInfo writes the name, gold value, description, icon, frame and element
 * sprites, then hands the stats to UpdateTooltip. UpdateTooltip lays out one row per nonzero stat,
 * grows the panel past four rows and slides child 1 of the tooltip down 500 units. While the
 * object is active in the hierarchy, Update keeps the game paused; CloseTooltip slides the window
 * back up and destroys the object when that tween ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ItemTooltip : MonoBehaviour
{

    #region
    public Text itemName;
    public Image itemImage;
    public Image itemQuality;
    public Image itemTypeImage;
    public Text goldValue;
    SkillResourceType resourceType;
    public Text statsDescription;
    public Text statsValue;
    /// <summary>
    /// Rows to display, assigned by GetInfo from the struct and read by UpdateTooltip.
    /// </summary>
    public List<StatsStruct> stats;
    public Text description;
    /// <summary>
    /// These three rect transforms are resized or shifted by UpdateTooltip only when more than four
    /// stat rows are shown.
    /// </summary>
    public RectTransform background;
    public RectTransform topPart;
    public RectTransform bottomPart;
    #endregion

    #region
    /// <summary>
    /// Lazily filled cache behind itemBackgrounds; it stays null until the property is first read.
    /// </summary>
    Sprite[] _itemBackgrounds;
    /// <summary>
    /// Ten frame sprites loaded from Resources on first access and indexed 0 to 9. GetInfo indexes
    /// them by equipment quality, or uses fixed indices for potions and food. A path with no asset
    /// leaves its slot null.
    /// </summary>
    public Sprite[] itemBackgrounds
    {
        get
        {
            if (_itemBackgrounds == null)
            {
                _itemBackgrounds = new Sprite[10];
                _itemBackgrounds[0] = Resources.Load<Sprite>("Textures/ItemImages/ItemBackground/0");
                _itemBackgrounds[1] = Resources.Load<Sprite>("Textures/ItemImages/ItemBackground/1");
                _itemBackgrounds[2] = Resources.Load<Sprite>("Textures/ItemImages/ItemBackground/2");
                _itemBackgrounds[3] = Resources.Load<Sprite>("Textures/ItemImages/ItemBackground/3");
                _itemBackgrounds[4] = Resources.Load<Sprite>("Textures/ItemImages/ItemBackground/4");
                _itemBackgrounds[5] = Resources.Load<Sprite>("Textures/ItemImages/ItemBackground/5");
                _itemBackgrounds[6] = Resources.Load<Sprite>("Textures/ItemImages/ItemBackground/6");
                _itemBackgrounds[7] = Resources.Load<Sprite>("Textures/ItemImages/ItemBackground/7");
                _itemBackgrounds[8] = Resources.Load<Sprite>("Textures/ItemImages/ItemBackground/8");
                _itemBackgrounds[9] = Resources.Load<Sprite>("Textures/ItemImages/ItemBackground/9");
            }
            return _itemBackgrounds;
        }
    }
    #endregion

    #region
    /// <summary>
    /// Color of the template value text before any row recolors it. CreateStatsText captures it at
    /// position 0 and gives it to cloned rows, so a clone does not inherit the first row's green or
    /// red.
    /// </summary>
    Color initialValueColor;
    #endregion

    #region

    /// <summary>
    /// Re-asserts pause and the active screen every frame while shown, so the tooltip stays on top
    /// even if something else changes Global.activeScreen after it opens. The check skips rewriting
    /// when both are already set.
    /// </summary>
    private void Update()
    {
        if (gameObject.activeInHierarchy && Global.activeScreen != ActiveScreenType.ItemTooltip)
        {
            Global.gamePaused = true;
            Global.activeScreen = ActiveScreenType.ItemTooltip;
        }
    }

    /// <summary>
    /// Slides the window (child index 1) up 500 units over half a second through updateValue. Pause
    /// and the active screen are cleared, and the object destroyed, only in the completion
    /// callback, so the game stays paused until the slide ends.
    /// </summary>
    public void CloseTooltip()
    {
        GameObject window = gameObject.transform.GetChild(1).gameObject;
        float windowStartPosition = window.GetComponent<RectTransform>().anchoredPosition.y;
        LTDescr windowClose = LeanTween.value(window, updateValue, windowStartPosition, windowStartPosition + 500, 0.5f).setEase(LeanTweenType.easeInOutQuad);
        windowClose.onComplete = () =>
          {
              Global.gamePaused = false;
              Global.activeScreen = ActiveScreenType.None;
              enabled = false;
              Destroy(gameObject);
          };
    }

    /// <summary>
    /// Returns early on a null structure, leaving the tooltip unfilled. Consumables show unit value
    /// times stack size: value 15 with 4 in the stack shows 60. Other items show the preformatted
    /// goldvalue string. IsSubclassOf is false when the runtime type is exactly ConsumableItem, so
    /// such an item takes the else branch.
    /// </summary>
    public void GetInfo(ItemTooltipStruct itemStructure)
    {
        if (itemStructure == null)
        {
            return;
        }
        itemName.text = itemStructure.itemName;
        if (itemStructure.item.GetType().IsSubclassOf(typeof(ConsumableItem)))
        {
            goldValue.text = ((itemStructure.item.itemValue) * (((ConsumableItem)itemStructure.item).itemsInStack)).ToString();
        }
        else
        {
            goldValue.text = itemStructure.goldvalue;
        }
        description.text = itemStructure.description;
        //set image
        itemImage.sprite = Resources.Load<Sprite>(itemStructure.itemImage);
        // Gems get a fixed 50 by 50 icon instead of their layout size.
        if (itemStructure.item is ConsumableGem)
        {
            itemImage.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(50, 50);
        }
        //change quality
        if (itemStructure.item.GetType().IsSubclassOf(typeof(EquipableItem)))
        {
            // Equipment draws the icon 12.5 percent larger, and its quality is used directly as an
            // index into itemBackgrounds, so it must lie in 0 to 9.
            itemImage.gameObject.GetComponent<RectTransform>().localScale = new Vector3(1.125f, 1.125f, 1.125f);
            itemQuality.sprite = itemBackgrounds[itemStructure.itemQuality];
        }
        else
        {
            // Every other item starts on frame 0; potions and food override it below.
            itemQuality.sprite = itemBackgrounds[0];
        }
        // The frame follows only the first effect. Health and mana potions use frames 6 and 8,
        // food uses 7 and 9, and any other first effect keeps frame 0. effects needs at least one
        // entry here.
        if (itemStructure.item is Potion)
        {
            itemImage.gameObject.GetComponent<RectTransform>().localScale = new Vector3(1.125f, 1.125f, 1.125f);
            if (((Potion)itemStructure.item).effects[0].type == BuffEffectType.Health)
            {
                itemQuality.sprite = itemBackgrounds[6];
            }
            else if (((Potion)itemStructure.item).effects[0].type == BuffEffectType.Mana)
            {
                itemQuality.sprite = itemBackgrounds[8];
            }
        }
        else if (itemStructure.item is Food)
        {
            itemImage.gameObject.GetComponent<RectTransform>().localScale = new Vector3(1.125f, 1.125f, 1.125f);
            if (((Food)itemStructure.item).effects[0].type == BuffEffectType.Health)
            {
                itemQuality.sprite = itemBackgrounds[7];
            }
            else if (((Food)itemStructure.item).effects[0].type == BuffEffectType.Mana)
            {
                itemQuality.sprite = itemBackgrounds[9];
            }
        }
        //set element type
        string path = "Sprites/Elements/" + itemStructure.itemType.ToString();
        // The element sprite is loaded by enum name for every item but stays enabled only for
        // weapons. Non-weapons carry the default itemType from the struct.
        itemTypeImage.sprite = Resources.Load<Sprite>(path);
        if (!(itemStructure.item is Weapon))
        {
            itemTypeImage.enabled = false;
        }
        //show stats
        stats = itemStructure.stats;
        // Layout and the slide-in happen in UpdateTooltip, so it has to run after every field
        // above is set.
        UpdateTooltip();
    }

    /// <summary>
    /// Skips rows whose value string is exactly "0", and i counts only the rows shown, so row
    /// positions stay contiguous. An empty list hides the template texts; a null list leaves them
    /// untouched.
    /// </summary>
    public void UpdateTooltip()
    {
        int i = 0;
        if (stats != null)
        {
            if (stats.Count > 0)
            {
                for (int j = 0; j < stats.Count; j++)
                {
                    if (stats[j].value != "0")
                    {
                        CreateStatsText(stats[j].name, stats[j].value, stats[j].type, i);
                        i++;
                    }
                }
            }
            else
            {
                statsDescription.gameObject.SetActive(false);
                statsValue.gameObject.SetActive(false);
            }
        }
        // The panel fits four rows. Each extra row adds 25 units of height and moves the top and
        // bottom parts apart by half that each. For 6 rows, i becomes 2: height +50, top +25,
        // bottom -25.
        if (i >= 4)
        {
            i = i - 4;
            background.sizeDelta = new Vector2(background.sizeDelta.x, background.sizeDelta.y + 25 * i);
            topPart.anchoredPosition = new Vector3(topPart.anchoredPosition.x, topPart.anchoredPosition.y + 12.5f * i, 0);
            bottomPart.anchoredPosition = new Vector3(bottomPart.anchoredPosition.x, bottomPart.anchoredPosition.y - 12.5f * i, 0);
        }
        // Renders through the shared tooltip camera, then slides child 1 down 500 units from its
        // current y, the mirror of CloseTooltip's upward 500.
        gameObject.GetComponent<Canvas>().worldCamera = Global.tooltipCamera;
        GameObject window = gameObject.transform.GetChild(1).gameObject;
        float windowStartPosition = window.GetComponent<RectTransform>().anchoredPosition.y;
        LeanTween.value(window, updateValue, windowStartPosition, windowStartPosition - 500, 0.5f).setEase(LeanTweenType.easeInOutQuad);
    }

    /// <summary>
    /// Tween callback shared by the open and close slides: it writes the animated value into child
    /// 1's anchored y and keeps x.
    /// </summary>
    void updateValue(float val)
    {
        Vector2 posit = gameObject.transform.GetChild(1).gameObject.GetComponent<RectTransform>().anchoredPosition;
        gameObject.transform.GetChild(1).gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(posit.x, val);
    }

    /// <summary>
    /// Row 0 reuses the template texts in place. Later rows clone them under child 1 of child 1 and
    /// sit 25 units lower per position, so position 3 is 75 below the template. The enum's zero
    /// value means no arrow and no color change. Cloned rows use initialValueColor, which is only
    /// captured once position 0 has run.
    /// </summary>
    void CreateStatsText(string statsName, string statsNameValue, StatsStructType type, int position)
    {
        if (position != 0)
        {
            GameObject desc = Instantiate(statsDescription.gameObject) as GameObject;
            GameObject value = Instantiate(statsValue.gameObject) as GameObject;
            desc.transform.SetParent(gameObject.transform.GetChild(1).gameObject.transform.GetChild(1).gameObject.transform);
            value.transform.SetParent(gameObject.transform.GetChild(1).gameObject.transform.GetChild(1).gameObject.transform);
            desc.GetComponent<Text>().text = statsName;
            value.GetComponent<Text>().text = statsNameValue;
            value.GetComponent<Text>().color = initialValueColor;
            if (type != 0)
            {
                value.GetComponent<Text>().text = GetStatsText(type) + statsNameValue;
                value.GetComponent<Text>().color = GetStatsColor(type);
            }
            desc.GetComponent<RectTransform>().anchoredPosition = new Vector3(statsDescription.gameObject.GetComponent<RectTransform>().anchoredPosition.x, statsDescription.gameObject.GetComponent<RectTransform>().anchoredPosition.y - 25 * position, 0);
            value.GetComponent<RectTransform>().anchoredPosition = new Vector3(statsValue.gameObject.GetComponent<RectTransform>().anchoredPosition.x, statsValue.gameObject.GetComponent<RectTransform>().anchoredPosition.y - 25 * position, 0);
            // SetParent keeps world transform by default, which can alter local scale, so the
            // clones are reset to scale one.
            desc.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            value.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        }
        else
        {
            // Captured before the template is recolored, so later rows can restore the plain
            // color.
            initialValueColor = statsValue.color;
            statsDescription.text = statsName;
            statsValue.text = statsNameValue;
            if (type != 0)
            {
                statsValue.text = GetStatsText(type) + statsNameValue;
                // Required level on the first row keeps its comparison color but drops the arrow
                // prefix.
                if (statsName == "Required level")
                {
                    statsValue.text = statsNameValue;
                }
                statsValue.color = GetStatsColor(type);
            }
        }
    }

    /// <summary>
    /// Arrow prefix for values above or below the player's; Equal and any other value give no
    /// prefix.
    /// </summary>
    string GetStatsText(StatsStructType type)
    {
        if (type == StatsStructType.Higher)
        {
            return "▲ ";
        }
        else if (type == StatsStructType.Lower)
        {
            return "▼ ";
        }
        return string.Empty;
    }

    /// <summary>
    /// Green-only color for Higher, red-only color for Lower, white for anything else.
    /// </summary>
    Color GetStatsColor(StatsStructType type)
    {
        if (type == StatsStructType.Higher)
        {
            return new Color(0, 0.47058823529411764705882352941176f, 0);
        }
        else if (type == StatsStructType.Lower)
        {
            return new Color(.78431372549019607843137254901961f, 0, 0);
        }
        return Color.white;
    }
    #endregion

}

/// <summary>
/// Snapshot of item fields consumed by GetInfo. itemType is set only for weapons and itemQuality
/// only for EquipableItem subclasses; otherwise both keep their defaults. stats starts empty for
/// the caller to fill.
/// </summary>
public class ItemTooltipStruct
{
    #region
    public string itemName;
    public ElementType itemType;
    public string itemImage;
    public int itemQuality;
    public string goldvalue;
    public string description;
    public BaseItem item;
    public List<StatsStruct> stats;
    #endregion

    #region
    public ItemTooltipStruct(BaseItem item)
    {
        this.itemName = item.itemName;
        if (item is Weapon)
        {
            this.itemType = ((Weapon)item).elementType;
        }
        if (item.GetType().IsSubclassOf(typeof(EquipableItem)))
        {
            this.itemQuality = ((EquipableItem)item).qualitylevel;
        }
        this.goldvalue = item.itemValue.ToString();
        this.description = item.description;
        this.item = item;
        this.stats = new List<StatsStruct>();
    }
    #endregion
}

/// <summary>
/// One tooltip row: a display name, preformatted value text and how the value compares with the
/// player's current one.
/// </summary>
public class StatsStruct
{
    #region
    public string name;
    public string value;
    public StatsStructType type;
    #endregion

    #region
    /// <summary>
    /// A nonzero maxValue shows "min - max" and compares midpoints: 10 to 20 against the player's
    /// 12 to 14 compares 15 with 13 and gives Higher. A maxValue of 0 shows only min and compares
    /// the minimums. Durability always shows "min / max" as Equal. The percent sign is appended
    /// last, after any of these.
    /// </summary>
    public StatsStruct(string name, int minValue, int maxValue, int playerMinValue, int playerMaxValue, bool showPercents = false)
    {
        this.name = name;
        if (maxValue != 0)
        {
            value = minValue.ToString() + " - " + maxValue.ToString();
            type = CompareStats((minValue + maxValue) / 2f, (playerMinValue + playerMaxValue) / 2f);
        }
        else
        {
            value = minValue.ToString();
            type = CompareStats(minValue, playerMinValue);
        }
        if (name == "Durability")
        {
            value = minValue + " / " + maxValue;
            type = StatsStructType.Equal;
        }
        if (showPercents)
        {
            value = value + "%";
        }
    }

    /// <summary>
    /// Health and Mana get a plus sign and are always Equal. Required level swaps the comparison,
    /// so a requirement above the player's level is Lower. Meeting or exceeding it gives Equal,
    /// never Higher: value 10 with player 8 compares 8 to 10 and gives Lower.
    /// </summary>
    public StatsStruct(string name, int value, int playerValue, bool showPercents = false)
    {
        this.name = name;
        this.value = value.ToString();
        type = CompareStats(value, playerValue);
        if (name == "Health" || name == "Mana")
        {
            this.value = "+" + value;
            type = StatsStructType.Equal;
        }
        if (name == "Required level")
        {
            this.value = value.ToString();
            type = CompareStats(playerValue, value);
            if (type == StatsStructType.Higher)
            {
                type = StatsStructType.Equal;
            }
        }
        if (showPercents)
        {
            this.value = this.value + "%";
        }
    }
    /// <summary>
    /// Strict comparison; equal inputs give Equal.
    /// </summary>
    StatsStructType CompareStats(float stat1, float stat2)
    {
        if (stat1 > stat2)
        {
            return StatsStructType.Higher;
        }
        else if (stat1 < stat2)
        {
            return StatsStructType.Lower;
        }
        return StatsStructType.Equal;
    }
    #endregion
}
