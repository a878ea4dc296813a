/*
 * Raises a spike when a character steps onto the trap, damages that character through the floor
 * tile's FloorScript, then lowers the spike. Start looks up the floor tile under the trap and
 * records the spike's resting height. The target field allows one character at a time. A new entry
 * is ignored until the current target exits, and colliders tagged "MovementPath" are ignored.
 */
using System.Collections;
using UnityEngine;


public class SpikeTrap : MonoBehaviour {
    private EntityId entityID;
    private FloorScript floorScript;
    private Transform spike;
    private Character target;
    private float spikeY;


    private void Start() {
        entityID = gameObject.GetComponent<EntityId>();
        NoninteractableEntity entity = Global.dungeonController.FindTileByPosition(entityID.room, entityID.entity.gameObject.transform.position);
        floorScript = entity.gameObject.GetComponentInChildren<FloorScript>();

        // 0: Tile Holder, 1: Spike Renderer, 2: Bone Particle System, 3: Light
        spike = GetComponentsInChildren<Transform>()[1];
        // Resting height that the coroutine lowers the spike back to.
        spikeY = spike.localPosition.y;
    }


    public void OnTriggerEnter(Collider other) {
        if(other.gameObject.transform.tag != "MovementPath") {
            UpdateCharacterRoom characterUpdateRoom = other.gameObject.GetComponentInChildren<UpdateCharacterRoom>();

            // Triggers only when no target is held, so a second character entering while the first
            // is still inside is not hit.
            if(characterUpdateRoom != null && spike != null && spike.gameObject != null && target == null) {
                target = characterUpdateRoom.thisCharacter;

                StartCoroutine(Coroutine(target));
            }
        }
    }


    public void OnTriggerExit(Collider other) {
        if(other.gameObject.transform.tag != "MovementPath") {
            UpdateCharacterRoom characterUpdateRoom = other.gameObject.GetComponentInChildren<UpdateCharacterRoom>();

            // Clears the target only when the character leaving is the one being held.
            if(characterUpdateRoom != null && spike != null && spike.gameObject != null && target != null && target == characterUpdateRoom.thisCharacter) {
                target = null;
            }
        }
    }


    public IEnumerator Coroutine(Character character) {
        Global.characterSound.PlaySpikeTrapSound();

        // Rise up animation and do damage after raised
        LeanTween.moveLocalY(spike.gameObject, 0, 0.2f).setEase(LeanTweenType.easeOutExpo).onComplete = () => {
            floorScript.AddDrainFloorDamage(character, ElementType.Physical);
        };

        // The wait counts from the start of the rise. The spike then drops over 0.3 s, and the
        // target is not cleared here, so a character standing still is hit once.
        yield return new WaitForSeconds(1.2f);

        // Reset back down
        LeanTween.moveLocalY(spike.gameObject, spikeY, 0.3f).setEase(LeanTweenType.easeInBack);
    }
}
