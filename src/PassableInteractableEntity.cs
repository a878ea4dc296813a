/*
 * Abstract base for passable entities such as snow piles and spider webs; its constructor only
 * forwards the object, type and animators to InteractableEntity.
 */
using UnityEngine;

public abstract class PassableInteractableEntity : InteractableEntity 
{
	public PassableInteractableEntity(GameObject gameObject, InteractableEntityType entityType, Animator entityAnimator, Animator interactableAnimator, bool doorState):base(gameObject, entityType, entityAnimator, interactableAnimator)
	{

	}

}
