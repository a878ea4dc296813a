/*
 * Holds the definition of one consumable: its name, modifier, level range, buff type and source,
 * element, cooldown, duration, price and tooltip data. From it, the struct derives a grade taken
 * from a fixed name table and a tooltip description that is built once and then cached.
 */
using I2.Loc;
using UnityEngine;

public struct ConsumableContainer
{
    public string itemName;
    public float itemModifier;
    public ValueRange levelRange;
    public BuffEffectType type;
    public BuffEffectSource buffEffectSource;
    public ElementType elementType;
    public int cooldown;
    public int duration;
    public SkillTooltipData tooltipData;
    public int itemValue;
    private string _descript;

    public ConsumableContainer(string itemName, int itemModifier, ValueRange levelRange, 
        BuffEffectType type, BuffEffectSource buffEffectSource, ElementType elementType, int cooldown,
        int duration, SkillTooltipData description)
    {
        this.itemName = itemName;
        this.itemModifier = itemModifier;
        this.levelRange = levelRange;
        this.type = type;
        this.buffEffectSource = buffEffectSource;
        this.elementType = elementType;
        this.cooldown = cooldown;
        this.duration = duration;
        tooltipData = description;
        _descript = null;
        itemValue = 0;
    }

    public int itemGade
    {
        get
        {
			// Each named group maps to one of grades 1 through 4. Any name outside the four lists
			// gets grade 5.
			if (itemName.EqualsOne ("Small health potion", "Small mana potion", "Carrot", "Water", "Berry"))
			{
				return 1;
			}
			else if (itemName.EqualsOne ("Medium health potion", "Medium mana potion", "Apple", "Nut", "Milk", "Purified water", "Tea"))
			{
				return 2;
			}
			else if (itemName.EqualsOne ("Large health potion", "Large mana potion", "Juice", "Egg", "Bread", "Mead"))
			{
				return 3;
			}
			else if (itemName.EqualsOne ("Huge health potion", "Huge mana potion", "Cheese", "Meat", "Juice of life", "Herbal extract"))
			{
				return 4;
			}
			else
			{
				return 5;
			}
        }
    }

    public string description
    {
        get
        {
            // Null means the text has not been built yet. The text is set to an empty string
            // first, so a missing tooltipData still caches an empty description.
            if (_descript == null)
            {
                _descript = string.Empty;
                if (tooltipData != null)
                {
                    if (tooltipData.propertyNames != null && tooltipData.propertyNames.Length > 0)
                    {
                        // Each property name is read from this container in order and becomes the
                        // matching format argument of the tooltip text.
                        object[] values = new object[tooltipData.propertyNames.Length];
                        for (int i = 0; i < values.Length; i++)
                        {
                            values[i] = tooltipData.GetValue(this, i);
                            if (tooltipData.propertyNames[i] == nameof(itemModifier))
                            {
                                // The modifier is shown as a percentage, so 0.25 becomes 25.
                                values[i] = Mathf.RoundToInt((float)values[i] * 100);
                            }
                        }
                        _descript = string.Format(tooltipData.text, values);
                    }
                    else
                    {
                        _descript = tooltipData.text;
                    }
                }
            }
            return _descript;
        }
    }
}
