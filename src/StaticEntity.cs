/*
 * Base for entities whose location is copied from the base value at construction and changes only
 * through ChangeLocation. The parameterless constructor leaves the location at (0,0).
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class StaticEntity : BaseEntity
{
	private Vector2 _location;
	public List<Vector2> gridCoordinates = new List<Vector2>();

	
	public override Vector2 location {
		get {
			return _location;
		}
	}

	public StaticEntity(GameObject gameObject, Animator entityAnimator) : base(gameObject, entityAnimator)
	{
		_location = base.location;
	}

	public StaticEntity()
	{

	}
	
	public void ChangeLocation(Vector2 location)
	{
		_location = location;
	}
}
