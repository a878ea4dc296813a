/*
 * Turns a prop to 0 or 90 degrees based on the four tiles beside it in the saved dungeon map;
 * objects named Barrel(Clone) keep their rotation.
 */
using UnityEngine;

public class WeaponRackScript : MonoBehaviour {
	public InteractableEntity thisEntity;
	private Vector3 position;
	private int x;
	private int y;
	private int[] validPositions = new int[4];

	private void Start(){
		position = base.gameObject.transform.position;
		// The column is the negated world x and the row is z; slots 0-3 read y+1, x+1, y-1 and
		// x-1, and all four must be inside the map.
		x = (int)-position.x;
		y = (int)position.z;

		validPositions[0] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y+1, x];
		validPositions[1] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y, x+1];
		validPositions[2] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y-1, x];
		validPositions[3] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y, x-1];

		if (gameObject.name != "Barrel(Clone)") {
			// Each test pairs a neighbour equal to 10 with an adjacent one equal to 1; when
			// neither group matches, the rotation is 0.
			if ((validPositions [0] == 10 && validPositions [1] == 1) || 
				(validPositions [3] == 10 && validPositions [0] == 1) || 
				(validPositions [2] == 1 && validPositions [3] == 10) || 
				(validPositions [1] == 1 && validPositions [2] == 10)) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 0f, 0f);
			}else if ((validPositions [1] == 10 && validPositions [2] == 1) || 
					  (validPositions [2] == 10 && validPositions [3] == 1) || 
					  (validPositions [0] == 1 && validPositions [1] == 10) || 
					  (validPositions [3] == 1 && validPositions [0] == 10)) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 90f, 0f);
			}else {
				gameObject.transform.localEulerAngles=new Vector3(0f, 0f, 0f);
			}
		}
	}
}
