/// <summary>
/// A shield that adds its armor value to the character's current defense on equip, on top of the
/// shared item stats, and subtracts it on removal. Its icon name is built from material and item
/// type, and its tooltip contrasts it with a shield in the player's left hand. MainStatCompare
/// fills a comparer row with armor and its difference.
/// </summary>
public class Shield : EquipableItem
{
    [FullSerializer.fsProperty("Armor value")]
    public int armorValue;

    public Shield() { }

    public override BaseItem GetItem()
    {
        return this;
    }

    public override string iconName
    {
        get
        {
            // The name is the material, a space, then the item type in lower case. The setter
            // writes to the base property, but this getter never reads it back.
            return materialType.ToString() + " " + itemType.ToString().ToLower();
        }

        set
        {
            base.iconName = value;
        }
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

        // Only a Shield in leftHand is compared against, and the cast on the armor row relies on
        // this check.
        if (Global.player.leftHand is Shield)
        {
            tooltipStruct.stats.Add(new StatsStruct("Required level", itemLevel, Global.player.level));
            tooltipStruct.stats.Add(new StatsStruct("Armor", armorValue, ((Shield)Global.player.leftHand).armorValue));
            tooltipStruct.stats.Add(new StatsStruct("Strength", strength, Global.player.leftHand.strength));
            tooltipStruct.stats.Add(new StatsStruct("Endurance", endurance, Global.player.leftHand.endurance));
            tooltipStruct.stats.Add(new StatsStruct("Intellect", intellect, Global.player.leftHand.intellect));
            tooltipStruct.stats.Add(new StatsStruct("Luck", luck, Global.player.leftHand.luck));
            tooltipStruct.stats.Add(new StatsStruct("Agility", agility, Global.player.leftHand.agility));
            tooltipStruct.stats.Add(new StatsStruct("Durability", durability.current, durability.initial, durability.current, durability.initial));
        }
        else
        {
            // Without a worn shield, each row pairs the value with itself.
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
        // Unidentified shields show "?" and pass 0.
        if (!isIdentified)
        {
            compareStruct.SetData(armor, "?", 0);
        }
        else if (Global.player.leftHand == null && Global.player.leftHand is Shield)
        {
            compareStruct.SetData(armor, armorValue.ToString(), 1);
        }
        else
        {
            // The difference is this armorValue minus the compared shield's, or the full
            // armorValue when the compared item is null or not a Shield. So 10 against 6 gives 4,
            // and 10 against a weapon gives 10.
            compareStruct.SetData(armor, armorValue.ToString(), armorValue - (comparedItem != null && comparedItem is Shield ? ((Shield)comparedItem).armorValue : 0));
        }
    }
}
