/*
 * Scenery entity with no interaction; setting its type marks the object and every child static for
 * walls, stairs and floor under walls, and non-static for any other type.
 */
using UnityEngine;

public class NoninteractableEntity : StaticEntity
{
	private NonInteractableEntityType _type;
	
	public NoninteractableEntity(GameObject gameObject, Animator entityAnimator, NonInteractableEntityType type) : base(gameObject, entityAnimator)
	{
		// Goes through the property so the static flags are applied at construction.
		this.type = type;
	}

	/// <summary>
	/// Stale, które nie mają interakcji
	/// </summary>
	public NonInteractableEntityType type
	{
		get { return _type; }
		set
		{
			_type = value;
			bool isStatic = _type == NonInteractableEntityType.Wall || _type == NonInteractableEntityType.Stairs || _type == NonInteractableEntityType.FloorUnderWall;
			Transform[] t=gameObject.GetComponentsInChildren<Transform>();
			for (int i=0; i<t.Length; i++)
			{
				t[i].gameObject.isStatic=isStatic;
			}
		}
	}


	public override void UpdateResources()
	{
		
	}
}
