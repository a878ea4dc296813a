/*
 * Converts a live Character into a serializable CharactedDataContainer and back, and supplies the
 * folder paths for save and options files. SaveCharacter recalculates stats and then copies
 * identity, progress, equipment, turn state, behaviour settings and stats into a new container.
 * LoadCharacter writes a container's values onto an existing Character, rebuilds its behaviour
 * object, relinks it to dungeon rooms by ID and recalculates stats last. The two methods must stay
 * mirror images, because a field copied on one side but not the other is lost on the next save and
 * load.
 */
using System;
using UnityEngine;

public class SaveLoadScript : MonoBehaviour
{
    /// <summary>
    /// Cached path strings, built on the first read of the matching property and reused afterwards.
    /// </summary>
    private static string _savepath;
    private static string _optionspath;
    public static string savepath
    {
        get
        {
            if (_savepath == null)
            {
                // Application.persistentDataPath is a per-user writable folder; the trailing slash
                // lets callers append a file name directly, as in savepath + "game save.json".
                _savepath = Application.persistentDataPath + "/Save/";
            }
            return _savepath;
        }
    }
    public static string optionspath
    {
        get
        {
            if (_optionspath == null)
            {
                _optionspath = Application.persistentDataPath + "/Options/";
            }
            return _optionspath;
        }
    }

    /// <summary>
    /// Maps a stored behaviour type name to a new behaviour instance. Only the PlayerBehavior and
    /// SummonBehaviour names get their own type; every other name, including an unknown one, yields
    /// a DefaultBehavior with the same ID. A summon is rebuilt from the stored master ID and
    /// remaining duration.
    /// </summary>
    private static BaseBehavior GetBehaviour(CharactedDataContainer cont)
    {
        if (cont.behavior.name == typeof(PlayerBehavior).Name)
        {
            return new PlayerBehavior(cont.ID);
        }
        if (cont.behavior.name == typeof(DefaultBehavior).Name)
        {
            return new DefaultBehavior(cont.ID);
        }
        if (cont.behavior.name == typeof(SummonBehaviour).Name)
        {
            return new SummonBehaviour(cont.linkedCharacterID, cont.ID, cont.duration, false);
        }
        if (cont.behavior.name == typeof(CowardBehavior).Name)
        {
            return new DefaultBehavior(cont.ID);
        }
        if (cont.behavior.name == typeof(AgressiveBehavior).Name)
        {
            return new DefaultBehavior(cont.ID);
        }
        return new DefaultBehavior(cont.ID);
    }

    public static CharactedDataContainer SaveCharacter(Character character)
    {
        // Stats are recalculated first so that the values copied below are freshly derived rather
        // than stale.
        character.RecalculateStats();
        CharactedDataContainer cont = new CharactedDataContainer();
        cont.name = character.name;
        cont.ID = character.ID;
        cont.characterCreationTime = character.characterCreationTime;
        cont.timeElapsed = character.timeElapsed;
        cont.enemiesDefeated = character.enemiesDefeated;
        cont.overallEnemiesCount = character.overallEnemiesCount;
        cont.treasureLooted = character.treasureLooted;
        cont.enabledSkills = character.enabledSkills;
        cont.potions = character.potions;
        cont.gemValue = character.gemValue;
        cont.type = character.type;
        // Position, scale and room IDs exist only for a character placed in the scene; without a
        // GameObject these container fields keep their defaults, and LoadCharacter likewise skips
        // positioning and room linking. character.room and originRoom are dereferenced here, so a
        // placed character must have both set.
        if (character.gameObject != null)
        {
            cont.position = new SimpleVector3(character.gameObject.transform.position.x, character.gameObject.transform.position.y, character.gameObject.transform.position.z);
            cont.scale = character.scale;
            cont.currentRoomID = character.room.roomID;
            cont.originRoomID = character.originRoom.roomID;
        }

        cont.levelRange = character.levelRange;
        cont.gridSize = character.gridSize;
        cont.monsterRank = character.monsterRank;
        cont.killBonuses = character.killBonuses;

        cont.inventory = character.inventory;
        cont.buffs = character.buffs;
        cont.characterStatus = character.characterStatus;
        cont.locationType = character.locationType;
        cont.level = character.level;
        cont.experience = character.experience;

        //item cont
        cont.leftHand = character.leftHand;
        cont.rightHand = character.rightHand;
        cont.helmet = character.helmet;
        cont.armor = character.armor;
        cont.gem = character.gem;
        cont.ringR = character.ringR;
        cont.ringL = character.ringL;
        cont.amulet = character.amulet;

        cont.entityType = character.entityType;
        cont.InputHandled = character.InputHandled;
        cont.oncePerEntityTurn = character.oncePerEntityTurn;
        // The container's action counts hold the character's movement distance: maxDistance is
        // stored as maxActionCount and distanceLeft as currentActionCount, and LoadCharacter maps
        // them back the same way.
        cont.maxActionCount = character.maxDistance;
        cont.currentActionCount = character.distanceLeft;
        cont.inCombat = character.inCombat;
        cont.isRevealed = character.isRevealed;
        cont.isBeingSeen = character.isBeingSeen;

        // Only the behaviour's type name and two flags are stored. cont.behavior is dereferenced
        // without a check, so the container must already hold a behaviour record. On load, any
        // name other than SummonBehaviour is passed to Type.GetType, so behaviourType has to be a
        // type name that resolves there.
        cont.behavior.name = character.behavior.behaviourType;
        cont.behavior.isPatrolling = character.behavior.isPatrolling;
        cont.behavior.isKiting = character.behavior.isKiting;

        cont.gemValue = character.gemValue;

        cont.health = character.health;
        cont.mana = character.mana;
        cont.strength = character.strength;
        cont.intellect = character.intellect;
        cont.agility = character.agility;
        cont.endurance = character.endurance;
        cont.luck = character.luck;
        cont.defense = character.defense;
        cont.crit = character.crit;
        cont.dodge = character.dodge;
        cont.airResist = character.airResist;
        cont.earthResist = character.earthResist;
        cont.waterResist = character.waterResist;
        cont.fireResist = character.fireResist;
        cont.voidResist = character.voidResist;
        // Equipped items are kept only for Monster instances; other characters leave equipedItems
        // at its default.
        if (character is Monster)
        {
            cont.equipedItems = (character as Monster).equipedItems;
        }
        // A summon also needs its master's ID and remaining duration so that LoadCharacter can
        // pass them to the SummonBehaviour constructor; behavior.master is read without a check.
        if (character.behavior is SummonBehaviour)
        {
            cont.linkedCharacterID = character.behavior.master.ID;
            cont.duration = (character.behavior as SummonBehaviour).duration;
        }
        return cont;
    }

    /// <summary>
    /// Writes the container's values onto the given Character and returns that same instance; no
    /// new Character is created.
    /// </summary>
    public static Character LoadCharacter(Character character, CharactedDataContainer dataCont)
    {
        character.name = dataCont.name;
        character.ID = dataCont.ID;
        character.characterCreationTime = dataCont.characterCreationTime;
        character.timeElapsed = dataCont.timeElapsed;
        character.enemiesDefeated = dataCont.enemiesDefeated;
        character.overallEnemiesCount = dataCont.overallEnemiesCount;
        character.treasureLooted = dataCont.treasureLooted;
        character.enabledSkills = dataCont.enabledSkills;
        character.potions = dataCont.potions;
        character.gemValue = dataCont.gemValue;

        // Position is applied only when both a stored position and a scene object exist, so data
        // saved without a GameObject leaves the current transform and scale untouched.
        if (dataCont.position != null && character.gameObject != null)
        {
            character.gameObject.transform.position = MathHelper.TranslateSimpleVector(dataCont.position);
            character.scale = dataCont.scale;
        }

        // Null status or buffs in the data keep the character's existing values instead of
        // clearing them, while inventory below is replaced even when null.
        if (dataCont.characterStatus != null)
        {
            character.characterStatus = dataCont.characterStatus;
        }
        character.locationType = dataCont.locationType;

        character.inventory = dataCont.inventory;
        if (dataCont.buffs != null)
        {
            character.buffs = dataCont.buffs;
        }

        character.rightHand = dataCont.rightHand;
        character.leftHand = dataCont.leftHand;
        character.helmet = dataCont.helmet;
        character.armor = dataCont.armor;
        character.gem = dataCont.gem;
        character.ringL = dataCont.ringL;
        character.ringR = dataCont.ringR;
        character.amulet = dataCont.amulet;

        character.type = dataCont.type;
        character.level = dataCont.level;
        character.experience = dataCont.experience;

        character.entityType = dataCont.entityType;
        character.InputHandled = dataCont.InputHandled;
        character.oncePerEntityTurn = dataCont.oncePerEntityTurn;
        character.maxDistance = dataCont.maxActionCount;
        character.distanceLeft = dataCont.currentActionCount;
        character.inCombat = dataCont.inCombat;
        character.isRevealed = dataCont.isRevealed;
        character.isBeingSeen = dataCont.isBeingSeen;

        character.gemValue = dataCont.gemValue;

        // Summons are built through their four-argument constructor, which takes IDs rather than
        // the character, so the back reference is set by hand afterwards. Every other behaviour is
        // created by reflection: Type.GetType resolves the stored name and Activator passes the
        // character to a constructor that must accept it. A name that does not resolve makes
        // GetType return null, and CreateInstance then throws.
        if (dataCont.behavior.name == typeof(SummonBehaviour).Name)
        {
            character.behavior = new SummonBehaviour(dataCont.linkedCharacterID, dataCont.ID, dataCont.duration, false);
            character.behavior.character = character;
        }
        else
        {
            character.behavior = (BaseBehavior)Activator.CreateInstance(Type.GetType(dataCont.behavior.name), character);
        }

        // The flags are restored only after the behaviour is created, because creating it replaces
        // the object that would otherwise hold them.
        character.behavior.isPatrolling = dataCont.behavior.isPatrolling;
        character.behavior.isKiting = dataCont.behavior.isKiting;


        // Rooms are matched by ID in one pass over the dungeon's room list. For example, with
        // rooms of IDs 3 and 5 and a stored currentRoomID of 5 and originRoomID of 3, room becomes
        // the second entry, originRoom the first, and the character is added to room 5's
        // characters. A revealed current room forces isRevealed true, overriding the value loaded
        // above. If no ID matches, room and originRoom keep whatever they held.
        if (character.gameObject != null)
        {
            for (int i = 0; i < Global.dungeonController.rooms.Count; i++)
            {
                if (Global.dungeonController.rooms[i].roomID == dataCont.currentRoomID)
                {
                    character.room = Global.dungeonController.rooms[i];
                    if (Global.dungeonController.rooms[i].roomRevealed)
                    {
                        character.isRevealed = true;
                    }
                    Global.dungeonController.rooms[i].characters.Add(character);
                }
                if (Global.dungeonController.rooms[i].roomID == dataCont.originRoomID)
                {
                    character.originRoom = Global.dungeonController.rooms[i];
                }
            }
        }

        character.levelRange = dataCont.levelRange;
        character.gridSize = dataCont.gridSize;
        character.monsterRank = dataCont.monsterRank;
        character.killBonuses = dataCont.killBonuses;

        character.strength = dataCont.strength;
        character.intellect = dataCont.intellect;
        character.agility = dataCont.agility;
        character.endurance = dataCont.endurance;
        character.luck = dataCont.luck;
        character.defense = dataCont.defense;
        character.crit = dataCont.crit;
        character.dodge = dataCont.dodge;
        character.airResist = dataCont.airResist;
        character.earthResist = dataCont.earthResist;
        character.waterResist = dataCont.waterResist;
        character.fireResist = dataCont.fireResist;
        character.voidResist = dataCont.voidResist;
        // Health and mana are set after the primary stats, and RecalculateStats runs last so that
        // derived values are rebuilt from the restored fields.
        character.health = dataCont.health;
        character.mana = dataCont.mana;
        if (character is Monster)
        {
            (character as Monster).equipedItems = dataCont.equipedItems;
        }
        character.RecalculateStats();
        return character;
    }
}
