/*
 * Saves and restores a stair's position and scale through the DungeonObjectsContainer property
 * list, applying the position to the parent object and the scale to a child named FloorWalls.
 */
using UnityEngine;

public class StairScript : MonoBehaviour, ISaveableData {
	public Vector3 position;
	public Vector3 scale;

	private GameObject _floorWalls;
	public GameObject floorWalls{
		get{
			if (_floorWalls == null) {
				Transform[] tranforms = gameObject.GetComponentsInChildren<Transform>();
				// GetComponentsInChildren includes this object itself; if no FloorWalls is found,
				// the field stays null and the search repeats on the next access.
				for (int i = 0; i < tranforms.Length; i++) {
					if (tranforms [i].name == "FloorWalls") {
						_floorWalls = tranforms [i].gameObject;
						break;
					}
				}
			}
			return _floorWalls;
		}
	}

	private GameObject _movable;
	public GameObject movable{
		get{
			if (_movable == null) {
				_movable = gameObject.transform.parent.gameObject;
			}
			return _movable;
		}
	}

	public DungeonObjectsContainer GetObjectsSaveData () {
		DungeonObjectsContainer container = new DungeonObjectsContainer ();
		container.propertyList.Add (position);
		container.propertyList.Add (scale);
		return container;
	}
	
	public void SetObjectsLoadeData (DungeonObjectsContainer data) {
		// Read order must match GetObjectsSaveData: position first, then scale.
		position = (Vector3)data.propertyList [0];
		scale = (Vector3)data.propertyList [1];
		movable.transform.position = position;
		floorWalls.transform.localScale = scale;
	}
}
