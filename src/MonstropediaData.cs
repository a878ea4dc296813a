/*
 * Holds the saved state of the whole Monstropedia: one unlock flag per tileset, a fixed array of
 * ten dictionaries of MonsterData keyed by string, and a flag for whether it has been opened.
 * Clone makes a deep copy through a FullSerializer round trip, unlike the shallow
 * MonsterData.Clone.
 */
using System;
using System.Linq;
using System.Collections.Generic;

[System.Serializable]
[FullSerializer.fsObject("1")]
public class MonstropediaData {

    [FullSerializer.fsProperty("Tilesets")]
    public bool[] tilesetsLockState {get; set;}
    [FullSerializer.fsProperty("Monster Data")]
    public Dictionary<string, MonsterData>[] monsterDataList { get; set; }
    [FullSerializer.fsProperty("Monstropedia Is Opened")]
    public bool monstropediaNotOpened { get; set; }

    public MonstropediaData()
    {
        // Every tileset starts locked except the first.
        tilesetsLockState = Enumerable.Repeat(false, WorldDesignManager.TILESET_COUNT).ToArray();
        tilesetsLockState[0] = true;
        monstropediaNotOpened = true;
        monsterDataList = new Dictionary<string, MonsterData>[10];
        for (int i = 0; i < monsterDataList.Length; i++)
        {
            monsterDataList[i] = new Dictionary<string, MonsterData>();
        }
    }

    private static object GetCopy(object input)
    {
        FullSerializer.fsSerializer serializer = new FullSerializer.fsSerializer();
        FullSerializer.fsData data;
        // Serializing and then deserializing builds a new object graph from the same fsProperty
        // keys used for saving.
        serializer.TrySerialize(input.GetType(), input, out data);
        object result = null;
        serializer.TryDeserialize(data, input.GetType(), ref result);
        return result;
    }

    public MonstropediaData Clone()
    {
        return GetCopy(this) as MonstropediaData;
    }

    public void UnlockTilesetByGameProgress()
    {
        monstropediaNotOpened = false;
        // Tileset i unlocks when level 10i + 1 is completed: i = 1 reads level 11, and i = 9 reads
        // level 91. A level that is not completed sets the flag back to false.
        for (int i = 1; i < 10; i++)
        {
            tilesetsLockState[i] = Global.gameLevels[(i+1)*10 -9].isCompleted;
        }
    }

    public void UnlockTileset(int currentLevel, TilesetButtons buttons)
    {
        // Levels 10n + 1 through 10n + 10 map to tileset n. For example, level 10 gives 0, level
        // 11 gives 1, and level 20 gives 1. The button is updated only on the first unlock.
        int tilesetId = currentLevel % 10 == 0 ? (currentLevel - 1) / 10 : currentLevel / 10;
        if (!tilesetsLockState[tilesetId])
        {
            tilesetsLockState[tilesetId] = true;
            buttons.UpdateTilesetButtonState(tilesetId, true);
        }
    }

}
