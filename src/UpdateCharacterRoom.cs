/*
 * Trigger handling for a living character: the player destroys path markers it reaches, and
 * stepping onto a floor moves the character into that floor's room and records the character on
 * the floor.
 */
using UnityEngine;

public class UpdateCharacterRoom : MonoBehaviour
{
    public Character thisCharacter;
    public EntityId entityId;
    /// <summary>
    /// Keeps the first floor's EntityId until a floor exit clears it, so later floor entries reuse
    /// the cached one.
    /// </summary>
    private bool resetEntity = false;
    public bool resetPath = false;

    void OnTriggerEnter(Collider collision)
    {
        // Characters with no health left ignore all triggers.
        if (thisCharacter.health.current <= 0)
            return;
        if (collision.gameObject.tag == "MovementPath" && thisCharacter == Global.player)
        {
            // A marker is removed only once the player is within 0.1 units of its centre.
            if (Vector3.Distance (collision.gameObject.transform.position, Global.player.movable.transform.position) < 0.1f)
            {
                ChangeMovementPathTexture pathTest = collision.gameObject.GetComponentInChildren<ChangeMovementPathTexture>();
                if (pathTest != null)
                {
                    // A marker with i of -1 or marked firstTile clears resetPath, so it is always
                    // destroyed.
                    if (pathTest.i == -1 || pathTest.firstTile)
                        resetPath = false;
                }
                if (resetPath == false)
                    Destroy(collision.gameObject);
            }
        }
        if (collision.gameObject.tag == "Floor")
        {
            if (resetEntity == false)
            {
                entityId = collision.gameObject.GetComponent<EntityId>();
                resetEntity = true;
            }
            if (entityId == null)
                return;
            if (thisCharacter.room != entityId.room)
            {
                entityId.room.AddCharacterToRoom(thisCharacter);
                thisCharacter.room = entityId.room;
                // The floor's entity is cast to NoninteractableEntity.
                thisCharacter.enitityUnderCharacter = (NoninteractableEntity)entityId.entity;
                // originRoom is set only by the first room change.
                if (thisCharacter.originRoom == null)
                    thisCharacter.originRoom = entityId.room;
            }
            FloorScript codeOfEntity = collision.gameObject.GetComponent<FloorScript>();
            // Adds a FloorScript when the floor lacks one.
            if (codeOfEntity == null)
                codeOfEntity = collision.gameObject.AddComponent<FloorScript>();
            codeOfEntity.entityAbove = thisCharacter;
        }
    }
    void OnTriggerExit(Collider collision)
    {
        if (collision.gameObject.tag == "Floor")
        {
            // Clears entityAbove on the cached EntityId, and the flag reset lets the next floor
            // entry fetch a new one.
            if (entityId != null)
                entityId.entityAbove = null;
            resetEntity = false;
        }
    }
}
