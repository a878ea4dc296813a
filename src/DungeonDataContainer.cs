/*
 * Saves and restores dungeon state: the tile map, the collision map, saveable level objects, the
 * turn counter, the current event and the map-view bounds. SaveData reads these from global and
 * static holders, and LoadData writes them back. The dungeonMap property links the live builder
 * array with its list form in the saved data. LoadDungeonObjects matches saved entries to existing
 * scene objects by position in the list and instantiates prefabs for any extra entries.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using FullSerializer;

public class DungeonDataContainer : IContainerBehavior
{
    [fsProperty("Collision map")]
    public List<List<bool>> colisionMap;
    [fsIgnore]
    int[,] _dungeonMap;
    [fsIgnore]
    public int[,] dungeonMap
    { 
        get {
            if (_dungeonMap == null)
            {
                if (Global.dungeonBuilder != null)
                {
                    _dungeonMap = Global.dungeonBuilder.dungeon;
                }
                else if (serializableDungeonMap != null)
                {
                    _dungeonMap = MathHelper.DeserializeArray<int>(serializableDungeonMap);
                }
            }
            return _dungeonMap; 
        }
        // Setting the map also replaces the builder's array when a builder exists.
        set 
        { 
            _dungeonMap = value;
            if (Global.dungeonBuilder != null)
            {
                Global.dungeonBuilder.dungeon = value;
            }
        }
    }
    [fsProperty("Dungeon map")]
    public List<List<int>> serializableDungeonMap;
    [fsProperty("Dungeon objects")]
    public DungeonObjectsContainer[] dungeonObjects;

    [fsProperty("Global ticks")]
    public int globalTicks;
    [fsProperty("Dungeon event")]
    public BaseEvent dungeonEvent;
    [fsProperty("Selected player")]
    public CharactersEnums selectedPlayer;
    public int level;

    public float minX; 
    public float minZ;
    public float maxX;
    public float maxZ;

    /// <summary>
    /// Geometry objects are saved only when levelGeometry exists, and the map and collision grid
    /// only when a builder exists. Otherwise their previously stored values stay as they are.
    /// </summary>
    public void SaveData()
    {

        dungeonEvent = Global.dungeonEvent;

        if (Global.levelGeometry != null)
        {
            dungeonObjects = SaveDungeonObjects();
        }
        if (Global.dungeonBuilder != null)
        {
            serializableDungeonMap = MathHelper.SerializableArray<int>(Global.dungeonBuilder.dungeon);
            colisionMap = MathHelper.SerializableArray<bool>(PathController.collisionMap);
        }
        globalTicks = Global.turnCounter;
        minX = ActionBarMapView.minX;
        minZ = ActionBarMapView.minZ;
        maxX = ActionBarMapView.maxX;
        maxZ = ActionBarMapView.maxZ;

        // Reading dungeonMap here can trigger the lazy load, and its result is stored into the
        // initial save's dungeon data.
        SaveManager.inst.initialSave.dungeonData.dungeonMap = dungeonMap;
    }

    public void LoadData()
    {
        Global.turnCounter = globalTicks;
        Global.dungeonEvent = dungeonEvent;
        SaveManager.inst.initialSave.dungeonData.dungeonMap = dungeonMap;

        if (colisionMap != null)
        {
            PathController.collisionMap = MathHelper.DeserializeArray<bool>(colisionMap);
        }

        // If saved objects exist, Global.levelGeometry must be set before this runs, because
        // LoadDungeonObjects walks its children.
        LoadDungeonObjects(dungeonObjects);

        ActionBarMapView.minX = minX;
        ActionBarMapView.minZ = minZ;
        ActionBarMapView.maxX = maxX;
        ActionBarMapView.maxZ = maxZ;
    }

    public DungeonObjectsContainer[] SaveDungeonObjects()
    {
        List<DungeonObjectsContainer> dungeonObjectsData = new List<DungeonObjectsContainer>();
        List<GameObject> saveableObjects = new List<GameObject>();

        for (int i = 0; i < Global.levelGeometry.transform.childCount; i++)
        {
            if (Global.levelGeometry.transform.GetChild(i).GetComponentInChildren<ISaveableData>() != null)
            {
                saveableObjects.Add(Global.levelGeometry.transform.GetChild(i).gameObject);
            }
        }

        for (int i = 0; i < saveableObjects.Count; i++)
        {
            dungeonObjectsData.Add(saveableObjects[i].GetComponentInChildren<ISaveableData>().GetObjectsSaveData());
        }

        return dungeonObjectsData.ToArray();
    }
        
    /// <summary>
    /// Pairs saveable children with saved entries by index, so the scene order must match the save
    /// order. Example: 3 entries and 2 saveable children restore the first two in place and
    /// instantiate the third.
    /// </summary>
    public void LoadDungeonObjects(DungeonObjectsContainer[] objectData)
    {
        if (objectData == null)
        {
            return;
        }

        List<GameObject> dungeonObjects = new List<GameObject>();

        for (int i = 0; i < Global.levelGeometry.transform.childCount; i++)
        {
            if (Global.levelGeometry.transform.GetChild(i).GetComponentInChildren<ISaveableData>() != null)
            {
                dungeonObjects.Add(Global.levelGeometry.transform.GetChild(i).gameObject);
            }
        }
        int count = 0;
        for (int i = 0; i < dungeonObjects.Count; i++)
        {
            dungeonObjects[i].GetComponentInChildren<ISaveableData>().SetObjectsLoadeData(objectData[i]);
            count++;
        }
        // Every entry without a matching scene object is created from its prefab path and then
        // loaded.
        for (; count != objectData.Length; count++)
        {
            GameObject thisObj = Global.dungeonController.InstantiateObject(objectData[count].GetPrefabPath);
            thisObj.GetComponentInChildren<ISaveableData>().SetObjectsLoadeData(objectData[count]);
        }
    }
}
