/*
 * Handles drain-floor tiles. It sits under a FloorScript, applies Air drain damage to the first
 * character that enters, and remembers that character until it leaves. Each FixedUpdate it runs
 * the floor's drain state only when the entity is revealed and the player is near, and otherwise
 * turns off all the floor's effects.
 */
using UnityEngine;

public class DrainFloorDamageTriggerScript : MonoBehaviour {


    private NoninteractableEntity entity;
    private FloorScript floor;
    /// <summary>
    /// The character now standing on the tile; while it is set, other characters entering are
    /// ignored.
    /// </summary>
    private Character target;
    CameraMovement _cameraMov;

    /// <summary>
    /// Found on the main camera the first time it is needed, then cached.
    /// </summary>
    private CameraMovement cameraMov
    {
        get
        {
            if(_cameraMov == null)
            {
                _cameraMov = Camera.main.GetComponent<CameraMovement>();
            }
            return _cameraMov;
        }
    }

	// Use this for initialization
	void Start () {
        // The floor and entity are set here, so trigger events that arrive before Start are
        // ignored by the null check on entity.
        floor = gameObject.GetComponentInParent<FloorScript>();
        entity = floor.entity;    
	}
	
    public void OnTriggerEnter(Collider other)
    {
        // Skips colliders tagged MovementPath and floors that are not drain floors.
        if (entity != null && other.gameObject.transform.tag != "MovementPath" && entity.type == NonInteractableEntityType.DrainFloor)
        {
            UpdateCharacterRoom otherChar = other.gameObject.GetComponentInChildren<UpdateCharacterRoom>();

            if (otherChar != null && otherChar != null && target == null)
            {
                // A charging character crosses without being damaged or becoming the target.
                if (!(otherChar.thisCharacter.currentAction is ChargeAction))
                {
                    target = otherChar.thisCharacter;
                    floor.AddDrainFloorDamage(other.gameObject.GetComponentInChildren<UpdateCharacterRoom>().thisCharacter,ElementType.Air);
                    Global.uiSound.PlayDrainFloorOneShot();
                }
            }
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (entity != null && other.gameObject.transform.tag != "MovementPath" && entity.type == NonInteractableEntityType.DrainFloor)
        {
            UpdateCharacterRoom otherChar = other.gameObject.GetComponentInChildren<UpdateCharacterRoom>();
            if (otherChar != null && otherChar != null && target != null)
            {
                // Only the tracked character leaving frees the tile for the next one.
                if (target == otherChar.thisCharacter)
                {
                    target = null;
                }
            }
        }
    }
    void FixedUpdate()
    {
        if (entity != null && entity.isRevealed)
        {
            // The radius is 1.5 × zoom level, e.g. 12 units at zoom 8, or 15 units without a
            // CameraMovement.
            if (Vector3.Distance(Global.player.gameObject.transform.position, transform.position) < 1.5 * (cameraMov == null ? 10 : cameraMov.zoomLevel))
            {
                floor.ChangeDrainFloorState();
                return;
            }
        }

        // Reached when the tile is unrevealed, has no entity or is out of range, and it switches
        // off every effect object.
        for (int i = 0; i < floor.effects.Length; i++)
        {
            floor.effects[i].SetActive(false);
        }

    }
}
