/*
 * Sinks and raises a contiguous run of vertices in a shared mesh with LeanTween value tweens, and
 * once onInitialPosition is set it also moves this object and whatever stands on it. SetVertices
 * must run first to supply the mesh and index range. MoveUp, MoveDown and PlayAnimation tween an
 * offset that updateValue applies as a change from lastValue, so the run's displacement tracks
 * minus the latest tweened value. SetInitialPosition snaps the run to the -15 start of
 * PlayAnimation, and that tween's completion sets onInitialPosition.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoveVertex : MonoBehaviour
{
	public Mesh globalMesh;
	private Vector3[] initialVertices;
	private Vector3[] vertices;
	private List<int> verticesIndex;
	private float lastValue;

	public bool onInitialPosition;

	//Object on floor
	private bool aboveIsCharacter;
	private GameObject _objectAbove;
	/// <summary>
	/// Recomputed while empty or while it holds a character, since characters move; a found
	/// interactable entity stays cached. Entities on this floor's tile, or on the tile of
	/// entityAbove, win over characters; for a character, the first child of its object is used.
	/// Returns null when there is no FloorScript.
	/// </summary>
	private GameObject objectAbove
	{
		get
		{
			if(_objectAbove == null || aboveIsCharacter)
			{
				FloorScript floorSctipt = gameObject.GetComponent<FloorScript>();
				if(floorSctipt == null)
					return null;

				for(int i = 0; i < floorSctipt.room.interactableEntities.Count; i++)
				{
					if(floorSctipt.room.interactableEntities[i].location == floorSctipt.entity.location || (floorSctipt.entityAbove != null && floorSctipt.entityAbove.location == floorSctipt.room.interactableEntities[i].location))
					{
						_objectAbove = floorSctipt.room.interactableEntities[i].gameObject;
						aboveIsCharacter = false;
						break;
					}
				}
				if(_objectAbove == null || aboveIsCharacter)
				{
					_objectAbove = null;
					aboveIsCharacter = false;
					for(int i = 0; i < floorSctipt.room.characters.Count; i++)
					{
						if(floorSctipt.room.characters[i].location == floorSctipt.entity.location)
						{
							_objectAbove = floorSctipt.room.characters[i].gameObject.transform.GetChild(0).gameObject;
							aboveIsCharacter = true;
							break;
						}
					}
				}
			}
			return _objectAbove;
		}
	}
	
	/// <summary>
	/// 100 marks "not read yet"; the first use caches this object's world y as the base that
	/// updateValue offsets from.
	/// </summary>
	private float _y = 100f;
	private float y
	{
		get
		{
			if(_y == 100f)
			{
				_y = transform.position.y;
			}
			return _y;
		}
	}


	public void SetVertices(Mesh globalMesh, List<int>verticesIndex)
	{
		this.globalMesh = globalMesh;
		initialVertices = globalMesh.vertices;
		vertices = globalMesh.vertices;
		this.verticesIndex = verticesIndex;
	}
	public void MoveUp()
	{
		if(verticesIndex == null)
			return;
		LeanTween.value(gameObject, updateValue, 0f, -0.05f, 0.35f).setEase(LeanTweenType.easeInOutQuad);
	}
	public void MoveDown()
	{
		if(verticesIndex == null)
			return;
		LeanTween.value(gameObject, updateValue, -0.05f, 0.0f, 0.35f).setEase(LeanTweenType.easeInOutQuad);
	}
	
	
	public void PlayAnimation()
	{
		if(globalMesh == null)
			return;
			
		LTDescr temp = LeanTween.value(gameObject, updateValue, -15f, 0f, 1.0f).setEase(LeanTweenType.easeInOutQuad);
		temp.onComplete = () =>
		{
			onInitialPosition = true;
		};
	}
	public void SetInitialPosition()
	{
		if(onInitialPosition)
			return;
		vertices = globalMesh.vertices;
		for(int i = verticesIndex[0]; i < verticesIndex[verticesIndex.Count - 1] + 1; i++)
		{
			// Example: with lastValue 0 each vertex rises by 15, matching a tweened value of -15,
			// which lastValue now records so PlayAnimation's tween from -15 to 0 lowers them back.
			vertices[i].y += 15f +lastValue;
		}
		lastValue = -15f;
		globalMesh.vertices = vertices;
	}
	private void updateValue(float val)
	{
		if(onInitialPosition)
		{
			gameObject.transform.position = new Vector3(gameObject.transform.position.x, y - val, gameObject.transform.position.z);
			if(objectAbove != null)
				objectAbove.transform.position = new Vector3(objectAbove.transform.position.x, y - val, objectAbove.transform.position.z);
		}
		// Mesh.vertices returns a copy, so the array is fetched again, edited and assigned back
		// for the change to reach the mesh.
		vertices = globalMesh.vertices;
		// Only the first and last indices are read, so the list must describe an ascending
		// contiguous run.
		for(int i = verticesIndex[0]; i < verticesIndex[verticesIndex.Count - 1] + 1; i++)
		{
			// Applies only the change since the previous call: going from lastValue -0.05 to val 0
			// lowers each vertex by 0.05.
			vertices[i].y -= val - lastValue;
		}
		lastValue = val;
		globalMesh.vertices = vertices;

	}
	


}
