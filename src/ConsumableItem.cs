/*
 * Base for stackable consumables. It keeps the consume skill, cooldown, stack limit and count,
 * effect list and grade, reports a size prefix for health and mana items, and prices the whole
 * stack.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConsumableItem : BaseItem
{
    [FullSerializer.fsProperty("Consume skill")]
    public ConsumeSkill consumeSkill;
    [FullSerializer.fsProperty("Initial cooldown")]
    public int initialCooldown;
    [FullSerializer.fsProperty("Max items in stack")]
    public int maxStack = 5;
	[FullSerializer.fsProperty("Items in stack")]
	public int itemsInStack;
    [FullSerializer.fsProperty("Effects")]
    public List<BuffEffect> effects;
	[FullSerializer.fsProperty ("Effect type")]
	public BuffEffectType consumableType;
    public int itemGrade;


	public ConsumableItem(int cooldown,int numberOfUses)
    {
        this.initialCooldown = cooldown;
        this.itemsInStack = numberOfUses;
        this.stackable = true;
        this.effects = new List<BuffEffect>();
        this.itemGrade = 1;
        // Consumables show no outline or shadow sprite, so BaseItem never loads them.
        haveShadow = false;
        haveOutline = false;
    }
    /// <summary>
    /// This constructor leaves effects null and stackable false.
    /// </summary>
    public ConsumableItem()
    {
        haveShadow = false;
        haveOutline = false;
    }

    public string prefix
    {
        get
        {
            if (consumableType == BuffEffectType.Health || consumableType == BuffEffectType.Mana)
            {
                // Grade 1 or less gives Small, 2 gives Medium, 3 Large, 4 Huge, and anything
                // higher Perfect.
                if (itemGrade <= 1)
                {
                    return "Small";
                }
                else if (itemGrade == 2)
                {
                    return "Medium";
                }
                else if (itemGrade == 3)
                {
                    return "Large";
                }
                else if (itemGrade == 4)
                {
                    return "Huge";
                }
                return "Perfect";
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public override int itemValue
    {
        get
        {
            // The price covers the whole stack: a unit price of 10 with 3 in the stack reads as
            // 30, while the setter stores the unit price.
            return _itemValue * itemsInStack;
        }
        set
        {
            _itemValue = value;
        }
    }

    public override bool Equals(object obj)
    {
        // Any two consumables of the same runtime class are equal, whatever their contents.
        if (obj == null || obj.GetType() != GetType())
        {
            return false;
        }
        return true;
    }
}
