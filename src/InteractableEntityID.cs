/*
 * Component on an entity's model that records, in each floor tile's FloorScript, which
 * interactable entity is standing on it. The link is set once at Start for objects without a
 * Rigidbody, and kept current by trigger enter and exit otherwise.
 */
using UnityEngine;

public class InteractableEntityID : MonoBehaviour
{
    public InteractableEntity entity;

    public InteractableEntityID(){}

    public void SetEntityReference(InteractableEntity entity)
    {
        this.entity = entity;
    }

    void Start()
    {
        if(gameObject.GetComponent<Rigidbody>() == null)
        {
            // The entity's position is used to find the floor tile, and that tile's FloorScript
            // gets this entity as entityAbove.
            NoninteractableEntity noninteractableEntity = Global.dungeonController.FindTileByPosition(entity.gameObject.transform.position);
            if (noninteractableEntity != null)
            {
                noninteractableEntity.gameObject.GetComponentInChildren<FloorScript>().entityAbove = entity;
            }
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if(col.GetComponent<FloorScript>() != null)
        {
            col.GetComponent<FloorScript>().entityAbove = entity;
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.GetComponent<FloorScript>() != null)
        {
            col.GetComponent<FloorScript>().entityAbove = null;
        }
    }
}
