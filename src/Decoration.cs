/*
 * Loot entity whose constructor forwards every argument to Loot, so it gets Loot's chest and
 * drop-chance setup.
 */
using UnityEngine;

public class Decoration : Loot
{
    public Decoration(GameObject gameObject, GameObject chestItem, InteractableEntityType entityType, Animator entityAnimator, Animator interactableAnimator) : base(gameObject, chestItem, entityType, entityAnimator, interactableAnimator)
    {
    }
}
