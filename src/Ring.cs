/// <summary>
/// A ring that changes a character's stats only through the shared item-stat helpers, with no stat
/// of its own. Its tooltip lists required level, five attributes and durability, and each row
/// carries this ring's value plus a second value to compare against.
/// </summary>
public class Ring : EquipableItem
{
    public Ring() { }

    public override BaseItem GetItem()
    {
        return this;
    }

    public override void AddStats(Character character)
    {
        AddItemStats(character);
    }

    public override void RemoveStats(Character character)
    {
        RemoveItemStats(character);
    }

    public override ItemTooltipStruct ShowTooltip()
    {
        // The struct is seeded from this item, and then only its stats list is filled.
        var tooltipStruct = new ItemTooltipStruct(this);

        // The check is on ringR, and the compared values are read from ringR.
        if (Global.player.ringR is Ring)
        {
            // Required level always compares against the player's level, and durability is paired
            // with itself in both branches.
            tooltipStruct.stats.Add(new StatsStruct("Required level", itemLevel, Global.player.level));
            tooltipStruct.stats.Add(new StatsStruct("Strength", strength, Global.player.ringR.strength));
            tooltipStruct.stats.Add(new StatsStruct("Endurance", endurance, Global.player.ringR.endurance));
            tooltipStruct.stats.Add(new StatsStruct("Intellect", intellect, Global.player.ringR.intellect));
            tooltipStruct.stats.Add(new StatsStruct("Luck", luck, Global.player.ringR.luck));
            tooltipStruct.stats.Add(new StatsStruct("Agility", agility, Global.player.ringR.agility));
            tooltipStruct.stats.Add(new StatsStruct("Durability", durability.current, durability.initial, durability.current, durability.initial));
        }
        else
        {
            // When no Ring sits in ringR, every attribute is paired with this ring's own value, so
            // no difference is shown.
            tooltipStruct.stats.Add(new StatsStruct("Required level", itemLevel, Global.player.level));
            tooltipStruct.stats.Add(new StatsStruct("Strength", strength, strength));
            tooltipStruct.stats.Add(new StatsStruct("Endurance", endurance, endurance));
            tooltipStruct.stats.Add(new StatsStruct("Intellect", intellect, intellect));
            tooltipStruct.stats.Add(new StatsStruct("Luck", luck, luck));
            tooltipStruct.stats.Add(new StatsStruct("Agility", agility, agility));
            tooltipStruct.stats.Add(new StatsStruct("Durability", durability.current, durability.initial, durability.current, durability.initial));
        }

        return tooltipStruct;
    }
}
