/*
 * Sets up an ash pile prop when it starts. If no character stands on its tile, it passes that tile
 * to the collision map. It then picks a random mesh and reads the eight surrounding cells of the
 * saved dungeon map to fit the pile against walls. Meshes in the first three slots are rotated and
 * offset toward a matching pair of walls, with a default pose when no pair matches. Any other mesh
 * needs two walls in a row with a floor or drain floor beside them, or the object destroys itself.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class AshPileScript : MonoBehaviour {
    Vector3 position;
    public Mesh[] ashpiles;
    MeshFilter meshFilter;
    /// <summary>
    /// Map codes of the eight neighbouring cells in row-major order with the centre skipped, so
    /// indices 1, 3, 4 and 6 are the orthogonal neighbours.
    /// </summary>
    int[] validPositions = new int[8];
    /// <summary>
    /// Cell codes that the neighbour checks compare against.
    /// </summary>
    int wall = 10;
    int floor = 1;
    int drainFloor = 4;
    private void Start() {
        var list = Global.dungeonController.characters;
        bool isOnCharacterPosition = false;
        position = gameObject.transform.position;
        // Compares only x and z, so height is ignored; the break leaves just the inner loop, and
        // the remaining characters are still scanned.
        for (int i = 0; i < list.Count; i++) {
            for (int j = 0; j < list[i].GetTilesUnderCharacter.Length; j++) {
                if (position.x == list[i].GetTilesUnderCharacter[j].transform.position.x) {
                    if (position.z == list[i].GetTilesUnderCharacter[j].transform.position.z) {
                        isOnCharacterPosition = true;
                        break;
                    }
                }
            }
        }

        // Only a pile on a tile with no character under it is sent to the collision map, as a
        // one-tile element.
        if (!isOnCharacterPosition) 
            PathController.ChangeCollisionMapTileState(new CollisionElement[] { new CollisionElement(position, false, 1) });
        
        meshFilter = gameObject.GetComponent<MeshFilter>();
        // World x is negated and z is used as the row, so a pile at world (-5, 0, 7) reads map
        // cell [7, 5].
        int x = (int)-position.x;
        int y = (int)position.z;
        meshFilter.sharedMesh = ashpiles[UnityEngine.Random.Range(0, 3)];
        validPositions[0] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y - 1, x - 1];
        validPositions[1] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y - 1, x];
        validPositions[2] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y - 1, x + 1];
        validPositions[3] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y, x - 1];
        validPositions[4] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y, x + 1];
        validPositions[5] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y + 1, x - 1];
        validPositions[6] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y + 1, x];
        validPositions[7] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y + 1, x + 1];
        // Any mesh index can be drawn here; indices 0 to 2 get the wall-pair handling below,
        // higher ones the wall-and-floor handling.
        var rand = UnityEngine.Random.Range(0, ashpiles.Length);
        meshFilter.sharedMesh = ashpiles[rand];
        if (rand < 3) {
            // Picks again, this time among the first three meshes only.
            meshFilter.sharedMesh = ashpiles[UnityEngine.Random.Range(0, 3)];
            // The first matching wall pair decides the pose: neighbours 1 and 4, then 4 and 6,
            // then 3 and 6; with no match the 90-degree pose is used.
            if (validPositions[1] == wall && validPositions[4] == wall) {
                gameObject.transform.localEulerAngles = new Vector3(0, 180, 0);
                gameObject.transform.localPosition = new Vector3(-0.048f, 0, -0.091f);
            } else if (validPositions[4] == wall && validPositions[6] == wall) {
                gameObject.transform.localEulerAngles = new Vector3(0, 270, 0);
                gameObject.transform.localPosition = new Vector3(-0.084f, 0, 0.064f);
            } else if (validPositions[3] == wall && validPositions[6] == wall) {
                gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
                gameObject.transform.localPosition = new Vector3(0.08f, 0, 0.07f);
            } else {
                gameObject.transform.localEulerAngles = new Vector3(0, 90, 0);
                gameObject.transform.localPosition = new Vector3(0.062f, 0, -0.078f);
            }
            // Whatever pose was chosen, the pile is lowered to y -0.08 and keeps the x and z
            // offset it was given.
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, -0.08f, gameObject.transform.localPosition.z);
        } else {
            // Each test needs two walls in a row and a floor or drain floor next to them; the
            // first match sets the facing and returns, so later tests are skipped.
            if (validPositions[4] == wall && validPositions[7] == wall) {
                if (validPositions[6] == floor || validPositions[6] == drainFloor) {
                    gameObject.transform.localEulerAngles = new Vector3(0, 180, 0);
                    return;
                }
            }
            if (validPositions[5] == wall && validPositions[6] == wall) {
                if (validPositions[3] == floor || validPositions[3] == drainFloor) {
                    gameObject.transform.localEulerAngles = new Vector3(0, 270, 0);
                    return;
                }
            }
            if (validPositions[0] == wall && validPositions[3] == wall) {
                if (validPositions[2] == floor || validPositions[2] == drainFloor) {
                    gameObject.transform.localEulerAngles = new Vector3(0, 90, 0);
                    return;
                }
            }
            if (validPositions[1] == wall && validPositions[2] == wall) {
                if (validPositions[4] == floor || validPositions[4] == drainFloor) {
                    gameObject.transform.localEulerAngles = new Vector3(0, 90, 0);
                    return;
                }
            }
            // No wall-and-floor pattern fits this mesh, so the pile is removed.
            Destroy(gameObject);
        }
    }
}
