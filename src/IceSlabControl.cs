/*
 * Runs an ice slab that blocks up to three tiles for a number of turns, some of them holding a
 * target character. The effectDuration setter ties the slab to the turn cycle. The first positive
 * value subscribes NextTurn, and a value of 1 or less frees each cube tile in the collision map,
 * clears the matching floor's skillEntityAbove, unsubscribes, then sinks and destroys the slab.
 * NextTurn lowers the duration and sinks the cube of any target that has died. Loading rebuilds
 * the cubes as children from the saved positions and marks their tiles again.
 */
using UnityEngine;
using System.Collections.Generic;

public class IceSlabControl : MonoBehaviour, ISaveableData {

    public Character master;
    /// <summary>
    /// target, cubes and iceCubes are parallel by index: the target in slot i is paired with
    /// cubes[i] when saving and with iceCubes[i] in NextTurn.
    /// </summary>
    public Character[] target = new Character[3];
    public Vector3[] cubes = new Vector3[3];
    public GameObject[] iceCubes = new GameObject[3];

    bool resetCollisionMap;
    bool disableSkillFinding;
    int skillIndex;
    public int _effectDuration;
    int index;
    int turnCounter;
    MeshRenderer[] renderers;
    Color[] startColor;

    public int effectDuration
    {
        get
        {
            return _effectDuration;
        }

        set
        {
            if(_effectDuration == 0 && value > 0)
            {             
                Global.dungeonController.onTurnChange += NextTurn;
            }
            _effectDuration = value;
            // Teardown fires at 1, not 0. A slab set to 3 is removed on the second turn change,
            // when NextTurn lowers it from 2 to 1.
            if (_effectDuration <= 1)
            {   
                foreach(var iceCube in cubes)
                {
                    // The box extends 0.5 units sideways and 1.5 up and down around the cube
                    // position. Only a floor whose x and z match exactly has its skillEntityAbove
                    // cleared.
                    Collider[] cols = Physics.OverlapBox(iceCube, new Vector3(0.5f, 1.5f, 0.5f));

                    PathController.ChangeCollisionMapTileState(new[] { new CollisionElement(iceCube, false, 1) });

                    for (int i = 0; i < cols.Length; i++)
                    {
                        var floor = cols[i].gameObject.GetComponentInChildren<FloorScript>();
                        if (floor != null)
                        {
                            if (iceCube.x == floor.transform.position.x && iceCube.z == floor.transform.position.z)
                            {
                                floor.skillEntityAbove = null;
                                break;
                            }
                        }
                    }
                }
                Global.dungeonController.onTurnChange -= NextTurn;
                // Sinking takes 0.2 seconds divided by the integer game speed, so at speed 2 it
                // lasts 0.1 seconds.
                LeanTween.move(gameObject, gameObject.transform.position + new Vector3(0, -1f, 0), 0.2f / (int)Global.gameSpeed).setOnComplete(() => Destroy(gameObject));
            }
        }
    }


    void Start()
    {
        // Records the index of the master's "Ice slab" skill, or -1 if absent, and the turn
        // counter at creation.
        if (master != null)
        {
            skillIndex = -1;
            for (int i = 0; i < master.skills.Length; i++)
            {
                if (master.skills[i] != null && master.skills[i].name == "Ice slab")
                {
                    skillIndex = i;
                    resetCollisionMap = true;
                    disableSkillFinding = true;

                    break;
                }
            }
            turnCounter = Global.turnCounter;
        }
    }

    private void OnDestroy()
    {
        if (master != null)
        {
            for (int i = 0; i < cubes.Length; i++)
            {
                // Frees the tile of each placed cube whose slot holds no target. Tiles under held
                // targets are left as they are.
                if (cubes[i] != Vector3.zero && (i >= target.Length || target[i] == null))
                {
                    PathController.ChangeCollisionMapTileState(new[] { new CollisionElement(cubes[i], false, 1) });
                }
            }
        }
    }

    /// <summary>
    /// Save layout: [0] master ID, [1] position, [2] non-zero cube positions, [3] one target ID per
    /// stored cube (-1 for none), [4] remaining duration. Empty slots are dropped, so the arrays can
    /// be shorter than 3.
    /// </summary>
    public DungeonObjectsContainer GetObjectsSaveData()
    {
        var container = new DungeonObjectsContainer();
        container.prefabName = "IceSlabItem";
        container.prefabPath = "Prefabs/ActionSkills/";
        container.propertyList.Add(master.ID);
        container.propertyList.Add(MathHelper.TranslateSimpleVector(transform.position));

        var vec = new List<SimpleVector3>();
        var targetIdList = new List<int>();


        for (int i = 0; i < cubes.Length; i++)
        {
            if(cubes[i] != default(Vector3))
            {
                vec.Add(MathHelper.TranslateSimpleVector(cubes[i]));
            }
           
        }
        container.propertyList.Add(vec.ToArray());

        for (int i = 0; i < target.Length; i++)
        {
            if (cubes[i] != default(Vector3))
            {
                targetIdList.Add(target[i] != null ? target[i].ID : -1);
            }

        }
        container.propertyList.Add(targetIdList.ToArray());
        container.propertyList.Add(_effectDuration);

        return container;
    }

    public void SetObjectsLoadeData(DungeonObjectsContainer data)
    {
        master = Global.dungeonController.GetCharacterByID((int)data.propertyList[0]);

        var pos = MathHelper.TranslateSimpleVector((SimpleVector3)data.propertyList[1]);
        // Height is forced to 0 and the root's own renderer is hidden; the child cubes built below
        // are what shows.
        transform.position = new Vector3(pos.x, 0, pos.z);
        transform.name = data.prefabName;
        
        if (transform.GetComponent<MeshRenderer>() != null)
        {
            transform.GetComponent<MeshRenderer>().enabled = false;
        }

        var storedCubes = MathHelper.TranslateSimpleVectorArray((SimpleVector3[])data.propertyList[2]);
        // cubes shrinks to the stored count while iceCubes keeps its three slots, so each cube is
        // written to both arrays at the same index.
        cubes = new Vector3[storedCubes.Length];

        for(int i = 0; i < cubes.Length; i++)
        {
            var cube = (GameObject)Instantiate(Resources.Load("Prefabs/ActionSkills/IceSlabItem"));
            cube.name = "ice";
            // Removing the copied IceSlabControl keeps each child cube from running a second slab
            // controller.
            Destroy(cube.GetComponent<IceSlabControl>());
            cube.GetComponent<Renderer>().material.color = new Color(0.5f, 0.5f, 1, 0.5f);
            cube.transform.parent = transform;
            cube.transform.position = new Vector3(storedCubes[i].x, 0, storedCubes[i].z);  

            // A tile reading false is written as true, the opposite of the false that teardown and
            // OnDestroy write for these tiles.
            if (!PathController.GetColisionMapState(cube.transform.position, 1))
            {
                PathController.ChangeCollisionMapTileState(new[] { new CollisionElement(MathHelper.TranslateVector(cube), !PathController.GetColisionMapState(MathHelper.TranslateVector(cube), 1), 1) });
            }
            cubes[i] = cube.transform.position;
            iceCubes[i] = cube;
        }

        var targetIdList = (int[])data.propertyList[3];
        target = new Character[targetIdList.Length];
        for (int i = 0; i < targetIdList.Length; i++)
        {
            target[i] = Global.dungeonController.GetCharacterByID(targetIdList[i]);
        }
        // Setting the duration hooks NextTurn again. Saves written without it keep none.
        if (data.propertyList.Count > 4)
            effectDuration = (int)data.propertyList[4];

    }

    void NextTurn()
    {
        // The decrement comes first, so a teardown triggered here still lets the dead-target loop
        // below run in the same call.
        effectDuration--;
        // set target on null, if he is dead and affected by ice slab
        for (int i = 0; i < target.Length; i++)
        {
            if (target[i] != null && iceCubes[i] != null && target[i].health.current <= 0)
            {
                var temp = iceCubes[i];
                target[i] = null;
                // The local copy keeps the closure on this cube after the slot is cleared. Once
                // the cube has sunk it is destroyed and its tile is written free. The cleared
                // target slot also makes OnDestroy treat this cube as empty.
                LeanTween.move(temp, temp.transform.position + new Vector3(0, -1f, 0), 0.25f / (int)Global.gameSpeed).setOnComplete(()=> 
                {
                    Destroy(temp);
                    PathController.ChangeCollisionMapTileState(new[] { new CollisionElement(temp.transform.position, false, 1) });                                                     
                });
            }
        }
        
    }
        
}
