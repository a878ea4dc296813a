/*
 * A stackable gem consumable of a given element and grade, holding up to 20 per stack. Its
 * description is a localized template filled with the lowercased, localized element name.
 */
using UnityEngine;
using I2.Loc;

public class ConsumableGem : ConsumableItem
{
    [FullSerializer.fsProperty("Small gem exp value")]
    public static int smallGemExpValue = 5;
    [FullSerializer.fsProperty("Big gem exp value")]
    public static int largeGemExpValue = 25;

    public override ItemTooltipStruct ShowTooltip()
    {
        ItemTooltipStruct tooltip = new ItemTooltipStruct(this);
		// The stack count is passed as both values of the stat row.
		tooltip.stats.Add (new StatsStruct ("Gems in stack",this.itemsInStack,this.itemsInStack));
        return tooltip;
    }

    /// <summary>
    /// Two gems are equal when their element and grade match; stack size and name are ignored.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null || !(obj is ConsumableGem))
        {
            return false;
        }

        ConsumableGem gem = (ConsumableGem)obj;

        if(elementType == gem.elementType && grade == gem.grade)
        {
            return true;
        }

        return false;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public ConsumableGem(int numberOfUses, ElementType elementType, int grade, int cooldown = 0): base(cooldown, numberOfUses)
    { 
        this.elementType = elementType;
        this.grade = grade;
        maxStack = 20;
        description = string.Format (ScriptLocalization.Get ("ConsumableGemDescription"), string.Format (ScriptLocalization.Get (elementType.ToString ())).ToLower());
    }
    public ConsumableGem()
    {

    }
}
