/*
 * A scroll consumable whose price, localized name, icon and initial cooldown come from a
 * deserialized resource template. It stacks to 20 and uses a TeleportToExitSkill bound to this
 * scroll as its consume skill.
 */
using UnityEngine;
using I2.Loc;

public class ScrollOfReturn : ConsumableItem
{
    public ScrollOfReturn(int numberOfUses): base(0, numberOfUses)
    {
        var consumable = SaveManager.inst.Deserialize<ScrollOfReturn>(Resources.Load<TextAsset>("XmlData/Consumables/ScrollOfReturn/ScrollOfReturn"));
        this._itemValue = consumable.itemValue;
        this.itemName = ScriptLocalization.Get(consumable.itemName);
        this.iconName = consumable.iconName;
        // Replaces the zero cooldown passed to the base constructor.
        this.initialCooldown = consumable.initialCooldown;
        this.maxStack = 20;
        this.description = string.Format(ScriptLocalization.Get("Scroll Of Return Description"));
        this.consumeSkill = new TeleportToExitSkill(this);
    }

    public ScrollOfReturn()
    {
    }
}
