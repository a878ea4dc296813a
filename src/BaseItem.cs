/*
 * Holds the serialized data that all items share and turns it into display data. The name comes
 * from a per-language array when that array's first entry is set. The icon, outline and shadow
 * sprites are loaded lazily from the icon name and then cached. The stat, tooltip and damage hooks
 * are empty, null or zero here so that subclasses can override them. GetProperty reads a member by
 * name through reflection, and Clone makes a shallow copy.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using FullSerializer;
using I2.Loc;

[fsObject("1")]
public class BaseItem : iAddableStats
{
    #region Variables

    [fsProperty("Is stackable")]
    public bool stackable;

    [fsProperty("Item value")]
    protected int _itemValue;

    [fsProperty("Item type")]
    public ItemType itemType;

    [fsProperty("Material type")]
    public ItemMaterialType materialType;

    [fsProperty("Element type")]
    public ElementType elementType;

    [fsProperty("Grade")]
    public int grade;

    [fsProperty("Quality level")]
    int _qualitylevel;

    public string nameForCombat;
    public int sortingWeight;

    #endregion

    public BaseItem()
    {
    }
    #region Properties

	[fsProperty ("Item level")]
	public int itemLevel = 1;

	[fsProperty ("Item name")]
	string _itemName = string.Empty;

	public string[] itemNamesLocalizator = new string[9];

	[fsProperty ("Icon name")]
	protected string pp = "emptySlot";

	[fsProperty ("Description")]
	protected string _description = string.Empty;

    protected Sprite _itemImage;
    private Sprite _itemOutline;
    private Sprite _itemShadow;

    protected bool haveOutline = true;
    protected bool haveShadow = true;

    /// <summary>
    /// Item title
    /// </summary>
    public virtual string itemName
    {
        get
        {
			// When the first localized entry is null, the serialized name is used. Otherwise the
			// array is indexed by the position of the first installed language whose name starts
			// with the current language.
			if (itemNamesLocalizator [0] == null)
				return _itemName;
			return itemNamesLocalizator [LocalizationManager.GetAllLanguages ().FindIndex(x => x.StartsWith (LocalizationManager.CurrentLanguage))];
        }      
        set
        {
            _itemName = value;
        }
    }

    /// <summary>
    /// Price of item
    /// </summary>
    public virtual int itemValue
    {
        get
        {
            return _itemValue;
        }
        set
        {
            _itemValue = value;
        }
    }
    /// <summary>
    /// Name of the resources for image 
    /// </summary>
    public virtual string iconName
    {
        get
        {
            return pp;
        }       
        set
        {
            pp = value;
        }
    }
	
    /// <summary>
    /// Item Description
    /// </summary>
    public virtual string description
    {
        get
        {
            return _description;
        }
        set
        {
            _description = value;
        }
    }

    public int qualitylevel
    {
        get
        {
            return _qualitylevel;
        }
        set
        {
            // Only the upper bound is enforced: 7 is stored as 5, while 0 or negative values are
            // stored unchanged.
            if (value > 5)
            {
                value = 5;
            }
            _qualitylevel = value;
        }
    }

    public Sprite itemImage
    {
        get
        {
            // The lookup runs only while the cache is null. Changing iconName after a successful
            // read does not reload the sprite, but a failed lookup is retried on the next read.
            if (_itemImage == null)
            {
                _itemImage = ResourceManager.GetObject<Sprite>(iconName);
            }
            return _itemImage;
        }
    }

    public Sprite itemOutline
    {
        get
        {
            // Subclasses that clear haveOutline skip the lookup and get null. The resource name is
            // the icon name plus " outline", for example "Sword outline" for the icon "Sword".
            if (haveOutline && _itemOutline == null)
            {
                _itemOutline = ResourceManager.GetObject<Sprite>(iconName + " outline");                
            }
            return _itemOutline;
        }
    }

    public Sprite itemShadow
    {
        get
        {
            if (haveShadow && _itemShadow == null)
            {
                _itemShadow = ResourceManager.GetObject<Sprite>(iconName + " shadow");
            }
            return _itemShadow;
        }
    }
    #endregion

    #region Functions
    public virtual void AddStats(Character character)
    {

    }
    public virtual void RemoveStats(Character character)
    {

    }
    /// <summary>
    /// Extract tool tip from the item
    /// </summary>
    /// <returns></returns>
    public virtual ItemTooltipStruct ShowTooltip()
    {
        return null;
    }
    public virtual int GetDamage()
    {
        return 0;
    }

    /// <summary>
    /// Tries a public field named statName first. Any exception from that attempt, such as a
    /// missing field or a failed cast to T, falls through to reading a property of the same name.
    /// </summary>
    public T GetProperty<T>(string statName)
    {
        try
        {
            return (T)GetType().GetField(statName).GetValue(this);
        }
        catch (Exception)
        {
            return (T)GetType().GetProperty(statName).GetValue(this, null);
        }
    }

    public BaseItem Clone()
    {
        // MemberwiseClone copies fields shallowly, so reference members such as the localized name
        // array and the cached sprites are shared with the original.
        return MemberwiseClone() as BaseItem;
    }
        #endregion
    }
