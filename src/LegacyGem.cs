/*
 * A stackable legacy gem consumable with a localized name and description, a fixed icon, no
 * cooldown, a unit price of 1000 and up to 20 per stack; three in a stack are priced at 3000.
 */
using UnityEngine;
using FullSerializer;
using I2.Loc;

public class LegacyGem : ConsumableItem
{    

    public override ItemTooltipStruct ShowTooltip()
    {
        ItemTooltipStruct tooltip = new ItemTooltipStruct(this);
        tooltip.stats.Add(new StatsStruct("Gems in stack", itemsInStack, itemsInStack));
        return tooltip;
    }

    public LegacyGem(int numberOfUses): base(0,numberOfUses)
    {
        TermData legacyGem = LocalizationManager.GetTermData ("legacyGem");
        Global.itemGenerator.SetNameBasedOnLocalizatorNew(this, LocalizationManager.GetTermData ("legacyGemName"), new TermData[]{ legacyGem });
        this.iconName = "Legacy gem";
        this.description = string.Format (ScriptLocalization.Get ("legacyGemDescription"));
        this.itemType = ItemType.legacyGem;
        this._itemValue = 1000;
        this.maxStack = 20;
    }
}
