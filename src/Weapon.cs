/// <summary>
/// A weapon that rolls damage within its min-max range, classifies itself as ranged, magical or
/// melee by item type, and derives its icon name from material and type. Stat changes go through
/// the shared item helpers. Its tooltip contrasts it with the weapon in the player's right hand.
/// MainStatCompare fills a comparer row with its damage range and the difference in average damage
/// against another weapon.
/// </summary>
[FullSerializer.fsObject("1")]
public class Weapon : EquipableItem
{
    [FullSerializer.fsProperty("Minimal damage")]
    public int minDamage;

    [FullSerializer.fsProperty("Maximum damage")]
    public int maxDamage;

    [FullSerializer.fsProperty("Handedness")]
    public int handedness;

    public Weapon() { }

    public WeaponDamageType damageType
    {
        // Bow and shuriken are Ranged, staff is Magical, and axe, dagger, hammer, sword and sword2
        // are Melee. Any other item type gives None.
        get
        {
            if (itemType == ItemType.bow || itemType == ItemType.shuriken)
                return WeaponDamageType.Ranged;
            else if (itemType == ItemType.staff)
                return WeaponDamageType.Magical;
            else if (itemType == ItemType.axe || itemType == ItemType.dagger || itemType == ItemType.hammer || itemType == ItemType.sword || itemType == ItemType.sword2)
                return WeaponDamageType.Melee;

            return WeaponDamageType.None;
        }
    }

    public override string iconName
    {
        get
        {
            return materialType.ToString() + " " + itemType.ToString().ToLower();
        }

        set
        {
            base.iconName = value;
        }
    }

    public override int GetDamage()
    {
        // Unity's integer Random.Range excludes its upper bound, so the +1 makes maxDamage
        // reachable. For example, min 3 and max 7 give a value from 3 to 7 inclusive.
        return UnityEngine.Random.Range(minDamage, maxDamage + 1);
    }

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

        // The right hand is compared only when it holds a Weapon, which keeps the casts for its
        // damage range valid.
        if (Global.player.rightHand is Weapon)
        {
            tooltipStruct.stats.Add(new StatsStruct("Required level", itemLevel, Global.player.level));
            tooltipStruct.stats.Add(new StatsStruct("Damage", minDamage, maxDamage, ((Weapon)Global.player.rightHand).minDamage, ((Weapon)Global.player.rightHand).maxDamage));
            tooltipStruct.stats.Add(new StatsStruct("Strength", strength, Global.player.rightHand.strength));
            tooltipStruct.stats.Add(new StatsStruct("Endurance", endurance, Global.player.rightHand.endurance));
            tooltipStruct.stats.Add(new StatsStruct("Intellect", intellect, Global.player.rightHand.intellect));
            tooltipStruct.stats.Add(new StatsStruct("Luck", luck, Global.player.rightHand.luck));
            tooltipStruct.stats.Add(new StatsStruct("Agility", agility, Global.player.rightHand.agility));
            tooltipStruct.stats.Add(new StatsStruct("Durability", durability.current, durability.initial, durability.current, durability.initial));
        }
        else
        {
            tooltipStruct.stats.Add(new StatsStruct("Required level", itemLevel, Global.player.level));
            tooltipStruct.stats.Add(new StatsStruct("Damage", minDamage, maxDamage, minDamage, maxDamage));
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
        var damageText = I2.Loc.ScriptLocalization.Get("DAMAGE").RemoveSize();
        var elementText = I2.Loc.ScriptLocalization.Get(elementType.ToString() + " ablative").RemoveSize();
        string damageAndType = string.Empty;
        // Russian puts the damage word first and the element word in lower case. Other languages
        // put the element word first.
        if (I2.Loc.LocalizationManager.CurrentLanguage == "Russian (Russia)") // reverse if the language is RUSSIAN
        {
            damageAndType = string.Format("{0} {1}", damageText, elementText.ToLower());
        }
        else
        {
            damageAndType = string.Format("{0} {1}", elementText, damageText);
        }
        // Unidentified weapons get the plain damage label, "?" and 0, and return before the range
        // is built.
        if (!isIdentified)
        {
            compareStruct.SetData(damageText, "?", 0);
            return;
        }
        else
        {
            Weapon temp = comparedItem as Weapon;
            // With an empty right hand, the range is shown with a fixed 1 in place of a
            // difference.
            if (Global.player.rightHand == null)
            {
                if (isIdentified)
                    compareStruct.SetData(damageAndType, minDamage + "-" + maxDamage, 1);
                else
                    compareStruct.SetData("? " + damageText, "?-?", 0);
            }
            else
            {
                // The difference uses integer averages of min and max. For example, 4-10 averages
                // 7 and 3-8 averages 5 after truncation, giving 2. A compared item that is null or
                // not a Weapon counts as 0.
                if (isIdentified)
                    compareStruct.SetData(damageAndType, minDamage + "-" + maxDamage, ((minDamage + maxDamage) / 2) - (temp != null ? (temp.minDamage + temp.maxDamage) / 2 : 0));
                else
                    compareStruct.SetData("? " + damageText, "?-?", 0);
            }
        }
    }
}
