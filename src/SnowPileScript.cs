/*
 * Places a snow pile decoration on a dungeon tile. Unless a character stands there, it marks the
 * tile in the path controller's collision map. It then picks a random mesh and rotates and offsets
 * it to fit the walls around it in the saved dungeon map. A pile whose neighbourhood fits none of
 * the patterns for its mesh is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(MeshFilter))]
public class SnowPileScript : MonoBehaviour {
	private Vector3 position;
	public Mesh[] snowpiles;
	private MeshFilter meshFilter;
	private int[] validPositions = new int[8];
	private int wall = 10;
	private int floor = 1;
	private int drainFloor = 4;
	
	private void Start(){
		List<Character> characters = Global.dungeonController.characters;
		bool isContainsCharacter = false;
		position = base.gameObject.transform.position;
		// Occupied means exact x and z equality with any tile under any character; the break
		// leaves only the inner loop.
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
		// The column is the negated world x and the row is z, so (-3, 0, 4) reads dungeonMap[4,
		// 3]; the tile needs a neighbour on every side inside the map.
		int x = (int)-position.x;
		int y = (int)position.z;
		meshFilter.sharedMesh=snowpiles[Random.Range(0, 3)];
		
		// Indices 0-2 hold row y-1 from x-1 to x+1, 3 and 4 the tiles left and right, and 5-7 row
		// y+1.
		validPositions[0] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y-1, x-1];
		validPositions[1] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y-1, x];
		validPositions[2] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y-1, x+1];
		validPositions[3] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y, x-1];
		validPositions[4] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y, x+1];
		validPositions[5] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y+1, x-1];
		validPositions[6] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y+1, x];
		validPositions[7] = SaveManager.inst.initialSave.dungeonData.dungeonMap[y+1, x+1];
		int index = Random.Range(0, snowpiles.Length);
		meshFilter.sharedMesh = snowpiles[index];
		// Meshes 0-2 need two walls at right angles, such as slots 1 and 4; each such pair gives
		// its own rotation and offset.
		if (index<3) {
			meshFilter.sharedMesh=snowpiles[Random.Range(0, 3)];
			if (validPositions[1]==wall&&validPositions[4]==wall) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 180f, 0f);
				gameObject.transform.localPosition=new Vector3(-0.048f, 0f, -0.091f);
			}else if (validPositions[4]==wall&&validPositions[6]==wall) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 270f, 0f);
				gameObject.transform.localPosition=new Vector3(-0.084f, 0f, 0.064f);
			}else if (validPositions[3]==wall&&validPositions[6]==wall) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 0f, 0f);
				gameObject.transform.localPosition=new Vector3(0.08f, 0f, 0.07f);
			}else if (validPositions[1]==wall&&validPositions[3]==wall) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 90f, 0f);
				gameObject.transform.localPosition=new Vector3(0.062f, 0f, -0.078f);
			}else {
				Destroy(gameObject);
			}
		}else {
			// Other meshes need two adjacent walls and a floor or drain floor beside them; the
			// first match sets the rotation.
			if (validPositions[4]==wall&&validPositions[7]==wall&&(validPositions[6]==floor||validPositions[6]==drainFloor)) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 180f, 0f);
			}else if (validPositions[5]==wall&&validPositions[6]==wall&&(validPositions[3]==floor||validPositions[3]==drainFloor)) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 270f, 0f);
			}else if (validPositions[0]==wall&&validPositions[3]==wall&&(validPositions[2]==floor||validPositions[2]==drainFloor)) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 90f, 0f);
			}else if (validPositions[1]==wall&&validPositions[2]==wall&&(validPositions[4]==floor||validPositions[4]==drainFloor)) {
				gameObject.transform.localEulerAngles=new Vector3(0f, 90f, 0f);
			}else {
				Destroy(gameObject);
			}
		}
	}
}
