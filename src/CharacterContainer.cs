/*
 * Rebuilds a saved character from FullSerializer data and holds plain containers for character
 * definitions, equipment, behaviour and vectors. CharacterContainer carries the saved values, and
 * LoadCharacter copies them onto a live Character, links it into the dungeon rooms, scales monster
 * stats by how far the current level is past their level range, may promote the character to
 * Lieutenant and then recalculates its stats. AdditemsToInventory routes a picked-up item to gold,
 * to the skill book, to a matching stack or to the first empty bag slot. GetStatSum adds up one
 * named stat over the equipped slots. The XML-annotated CharactedDataContainer and the small
 * structs and classes after it are data holders with defaults.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using FullSerializer;
using System.Xml.Serialization;

/// <summary>
/// FullSerializer reads this class as a versioned model, and each fsProperty string below is the
/// key used in the saved data, so renaming one means older saves no longer fill that member.
/// </summary>
[fsObject("1")]
public class CharacterContainer
{
    [fsProperty("Rank")]
    public CharacterRank rank;
    [fsProperty("Defeated enemies")]
    public int enemiesDefeated;
    [fsProperty("Overall enemies")]
    public int overallEnemiesCount;
    [fsProperty("Treasure Looted")]
    public int treasureLooted;
    [fsProperty("Overall treasure")]
    public int overallTreasureCount;
    [fsProperty("Skills")]
    public BaseSkill[] skills;
    [fsProperty("SkillName")]
    public string[] skillNames;
    public List<BaseItem> cloudInventory;

    [fsProperty("Name")]
    public string name { get; set; }
    [fsProperty("Texture Name")]
    public string textureName { get; set; }
    [fsProperty("Monstropedia Buff Type")]
    public MonstropediaBuffType monstropediaBuffType { get; set; }
    [fsProperty("Selected Name")]
    public string selectedName { get; set; }
    [fsProperty("ID")]
    public int ID { get; set; }
    [fsProperty("Level")]
    public int level { get; set; }
    [fsProperty("Experience")]
    public int experience { get; set; }
    [fsProperty("Gold Value")]
    public int goldValue { get; set; }
    [fsProperty("Gem Value")]
    public int gemValue { get; set; }
    [fsProperty("Behavior")]
    public BaseBehavior behavior { get; set; }
    [fsProperty("Character enum")]
    public CharactersEnums characterEnum { get; set; }
    [fsProperty("Current action left")]
    public int currentActionCount { get; set; }
    [fsProperty("Max action count per turn")]
    public int maxActionCount { get; set; }

    [fsProperty("Health")]
    public Resource health { get; set; }
    [fsProperty("Mana")]
    public Resource mana { get; set; }

    [fsProperty("Level increase values")]
    public LevelIncrease levelIncreaseData { get; set; }

    [fsProperty("Strength")]
    public Strength strength { get; set; }
    [fsProperty("Intellect")]
    public Intellect intellect { get; set; }
    [fsProperty("Agility")]
    public Agility agility { get; set; }
    [fsProperty("Endurance")]
    public Endurance endurance { get; set; }
    [fsProperty("Luck")]
    public Luck luck { get; set; }

    [fsProperty("Defense")]
    public Defense defense { get; set; }
    [fsProperty("Crit")]
    public Crit crit { get; set; }
    [fsProperty("Dodge")]
    public Dodge dodge { get; set; }

    [fsProperty("Air Resist")]
    public AirResist airResist { get; set; }
    [fsProperty("Earth Resist")]
    public NatureResist earthResist { get; set; }
    [fsProperty("Water Resist")]
    public WaterResist waterResist { get; set; }
    [fsProperty("Fire Resist")]
    public FireResist fireResist { get; set; }
    [fsProperty("Void Resist")]
    public VoidResist voidResist { get; set; }

    [fsProperty("Kill bonuses")]
    public List<KillBonus> killBonuses { get; set; }

    [fsProperty("Left hand item")]
    public EquipableItem leftHand { get; set; }
    [fsProperty("Right hand item")]
    public EquipableItem rightHand { get; set; }
    [fsProperty("Helmet")]
    public EquipableItem helmet { get; set; }
    [fsProperty("Armor")]
    public EquipableItem armor { get; set; }
    [fsProperty("Gem")]
    public EquipableItem gem { get; set; }
    [fsProperty("Amulet")]
    public EquipableItem amulet { get; set; }
    [fsProperty("Left ring")]
    public EquipableItem ringL { get; set; }
    [fsProperty("Right ring")]
    public EquipableItem ringR { get; set; }
    [fsProperty("Inventory")]
    public Bag[] inventory { get; set; }
    [fsProperty("Character buffs")]
    public List<BuffEffect> buffs { get; set; }
    [fsProperty("Character equipped potions")]
    public Potion[] potions { get; set; }
    [fsProperty("Character position")]
    public Vector3 position { get; set; }
    [fsProperty("Character scale")]
    public Vector3 scale { get; set; }

    [fsProperty("Grid size")]
    public int gridSize = 1;

    [fsProperty("Character applied effects")]
    public List<CharacterStatus> _characterStatus;
    /// <summary>
    /// The getter creates the list on first read, so it never returns null; LoadCharacter relies on
    /// this when it calls Contains. A null set through the setter is replaced by an empty list on
    /// the next read.
    /// </summary>
    public List<CharacterStatus> characterStatus{
        get
        {
            if (_characterStatus == null)
            {
                _characterStatus = new List<CharacterStatus>();
            }
            return _characterStatus;
        }
        set
        {
            _characterStatus = value;
        }
    }

    [fsProperty("Dynamic entity type")]
    public DynamicEntityType entityType{ get; set; }
    [fsProperty("Move on current turn")]
    public bool oncePerEntityTurn{ get; set; }
    [fsProperty("Combat state")]
    public bool inCombat{ get; set; }
    [fsProperty("Render state")]
    public bool isBeingSeen{ get; set; }
    [fsProperty("Reveal state")]
    public bool isRevealed{ get; set; }
    /// <summary>
    /// LoadCharacter uses these two ids to find the origin room and the current room among the
    /// dungeon controller's rooms.
    /// </summary>
    [fsProperty("origin room id")]
    public int? originRoomID{ get; set; }
    [fsProperty("current room id")]
    public int? currentRoomID{ get; set; }
    [fsProperty("levelRange")]
    public List<ValueRange> levelRange = new List<ValueRange>();

    [fsProperty("Monster equipped items")]
    public EquipedItem equipedItems { get; set; }

    /// <summary>
    /// Starts as an empty array, so the copy in LoadCharacter gives an empty list unless a value
    /// replaces it.
    /// </summary>
    public QuestItem[] questItems = new QuestItem[0];

    /// <summary>
    /// Fills the given Character from this container and returns that same instance. It copies the
    /// fields first, then places the transform, then links the character to rooms, then applies the
    /// level scaling and the Lieutenant step, and calls RecalculateStats last. Passing bifuraction
    /// as true skips both stat adjustments.
    /// </summary>
    public Character LoadCharacter(Character character, bool bifuraction = false)
    {
        character.name = name;
        character.selectedName = selectedName;
        character.ID = ID;
        character.level = level;
        character.levelIncreaseData = levelIncreaseData;
        character.experience = experience;
        // Gold is read from SaveManager.inst.initialSave, not from this container's goldValue, so
        // that save object must exist before this method runs.
        character.goldValue = SaveManager.inst.initialSave.goldValue;
        character.gemValue = gemValue;
        character.enemiesDefeated = enemiesDefeated;
        character.overallEnemiesCount = overallEnemiesCount;
        // The List constructor copies the elements, so adding quest items to the character does
        // not change this container's array.
        character.questItems = new List<QuestItem>(questItems);
        character.treasureLooted = treasureLooted;
        character.overallTreasureCount = overallTreasureCount;
        character.gridSize = gridSize;
        character.rank = rank;
        character.cloudInventory = cloudInventory;
        character.inventory = inventory;
        character.behavior = behavior;
        // The behaviour gets a back-reference to its character, so behavior must be non-null here
        // or this assignment throws.
        character.behavior.character = character;
        character.type = characterEnum;
        // The saved action counts are stored on the character as distanceLeft and maxDistance.
        character.distanceLeft = currentActionCount;
        character.maxDistance = maxActionCount;
        character.health = health;
        character.mana = mana;
        character.leftHand = leftHand;
        character.rightHand = rightHand;
        character.helmet = helmet;
        character.armor = armor;
        character.buffs = buffs;
        character.gem = gem;
        character.amulet = amulet;
        character.ringL = ringL;
        character.ringR = ringR;
        character.defense = defense;
        character.crit = crit;
        character.dodge = dodge;
        character.strength = strength;
        character.intellect = intellect;
        character.agility = agility;
        character.endurance = endurance;
        character.luck = luck;
        character.airResist = airResist;
        character.earthResist = earthResist;
        character.waterResist = waterResist;
        character.fireResist = fireResist;
        character.voidResist = voidResist;
        character.killBonuses = killBonuses;
        character.skills = skills;
        // Only Monster instances receive the saved skill names.
        if (character is Monster)
        {
            ((Monster)character).skillName = skillNames;
        }
        character.potions = potions;
        // Transform values are restored only when a GameObject exists and the character is not
        // Captured.
        if (character.gameObject != null && !characterStatus.Contains(CharacterStatus.Captured))
        {
            // The current scale is kept only when it is non-zero and the saved scale is zero;
            // otherwise the saved value wins. Example: a prefab at scale (1,1,1) with a saved zero
            // scale stays at (1,1,1), while a saved (2,2,2) always replaces it. Position below
            // follows the same rule.
            character.gameObject.transform.localScale = (character.gameObject.transform.localScale != Vector3.zero && scale == Vector3.zero)
                                                        ? character.gameObject.transform.localScale
                                                        : scale;

            character.gameObject.transform.position = (character.gameObject.transform.position != Vector3.zero && position == Vector3.zero)
                                                      ? character.gameObject.transform.position
                                                      : position;
        }
        character.inCombat = inCombat;
        character.entityType = entityType;
        character.oncePerEntityTurn = oncePerEntityTurn;
        character.characterStatus = characterStatus;
        // A captured character keeps its current isBeingSeen value and does not take the saved
        // one.
        if (!characterStatus.Contains(CharacterStatus.Captured))
        {
            character.isBeingSeen = isBeingSeen;
        }
        character.isRevealed = isRevealed;
        // Room linking runs only when the dungeon controller and its room list exist.
        if (Global.dungeonController != null && Global.dungeonController.rooms != null)
        {
            foreach (Room room in Global.dungeonController.rooms)
            {
                if (room.roomID == originRoomID)
                {
                    character.originRoom = room;
                    // The origin room gets the character added directly only when it is not also
                    // the current room, because that case is handled by AddCharacterToRoom below.
                    // The Contains checks keep the character from being listed twice.
                    if (!room.characters.Contains(character) && room.roomID != currentRoomID)
                    {
                        room.characters.Add(character);
                    }
                }
                if (room.roomID == currentRoomID && !room.characters.Contains(character))
                {
                    room.AddCharacterToRoom(character);
                }

                // The loop stops early only once the character's room and originRoom both carry
                // the saved ids; otherwise it visits every room.
                if (character.room != null && character.originRoom != null)
                {
                    if (character.room.roomID == currentRoomID && character.originRoom.roomID == originRoomID)
                        break;
                }
            }
        }

        character.levelRange = levelRange;
        character.equipedItems = equipedItems;

        // Base multiplier for the level-gap tiers below. Each tier multiplies it by a further
        // factor.
        float strengthFirstString = 1.2f;

        // Scaling applies only to monsters that have at least one level range, and it reads only
        // levelRange[0].
        if (Global.dungeonController != null && (character) is Monster && character.levelRange.Count > 0)
        {
            // Nothing is scaled when the range maximum is 0 or below, when bifuraction is set, or
            // when the current level index is 1 or lower.
            if (character.levelRange[0].maxValue > 0 && !bifuraction && Global.GetCurrentLevelIndex > 1)
            {
                // Tiers follow how far the current level is past maxValue. With maxValue 3, levels
                // 4–5 multiply by 1.2, 6–7 by 1.8, 8–9 by 2.4, and 10 or more by 3.0. Levels up to
                // 3 are unchanged. Every tier also sets the character's level to the current level
                // index.
                if (character.levelRange[0].maxValue + 1 == Global.GetCurrentLevelIndex ||
                    character.levelRange[0].maxValue + 2 == Global.GetCurrentLevelIndex)
                {
                    // The int cast truncates. A strength of 7 becomes 8.4 and then 8.
                    character.strength.initial = (int)(character.strength.initial * strengthFirstString);
                    character.intellect.initial = (int)(character.intellect.initial * strengthFirstString);
                    character.agility.initial = (int)(character.agility.initial * strengthFirstString);
                    character.endurance.initial = (int)(character.endurance.initial * strengthFirstString);
                    character.luck.initial = (int)(character.luck.initial * strengthFirstString);
                    character.level = Global.GetCurrentLevelIndex;

                }
                else if (character.levelRange[0].maxValue + 3 == Global.GetCurrentLevelIndex ||
                         character.levelRange[0].maxValue + 4 == Global.GetCurrentLevelIndex)
                {
                    // Multiplication runs left to right, so a strength of 10 becomes 12 and then
                    // 18.
                    character.strength.initial = (int)(character.strength.initial * strengthFirstString * 1.5f);
                    character.intellect.initial = (int)(character.intellect.initial * strengthFirstString * 1.5F);
                    character.agility.initial = (int)(character.agility.initial * strengthFirstString * 1.5F);
                    character.endurance.initial = (int)(character.endurance.initial * strengthFirstString * 1.5F);
                    character.luck.initial = (int)(character.luck.initial * strengthFirstString * 1.5F);
                    character.level = Global.GetCurrentLevelIndex;
                }
                else if (character.levelRange[0].maxValue + 5 == Global.GetCurrentLevelIndex ||
                         character.levelRange[0].maxValue + 6 == Global.GetCurrentLevelIndex)
                {
                    character.strength.initial = (int)(character.strength.initial * strengthFirstString * 2);
                    character.intellect.initial = (int)(character.intellect.initial * strengthFirstString * 2);
                    character.agility.initial = (int)(character.agility.initial * strengthFirstString * 2);
                    character.endurance.initial = (int)(character.endurance.initial * strengthFirstString * 2);
                    character.luck.initial = (int)(character.luck.initial * strengthFirstString * 2);
                    character.level = Global.GetCurrentLevelIndex;


                }
                else if (character.levelRange[0].maxValue + 7 <= Global.GetCurrentLevelIndex ||
                         character.levelRange[0].maxValue + 8 <= Global.GetCurrentLevelIndex)
                {
                    character.strength.initial = (int)(character.strength.initial * strengthFirstString * 2.5f);
                    character.intellect.initial = (int)(character.intellect.initial * strengthFirstString * 2.5f);
                    character.agility.initial = (int)(character.agility.initial * strengthFirstString * 2.5f);
                    character.endurance.initial = (int)(character.endurance.initial * strengthFirstString * 2.5f);
                    character.luck.initial = (int)(character.luck.initial * strengthFirstString * 2.5f);
                    character.level = Global.GetCurrentLevelIndex;

                }
            }
        }


        // Unlike the tiers above, this block does not check for Monster, so any character with a
        // non-empty level range can be promoted.
        if (Global.dungeonController != null && Global.GetCurrentLevelIndex > 1 && character.levelRange.Count > 0)
        {
            if (character.levelRange[0].maxValue > 0 && !bifuraction)
            {
                    // The int overload of Range excludes its upper bound, so this draws 0 to 100.
                    // The test "<= 5" passes for 6 of 101 values, about 5.9%. Only Normal
                    // characters can be promoted.
                    var tempRand = UnityEngine.Random.Range(0, 101);
                    if (tempRand <= 5 && character.rank == CharacterRank.Normal)
                    {
                        character.rank = CharacterRank.Lieutenant;
                    }

                    // A character loaded with the Lieutenant rank also passes this test, so its
                    // stats are boosted on this load too, after any tier scaling above.
                    if (character.rank == CharacterRank.Lieutenant)
                    {
                        int lieutenantMult = 2;
                        // Here rounding is used instead of truncation. With 7 in each stat,
                        // strength, intellect and agility become 8 (from 8.4), endurance becomes
                        // 11 (from 11.2), luck doubles to 14, and the experience multiplier is set
                        // to 2.
                        character.strength.initial = Mathf.RoundToInt(character.strength.initial * 1.2f);
                        character.intellect.initial = Mathf.RoundToInt(character.intellect.initial * 1.2f);
                        character.agility.initial = Mathf.RoundToInt(character.agility.initial * 1.2f);
                        character.endurance.initial = Mathf.RoundToInt(character.endurance.initial * 1.6f);
                        character.luck.initial = character.luck.initial * lieutenantMult;
                        character.expMultiplier = lieutenantMult;
                    }
            }
        }

        // Runs after every stat change above, so anything it derives uses the scaled values.
        character.RecalculateStats();
        return character;
    }

    /// <summary>
    /// Returns true when the item was consumed or stored. Gold and skill items never take bag
    /// space. Consumables are first merged into equal stacks, and whatever remains goes into the
    /// first empty slot. Returns false when the chosen bag has no empty slot.
    /// </summary>
    public bool AdditemsToInventory(BaseItem item)
    {
        // Gold only raises this container's goldValue. Skill items are handed to
        // SkillBook.inst.LearnSkill and are not stored.
        if (item is Gold)
        {
            goldValue += ((Gold)item).itemValue;
            return true;
        }
        if (item is SkillItem)
        {
            SkillBook.inst.LearnSkill((SkillItem)item, true);
            return true;
        }

        // ConsumableGem items go to bag 1, and everything else goes to bag 0. The inventory
        // therefore needs at least two bags for gems.
        var bagIndex = item is ConsumableGem ? 1 : 0;

        if (item.Inherits<ConsumableItem>())
        {
            for (int i = 0; i < inventory[bagIndex].items.Length; i++)
            {
                // Stacks are matched with the stored item's Equals, and the scan goes on past a
                // full match so the overflow can fill later equal stacks.
                if (inventory[bagIndex].items[i].item != null && inventory[bagIndex].items[i].item.Equals(item))
                {
                    ((ConsumableItem)inventory[bagIndex].items[i].item).itemsInStack += ((ConsumableItem)item).itemsInStack;
                    // Overflow example: a stack of 8 with maxStack 10 receives 5 and reaches 13.
                    // It is capped at 10, and the incoming item keeps the 3 left over for the next
                    // match or an empty slot.
                    if (((ConsumableItem)inventory[bagIndex].items[i].item).itemsInStack > ((ConsumableItem)inventory[bagIndex].items[i].item).maxStack)
                    {
                        int tempLeft = ((ConsumableItem)inventory[bagIndex].items[i].item).itemsInStack - ((ConsumableItem)inventory[bagIndex].items[i].item).maxStack;
                        ((ConsumableItem)item).itemsInStack = tempLeft;
                        ((ConsumableItem)inventory[bagIndex].items[i].item).itemsInStack = ((ConsumableItem)inventory[bagIndex].items[i].item).maxStack;
                    }
                    else
                    {
                        // The whole incoming amount fit into an existing stack, so nothing needs a
                        // new slot.
                        item = null;
                        return true;
                    }
                }
            }
        }

        // Placement phase: the item, with any leftover count, takes the first empty slot. If none
        // is found the method returns false, while stacks already topped up in the merge phase
        // keep their new counts.
        for (int i = 0; i < inventory[bagIndex].items.Length; i++)
        {
            if (inventory[bagIndex].items[i].item == null)
            {
                inventory[bagIndex].items[i].item = item;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Adds up the int property named statName over the eight equipment slots and skips empty ones.
    /// Example: a helmet with 2 and armor with 3 give 5.
    /// </summary>
    public int GetStatSum(string statName)
    {
        int stateSum = 0;
        // The left-hand item is cast to Weapon, so it must be one for this check to succeed. It
        // counts only when its handedness is not 2.
        if (leftHand != null && ((Weapon)leftHand).handedness != 2)
        {
            stateSum += leftHand.GetProperty<int>(statName);
        }
        if (rightHand != null)
        {
            stateSum += rightHand.GetProperty<int>(statName);
        }

        if (helmet != null)
        {
            stateSum += helmet.GetProperty<int>(statName);
        }

        if (armor != null)
        {
            stateSum += armor.GetProperty<int>(statName);
        }
        if (gem != null)
        {
            stateSum += gem.GetProperty<int>(statName);
        }
        if (amulet != null)
        {
            stateSum += amulet.GetProperty<int>(statName);
        }
        if (ringR != null)
        {
            stateSum += ringR.GetProperty<int>(statName);
        }
        if (ringL != null)
        {
            stateSum += ringL.GetProperty<int>(statName);
        }
        return stateSum;
    }

    /// <summary>
    /// MemberwiseClone makes a shallow copy, so the clone shares its arrays, lists and other
    /// reference members with the original.
    /// </summary>
    public CharacterContainer Clone()
    {
        return MemberwiseClone() as CharacterContainer;
    }
}

/// <summary>
/// Per-stat increase values plus a pool of points to distribute. Because it is a struct, calling a
/// method on a copy returned by a property leaves the stored value unchanged.
/// </summary>
public struct LevelIncrease
{
    [fsProperty("Strength increase")]
    public int strength;
    [fsProperty("Intellect increase")]
    public int intellect;
    [fsProperty("Agility increase")]
    public int agility;
    [fsProperty("Endurance increase")]
    public int endurance;
    [fsProperty("Luck increase")]
    public int luck;
    [fsProperty("Points of distribution")]
    public int distributionPoints;
    [fsProperty("Points to increase stats")]
    public int statPointsLeft;

    public LevelIncrease(int strength, int intellect, int agility, int endurance, int luck, int distributionPoints)
    {
        this.strength = strength;
        this.intellect = intellect;
        this.agility = agility;
        this.endurance = endurance;
        this.luck = luck;
        this.distributionPoints = distributionPoints;

        statPointsLeft = 0;
    }

    /// <summary>
    /// Adds one level's worth of distribution points to the pool. With distributionPoints 3, two
    /// calls raise statPointsLeft from 0 to 6.
    /// </summary>
    public void StatPointEncrease()
    {
        statPointsLeft += distributionPoints;
    }
}

public class DungeonObjectsContainer
{
    public string prefabName;
    public string prefabPath;

    public ArrayList propertyList = new ArrayList();

    /// <summary>
    /// Plain concatenation with no separator, so prefabPath must end with one. For example,
    /// "Props/" and "Chest" give "Props/Chest". DungeonDataContainer loads extra saved objects from
    /// this path.
    /// </summary>
    public string GetPrefabPath
    {
        get
        {
            return prefabPath + prefabName;
        }
    }
}

/// <summary>
/// XmlSerializer skips members marked XmlIgnore, so after deserialization they keep the defaults
/// set here.
/// </summary>
public class CharactedDataContainer
{
    public string name;
    public CharactersEnums type;
    public LocationType locationType = LocationType.Dungeon;
    public Scale scale;
    public MonsterRankType monsterRank = MonsterRankType.Regular;
    public int goldValue;
    public int gemValue;
    public int experience;
    public BehaviourContainer behavior;

    [XmlIgnore]
    public int ID;

    [XmlIgnore]
    public string characterCreationTime;
    [XmlIgnore]
    public float timeElapsed;

    [XmlIgnore]
    public int enemiesDefeated;
    [XmlIgnore]
    public int overallEnemiesCount;
    [XmlIgnore]
    public int treasureLooted;
    [XmlIgnore]
    public int enabledSkills;
    [XmlIgnore]
    public SimpleVector3 position;

    /// <summary>
    /// Defaults are three actions per turn, a grid size of 1 and level 1.
    /// </summary>
    public int maxActionCount = 3;
    public int gridSize = 1;
    public List<ValueRange> levelRange = new List<ValueRange>();

    public Resource health = new Resource();
    public Resource mana = new Resource();

    public Strength strength = new Strength();
    public Intellect intellect = new Intellect();
    public Agility agility = new Agility();
    public Endurance endurance = new Endurance();
    public Luck luck = new Luck();

    public Defense defense = new Defense();
    public Crit crit = new Crit();
    public Dodge dodge = new Dodge();

    public AirResist airResist = new AirResist();
    public NatureResist earthResist = new NatureResist();
    public WaterResist waterResist = new WaterResist();
    public FireResist fireResist = new FireResist();
    public VoidResist voidResist = new VoidResist();
    public int level = 1;
    public List<KillBonus> killBonuses = new List<KillBonus>();

    public EquipableItem leftHand;
    public EquipableItem rightHand;
    public EquipableItem helmet;
    public EquipableItem armor;
    public EquipableItem gem;
    public EquipableItem amulet;
    public EquipableItem ringL;
    public EquipableItem ringR;

    /// <summary>
    /// Two bag slots, matching the bag indexes 0 and 1 that AdditemsToInventory uses.
    /// </summary>
    public Bag[] inventory = new Bag[2];

    [XmlIgnore]
    public List<BuffEffect> buffs = new List<BuffEffect>();
    [XmlIgnore]
    public Potion[] potions;
    [XmlIgnore]
    public bool InputHandled;
    [XmlIgnore]
    public bool oncePerEntityTurn;
    [XmlIgnore]
    public int currentActionCount;
    [XmlIgnore]
    public bool inCombat;
    [XmlIgnore]
    public bool isBeingSeen;
    [XmlIgnore]
    public bool isRevealed;
    /// <summary>
    /// These ids are plain int, unlike the nullable ids in CharacterContainer, so an unset id reads
    /// as 0.
    /// </summary>
    [XmlIgnore]
    public int originRoomID;
    [XmlIgnore]
    public int currentRoomID;

    [XmlIgnore]
    public List<CharacterStatus> characterStatus = new List<CharacterStatus>();

    [XmlIgnore]
    public DynamicEntityType entityType = DynamicEntityType.NPC;

    [XmlIgnore]
    public int linkedCharacterID;
    [XmlIgnore]
    public int duration;

    public EquipedItem equipedItems;
}

/// <summary>
/// Weapon damage type and element pair. The parameterless constructor lets XmlSerializer create
/// instances.
/// </summary>
public class EquipedItem
{
    public WeaponDamageType itemType;
    public ElementType elementType;

    public EquipedItem(WeaponDamageType itemType, ElementType elementType)
    {
        this.itemType = itemType;
        this.elementType = elementType;
    }

    public EquipedItem() { }
}

/// <summary>
/// The two-argument constructor always sets isKiting to false.
/// </summary>
public struct BehaviourContainer
{
    public string name;
    public bool isPatrolling;
    public bool isKiting;

    public BehaviourContainer(string name, bool isPatrolling)
    {
        this.name = name;
        this.isPatrolling = isPatrolling;
        isKiting = false;
    }
}

/// <summary>
/// Float fields with a public parameterless constructor, a shape XmlSerializer can rebuild.
/// SimpleVector2 below follows the same pattern.
/// </summary>
public class SimpleVector3
{
    public float x;
    public float y;
    public float z;

    public SimpleVector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public SimpleVector3()
    {
    }
}

public class SimpleVector2
{
    public float x;
    public float y;

    public SimpleVector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public SimpleVector2()
    {
    }
}
