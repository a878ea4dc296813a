/// <summary>
/// An equippable amulet that changes a character's stats only through the shared item-stat helpers.
/// Its tooltip sets each of its attributes beside the matching attribute of the amulet the player
/// currently wears, so the panel can contrast the two.
/// </summary>
public class Amulet : EquipableItem
{
    public Amulet() { }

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
        var tooltipStruct = new ItemTooltipStruct(this);

        // When the player wears an amulet, each attribute row pairs this amulet's value with the
        // worn one's. Required level is always paired with the player's level, and durability is
        // always paired with itself.
        if (Global.player.amulet is Amulet)
        {
            tooltipStruct.stats.Add(new StatsStruct("Required level", itemLevel, Global.player.level));
            tooltipStruct.stats.Add(new StatsStruct("Strength", strength, Global.player.amulet.strength));
            tooltipStruct.stats.Add(new StatsStruct("Endurance", endurance, Global.player.amulet.endurance));
            tooltipStruct.stats.Add(new StatsStruct("Intellect", intellect, Global.player.amulet.intellect));
            tooltipStruct.stats.Add(new StatsStruct("Luck", luck, Global.player.amulet.luck));
            tooltipStruct.stats.Add(new StatsStruct("Agility", agility, Global.player.amulet.agility));
            tooltipStruct.stats.Add(new StatsStruct("Durability", durability.current, durability.initial, durability.current, durability.initial));
        }
        else
        {
            // With no amulet worn, each attribute is paired with its own value, so the rows show
            // no difference.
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
