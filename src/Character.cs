/*
 * Character models one combatant in the dungeon, player or monster. It holds primary attributes,
 * resistances, eight equipment slots, a two-bag inventory, buffs and level progress, and turns
 * them into damage rolls, clamped resistances and the outcome of incoming hits. Equipment setters
 * remove the outgoing item's stats, add the incoming item's, mirror the slot into the player save
 * when one exists, and call RecalculateStats to reset the health and mana maximums. An incoming
 * hit goes through AddDamage, which tries reflection, then dodge, then resistance reduction, then
 * positional bonuses, and finally passes the effects to AddBuffs, so damage and status effects
 * share one buff pipeline. RunBuff advances buffs and cooldowns through RunBuffEffects, and the
 * nested Factory builds the scene objects for a character.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// CompareTo orders characters by initiative in ascending order, so sorting a list of characters
/// puts the lowest initiative first.
/// </summary>
public class Character : DynamicEntity, IComparable
{
    /// <summary>
    /// Factory.CreateBase uses this enum's ToString() as the resource name of the model prefab, and
    /// Build uses it to find monster data under Characters/Monsters.
    /// </summary>
    public CharactersEnums type;
    public string characterCreationTime;
    public float timeElapsed;
    public int enemiesDefeated;
    public int crystalDefeated;
    public int overallEnemiesCount;
    public int treasureLooted;
    public int overallTreasureCount;
    public int enabledSkills;
    public LevelIncrease levelIncreaseData;
    public CharacterRank rank;
    /// <summary>
    /// Flat bonus added after the crit doubling in GetMinDamage and GetMaxDamage when the requested
    /// type is Melee or None, and in GetDamage when the equipped weapon type is Melee, so it is
    /// never doubled by a crit.
    /// </summary>
    public int damageModifier;
    public int potStatIncrValue;
    public float critDamageModifier;
    /// <summary>
    /// Percentage used by AddDamage in two ways: added to reflectChance for the spell-reflect roll,
    /// and compared alone against the same roll for the deflect branch.
    /// </summary>
    public float deflectEnemyAttackAbilityChance;
    public float slowEquipmentBreakingAbilityChance;
    /// <summary>
    /// Remaining spell reflections. AddDamage decrements it on each reflected skill, and when it
    /// reaches zero it ends the AddReflectSpell buff by setting that buff's duration to 0.
    /// </summary>
    public int reflectCount;
    /// <summary>
    /// Set to true by AddDamage whenever a hit is sent back to its source; nothing in this class
    /// resets it.
    /// </summary>
    public bool reflected;
    public bool desumoning;

    // Cached
    private Transform _nameplateAnchor;
    /// <summary>
    /// Cache for faceDirection; the value Direction.wrong means it has not yet been read from the
    /// chip's rotation.
    /// </summary>
    private Direction _faceDirection;

    private int _agro = 0;


    public List<ValueRange> levelRange = new List<ValueRange>();

    public EquipedItem equipedItems = new EquipedItem();
    /// <summary>
    /// Multiplier that GetDamage applies to the rolled damage before truncating it to an int; 1
    /// leaves the roll unchanged.
    /// </summary>
    public float crystalBuffModifier = 1f;
    /// <summary>
    /// With the default of -1 and no deflect chance, the sum tested in AddDamage is below any roll
    /// from Random.Range(0f, 100f), so spell reflection cannot trigger until this is raised.
    /// </summary>
    public float reflectChance = -1f;
    /// <summary>
    /// Multiplier applied to every effect value at the end of AddDamage; for example 14 with a
    /// value of 1.5 becomes 21.
    /// </summary>
    public float increasedDmgTaken = 1f;
    /// <summary>
    /// Read from Global.player in AddDamage: when it exceeds 1 and the player's gem element matches
    /// the skill's element, the skill's first effect value is scaled by it.
    /// </summary>
    public float increaseDamageAbilityValue = 1f;

    public bool countDefeated = true;

    public List<QuestItem> questItems = new List<QuestItem>();

    public MonsterRankType monsterRank = MonsterRankType.Regular;

    /// <summary>
    /// AddDamage looks these up by name for Counterattack, Riposte and Thorn Defense, and RunBuff
    /// ticks the cooldown of each non-null entry.
    /// </summary>
    public BaseSkill[] skills;

    /// <summary>
    /// Two bags: index 0 holds general items and index 1 holds ConsumableGem and LegacyGem stacks,
    /// as chosen by invagionType in the add methods and read by freeGemSlots and GemCount.
    /// </summary>
    private Bag[] _inventory = new Bag[2];
    /// <summary>
    /// Two quick-use potion slots created on first access; AddItemToInventory fills index 0 with a
    /// health potion and index 1 with a mana potion.
    /// </summary>
    private Potion[] _potions;

    /// <summary>
    /// May hold the same status more than once; RemoveCharacterStatus removes either the first
    /// match or every match.
    /// </summary>
    public List<CharacterStatus> characterStatus = new List<CharacterStatus>();
    public bool isDying = false;
    public bool diedFromFloor = false;
    /// <summary>
    /// Created on first access through the buffs property, so callers of buffs do not receive null.
    /// </summary>
    private List<BuffEffect> _buffs;
    public LocationType locationType = LocationType.Dungeon;
    public List<KillBonus> killBonuses = new List<KillBonus>();
    /// <summary>
    /// Each generation above 1 halves the experience GetKillExperience grants.
    /// </summary>
    public int generation = 1;
    public int expMultiplier = 1;
    public int gemValue;
    /// <summary>
    /// Cache for enitityUnderCharacter; filled from room.floors at the character's location on
    /// first read.
    /// </summary>
    private NoninteractableEntity _enitityUnderCharacter;
    /// <summary>
    /// Local position of the movable object recorded by Factory.CreateBase after the grid-size
    /// offset has been applied.
    /// </summary>
    private Vector3 _movableOriginPostion;
    /// <summary>
    /// When true, GetKillExperience divides the reward by 4.
    /// </summary>
    public bool crystal = false;
    public int level;
    public List<BaseItem> cloudInventory = new List<BaseItem>();

    public Animator characterMovement;
    /// <summary>
    /// Added directly to the agility-based initiative value.
    /// </summary>
    public float iniciativeModifier;

    /// <summary>
    /// Resources are rebound to this character by the health and mana getters whenever their owner
    /// reference differs.
    /// </summary>
    private Resource _health = new Resource();
    private Resource _mana = new Resource();

    public Strength strength = new Strength();
    public Agility agility = new Agility();
    public Intellect intellect = new Intellect();
    public Endurance endurance = new Endurance();
    public Luck luck = new Luck();

    public Defense defense = new Defense();

    public AirResist airResist = new AirResist();
    public FireResist fireResist = new FireResist();
    public NatureResist earthResist = new NatureResist();
    public VoidResist voidResist = new VoidResist();
    public WaterResist waterResist = new WaterResist();

    public Crit crit = new Crit();
    public Dodge dodge = new Dodge();

    /// <summary>
    /// Write-once identifier: the ID setter ignores assignments once it holds a non-zero value. The
    /// room getter matches characters to rooms by this value.
    /// </summary>
    private int _ID;

    private int _experience;

    /// <summary>
    /// _room is the current room, found lazily by ID; _originRoom falls back to the current room
    /// the first time it is read.
    /// </summary>
    private Room _room;
    private Room _originRoom;

    public AutoAttackSkill autoAttack;

    /// <summary>
    /// Equipment slots. Assign them through the properties below so item stats are added and
    /// removed and the save data is updated; writing the fields directly skips that bookkeeping.
    /// </summary>
    private EquipableItem _leftHand;
    private EquipableItem _rightHand;
    private EquipableItem _helmet;
    private EquipableItem _armor;
    private EquipableItem _gem;
    private EquipableItem _amulet;
    private EquipableItem _ringR;
    private EquipableItem _ringL;


    public string currentHeadModelName;
    public string currentBOdyModelName;
    /// <summary>
    /// Cached model transforms found by name on first access; NonSerialized keeps these scene
    /// references out of serialization.
    /// </summary>
    [NonSerialized] private Transform _leftHandModel;
    [NonSerialized] private Transform _rightHandModel;
    [NonSerialized] private Transform _shieldModel;
    [NonSerialized] private Transform _bowModel;
    [NonSerialized] private Transform _headModel;
    [NonSerialized] private Transform _bodyModel;
    [NonSerialized] private Transform _staffModel;

    /// <summary>
    /// Starts at level 1 with no experience, medium scale, default behavior and an auto-attack
    /// bound to this instance. Factory.SimpleBuild later switches entityType to PC for player
    /// types.
    /// </summary>
    public Character()
    {
        level = 1;
        _experience = 0;
        scale = Scale.Medium;

        behavior = new DefaultBehavior(this);

        autoAttack = new AutoAttackSkill(this);

        isDying = false;
        OffensiveAction = false;

        entityType = DynamicEntityType.NPC;

        cloudInventory = new List<BaseItem>();
    }

    public Transform nameplateAnchor
    {
        get
        {
            // The ?? operator caches the first search result; if no child named NameplateAnchor
            // exists the field stays null and the deep search runs again on the next access.
            return _nameplateAnchor ?? (_nameplateAnchor = gameObject.transform.FindDeepChildByName("NameplateAnchor"));
        }
    }
    public Direction faceDirection {
        get
        {
            // The rotation is read back from the chip only while the cache holds Direction.wrong:
            // 180 degrees maps to top, 0 to bot, 90 to left and 270 to right. Any other angle
            // leaves the cache at wrong and that value is returned.
            if (_faceDirection == Direction.wrong)
            {
                // Unity's Vector3 equality tolerates tiny floating-point differences, so a
                // rotation that is almost exactly one of the four angles still matches.
                if (chip.localEulerAngles == new Vector3(0, 180, 0))
                {
                    _faceDirection = Direction.top;
                }
                else if (chip.localEulerAngles == new Vector3(0, 0, 0))
                {
                    _faceDirection = Direction.bot;
                }
                else if (chip.localEulerAngles == new Vector3(0, 90, 0))
                {
                    _faceDirection = Direction.left;
                }
                else if (chip.localEulerAngles == new Vector3(0, 270, 0))
                {
                    _faceDirection = Direction.right;
                }
            }
            return _faceDirection;
        }
        // Rotates the chip to the angle matching the direction and turns its first child to 135
        // degrees for top and bot or 45 for left and right. A value other than the four directions
        // rotates nothing but is still cached.
        set
        {
            if (value == Direction.top)
            {
                chip.localEulerAngles = new Vector3(0, 180, 0);
                chip.GetChild(0).localEulerAngles = new Vector3(0, 135, 0);
                // Only non-player characters in combat with a bar turn the bar, to 45 degrees for
                // top and bot or 220 for left and right.
                if (!(this is Player) && inCombat && characterBar != null)
                    characterBar.transform.localEulerAngles = new Vector3(0, 45, 0);
            }
            else if (value == Direction.bot)
            {
                chip.localEulerAngles = new Vector3(0, 0, 0);
                chip.GetChild(0).localEulerAngles = new Vector3(0, 135, 0);
                if (!(this is Player) && inCombat && characterBar != null)
                    characterBar.transform.localEulerAngles = new Vector3(0, 45, 0);
            }
            else if (value == Direction.left)
            {
                chip.localEulerAngles = new Vector3(0, 90, 0);
                chip.GetChild(0).localEulerAngles = new Vector3(0, 45, 0);
                if (!(this is Player) && inCombat && characterBar != null)
                    characterBar.transform.localEulerAngles = new Vector3(0, 220, 0);
            }
            else if (value == Direction.right)
            {
                chip.localEulerAngles = new Vector3(0, 270, 0);
                chip.GetChild(0).localEulerAngles = new Vector3(0, 45, 0);
                if (!(this is Player) && inCombat && characterBar != null)
                    characterBar.transform.localEulerAngles = new Vector3(0, 220, 0);
            }
            // Caching the assigned value means the getter does not re-read the chip afterwards, so
            // later direct rotations of the chip are not reflected until the cache is set again.
            _faceDirection = value;
        }
    }

    public int agro
    {
        get { return _agro; }
        set { _agro = value; }
    }


    public Bag[] inventory
    {
        get { return _inventory; }
        set { _inventory = value; }
    }

    public Potion[] potions
    {
        get
        {
            // Two slots match the health and mana indices used when potions are picked up.
            if (_potions == null)
            {
                _potions = new Potion[2];
            } 
            return _potions;
        }
        set { _potions = value; }
    }

    public List<BuffEffect> buffs
    {
        get
        {
            if (_buffs == null)
            {
                _buffs = new List<BuffEffect>();
            }
            return _buffs;
        }
        set { _buffs = value; }
    }

    public void SetRotation(float yAxis)
    {
        if (nameplateAnchor != null)
        {
            // The anchor's yaw follows the given angle offset by 135 degrees with a fixed -45
            // degree tilt; for example, yAxis 90 gives a local rotation of (0, 225, -45).
            nameplateAnchor.localEulerAngles = new Vector3(0, yAxis + 135, -45);
        }
    }

    public GameObject[] GetTilesUnderCharacter
    {
        get
        {
            // Collects colliders within a sphere of radius gridSize around the movable object,
            // filtered by the given layer mask.
            Collider[] allHits = Physics.OverlapSphere(movable.transform.position, gridSize, 4352);
            // A list copy of the footprint coordinates allows Contains checks against each hit's
            // grid position.
            List<Vector2> characterGridCoordinates = new List<Vector2>(GetCharacterGridCoordinates);
            List<GameObject> tilesLocated = new List<GameObject>();
            for (int i = 0; i < allHits.Length; i++)
            {
                Vector2 tileCoordinate = MathHelper.TranslateVector(allHits[i].gameObject);
                if (characterGridCoordinates.Contains(tileCoordinate))
                {
                    tilesLocated.Add(allHits[i].gameObject);
                    // A footprint of gridSize by gridSize cells cannot match more tiles than that,
                    // so the scan stops at that count, for example 4 for a grid size of 2.
                    if (tilesLocated.Count == gridSize * gridSize)
                    {
                        break;
                    }
                }
            }
            return tilesLocated.ToArray();
        }
    }

    public int goldValue
    {
        // Gold lives in the shared save data rather than on the character, so every Character
        // instance reads and writes the same amount.
        get { return SaveManager.inst.initialSave.goldValue; }
        set
        {
            // Only increases are reported: in DungeonScene the gain is added to the player's
            // goldLooted, elsewhere it goes to the achievements controller. For example, going
            // from 100 to 130 reports 30, while spending gold just stores the lower value.
            if (value > SaveManager.inst.initialSave.goldValue)
            {
                if (SceneManager.GetActiveScene().name == "DungeonScene")
                {
                    Global.player.goldLooted += value - SaveManager.inst.initialSave.goldValue;
                }
                else
                {
                    AchievementsController.inst.GoldCollected(value - SaveManager.inst.initialSave.goldValue);
                }
            }
            SaveManager.inst.initialSave.goldValue = value;
        }
    }

    public NoninteractableEntity enitityUnderCharacter
    {
        get
        {
            if (_enitityUnderCharacter == null)
            {
                // Lazily reads the floor tile from the current room at the character's location;
                // this needs room and location to be valid at first access.
                _enitityUnderCharacter = room.floors[location];
            }
            return _enitityUnderCharacter;
        }
        set
        {
            // Assignments are ignored when the value is unchanged or when GetActionCount is 0.
            if (_enitityUnderCharacter != value && GetActionCount != 0)
            {
                _enitityUnderCharacter = value;
            }
        }
    }

    public Vector3 movableOriginPostion
    {
        get { return _movableOriginPostion; }
    }

    public Resource health
    {
        get
        {
            // The owner link is restored on each read, so a Resource assigned through the setter
            // or loaded from a save ends up pointing at this character.
            if (_health.character != this)
            {
                _health.character = this;
            }
            return _health;
        }
        set
        {
            _health = value;
        }
    }

    public Resource mana
    {
        get
        {
            if (_mana.character != this)
            {
                _mana.character = this;
            }
            return _mana;
        }
        set
        {
            _mana = value;
        }
    }

    public virtual float initiative
    {
        // Three quarters of current agility plus the modifier; for example, agility 10 with a
        // modifier of 2 gives 5 + 2.5 + 2 = 9.5.
        get { return agility.current / 2f + agility.current / 4f + iniciativeModifier; }
    }

    public int GetExperiencePercent()
    {
        // Progress through the current level as an integer percentage, built from the quadratic
        // thresholds of CurrentLevel and NextLevel. At level 11 the thresholds are 1000 and 1210,
        // so 1105 experience gives (105 / 210) * 100 = 50.
        float notNormalizedCurrent = (experience) - (CurrentLevel());
        float notNormalzedRange = (NextLevel()) - (CurrentLevel());
        int currentRelative = (int)((notNormalizedCurrent / notNormalzedRange) * 100);
        return currentRelative;
    }

    public int ID
    {
        get { return _ID; }
        set
        {
            // Only the first non-zero assignment sticks; assigning 0 leaves the ID open for a
            // later value.
            if (_ID == 0)
            {
                _ID = value;
            }
        }
    }

    public int experience
    {
        get { return _experience; }
        set
        {
            // prevExperience holds the change, new value minus old, not the old value; it is used
            // as the gain shown in the combat log.
            int prevExperience = value - _experience;
            _experience = value;
            if (this is Player)
            {
                // At level 100 the action bar receives the fixed value 100; below that it receives
                // the percentage divided by 100, a fraction between 0 and 1.
                if (level == 100)
                {
                    ActionBar.inst.ExperienceUpdate(100, this);
                }
                else
                {
                    ActionBar.inst.ExperienceUpdate(GetExperiencePercent() / 100.0f, this);
                    // Only positive gains are logged, so setting experience to a lower value or
                    // reloading it produces no combat log line.
                    if (CombatLog.inst != null && prevExperience > 0)
                    {
                        string message = ScriptLocalization.Get("experience gain");
                        message = string.Format(message, prevExperience);
                        CombatLog.inst.AddText(new CombatLogText(message, CombatLog.inst.levelupColor));
                    }
                }
            }
        }
    }

    public Room room
    {
        get
        {
            // When nothing is cached, the origin room is used as a fallback, then the dungeon's
            // rooms are searched for a character with the same ID. A match replaces the fallback
            // and is returned at once.
            if (_room == null)
            {
                if (_originRoom != null)
                {
                    _room = _originRoom;
                }
                if (Global.dungeonController != null)
                {
                    for (int i = 0; i < Global.dungeonController.rooms.Count; i++)
                    {
                        for (int j = 0;
                            j < Global.dungeonController.rooms[i].characters.Count;
                            j++)
                        {
                            if (Global.dungeonController.rooms[i].characters[j].ID == ID)
                            {
                                _room = Global.dungeonController.rooms[i];
                                return _room;
                            }
                        }
                    }
                }
            }
            return _room;
        }
        set { _room = value; }
    }

    public Room originRoom
    {
        get
        {
            // The room getter reads _originRoom only when it is non-null, so filling the origin
            // room from room here does not recurse.
            if (_originRoom == null)
            {
                _originRoom = room;
            }
            return _originRoom;
        }
        set
        {
            _originRoom = value;
        }
    }



    public bool hasDualWield
    {
        // True only for two different Weapon objects; a two-handed weapon stored in both slots is
        // the same object and fails the Equals check.
        get { return rightHand != null && leftHand != null && rightHand is Weapon && leftHand is Weapon && !rightHand.Equals(leftHand); }
    }

    public WeaponDamageType weaponDamageType
    {
        get
        {
            // The right hand is checked first and read as a Weapon; the left hand counts only if
            // it holds a Weapon. A shield alone in the left hand yields None.
            if (rightHand != null)
            {
                return ((Weapon)rightHand).damageType;
            }
            if (leftHand != null && leftHand is Weapon)
            {
                return ((Weapon)leftHand).damageType;
            }
            return WeaponDamageType.None;
        }
    }

    public ElementType weaponElementType
    {
        get
        {
            if (rightHand != null)
            {
                return ((Weapon)rightHand).elementType;
            }
            if (leftHand != null && leftHand is Weapon)
            {
                return ((Weapon)leftHand).elementType;
            }
            // Monsters without a weapon take their element from equipedItems; other characters
            // fall back to Physical.
            if (this is Monster && equipedItems != null)
            {
                return equipedItems.elementType;
            }
            return ElementType.Physical;
        }
    }

    public int freeItemSlots
    {
        get
        {
            if (inventory != null)
            {
                int count = 0;
                // Counts empty slots in the general bag only; gem slots are counted by
                // freeGemSlots.
                for (int i = 0; i < inventory[0].items.Length; i++)
                {
                    if (inventory[0].items[i].item == null)
                    {
                        count++;
                    }
                }
                return count;
            }
            return 0;
        }
    }

    public int freeGemSlots
    {
        get
        {
            if (inventory != null)
            {
                int count = 0;
                // Same count as freeItemSlots but over the gem bag at index 1.
                for (int i = 0; i < inventory[1].items.Length; i++)
                {
                    if (inventory[1].items[i].item == null)
                    {
                        count++;
                    }
                }
                return count;
            }
            return 0;
        }
    }

    public EquipableItem leftHand
    {
        get { return _leftHand; }
        set
        {
            // Stats of the outgoing left-hand item are removed unless it is a two-handed weapon,
            // whose stats belong to the right hand, and only if its durability is not zero, since
            // a broken item contributed nothing.
            if (_leftHand != null)
            {
                if (!(_leftHand is Weapon) || ((Weapon)_leftHand).handedness != 2)
                {
                    if (_leftHand.durability.current != 0)
                    {
                        _leftHand.RemoveStats(this);
                    }
                }
            }

            // A two-handed weapon already in the right hand is stored here without adding stats or
            // recalculating, so its stats are counted once, through rightHand. rightHand's setter
            // relies on this path when it copies a two-hander into the left slot.
            if (value is Weapon && ((Weapon)value).handedness == 2 && rightHand == value)
            {
                _leftHand = value as EquipableItem;
                if (SaveManager.inst.initialSave.GetPlayerData != null)
                {
                @SaveManager.inst.initialSave.GetPlayerData.leftHand = value;
                }
                return;
            }

            _leftHand = value;
        
            if (SaveManager.inst.initialSave.GetPlayerData != null)
            {
                @SaveManager.inst.initialSave.GetPlayerData.leftHand = value;
            }

            if (_leftHand != null)
            {
                // Only one-handed weapons and shields with durability left add stats from the left
                // hand.
                if ((_leftHand is Weapon && ((Weapon)_leftHand).handedness != 2) || _leftHand is Shield)
                {
                    if (_leftHand.durability.current != 0)
                    {
                        _leftHand.AddStats(this);
                        if (_leftHand.durability.current == 0)
                        {
                            if (_leftHand.durability.current != 0)
                            {
                                _leftHand.RemoveStats(this);
                            }
                        }
                    }
                }
            }
            // Runs on every left-hand assignment, including the removal of an item, so health and
            // mana maximums follow the new stats.
            RecalculateStats();
        }
    }

    public EquipableItem rightHand
    {
        get { return _rightHand; }
        set
        {
            // Stats are removed for the outgoing item and added for the incoming one only when its
            // durability is not zero; the recalculation of maximums follows only the add.
            if (_rightHand != null && _rightHand.durability.current != 0)
            {
                _rightHand.RemoveStats(this);
            }
            _rightHand = value;
            if (SaveManager.inst.initialSave.GetPlayerData != null)
            {
                @SaveManager.inst.initialSave.GetPlayerData.rightHand = value;
            }
            // _rightHand is set first so that leftHand's setter sees rightHand == value and takes
            // its early return. That clears the old left-hand item's stats and stores the
            // two-hander in both slots without counting it twice.
            if (_rightHand != null && _rightHand is Weapon && ((Weapon)_rightHand).handedness == 2 &&
                leftHand != value)
            {
                leftHand = value;
                if (SaveManager.inst.initialSave.GetPlayerData != null)
                {
                    @SaveManager.inst.initialSave.GetPlayerData.rightHand = value;
                }
            }
            if (_rightHand != null && _rightHand.durability.current != 0)
            {
                _rightHand.AddStats(this);
                RecalculateStats();
            }
        }
    }

    public EquipableItem helmet
    {
        get { return _helmet; }
        set
        {
            // Same pattern as the other slots: remove the old item's stats, store and mirror into
            // the player save, then add the new item's stats and recalculate when its durability
            // is not zero.
            if (_helmet != null && _helmet.durability.current != 0)
            {
                _helmet.RemoveStats(this);
            }
            _helmet = value;
            if (SaveManager.inst.initialSave.GetPlayerData != null)
            {
                @SaveManager.inst.initialSave.GetPlayerData.helmet = value;
            }
            if (_helmet != null && _helmet.durability.current != 0)
            {
                _helmet.AddStats(this);
                RecalculateStats();
            }
        }
    }

    public EquipableItem armor
    {
        get { return _armor; }
        set
        {
            if (_armor != null && _armor.durability.current != 0)
            {
                _armor.RemoveStats(this);
            }
            _armor = value;
            if (SaveManager.inst.initialSave.GetPlayerData != null)
            {
                @SaveManager.inst.initialSave.GetPlayerData.armor = value;
            }
            if (_armor != null && _armor.durability.current != 0)
            {
                _armor.AddStats(this);
                RecalculateStats();
            }
        }
    }

    public EquipableItem gem
    {
        get { return _gem; }
        set
        {
            if (_gem != null && _gem.durability.current != 0)
            {
                _gem.RemoveStats(this);
            }
            _gem = value;
            if (SaveManager.inst.initialSave.GetPlayerData != null)
            {
                @SaveManager.inst.initialSave.GetPlayerData.gem = value;
            }
            if (_gem != null && _gem.durability.current != 0)
            {
                // The gem's stats and the action bar refresh are applied only when the inventory's
                // gem tab exists; the health and mana recalculation runs either way.
                if (Inventory.inst.gemTab != null)
                {
                    _gem.AddStats(this);
                    ActionBar.inst.UpdateEffects();
                }
                RecalculateStats();
            }
        }
    }

    public EquipableItem amulet
    {
        get { return _amulet; }
        set
        {
            if (_amulet != null && _amulet.durability.current != 0)
            {
                _amulet.RemoveStats(this);
            }
            _amulet = value;
            if (SaveManager.inst.initialSave.GetPlayerData != null)
            {
                @SaveManager.inst.initialSave.GetPlayerData.amulet = value;
            }
            if (_amulet != null && _amulet.durability.current != 0)
            {
                _amulet.AddStats(this);
                RecalculateStats();
            }
        }
    }

    public EquipableItem ringR
    {
        get { return _ringR; }
        set
        {
            if (_ringR != null && _ringR.durability.current != 0)
            {
                _ringR.RemoveStats(this);
            }
            _ringR = value;
            if (SaveManager.inst.initialSave.GetPlayerData != null)
            {
                @SaveManager.inst.initialSave.GetPlayerData.ringR = value;
            }
            if (_ringR != null && _ringR.durability.current != 0)
            {
                _ringR.AddStats(this);
                RecalculateStats();
            }
        }
    }

    public EquipableItem ringL
    {
        get { return _ringL; }
        set
        {
            if (_ringL != null && _ringL.durability.current != 0)
            {
                _ringL.RemoveStats(this);
            }
            _ringL = value;
            if (SaveManager.inst.initialSave.GetPlayerData != null)
            {
                @SaveManager.inst.initialSave.GetPlayerData.ringL = value;
            }
            if (_ringL != null && _ringL.durability.current != 0)
            {
                _ringL.AddStats(this);
                RecalculateStats();
            }
        }

    }

    public Transform leftHandModel
    {
        get
        {
            // Scans every child transform for the exact name LeftHand and caches the first match.
            // If none exists the result stays null and the scan repeats on the next access. The
            // model getters below follow the same pattern with their own names.
            if (_leftHandModel == null)
            {
                var transforms = gameObject.GetComponentsInChildren<Transform>();
                for (int i = 0; i < transforms.Length; i++)
                {
                    if (transforms[i].transform.name == "LeftHand")
                    {
                        _leftHandModel = transforms[i];
                        break;
                    }
                }
            }
            return _leftHandModel;
        }
    }

    public Transform rightHandModel
    {
        get
        {
            if (_rightHandModel == null)
            {
                var transforms = gameObject.GetComponentsInChildren<Transform>();
                for (int i = 0; i < transforms.Length; i++)
                {
                    if (transforms[i].transform.name == "RightHand")
                    {
                        _rightHandModel = transforms[i];
                        break;
                    }
                }
            }
            return _rightHandModel;
        }
    }

    public Transform staffModel
    {
        get
        {
            if (_staffModel == null)
            {
                var transforms = gameObject.GetComponentsInChildren<Transform>();
                for (int i = 0; i < transforms.Length; i++)
                {
                    if (transforms[i].transform.name == "Staff")
                    {
                        _staffModel = transforms[i];
                        break;
                    }
                }
            }
            return _staffModel;
        }
    }

    public Transform shieldModel
    {
        get
        {
            if (_shieldModel == null)
            {
                var transforms = gameObject.GetComponentsInChildren<Transform>();
                for (int i = 0; i < transforms.Length; i++)
                {
                    if (transforms[i].transform.name == "Shield")
                    {
                        _shieldModel = transforms[i];
                        break;
                    }
                }
            }
            return _shieldModel;
        }
    }

    public Transform bowModel
    {
        get
        {
            if (_bowModel == null)
            {
                var transforms = gameObject.GetComponentsInChildren<Transform>();
                for (int i = 0; i < transforms.Length; i++)
                {
                    if (transforms[i].transform.name == "Bow")
                    {
                        _bowModel = transforms[i];
                        break;
                    }
                }
            }
            return _bowModel;
        }
    }

    public Transform headModel
    {
        get
        {
            if (_headModel == null)
            {
                var transforms = gameObject.GetComponentsInChildren<Transform>();
                for (int i = 0; i < transforms.Length; i++)
                {
                    // The head and body lookups search for PlayerHead and PlayerBody, which the
                    // model getters use to find the swappable head and body parts.
                    if (transforms[i].transform.name == "PlayerHead")
                    {
                        _headModel = transforms[i];
                        break;
                    }
                }
            }
            return _headModel;
        }
    }

    public Transform bodyModel
    {
        get
        {
            if (_bodyModel == null)
            {
                var transforms = gameObject.GetComponentsInChildren<Transform>();
                for (int i = 0; i < transforms.Length; i++)
                {
                    if (transforms[i].transform.name == "PlayerBody")
                    {
                        _bodyModel = transforms[i];
                        break;
                    }
                }
            }
            return _bodyModel;
        }
    }

    public Vector2[] GetProbableGridCoordinates(Vector2 coordinates)
    {
        // A one-cell character occupies only the given cell.
        if (gridSize == 1)
        {
            return new Vector2[] { coordinates};
        }
        List<Vector2> list = new List<Vector2>();
        int i = 0;
        int j = 0;
        // Builds a gridSize by gridSize block with the given cell as its highest x and y corner;
        // for gridSize 2 at (5, 7) the result is (5,7), (5,6), (4,7), (4,6). The do-while form
        // adds at least the given cell even when gridSize is 0.
        do
        {
            j = 0;
            do
            {
                list.Add(new Vector2(coordinates.x - i, coordinates.y - j));
                j += 1;
            }
            while (j < gridSize);
            i += 1;
        }
        while (i < gridSize);
        return list.ToArray();
    }

    /// <summary>
    /// Minimum hit for the given damage type: attribute damage from GetDamageOfWeaponType plus the
    /// minDamage of each active weapon whose damageType equals the request. A crit can double the
    /// total, and damageModifier is then added for Melee or None requests.
    /// </summary>
    public int GetMinDamage(WeaponDamageType damageType = WeaponDamageType.None, bool isPlayer = false, bool dontGetDamageByWeaponType = false, bool withCrit = false)
    {
        int damageByWeaponType = 0;
        int weaponDamage = 0;
        // Dual wielding is tested on Global.player, then both of this character's hands are cast
        // to Weapon, each adding its minimum only when its type matches the request.
        if (isPlayer && Global.player.hasDualWield)
        {

            if (((Weapon) rightHand).damageType == damageType)
            {
                weaponDamage += ((Weapon) rightHand).minDamage;
            }

            if (((Weapon) leftHand).damageType == damageType)
            {
                weaponDamage += ((Weapon) leftHand).minDamage;
            }

            // When dontGetDamageByWeaponType is true, attribute damage is computed for the
            // requested type rather than the equipped weapon's own type.
            if (dontGetDamageByWeaponType)
            {
                damageByWeaponType = GetDamageOfWeaponType(damageType, isPlayer);
            }
            else
            {
                damageByWeaponType = GetDamageOfWeaponType(((Weapon) rightHand).damageType, isPlayer);
            }
           
        }
        else
        {
            // Both slots holding the same object means a two-handed weapon. The right hand
            // supplies damage and the left adds only when it is one-handed, so a two-hander is
            // counted once.
            if (rightHand != null && leftHand != null && rightHand == leftHand)
            {
                if (rightHand != null && rightHand is Weapon && !rightHand.isDisabled && !rightHand.isDisarmed)
                {
                    if (((Weapon)rightHand).damageType == damageType)
                    {
                        weaponDamage += ((Weapon)rightHand).minDamage;
                    }

                    if (dontGetDamageByWeaponType)
                    {
                        damageByWeaponType = GetDamageOfWeaponType(damageType, isPlayer);
                    }
                    else
                    {
                        damageByWeaponType = GetDamageOfWeaponType(((Weapon)rightHand).damageType, isPlayer);
                    }
                }
                if (leftHand != null && leftHand is Weapon && !leftHand.isDisabled && !leftHand.isDisarmed && ((Weapon)leftHand).handedness == 1)
                {
                    if (((Weapon)leftHand).damageType == damageType)
                    {
                        weaponDamage += ((Weapon)leftHand).minDamage;
                    }

                    // The left hand supplies attribute damage only when the right hand has not
                    // already set it.
                    if (damageByWeaponType == 0)
                    {
                        if (dontGetDamageByWeaponType)
                        {
                            damageByWeaponType = GetDamageOfWeaponType(damageType, isPlayer);
                        }
                        else
                        {
                            damageByWeaponType = GetDamageOfWeaponType(((Weapon)leftHand).damageType, isPlayer);
                        }
                    }
                }
            }
            else if (rightHand != null && rightHand is Weapon && !rightHand.isDisabled && !rightHand.isDisarmed)
            {
                if (((Weapon)rightHand).damageType == damageType)
                {
                    weaponDamage += ((Weapon)rightHand).minDamage;
                }

                if (dontGetDamageByWeaponType)
                {
                    damageByWeaponType = GetDamageOfWeaponType(damageType, isPlayer);
                }
                else
                {
                    damageByWeaponType = GetDamageOfWeaponType(((Weapon)rightHand).damageType, isPlayer);
                }
            }
            else if (leftHand != null && leftHand is Weapon && !leftHand.isDisabled && !leftHand.isDisarmed)
            {
                if (((Weapon)leftHand).damageType == damageType)
                {
                    weaponDamage += ((Weapon)leftHand).minDamage;
                }

                if (dontGetDamageByWeaponType)
                {
                    damageByWeaponType = GetDamageOfWeaponType(damageType, isPlayer);
                }
                else
                {
                    damageByWeaponType = GetDamageOfWeaponType(((Weapon)leftHand).damageType, isPlayer);
                }
            }
            // If no active weapon produced attribute damage, it is taken from the requested type.
            // With no type requested, Melee is used, which gives strength plus agility melee
            // damage for an unarmed character.
            if (damageByWeaponType == 0 && damageType != WeaponDamageType.None)
            {
                damageByWeaponType = GetDamageOfWeaponType(damageType, isPlayer);
            }
            else if (damageByWeaponType == 0)
            {
                damageByWeaponType = GetDamageOfWeaponType(WeaponDamageType.Melee);
            }
        }

        damageByWeaponType += weaponDamage;

        // The crit roll is drawn on every call but doubles the total only when withCrit is true
        // and the roll is at most the crit chance; for example, 25 percent crit with a roll of
        // 17.3 turns 40 into 80.
        float chanceOfCrit = GetCrit();

        var randomDamageValue = Random.Range(0f, 100f);

        if (withCrit && chanceOfCrit >= randomDamageValue)
        {
            damageByWeaponType *= 2;
        }

        // Added after doubling, so with a modifier of 5 a critical 80 becomes 85, not 90.
        if (damageType == WeaponDamageType.Melee || damageType == WeaponDamageType.None)
        {
            damageByWeaponType += damageModifier;
        }


        return damageByWeaponType;
    }

    /// <summary>
    /// Maximum hit, built the same way as GetMinDamage from maxDamage values. There is no isPlayer
    /// parameter, so the dual-wield branch depends only on Global.player's hands and attribute
    /// damage uses the default isPlayer value.
    /// </summary>
    public int GetMaxDamage(WeaponDamageType damageType = WeaponDamageType.None, bool dontGetDamageByWeaponType = false, bool withCrit = false)
    {
        int damageByWeaponType = 0;
        int weaponDamage = 0;
        if (Global.player.hasDualWield)
        {

            if (((Weapon) rightHand).damageType == damageType)
            {
                weaponDamage += ((Weapon) rightHand).maxDamage;
            }

            if (((Weapon) leftHand).damageType == damageType)
            {
                weaponDamage += ((Weapon) leftHand).maxDamage;
            }

            if (dontGetDamageByWeaponType)
            {
                damageByWeaponType = GetDamageOfWeaponType(damageType);
            }
            else
            {
                damageByWeaponType = GetDamageOfWeaponType(((Weapon) rightHand).damageType);
            }

        }
        else
        {
            if (rightHand != null && leftHand != null && rightHand == leftHand)
            {
                if (rightHand != null && rightHand is Weapon && !rightHand.isDisabled && !rightHand.isDisarmed)
                {
                    if (((Weapon)rightHand).damageType == damageType)
                    {
                        weaponDamage += ((Weapon)rightHand).maxDamage;
                    }

                    if (dontGetDamageByWeaponType)
                    {
                        damageByWeaponType = GetDamageOfWeaponType(damageType);
                    }
                    else
                    {
                        damageByWeaponType = GetDamageOfWeaponType(((Weapon)rightHand).damageType);
                    }
                }
                if (leftHand != null && leftHand is Weapon && !leftHand.isDisabled && !leftHand.isDisarmed && ((Weapon)leftHand).handedness == 1)
                {
                    if (((Weapon)leftHand).damageType == damageType)
                    {
                        weaponDamage += ((Weapon)leftHand).maxDamage;
                    }

                    if (damageByWeaponType == 0)
                    {
                        if (dontGetDamageByWeaponType)
                        {
                            damageByWeaponType = GetDamageOfWeaponType(damageType);
                        }
                        else
                        {
                            damageByWeaponType = GetDamageOfWeaponType(((Weapon)leftHand).damageType);
                        }
                    }
                }
            }
            else if (rightHand != null && rightHand is Weapon && !rightHand.isDisabled && !rightHand.isDisarmed)
            {
                if (((Weapon)rightHand).damageType == damageType)
                {
                    weaponDamage += ((Weapon)rightHand).maxDamage;
                }

                if (dontGetDamageByWeaponType)
                {
                    damageByWeaponType = GetDamageOfWeaponType(damageType);
                }
                else
                {
                    damageByWeaponType = GetDamageOfWeaponType(((Weapon)rightHand).damageType);
                }
            }
            else if (leftHand != null && leftHand is Weapon && !leftHand.isDisabled && !leftHand.isDisarmed)
            {
                if (((Weapon)leftHand).damageType == damageType)
                {
                    weaponDamage += ((Weapon)leftHand).maxDamage;
                }

                if (dontGetDamageByWeaponType)
                {
                    damageByWeaponType = GetDamageOfWeaponType(damageType);
                }
                else
                {
                    damageByWeaponType = GetDamageOfWeaponType(((Weapon)leftHand).damageType);
                }
            }
            if (damageByWeaponType == 0 && damageType != WeaponDamageType.None)
            {
                damageByWeaponType = GetDamageOfWeaponType(damageType);
            }
            else if (damageByWeaponType == 0)
            {
                damageByWeaponType = GetDamageOfWeaponType(WeaponDamageType.Melee);
            }
        }

        damageByWeaponType += weaponDamage;

        float chanceOfCrit = GetCrit();

        var randomDamageValue = Random.Range(0f, 100f);

        if (withCrit && chanceOfCrit >= randomDamageValue)
        {
            damageByWeaponType *= 2;
        }

        if (damageType == WeaponDamageType.Melee || damageType == WeaponDamageType.None)
        {
            damageByWeaponType += damageModifier;
        }

        return damageByWeaponType;
    }

    public virtual DamageData GetDamage(WeaponDamageType type = WeaponDamageType.None, bool isPlayer = false)
    {
        // Starts as physical damage with an empty skill name and records this character as the
        // source.
        DamageData data = new DamageData(ElementType.Physical, string.Empty, true);
        data.sourceCharacter = this;
        int result = 0;
        int minWeaponDamage = GetMinSkillDamage(type, isPlayer);
        int maxWeaponDamage = GetMaxSkillDamage(type);
        if (minWeaponDamage != maxWeaponDamage)
        {
            // Random.Range with int arguments excludes the upper bound, hence the +1; min 10 and
            // max 14 rolls from 10 through 14.
            result = Random.Range(minWeaponDamage, maxWeaponDamage + 1);
        }
        else
        {
            result = minWeaponDamage;
        }

        data.damageValue = result;
       
        // The damageModifier bonus depends on the equipped weapon's type, not on the requested
        // type; for example, a roll of 12 with crystalBuffModifier 1.5 and modifier 3 gives 18 + 3
        // = 21.
        if (weaponDamageType == WeaponDamageType.Melee)
        {
            data.damageValue = (int)((result  * crystalBuffModifier))  + damageModifier;
        }
        else
        {
            data.damageValue = (int)(result * crystalBuffModifier);
        }

        return data;
    }

    public int GetDamageOfWeaponType(WeaponDamageType damageType, bool isPlayer = false) // returns damage value according to the weapon Type (melee, ranged, magical, bow, mace, etc)
    {
        // Types other than Ranged, Magical and Melee, including None, leave the value at 0, which
        // GetMinDamage and GetMaxDamage treat as a signal to fall back.
        int value = 0;
        if (damageType == WeaponDamageType.Ranged)
        {
            value = agility.GetRangedDamage(isPlayer);
        }
        else if (damageType == WeaponDamageType.Magical)
        {
            value = intellect.GetDamage(isPlayer);
        }
        else if (damageType == WeaponDamageType.Melee)
        {
            value = strength.GetDamage() + agility.GetMeleeDamage();
        }
        
        return value;
    }

    /// <summary>
    /// Skill damage floor: attribute damage for the requested type plus the minDamage of weapons of
    /// that exact type. Unlike GetMinDamage there is no crit roll, no damageModifier and no
    /// left-hand-only branch; GetDamage adds the modifier afterwards.
    /// </summary>
    public int GetMinSkillDamage(WeaponDamageType damageType, bool isPlayer = false)
    {
        int damageByWeaponType = 0;
        int weaponDamage = 0;
        if (damageType == WeaponDamageType.Ranged)
        {
            damageByWeaponType = agility.GetRangedDamage(isPlayer);
        }
        else if (damageType == WeaponDamageType.Magical)
        {
            damageByWeaponType = intellect.GetDamage(isPlayer);
        }
        else if (damageType == WeaponDamageType.Melee)
        {
            damageByWeaponType = strength.GetDamage() + agility.GetMeleeDamage();
        }

        // With two different weapons, each weapon adds its minimum only if its type matches the
        // request.
        if (hasDualWield)
        {
            if (((Weapon)rightHand).damageType == damageType)
            {
                weaponDamage += ((Weapon)rightHand).minDamage;
            }

            if (((Weapon)leftHand).damageType == damageType)
            {
                weaponDamage += ((Weapon)leftHand).minDamage;
            }
        } else if (rightHand != null && leftHand != null && rightHand == leftHand)
        {
            // For a two-hander held in both slots, damage counts only when its type matches; the
            // left-hand check requires handedness 1, so the two-hander is not added twice.
            if (rightHand is Weapon && ((Weapon)rightHand).damageType == damageType)
            {
                if (rightHand != null && rightHand is Weapon && !rightHand.isDisabled && !rightHand.isDisarmed)
                {
                    weaponDamage += ((Weapon)rightHand).minDamage;
                }
                if (leftHand != null && leftHand is Weapon && !leftHand.isDisabled && !leftHand.isDisarmed && ((Weapon)leftHand).handedness == 1)
                {
                    weaponDamage += ((Weapon)leftHand).minDamage;
                }
            }
        }
        else if (rightHand != null && rightHand is Weapon && !rightHand.isDisabled && !rightHand.isDisarmed && ((Weapon)rightHand).damageType == damageType)
        {
            // A single right-hand weapon counts only when it is active (not disabled or disarmed)
            // and its type matches.
            weaponDamage += ((Weapon)rightHand).minDamage;
        }

        return damageByWeaponType + weaponDamage;
    }

    /// <summary>
    /// Upper bound paired with GetMinSkillDamage for GetDamage's roll, using maxDamage with the
    /// same slot rules.
    /// </summary>
    public int GetMaxSkillDamage(WeaponDamageType damageType)
    {
        int damageByWeaponType = 0;
        int weaponDamage = 0;
        if (damageType == WeaponDamageType.Ranged)
        {
            damageByWeaponType = agility.GetRangedDamage();
        }
        else if (damageType == WeaponDamageType.Magical)
        {
            damageByWeaponType = intellect.GetDamage();
        }
        else if (damageType == WeaponDamageType.Melee)
        {
            damageByWeaponType = strength.GetDamage() + agility.GetMeleeDamage();
        }

        if (hasDualWield)
        {
            if (((Weapon)rightHand).damageType == damageType)
            {
                weaponDamage += ((Weapon)rightHand).maxDamage;
            }

            if (((Weapon)leftHand).damageType == damageType)
            {
                weaponDamage += ((Weapon)leftHand).maxDamage;
            }
        }
        else if (rightHand != null && leftHand != null && rightHand == leftHand)
        {
            if (rightHand is Weapon && ((Weapon)rightHand).damageType == damageType)
            {
                if (rightHand != null && rightHand is Weapon && !rightHand.isDisabled && !rightHand.isDisarmed)
                {
                    weaponDamage += ((Weapon)rightHand).maxDamage;
                }
                if (leftHand != null && leftHand is Weapon && !leftHand.isDisabled && !leftHand.isDisarmed && ((Weapon)leftHand).handedness == 1)
                {
                    weaponDamage += ((Weapon)leftHand).maxDamage;
                }
            }
        }
        else if (rightHand != null && rightHand is Weapon && !rightHand.isDisabled && !rightHand.isDisarmed && ((Weapon)rightHand).damageType == damageType)
        {
            weaponDamage += ((Weapon)rightHand).maxDamage;
        }

        return damageByWeaponType + weaponDamage;
    }

    /// <summary>
    /// The virtual getters let subclasses replace defense, crit and dodge; by default each
    /// delegates to its stat object with this character as context.
    /// </summary>
    public virtual float GetDefense()
    {
        return defense.GetResist(this);
    }

    public virtual float GetCrit()
    {
        return crit.GetCrit(this);
    }

    public virtual float GetDodge()
    {
        return dodge.GetDodge(this);
    }

    /// <summary>
    /// Air resistance in percent: the stat's value plus its modifier, plus intellect's resistance
    /// bonus for players only, clamped to the range -75 to 75.
    /// </summary>
    public virtual float GetAirResist()
    {
        float baseValue;
        if (this is Player)
        {
            baseValue = airResist.GetResist(this) + intellect.GetResistance() + airResist.modifier;
        }
        else
        {
            baseValue = airResist.GetResist(this) + airResist.modifier;
        }

        // Values outside the range snap to the nearer limit; for example, 60 + 20 + 5 = 85 returns
        // 75 and -90 returns -75. GetReductionPercent uses this result to scale damage.
        if (baseValue >= -75 && baseValue <= 75)
        {
            return baseValue;
        }

        return baseValue > 0 ? 75 : -75;
    }

    /// <summary>
    /// Nature resistance stored in earthResist, computed and clamped like air.
    /// </summary>
    public virtual float GetEarthResist()
    {
        float baseValue;
        if (this is Player)
        {
            baseValue = earthResist.GetResist(this) + intellect.GetResistance() + earthResist.modifier;
        }
        else
        {
            baseValue = earthResist.GetResist(this) + earthResist.modifier;
        }

        if (baseValue >= -75 && baseValue <= 75)
        {
            return baseValue;
        }

        return baseValue > 0 ? 75 : -75;
    }

    /// <summary>
    /// Fire resistance, computed and clamped like air.
    /// </summary>
    public virtual float GetFireResist()
    {
        float baseValue;
        if (this is Player)
        {
            baseValue = fireResist.GetResist(this) + intellect.GetResistance() + fireResist.modifier;
        }
        else
        {
            baseValue = fireResist.GetResist(this) + fireResist.modifier;
        }

        if (baseValue >= -75 && baseValue <= 75)
        {
            return baseValue;
        }

        return baseValue > 0 ? 75 : -75;
    }

    /// <summary>
    /// Void resistance, computed and clamped like air.
    /// </summary>
    public virtual float GetVoidResist()
    {
        float baseValue;
        if (this is Player)
        {
            baseValue = voidResist.GetResist(this) + intellect.GetResistance() + voidResist.modifier;
        }
        else
        {
            baseValue = voidResist.GetResist(this) + voidResist.modifier;
        }

        if (baseValue >= -75 && baseValue <= 75)
        {
            return baseValue;
        }

        return baseValue > 0 ? 75 : -75;
    }

    /// <summary>
    /// Water resistance, computed and clamped like air.
    /// </summary>
    public virtual float GetWaterResist()
    {
        float baseValue;
        if (this is Player)
        {
            baseValue = waterResist.GetResist(this) + intellect.GetResistance() + waterResist.modifier;
        }
        else
        {
            baseValue = waterResist.GetResist(this) + waterResist.modifier;
        }

        if (baseValue >= -75 && baseValue <= 75)
        {
            return baseValue;
        }

        return baseValue > 0 ? 75 : -75;
    }

    public BuffEffect GetBuff(int index)
    {
        // Out-of-range indexes return null instead of throwing.
        if (buffs == null || buffs.Count == 0 || buffs.Count < index + 1)
        {
            return null;
        }

        // A buff is returned only when its skill name differs from the previous entry, so
        // consecutive buffs from one skill show up once; with names [A, A, B], indexes 0, 1 and 2
        // give A, null and B.
        if (index == 0 || index != 0 && buffs[index].skillName != buffs[index - 1].skillName)
        {
            return buffs[index];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The stored buff is the object returned by Clone, reset to unapplied with a full duration and
    /// labelled with this character's name, so the caller's buff is not put in the list.
    /// </summary>
    private BuffEffect PrepareBuffEffect(BuffEffect effect)
    {
        BuffEffect newEffect = effect.Clone() as BuffEffect;
        newEffect.isApplayed = false;
        newEffect.duration = newEffect.intitialDuration;
        newEffect.targetName = name;
        return newEffect;
    }

    /// <summary>
    /// Adds one buff with no apply-chance roll. A matching stackable buff is extended, a matching
    /// non-stackable one with positive duration is refreshed, and otherwise a prepared clone is
    /// added and run at once.
    /// </summary>
    public void AddBuff(BuffEffect buff)
    {
        bool hasBuff = false;
        bool skillIsSame = false;
        // Presence is decided by BuffEffect.Equals, while the follow-up loops match on skill name
        // and effect value.
        for (int i = 0; i < buffs.Count; i++)
        {
            if (buffs[i].Equals(buff))
            {
                hasBuff = true;
                skillIsSame = true;
                break;
            }
        }

        // отнимать или прибавлять HP/MP влияющие скиллы
        if (buff.isStackable && buffs.Count > 0 && hasBuff)
        {
            // Stacking extends the time left: a stackable buff with 2 turns remaining and an
            // initial duration of 3 ends up at 5.
            for (int i = 0; i < buffs.Count; i++)
            {
                if (buff.skillName == buffs[i].skillName && buff.effectValue == buffs[i].effectValue && buffs[i].isStackable == true)
                {
                    buffs[i].duration += buff.intitialDuration;
                    break;
                }
            }
        }
        else if (!buff.isStackable && buffs.Count > 0 && skillIsSame && buff.intitialDuration > 0)
        {
            // A non-stackable repeat resets the time left to the initial duration instead of
            // extending it: 1 turn left with an initial 3 becomes 3.
            for (int i = 0; i < buffs.Count; i++)
            {
                if (buff.skillName == buffs[i].skillName && buff.effectValue == buffs[i].effectValue)
                {
                    buffs[i].duration = buff.intitialDuration;
                    break;
                }
            }
        }
        else
        {
            // Harmful buffs show their value as red floating text, except Riposte.
            if (buff.isHarmful && buff.skillName != "Riposte")
            {
                floatingText.AddMessage(this, buff.effectValue.ToString(), new Color(0.691f, 0.0f, 0.0f, 1.0f), true,
                    buff.elementType.ToString());
            }
           
            buffs.Add(PrepareBuffEffect(buff));

            // Running just the new buff applies its effect immediately; RunBuffEffects then adds
            // and removes one turn, so the duration ends where it started.
            RunBuffEffects(buffs[buffs.Count - 1]);
            RecalculateStats();
        }
        // The action bar and inventory refresh on every call, even when only a duration changed.
        ActionBar.inst.UpdateEffects();
        Inventory.inst.UpdateInventory(true);
    }

    /// <summary>
    /// Batch form of AddBuff used by AddDamage. Each buff first passes its own apply-chance roll,
    /// and recalculation and UI refresh happen once after the loop.
    /// </summary>
    public void AddBuffs(List<BuffEffect> buffList)
    {
        for (int i = 0; i < buffList.Count; i++)
        {
            bool hasBuff = false;
            bool skillIsSame = false;
            // An applyChance of 100 always applies; otherwise the buff applies when the chance is
            // at least a roll from 0 to 100, so a 30 percent buff fails on a roll of 42.
            if (buffList[i].applyChance == 100 || buffList[i].applyChance >= Random.Range(0f, 100f))
            {
                for (int j = 0; j < buffs.Count; j++)
                {
                    if (buffs[j].Equals(buffList[i]))
                    {
                        skillIsSame = true;
                        hasBuff = true;
                        break;
                    }
                }

                // отнимать или прибавлять НР/МР влияющие эффекты
                if (buffList[i].isStackable && buffs.Count > 0 && hasBuff)
                {
                    for (int j = 0; j < buffs.Count; j++)
                    {
                        if (buffList[i].skillName == buffs[j].skillName &&
                            buffList[i].effectValue == buffs[j].effectValue && buffs[j].isStackable == true)
                        {
                            buffs[j].duration += buffList[i].intitialDuration;
                            break;
                        }
                    }
                }
                else if (!buffList[i].isStackable && buffs.Count > 0 && skillIsSame && buffList[i].intitialDuration > 0)
                {
                    // Refreshes match on skill name and applyEffectName here, where AddBuff
                    // matches on effect value.
                    for (int j = 0; j < buffs.Count; j++)
                    {
                        if (buffList[i].skillName == buffs[j].skillName && buffList[i].applyEffectName == buffs[j].applyEffectName)
                        {
                            buffs[j].duration = buffList[i].intitialDuration;
                            break;
                        }
                    }

                }
                else
                {
                    buffs.Add(PrepareBuffEffect(buffList[i]));

                    // Food buffs are stored without being run, so RunBuffEffects later updates
                    // them instead of applying them.
                    if (buffs[buffs.Count - 1].effectSource != BuffEffectSource.Food)
                    {
                        // War Cry gets one extra turn: with an initial duration of 3 it goes to 4,
                        // the application step raises it to 5 and the decrement brings it back to
                        // 4.
                        if (buffs[buffs.Count - 1].skillName == "War Cry")
                        {
                            buffs[buffs.Count - 1].duration++;
                        }
                        RunBuffEffects(buffs[buffs.Count - 1]);
                    }
                }
            }
            else if (buffList[i].damageData.skillName != "Weapon strike")
            {
                // A failed roll marks the carrying damage as dodged, except for Weapon strike,
                // which later stops AddDamage from playing a hurt sound.
                buffList[i].damageData.isDodged = true;
            }
        }
        RecalculateStats();
        ActionBar.inst.UpdateEffects();
        Inventory.inst.UpdateInventory(true);
    }

    /// <summary>
    /// Only the maximums are reset, health from endurance and mana from intellect; the current
    /// values are left as they are.
    /// </summary>
    public void RecalculateStats()
    {
        health.max = endurance.GetHealth();
        mana.max = intellect.GetMana();
    }

    /// <summary>
    /// Advances buffs by one turn. With a buff argument only entries equal to it are processed;
    /// with null every buff is processed.
    /// </summary>
    public void RunBuffEffects(BuffEffect buff = null)
    {
        for (int i = 0; i < buffs.Count; i++)
        {
            if (buff == null || (buff != null && buffs[i].Equals(buff)))
            {
                // A new non-food buff is applied here and, if it has a duration, gets one extra
                // turn that the second pass takes back, so applying it costs no turn.
                if (!buffs[i].isApplayed && buffs[i].effectSource != BuffEffectSource.Food)
                {
                    buffs[i].OnApplyEffect(this);
                    if (buffs[i].intitialDuration > 0)
                    {
						buffs[i].duration++;
                    }
                }
                else if (buffs[i].duration > 0)
                {
                    // Already-applied buffs and food buffs with time left receive their per-turn
                    // update.
                    buffs[i].OnEffectUpdate(this);
                }
            }
        }

        // The second pass removes or decrements; RemoveAt(i--) steps the index back so the entry
        // that slides into the removed slot is not skipped.
        for (int i = 0; i < buffs.Count; i++)
        {
            if (buff == null || (buff != null && buffs[i].Equals(buff)))
            {
                // Ordinary buffs are removed when at most 1 turn is left, before reaching zero.
                // For example, a buff at 2 is decremented to 1 and removed on the next pass after
                // its last update.
                if (buffs[i].duration <= 1 && buffs[i].applyEffectName != "AddFreezing" && buffs[i].skillName != "Stomp" && buffs[i].applyEffectName != "MovementIncrease" && buffs[i].applyEffectName != "Immobilize" && buffs[i].applyEffectName != "Silence")
                {
                    buffs[i].OnEffectRemove(this);
                    buffs.RemoveAt(i--);
                    RecalculateStats();
                }
                else
                {
                    // Freezing, Stomp, MovementIncrease, Immobilize and Silence stay until their
                    // duration reaches 0, one pass longer than ordinary buffs.
                    if (buffs[i].duration <= 0 && (buffs[i].applyEffectName == "AddFreezing" || buffs[i].skillName == "Stomp" || buffs[i].applyEffectName == "MovementIncrease" || buffs[i].applyEffectName == "Immobilize" || buffs[i].applyEffectName == "Silence"))
                    {
                        buffs[i].OnEffectRemove(this);
                        buffs.RemoveAt(i--);
                        RecalculateStats();
                    }
                    else
                    {
                        buffs[i].duration--;
                    }
                }
            }
        }
        // After the passes, the nameplate, action bar and inventory views are refreshed to show
        // the changed buffs.
        if (nameplateController != null)
        {
            nameplateController.UpdateNameplate(this);
        }
        if (ActionBar.inst != null)
        {
            ActionBar.inst.UpdateEffects();
        }
        Inventory.inst.UpdateInventory(true);
    }

    /// <summary>
    /// Totals stack counts in the gem bag for consumables of the given element and grade.
    /// </summary>
    public int GemCount(ElementType element, int grade)
    {
        int ammount = 0;
        if (inventory != null && inventory[1].items != null)
        {
            for (int i = 0; i < inventory[1].items.Length; i++)
            {
                // IsSubclassOf excludes ConsumableItem itself, so only derived consumable types
                // are counted.
                if (inventory[1].items[i].item != null && inventory[1].items[i].item.GetType().IsSubclassOf(typeof(ConsumableItem)) && inventory[1].items[i].item.elementType == element && inventory[1].items[i].item.grade == grade)
                {
                    ammount += ((ConsumableItem)inventory[1].items[i].item).itemsInStack;
                }
            }
        }
        return ammount;
    }

    /// <summary>
    /// Places a looted or bought item. Gold, quest items and skill items are consumed immediately;
    /// consumables merge into stacks; identified equipment may be auto-equipped; otherwise the item
    /// goes into the first free bag slot, and sealed items can fall back to the shared stash. The
    /// result tells whether the item was fully placed.
    /// </summary>
    public bool AddItemToInventory(BaseItem item, bool autoEquipItemIfPossible = true, bool countToStatistics = true)
    {
        // Legendary equipment (quality 5) is counted before placement, so it is counted even if it
        // then does not fit.
        if (item is EquipableItem && item.qualitylevel == 5 && countToStatistics)
        {
            var scene = SceneManager.GetActiveScene();
            if (scene.name == "DungeonScene")
            {
                Global.player.legendaryItemsLooted++;
            }
            else
            {
                AchievementsController.inst.LegendaryItemLooted(1);
            }
        }
        

        // Gold goes through goldValue, so the looted or achievement totals are updated, and no
        // slot is used.
        if (item is Gold)
        {
            Global.uiSound.TradingSound();
            goldValue += ((Gold)item).itemValue;
            var value = string.Empty;
            if (((Gold)item).itemValue > 1)
            {
                value = " x" + ((Gold)item).itemValue;
            }
            var logText = new List<CombatLogText>();
            string text = ScriptLocalization.Get("You have received");
            text = String.Format(text, ExtensionMethods.SetColor(ScriptLocalization.Get("Gold"), Color.yellow, true) + value);
            logText.Add(new CombatLogText(text));
            CombatLog.inst.AddText(logText);
            return true;
        }

        // Quest items bypass the bags and the dungeon event is updated to reflect the new item.
        if (item is QuestItem)
        {
            AddQuestItem(item as QuestItem);
            Global.dungeonEvent.Update();
            return true;
        }

        if (item is SkillItem)
        {
            // GetCurrentLevelIndex is treated as 1-based here, so the list of level N is at index
            // N - 1.
            if (Global.gameLevels[Global.GetCurrentLevelIndex - 1].lootedSkills == null)
            {
                Global.gameLevels[Global.GetCurrentLevelIndex - 1].lootedSkills = new List<SkillItem>();
            }
            Global.gameLevels[Global.GetCurrentLevelIndex - 1].lootedSkills.Add(item as SkillItem);
            SkillBook.inst.LearnSkill((SkillItem)item, true);
            return true;
        }

        // Consumables first merge into equal stacks in either bag. Overflow stays in the passed
        // item and the search continues, and a full merge sets item to null so the later steps
        // skip it.
        if (item is ConsumableItem)
        {
            for (int i = 0; i < inventory.Length; i++)
            {
                for (int k = 0; k < inventory[i].items.Length; k++)
                {
                    ConsumableItem newItem, inventoryItem;
                    int diff;
                    if (inventory[i].items[k].item != null && inventory[i].items[k].item.Equals(item))
                    {
                        newItem = item as ConsumableItem;
                        inventoryItem = inventory[i].items[k].item as ConsumableItem;
                        inventoryItem.itemsInStack += newItem.itemsInStack;
                        // With maxStack 20, an existing 15 plus a new 8 gives 23; the slot is
                        // capped at 20 and the passed item keeps the remaining 3.
                        if (inventoryItem.itemsInStack > inventoryItem.maxStack)
                        {
                            diff = inventoryItem.itemsInStack - inventoryItem.maxStack;
                            newItem.itemsInStack = diff;
                            inventoryItem.itemsInStack = inventoryItem.maxStack;
                        }
                        else
                        {
                            EquipLog(item);
                            item = null;
                            Inventory.inst.UpdateInventory(true, true, true);
                            break;
                        }
                    }
                }
            }
        }

        // Gem stacks go to bag 1; everything else goes to bag 0.
        int invagionType = (item is ConsumableGem || item is LegacyGem) ? 1 : 0;


        // Auto-equip applies only to identified equipment whose itemLevel does not exceed the
        // character level, and only into empty slots.
        if (autoEquipItemIfPossible && item != null && item.itemLevel <= level && item is EquipableItem && ((EquipableItem)item).isIdentified)
        {
            bool itemAdded = false;
            if (armor == null && item is Armor)
            {
                armor = item as Armor;
                itemAdded = true;
            }
            else if (helmet == null && item is Helmet)
            {
                helmet = item as Helmet;
                itemAdded = true;
            }
            else if (gem == null && item is Gem)
            {
                gem = item as Gem;
                itemAdded = true;
            }
            else if (ringL == null && item is Ring)
            {
                // Rings fill the left ring slot first, then the right.
                ringL = item as Ring;
                itemAdded = true;
            }
            else if (ringR == null && item is Ring)
            {
                ringR = item as Ring;
                itemAdded = true;
            }
            else if (amulet == null && item is Amulet)
            {
                amulet = item as Amulet;
                itemAdded = true;
            }
            else if (item is Weapon)
            {
                if (leftHand == null || rightHand == null)
                {
                    Weapon weapon = item as Weapon;
                    // A one-handed weapon goes to the right hand when it is empty, otherwise to
                    // the left. A two-hander needs both hands empty, so one held with a shield in
                    // the left hand goes to the bag.
                    if (rightHand == null && (weapon.handedness == 1 || (weapon.handedness == 2 && leftHand == null)))
                    {
                        rightHand = item as Weapon;
                        itemAdded = true;
                    }
                    else if (leftHand == null && weapon.handedness == 1)
                    {
                        leftHand = item as Weapon;
                        itemAdded = true;
                    }
                }
            }
            else if (item is Shield)
            {
                // Shields go only to an empty left hand.
                if (leftHand == null)
                {
                    leftHand = item as Shield;
                    itemAdded = true;
                }
            }
            if (itemAdded)
            {
                var currentView = Inventory.inst.currentView;
                currentView.UpdateItems(this);
                EquipLog(item);
                return true;
            }
        }

        for (int i = 0; i < this.inventory[invagionType].items.Length; i++)
        {
            if (this.inventory[invagionType].items[i].item == null && item != null)
            {
                // The bag receives a clone, so later changes to the passed item do not reach the
                // stored one.
                this.inventory[invagionType].items[i].item = item.Clone();
                // Gem stacks add their full stack count to the looted-gem statistics, in the
                // dungeon or through achievements elsewhere.
                if (invagionType == 1 && countToStatistics)
                {
                    int dif;
                    if (item is ConsumableGem)
                    {
                        dif = ((ConsumableGem)item).itemsInStack;
                    }
                    else
                    {
                        dif = ((LegacyGem) item).itemsInStack;
                    }
                    
                    var scene = SceneManager.GetActiveScene();
                    if (scene.name == "DungeonScene")
                    {
                        Global.player.gemsLooted += dif;
                    }
                    else
                    {
                        AchievementsController.inst.GemsLooted(Global.player, dif);
                    }    
                }
                EquipLog(item);
                
                // Health potions bind to quick slot 0 and mana potions to slot 1, but only when
                // that button is empty; both the button and the player's potions then point at the
                // stored clone.
                if (item is Potion)
                {
                    int ix = -1;
                    if (((ConsumableItem)item).consumableType == BuffEffectType.Health)
                    {
                        ix = 0;
                    }
                    else if (((ConsumableItem)item).consumableType == BuffEffectType.Mana)
                    {
                        ix = 1;
                    }
                    if (ix != -1 && item != null)
                    {
                        if (ActionBar.inst.potionButtons[ix].potion == null)
                        {
                            ActionBar.inst.potionButtons[ix].potion = Global.player.potions[ix] = this.inventory[invagionType].items[i].item as Potion;
                        }
                    }
                }
                return true;
            }
        }

        // Sealed items that did not fit are placed in the first empty cell of an open stash tab;
        // the loop stops before the last tab.
        if (item is SealedItem)
        {
            for (int i = 0; i < SharedStash.inst.tabState.Length - 1; i++)
            {
                if (SharedStash.inst.tabState[i])
                {
                    for (int j = 0; j < SharedStash.inst.stashItems.Length; j++)
                    {
                        if (SharedStash.inst.savedItems[i, j] == null)
                        {
                            SharedStash.inst.savedItems[i, j] = item.Clone();
                            EquipLog(item);
                            return true;
                        }
                    }
                }
            }
        }
        
        // A null item here means it was fully merged into existing stacks, which counts as
        // success.
        if (item == null)
        {
            return true;
        }

        // False means the item was not placed; any merge overflow remains in the passed item.
        return false;
    }

    /// <summary>
    /// Variant without gold, quest or skill handling, auto-equip or stash fallback. itemOut returns
    /// what is left: null after a full merge, otherwise the item that was placed or that did not
    /// fit.
    /// </summary>
    public bool AddItemToFullInventory(BaseItem item, out BaseItem itemOut, bool autoEquipItemIfPossible = true, bool countToStatistics = true)
    {
        if (item is EquipableItem && item.qualitylevel == 5 && countToStatistics)
        {
            var scene = SceneManager.GetActiveScene();
            if (scene.name == "DungeonScene")
            {
                Global.player.legendaryItemsLooted++;
            }
            else
            {
                AchievementsController.inst.LegendaryItemLooted(1);
            }
        }

        if (item is ConsumableItem)
        {
            for (int i = 0; i < inventory.Length; i++)
            {
                for (int k = 0; k < inventory[i].items.Length; k++)
                {
                    ConsumableItem newItem, inventoryItem;
                    int diff;
                    if (inventory[i].items[k].item != null && inventory[i].items[k].item.Equals(item))
                    {
                        newItem = item as ConsumableItem;
                        inventoryItem = inventory[i].items[k].item as ConsumableItem;
                        inventoryItem.itemsInStack += newItem.itemsInStack;
                        if (inventoryItem.itemsInStack > inventoryItem.maxStack)
                        {
                            diff = inventoryItem.itemsInStack - inventoryItem.maxStack;
                            newItem.itemsInStack = diff;
                            inventoryItem.itemsInStack = inventoryItem.maxStack;
                        }
                        else
                        {
                            EquipLog(item);
                            item = null;
                            Inventory.inst.UpdateInventory(true, true, true);
                            break;
                        }
                    }
                }
            }
        }

        int invagionType = (item is ConsumableGem || item is LegacyGem) ? 1 : 0;

        for (int i = 0; i < this.inventory[invagionType].items.Length; i++)
        {
            if (this.inventory[invagionType].items[i].item == null && item != null)
            {
                this.inventory[invagionType].items[i].item = item.Clone();
                if (invagionType == 1 && countToStatistics)
                {
                    int dif;
                    if (item is ConsumableGem)
                    {
                        dif = ((ConsumableGem)item).itemsInStack;
                    }
                    else
                    {
                        dif = ((LegacyGem) item).itemsInStack;
                    }
                    
                    var scene = SceneManager.GetActiveScene();
                    if (scene.name == "DungeonScene")
                    {
                        Global.player.gemsLooted += dif;
                    }
                    else
                    {
                        AchievementsController.inst.GemsLooted(Global.player, dif);
                    }
                    
                }
                EquipLog(item);
                
                if (item is Potion)
                {
                    int ix = -1;
                    if (((ConsumableItem)item).consumableType == BuffEffectType.Health)
                    {
                        ix = 0;
                    }
                    else if (((ConsumableItem)item).consumableType == BuffEffectType.Mana)
                    {
                        ix = 1;
                    }
                    if (ix != -1 && item != null)
                    {
                        if (ActionBar.inst.potionButtons[ix].potion == null)
                        {
                            ActionBar.inst.potionButtons[ix].potion = Global.player.potions[ix] = this.inventory[invagionType].items[i].item as Potion;
                        }
                    }
                }
                // itemOut is the passed item, not the clone stored in the bag.
                itemOut = item;
                return true;
            }
        }

        if (item == null)
        {
            itemOut = item;
            return true;
        }
        itemOut = item;
        return false;
    }

    /// <summary>
    /// Writes a You have received line to the combat log, formatted by item category; the first
    /// matching category wins, and no log means no output.
    /// </summary>
    private void EquipLog(BaseItem item)
    {
        if (CombatLog.inst == null)
        {
            return;
        }

        var itemName = string.Empty;
        itemName = item.itemName;

        var logText = new List<CombatLogText>();
        // Unidentified equipment is shown as Unknown plus its localized type, coloured by quality;
        // qualitylevel is 1-based, hence the - 1 index.
        if ((item is Weapon || item is Armor || item is Helmet || item is Amulet || item is Ring || item is Shield) && !((EquipableItem)item).isIdentified)
        {
            string text = ScriptLocalization.Get("You have received");
            text = String.Format(text, ExtensionMethods.SetColor(ScriptLocalization.Get("Unknown") + " " + ScriptLocalization.Get(item.itemType.ToString()).UppercaseFirst(), Inventory.inst.qualityColors[((EquipableItem) item).qualitylevel - 1], true));
            logText.Add(new CombatLogText(text));
        }
        else if ((item is Weapon || item is Armor || item is Helmet || item is Amulet || item is Ring || item is Shield) && ((EquipableItem)item).isIdentified)
        {
            string text = ScriptLocalization.Get("You have received");
            text = String.Format(text, ExtensionMethods.SetColor(itemName, Inventory.inst.qualityColors[((EquipableItem) item).qualitylevel - 1], true));
            logText.Add(new CombatLogText(text));
        }
        else if (item is Gem || item is ConsumableGem)
        {
            // Gems are coloured by element, and consumable gem stacks above 1 append their count,
            // such as x3.
            string text = ScriptLocalization.Get("You have received");
            var count = string.Empty;
            if (item is ConsumableGem && ((ConsumableItem)item).itemsInStack > 1)
            {
                count = " x" + ((ConsumableItem)item).itemsInStack;
            }
            text = String.Format(text, ExtensionMethods.SetColor(itemName, CombatLog.inst.GetElementColor(item.elementType)) + count);
            logText.Add(new CombatLogText(text));
        }
        else if (item.itemType == ItemType.other || item is Gold)
        {
            string text = ScriptLocalization.Get("You have received");
            text = String.Format(text, ExtensionMethods.SetColor(itemName, Color.yellow, true));
            logText.Add(new CombatLogText(text));
        }
        else if (item is ConsumableItem || item is Book)
        {
            string text = ScriptLocalization.Get("You have received");
            var count = string.Empty;
            if (item is ConsumableItem && ((ConsumableItem)item).itemsInStack > 1)
            {
                count = " x" + ((ConsumableItem)item).itemsInStack;
            }
            text = String.Format(text, itemName + count);
            logText.Add(new CombatLogText(text));
        }
        else if (item is SealedItem)
        {
            string text = ScriptLocalization.Get("You have received");
            text = String.Format(text, itemName);
            logText.Add(new CombatLogText(text));
        }
        // An item that matches no category still adds an empty list to the log.
        CombatLog.inst.AddText(logText);
    }

    /// <summary>
    /// Clears the first equal slot in each bag; break leaves only the inner loop, so the same item
    /// can be cleared once per bag.
    /// </summary>
    public void RemoveItemFromInventory(BaseItem item)
    {
        for (int i = 0; i < inventory.Length; i++)
        {
            for (int j = 0; j < inventory[i].items.Length; j++)
            {
                // An emptied consumable also requires the slot's stack to be zero, so the emptied
                // stack is removed rather than another equal stack that still has items.
                if (item is ConsumableItem && ((ConsumableItem)item).itemsInStack == 0)
                {
                    if (inventory[i].items[j].item != null && inventory[i].items[j].item.Equals(item) && ((ConsumableItem)inventory[i].items[j].item).itemsInStack == ((ConsumableItem)item).itemsInStack)
                    {
                        inventory[i].items[j].item = null;
                        break;
                    }
                }
                else if (inventory[i].items[j].item != null && inventory[i].items[j].item.Equals(item))
                {
                    inventory[i].items[j].item = null;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Takes count units of type T with the given element and grade across stacks in slot order.
    /// itemsLeft reports how many could not be removed.
    /// </summary>
    public void RemoveConsumableFromInventory<T>(ElementType element, int grade, int count, out int itemsLeft) where T : ConsumableItem
    {
        if (count > 0)
        {
            for (int i = 0; i < inventory.Length; i++)
            {
                for (int j = 0; j < inventory[i].items.Length; j++)
                {
                    if (count > 0 && inventory[i].items[j].item != null && inventory[i].items[j].item is T && inventory[i].items[j].item.elementType == element && inventory[i].items[j].item.grade == grade)
                    {
                        // For example, removing 7 from stacks of 5 and 10 clears the first stack,
                        // leaving 2 to take, and the second drops to 8 with itemsLeft 0.
                        if (((ConsumableItem) inventory[i].items[j].item).itemsInStack <= count)
                        {
                            int itemInStack = ((ConsumableItem)inventory[i].items[j].item).itemsInStack;
                            ((ConsumableItem)inventory[i].items[j].item).itemsInStack -= count;
                            if (((ConsumableItem)inventory[i].items[j].item).itemsInStack <= 0)
                            {
                                inventory[i].items[j].item = null;
                            }
                            // The remainder is reduced by the stack's original size, saved before
                            // the subtraction.
                            count -= itemInStack;
                        }
                        else
                        {
                            ((ConsumableItem)inventory[i].items[j].item).itemsInStack -= count;
                            count = 0;
                        }
                        if (count == 0)
                        {
                            itemsLeft = 0;
                            return;
                        }
                    }
                } 
            }
        }
        // Reached when count was not positive, in which case it is returned unchanged, or when
        // stock ran out before count reached zero.
        itemsLeft = count;
    }

    /// <summary>
    /// Uses one unit; when the stack reaches zero, RemoveItemFromInventory's zero-stack branch
    /// finds and clears this slot.
    /// </summary>
    public void RemoveConsumableFromInventory(ConsumableItem item)
    {
        item.itemsInStack--;
        if (item.itemsInStack == 0)
        {
            RemoveItemFromInventory(item);
        }
    }

    /// <summary>
    /// Owned means present in a bag or currently held by the mouse as the second element of
    /// DragableObject's data. Items without an icon name are treated as absent.
    /// </summary>
    public bool CheckItemInInventory(BaseItem item)
    {
        if (item == null || item.iconName == null)
        {
            return false;
        }
        for (int i = 0; i < inventory.Length; i++)
        {
            for (int j = 0; j < inventory[i].items.Length; j++)
            {
                if (inventory[i].items[j].item != null && inventory[i].items[j].item.Equals(item))
                {
                    return true;
                }
            }
        }

        if (DragableObject.inst.data != null && DragableObject.inst.data.Length > 1)
        {
            BaseItem itemOnMouse = DragableObject.inst.data[1] as BaseItem;
            if (itemOnMouse != null && itemOnMouse.Equals(item))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Type-based check with the same bag and mouse search.
    /// </summary>
    public bool CheckItemInInventory(ItemType item)
    {
        for (int i = 0; i < inventory.Length; i++)
        {
            for (int j = 0; j < inventory[i].items.Length; j++)
            {
                if (inventory[i].items[j].item != null && inventory[i].items[j].item.itemType == item)
                {
                    return true;
                }
            }
        }

        if (DragableObject.inst.data != null && DragableObject.inst.data.Length > 1)
        {
            BaseItem itemOnMouse = DragableObject.inst.data[1] as BaseItem;
            if (itemOnMouse != null && itemOnMouse.itemType == item)
            {
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Matches by item type, then compares potion effects pairwise by index and reports true on the
    /// first equal effect type.
    /// </summary>
    public bool CheckPotionInInventory(BaseItem item)
    {
        for (int i = 0; i < inventory.Length; i++)
        {
            for (int j = 0; j < inventory[i].items.Length; j++)
            {
                if (inventory[i].items[j].item != null && inventory[i].items[j].item.itemType == item.itemType)
                {
                    for (int k = 0; k < ((Potion)item).effects.Count; k++)
                    {
                        if (((Potion)item).effects[k].type == ((Potion)inventory[i].items[j].item).effects[k].type)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        
        return false;
    }

    /// <summary>
    /// Resolves an incoming hit in order: reflection, deflection, dodge, resistance, Thorn Defense,
    /// gem bonus, positional bonus and damage-taken scaling. It then applies the effects as buffs,
    /// and the returned data carries isDodged so the caller knows whether the hit landed here.
    /// </summary>
    public virtual DamageData AddDamage(DamageData damageData)
    {
        // Reset so data reused from an earlier hit starts as not dodged.
        damageData.isDodged = false;
            DamageData reducedData = null;
            // Reflection, dodge and resistance apply only to harmful data; beneficial data goes
            // straight to the later steps.
            if (damageData.isHarmful)
            {
                float dodgeChance = Random.Range(0f, 100f);
                float characterDodge = GetDodge();
                var reflectAbilityChance = Random.Range(0f, 100f);
                // One roll serves both reflect checks. Spell reflection needs the roll within
                // reflectChance plus the deflect chance, a charge left and a named skill other
                // than Auto Attack. For example, with 20 and 10 a roll of 25 reflects the spell.
                if (reflectAbilityChance <= reflectChance + deflectEnemyAttackAbilityChance && reflectCount > 0 && damageData.isHarmful && damageData.skillName != "Auto Attack" && damageData.skillName != string.Empty)
                {
					Debug.Log("Skill reflect");
                    // Reflect spell
                    if (damageData.skill == null)
                    {
                        // Missing skill and source are filled in from the first effect's skill
                        // before the data is sent back.
                        damageData.skill = damageData.effects[0].skill;
                    }

                    if (damageData.sourceCharacter == null)
                    {
                        damageData.sourceCharacter = damageData.effects[0].skill.sourceCharacter;
                    }

                    // The skill is cloned before reflection so that it can be put back on the data
                    // after the reflected hit has been resolved.
                    var cloneData = damageData.skill.Clone();

                    if (damageData.skill.sourceCharacter != null)
                    {
                        var globalSkill = SkillBook.inst.GetSkill("Magic Shield");  
                        // A maxed gold Magic Shield sets the reflected skill's level to the
                        // shield's level.
                        if (globalSkill.maxLevel && globalSkill.isGoldSkill)
                        {
                            damageData.skill.level = globalSkill.level;
                        } 
                        // The same data is passed to the source's AddDamage, so the source
                        // resolves it with its own reflect, dodge and resistance checks.
                        damageData.sourceCharacter.AddDamage(damageData);
                        damageData.skill = cloneData;
                        string reflectText = ScriptLocalization.Get("Reflect skill");
                        var youName = ScriptLocalization.Get("you");
                        // In English the possessive is built by appending r to you or s to the
                        // character name; other languages use the bare name.
                        string targetName = this == Global.player ? ExtensionMethods.SetColor(LocalizationManager.CurrentLanguage == "English (United States)" ? youName.UppercaseFirst() + "r" : youName.UppercaseFirst(), CombatLog.inst.casterColor) : ExtensionMethods.SetColor(LocalizationManager.CurrentLanguage == "English (United States)" ? ScriptLocalization.Get(name) + "s" : ScriptLocalization.Get(name), CombatLog.inst.attackerColor);
                        string casterName = damageData.sourceCharacter == Global.player ? ExtensionMethods.SetColor(youName, CombatLog.inst.casterColor) : ExtensionMethods.SetColor(ScriptLocalization.Get(damageData.sourceCharacter.name), CombatLog.inst.attackerColor);
                        string skillName = ExtensionMethods.SetColor(ScriptLocalization.Get(SkillBook.inst.GetSkill("Magic Shield").name), CombatLog.inst.skillNameColor);
                        string enemySkillName = ExtensionMethods.SetColor(ScriptLocalization.Get(damageData.skillName), CombatLog.inst.skillNameColor);

                        reflectText = string.Format(reflectText, targetName, skillName, casterName, enemySkillName);

                        CombatLog.inst.AddText(new CombatLogText(reflectText));
                        reflected = true;
                        // Killing the caster with its own reflected spell counts toward the
                        // player's reflection statistic.
                        if (this == Global.player && damageData.skill.sourceCharacter.health.current <= 0)
                        {
                            Global.player.defeatedEnemyBySpellReflection++;
                        }
                        // Marked dodged so the reflected hit is treated as not landing on this
                        // character.
                        damageData.isDodged = true;
                        reflectCount--;
                        // With no charges left, the AddReflectSpell buff is set to duration 0 so
                        // that RunBuffEffects removes it.
                        if (reflectCount <= 0)
                        {
                            for (int i = 0; i < buffs.Count; i++)
                            {
                                if (buffs[i].applyEffectName == "AddReflectSpell")
                                {
                                    buffs[i].duration = 0;
                                    break;
                                }
                            }
                        }
                    }
                    ActionBar.inst.UpdateEffects();
                    return damageData;
                }
                // Deflection uses the same roll against the deflect chance alone; it is reached
                // when spell reflection did not apply, for example with no charges left.
                if (reflectAbilityChance <= deflectEnemyAttackAbilityChance && damageData.skillName != string.Empty)
                {
                    // Deflected auto attacks go back to the source, and the log names the equipped
                    // gem as the deflecting item.
                    if (damageData.skillName == "Auto Attack")
                    {
                        if (damageData.sourceCharacter != null)
                        {
                            damageData.sourceCharacter.AddDamage(damageData);
                            string reflectDamageText = ScriptLocalization.Get("Reflect damage");
                            var youName = ScriptLocalization.Get("you");
                            string targetName = this == Global.player ? ExtensionMethods.SetColor(LocalizationManager.CurrentLanguage == "English (United States)" ? youName.UppercaseFirst() + "r" : youName.UppercaseFirst(), CombatLog.inst.casterColor) : ExtensionMethods.SetColor(LocalizationManager.CurrentLanguage == "English (United States)" ? ScriptLocalization.Get(name) + "s" : ScriptLocalization.Get(name), CombatLog.inst.attackerColor);
                            string casterName = damageData.sourceCharacter == Global.player ? ExtensionMethods.SetColor(youName, CombatLog.inst.casterColor) : ExtensionMethods.SetColor(ScriptLocalization.Get(damageData.sourceCharacter.name), CombatLog.inst.attackerColor);
                            // Reads gem.itemName, so this branch expects a gem to be equipped.
                            string reflectGemName = ExtensionMethods.SetColor(gem.itemName, CombatLog.inst.skillNameColor);
                            string damage = ExtensionMethods.SetColor(Mathf.Abs(damageData.effects[0].effectValue).ToString(), CombatLog.inst.GetElementColor(damageData.elementType));
                            reflectDamageText = string.Format(reflectDamageText, targetName, reflectGemName, damage);
                            CombatLog.inst.AddText(new CombatLogText(reflectDamageText));
                            reflected = true;
                            damageData.isDodged = true;
                        }
                        ActionBar.inst.UpdateEffects();
                        return damageData;
                    }
                    // Deflected skills follow the same clone-and-restore steps as spell
                    // reflection, but use no charge.
                    var cloneData = damageData.skill.Clone();
                    if (damageData.skill.sourceCharacter != null)
                    {
                        damageData.skill.sourceCharacter.AddDamage(damageData);
                        damageData.skill = cloneData;
                        string reflectText = ScriptLocalization.Get("Reflect skill");
                        var youName = ScriptLocalization.Get("you");
                        string targetName = this == Global.player ? ExtensionMethods.SetColor(LocalizationManager.CurrentLanguage == "English (United States)" ? youName.UppercaseFirst() + "r" : youName.UppercaseFirst(), CombatLog.inst.casterColor) : ExtensionMethods.SetColor(LocalizationManager.CurrentLanguage == "English (United States)" ? ScriptLocalization.Get(name) + "s" : ScriptLocalization.Get(name), CombatLog.inst.attackerColor);
                        string casterName = damageData.sourceCharacter == Global.player ? ExtensionMethods.SetColor(youName, CombatLog.inst.casterColor) : ExtensionMethods.SetColor(ScriptLocalization.Get(damageData.sourceCharacter.name), CombatLog.inst.attackerColor);
                        string reflectGemName = ExtensionMethods.SetColor(gem.itemName, CombatLog.inst.skillNameColor);
                        string enemySkillName = ExtensionMethods.SetColor(ScriptLocalization.Get(damageData.skillName), CombatLog.inst.skillNameColor);

                        reflectText = string.Format(reflectText, targetName, reflectGemName, casterName, enemySkillName);

                        CombatLog.inst.AddText(new CombatLogText(reflectText));
                        reflected = true;
                        damageData.isDodged = true;
                        if (this == Global.player && damageData.skill.sourceCharacter.health.current <= 0)
                        {
                            Global.player.defeatedEnemyBySpellReflection++;
                        }
                    }
                    ActionBar.inst.UpdateEffects();
                    return damageData;
                }
                int monstropediaBonus = 0;
                // Bestiary knowledge of the attacking monster raises the player's dodge chance.
                if (this is Player && damageData.sourceCharacter != null && damageData.sourceCharacter is Monster)
                { // Знание удачливости монстра
                    monstropediaBonus = Monstropedia.inst.GetBuffAgainsMonster(damageData.sourceCharacter, MonstropediaBuffType.dodge);
                }
                characterDodge = characterDodge + monstropediaBonus;
                // Dodge succeeds when the roll is at most the total dodge chance, unless the data
                // ignores dodge.
                if (!damageData.ignoreDodge && dodgeChance <= characterDodge)
                {
                    if (skills != null)
                    {
                        for (int i = 0; i < skills.Length; i++)
                        {
                            if (skills[i] != null && skills[i].name == "Counterattack")
                            {
                                // Counterattack's usage count comes from its third parameter at
                                // max level, otherwise from its second.
                                int usageCount = skills[i].maxLevel ? (int)skills[i].actionParams[2] : (int)skills[i].actionParams[1];
                                // With three parameters a fourth is appended holding count + 1;
                                // otherwise the last parameter is overwritten. The cooldown is
                                // then reset and the action bar updated.
                                if (skills[i].actionParams.Length == 3)
                                {
                                    List<object> newParams = new List<object>(skills[i].actionParams);
                                    newParams.Add(usageCount + 1);
                                    skills[i].actionParams = newParams.ToArray();
                                }
                                else
                                {
                                    skills[i].actionParams[skills[i].actionParams.Length - 1] = usageCount + 1;
                                }
                                skills[i].currentCooldown = 0;
                                ActionBar.inst.UpdateCooldown(skills[i], false);
                                break;
                            }
                        }
                    }
                    floatingText.AddMessage(this, ScriptLocalization.Get("Dodge"), new Color(0.691f, 0.0f, 0.0f, 1.0f), true);
                    // A dodge is recorded in the bestiary and returns early, so no effects,
                    // resistances or bonuses apply.
                    damageData.isDodged = true;
                    reducedData = damageData;
                    if (this is Monster && damageData.sourceCharacter != null && damageData.sourceCharacter is Player)
                    {
                        Monstropedia.inst.AccumulateDungeonMonsterDataCombat(reducedData, this, false);
                    }
                    else if (this is Player && damageData.sourceCharacter != null && damageData.sourceCharacter is Monster)
                    {
                        Monstropedia.inst.AccumulateDungeonMonsterDataCombat(reducedData, damageData.sourceCharacter, false);
                    }
                    return damageData;
                }
                // Resistance reduction also turns harmful effect values positive.
                if (!damageData.ignoreResist)
                    damageData = ReduceDamage(damageData);
            }

            // boss passives
            if (characterStatus.Contains(CharacterStatus.ThornDefense) && damageData.sourceCharacter != null)
            {   
                // Thorn Defense answers melee skills that are not traps, and auto attacks or
                // unnamed hits from attackers that either have no equipedItems and no weapon type
                // or whose equipedItems type is Melee or Bite.
                if ((damageData.skill != null && damageData.skill.damageType == WeaponDamageType.Melee && !damageData.skill.skillTypes.Contains(SkillType.Trap)) || ((damageData.skillName == "Auto Attack" || damageData.skillName == string.Empty) && ((damageData.sourceCharacter.equipedItems == null && damageData.sourceCharacter.weaponDamageType == WeaponDamageType.None) || (damageData.sourceCharacter.equipedItems != null && (damageData.sourceCharacter.equipedItems.itemType == WeaponDamageType.Melee || damageData.sourceCharacter.equipedItems.itemType == WeaponDamageType.Bite)))))
                {
                    for (int i = 0; i < skills.Length; i++)
                    {
                        if (skills[i] != null && skills[i].name == "Thorn Defense")
                        {
                            // The thorn damage is Nature damage built from the skill's third
                            // effect, scaled by that effect's modifier against the incoming first
                            // effect's value.
                            DamageData ownData = new DamageData(ElementType.Nature, "Thorn Defense");
                            ownData.effects.Add(skills[i].effect[2]);
                            ownData.effects[0].isHarmful = true;
                            ownData.effects[0].effectValue = Mathf.RoundToInt(damageData.effects[0].effectValue * skills[i].effect[2].modifier);
                            // A zero result becomes -1 so the thorn always deals some damage.
                            if (ownData.effects[0].effectValue == 0)
                            {
                                ownData.effects[0].effectValue = -1;
                            }
                            // The thorn hit goes through the attacker's full AddDamage, including
                            // its own dodge and resistances.
                            damageData.sourceCharacter.AddDamage(ownData);
                            string usageText = ScriptLocalization.Get("Use of offensive skill");
                            string youName = ScriptLocalization.Get("you");
                            // Possessive built as in the reflect logs, but with an apostrophe
                            // before s for named characters.
                            string targetName = this == Global.player ? LocalizationManager.CurrentLanguage == "English (United States)" ? ExtensionMethods.SetColor(youName.UppercaseFirst() + "r", CombatLog.inst.casterColor) : ExtensionMethods.SetColor(youName.UppercaseFirst(), CombatLog.inst.casterColor) : LocalizationManager.CurrentLanguage == "English (United States)" ? ExtensionMethods.SetColor(ScriptLocalization.Get(name) + "'s", CombatLog.inst.attackerColor) : ExtensionMethods.SetColor(ScriptLocalization.Get(name), CombatLog.inst.attackerColor);
                            // A summon owned by the player is named with the caster colour instead
                            // of the enemy colour.
                            if (damageData.sourceCharacter.behavior is SummonBehaviour && damageData.sourceCharacter.behavior.master == Global.player)
                            {
                                targetName = ExtensionMethods.SetColor(ScriptLocalization.Get(name), CombatLog.inst.casterColor);
                            }
                            string usesText = damageData.sourceCharacter == Global.player ? ScriptLocalization.Get("use") : ScriptLocalization.Get("uses");
                            string casterName = damageData.sourceCharacter == Global.player ? ExtensionMethods.SetColor(youName, CombatLog.inst.casterColor) : ExtensionMethods.SetColor(ScriptLocalization.Get(damageData.sourceCharacter.name), CombatLog.inst.attackerColor);
                            if (behavior is SummonBehaviour && behavior.master == Global.player)
                            {
                                casterName = ExtensionMethods.SetColor(ScriptLocalization.Get(damageData.sourceCharacter.name), CombatLog.inst.casterColor);
                            }
                            string spellName = ExtensionMethods.SetColor(ScriptLocalization.Get(ownData.skillName), CombatLog.inst.skillNameColor);
                            string selfDamage = ExtensionMethods.SetColor(Mathf.Abs(damageData.effects[0].effectValue).ToString(), CombatLog.inst.GetElementColor(damageData.elementType));
                            string spellCrit = damageData.isCrit ? ScriptLocalization.Get("(critical)") + " " : string.Empty;
                            usageText = string.Format(usageText, targetName, spellName, casterName, ExtensionMethods.SetColor(selfDamage, CombatLog.inst.GetElementColor(damageData.elementType)), spellCrit , usesText);
                            CombatLog.inst.AddText(new CombatLogText(usageText));
                            // By operator precedence the condition is value plus the scaled amount
                            // not equal to zero. The new value is the absolute scaled amount, or 1
                            // when that sum is zero. For example, 20 with a modifier of 0.5
                            // becomes 10.
                            damageData.effects[0].effectValue = damageData.effects[0].effectValue + Mathf.Abs(Mathf.RoundToInt(damageData.effects[0].effectValue * skills[i].effect[1].modifier)) != 0 ? Mathf.Abs(Mathf.RoundToInt(damageData.effects[0].effectValue * skills[i].effect[1].modifier)) : 1;
                            // At max level the defender gains mana equal to the reduced value
                            // times the fourth effect's modifier, at least 1.
                            if (skills[i].maxLevel)
                            {
                                int energy = Mathf.RoundToInt(damageData.effects[0].effectValue * skills[i].effect[3].modifier);
                                if (energy == 0)
                                {
                                    energy = 1;
                                }
                                mana.current += energy;
                            }
                            if (damageData.skill != null && damageData.skillName != "Auto Attack" && this == Global.player && damageData.skill.sourceCharacter.health.current <= 0)
                            {
                                Global.player.defeatedEnemyBySpellReflection++;
                            }
                        }
                    }
                }
            }

            // Scales the skill's first effect, not this hit's effects list, when the player's gem
            // element matches the skill element.
            if (damageData.sourceCharacter is Player && damageData.skill != null && damageData.skill.elementType != ElementType.Physical && Global.player.increaseDamageAbilityValue > 1 && Global.player.gem != null && Global.player.gem.elementType == damageData.skill.elementType)
            {
                damageData.skill.effect[0].effectValue = (int)(Mathf.Abs(damageData.skill.effect[0].effectValue) * Global.player.increaseDamageAbilityValue);
            }
            for (int i = 0; i < damageData.effects.Count; i++)
            {
                // Zero values become 1 so a landed hit does at least one point.
                if (damageData.effects[i].effectValue == 0)
                {
                    damageData.effects[i].effectValue = 1;
                }
            }
            reducedData = damageData;
            // Positional bonuses apply to melee: skill-less hits from attackers with a Melee or
            // None weapon type, or melee skills that are not traps.
            if ((damageData.skill == null && damageData.sourceCharacter != null && (damageData.sourceCharacter.weaponDamageType == WeaponDamageType.Melee || damageData.sourceCharacter.weaponDamageType == WeaponDamageType.None)) || damageData.skill != null && damageData.skill.damageType == WeaponDamageType.Melee && !damageData.skill.skillTypes.Contains(SkillType.Trap))
            {
                if (damageData.sourceCharacter != null)
                {
                    // Facing the same way means the attacker is behind: +40 percent, so 10 becomes
                    // 14. The values become positive.
                    if (damageData.sourceCharacter.faceDirection == faceDirection)
                    {
                        if (damageData.effects != null)
                        {
                            for (int i = 0; i < damageData.effects.Count; i++)
                            {
                                Debug.Log("Behind attack (+40%)");
                                Debug.Log("Damage = " + Mathf.Abs(damageData.effects[i].effectValue) + "; Damage + 40% = " + Mathf.Abs(damageData.effects[i].effectValue) * 1.4f);
                                damageData.effects[i].effectValue = Mathf.RoundToInt(Mathf.Abs(damageData.effects[i].effectValue) * 1.4f);
                            }
                        }
                    }
                    else
                    {
                        // A perpendicular facing counts as a side attack: +20 percent, so 10
                        // becomes 12. Opposite facings get no bonus.
                        switch (faceDirection)
                        {
                            case Direction.top:
                                if (damageData.sourceCharacter.faceDirection == Direction.right || damageData.sourceCharacter.faceDirection == Direction.left)
                                {
                                    if (damageData.effects != null)
                                    {
                                        for (int i = 0; i < damageData.effects.Count; i++)
                                        {
                                            Debug.Log("Side attack (+20%)");
                                            Debug.Log("Damage = " + Mathf.Abs(damageData.effects[i].effectValue) + "; Damage + 20% = " + Mathf.Abs(damageData.effects[i].effectValue) * 1.2f);
                                            damageData.effects[i].effectValue = Mathf.RoundToInt(Mathf.Abs(damageData.effects[i].effectValue) * 1.2f);
                                        }
                                    }
                                }
                                break;
                            case Direction.left:
                                if (damageData.sourceCharacter.faceDirection == Direction.top || damageData.sourceCharacter.faceDirection == Direction.bot)
                                {
                                    if (damageData.effects != null)
                                    {
                                        for (int i = 0; i < damageData.effects.Count; i++)
                                        {
                                            Debug.Log("Side attack (+20%)");
                                            Debug.Log("Damage = " + Mathf.Abs(damageData.effects[i].effectValue) + "; Damage + 20% = " + Mathf.Abs(damageData.effects[i].effectValue) * 1.2f);
                                            damageData.effects[i].effectValue = Mathf.RoundToInt(Mathf.Abs(damageData.effects[i].effectValue) * 1.2f);
                                        }
                                    }
                                }
                                break;
                            case Direction.right:
                                if (damageData.sourceCharacter.faceDirection == Direction.top || damageData.sourceCharacter.faceDirection == Direction.bot)
                                {
                                    if (damageData.effects != null)
                                    {
                                        for (int i = 0; i < damageData.effects.Count; i++)
                                        {
                                            Debug.Log("Side attack (+20%)");
                                            Debug.Log("Damage = " + Mathf.Abs(damageData.effects[i].effectValue) + "; Damage + 20% = " + Mathf.Abs(damageData.effects[i].effectValue) * 1.2f);
                                            damageData.effects[i].effectValue = Mathf.RoundToInt(Mathf.Abs(damageData.effects[i].effectValue) * 1.2f);
                                        }
                                    }
                                }
                                break;
                            case Direction.bot:
                                if (damageData.sourceCharacter.faceDirection == Direction.right || damageData.sourceCharacter.faceDirection == Direction.left)
                                {
                                    if (damageData.effects != null)
                                    {
                                        for (int i = 0; i < damageData.effects.Count; i++)
                                        {
                                            Debug.Log("Side attack (+20%)");
                                            Debug.Log("Damage = " + Mathf.Abs(damageData.effects[i].effectValue) + "; Damage + 20% = " + Mathf.Abs(damageData.effects[i].effectValue) * 1.2f);
                                            damageData.effects[i].effectValue = Mathf.RoundToInt(Mathf.Abs(damageData.effects[i].effectValue) * 1.2f);
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            if (damageData.effects != null)
            {
                for (int i = 0; i < damageData.effects.Count; i++)
                {
                    // Applied after the positional bonuses, so the multipliers compound: 10 behind
                    // becomes 14, and with increasedDmgTaken 1.5 that becomes 21.
                    damageData.effects[i].effectValue = Mathf.RoundToInt(Mathf.Abs(damageData.effects[i].effectValue) * increasedDmgTaken);
                }
            }
            if (damageData.effects != null && damageData.effects.Count > 0)
            {
                // Effects are applied through the buff pipeline with their own apply-chance rolls.
                AddBuffs(damageData.effects);
            }
            // A critical hit spawns a blood effect at the character and primes Riposte.
            if (damageData.isCrit)
            {
                var clip = ResourceManager.GetObject<GameObject>("CFX2_BloodHeavy");
                var go = UnityEngine.Object.Instantiate(clip);
                go.transform.position = gameObject.transform.position;
                if (skills != null)
                {
                    for (int i = 0; i < skills.Length; i++)
                    {
                        if (skills[i] != null && skills[i].name == "Riposte")
                        {
                            // Riposte reads its count from the third parameter for gold skills and
                            // the second otherwise, then stores count + 1 in the same way as
                            // Counterattack.
                            int usageCount = skills[i].isGoldSkill ? (int)skills[i].actionParams[2] : (int)skills[i].actionParams[1];
                            if (skills[i].actionParams.Length == 3)
                            {
                                List<object> newParams = new List<object>(skills[i].actionParams);
                                newParams.Add(usageCount + 1);
                                skills[i].actionParams = newParams.ToArray();
                            }
                            else
                            {
                                skills[i].actionParams[skills[i].actionParams.Length - 1] = usageCount + 1;
                            }
                            skills[i].currentCooldown = 0;
                            ActionBar.inst.UpdateCooldown(skills[i], false);
                            break;
                        }
                    }
                }

            }

            // Hurt sounds are skipped when AddBuffs marked the data as dodged.
            if (!damageData.isDodged && this == Global.player)
            {
                Global.characterSound.PlayPlayerHurtSound();
            }
            else if (!damageData.isDodged)
            {
                Global.characterSound.PlayMonsterHurtSound();
            }

            // The troll shaman boss behavior is told it has been hit.
            if (!damageData.isDodged && behavior is TrollShamanBoss)
            {
                (behavior as TrollShamanBoss).attacked = true;
            }

            // Landed hits between the player and monsters are recorded in the bestiary with the
            // monster as subject.
            if (this is Monster && damageData.sourceCharacter != null && damageData.sourceCharacter is Player)
            {
                Monstropedia.inst.AccumulateDungeonMonsterDataCombat(reducedData, this, false);
            }
            else if (this is Player && damageData.sourceCharacter != null && damageData.sourceCharacter is Monster)
            {
                Monstropedia.inst.AccumulateDungeonMonsterDataCombat(reducedData, damageData.sourceCharacter, false);
            }

            return damageData;
    }

    /// <summary>
    /// Replaces each harmful effect's value with its reduced, positive amount, truncated to an int.
    /// </summary>
    protected DamageData ReduceDamage(DamageData data)
    {
        if (data.effects != null)
        {
            for (int i = 0; i < data.effects.Count; i++)
            {

                if (data.effects[i].isHarmful)
                {
                    data.effects[i].effectValue = (int)GetReductionPercent(data.effects[i].effectValue, data.effects[i].elementType);
                }
            }
        }

        return data;
    }

    /// <summary>
    /// Returns the remaining damage, not a percentage: the absolute value minus the rounded
    /// absorbed part. For monsters, bestiary knowledge of a weakness lowers the resistance used.
    /// </summary>
    private float GetReductionPercent(float value, ElementType type)
    {
        float absorptionValue = 0;
        int monstropediaBonus = 0;
        switch (type)
        {
            case ElementType.Air:
                if (this is Monster)
                {
                    monstropediaBonus = Monstropedia.inst.GetBuffAgainsMonster(this, MonstropediaBuffType.weaknessAir); // Знание слабости монстра 
                }
                // Absorption is the value times the resistance percent; for example, 40 fire with
                // resistance 25 and bonus 5 absorbs 8, leaving 32. A negative resistance raises
                // the damage.
                absorptionValue = Mathf.RoundToInt(Mathf.Abs(value) * (GetAirResist() - monstropediaBonus) / 100);
                break;
            case ElementType.Nature:
                if (this is Monster)
                {
                    monstropediaBonus = Monstropedia.inst.GetBuffAgainsMonster(this, MonstropediaBuffType.weaknessNature); // Знание слабости монстра 
                }
                absorptionValue = Mathf.RoundToInt(Mathf.Abs(value) * (GetEarthResist() - monstropediaBonus) / 100);
                break;
            case ElementType.Fire:
                if (this is Monster)
                {
                    monstropediaBonus = Monstropedia.inst.GetBuffAgainsMonster(this, MonstropediaBuffType.weaknessFire); // Знание слабости монстра 
                }
                absorptionValue = Mathf.RoundToInt(Mathf.Abs(value) * (GetFireResist() - monstropediaBonus) / 100);
                break;
            case ElementType.Void:
                if (this is Monster)
                {
                    monstropediaBonus = Monstropedia.inst.GetBuffAgainsMonster(this, MonstropediaBuffType.weaknessVoid); // Знание слабости монстра 
                }
                absorptionValue = Mathf.RoundToInt(Mathf.Abs(value) * (GetVoidResist() - monstropediaBonus) / 100);
                break;
            case ElementType.Water:
                if (this is Monster)
                {
                    monstropediaBonus = Monstropedia.inst.GetBuffAgainsMonster(this, MonstropediaBuffType.weaknessWater); // Знание слабости монстра 
                }
                absorptionValue = Mathf.RoundToInt(Mathf.Abs(value) * (GetWaterResist() - monstropediaBonus) / 100);
                break;
            default:
                if (this is Monster)
                {
                    monstropediaBonus = Monstropedia.inst.GetBuffAgainsMonster(this, MonstropediaBuffType.defense); // Знание  защиты монстра 
                }
                // Other elements, including physical, use defense. A negative product is clamped
                // to 0, so low defense never adds damage; 50 with defense 30 absorbs 15, leaving
                // 35.
                var currentDef = GetDefense() - monstropediaBonus;
                absorptionValue = Mathf.RoundToInt(((Mathf.Abs(value) * currentDef) > 0 ? Mathf.Abs(value) * currentDef : 0) / 100);
                break;
        }
        return Mathf.Abs(value) - absorptionValue;
    }


    /// <summary>
    /// Players see a tooltip announcing the new quest item.
    /// </summary>
    public void AddQuestItem(QuestItem item)
    {
        questItems.Add(item);
        if (this is Player)
        {
            Tooltip.inst.ShowTooltip(null, new object[] { "NewQuestItem", item});
        }
    }

    /// <summary>
    /// Hands out quest items first in, first out, and returns null when none remain.
    /// </summary>
    public QuestItem GetQuestItem()
    {
        QuestItem item = null;
        if (questItems.Count > 0)
        {
            item = questItems[0];
            questItems.RemoveAt(0);
        }

        return item;
    }

    /// <summary>
    /// Per-turn tick: advances buffs if any exist and ticks skill cooldowns. For the player it also
    /// ticks potion cooldowns and refreshes the UI.
    /// </summary>
    public void RunBuff()
    {
        if (buffs.Count > 0)
        {
            RunBuffEffects();
        }
        if (skills != null)
        {
            for (int i = 0; i < skills.Length; i++)
            {
                if (skills[i] != null)
                {
                    skills[i].UpdateCooldown(this);
                }
            }
        }

        if (this == Global.player)
        {
            for (int i = 0; i < potions.Length; i++)
            {
                if (potions[i] != null && potions[i].consumeSkill != null)
                {
                    potions[i].consumeSkill.UpdateCooldown(this);
                }
            }
            if (ActionBar.inst != null)
            {
                ActionBar.inst.UpdateEffects();
            }
            Inventory.inst.UpdateInventory(true, true, true);
        }
    }

    /// <summary>
    /// Experience needed to finish the current level: 100000 times (level / 100) squared, so level
    /// 50 needs 25000 and level 100 needs 100000.
    /// </summary>
    public int NextLevel()
    {
        return (int)(100000 * Mathf.Pow((level / 100.0f), 2));
    }

    /// <summary>
    /// Experience at which the current level began; level 1 starts at 0 and level 50 at about
    /// 24010.
    /// </summary>
    public int CurrentLevel()
    {
        return (int)(100000 * Mathf.Pow((level - 1.0f) / 100.0f, 2));
    }

    /// <summary>
    /// The base reward is round(level * 0.8) times both multipliers; level 10 with multipliers of 1
    /// gives 8.
    /// </summary>
    public virtual int GetKillExperience()
    {
        float exp = Mathf.RoundToInt(level * 0.8f) * expMultiplier * Global.player.experienceMultiplayer;
        // Halved once per generation above 1, so generation 3 turns 8 into 2.
        for (int i = 1; i < generation; i++)
        {
            exp /= 2;
        }
        if (crystal)
        {
            exp /= 4;
        }

        // The reward has a floor of 1: a crystal's 2 / 4 = 0.5 becomes 1.
        if (exp < 1)
        {
            exp = 1;
        }

        return Mathf.RoundToInt(exp);
    }

    /// <summary>
    /// Returns the character unchanged; subclasses can override it to adjust parameters.
    /// </summary>
    protected virtual Character SetCharacterParams(Character character)
    {
        return character;
    }

    /// <summary>
    /// Scales the five primary attributes in place, truncating; strength 15 with 1.5 becomes 22.
    /// Repeated calls compound.
    /// </summary>
    public void ModifyStats(float modifier)
    {
        strength.initial = (int)(strength.initial * modifier);
        intellect.initial = (int) (intellect.initial * modifier);
        agility.initial = (int)(agility.initial * modifier);
        endurance.initial = (int)(endurance.initial * modifier);
        luck.initial = (int)(luck.initial * modifier);
    }

    /// <summary>
    /// Scales from another character's initial values, so repeated calls with the same source give
    /// the same result instead of compounding.
    /// </summary>
    public void ModifyStats(float modifier, Character fromCharacter)
    {
        strength.initial = (int)(fromCharacter.strength.initial * modifier);
        intellect.initial = (int)(fromCharacter.intellect.initial * modifier);
        agility.initial = (int)(fromCharacter.agility.initial * modifier);
        endurance.initial = (int)(fromCharacter.endurance.initial * modifier);
        luck.initial = (int)(fromCharacter.luck.initial * modifier);
    }


    /// <summary>
    /// Removes the first occurrence, or every occurrence when removeAll is true; i-- keeps the loop
    /// from skipping the next entry.
    /// </summary>
    public void RemoveCharacterStatus(CharacterStatus status, bool removeAll = false)
    {
        for (int i = 0; i < characterStatus.Count; i++)
        {
            if (characterStatus[i] == status)
            {
                characterStatus.RemoveAt(i--);
                if (!removeAll)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Snapshot for saving. Reference-type members such as inventory, buffs, equipment and stat
    /// objects are stored as the same instances, while questItems is copied into a new array.
    /// </summary>
    public CharacterContainer SaveCharacter()
    {
        CharacterContainer container = new CharacterContainer();

        // Recalculated first so the saved maximums match the current equipment and buffs.
        RecalculateStats();
        container.name = name;
        container.selectedName = selectedName;
        container.ID = ID;
        container.level = level;
        container.experience = experience;
        container.questItems = questItems.ToArray();
        // Gold comes from the shared save, not from this character.
        container.goldValue = goldValue;
        container.gemValue = gemValue;
        container.behavior = behavior;
        container.characterEnum = type;
        container.gridSize = gridSize;
        container.currentActionCount = distanceLeft;
        container.maxActionCount = maxDistance;
        container.enemiesDefeated = enemiesDefeated;
        container.overallEnemiesCount = overallEnemiesCount;
        container.treasureLooted = treasureLooted;
        container.overallTreasureCount = overallTreasureCount;
        container.cloudInventory = cloudInventory;
        container.inventory = inventory;
        container.health = health;
        container.mana = mana;
        container.rank = rank;
        container.levelIncreaseData = levelIncreaseData;
        container.leftHand = leftHand;
        container.rightHand = rightHand;
        container.helmet = helmet;
        container.armor = armor;
        container.gem = gem;
        container.amulet = amulet;
        container.ringL = ringL;
        container.ringR = ringR;
        container.defense = defense;
        container.crit = crit;
        container.dodge = dodge;
        container.strength = strength;
        container.intellect = intellect;
        container.agility = agility;
        container.endurance = endurance;
        container.luck = luck;
        container.airResist = airResist;
        container.earthResist = earthResist;
        container.waterResist = waterResist;
        container.fireResist = fireResist;
        container.voidResist = voidResist;
        container.killBonuses = killBonuses;
        container.skills = skills;
        container.buffs = buffs;
        container.potions = potions;
        // Without a scene object, position and scale are saved as zero vectors.
        container.position = gameObject != null ? gameObject.transform.position : Vector3.zero;
        container.scale = gameObject != null ? gameObject.transform.localScale : Vector3.zero;
        container.characterStatus = characterStatus;
        container.entityType = entityType;
        container.oncePerEntityTurn = oncePerEntityTurn;
        container.isBeingSeen = isBeingSeen; ;
        container.isRevealed = isRevealed;
        // Room references are saved as IDs, with 0 when there is no room.
        container.originRoomID = originRoom != null ? originRoom.roomID : 0;
        container.currentRoomID = room != null ? room.roomID : 0;

        // equipedItems is saved only for monsters.
        container.equipedItems = this is Monster ? (this as Monster).equipedItems : null;
        return container;
    }

    /// <summary>
    /// Empty override; Character keeps no extra resources to update here.
    /// </summary>
    public override void UpdateResources()
    {
    }

    /// <summary>
    /// Compares by initiative. A null argument sorts before this character, and a non-character
    /// argument throws ArgumentException.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (obj == null)
        {
            return 1;
        }

        Character otherItem = obj as Character;
        if (otherItem != null)
        {
            return initiative.CompareTo(otherItem.initiative);
        }
        else
        {
            throw new ArgumentException("Object is not a Character");
        }
    }

    /// <summary>
    /// Deriving from MonoBehaviour gives the static methods access to Instantiate.
    /// </summary>
    public class Factory : MonoBehaviour
    {
        /// <summary>
        /// Creates a character with its scene objects. Player types use a new or supplied Player;
        /// monsters are loaded from serialized data unless an instance is supplied, and bosses are
        /// built through reflection.
        /// </summary>
        public static Character Build(CharactersEnums characterType, Character createdCharacter = null, bool bifuraction = false)
        {

			if (characterType == CharactersEnums.Empty)
			{
				return null;
			}

            if (Player.playerEnums.Contains(characterType))
            {
                return CreateBase(createdCharacter == null ? new Player() : createdCharacter, characterType);
            }
            else
            {
                if (createdCharacter == null)
                {
                    Monster character = new Monster();
                    // Monster data is read from a text asset named after the enum under
                    // Characters/Monsters.
                    var bundle = SaveManager.inst.Deserialize<CharacterContainer>(Resources.Load<TextAsset>("Characters/Monsters/" + characterType));
                    if (bundle.behavior is BossBehavior)
                    {

                        // The boss class is found by the enum's string and created with Activator,
                        // then filled from the data, including its skill names.
                        var bossType = Type.GetType(((CharactersEnums) bundle.characterEnum).GetEnumString());
                        var boss = bundle.LoadCharacter(Activator.CreateInstance(bossType) as Boss, false) as Boss;
                        boss.skillName = bundle.skillNames;
						return CreateBase(boss, characterType);
                    }
                    else
                    {
						// Regular monsters load into a new Monster, with bifuraction passed
						// through to LoadCharacter.
						character = bundle.LoadCharacter(character, bifuraction) as Monster;
					}

					// Passing Empty makes CreateBase use the type loaded from data for the model
					// prefab.
					return CreateBase(character, CharactersEnums.Empty);
                }
                else
                {
                    return CreateBase(createdCharacter);
                }
            }
        }

        /// <summary>
        /// Builds a bare Character without scene objects, marked as PC for player types.
        /// </summary>
        public static Character SimpleBuild(CharactersEnums characterType)
        {
            if (characterType == CharactersEnums.Empty)
            {
                return null;
            }

            Character character = CreateSimpleBase(characterType);

            if (Player.playerEnums.Contains(characterType))
            {
                character.entityType = DynamicEntityType.PC;
            }
            return character;
        }

        private static Character CreateSimpleBase(CharactersEnums characterType)
        {
            var character = new Character();

            return character;
        }

        /// <summary>
        /// Builds the scene hierarchy: an Actor prefab whose first child becomes the movable
        /// bearer, a chip under the bearer and the model under the chip. It hides the renderers,
        /// wires the animators and scales everything for the grid size.
        /// </summary>
        protected static Character CreateBase(Character character, CharactersEnums type = CharactersEnums.Empty)
        {
            GameObject actor = Instantiate(ResourceManager.GetObject<GameObject>("Actor"));
            GameObject chip = PrepareActorChip(character);

            if (Global.levelGeometry != null)
            {
                actor.transform.parent = Global.levelGeometry.transform;         
            }

            GameObject bearersBodyForCollider = null;
            if (character is Player)
            {
                // The model prefab is named by the override type when given, otherwise by the
                // character's own type.
                bearersBodyForCollider = Instantiate(ResourceManager.GetObject<GameObject>((type == CharactersEnums.Empty ? character.type : type).ToString()));
                bearersBodyForCollider.name = "Player(Clone)";
            }
            else
            {
                try
                {
                    bearersBodyForCollider = Instantiate(ResourceManager.GetObject<GameObject>((type == CharactersEnums.Empty ? character.type : type).ToString()));
                }
                catch (Exception)
                {
                    bearersBodyForCollider = Instantiate(ResourceManager.GetObject<GameObject>((type == CharactersEnums.Empty ? character.type : type).ToString()));
                }
            }

            // A non-Empty override type is written back to the character.
            if (type != CharactersEnums.Empty)
            {
                character.type = type;
            }

            bearersBodyForCollider.layer = 10;
            bearersBodyForCollider.AddComponent<ModelClickHandler>();
            bearersBodyForCollider.AddComponent<HighlightScript>();

            // The model gets a convex trigger mesh collider that starts disabled, plus click and
            // highlight handlers.
            bearersBodyForCollider.AddComponent<MeshCollider>();
            bearersBodyForCollider.GetComponent<MeshCollider>().convex = true;
            bearersBodyForCollider.GetComponent<MeshCollider>().isTrigger = true;
            bearersBodyForCollider.GetComponent<MeshCollider>().enabled = false;
            bearersBodyForCollider.tag = "Model";

            actor.transform.position = Vector3.zero;
            Transform bearer = actor.transform.GetChild(0);
            character.movable = bearer.gameObject;

            chip.transform.parent = bearer;
            chip.transform.localPosition = Vector3.zero;
            chip.transform.Translate(Vector3.zero);

            bearersBodyForCollider.transform.parent = chip.transform;
            bearersBodyForCollider.transform.localScale *= SetScale(character.scale);
            // The model sits slightly above the chip, higher for the trader and the player.
            bearersBodyForCollider.transform.localPosition = new Vector3(0, 0.025f, 0);
            if (bearersBodyForCollider.name == "Trader(Clone)")
            {
                bearersBodyForCollider.transform.localPosition = new Vector3(0, 0.1f, 0);
            }

            if (character is Player)
            {
                bearersBodyForCollider.transform.localPosition = new Vector3(0, 0.05f, 0);
            }

            // The chip and model start invisible; other code is expected to enable their
            // renderers.
            chip.GetComponent<Renderer>().enabled = false;
            chip.tag = "HideAtMapView";

            bearersBodyForCollider.GetComponent<Renderer>().enabled = false;

            var renders = bearersBodyForCollider.GetComponentsInChildren<MeshRenderer>();

            for (int i = 0; i < renders.Length; i++)
            {
                renders[i].enabled = false;
            }

            Animator animator = chip.GetComponent<Animator>();

            character.gameObject = actor;
            character.entityAnimator = bearer.GetComponent<Animator>();
            character.characterMovement = animator;

            if (!(character is Player))
            {
                bearersBodyForCollider.AddComponent<DynamicEntityRenderCheck>();
                var mapMarkController = bearersBodyForCollider.transform.GetComponent<DynamicEntityRenderCheck>();
                mapMarkController.dynamicEntity = character;

                // Non-player chips are textured red unless they are prisoners or summons; summons
                // use red when their master is not a player and green otherwise.
                if (!(character.behavior is SummonBehaviour) && !(character.behavior is PrisonerBehavior))
                {
                    chip.GetComponent<MeshRenderer>().material.mainTexture = (Texture)Resources.Load("Textures/Characters other/ArrowedChipUVRed");
                }
                else if (character.behavior is SummonBehaviour && !(character.behavior.master is Player))
                {
                    character.chip.GetComponent<MeshRenderer>().material.mainTexture =
                        (Texture) Resources.Load("Textures/Characters other/ArrowedChipUVRed");
                }
                else
                {
                    character.chip.GetComponent<MeshRenderer>().material.mainTexture =
                        (Texture) Resources.Load("Textures/Characters other/ArrowedChipUVGreen");
                }
            }
            else
            {
                // Players get a disabled enter-exit script and count as seen from the start.
                bearersBodyForCollider.AddComponent<PlayerEnterExitScript>().enabled = false;
                character.isBeingSeen = true;
            }
            // The green wyvern is scaled by 1.1, every other actor by 1.5.
            if (actor.gameObject.transform.FindDeepChildByName("GreenWyvern(Clone)") != null)
            {
                actor.transform.localScale *= 1.1f;
            }
            else
            {
                actor.transform.localScale *= 1.5f;
            }
            character.movable.transform.localScale *= character.gridSize;
            // The movable is scaled by the footprint size, and even-sized footprints are shifted
            // off the cell centre.
            character.movable.transform.localPosition = character.gridSize % 2 == 0 ? new Vector3(0.333f, 0, -0.333f) : new Vector3(0, 0, 0);
            // Records the local position after the offset, together with the starting maximum
            // distance.
            character._movableOriginPostion = character.movable.transform.localPosition;
            character.initialMaxDistance = character.maxDistance;
            return character;
        }

        /// <summary>
        /// Creates the chip with a trigger box collider, a frozen kinematic rigidbody so trigger
        /// events can fire without physics moving it, the chip material and a room tracker bound to
        /// the character when one is given.
        /// </summary>
        public static GameObject PrepareActorChip(Character character)
        {
            GameObject chip = Instantiate(Resources.Load<GameObject>("Prefabs/chip"));
            chip.AddComponent<HighlightScriptChip>();
            chip.AddComponent<BoxCollider>();
            chip.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.1f, 0.5f);
            chip.GetComponent<BoxCollider>().isTrigger = true;
            chip.AddComponent<Rigidbody>();
            chip.GetComponent<Rigidbody>().useGravity = false;
            chip.GetComponent<Rigidbody>().isKinematic = true;
            chip.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
            chip.AddComponent<MeshRenderer>();
            chip.GetComponent<MeshRenderer>().material = ResourceManager.GetObject<Material>("ArrowedChipMaterial");
            chip.AddComponent<UpdateCharacterRoom>();
            if (character != null)
            {
                chip.GetComponent<UpdateCharacterRoom>().thisCharacter = character;
            }
            return chip;
        }

        /// <summary>
        /// Model scale factor: Tiny 0.5, Small 0.75, Large 1.25, Huge 1.5, and 1 for Medium or any
        /// other value.
        /// </summary>
        private static float SetScale(Scale scale)
        {
            float lastScale = 1f;
            switch (scale)
            {
                case Scale.Small:
                    lastScale = 0.75f;
                    break;
                case Scale.Tiny:
                    lastScale = 0.5f;
                    break;
                case Scale.Large:
                    lastScale = 1.25f;
                    break;
                case Scale.Huge:
                    lastScale = 1.5f;
                    break;
            }
            return lastScale;
        }
    }
}
