/*
 * Contract for components that are given a reference to their InteractableEntity.
 */
using UnityEngine;

public interface IInteractableEntity
{

    void SetEntityReference(InteractableEntity entity);

}
