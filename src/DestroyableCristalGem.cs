/*
 * Quest interactable entity with only an empty parameterless constructor.
 */
using UnityEngine;

public class DestroyableCristalGem : QuestInteractableEntity
{
    public DestroyableCristalGem()
    {
    }
}
