/// <summary>
/// A gem that grants elemental resistances and an ability. Equipping walks the resist array and
/// adds each entry's current value to the character's matching resistance, then enables the ability
/// if it has a buff. Removal subtracts the same values and disables the ability. Its tooltip and
/// stat description read resist values from the same array.
/// </summary>
public class Gem : EquipableItem
{
    /// <summary>
    /// Each entry's runtime type picks which character resistance it feeds. ShowTooltip reads index
    /// 0, so the array needs at least one entry.
    /// </summary>
    [FullSerializer.fsProperty("Resist")]
    public BaseStat[] resist;

    [FullSerializer.fsProperty("Ability")]
    public BaseAbility ability;

    public Gem() { }

    public override BaseItem GetItem()
    {
        return this;
    }

    public override void AddStats(Character character)
    {
        AddGemStats(character);
    }

    public override void RemoveStats(Character character)
    {
        RemoveGemStats(character);
    }

    public override ItemTooltipStruct ShowTooltip()
    {
        var tooltipStruct = new ItemTooltipStruct(this);

        // Values are compared only when the worn gem has the same element type; otherwise this
        // gem's first resist is paired with itself.
        if (Global.player.gem is Gem && ((Gem)Global.player.gem).elementType == elementType)
        {
            tooltipStruct.stats.Add(new StatsStruct("Required level", itemLevel, Global.player.level));
            tooltipStruct.stats.Add(new StatsStruct(elementType.ToString() + " resist", resist[0].current, ((Gem)Global.player.gem).resist[0].current));
        }
        else
        {
            tooltipStruct.stats.Add(new StatsStruct("Required level", itemLevel, Global.player.level));
            tooltipStruct.stats.Add(new StatsStruct(elementType.ToString() + " resist", resist[0].current, resist[0].current));
        }

        // The element name is lowercased and the ability's description is appended, so ability
        // must be set.
        tooltipStruct.description = "Increases " + elementType.ToString().ToLower() + " resistance and " + ability.description;

        return tooltipStruct;
    }

    private void AddGemStats(Character character)
    {
        // A null character falls back to the global player, so callers may omit the target.
        if (character == null)
            character = Global.player;

        for (int i = 0; i < resist.Length; i++)
        {
            if (resist[i] is AirResist)
            {
                character.airResist.current += resist[i].current;
            }
            else if (resist[i] is FireResist)
            {
                character.fireResist.current += resist[i].current;
            }
            else if (resist[i] is NatureResist)
            {
                // NatureResist entries go to earthResist. RemoveGemStats uses the same mapping,
                // and entries of any other type are skipped in both.
                character.earthResist.current += resist[i].current;
            }
            else if (resist[i] is VoidResist)
            {
                character.voidResist.current += resist[i].current;
            }
            else if (resist[i] is WaterResist)
            {
                character.waterResist.current += resist[i].current;
            }
        }

        if (ability.buff != null)
            ability.EnableAbility(character);
    }

    private void RemoveGemStats(Character character)
    {
        if (character == null)
            character = Global.player;

        for (int i = 0; i < resist.Length; i++)
        {
            if (resist[i] is AirResist)
            {
                character.airResist.current -= resist[i].current;
            }
            else if (resist[i] is FireResist)
            {
                character.fireResist.current -= resist[i].current;
            }
            else if (resist[i] is NatureResist)
            {
                character.earthResist.current -= resist[i].current;
            }
            else if (resist[i] is VoidResist)
            {
                character.voidResist.current -= resist[i].current;
            }
            else if (resist[i] is WaterResist)
            {
                character.waterResist.current -= resist[i].current;
            }
        }

        ability.DisableAbility(character);
    }

    public override object[] ItemStatDescription()
    {
        // Builds alternating localized label and value pairs in the order fire, earth, air, void,
        // water, with durability as the last element. A resistance absent from the array shows 0.
        var result = new object[]
        {
            I2.Loc.ScriptLocalization.Get("FIRE RESIST"),
            GetResistValue<FireResist>(),
            I2.Loc.ScriptLocalization.Get("EARTH RESIST"),
            GetResistValue<NatureResist>(),
            I2.Loc.ScriptLocalization.Get("AIR RESIST"),
            GetResistValue<AirResist>(),
            I2.Loc.ScriptLocalization.Get("VOID RESIST"),
            GetResistValue<VoidResist>(),
            I2.Loc.ScriptLocalization.Get("WATER RESIST"),
            GetResistValue<WaterResist>(),
            durability
        };

        // Under Russian localization, any element whose string form contains "size=" is replaced
        // with text.SetSize(9); other elements are left as they are.
        if (I2.Loc.LocalizationManager.CurrentLanguage == "Russian (Russia)")
        {
            for (int i = 0; i < result.Length; i++)
            {
                var text = result[i].ToString();
                if (text.Contains("size="))
                {
                    result[i] = text.SetSize(9);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the current value of the first entry whose type is T, so a later entry of the same
    /// type is ignored. Returns 0 when nothing matches.
    /// </summary>
    private int GetResistValue<T>()
    {
        for (int i = 0; i < resist.Length; i++)
        {
            if (resist[i] is T)
                return resist[i].current;
        }

        return 0;
    }
}
