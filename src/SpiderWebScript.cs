/*
 * Places a spider web decoration on a dungeon tile. Unless a character stands there, it marks the
 * tile in the path controller's collision map. It then picks a random mesh and turns it to face
 * the walls around it in the saved dungeon map. Which wall patterns apply depends on whether the
 * mesh index is below 3, exactly 3, or above.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(MeshFilter))]
public class SpiderWebScript : MonoBehaviour {
	private Vector3 position;
	public Mesh[] spiderwebs;
	private MeshFilter meshFilter;
	private int[] validPositions = new int[8];
	private int wall = 10;
	private int floor = 1;
	private int drainFloor = 4;
	
	private void Start(){
		List<Character> characters = Global.dungeonController.characters;
		bool isContainsCharacter = false;
		position = base.gameObject.transform.position;
		// A tile counts as occupied when a character tile has exactly equal x and z.
		for (int i = 0; i < characters.Count; i++) {
			for (int j = 0; j < characters[i].GetTilesUnderCharacter.Length; j++) {
				if (position.x == characters[i].GetTilesUnderCharacter [j].transform.position.x) {
					if (position.z == characters[i].GetTilesUnderCharacter [j].transform.position.z) {
						isContainsCharacter = true;
						break;
					}
				}
			}
		}
		if (!isContainsCharacter) {
			PathController.ChangeCollisionMapTileState(new CollisionElement[]{new CollisionElement(position, false, 1)});
		}
		meshFilter = base.gameObject.GetComponent<MeshFilter>();
		// x is the negated world x and y is the world z, so (-6, 0, 2) reads dungeonMap[2, 6]; all
		// eight neighbours must be inside the map.
		int x = (int)-position.x;
		int y = (int)position.z;
		meshFilter.sharedMesh=spiderwebs[Random.Range(0, 3)];
		
		// Slots 0-2 are row y-1 from left to right, 3 and 4 are the tiles left and right, and 5-7
		// are row y+1.
		validPositions[0] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y-1, x-1];
		validPositions[1] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y-1, x];
		validPositions[2] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y-1, x+1];
		validPositions[3] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y, x-1];
		validPositions[4] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y, x+1];
		validPositions[5] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y+1, x-1];
		validPositions[6] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y+1, x];
		validPositions[7] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y+1, x+1];
		int index = Random.Range(0, spiderwebs.Length);
		meshFilter.sharedMesh = spiderwebs[index];
		// Webs with meshes 0-2 are never destroyed: with no matching wall pair they keep their
		// current rotation.
		if (index<3) {
			meshFilter.sharedMesh=spiderwebs[Random.Range(0, 3)];
			if (validPositions[1]==wall&&validPositions[4]==wall) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 90f, 0f);
			}else if (validPositions[4]==wall&&validPositions[6]==wall) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 180f, 0f);
			}else if (validPositions[3]==wall&&validPositions[6]==wall) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 270f, 0f);
			}
		}else if (index==3) {
			if (validPositions[0]==wall&&validPositions[1]==wall&&(validPositions[3]==floor||validPositions[3]==drainFloor)) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 90f, 0f);
			}else if (validPositions[4]==wall&&validPositions[2]==wall&&(validPositions[1]==floor||validPositions[1]==drainFloor)) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 180f, 0f);
			}else if (validPositions[7]==wall&&validPositions[6]==wall&&(validPositions[4]==floor||validPositions[4]==drainFloor)) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 270f, 0f);
			}else if (validPositions[3]==wall&&validPositions[5]==wall&&(validPositions[6]==floor||validPositions[6]==drainFloor)) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 0f, 0f);
			}else {
				Destroy(gameObject);
			}
		}else {
			// Meshes from index 4 up check another set of wall pairs and floors, and are destroyed
			// when none match.
			if (validPositions[4]==wall&&validPositions[7]==wall&&(validPositions[6]==floor||validPositions[6]==drainFloor)) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 90f, 0f);
			}else if (validPositions[5]==wall&&validPositions[6]==wall&&(validPositions[3]==floor||validPositions[3]==drainFloor)) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 180f, 0f);
			}else if (validPositions[0]==wall&&validPositions[3]==wall&&(validPositions[2]==floor||validPositions[2]==drainFloor)) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 270f, 0f);
			}else if (validPositions[1]==wall&&validPositions[2]==wall&&(validPositions[4]==floor||validPositions[4]==drainFloor)) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 0f, 0f);
			}else {
				Destroy(gameObject);
			}
		}
		
	}
}
