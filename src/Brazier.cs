/*
 * Brazier entity that passes its construction data to the interactable base and leaves resources
 * unchanged when asked to update them.
 */
using UnityEngine;

public class Brazier : InteractableEntity
{
    public Brazier(GameObject gameObject, InteractableEntityType entityType, Animator entityAnimator, Animator interactableAnimator, bool doorState) : base(gameObject, entityType, entityAnimator, interactableAnimator)
    {
    }

    public override void UpdateResources()
    { 
    }
}
