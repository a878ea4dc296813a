/*
 * Food consumable: a stackable item of type food, up to 5 per stack. Its icon name gets an image
 * suffix, and its tooltip lists the stack size plus the cooldown and duration of its first effect.
 */
using UnityEngine;
using FullSerializer;

public class Food : ConsumableItem
{
    [fsProperty("Icon name food")]
    protected string _iconName = "emptySlot";

    public override string iconName
    {
        get
        {
            return _iconName;
        }
        set
        {
            // The suffix is added on every set: assigning "Apple" stores "Apple image", and
            // writing the read value back would give "Apple image image".
            _iconName = value + " image";
        }
    }

    public override ItemTooltipStruct ShowTooltip()
    {
        ItemTooltipStruct tooltip = new ItemTooltipStruct(this);
		tooltip.stats.Add (new StatsStruct ("Food in stack", this.itemsInStack, this.itemsInStack));
		// Reads effects[0], so food needs at least one effect before its tooltip is shown. The
		// cooldown row uses the effect's initial duration.
		tooltip.stats.Add (new StatsStruct ("Cooldown", this.effects [0].intitialDuration, this.effects [0].intitialDuration));
		tooltip.stats.Add (new StatsStruct ("Duration", this.effects [0].duration, this.effects [0].duration));
        return tooltip;
    }

    public Food(int cooldown = 0, int itemsInStack = 1) : base(cooldown, itemsInStack)
    {
        this.itemType = ItemType.food;
        maxStack = 5;
        stackable = true;
    }

    public override bool Equals(object obj)
    {
        Food food = null;
        if (obj == null)
        {
            return false;
        }
        else if (obj is Food)
        {
            food = (Food)obj;
        }
        else
        {
            return false;
        }
        // Equal food needs the same name and the same effects in the same order, compared on
        // initial duration, duration, type and modifier. Stack size is not compared.
        if (itemName != food.itemName)
        {
            return false;
        }
        if (effects.Count == food.effects.Count)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                if (effects[i].intitialDuration != food.effects[i].intitialDuration || 
                    effects[i].duration != food.effects[i].duration ||
                    effects[i].type != food.effects[i].type || effects[i].modifier != food.effects[i].modifier)
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
