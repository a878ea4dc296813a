/*
 * Two save contracts: one returns save data of a chosen type, the other gets and sets dungeon
 * object data.
 */
using UnityEngine;

public interface ISaveGameData<T>
{
    T SaveGameData();
}

public interface ISaveableData
{
    DungeonObjectsContainer GetObjectsSaveData();
    void SetObjectsLoadeData(DungeonObjectsContainer data);
}
