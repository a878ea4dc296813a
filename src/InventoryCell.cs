/*
 * Binds a slot object's child images and counter text once, then draws whatever item is assigned
 * to the slot. The drawing covers the item's sprite, outline and shadow, a quality tint for
 * equipable items, an unidentified marker, and a stack or gold counter whose background widens
 * with the digit count. The gameObject setter must run before item is assigned, because the item
 * setter writes to the images found there. Assigning null restores the slot's starting sprite and
 * hides the extras.
 */
using UnityEngine.UI;
using UnityEngine;

public class InventoryCell
{
    Image shadow;
    Image outline;
    public Image mainImage;
    public Text count;

    Image counterBackground;

    Sprite defaultImage;

    Image levelToBigSprite;
    Image identitfyImage;

    /// <summary>
    /// Write-only flag. Raising it shows the levelToBig image with the outline's current sprite, so
    /// it reflects the item last assigned.
    /// </summary>
    public bool levelToBig
    {
        set
        {
            if (value)
            {
                levelToBigSprite.enabled = value;
                levelToBigSprite.sprite = outline.sprite;
            }
            else
            {
                levelToBigSprite.enabled = value;
            }
        }
    }

    GameObject _gameObject;
    public GameObject gameObject
    {
        get { return _gameObject; }
        set
        {
            // Binds only once: a null value, or any later assignment, is ignored, so a cell stays
            // tied to its first object.
            if (_gameObject == null && value != null)
            {
                _gameObject = value;
                // Each child Image is sorted by substring of its name, tested in this order, so a
                // name matching several keys lands in the first. An image matching none is
                // ignored, and a key with no matching image leaves its field null.
                Image[] customComponents = _gameObject.GetComponentsInChildren<Image>();
                for (int i = 0; i < customComponents.Length; ++i)
                {
                    if (customComponents[i].name.Contains("Shadow"))
                    {
                        this.shadow = customComponents[i];
                    }
                    else if (customComponents[i].name.Contains("Outline"))
                    {
                        this.outline = customComponents[i];
                    }
                    else if (customComponents[i].name.Contains("Item"))
                    {
                        this.mainImage = customComponents[i];
                        // The sprite the Item image starts with is kept as the empty-slot picture
                        // restored when item is set to null.
                        this.defaultImage = this.mainImage.sprite;
                    }
                    else if (customComponents[i].name.Contains("counterBackground"))
                    {
                        this.counterBackground = customComponents[i];
                    }
                    else if (customComponents[i].name.Contains("IdentifierMark"))
                    {
                        this.identitfyImage = customComponents[i];
                    }
                    else if (customComponents[i].name.Contains("LevelToBig"))
                    {
                        this.levelToBigSprite = customComponents[i];
                    }
                }
                // First Text found among the children, used as the counter; it may be null, which
                // the item setter checks.
                this.count = _gameObject.GetComponentInChildren<Text>();
            }
        }
    }

    BaseItem _item;
    public BaseItem item
    {
        get
        {
            return _item;
        }
        set
        {
            // A non-null item fills the three layers from its own sprites; outline and shadow show
            // only when the item supplies those sprites.
            if (value != null)
            {
                mainImage.enabled = true;
                _item = value;
                mainImage.sprite = item.itemImage;
                outline.sprite = item.itemOutline;
                shadow.sprite = item.itemShadow;

                EquipableItem secondItem = null;
                if (value.IsOrInherits<EquipableItem>())
                {
                    secondItem = value as EquipableItem;
                    // Quality levels act as 1-based indexes: level 1 picks qualityColors[0] and
                    // level 3 picks qualityColors[2]. Non-equipable items always get the level 1
                    // colour.
                    this.outline.color = Inventory.inst.qualityColors[secondItem.qualitylevel - 1];

                    if (identitfyImage != null)
                    {
                        // The identify mark shows only while the equipable item is unidentified.
                        identitfyImage.gameObject.SetActive(!secondItem.isIdentified);
                    }
                }
                else
                {
                    this.outline.color = Inventory.inst.qualityColors[0];
                    if (identitfyImage != null)
                    {
                        identitfyImage.gameObject.SetActive(false);
                    }
                }

                outline.enabled = outline.sprite != null;
                shadow.enabled = shadow.sprite != null;

                int itemCount = 0;
                // Only consumables (stack size) and gold (value) get a number; every other item
                // hides the counter.
                if (count != null && (_item is ConsumableItem || _item is Gold))
                {
                    itemCount = _item is ConsumableItem ? (_item as ConsumableItem).itemsInStack : (_item as Gold).itemValue;
                    this.count.text = itemCount.ToString();

                    // Width starts at 16 and grows once per extra digit, alternating +4 and +6 by
                    // t's last digit. So 2 to 10 give 16, 11 to 100 give 20, 150 gives 26, and
                    // 1001 gives 30; exact powers of ten keep the narrower width.
                    if (itemCount > 1)
                    {
                        int t = 16;   //минимальная ширина
                        int i = 10;   //ограничения
                        while (itemCount > i)
                        {
                            i *= 10;
                            t += (t % 10) == 6 ? 4 : 6; // доваление ширины
                                                        //6 - ширина цифры, 4 - отступ
                        }
                        counterBackground.enabled = true;
                        count.enabled = true;
                        counterBackground.rectTransform.sizeDelta = new Vector2(t, counterBackground.rectTransform.sizeDelta.y);
                    }
                    else if (itemCount <= 1)
                    {
                        count.enabled = false;
                        counterBackground.enabled = false;
                    }
                }
                else if (count != null)
                {
                    count.enabled = false;
                    counterBackground.enabled = false;
                }
            }
            else
            {
                // Clearing restores the sprite captured at binding and hides the image entirely if
                // that sprite was null.
                _item = null;
                
                mainImage.sprite = defaultImage;
                mainImage.enabled = mainImage.sprite != null;

                outline.enabled = false;
                shadow.enabled = false;

                if (count != null)
                {
                    count.enabled = false;
                    counterBackground.enabled = false;
                }
                if (identitfyImage != null)
                {
                    identitfyImage.gameObject.SetActive(false);
                }
            }
        }

    }
}
