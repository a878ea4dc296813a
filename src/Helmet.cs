/// <summary>
/// A helmet that adds its armor value to the character's current defense on equip, on top of the
/// shared item stats, and removes it on unequip. Its tooltip rows contrast its stats with the
/// helmet the player wears. MainStatCompare fills a comparer row with its armor value and its
/// difference from another helmet.
/// </summary>
public class Helmet : EquipableItem
{
    [FullSerializer.fsProperty("Armor value")]
    public int armorValue;

    public Helmet() { }

    public override BaseItem GetItem()
    {
        return this;
    }

    public override void AddStats(Character character)
    {
        AddItemStats(character);

        character.defense.current += armorValue;
    }

    public override void RemoveStats(Character character)
    {
        RemoveItemStats(character);

        character.defense.current -= armorValue;
    }

    public override ItemTooltipStruct ShowTooltip()
    {
        var tooltipStruct = new ItemTooltipStruct(this);

        // This branch runs only when a Helmet is worn, which keeps the cast on the armor row
        // valid. Otherwise each row pairs this helmet's value with itself.
        if (Global.player.helmet is Helmet)
        {
            tooltipStruct.stats.Add(new StatsStruct("Required level", itemLevel, Global.player.level));
            tooltipStruct.stats.Add(new StatsStruct("Armor", armorValue, ((Helmet)Global.player.helmet).armorValue));
            tooltipStruct.stats.Add(new StatsStruct("Strength", strength, Global.player.helmet.strength));
            tooltipStruct.stats.Add(new StatsStruct("Endurance", endurance, Global.player.helmet.endurance));
            tooltipStruct.stats.Add(new StatsStruct("Intellect", intellect, Global.player.helmet.intellect));
            tooltipStruct.stats.Add(new StatsStruct("Luck", luck, Global.player.helmet.luck));
            tooltipStruct.stats.Add(new StatsStruct("Agility", agility, Global.player.helmet.agility));
            tooltipStruct.stats.Add(new StatsStruct("Durability", durability.current, durability.initial, durability.current, durability.initial));
        }
        else
        {
            tooltipStruct.stats.Add(new StatsStruct("Required level", itemLevel, Global.player.level));
            tooltipStruct.stats.Add(new StatsStruct("Armor", armorValue, armorValue));
            tooltipStruct.stats.Add(new StatsStruct("Strength", strength, strength));
            tooltipStruct.stats.Add(new StatsStruct("Endurance", endurance, endurance));
            tooltipStruct.stats.Add(new StatsStruct("Intellect", intellect, intellect));
            tooltipStruct.stats.Add(new StatsStruct("Luck", luck, luck));
            tooltipStruct.stats.Add(new StatsStruct("Agility", agility, agility));
            tooltipStruct.stats.Add(new StatsStruct("Durability", durability.current, durability.initial, durability.current, durability.initial));
        }

        return tooltipStruct;
    }

    public override void MainStatCompare(EquipableItem mainItem, EquipableItem comparedItem, ItemTooltipComparer compareStruct)
    {
        var armor = I2.Loc.ScriptLocalization.Get("armor").UppercaseFirst();
        // Unidentified helmets show "?" and pass 0 instead of a difference.
        if (!isIdentified)
        {
            compareStruct.SetData(armor, "?", 0);
        }
        else if (Global.player.health == null)
        {
            // This branch is reached when Global.player.health is null, and the row gets the value
            // with a fixed 1.
            compareStruct.SetData(armor, armorValue.ToString(), 1);
        }
        else
        {

            // The difference is this armorValue minus the compared helmet's, or the whole
            // armorValue when the compared item is null or not a Helmet. So 8 against 5 gives 3.
            compareStruct.SetData(armor, armorValue.ToString(), armorValue - (comparedItem != null && comparedItem is Helmet ? ((Helmet)comparedItem).armorValue : 0));
        }
    }
}
