/*
 * Turns a prop when it starts to face a neighbouring floor cell found by raycasts in the four
 * horizontal directions. The prop's own colliders are disabled during the casts so they do not hit
 * the prop itself, then set back to their earlier states. A direction is kept only if its first
 * hit lies on a map cell equal to one of the two codes. A kept direction whose opposite was
 * dropped is preferred; otherwise one is picked at random.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Collider))]
public class PropRotater : MonoBehaviour {

    void Start() {
        int drainFloor = 1;
        int floor = 4;
        int numberOfSeconds = 10;
        Collider[] colliders = GetComponentsInChildren<Collider>();
        bool[] startState = new bool[colliders.Length];
        for (int i = 0; i < colliders.Length; i++) {
            startState[i] = colliders[i].enabled;
            colliders[i].enabled = false;
        }

        Vector3 startPos = gameObject.transform.position;
        RaycastHit hit;
        List<Vector3> dir = new List<Vector3>() { Vector3.forward, Vector3.back, Vector3.right, Vector3.left };
        for (int i = 0; i < dir.Count; i++) {
            if (Physics.Raycast(new Ray(startPos, dir[i]), out hit)) {
                int x = (int)-hit.collider.gameObject.transform.position.x;
                int y = (int)hit.collider.gameObject.transform.position.z;                
                // EqualsOne tests the cell against both codes; a failing direction is zeroed and
                // then removed below.
                dir[i] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y, x].EqualsOne(drainFloor, floor) ? dir[i] : Vector3.zero;
            } else {
                dir[i] = Vector3.zero;
            }
            if (dir[i] == Vector3.zero)
                dir.RemoveAt(i--);
        }

        int exclusiveIndex = -1;
        if (dir.Count < 4) {
            for (int i = 0; i < dir.Count; i++) {
                if (!dir.Contains(-dir[i])) {
                    exclusiveIndex = i;
                    break;
                }
            }
        }
        
        if (dir.Count != 0) {
            int index = exclusiveIndex == -1 ? Random.Range(0, dir.Count) : exclusiveIndex;
            // Casts again in the chosen direction so the prop can look at the object it hits.
            if (Physics.Raycast(new Ray(startPos, dir[index]), out hit)) {
                transform.LookAt(hit.collider.gameObject.transform);
            }
            // Shows the chosen direction in the scene view for numberOfSeconds.
            Debug.DrawRay(startPos, dir[index], Color.cyan, numberOfSeconds);
        }

        for (int i = 0; i < colliders.Length; i++) {
            colliders[i].enabled = startState[i];
        }
    }
}
