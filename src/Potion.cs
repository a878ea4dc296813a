/*
 * Potion consumable: a stackable item of type potion, up to 5 per stack, whose tooltip shows the
 * stack size and the first effect's cooldown and duration. Equals demands a matching name and
 * matching effects, while Same is a looser match.
 */
using UnityEngine;
using FullSerializer;

public class Potion : ConsumableItem
{

    [fsProperty("Icon name potion")]
    protected string _iconName = "emptySlot";

    public override string iconName
    {
        get
        {
            return _iconName;
        }
        set
        {
            // Unlike Food, the icon name is stored as given.
            _iconName = value;
        }
    }

    public override ItemTooltipStruct ShowTooltip()
    {
        ItemTooltipStruct tooltip = new ItemTooltipStruct(this);
		tooltip.stats.Add (new StatsStruct ("Potions in stack", this.itemsInStack, this.itemsInStack));
		// Needs at least one effect, because effects[0] is read.
		tooltip.stats.Add (new StatsStruct ("Cooldown", this.effects [0].intitialDuration, this.effects [0].intitialDuration));
		tooltip.stats.Add (new StatsStruct ("Duration", this.effects [0].duration, this.effects [0].duration));
        return tooltip;
    }

    /// <summary>
    /// The default stack count here is 0, whereas Food defaults to 1.
    /// </summary>
    public Potion(int cooldown = 0, int itemsInStack = 0): base(cooldown, itemsInStack)
    {
        this.itemType = ItemType.potion;
        maxStack = 5;
        stackable = true;
        
    }

    public override bool Equals(object obj)
    {
        Potion potion = null;
        if (obj == null)
        {
            return false;
        }
        else if (obj is Potion)
        {
            potion = (Potion)obj;
        }
        // A non-Potion argument leaves potion null, so the method returns false here.
        if (potion == null || itemName != potion.itemName)
        {
            return false;
        }
        if (effects.Count == potion.effects.Count)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                if (effects[i].intitialDuration != potion.effects[i].intitialDuration ||
                    effects[i].duration != potion.effects[i].duration ||
                    effects[i].type != potion.effects[i].type || effects[i].modifier != potion.effects[i].modifier)
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    public bool Same(object obj)
    {
        Potion potion = null;
        if (obj == null)
        {
            return false;
        }
        else if (obj is Potion)
        {
            potion = (Potion)obj;
        }

        if (potion == null)
        {
            return false;
        }

        // First test: with equal effect counts, a matching name plus any one effect with the same
        // modifier at the same index is enough.
        if (effects.Count == potion.effects.Count)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                if ( itemName == potion.itemName && effects[i].modifier == potion.effects[i].modifier)
                {                   
                    return true;
                }
            }
        }

        // Otherwise potions are the same when every effect matches on initial duration, duration
        // and type, ignoring names and modifiers. Two potions with no effects always pass here.
        if (effects.Count == potion.effects.Count)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                if (effects[i].intitialDuration != potion.effects[i].intitialDuration ||
                    effects[i].duration != potion.effects[i].duration ||
                    effects[i].type != potion.effects[i].type)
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
