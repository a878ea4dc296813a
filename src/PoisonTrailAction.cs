/*
 * Places one poison trail on the targeted floor tile, or cancels and refunds the skill when that
 * tile has no FloorScript or already holds a skill entity. A door target is first swapped for the
 * matching empty tile next to the caster. On success the first effect's value is recomputed from
 * the caster's melee damage, and the trail is spawned, registered in the caster's room and linked
 * to its tile. Its controller gets the caster, the damage data and a fixed duration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PoisonTrailAction : SingleTargetSkillAction {

    private Vector3 oldPosition;
    private int duration;
    private bool canPlace;
    private SimpleDoor door;

    public PoisonTrailAction(Character source = null, BaseEntity target = null,params object[] actionParameters) : base (source, target, actionParameters)
    {
        animationTime = 0.3f;
        // Fixed lifetime handed to the trail controller; it is not read from the skill data.
        duration = 3;
        if (target is SimpleDoor)
        {
            door = target as SimpleDoor;
        }
    }

    public override IEnumerator Coroutine()
    {
        canPlace = true;
        if (door != null)
        {
            // When aiming at a door, the empty tiles within 1 of the caster are scanned for one at
            // the door's world position, and that tile's entity becomes the target; if none
            // matches, the door stays the target.
            FloorScript[] tiles = PathController.GetEmptyTiles(sourceCharacter.position, 1);
            for (int i = 0; i < tiles.Length; i++)
            {
                if (tiles[i].transform.position == targetEntity.gameObject.transform.position)
                {
                    targetEntity = tiles[i].entity;
                    break;
                }
            }
        }
        FloorScript targetfloor = targetEntity.gameObject.GetComponentInChildren<FloorScript>();
        if (targetfloor != null)
        {
            if(targetfloor.skillEntityAbove != null)
            {
                canPlace = false;
            }
        }
        
        if (targetfloor == null)
        {
            canPlace = false;
        }
        if (canPlace)
        {
            int directionX = 0;
            int directionY = 0;
            // Example: melee damage 20 with modifier 0.5 gives an effect value of 10;
            // Mathf.RoundToInt returns the even integer for halves, so 12.5 becomes 12.
            damageData.effects[0].effectValue = Mathf.RoundToInt(sourceCharacter.GetDamage(WeaponDamageType.Melee).damageValue * damageData.effects[0].modifier);
            GetDirection(out directionX, out directionY);
            GameObject poisonTrail = (GameObject)MonoBehaviour.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_PoisonTrail"));
            poisonTrail.transform.position = targetfloor.transform.position;
            poisonTrail.transform.parent = Global.levelGeometry.transform;
            SkillEntity fireEntity = new SkillEntity(poisonTrail, targetfloor.room);
            sourceCharacter.room.interactableEntities.Add(fireEntity);
            targetfloor.skillEntityAbove = fireEntity;
            poisonTrail.GetComponent<PoisonTrailController>().master = sourceCharacter;
            damageData.sourceCharacter = sourceCharacter;
            poisonTrail.GetComponent<PoisonTrailController>().damage = damageData;
            poisonTrail.GetComponent<PoisonTrailController>().duration = duration;
            // Layer 2 is Unity's built-in Ignore Raycast layer, so default raycasts pass through
            // the trail.
            poisonTrail.layer = 2;
            yield return new WaitForSeconds(animationTime * 2);
            sourceCharacter.StopAct();
            status = ActionStatus.Finished;
        }
        else
        {
            // On cancel the cooldown is cleared, the mana cost is given back and the action bar is
            // refreshed so the skill shows as usable again; StopAct is not called on this path.
            damageData.skill.currentCooldown = 0;
            sourceCharacter.mana.current += damageData.skill.manaCost;
            ActionBar.inst.UpdateActionBar();
            status = ActionStatus.Cancelled;
        }
    }

    public override void ActionLog()
    {
        
    }
}
