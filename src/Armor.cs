/// <summary>
/// Body armor that adds its armor value to the character's current defense when equipped, on top of
/// the shared item stats, and subtracts the same amount on removal. Add and remove must therefore
/// be paired to keep defense balanced. Its tooltip contrasts its stats with the armor the player
/// wears. MainStatCompare fills a comparer row with the armor value and its difference from another
/// item.
/// </summary>
public class Armor : EquipableItem
{

    /// <summary>
    /// Serialized under the key "Armor value"; this is the amount added to and removed from
    /// defense.current.
    /// </summary>
    [FullSerializer.fsProperty("Armor value")]
    public int armorValue;

    public Armor() { }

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

        // The worn armor is cast to Armor to read its armorValue, and this is-check keeps that
        // cast valid.
        if (Global.player.armor is Armor)
        {
            tooltipStruct.stats.Add(new StatsStruct("Required level", itemLevel, Global.player.level));
            tooltipStruct.stats.Add(new StatsStruct("Armor", armorValue, ((Armor)Global.player.armor).armorValue));
            tooltipStruct.stats.Add(new StatsStruct("Strength", strength, Global.player.armor.strength));
            tooltipStruct.stats.Add(new StatsStruct("Endurance", endurance, Global.player.armor.endurance));
            tooltipStruct.stats.Add(new StatsStruct("Intellect", intellect, Global.player.armor.intellect));
            tooltipStruct.stats.Add(new StatsStruct("Luck", luck, Global.player.armor.luck));
            tooltipStruct.stats.Add(new StatsStruct("Agility", agility, Global.player.armor.agility));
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
        // Unidentified items show "?" with 0. With no armor worn, the row shows the value and
        // passes 1.
        var armor = I2.Loc.ScriptLocalization.Get("armor").UppercaseFirst();

        if (!isIdentified)
        {
            compareStruct.SetData(armor, "?", 0);
        }
        else if (Global.player.armor == null)
        {
            if (isIdentified)
                compareStruct.SetData(armor, armorValue.ToString(), 1);
            else
                compareStruct.SetData(armor, "?", 1);
        }
        else
        {
            // The third argument is this armorValue minus the compared item's, or minus 0 when
            // that item is null or not Armor. So 12 against 9 gives 3, and 12 against a ring gives
            // 12.
            if (isIdentified)
                compareStruct.SetData(armor, armorValue.ToString(), armorValue - (comparedItem != null && comparedItem is Armor ? ((Armor)comparedItem).armorValue : 0));
            else
                compareStruct.SetData(armor, "?", 0);
        }
    }
}
