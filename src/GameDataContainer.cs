/*
 * Holds one save game's state and moves it between the live game and a FullSerializer-friendly
 * form. SaveData pulls characters, levels, rooms, gold, skills, dungeon data and stash out of
 * singletons such as Global, SkillBook and SharedStash, and LoadData pushes them back.
 * LoadAllRoomData rebuilds characters before rooms so that rooms can link characters by ID. Player
 * containers are built lazily from Resources text assets and matched to characters by
 * characterEnum, while DeleteSave clears the fields and the shared singletons so those lazy
 * getters start a fresh party. LegacyPoints tracks per-character points, and RoomDataContainer
 * keeps each 2D grid alongside a list-of-lists copy for serialization.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using FullSerializer;

[fsObject("1")]
public class GameDataContainer : IContainerBehavior
{
    [fsProperty("List of players")]
    public List<CharacterContainer> _players;

    /// <summary>
    /// Builds the default party lazily on the first read while the field is null. Each TextAsset
    /// under Resources "Characters/Players/" is deserialized into a container and given two fresh
    /// Bag slots and a ScrollOfReturn(5). Setting it to null, as DeleteSave does, makes the next
    /// read rebuild these defaults.
    /// </summary>
    public List<CharacterContainer> players
    {
        get
        {
            if (_players == null) {
                _players = new List<CharacterContainer>();

                TextAsset[] playerTypes = Resources.LoadAll<TextAsset>("Characters/Players/");

                foreach (TextAsset p in playerTypes) {
                    _players.Add(SaveManager.inst.Deserialize<CharacterContainer>(p));

                    // Refers back through the getter, which now sees _players as non-null and
                    // returns it, so players.Count - 1 is the container just added.
                    players[players.Count - 1].inventory = new Bag[2];

                    players[players.Count - 1].inventory[0] = new Bag();
                    players[players.Count - 1].inventory[1] = new Bag();

                    players[players.Count - 1].AdditemsToInventory(new ScrollOfReturn(5));
                }
            }

            return _players;
        }

        set { _players = value; }
    }


    [fsProperty("List of characters")]
    public List<CharacterContainer> characters { get; set; }

    [fsProperty("List of rooms")]
    public List<RoomDataContainer> roomsData { get; set; }

    [fsProperty("Dungeon data")]
    public DungeonDataContainer dungeonData { get; set; }

    [fsProperty("Skill book")]
    public List<BaseSkill> skillBook;
    public bool tutorial;

    [fsProperty("Skill book")]
    public List<BaseSkillReferences> skillBookTest;

    [fsProperty("Game levels info")]
    private GameLevel[] _gameLevels;
    /// <summary>
    /// Created on the first read as 100 GameLevel objects built with indexes 0 to 99; assigning
    /// null makes the next read rebuild them.
    /// </summary>
    public GameLevel[] gameLevels
    {
        get
        {
            if (_gameLevels == null) {
                _gameLevels = new GameLevel[100];

                for (int i = 0; i < _gameLevels.Length; i++) {
                    _gameLevels[i] = new GameLevel(i);
                }
            }
            return _gameLevels;
        }

        set{ _gameLevels = value; }
    }

    [fsProperty("Monster kill counter")]
    public MonsterKillCounter counter { get; set; }

    [fsProperty("Legacy stats")]
    public List<LegacyPoints> _legacyStats;
    [fsProperty("Types of monsters")]
    public List<List<CharactersEnums>> monstersTypes { get; set; }

    [fsProperty("Trader")]
    public Trader trader { get; set; }
    /// <summary>
    /// Creates one LegacyPoints per player container on the first read, then returns the entry
    /// whose characterEnum equals SaveManager.inst.initialSave.selectedPlayer, or null when none
    /// matches. The list is built through the players getter, so this read may trigger the
    /// Resources load.
    /// </summary>
    public LegacyPoints legacyStats
    {
        get
        {
            if (_legacyStats == null) {
                _legacyStats = new List<LegacyPoints>();
                for (int i = 0; i < players.Count; i++) {
                    _legacyStats.Add(new LegacyPoints(players[i].characterEnum));
                }
            }

            for (int i = 0; i < _legacyStats.Count; i++) {
                if (_legacyStats[i].characterEnum == SaveManager.inst.initialSave.selectedPlayer) {
                    return _legacyStats[i];
                }
            }
            return null;
        }
    }


    [fsProperty("Shared stash")]
    public SharedStashContainer stash;

    [fsProperty("Gold Value")]
    public int goldValue;

    [fsProperty("Selected character")]
    public CharactersEnums selectedPlayer { get; set; }

    //FOT INTROS
    [fsProperty("Dungeon Intro")]
    public bool dungeonIntro;

    [fsProperty("Snow Intro")]
    public bool snowIntro;

    [fsProperty("Lava Intro")]
    public bool lavaIntro;

    [fsProperty("Sand Intro")]
    public bool sandIntro;

    [fsProperty("Nether Intro")]
    public bool netherIntro;

    [fsProperty("Swamp Intro")]
    public bool swampIntro;

    [fsProperty("Mines Intro")]
    public bool minesIntro;

    [fsProperty("Jungle Intro")]
    public bool jungleIntro;

    [fsProperty("Magic Intro")]
    public bool magicIntro;

    [fsProperty("Gem Intro")]
    public bool gemIntro;

    /// <summary>
    /// Matches against SaveManager.inst.initialSave.selectedPlayer, not this container's
    /// selectedPlayer property, and returns the first match or null.
    /// </summary>
    public CharacterContainer GetPlayerData
    {
        get
        {
            for (int i = 0; i < players.Count; i++) {
                if (players[i].characterEnum == SaveManager.inst.initialSave.selectedPlayer) {
                    return players[i];
                }
            }

            return null;
        }
    }

    public CharacterContainer GetPlayerDataByType (CharactersEnums playerType)
    {
        for (int i = 0; i < players.Count; i++) {
            if (players[i].characterEnum == playerType) {
                return players[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Applies saved data from the player container whose characterEnum equals character.type; when
    /// none matches, the character comes back unchanged.
    /// </summary>
    public Character LoadCharacter(Character character)
    {
        for (int i = 0; i < players.Count; i++) {
            if (players[i].characterEnum == character.type) {
                return players[i].LoadCharacter(character);
            }
        }

        return character;
    }

    /// <summary>
    /// Characters and game levels are captured only while a dungeon controller exists; without one,
    /// roomsData also keeps its previous value rather than being cleared.
    /// </summary>
    public void SaveData()
    {
        if (Global.dungeonController != null) {
            characters = new List<CharacterContainer>(SaveAllCharacterData(Global.dungeonController.characters));
            gameLevels = Global.gameLevels;
        }

        roomsData = Global.dungeonController != null ? SaveAllRoomData(Global.dungeonController.rooms) : roomsData;

        goldValue = SaveManager.inst.initialSave.goldValue;

        skillBook = SkillBook.inst.SaveSkills();
        skillBookTest = SkillBook.inst.allSkillsTest;

        // Copies progress into skillBookTest by position, so entry i of both lists must describe
        // the same skill, and skillBookTest needs at least as many entries as skillBook.
        for (int i = 0; i < skillBook.Count; i++) {
            skillBookTest[i].name = skillBook[i].name;
            skillBookTest[i].level = skillBook[i].level;
            skillBookTest[i].isLearned = skillBook[i].isLearned;
            skillBookTest[i].isGoldSkill = skillBook[i].isGoldSkill;
            skillBookTest[i].experience = skillBook[i].experience;
            skillBookTest[i].canUpgradeToGold = skillBook[i].canUpgradeToGold;
        }

        if (dungeonData != null)
            dungeonData.SaveData();

        // In dev-tool mode the stash field keeps whatever it already held.
        if (!SharedStash.inst.devTool)
            stash = SharedStash.inst.SaveStash();
    }


    /// <summary>
    /// Gold is restored from initialSave, not from this object's goldValue.
    /// </summary>
    public void LoadData()
    {
        Global.player.goldValue = SaveManager.inst.initialSave.goldValue;
        // The book is rebuilt from its definitions with the saved progress (skillBookTest): skillBook
        // shares its key "Skill book", so it is read from skillBookTest's entries and only tells that
        // a save is there.
        SkillBook.inst.allSkillsTest = skillBookTest;
        SkillBook.inst.allSkills = null;
        SkillBook.inst.InitialSkillBook();
        // Rooms, and through them the characters, are rebuilt before the stash and trader are
        // handed back to the game.
        LoadAllRoomData(roomsData);

        if (!SharedStash.inst.devTool)
            SharedStash.inst.LoadStash(stash);

        Global.trader = trader;

        if (gameLevels != null) {
            Global.gameLevels = gameLevels;
            // The current level index is one-based here: level 1 reads gameLevels[0], and an index
            // of 0 would fall outside the array.
            Global.dungeonEvent = gameLevels[Global.GetCurrentLevelIndex - 1].dungeonEvent;
        }
    }


    /// <summary>
    /// Returns null for a null list. For each room, the two entity grids, reveal flags, door
    /// states, tile positions and character IDs are copied into a new RoomDataContainer.
    /// </summary>
    private List<RoomDataContainer> SaveAllRoomData(List<Room> room)
    {
        if (room == null) return null;
        RoomDataContainer roomData;
        List<RoomDataContainer> roomList = new List<RoomDataContainer>();
        for (int i = 0; i < room.Count; i++) {
            roomData = new RoomDataContainer();
            roomData.roomID = room[i].roomID;

            //Pattern matrix for noninteractable entities
            int[,] array = new int[room[i].NonInteractableEntitiesArray.GetLength(0), room[i].NonInteractableEntitiesArray.GetLength(1)];

            List<bool> revealStatesNon = new List<bool>();
            for (int x = 0; x < array.GetLength(0); x++) {
                for (int z = 0; z < array.GetLength(1); z++) {
                    array[x, z] = room[i].NonInteractableEntitiesArray[x, z];
                }
            }

            foreach(NoninteractableEntity entity in room[i].noninteractableEnties) {
                revealStatesNon.Add(entity.isRevealed);
            }

            roomData.noninteractableEntiesArray = array;
            // Copied into a new list because revealStatesNon is cleared and reused for the
            // interactable entities below.
            roomData.noninteractableEntiesRevealState = new List<bool>(revealStatesNon);

            //Pattern matrix for interactable entities
            array = new int[room[i].InteractableEntitiesArray.GetLength(0), room[i].InteractableEntitiesArray.GetLength(1)];
            
            revealStatesNon.Clear();

            int entityIndex = 0;
            List<bool> doorBool = new List<bool>();

            // Scans the grid row by row and consumes the next interactable entity for each nonzero
            // cell, so the entity list must be in that same order. Example: nonzero cells [0,1]
            // and [1,0] map to entities 0 and 1, and a nonzero cell past the end of the list
            // records nothing. Door states are stored only for SimpleDoor entities, in that order,
            // which LoadAllRoomData relies on when reading them back.
            for (int x = 0; x < array.GetLength(0); x++) {
                for (int z = 0; z < array.GetLength(1); z++) {
                    array[x, z] = room[i].InteractableEntitiesArray[x, z];
                    if (array[x, z] != 0 && entityIndex < room[i].interactableEntities.Count) {
                        revealStatesNon.Add(room[i].interactableEntities[entityIndex].isRevealed);
                        if (room[i].interactableEntities[entityIndex] is SimpleDoor) {
                            doorBool.Add(((SimpleDoor)room[i].interactableEntities[entityIndex]).doorState);
                        }
                        entityIndex++;
                    }
                }
            }
            roomData.interactableEntiesArray = array;
            roomData.interactableEntiesRevealState = revealStatesNon.ToArray();

            roomData.doorState = doorBool;

            //Save the Tiles of a room
            Vector2[,] roomTilePositionArray = new Vector2[room[i].roomTilePosition.GetLength(0), room[i].roomTilePosition.GetLength(1)];

            for (int k = 0; k < roomTilePositionArray.GetLength(0); k++) {
                for (int l = 0; l < roomTilePositionArray.GetLength(1); l++) {
                    Vector2 tmp = new Vector2(room[i].roomTilePosition[k, l].x, room[i].roomTilePosition[k, l].y);
                    roomTilePositionArray[k, l] = tmp;
                }
            }
            roomData.roomTilePosition = roomTilePositionArray;

            // Only IDs are stored; LoadAllRoomData reconnects them to the loaded characters.
            roomData.charactersID = new int[room[i].characters.Count];
            for (int j = 0; j < roomData.charactersID.Length; j++) {
                roomData.charactersID[j] = room[i].characters[j].ID;
            }

            roomData.roomType = room[i].roomType;

            roomData.roomRevealed = room[i].roomRevealed;

            roomList.Add(roomData);
        }
        return roomList;
    }

    /// <summary>
    /// Does nothing unless the room list, dungeonData and a dungeon controller are all present. The
    /// order matters: maps are deserialized first, and characters are added before rooms so that
    /// character IDs can be resolved. Old rooms are destroyed before new ones are added, and
    /// geometry is generated only after dungeonData.LoadData.
    /// </summary>
    public void LoadAllRoomData(List<RoomDataContainer> conts)
    {
        if (conts == null || dungeonData == null || Global.dungeonController == null) return;

        PathController.collisionMap = MathHelper.DeserializeArray<bool>(dungeonData.colisionMap);
        dungeonData.dungeonMap = MathHelper.DeserializeArray<int>(dungeonData.serializableDungeonMap);

        // Appends to the controller's character list; it does not clear it first.
        LoadAllCharacterData(characters);

        //Destroys old items
        for (int i = 0; i < Global.dungeonController.rooms.Count; i++) {
            Global.dungeonController.rooms[i].DestroyRoom();
        }

        Global.dungeonController.rooms.Clear();

        for (int i = 0; i < conts.Count; i++) {

            //Set room Tiles Position
            Vector2[,] roomTilePositionArray = new Vector2[conts[i].roomTilePosition.GetLength(0), conts[i].roomTilePosition.GetLength(1)];
            for (int k = 0; k < roomTilePositionArray.GetLength(0); k++) {
                for (int l = 0; l < roomTilePositionArray.GetLength(1); l++) {
                    Vector2 tmp = new Vector2(conts[i].roomTilePosition[k, l].x, conts[i].roomTilePosition[k, l].y);
                    roomTilePositionArray[k, l] = tmp;
                }
            }

            // Reveal flags are read by index, so the rebuilt room must list its entities in the
            // order SaveAllRoomData wrote them.
            Room room = new Room(conts[i]);

            for (int j = 0; j < room.noninteractableEnties.Count; j++) {
                bool state = conts[i].noninteractableEntiesRevealState[j];
                // Renderers of revealed entities are switched off here. After the geometry is
                // generated, revealed rooms go through CombineMesh, and only rooms that are not
                // revealed get these renderers switched back on.
                if (state) {
                    room.noninteractableEnties[j].isRevealed = state;
                    MeshRenderer[] renderers = room.noninteractableEnties[j].gameObject.transform.GetComponentsInChildren<MeshRenderer>();

                    for (int k = 0; k < renderers.Length; k++) {
                        renderers[k].enabled = false;
                    }
                }

                UVCoordinateSetter[] uvCoordinateSetters = room.noninteractableEnties[j].gameObject.GetComponentsInChildren<UVCoordinateSetter>();

                for (int k = 0; k < uvCoordinateSetters.Length; k++) {
                    // Start is invoked directly so that the UV setters run on the newly built
                    // entities.
                    uvCoordinateSetters[k].Start();
                }
            }
            
            for (int j = 0; j < room.interactableEntities.Count; j++) {
                bool state = conts[i].interactableEntiesRevealState[j];
                if (state)
                    room.interactableEntities[j].isRevealed = state;
            }

            int doorIndex = 0;

            // Door states are consumed in the order of SimpleDoor entities, matching how they were
            // written, so doorState needs one entry per door.
            for (int j = 0; j < room.interactableEntities.Count; j++) {
                if (room.interactableEntities[j] is SimpleDoor) {
                    ((SimpleDoor)room.interactableEntities[j]).doorState = conts[i].doorState[doorIndex];
                    doorIndex++;
                }
            }

            //Used to set characters values
            bool found = false;
            // Each saved ID adds the first controller character with that ID; IDs with no match
            // are skipped.
            for (int j = 0; j < conts[i].charactersID.Length; j++) {
                for (int k = 0; k < Global.dungeonController.characters.Count; k++) {
                    if (conts[i].charactersID[j] == Global.dungeonController.characters[k].ID) {
                        room.characters.Add(Global.dungeonController.characters[k]);
                        break;
                    }
                }

                if (found) {
                    found = false;
                    break;
                }
            }

            Global.dungeonController.rooms.Add(room);
        }

        dungeonData.LoadData();

        DungeonMap.inst.GenerateGeometry(dungeonData.dungeonMap);

        for (int i = 0; i < Global.dungeonController.rooms.Count; i++) {
            if (Global.dungeonController.rooms[i].roomRevealed) {
                Global.dungeonController.rooms[i].CombineMesh();
            }
        }

        for (int i = 0; i < Global.dungeonController.rooms.Count; i++) {
            if (!Global.dungeonController.rooms[i].roomRevealed) {
                for (int j = 0; j < Global.dungeonController.rooms[i].noninteractableEnties.Count; j++) {
                    MeshRenderer[] renderers = Global.dungeonController.rooms[i].noninteractableEnties[j].gameObject.transform.GetComponentsInChildren<MeshRenderer>();
                    if (Global.dungeonController.rooms[i].noninteractableEnties[j].isRevealed) {
                        for (int k = 0; k < renderers.Length; k++) {
                            renderers[k].enabled = true;
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Restores the turn count, the dungeon event and the map into the initial save, loads dungeon
    /// objects and sets the map view bounds, all from the given container rather than this object's
    /// dungeonData.
    /// </summary>
    public void LoadDungeonData(DungeonDataContainer dungeonData)
    {
        Global.turnCounter = dungeonData.globalTicks;
        Global.dungeonEvent = dungeonData.dungeonEvent;
        SaveManager.inst.initialSave.dungeonData.dungeonMap = dungeonData.dungeonMap;

        dungeonData.LoadDungeonObjects(dungeonData.dungeonObjects);

        ActionBarMapView.minX = dungeonData.minX;
        ActionBarMapView.minZ = dungeonData.minZ;
        ActionBarMapView.maxX = dungeonData.maxX;
        ActionBarMapView.maxZ = dungeonData.maxZ;
    }
    /// <summary>
    /// Each Player is saved into its matching entry of _players, and that same container object is
    /// added to the returned list, so players and characters hold one instance for that player. A
    /// player with no matching entry is left out of the result.
    /// </summary>
    private List<CharacterContainer> SaveAllCharacterData(List<Character> character)
    {
        List<CharacterContainer> characterList = new List<CharacterContainer>();
        for (int i = 0; i < character.Count; i++) {
            //Left this for ease on updating save
            if (character[i] is Player) {
                for (int j = 0; j < _players.Count; j++) {
                    if (character[i].type.Equals(_players[j].characterEnum)) {
                        _players[j] = character[i].SaveCharacter();
                            characterList.Add(_players[j]);
                        break;
                    }
                }

                continue;
            }

            characterList.Add(character[i].SaveCharacter());
        }
        return characterList;
    }


    /// <summary>
    /// Works on a copy of the list. Each entry is built through Character.Factory, filled from its
    /// container and appended to the controller; the last Player in the list that is not Captured
    /// becomes Global.player.
    /// </summary>
    public void LoadAllCharacterData(List<CharacterContainer> cont)
    {
        List<CharacterContainer> charList = new List<CharacterContainer>(cont);

        for (int i = 0; i < charList.Count; i++) {
            Character temp = Character.Factory.Build(charList[i].characterEnum, null, false);
            temp = charList[i].LoadCharacter(temp);
            Global.dungeonController.characters.Add(temp);
            if (Global.dungeonController.characters[Global.dungeonController.characters.Count - 1] is Player) {
                if (!Global.dungeonController.characters[Global.dungeonController.characters.Count - 1].characterStatus.Contains(CharacterStatus.Captured))
                    Global.player = (Player)Global.dungeonController.characters[Global.dungeonController.characters.Count - 1];
            }
            temp = null;
        }
    }

    /// <summary>
    /// Clears the saved fields and resets the world map, skill book, stash, gold and trader. With
    /// disband false, legacy points are reset so that used points return to available; with disband
    /// true, each character's total is kept as available points.
    /// </summary>
    public void DeleteSave(bool disband = false)
    {
        //Resets all the player stats
        players = null;
        characters = null;
        roomsData = null;
        dungeonData = null;
        skillBook = null;
        gameLevels = null;
        Global.gameLevels = gameLevels;   // the new party's fresh levels
        Global.player = null;
        WorldMap.inst.characterLocation = null;
        WorldMap.inst.ResetMap();
        SkillBook.inst.ClearSkillBook();
        WorldMap.inst.characterLocation = new Dictionary<CharactersEnums, GameLevel>();
        stash = null;
        // The stash is replaced with an empty 6 by 24 grid, loaded, and then saved back, so the
        // stash field matches the emptied stash.
        SharedStash.inst.savedItems = null;
        SharedStash.inst.savedItems = new BaseItem[6, 24];

        if (!SharedStash.inst.devTool)
            SharedStash.inst.LoadStash(stash);

        if (!SharedStash.inst.devTool)
            stash = SharedStash.inst.SaveStash();

        SaveManager.inst.initialSave.goldValue = 0;
        // GameObject.Find only returns active objects, so a trader model that is already hidden is
        // left as it is.
        GameObject trader = GameObject.Find("TraderModel");
        if (trader != null)
        {
            trader.gameObject.SetActive(false);
        }
        monstersTypes = null;
        this.trader = null;


        selectedPlayer = CharactersEnums.Empty;

        if (!disband) {
            if (_legacyStats != null) {
                for (int i = 0; i < _legacyStats.Count; i++) {
                    _legacyStats[i].ResetStats();
                }
            }
        }
        else {
            if (_legacyStats != null) {
                for (int i = 0; i < _legacyStats.Count; i++) {
                    // Example: 3 available and 7 used give a total of 10, so after the reset 10
                    // are available and 0 are used.
                    int overallPoints = _legacyStats[i].totalLegacyPoint;
                    _legacyStats[i].ResetStats();
                    _legacyStats[i].availableLegacyPoints = overallPoints;
                }
            }
        }
    }

    /// <summary>
    /// Falls back to Global.player. The first container with the same type is replaced by a fresh
    /// save, and nothing changes when none matches.
    /// </summary>
    public void SavePlayerData(Player player = null)
    {
        Player tempPlayer = player != null ? player : Global.player;

        for (int i = 0; i < players.Count; i++) {
            if (players[i].characterEnum == tempPlayer.type) {
                players[i] = tempPlayer.SaveCharacter();
                return;
            }
        }
    }

    /// <summary>
    /// MemberwiseClone is shallow, so the copy shares its lists, stash and other reference fields
    /// with this object.
    /// </summary>
    public GameDataContainer Clone()
    {
        return base.MemberwiseClone() as GameDataContainer;
    }
}

/// <summary>
/// Legacy points for one character type, where the total is available plus used.
/// </summary>
public class LegacyPoints
{
    public LegacyPoints(CharactersEnums characterEnum)
    {
        this.characterEnum = characterEnum;
    }

    [fsProperty("Character enum")]
    public CharactersEnums characterEnum { get; set; }

    [fsProperty("Available legacy points")]
    public int availableLegacyPoints{ get; set; }

    [fsProperty("Used legacy points")]
    public int usedLegacyPoints { get; set; }
    public int totalLegacyPoint
    {
        get
        {
            return availableLegacyPoints + usedLegacyPoints;
        }
    }
    /// <summary>
    /// The getter adds the stat points left, with a negative count treated as 0, to the available
    /// legacy points.
    /// </summary>
    public int availablePoints
    {
        get
        {
            return (Global.player.levelIncreaseData.statPointsLeft > -1 ? Global.player.levelIncreaseData.statPointsLeft : 0 )+ availableLegacyPoints;
        }
        // Each set moves exactly one point, however far value is from the current total. A lower
        // value spends a point: from statPointsLeft while it is above 0, otherwise one legacy
        // point moves from available to used. An equal or higher value refunds: statPointsLeft
        // rises by one, and a legacy point returns only if statPointsLeft is still 0 or below
        // afterwards. Example: statPointsLeft 0, available 2 and used 0 give 2; setting 1 leaves
        // available 1 and used 1.
        set
        {
            if (value < (Global.player.levelIncreaseData.statPointsLeft > -1 ? Global.player.levelIncreaseData.statPointsLeft : 0) + availableLegacyPoints)
            {
                if (Global.player.levelIncreaseData.statPointsLeft > 0)
                {
                    Global.player.levelIncreaseData.statPointsLeft--;
                }
                else
                {
                    availableLegacyPoints--;
                    usedLegacyPoints++;
                }
            }
            else
            {
                if(Global.player.levelIncreaseData.statPointsLeft > 0)
                {
                    Global.player.levelIncreaseData.statPointsLeft++;
                }
                else
                {
                    Global.player.levelIncreaseData.statPointsLeft++;
                    if(Global.player.levelIncreaseData.statPointsLeft <= 0)
                    {
                        availableLegacyPoints++;
                        usedLegacyPoints--;
                    }
                }
            }

            // The level-up indicator follows the value passed in, not the recomputed total: it is
            // shown and animated for 1 or more, and stopped and hidden for 0 or less.
            if (value <= 0)
            {
                ActionBar.inst.levelUp.GetComponent<Animator>().Stop();
                ActionBar.inst.levelUp.gameObject.SetActive(false);
            }
            else if(value >= 1)
            {
                ActionBar.inst.levelUp.gameObject.SetActive(true);
                ActionBar.inst.levelUp.GetComponent<Animator>().Play("FreePointAnimation", 0);
            }
        }
    }
    public int overallLegacyPoints
    {
        get
        {
            return availableLegacyPoints + usedLegacyPoints;
        }
    }
    /// <summary>
    /// Returns used points to available, leaving the total unchanged.
    /// </summary>
    public void ResetStats()
    {
        availableLegacyPoints += usedLegacyPoints;
        usedLegacyPoints = 0;
    }
    public void AddStats()
    {
        availableLegacyPoints += 10;
    }
}


public class Resolution
{
    public int height { get; set; }
    public int refreshRate { get; set; }
    public int width { get; set; }
}

public class PlayerManagement
{
}

/// <summary>
/// Each 2D grid setter stores the array together with a list-of-lists copy, and the getter rebuilds
/// the array from that list when the cached field is null, as it is after deserialization.
/// </summary>
public struct RoomDataContainer
{
    [fsProperty("Room ID")]
    public int roomID;
    [fsIgnore]
    private int[,] _noninteractableEntiesArray;
    [fsProperty("Non interactable list")]
    public List<List<int>> serializableNoninteractableArray;
    [fsIgnore]
    public int[,] noninteractableEntiesArray
    {
        get
        {
            if (_noninteractableEntiesArray == null)
            {
                _noninteractableEntiesArray = MathHelper.DeserializeArray<int>(serializableNoninteractableArray);
            }
            return _noninteractableEntiesArray;
        }
        set
        {
            _noninteractableEntiesArray = value;
            serializableNoninteractableArray = MathHelper.SerializableArray<int>(value);
        }
    }

    [fsProperty("Non interactable reveal state list")]
    public List<bool> noninteractableEntiesRevealState;

    [fsIgnore]

    private int[,] _interactableEntiesArray;

    [fsProperty("Interactable list")]
    public List<List<int>> serializableInteractableArray;
    [fsIgnore]
    public int[,] interactableEntiesArray
    {
        get
        {
            if (_interactableEntiesArray == null)
            {
                _interactableEntiesArray = MathHelper.DeserializeArray<int>(serializableInteractableArray);
            }
            return _interactableEntiesArray;
        }
        set
        {
            _interactableEntiesArray = value;
            serializableInteractableArray = MathHelper.SerializableArray<int>(value);
        }
    }

    [fsProperty("Interactable reveal state")]
    public bool[] interactableEntiesRevealState;
    public List<bool> doorState;
    [fsIgnore]
    private Vector2[,] _roomTilePosition;


    [fsProperty("Room tiles position")]
    public List<List<Vector2>> serializableRoomTilePosition;
    public Vector2[,] roomTilePosition
    {
        get
        {
            if (_roomTilePosition == null) {
                _roomTilePosition = MathHelper.DeserializeArray<Vector2>(serializableRoomTilePosition);
            }
            return _roomTilePosition;
        }
        set
        {
            _roomTilePosition = value;
            serializableRoomTilePosition = MathHelper.SerializableArray<Vector2>(value);
        }
    }

    [fsProperty("Characters ID")]
    public int[] charactersID;

    [fsProperty("Room type")]
    public RoomType roomType;

    [fsProperty("Room reveal state")]
    public bool roomRevealed;
}
