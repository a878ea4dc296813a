/*
 * Builds randomized game items with level, quality, stats, damage or armor value, durability,
 * price, material and per-language names: weapons, armor, helmets, shields, rings, amulets, gems,
 * consumable gems, potions and food. Each public Generate method fills in a missing level or
 * quality from the current level index and the player's luck. The methods then use this object's
 * fields as shared scratch state, so the order of steps inside them matters: type before
 * handedness, CalculateStatPool before GenerateStats, and GenerateIconName last. CalculateStatPool
 * and GenerateGem save the Unity random seed and reseed from the clock, and GenerateIconName
 * restores it. Potion, food and adjective data load from Resources on first use.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Each Generate call overwrites the shared fields below and returns a new item object, so a caller
/// must finish one generation before starting another on the same instance.
/// </summary>
public class ItemGenerator {

    // Bundles

    #region Bundles

    private int[] stats = new int[5];

    /// <summary>
    /// Written by CalculateStatPool and read by GetStatValue, so GenerateStats only gives sensible
    /// values after CalculateStatPool has run for the same item.
    /// </summary>
    private int statPool;
    /// <summary>
    /// Unity random seed as it stood before CalculateStatPool or GenerateGem reseeded from the
    /// clock; GenerateIconName puts it back.
    /// </summary>
    private int seed;

    /// <summary>
    /// Summed by GenerateItemValue; the generators write rolled stats onto the item, not into these
    /// fields.
    /// </summary>
    private int strength;
    private int agility;
    private int intellect;
    private int endurance;
    private int luck;

    /// <summary>
    /// Output of GenerateWeaponDamage, copied onto the weapon right after the call.
    /// </summary>
    private int minDamage;
    private int maxDamage;

    private int armorValue;

    /// <summary>
    /// Last level and quality chosen by the armor, jewelry and gem generators; GenerateGem passes
    /// this quality, not the level, to GenerateIconName.
    /// </summary>
    private int itemlevel;
    /// <summary>
    /// Last quality chosen by the armor, jewelry and gem generators, and the value GenerateGem
    /// hands to GenerateIconName.
    /// </summary>
    private int quality;
    /// <summary>
    /// Grade chosen by the last GenerateConsumableGem call.
    /// </summary>
    private int grade;

    /// <summary>
    /// Set by GenerateGem and GenerateConsumableGem; GenerateIconName reads this field, not the
    /// item, to name and pick the icon for a Gem, so it must be set before that call.
    /// </summary>
    private ElementType elementType;

    /// <summary>
    /// Order matters: GetConsumableElements picks by position, with 0 Air, 1 Nature, 2 Fire, 3
    /// Physical, 4 Void and 5 Water.
    /// </summary>
    private ElementType[] elementTypes = new ElementType[] { 
        ElementType.Air,
        ElementType.Nature,
        ElementType.Fire,
        ElementType.Physical,
        ElementType.Void,
        ElementType.Water,
    };

    /// <summary>
    /// The element list without Physical; staffs and gems draw from it, so neither can end up
    /// Physical this way.
    /// </summary>
    private ElementType[] gemElementTypes = new ElementType[] { 
        ElementType.Air,
        ElementType.Nature,
        ElementType.Fire,
        ElementType.Void,
        ElementType.Water,
    };

    /// <summary>
    /// Pool for GetRandomAbility, a uniform pick among its three entries.
    /// </summary>
    private AbilityType[] abilityTypes = new AbilityType[] {
        AbilityType.DoubleGoldAbility,
        AbilityType.IncreaseExperienceAbility,
        AbilityType.IncreaseMovementDistanceAbility,
    };


    /// <summary>
    /// Ten abilities for GenerateGem; a randomBuff argument other than -1 indexes this array
    /// directly, so it must lie from 0 to 9.
    /// </summary>
    public AbilityType[] abilityTypesGem = new AbilityType[] {
        AbilityType.DoubleGoldAbility,
        AbilityType.IncreaseExperienceAbility,
        AbilityType.IncreaseMovementDistanceAbility,

        AbilityType.IncreaseConsumablesEffectAbility,

        AbilityType.RegenerateHealtAfterKillEnemy,
        AbilityType.RegenerateManaAfterKillEnemy,

        AbilityType.ChanceNotConsumeSkillManaAbility,

        AbilityType.DeflectEnemyAttackAbility,

        AbilityType.SlowEquipmentBreakingAbility,

        AbilityType.IncreaseDamageAbility,
    };

    /// <summary>
    /// GetRandomWeaponType picks uniformly among these eight types.
    /// </summary>
    private List<ItemType> weaponTypes = new List<ItemType>(new ItemType[] { 
        ItemType.axe,
        ItemType.bow,
        ItemType.dagger,
        ItemType.hammer,
        ItemType.staff,
        ItemType.shuriken,
        ItemType.sword,
        ItemType.sword2,
    });

    private ItemType[] armorTypes = new ItemType[] { 
        ItemType.amulet,
        ItemType.armor,
        ItemType.helmet,
        ItemType.ring,
        ItemType.shield,
    };
    /// <summary>
    /// Read by the handedness setter, so it must hold the new item's type before handedness is
    /// assigned.
    /// </summary>
    private ItemType type;

    private int _handedness;

    /// <summary>
    /// Handedness derived from the current type, not taken from the caller as is: assigning 1 while
    /// type is bow still stores 2.
    /// </summary>
    public int handedness {
        get { 
            return _handedness;
        } 
        set { 
            // Bow, staff and sword2 always become two-handed, whatever value is assigned.
            if (type == ItemType.bow || type == ItemType.staff || type == ItemType.sword2) {
                _handedness = 2;
            } else if (type == ItemType.shield || type == ItemType.shuriken || type == ItemType.sword || type == ItemType.axe || type == ItemType.hammer || type == ItemType.dagger) {
            
                _handedness = 1;
            } else {
                // Only types outside both lists, such as armor, helmet, ring or amulet, reach this
                // branch; the value is clamped, so 0 or 1 gives 1 and anything from 2 up gives 2.
                if (value >= 2) {
                    _handedness = 2;
                } else {
                    _handedness = 1;
                }
            }
        }
    }

    private ItemMaterialType[] weaponMaterialType = new ItemMaterialType[] {

        /* WEAPONS */
        ItemMaterialType.Adamantite,
        ItemMaterialType.Bronze,
        ItemMaterialType.Iron,
        ItemMaterialType.Obsidian,
        ItemMaterialType.Steel,
    };

    private ItemMaterialType[] helmetMaterialType = new ItemMaterialType[] {

        /* ARMOR AND HELMETS */

        ItemMaterialType.Cloth,
        ItemMaterialType.Leather,
        ItemMaterialType.Bronze,
        ItemMaterialType.Iron,
        ItemMaterialType.Steel,
        ItemMaterialType.Adamantite,
        ItemMaterialType.Dragonhide,
    };

    private ItemMaterialType[] armorMaterialType = new ItemMaterialType[] {

        /* ARMOR AND HELMETS */

        ItemMaterialType.Cloth,
        ItemMaterialType.Leather,
        ItemMaterialType.Bronze,
        ItemMaterialType.Iron,
        ItemMaterialType.Steel,
        ItemMaterialType.Adamantite,
        ItemMaterialType.Dragonhide,
    };

    private ItemMaterialType[] shieldMaterialType = new ItemMaterialType[] {

        /* SHIELD */

        ItemMaterialType.Wooden,
        ItemMaterialType.Bronze,
        ItemMaterialType.Iron,
        ItemMaterialType.Steel,
        ItemMaterialType.Adamantite,
        ItemMaterialType.Dragonhide,
    };

    private ItemMaterialType[] amuletMaterialType = new ItemMaterialType[] { 

        /* AMULETS */
        ItemMaterialType.Wooden,
        ItemMaterialType.Bronze,
        ItemMaterialType.Bone,
        ItemMaterialType.Iron,
        ItemMaterialType.Silver,
        ItemMaterialType.Steel,
        ItemMaterialType.Gold,
        ItemMaterialType.Adamantite,
        ItemMaterialType.Peridot,
        ItemMaterialType.Platinum,
        ItemMaterialType.Obsidian,
    };

    private ItemMaterialType[] ringMaterialType = new ItemMaterialType[] { 

        /* RINGS */

        ItemMaterialType.Bronze,
        ItemMaterialType.Bone,
        ItemMaterialType.Iron,
        ItemMaterialType.Silver,
        ItemMaterialType.Steel,
        ItemMaterialType.Gold,
        ItemMaterialType.Adamantite,
        ItemMaterialType.Peridot,
        ItemMaterialType.Platinum,
        ItemMaterialType.Obsidian,
    };

    /// <summary>
    /// A System.Random separate from UnityEngine.Random, so GetRandomInt draws neither advance
    /// Unity's sequence nor repeat after the seed is restored. Casting the clock ticks to int keeps
    /// only their low 32 bits.
    /// </summary>
    private System.Random randomInteger = new System.Random((int)DateTime.Now.Ticks);

    /// <summary>
    /// All state comes from field initializers; the data properties defer Resources loading until
    /// first read.
    /// </summary>
    public ItemGenerator() {

    }

    // Potions

    private ConsumableContainer[] _potions;

    public ConsumableContainer[] potions {
        get { 
            if (_potions == null) {
                // Loads every TextAsset under this folder; GetPotionByLevelOrType returns indexes
                // into the array in the order LoadAll gives.
                TextAsset[] loadedPotions = Resources.LoadAll<TextAsset>("XmlData/Consumables/Potions");

                // With no assets found, the cached array has length zero and is not null, so the
                // folder is not searched again.
                _potions = new ConsumableContainer[loadedPotions.Length];

                for (int i = 0; i < _potions.Length; i++) {
                    // Needs SaveManager.inst to exist on the first read of this property.
                    _potions[i] = SaveManager.inst.Deserialize<ConsumableContainer>(loadedPotions[i]);
                }
            }

            return _potions;
        }
    }

    // Food

    private ConsumableContainer[] _food;

    public ConsumableContainer[] food {
        get { 
            if (_food == null) {
                // Same lazy load as potions, over the food folder; the array is filled once and
                // reused.
                TextAsset[] loadedFood = Resources.LoadAll<TextAsset>("XmlData/Consumables/Food");

                _food = new ConsumableContainer[loadedFood.Length];

                for (int i = 0; i < _food.Length; i++) {
                    _food[i] = SaveManager.inst.Deserialize<ConsumableContainer>(loadedFood[i]);
                }
            }

            return _food;
        }
    }

    // Item name

    private ItemNameAdjectives _adjectivesData;

    public ItemNameAdjectives adjectivesData {
        get { 
            if (_adjectivesData == null) {
                // Parsed once; GenerateItemName reads the adjective lists from this object on
                // every equipment name.
                _adjectivesData = XmlDataManager.LoadXml<ItemNameAdjectives>(Resources.Load<TextAsset>("ItemName/Adjectives"));
            }

            return _adjectivesData;
        }
    }

    #endregion

    #region Getter

    /// <summary>
    /// Uniform over all six elements, Physical included; Random.Range with ints excludes the upper
    /// bound.
    /// </summary>
    public ElementType GetRandomElement {
        get { 
            return elementTypes[UnityEngine.Random.Range(0, elementTypes.Length)];
        }
    }

    public ElementType GetConsumableElements {
        get { 
            // A roll of 1 to 100 gives Physical 30%, Void, Nature, Air and Water 15% each, and
            // Fire 10%. For example, a roll of 50 passes the test for more than 45 and gives Fire.
            int diceRoll = UnityEngine.Random.Range(1, 101);

            if (diceRoll > 85) {
                // Void
                return elementTypes[4];
            } else if (diceRoll > 70) {
                // Nature
                return elementTypes[1];
            } else if (diceRoll > 55) {
                // Air
                return elementTypes[0];
            } else if (diceRoll > 45) {
                // Fire
                return elementTypes[2];
            } else if (diceRoll > 30) {
                // Water
                return elementTypes[5];
            } else {
                // Physical
                return elementTypes[3];
            }
        }
    }

    public ElementType GetRandomGemElement {
        get { 
            // Uses the System.Random through GetRandomInt rather than Unity's, drawing 0 to 4
            // inclusive.
            return gemElementTypes[GetRandomInt(0, gemElementTypes.Length)];
        }
    }

    public AbilityType GetRandomAbility {
        get { 
            return abilityTypes[UnityEngine.Random.Range(0, abilityTypes.Length)];
        }
    }

    public int GetRandomItemLevel {
        get { 
            int itemLevel = Global.GetCurrentLevelIndex;
            // Negative draws count as zero, so the result is the current level index plus a
            // non-negative bonus, never below that index. For example, index 7 with a draw of -1
            // gives 7, and with 2 gives 9.
            int normalDistributionNumber = MathHelper.NormalDistribution(-2, 3);

            if (normalDistributionNumber < 0) {
                normalDistributionNumber = 0;
            }

            itemLevel += normalDistributionNumber;
            // Capped at 100, the top of GenerateItemMaterial's level bands and of the potion grade
            // bands.
            if (itemLevel > 100) {
                itemLevel = 100;
            }

            return itemLevel;
        }
    }

    public ItemType GetRandomWeaponType {
        get { 
            return weaponTypes[UnityEngine.Random.Range(0, weaponTypes.Count)];
        }
    }

    public int GetRandomGoldCount {
        get { 
            // For level index L the range is 10L to 14L; for example, L = 5 gives 50 to 70, and
            // index 0 gives 0 gold.
            float itemMinValue = Global.GetCurrentLevelIndex * 2 + (Global.GetCurrentLevelIndex * (8));
            float itemMaxValue = Global.GetCurrentLevelIndex * 2 + (Global.GetCurrentLevelIndex * (12));
            float itemValue = UnityEngine.Random.Range(itemMinValue, itemMaxValue);

            int itemInDouble;
            // Drop chance times 50 becomes a percentage bonus capped at 50%. For example, a value
            // of 60 with drop chance 0.4 gives 20%, so 12 more and 72 in all.
            var roundedChance = Mathf.Round(Global.player.luck.GetDropChance() * 50f);

            if (roundedChance > 50f) {
                itemInDouble = 50;
            } else {
                itemInDouble = (int)roundedChance;
            }

            float tempValue = itemValue / 100 * itemInDouble;
            itemValue += tempValue;

            int bossLevelIndex = Global.GetCurrentLevelIndex % 10;
            // Every tenth level (10, 20, ...) whose gameLevels entry at index L - 1 is not
            // completed pays five times as much; index 0 is excluded so the lookup never reads
            // index -1.
            if (Global.GetCurrentLevelIndex != 0 && (bossLevelIndex == 0) && !Global.gameLevels[Global.GetCurrentLevelIndex - 1].isCompleted) {
                itemValue *= 5f;
            }

            return Mathf.RoundToInt(itemValue);
        }
    }

    private int GetRandomPotionStackCount {
        get { 
            // Rounds a float from 1 to 2, so the result is 1 or 2.
            float itemInStack = UnityEngine.Random.Range(1f, 2f);

            return Mathf.RoundToInt(itemInStack);
        }
    }

    /// <summary>
    /// Grade 1 rolls 2 to 4 gems and any other grade 1 to 2; on an uncompleted boss level the float
    /// is doubled before rounding, giving 4 to 8 for grade 1.
    /// </summary>
    private int GetRandomGemStackCount(int grade) {
        float itemInStack;
        if (grade == 1) {
            itemInStack = UnityEngine.Random.Range(2f, 4f);
        } else {
            itemInStack = UnityEngine.Random.Range(1f, 2f);
        }


        int bossLevelIndex = Global.GetCurrentLevelIndex % 10;
        if (Global.GetCurrentLevelIndex != 0 && (bossLevelIndex == 0) && !Global.gameLevels[Global.GetCurrentLevelIndex - 1].isCompleted) {
            itemInStack *= 2f;
        }

        return Mathf.RoundToInt(itemInStack);
    }

    public int GetRandomQuality {
        get { 
            float diceRoll = UnityEngine.Random.Range(0f, 100f);

            // Luck lowers the 0 to 100 roll by the drop chance times 10, truncated and capped at
            // 10; a lower roll reaches the rarer bands, and the roll may go below zero, which
            // lands in the best band.
            float roundedChance = (int)(Global.player.luck.GetDropChance() * 10f);

            if (roundedChance > 10) {
                diceRoll -= 10f;
            } else {
                diceRoll -= roundedChance;
            }

            int currentLevelIndex = Global.GetCurrentLevelIndex;

            int bossLevelIndex = Global.GetCurrentLevelIndex % 10;
            // On an uncompleted boss level, and only while the trade screen is closed, quality
            // ignores the level gates: at most 5 Legendary, 5 to 15 Epic, 15 to 50 Rare, 50 to 90
            // Uncommon, and the rest Common.
            if (Global.GetCurrentLevelIndex != 0 && (bossLevelIndex == 0) && !Global.gameLevels[Global.GetCurrentLevelIndex - 1].isCompleted && !TradeScreen.inst.isOpen) {
                if (diceRoll <= 5f) {
                    return (int)QualityType.Legendary;
                } else if (5f <= diceRoll && diceRoll <= 15f) {
                    return (int)QualityType.Epic;
                } else if (15f <= diceRoll && diceRoll <= 50f) {
                    return (int)QualityType.Rare;
                } else if (50f <= diceRoll && diceRoll <= 90f) {
                    return (int)QualityType.Uncommon;
                }
                else {
                    return (int)QualityType.Common;
                }
            } else {
                // Off boss levels, each band gives the best quality the current level allows:
                // Legendary from level 20, Epic from 10, Rare from 5, Uncommon from 3. For
                // example, a roll of 10 at level 4 falls in the 3 to 18 band and gives Uncommon.
                if (diceRoll <= 0.5f) {
                    if (currentLevelIndex >= 20) {
                        return (int)QualityType.Legendary;
                    } else if (currentLevelIndex >= 10) {
                        return (int)QualityType.Epic;
                    } else if (currentLevelIndex >= 5) {
                        return (int)QualityType.Rare;
                    } else if (currentLevelIndex >= 3) {
                        return (int)QualityType.Uncommon;
                    } else {
                        return (int)QualityType.Common;
                    }
                } else if (0.5f <= diceRoll && diceRoll <= 3f) {
                    if (currentLevelIndex >= 10) {
                        return (int)QualityType.Epic;
                    } else if (currentLevelIndex >= 5) {
                        return (int)QualityType.Rare;
                    } else if (currentLevelIndex >= 3) {
                        return (int)QualityType.Uncommon;
                    } else {
                        return (int)QualityType.Common;
                    }
                } else if (3f <= diceRoll && diceRoll <= 18f) {
                    if (currentLevelIndex >= 5) {
                        return (int)QualityType.Rare;
                    } else if (currentLevelIndex >= 3) {
                        return (int)QualityType.Uncommon;
                    } else {
                        return (int)QualityType.Common;
                    }
                } else if (18f <= diceRoll && diceRoll <= 51f) {
                    if (currentLevelIndex >= 3) {
                        return (int)QualityType.Uncommon;
                    } else {
                        return (int)QualityType.Common;
                    }
                } else {
                    return (int)QualityType.Common;
                }
            }
        }
    }

    private int GetStatValue {
        get { 
            // statPool / 20 divides integers before the float conversion; for statPool 45 the step
            // is 2, and it is raised to at least 1.
            float maxDivéStep = statPool / 20;

            if (maxDivéStep < 1f) {
                maxDivéStep = 1f;
            }

            // Each call rolls again: statPool 45 gives 9 minus 0 to 2, so 7 to 9, and a pool of 5
            // gives 1 minus 0 to 1, which the next check keeps at least 1.
            int bonusStatCount = Mathf.RoundToInt((statPool / 5) - UnityEngine.Random.Range(0f, maxDivéStep));
            if (bonusStatCount <= 0) {
                bonusStatCount = 1;
            }

            return bonusStatCount;
        }
    }

    #endregion

    #region Generate Values

    /// <summary>
    /// Generates the potion grade.
    /// </summary>
    /// <returns>The potion grade.</returns>
    /// <param name="level">Level.</param>
    private int GetPotionGrade(int level) {
        // Five overlapping level bands, one per grade; a level can match up to two of them.
        ValueRange[] potionGrades = new ValueRange[5];
        potionGrades[0] = new ValueRange(1, 30);
        potionGrades[1] = new ValueRange(11, 50);
        potionGrades[2] = new ValueRange(31, 70);
        potionGrades[3] = new ValueRange(51, 90);
        potionGrades[4] = new ValueRange(71, 100);

        int random = 0;

        // Draws grades at random until a band's CheckRange accepts the level, raised to at least
        // 1, so this never returns for a level that no band accepts.
        do {
            random = UnityEngine.Random.Range(0, potionGrades.Length);
        } while(!potionGrades[random].CheckRange(Mathf.Max(level, 1)));

        // Band index 0 to 4 becomes grade 1 to 5.
        return random + 1;
    }

    /// <summary>
    /// Gets a potion, the potion should be generated by level and BuffEffecType
    /// </summary>
    /// <returns>The potion.</returns>
    /// <param name="level">Level.</param>
    /// <param name="type">Type.</param>
    private int GetPotionByLevelOrType(int level, BuffEffectType type) {
        List<int> potionsIndexes = new List<int>();

        for (int i = 0; i < potions.Length; i++) {
            // Entries of the right type and level whose name does not contain "Potion of" are
            // gathered for a random pick.
            if (potions[i].levelRange.CheckRange(level)
                && potions[i].type == type
                && !potions[i].itemName.Contains("Potion of")) {

                potionsIndexes.Add(i);

            } else if (potions[i].type == type
                       && potions[i].itemName.Contains("Potion of")
                       && potions[i].levelRange.CheckRange(level)) {

                // The first in-range entry of this type whose name contains "Potion of" is
                // returned at once and wins over any gathered entries, so when such an entry
                // exists there is no random choice.
                return i;
            }
        }

        int randomPotion = UnityEngine.Random.Range(0, potionsIndexes.Count);

        // With no match the list is empty, Random.Range(0, 0) returns 0, and indexing it throws
        // ArgumentOutOfRangeException.
        return potionsIndexes[randomPotion];
    }


    /// <summary>
    /// Gets the food by level and type.
    /// </summary>
    /// <returns>The food by level and type.</returns>
    /// <param name="level">Level.</param>
    /// <param name="type">Type.</param>
    private int GetFoodByLevelAndType(int level, BuffEffectType type) {
        List<int> foodIndexes = new List<int>();

        for (int i = 0; i < food.Length; i++) {
            // Matches on the current level index and the buff type; an empty match list makes the
            // return below throw ArgumentOutOfRangeException.
            if (food[i].levelRange.CheckRange(Global.GetCurrentLevelIndex) && food[i].type == type) {
                foodIndexes.Add(i);
            }
        }

        int randomFood = UnityEngine.Random.Range(0, foodIndexes.Count);

        return foodIndexes[randomFood];
    }

    /// <summary>
    /// Gets the random int.
    /// </summary>
    /// <returns>The random int.</returns>
    /// <param name="min">Minimum.</param>
    /// <param name="max">Max.</param>
    private int GetRandomInt(int min, int max) {
        // Lower bound inclusive and upper bound exclusive, as System.Random.Next defines.
        return randomInteger.Next(min, max);
    }

    public int GenerateQuality(Character character) {
        // Rolls 1 to 5 and adds the drop chance before rounding, with no clamp: 2.4 plus 0.3 gives
        // 3, and 5 plus 0.6 gives 6.
        float diceRoll = UnityEngine.Random.Range(1f, 5f);
        diceRoll += character.luck.GetDropChance();
        
        return Mathf.RoundToInt(diceRoll);
    }

    private int GenerateDurability(int itemlevel, int quality) {
        // itemlevel / 5 divides integers: quality 3 at level 27 gives 135 + 5 = 140.
        return Mathf.RoundToInt((quality * 45) + itemlevel / 5);
    }

    private void GenerateIconName(BaseItem item, int itemlevel) {
        if (item is Weapon || item is Helmet || item is Armor
            || item is Ring || item is Amulet || item is Shield) {

            // Equipment at level 100 or below gets an icon name of material and type, such as
            // "Iron sword"; a Potion keeps whatever icon name the caller set.
            if (itemlevel <= 100) {
                item.iconName = item.materialType + " " + item.itemType.ToString();
            }

        } else if (item is Potion) {
           // none
        } else if (item is ConsumableGem) {
            // Consumable gems get the element followed by the grade.
            item.iconName = ((ConsumableGem)item).elementType.ToString() + ((ConsumableGem)item).grade;
        }

        // Replaces any name set earlier, including the one GenerateGem composes before calling
        // here, with the icon name; the localized names are then written separately.
        item.itemName = item.iconName;

        // in new location generations names are localized
        if (item is EquipableItem && !(item is Gem)) {
            // Equipment other than gems gets per-language names from its quality, material and
            // type.
            GenerateItemName((EquipableItem)item);
        }

        if (item is Gem) {
            // Gem names use the elementType field, so GenerateGem sets it before this call.
            var gemColorTerm = I2.Loc.LocalizationManager.GetTermData(elementType.ToString());
            var gemTerm = I2.Loc.LocalizationManager.GetTermData("gem");

            SetNameBasedOnLocalizatorNew(item,
                I2.Loc.LocalizationManager.GetTermData("GemNameGeneration"), 
                new I2.Loc.TermData[]{ gemColorTerm, gemTerm });

            // The "2" suffix follows the itemlevel argument; GenerateGem passes its quality there,
            // so only quality-2 gems get it.
            item.iconName = elementType.ToString() + "Gem" + (itemlevel == 2 ? itemlevel.ToString() : string.Empty);
        }

        // Restores the seed saved by CalculateStatPool, so callers' random sequence resumes after
        // this item. GenerateGem does not call CalculateStatPool; it saves the seed the same way
        // before its own rolls.
        UnityEngine.Random.seed = seed;
    }

    private void GenerateItemName(EquipableItem item) {
        // Saves the Unity seed and reseeds from the clock plus the item's hash, so the adjective
        // picks vary between items made in the same tick; the seed is restored at the end.
        int seed = UnityEngine.Random.seed;
        UnityEngine.Random.seed = (int)DateTime.Now.Ticks + item.GetHashCode();

        string itemName = item.itemType.ToString();

        var itemTypeTerm = I2.Loc.LocalizationManager.GetTermData(item.itemType.ToString());
        var materialTermProperty = I2.Loc.LocalizationManager.GetTermData(item.materialType.ToString());

        I2.Loc.TermData adjetivesTerm;
        string legacyStringFormat;

        // Quality 1 and 2 draw an adjective from the common or uncommon list, with separate lists
        // for weapons and other items, and format it before the material and type.
        if (item.qualitylevel == 1) {
            
            if (item is Weapon) {
                adjetivesTerm = I2.Loc.LocalizationManager.GetTermData(adjectivesData.commonWeapon[UnityEngine.Random.Range(0, adjectivesData.commonWeapon.Count)]);
            } else {
                adjetivesTerm = I2.Loc.LocalizationManager.GetTermData(adjectivesData.commonOther[UnityEngine.Random.Range(0, adjectivesData.commonOther.Count)]);
            }

            // The second term's key is built from the first language's material text and
            // lowercased type text, so a term with exactly that key must exist.
            legacyStringFormat = materialTermProperty.Languages[0] + " " + itemTypeTerm.Languages[0].ToLower();

            SetNameBasedOnLocalizatorNew(item,
                I2.Loc.LocalizationManager.GetTermData("ItemNameGeneration"), 
                new I2.Loc.TermData[]{ adjetivesTerm, I2.Loc.LocalizationManager.GetTermData(legacyStringFormat) });

        } else if (item.qualitylevel == 2) {

            if (item is Weapon) {
                adjetivesTerm = I2.Loc.LocalizationManager.GetTermData(adjectivesData.uncommonWeapon[UnityEngine.Random.Range(0, adjectivesData.uncommonWeapon.Count)]);
            } else {
                adjetivesTerm = I2.Loc.LocalizationManager.GetTermData(adjectivesData.uncommonOther[UnityEngine.Random.Range(0, adjectivesData.uncommonOther.Count)]);
            }

            legacyStringFormat = materialTermProperty.Languages[0] + " " + itemTypeTerm.Languages[0].ToLower();

            SetNameBasedOnLocalizatorNew(item,
                I2.Loc.LocalizationManager.GetTermData("ItemNameGeneration"), 
                new I2.Loc.TermData[]{ adjetivesTerm, I2.Loc.LocalizationManager.GetTermData(legacyStringFormat) });

        } else if (item.qualitylevel == 3) {

            // Quality 3 uses its own format, with material and type first and a rare-and-epic
            // adjective second.
            legacyStringFormat = materialTermProperty.Languages[0] + " " + itemTypeTerm.Languages[0].ToLower();

            SetNameBasedOnLocalizatorNew(item,
                I2.Loc.LocalizationManager.GetTermData("ItemNameGenerationQuality3"), 
                new I2.Loc.TermData[]{ I2.Loc.LocalizationManager.GetTermData(legacyStringFormat), 
                    I2.Loc.LocalizationManager.GetTermData(adjectivesData.rareAndEpic[UnityEngine.Random.Range(0, adjectivesData.rareAndEpic.Count)]) });

        } else if (item.qualitylevel == 4) {

            legacyStringFormat = materialTermProperty.Languages[0] + " " + itemTypeTerm.Languages[0].ToLower();


            // Quality 4 puts the adjective first and turns on the ending check in
            // SetNameBasedOnLocalizatorNew, which uses "{0} {1}" for language 3 when the adjective
            // there ends in "s".
            SetNameBasedOnLocalizatorNew(item,
                I2.Loc.LocalizationManager.GetTermData("ItemNameGenerationQuality4"), 
                new I2.Loc.TermData[]{ I2.Loc.LocalizationManager.GetTermData(adjectivesData.rareAndEpic[UnityEngine.Random.Range(0, adjectivesData.rareAndEpic.Count)]),
                    I2.Loc.LocalizationManager.GetTermData(legacyStringFormat) }, true, item.qualitylevel, "{0} {1}");

        } else if (item.qualitylevel == 5) {

            // Quality 5 uses one legendary adjective alone; a quality outside 1 to 5 writes no
            // localized names.
            SetNameBasedOnLocalizatorNew(item,
                I2.Loc.LocalizationManager.GetTermData("ItemNameGenerationQuality5"), 
                new I2.Loc.TermData[]{ I2.Loc.LocalizationManager.GetTermData(adjectivesData.legendary[UnityEngine.Random.Range(0, adjectivesData.legendary.Count)]) });
        }

        UnityEngine.Random.seed = seed;
    }

    public void SetNameBasedOnLocalizator(BaseItem item, string format, string[] parameters) {
        // Writes seven names: slot 0 holds the plain formatted text, and every other slot appends
        // that language's name from GetAllLanguages. The item's array and the language list both
        // need at least seven entries.
        for(int i = 0; i < 7; i++) {
            if (i != 0) {
                item.itemNamesLocalizator[i] = string.Format(format, parameters) 
                    + " " + I2.Loc.LocalizationManager.GetAllLanguages()[i];
            } else {
                item.itemNamesLocalizator[i] = string.Format(format, parameters);
            }
        }   
    }

    public void SetNameBasedOnLocalizatorNew(BaseItem item, I2.Loc.TermData formatTerm, I2.Loc.TermData[] parameters, bool formatByQualityLevel = false, int qualityLevel = 0, string formatException = "") {
        string format;

        string[] parametersRealised = new string[parameters.Length];

        // foreach language
        for(int i = 0; i < 9; i++) {

            for (int q = 0; q < parameters.Length; q++) {
                // Each pass replaces every parameter with its text in language i before formatting
                // with that language's format string.
                parametersRealised[q] = parameters[q].Languages[i];
            }

            // Language 3 for quality-4 names checks the last letter of the first parameter; an
            // empty string there makes Substring throw ArgumentOutOfRangeException.
            if (formatByQualityLevel && qualityLevel == 4 && i == 3) {
                Debug.Log(parametersRealised[0].Substring(parametersRealised[0].Length - 1));
                if (parametersRealised[0].Substring(parametersRealised[0].Length - 1) == "s") {
                    format = formatException;
                } else {
                    format = formatTerm.Languages[i];
                }
            } else {
                format = formatTerm.Languages[i];
            }

            item.itemNamesLocalizator[i] = string.Format(format, parametersRealised);
        }   
    }

    private void CalculateStatPool(int itemlevel, int quality) {
        // Saves the seed for GenerateIconName to restore, then reseeds from the clock so stat
        // rolls differ between calls.
        seed = UnityEngine.Random.seed;
        UnityEngine.Random.seed = (int)DateTime.Now.Ticks;

        float multi = 1.0f;
        // Quality 5 doubles the level part of the pool, quality 4 multiplies it by 1.5, and any
        // other quality leaves it unchanged.
        if (quality > 3) {
            if (quality > 4) {
                multi = 2f;
            } else {
                multi = 1.5f;
            }
        }

        // Reads the handedness property, so it must be set first. Level 10 at quality 5 and
        // two-handed gives 5 + 40 + 20 = 65, and level 10 one-handed at quality 3 gives 25.
        statPool = Mathf.RoundToInt(5 + (itemlevel * 2 * multi) + (handedness - 1) * (itemlevel * 2));
    }

    private int GenerateItemValue(int itemlevel, int quality) {
        // Level times (25 + 5 per hand) times quality, minus that amount times the summed stat
        // fields / 1000. The division is on integers, so nothing is subtracted until the sum
        // reaches 1000. Level 10, one-handed, quality 3 gives 900.
        return itemlevel * (25 + (handedness * 5)) * quality
        - Mathf.RoundToInt(itemlevel * (25 + (handedness * 5)) * quality)
        * ((strength + agility + intellect + endurance + luck) / 1000);
    }

    public int GenerateSealedItemValue(int itemlevel, int quality) {
        // Level times 40 times quality, with no hand or stat term: level 10 at quality 3 gives
        // 1200.
        return itemlevel * 40 * quality;
    }

    private EquipableItem GenerateStats(int statPool, EquipableItem item, int quality) {
        // A new array per item, so stats from the previous item never carry over.
        stats = new int[5];
        int statCount = GenerateStatsCount(quality);

        if (statCount == 0) {
            if (item is Amulet || item is Ring) {
                statCount = 1;
            }
        }

        float mod = 1f;
        // Body armor gets 25% more per stat, two-handed weapons double, and rings and amulets 75%.
        // Weapons read the item's own handedness, so callers set it before this call.
        if (item is Armor) {
            mod = 1.25f;
        } else if (item is Weapon && (((Weapon)item).handedness) == 2) {
            
            mod = 2f;
        } else if (item is Amulet || item is Ring) {
            mod = 0.75f;
        }

        int randStat;

        // The first roll always lands in strength, agility or intellect. The second does too above
        // quality 3, and the third only at quality 5; otherwise they go to endurance or luck.
        // Rolls after the third happen only at quality 5 and go to endurance or luck. A slot may
        // be drawn twice, which adds the values.
        for (int i = 0; i < statCount; i++) {
            if (i == 0) {
                randStat = UnityEngine.Random.Range(0, 3);
                // Each GetStatValue read rolls afresh from the statPool field, not from the
                // parameter of this method.
                stats[randStat] += Mathf.RoundToInt(GetStatValue * mod);
            } else if (i == 1) {
                if (quality <= 3) {
                    randStat = UnityEngine.Random.Range(3, 5);
                    stats[randStat] += Mathf.RoundToInt(GetStatValue * mod);
                } else {
                    randStat = UnityEngine.Random.Range(0, 3);
                    stats[randStat] += Mathf.RoundToInt(GetStatValue * mod);
                }
            } else if (i == 2) {
                if (quality < 5) {
                    randStat = UnityEngine.Random.Range(3, 5);
                    stats[randStat] += Mathf.RoundToInt(GetStatValue * mod);
                } else {
                    randStat = UnityEngine.Random.Range(0, 3);
                    stats[randStat] += Mathf.RoundToInt(GetStatValue * mod);
                }
            } else if (i > 2 && quality == 5) {
                randStat = UnityEngine.Random.Range(3, 5);
                stats[randStat] += Mathf.RoundToInt(GetStatValue * mod);
            }
        }

        item.strength = stats[0];
        item.agility = stats[1];
        item.intellect = stats[2];
        item.endurance = stats[3];
        item.luck = stats[4];

        return item;
    }

    private int GenerateStatsCount(int quality) {
        // Quality 2 gives 1 or 2 stats, 3 gives 2, 4 gives 3, and 1 gives 1. Any other value,
        // including 5, falls through to 3 to 5, since the int Range excludes 6.
        if (quality > 1 && quality <= 4) {
            if (quality == 2) {
                return UnityEngine.Random.Range(1, 3);
            }
            return quality - 1;
        } else if (quality == 1) {
            return 1;
        } else {
            return UnityEngine.Random.Range(3, 6);
        }
    }

    private void GenerateWeaponDamage(int itemlevel, int quality, int handedness) {
        // Minimum is (1 + level times quality/5 + a bonus of 0 to level/5) times hands. At level
        // 10, quality 5, one-handed, that is 11 to 13.
        minDamage = (Mathf.RoundToInt((1 + (itemlevel) * (quality / 5f) + (UnityEngine.Random.Range(0f, itemlevel / 5f))) * handedness));
        // The maximum's base, 2 + 1.5 times level times quality/5, is never below the minimum's,
        // but the separate random bonuses can reverse them, so the maximum is rolled again until
        // it is at least the minimum. At level 10, quality 5, one-handed, it ranges 17 to 19.
        do {
            
            maxDamage = (Mathf.RoundToInt((2 + ((itemlevel) + (itemlevel / 2f)) * (quality / 5f) + UnityEngine.Random.Range(0f, itemlevel / 5f)) * handedness));
        } while (minDamage > maxDamage);
    }


    private int GenerateArmorValue(int itemlevel, int quality) {
        // Same form as the minimum damage without hands: level 20 at quality 3 gives 1 + 12 + 0 to
        // 4, so 13 to 17.
        return Mathf.RoundToInt(1 + ((itemlevel) * (quality / 5f) + (UnityEngine.Random.Range(0f, itemlevel / 5f)))); 
    }

    private int GenerateHandedness(ItemType type) {
        // Agrees with the handedness setter for weapon types: bow, staff and sword2 are
        // two-handed, and everything else is one-handed.
        if (type == ItemType.bow || type == ItemType.staff || type == ItemType.sword2) {
            return 2;
        } else {
            return 1;
        }
    }

    #endregion

    #region Generate Attributes

    /// <summary>
    /// A method for randomly select material
    /// </summary>
    /// <returns>The item material.</returns>
    /// <param name="type">Type.</param>
    /// <param name="itemlevel">Itemlevel.</param>
    private ItemMaterialType GenerateItemMaterial(ItemType type, int itemlevel = 1) {

        // Levels 1 to 10 give every weapon Wooden, and armor pieces an early material picked by
        // roll.
        if (1 <= itemlevel && itemlevel <= 10) {

            if (ExtensionMethods.EqualsOne(type, new object[] { 
                    ItemType.axe,
                    ItemType.bow,
                    ItemType.dagger,
                    ItemType.hammer,
                    ItemType.shuriken,
                    ItemType.staff,
                    ItemType.sword,
                    ItemType.sword2
                })) {

                return ItemMaterialType.Wooden;

            } else {

                if (type == ItemType.helmet || type == ItemType.armor) {
                    // Range(1f, 150f) splits at 50 and 100, so each of the three materials gets
                    // close to a third.
                    float diceRollForGetMaterialType = UnityEngine.Random.Range(1f, 150f);

                    if (diceRollForGetMaterialType <= 50) { // 1/3 chance
                        return ItemMaterialType.Cloth;
                    } else if (diceRollForGetMaterialType <= 100) { // 1/3 chance
                        return ItemMaterialType.Leather;
                    } else { // 1/3 chance
                        return ItemMaterialType.Bronze;
                    }

                } else if (type == ItemType.shield) {

                    return UnityEngine.Random.Range(0f, 100f) <= 50 ? ItemMaterialType.Wooden : ItemMaterialType.Bronze;

                } else if (type == ItemType.amulet) {

                    if (itemlevel <= 5) {
                        return UnityEngine.Random.Range(0f, 100f) <= 50 ? ItemMaterialType.Wooden : ItemMaterialType.Bronze;
                    } else {
                        return UnityEngine.Random.Range(0f, 100f) <= 50 ? ItemMaterialType.Bone : ItemMaterialType.Bronze;
                    }

                } else if (type == ItemType.ring) {

                    if (itemlevel <= 5) {
                        return UnityEngine.Random.Range(0f, 100f) <= 50 ? ItemMaterialType.Wooden : ItemMaterialType.Bronze;
                    } else {
                        return UnityEngine.Random.Range(0f, 100f) <= 50 ? ItemMaterialType.Bone : ItemMaterialType.Bronze;
                    }
                }
            }
        } else if (11 <= itemlevel && itemlevel <= 20) {

            if (type == ItemType.ring || type == ItemType.amulet) {
                return ItemMaterialType.Brass;
            } else if (type == ItemType.shield) {
                return UnityEngine.Random.Range(0f, 100f) <= 50 ? ItemMaterialType.Bone : ItemMaterialType.Brass;
            } else if (type == ItemType.helmet || type == ItemType.armor) {

                float diceRollForGetMaterialType = UnityEngine.Random.Range(1f, 150f);

                if (diceRollForGetMaterialType <= 50) { // 1/3 chance
                    return ItemMaterialType.Cloth;
                } else if (diceRollForGetMaterialType <= 100) { // 1/3 chance
                    return ItemMaterialType.Hide;
                } else { // 1/3 chance
                    return ItemMaterialType.Brass;
                }
            } else {
                return ItemMaterialType.Bone;
            }
        } else if (21 <= itemlevel && itemlevel <= 30) {

            if (type == ItemType.ring || type == ItemType.amulet) {
                return ItemMaterialType.Orichalcum;
            } else if (type == ItemType.shield) {
                return ItemMaterialType.Orichalcum;
            } else if (type == ItemType.helmet || type == ItemType.armor) {
                float diceRollForGetMaterialType = UnityEngine.Random.Range(1f, 150f);

                if (diceRollForGetMaterialType <= 50) { // 1/3 chance
                    return ItemMaterialType.Silk;
                } else if (diceRollForGetMaterialType <= 100) { // 1/3 chance
                    return ItemMaterialType.Bone;
                } else { // 1/3 chance
                    return ItemMaterialType.Orichalcum;
                }
            } else {
                return ItemMaterialType.Bronze;
            }
        } else if (31 <= itemlevel && itemlevel <= 40) {

            if (type == ItemType.helmet || type == ItemType.armor) {
                // Here the roll runs 1 to 100, giving Silk or Iron about half the time each.
                float diceRollForGetMaterialType = UnityEngine.Random.Range(1f, 100f);

                if (diceRollForGetMaterialType <= 50) {
                    return ItemMaterialType.Silk;
                } else {
                    return ItemMaterialType.Iron;
                }
            } else {
                return ItemMaterialType.Iron;
            }
        } else if (41 <= itemlevel && itemlevel <= 50) {
            // Levels 41 to 50 give Osmium to every type.
            return ItemMaterialType.Osmium;

        } else if (51 <= itemlevel && itemlevel <= 60) {
            if (type == ItemType.ring) {
                return UnityEngine.Random.Range(0f, 100f) <= 50 ? ItemMaterialType.Diamond : ItemMaterialType.Ruby;
            } else {
                return ItemMaterialType.Steel;
            }

        } else if (61 <= itemlevel && itemlevel <= 70) {
            if (type == ItemType.amulet) {
                return UnityEngine.Random.Range(0f, 100f) <= 50 ? ItemMaterialType.Gold : ItemMaterialType.Ruby;
            } else {
                return ItemMaterialType.Silver;
            }
        } else if (71 <= itemlevel && itemlevel <= 80) {
            if (type == ItemType.ring || type == ItemType.amulet) {
                return UnityEngine.Random.Range(0f, 100f) <= 50 ? ItemMaterialType.Platinum : ItemMaterialType.Peridot;
            } else {
                return ItemMaterialType.Adamantite;
            }
            
        } else if(81 <= itemlevel && itemlevel <= 90) {
            if (type == ItemType.ring || type == ItemType.amulet) {
                return UnityEngine.Random.Range(0f, 100f) <= 50 ? ItemMaterialType.White_pearl : ItemMaterialType.Black_pearl;
            } else {
                return ItemMaterialType.Meteor;
            }
        } else if (91 <= itemlevel && itemlevel <= 100) {
            if (type == ItemType.ring || type == ItemType.amulet) {
                return UnityEngine.Random.Range(0f, 100f) <= 50 ? ItemMaterialType.Deep_Emerald : ItemMaterialType.Black_Opal;
            } else if (type == ItemType.helmet || type == ItemType.armor || type == ItemType.shield) {
                return ItemMaterialType.Dragonhide;
            } else {
                return ItemMaterialType.Obsidian;
            }
        }

        // Reached for levels outside 1 to 100, such as 0, and for types that no branch of the 1 to
        // 10 band names.
        return ItemMaterialType.Wooden;
    }

    #endregion

    #region Generate Items

    public Weapon GenerateWeapon(int itemlevel, int quality, int handedness, ElementType damageType, ItemType type) {
        Weapon weapon = new Weapon();
        // type is assigned before handedness so the setter sees the new type; for all eight weapon
        // types the handedness argument is overridden by the type.
        this.type = type;
        this.handedness = handedness;

        // Runs before GenerateStats, because the per-stat rolls read the pool it sets, and before
        // GenerateIconName, which restores the seed it saves.
        CalculateStatPool(itemlevel, quality);

        // GenerateStats reads the weapon's handedness for its two-handed multiplier, so it is
        // copied onto the item first.
        weapon.handedness = this.handedness;
        weapon = (Weapon)GenerateStats(statPool, weapon, quality);
        GenerateWeaponDamage(itemlevel, quality, this.handedness);

        weapon.itemLevel = itemlevel; 
        weapon.itemType = type; 
        weapon.materialType = GenerateItemMaterial(type, itemlevel);
        weapon.qualitylevel = quality;
        weapon.durability.initial = GenerateDurability(itemlevel, quality); 
        weapon.itemValue = GenerateItemValue(itemlevel, quality);
        weapon.handedness = this.handedness;
        weapon.minDamage = minDamage;
        weapon.maxDamage = maxDamage;

        if (quality == 1) { // common weapons has physical type
            // Staffs always draw from the gem elements, which exclude Physical; other common
            // weapons are Physical, and higher qualities may be any of the six elements.
            weapon.elementType = type == ItemType.staff ? GetRandomGemElement : ElementType.Physical;
        } else {
            weapon.elementType = type == ItemType.staff ? GetRandomGemElement : GetRandomElement;
        }

        GenerateIconName(weapon, itemlevel);

        return weapon;
    }

    /// <summary>
    /// Generate random Weapon
    /// </summary>
    /// <returns>The weapon.</returns>
    public Weapon GenerateWeapon(ItemType type = ItemType.empty, ItemMaterialType material = ItemMaterialType.None, int qualityLevel = 0, int level = -1) {
        Weapon weapon = new Weapon();
        // this.type keeps the argument as passed; when it is empty the handedness setter uses the
        // assigned value, which comes from GenerateHandedness and so still matches the chosen
        // type.
        this.type = type;
        handedness = handedness;

        if (type == ItemType.empty) {
            type = GetRandomWeaponType;
        }
        handedness = GenerateHandedness(type);
        weapon.handedness = handedness;

        if (level == -1) {
            itemlevel = GetRandomItemLevel;
        } else {
            itemlevel = level;
        }

        quality = qualityLevel;
        if (quality == 0) {
            quality = GetRandomQuality;
        }

        CalculateStatPool(itemlevel, quality);

        weapon = (Weapon)GenerateStats(statPool, weapon, quality);

        handedness = GenerateHandedness(type);
        GenerateWeaponDamage(itemlevel, quality, handedness);

        weapon.itemLevel = itemlevel; 
        weapon.itemType = type; 

        weapon.materialType = material == ItemMaterialType.None ? GenerateItemMaterial(type, itemlevel) : material;
        weapon.qualitylevel = quality; 
        weapon.durability.initial = GenerateDurability(itemlevel, quality); 
        weapon.itemValue = GenerateItemValue(itemlevel, quality);
        weapon.handedness = handedness;
        weapon.minDamage = minDamage;
        weapon.maxDamage = maxDamage;

        if (quality == 1) { // common weapons has physical type
            weapon.elementType = type == ItemType.staff ? GetRandomGemElement : ElementType.Physical;
        } else {
            weapon.elementType = type == ItemType.staff ? GetRandomGemElement : GetRandomElement;
        }

        GenerateIconName(weapon, itemlevel);

        return weapon;
    }

    public Armor GenerateArmor(int itemlevel = 0, int quality = 0, ItemMaterialType material = ItemMaterialType.None) {
        Armor armor = new Armor();
        type = ItemType.armor;
        handedness = 1;

        // A level of 0 means "roll one", so 0 cannot be requested explicitly; the chosen value is
        // also kept in the field.
        itemlevel = this.itemlevel = itemlevel == 0 ? GetRandomItemLevel : itemlevel;

        quality = this.quality = quality == 0 ? GetRandomQuality : quality;

        // Handedness is fixed at 1 just above, so the pool has no two-hand term: level 10 at
        // quality 3 gives 25.
        CalculateStatPool(itemlevel, quality);

        armor = (Armor)GenerateStats(statPool, armor, quality);

        armor.itemLevel = itemlevel; 
        armor.itemType = ItemType.armor; 
        armor.materialType = material == ItemMaterialType.None ? GenerateItemMaterial(type, itemlevel) : material;
        armor.qualitylevel = quality;
        armor.durability.initial = GenerateDurability(itemlevel, quality);
        armor.itemValue = GenerateItemValue(itemlevel, quality);
        // Body armor also gets an armor value, and GenerateStats gives it the 1.25 stat
        // multiplier.
        armor.armorValue = GenerateArmorValue(itemlevel, quality);

        GenerateIconName(armor, itemlevel);

        return armor;
    }

    /// <summary>
    /// Same steps as GenerateArmor for a helmet, except that helmets get no stat multiplier.
    /// </summary>
    public Helmet GenerateHemlet(int itemlevel = 0, int quality = 0, ItemMaterialType material = ItemMaterialType.None) {
        Helmet weapon = new Helmet();
        type = ItemType.helmet;
        handedness = 1;

        itemlevel = this.itemlevel = itemlevel == 0 ? GetRandomItemLevel : itemlevel;

        quality = this.quality = quality == 0 ? GetRandomQuality : quality;

        CalculateStatPool(itemlevel, quality);

        weapon = (Helmet)GenerateStats(statPool, weapon, quality);

        weapon.itemLevel = itemlevel; 
        weapon.itemType = type; 
        weapon.materialType = material == ItemMaterialType.None ? GenerateItemMaterial(type, itemlevel) : material;
        weapon.qualitylevel = quality;
        weapon.durability.initial = GenerateDurability(itemlevel, quality);
        weapon.itemValue = GenerateItemValue(itemlevel, quality);
        weapon.armorValue = GenerateArmorValue(itemlevel, quality);

        GenerateIconName(weapon, itemlevel);

        return weapon;
    }

    /// <summary>
    /// Same steps for a shield; the shield type forces handedness to 1 whatever is assigned.
    /// </summary>
    public Shield GenerateShield(int itemlevel = 0, int quality = 0, ItemMaterialType material = ItemMaterialType.None) {
        type = ItemType.shield;
        Shield weapon = new Shield();
        handedness = 1;

        itemlevel = this.itemlevel = itemlevel == 0 ? GetRandomItemLevel : itemlevel;

        quality = this.quality = quality == 0 ? GetRandomQuality : quality;

        CalculateStatPool(itemlevel, quality);

        weapon = (Shield)GenerateStats(statPool, weapon, quality);

        weapon.itemLevel = itemlevel; 
        weapon.itemType = type; 
        weapon.materialType = material == ItemMaterialType.None ? GenerateItemMaterial(type, itemlevel) : material;
        weapon.qualitylevel = quality;
        weapon.durability.initial = GenerateDurability(itemlevel, quality);
        weapon.itemValue = GenerateItemValue(itemlevel, quality);
        weapon.armorValue = GenerateArmorValue(itemlevel, quality);

        GenerateIconName(weapon, itemlevel);

        return weapon;
    }

    /// <summary>
    /// Rings and amulets get no armor value; GenerateStats scales their stats by 0.75.
    /// </summary>
    public Ring GenerateRing(int itemlevel = 0, int quality = 0, ItemMaterialType material = ItemMaterialType.None) {
        Ring ring = new Ring();
        type = ItemType.ring;
        handedness = 1;

        itemlevel = this.itemlevel = itemlevel == 0 ? GetRandomItemLevel : itemlevel;

        quality = this.quality = quality == 0 ? GetRandomQuality : quality;

        CalculateStatPool(itemlevel, quality);

        ring = (Ring)GenerateStats(statPool, ring, quality);

        ring.itemLevel = itemlevel; 
        ring.itemType = type; 
        ring.materialType = material == ItemMaterialType.None ? GenerateItemMaterial(type, itemlevel) : material;
        ring.qualitylevel = quality;
        ring.durability.initial = GenerateDurability(itemlevel, quality);
        ring.itemValue = GenerateItemValue(itemlevel, quality);

        GenerateIconName(ring, itemlevel);

        return ring;
    }

    /// <summary>
    /// Same steps as GenerateRing for an amulet.
    /// </summary>
    public Amulet GenerateAmulet(int itemlevel = 0, int quality = 0, ItemMaterialType material = ItemMaterialType.None) {
        Amulet ring = new Amulet();
        type = ItemType.amulet;
        handedness = 1;

        itemlevel = this.itemlevel = itemlevel == 0 ? GetRandomItemLevel : itemlevel;

        quality = this.quality = quality == 0 ? GetRandomQuality : quality;

        CalculateStatPool(itemlevel, quality);

        ring = (Amulet)GenerateStats(statPool, ring, quality);

        ring.itemLevel = itemlevel; 
        ring.itemType = type; 
        ring.materialType = material == ItemMaterialType.None ? GenerateItemMaterial(type, itemlevel) : material;
        ring.qualitylevel = quality;
        ring.durability.initial = GenerateDurability(itemlevel, quality);
        ring.itemValue = GenerateItemValue(itemlevel, quality);

        GenerateIconName(ring, itemlevel);

        return ring;
    }

    #endregion

    #region Generate Elementry 

    public Potion GeneratePotion(BuffEffectType type = BuffEffectType.None, int itemsInStack = 0, int itemLevel = 0) {

        if (type == BuffEffectType.None) {

            // Six equal bands of 20 over 0 to 120: Health, Mana, Strength, Agility, Endurance,
            // then Intellect.
            float diceRoll = UnityEngine.Random.Range(0f, 120f);

            if (diceRoll <= 20f / 1f) {
                //Health
                type = BuffEffectType.Health;
            } else if (diceRoll <= 20f / 1f * 2f) {
                //Mana
                type = BuffEffectType.Mana;
            } else if (diceRoll <= 20f / 1f * 3f) {
                //Strength
                type = BuffEffectType.Strength;
            } else if (diceRoll <= 20f / 1f * 4f) {
                //Agility
                type = BuffEffectType.Agility;
            } else if (diceRoll <= 20f / 1f * 5f) {
                //Endurance
                type = BuffEffectType.Endurance;
            } else {
                //Intellect
                type = BuffEffectType.Intellect;
            }
        }

        Potion potion = new Potion();
        potion.consumableType = type;
        // Random.Range with ints excludes maxStack, so a random stack holds 1 to maxStack - 1.
        potion.itemsInStack = itemsInStack == 0 ? UnityEngine.Random.Range(1, potion.maxStack) : itemsInStack;

        int randomPotionGrade = itemLevel == 0 ? GetPotionGrade(GetRandomItemLevel) : itemLevel;
        ConsumableContainer pgn = new ConsumableContainer();

        // The potion record is chosen by the current level index and buff type, not by the
        // itemLevel argument.
        pgn = potions[GetPotionByLevelOrType(Global.GetCurrentLevelIndex, type)];

        potion.initialCooldown = pgn.cooldown;
        potion.itemValue = pgn.itemValue;

        if (pgn.type == BuffEffectType.Health) {
            // The modifier is shown as a percent: 0.25 becomes "25".
            potion.description = string.Format(I2.Loc.ScriptLocalization.Get("HealthPotionDescription"), Mathf.RoundToInt(pgn.itemModifier * 100f).ToString());
        } else if (pgn.type == BuffEffectType.Mana) {
            potion.description = string.Format(I2.Loc.ScriptLocalization.Get("ManaPotionDescription"), Mathf.RoundToInt(pgn.itemModifier * 100f).ToString());
        } else {
            // Lowercases the first character of the localized stat name before inserting it; an
            // empty translation would throw at the index.
            string potionModifierFormat = char.ToLower(string.Format(I2.Loc.ScriptLocalization.Get(pgn.type.ToString())).ToString()[0]) + string.Format(I2.Loc.ScriptLocalization.Get(pgn.type.ToString()), new object[0]).ToString().Substring(1);
            potion.description = string.Format(I2.Loc.ScriptLocalization.Get("StatPotionDescription"), potionModifierFormat, Mathf.RoundToInt(pgn.itemModifier * 100f).ToString());
        }

        potion.itemName = pgn.itemName;
        potion.iconName = pgn.itemName;

        var itemTerm = I2.Loc.LocalizationManager.GetTermData(pgn.itemName);
        // The name for each language comes from the "legacyGemName" format applied to the potion's
        // own term.
        SetNameBasedOnLocalizatorNew(potion, I2.Loc.LocalizationManager.GetTermData("legacyGemName"),
            new I2.Loc.TermData[]{ itemTerm });

        potion.nameForCombat = string.Format(I2.Loc.ScriptLocalization.Get(pgn.itemName));

        float itemModifier = pgn.itemModifier;

        if (type == BuffEffectType.Health || type == BuffEffectType.Mana || type == BuffEffectType.Strength || type == BuffEffectType.Agility || type == BuffEffectType.Intellect || type == BuffEffectType.Endurance) {
            // All six buff types that the roll above can pick get an effect, so a randomly typed
            // potion always has exactly one.
            potion.effects.Add(new BuffEffect(potion.itemName, itemModifier, type, pgn.elementType, pgn.buffEffectSource, "Potion", pgn.duration, false, false, null, potion));
        }

        return potion;
    }

    public Food GenerateFood(BuffEffectType type = BuffEffectType.None, int itemsInStack = 0, int itemLevel = 0) {

        if (type == BuffEffectType.None) {
            // Without a type, food is Mana or Health with about even odds.
            type = UnityEngine.Random.Range(0f, 100f) <= 50 ? BuffEffectType.Mana : BuffEffectType.Health;
        }
        Food food = new Food();
        food.consumableType = type;
        food.itemsInStack = itemsInStack == 0 ? UnityEngine.Random.Range(1, food.maxStack) : itemsInStack;

        int randomFoodGrade = itemLevel == 0 ? GetPotionGrade(GetRandomItemLevel) : itemLevel;
        ConsumableContainer fdn = new ConsumableContainer();

        // this.food is needed because the local named food hides the property; the record is
        // matched by the current level index and type.
        fdn = this.food[GetFoodByLevelAndType(Global.GetCurrentLevelIndex, type)];

        // Only Mana and Health food get a description; another explicit type leaves it unset.
        if (fdn.type == BuffEffectType.Mana) {
            food.description = string.Format(I2.Loc.ScriptLocalization.Get("FoodManaDescription"), ((int)(fdn.itemModifier * 100f)).ToString(), fdn.duration);
        } else if (fdn.type == BuffEffectType.Health) {
            food.description = string.Format(I2.Loc.ScriptLocalization.Get("FoodHealthDescription"), ((int)(fdn.itemModifier * 100f)).ToString(), fdn.duration);
        }

        food.itemName = fdn.itemName;
        food.iconName = fdn.itemName;

        var itemTerm = I2.Loc.LocalizationManager.GetTermData(fdn.itemName);
        SetNameBasedOnLocalizatorNew(food, I2.Loc.LocalizationManager.GetTermData("legacyGemName"),
            new I2.Loc.TermData[]{ itemTerm });

        food.nameForCombat = string.Format(I2.Loc.ScriptLocalization.Get(fdn.itemName));

        // Food's cooldown equals its duration, while potions take a separate cooldown from their
        // record.
        food.initialCooldown = fdn.duration;
        food.itemValue = fdn.itemValue;

        // Spreads the total percent over the duration: a modifier of 0.3 over 6 gives 5 per step,
        // stored truncated as the effect value.
        float itemModifier = fdn.itemModifier * 100f / fdn.duration;

        if (type == BuffEffectType.Health || type == BuffEffectType.Mana) {
            food.effects.Add(new BuffEffect(food.itemName, itemModifier, type, fdn.elementType, fdn.buffEffectSource, "Food", fdn.duration, false, true, null, food));
            food.effects[0].effectValue = (int)(itemModifier);
            food.effects[0].iconName = fdn.itemName + " image";
            food.effects[0].skillName = fdn.itemName;
            food.effects[0].updateEffectName = "AddStats";
        }

        return food;
    }

    public ConsumableGem GenerateConsumableGem(ElementType elementType, int grade = 0, int stackCount = 0) {
        this.elementType = elementType;

        if (grade == 0) {
            // From level 10, a roll of 71 to 100 (30%) gives grade 2 and the rest grade 1; below
            // level 10 the grade is always 1.
            if (Global.GetCurrentLevelIndex >= 10) {
                grade = UnityEngine.Random.Range(1, 101);
                // 70%
                if (grade > 70) {
                    grade = 2;
                } else {
                    grade = 1;
                }
            } else {
                // grade could only be 1
                grade = 1;
            }
        }

        this.grade = grade;

        // A stack count of 0 means "roll one" by grade and boss level.
        ConsumableGem gem = new ConsumableGem(stackCount == 0 ? GetRandomGemStackCount(grade) : stackCount, elementType, grade);
        gem.itemType = ItemType.consumableGem;


        var elementTerm = I2.Loc.LocalizationManager.GetTermData(elementType.ToString());
        // Grade 1 is a common gem worth 75; any other grade is named and priced as a large gem
        // worth 450.
        if (grade == 1) {
            // Names are written through Global.itemGenerator rather than this instance.
            Global.itemGenerator.SetNameBasedOnLocalizatorNew(gem, I2.Loc.LocalizationManager.GetTermData("CommonGem"), new I2.Loc.TermData[]{ elementTerm });

            gem.iconName = "Common " + elementType.ToString().ToLower() + " gem";
            gem.itemValue = 75;
        } else {
            Global.itemGenerator.SetNameBasedOnLocalizatorNew(gem, I2.Loc.LocalizationManager.GetTermData("LargeGem"), new I2.Loc.TermData[]{ elementTerm });

            gem.iconName = "Large " + elementType.ToString().ToLower() + " gem";
            gem.itemValue = 450;
        }

        return gem;
    }

    /// <summary>
    /// Generate gem
    /// </summary>
    /// <returns>The gem.</returns>
    /// <param name="type">Type.</param>
    /// <param name="itemlevel">Itemlevel.</param>
    /// <param name="quality">Quality.</param>
    public Gem GenerateGem(ElementType type, int itemlevel = 0, int quality = 0, int randomBuff = -1) {
        // Saves the seed the way CalculateStatPool does; GenerateIconName at the end restores it.
        seed = UnityEngine.Random.seed;
        UnityEngine.Random.seed = (int)DateTime.Now.Ticks;
        elementType = type;
        itemlevel = this.itemlevel = itemlevel == 0 ? GetRandomItemLevel : itemlevel;
        quality = this.quality = quality == 0 ? GetRandomQuality : quality;

        Gem gem = new Gem();

        // The number of resistances follows the stat counts: quality 3 gives 2, and quality 5
        // gives 3 to 5.
        int randStatCount = GenerateStatsCount(quality);

        gem.itemLevel = itemlevel; 
        gem.qualitylevel = quality;
        gem.itemType = ItemType.gem; 
        gem.elementType = elementType; 

        if (randomBuff == -1) {
            // With randomBuff -1 the ability is a uniform pick from abilityTypesGem.
            gem.ability = new BaseAbility(abilityTypesGem[UnityEngine.Random.Range(0, abilityTypesGem.Length)], type);
        } else {
            gem.ability = new BaseAbility(abilityTypesGem[randomBuff], type);
        }

        #region 0_resist

        // Candidates for the extra resistances; each chosen element is removed, so no element
        // appears twice on one gem.
        List<ElementType> eTypes = new List<ElementType>();
        eTypes.Add(ElementType.Air);
        eTypes.Add(ElementType.Nature);
        eTypes.Add(ElementType.Fire);
        eTypes.Add(ElementType.Void);
        eTypes.Add(ElementType.Water);

        // resist[0] is read for the item value below, so a gem needs at least one resistance,
        // which GenerateStatsCount gives for qualities 1 to 5.
        gem.resist = new BaseStat[randStatCount];
        for (int i = 0; i < randStatCount; i++) {
            if (i == 0) {
                // System.Type.GetType with an unqualified name searches only the calling assembly
                // and mscorlib, so an "<Element>Resist" class with a public parameterless
                // constructor must be found there.
                gem.resist[i] = System.Activator.CreateInstance(System.Type.GetType(elementType.ToString() + "Resist")) as BaseStat;
                // Random.Range(1, 8) gives 1 to 7, so every resistance is a multiple of 5 from 5
                // to 35.
                gem.resist[i].current = (UnityEngine.Random.Range(1, 8)) * 5;

                for(int ei = 0; ei < eTypes.Count; ei++) {
                    if (elementType == eTypes[ei]) {
                        eTypes.RemoveAt(ei);
                        break;
                    }
                }
            } else if (i == 1) {
                ElementType randElements = eTypes[UnityEngine.Random.Range(0, eTypes.Count)];
                gem.resist[i] = System.Activator.CreateInstance(System.Type.GetType(randElements.ToString() + "Resist")) as BaseStat;
                gem.resist[i].current = (UnityEngine.Random.Range(1, 8)) * 5;

                for(int ei = 0; ei < eTypes.Count; ei++) {
                    if (randElements == eTypes[ei]) {
                        eTypes.RemoveAt(ei);
                        break;
                    }
                }
            } else if (i == 2) {
                ElementType randElements = eTypes[UnityEngine.Random.Range(0, eTypes.Count)];

                gem.resist[i] = System.Activator.CreateInstance(System.Type.GetType(randElements.ToString() + "Resist")) as BaseStat;
                gem.resist[i].current = (UnityEngine.Random.Range(1, 8)) * 5;

                for(int ei = 0; ei < eTypes.Count; ei++) {
                    if (randElements == eTypes[ei]) {
                        eTypes.RemoveAt(ei);
                        break;
                    }
                }
            } else if (i > 2 && quality == 5) {
                // A fourth or fifth resistance is added only at quality 5; four candidates remain
                // after the gem's own element is removed, enough for both.
                ElementType randElements = eTypes[UnityEngine.Random.Range(0, eTypes.Count)];

                gem.resist[i] = System.Activator.CreateInstance(System.Type.GetType(randElements.ToString() + "Resist")) as BaseStat;
                gem.resist[i].current = (UnityEngine.Random.Range(1, 8)) * 5;

                for(int ei = 0; ei < eTypes.Count; ei++) {
                    if (randElements == eTypes[ei]) {
                        eTypes.RemoveAt(ei);
                        break;
                    }
                }
            }
        }

        #endregion

        gem.durability.initial = GenerateDurability(itemlevel, quality); 

        string firstPartName = char.ToLower(string.Format(I2.Loc.ScriptLocalization.Get(elementType.ToString()), new object[0]).ToString()[0]) + string.Format(I2.Loc.ScriptLocalization.Get(elementType.ToString()), new object[0]).ToString().Substring(1);

        string secondPartName = char.ToLower(string.Format(I2.Loc.ScriptLocalization.Get("gem"), new object[0]).ToString()[0]) + string.Format(I2.Loc.ScriptLocalization.Get("gem"), new object[0]).ToString().Substring(1);

        gem.itemName = firstPartName + " " + secondPartName;

        // Worth ten times the first resistance, so 50 to 350.
        gem.itemValue = gem.resist[0].current * 10;

        // Passes the quality where GenerateIconName expects a level, which sets the "2" icon
        // suffix for quality-2 gems.
        GenerateIconName(gem, this.quality);

        return gem;
    }

    /// <summary>
    /// Builds a new item from the old one's level, quality, material and type or element, so stats,
    /// damage, ability and names are all rolled again. The item's current qualitylevel is used as
    /// is, so any increase must already be stored on it. The passed object is not changed, and
    /// types not listed are returned as given.
    /// </summary>
    public EquipableItem UpgradeAfterQualityIncrease(EquipableItem item) {
        if (item is Gem) {
            // A gem keeps its element but rolls a new ability, since -1 is passed for randomBuff.
            item = GenerateGem(item.elementType, item.itemLevel, item.qualitylevel, -1);
            return (Gem)item;

        } else if (item is Weapon) {
            // Goes through the weapon overload that takes defaults, so a material other than None
            // is kept as is.
            item = GenerateWeapon(item.itemType, item.materialType, item.qualitylevel, item.itemLevel);
            return (Weapon)item;

        } else if (item is Armor) {
            item = GenerateArmor(item.itemLevel, item.qualitylevel, item.materialType);
            return (Armor)item;

        } else if (item is Amulet) {
            item = GenerateAmulet(item.itemLevel, item.qualitylevel, item.materialType);
            return (Amulet)item;

        } else if (item is Shield) {
            item = GenerateShield(item.itemLevel, item.qualitylevel, item.materialType);
            return (Shield)item;

        } else if (item is Helmet) {
            item = GenerateHemlet(item.itemLevel, item.qualitylevel, item.materialType);
            return (Helmet)item;

        } else if (item is Ring) {
            item = GenerateRing(item.itemLevel, item.qualitylevel, item.materialType);
            return (Ring)item;
        }

        return item;
    }

    #endregion
}
