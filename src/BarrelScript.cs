/*
 * Turns a barrel when it starts to one of four fixed angles, chosen by the first neighbour that is
 * not code 1 in the saved dungeon map, checked in the order y+1, x+1, y-1, x-1. The x and y fields
 * are then overwritten with a unit offset tied to that side, or with zero when all four neighbours
 * are 1.
 */
using UnityEngine;

public class BarrelScript : MonoBehaviour {

    Vector3 position;
    int x;
    int y;
    bool chestIsAtWall;
    int[] validPositions = new int[4];
    private void Start()
    {
        position = gameObject.transform.position;
        // Same mapping as the other props: the negated world x is the column and z is the row.
        x = (int)-position.x;
        y = (int)position.z;
        validPositions[0] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y + 1 , x];
        validPositions[1] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y, x + 1];
        validPositions[2] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y - 1 , x];
        validPositions[3] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y, x - 1];

        // Only the first non-1 neighbour counts, so a barrel with several such neighbours takes
        // the angle of the earliest one in this order.
        if (validPositions[0] != 1)
        {
            gameObject.transform.localEulerAngles = new Vector3(0, 270, 0);
            x = 0;
            y = -1;
            chestIsAtWall = true;
        }
        else if (validPositions[1] != 1)
        {
            gameObject.transform.localEulerAngles = new Vector3(0, 180, 0);
            x = 1;
            y = 0;
            chestIsAtWall = true;
        }
        else if (validPositions[2] != 1)
        {
            gameObject.transform.localEulerAngles = new Vector3(0, 90, 0);
            x = 0;
            y = 1;
            chestIsAtWall = true;
        }
        else if (validPositions[3] != 1)
        {
            gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
            x = -1;
            y = 0;
            chestIsAtWall = true;
        }

        if (!chestIsAtWall)
        {
            x = 0;
            y = 0;
        }
    }
}
