/*
 * Base for static entities the player can interact with. It stores the interaction type and
 * animator and decides from the type list whether shots pass through the entity. It also attaches
 * an InteractableEntityID to the first transform tagged "Model", so hits on the model can be
 * traced back to this entity.
 */
using UnityEngine;

public abstract class InteractableEntity : StaticEntity
{
    public Animator interactableAnimator; 

    public InteractableEntityType entityType;

    public InteractableEntityType[] isShootable = new InteractableEntityType[] { InteractableEntityType.Brazier, InteractableEntityType.SpiderWeb, InteractableEntityType.SnowPile, InteractableEntityType.AshPile, InteractableEntityType.SandPile, InteractableEntityType.TableWithChairs, InteractableEntityType.SpikeTrap };

    public InteractableEntity(GameObject gameObject, InteractableEntityType entityType, Animator entityAnimator, Animator interactableAnimator) : base(gameObject, entityAnimator)
    {
        this.entityType = entityType;
        this.interactableAnimator = interactableAnimator;
        
        // The two flags are always opposite: types listed in isShootable let shots through, and
        // all others block them.
        canShootThrough = ExtensionMethods.EqualsArrayElement(entityType, isShootable);

        imposibleShootThrough = !ExtensionMethods.EqualsArrayElement(entityType, isShootable);

        // GetComponentsInChildren includes the root object itself; only the first match tagged
        // "Model" is given the ID component.
        Transform[] allChildren = gameObject.GetComponentsInChildren<Transform>();       

        foreach (var childObject in allChildren)
        {
            if (childObject.tag == "Model")
            {
                childObject.gameObject.AddComponent<InteractableEntityID>().entity = this;
                break;
            }
        }
    }

    public InteractableEntity()
    {

    }
}
