/*
 * Passable snow pile entity that only forwards construction to its base; its UpdateResources does
 * nothing.
 */
using UnityEngine;

public class SnowPile : PassableInteractableEntity
{
    public SnowPile(GameObject gameObject, InteractableEntityType entityType, Animator entityAnimator, Animator interactableAnimator, bool doorState):base(gameObject, entityType, entityAnimator, interactableAnimator, doorState)
	{

	}

	public override void UpdateResources() 
	{
		
	}
}
