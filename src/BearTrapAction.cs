/*
 * Places a bear trap on the floor tile in front of the caster. When the target is a door, the
 * target is swapped to the adjacent empty floor tile at the same position. The tile must then have
 * a floor and no skill entity on it. A placed trap is registered as a skill entity in the room and
 * on the floor, configured with the caster, damage and duration, and tossed into place by a tween.
 * If placement fails, the cooldown and mana are refunded and the action ends Cancelled.
 */
using UnityEngine;
using System.Collections;

public class BearTrapAction : SingleTargetSkillAction {
    private int duration;
    private bool canPlace;

    private SimpleDoor door;

    public BearTrapAction (Character source,BaseEntity target, params object[] actionParameters)
    : base(source, target, actionParameters)
    {
        // Animation time shrinks as game speed rises; for example, a gameSpeed of 2 gives 0.0625
        // seconds.
        animationTime = 0.125f / (int)Global.gameSpeed;
        // The second action parameter must be a boxed int holding the trap's duration.
        duration = (int)actionParameters[1];
        if (target is SimpleDoor)
        {
            door = target as SimpleDoor;
        }
    }

    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayWeaponStrikeSound();
        canPlace = true;

        if (door != null)
        {
            // Only empty tiles within one step of the caster are searched, and the first one whose
            // position equals the door's replaces the target.
            FloorScript[] scripts = PathController.GetEmptyTiles(sourceCharacter.position, 1, false);

            for (int i = 0; i < scripts.Length; i++)
            {
                if (scripts[i].transform.position == targetEntity.gameObject.transform.position)
                {
                    targetEntity = scripts[i].entity;
                    break;
                }
            }
        }
        FloorScript fs = targetEntity.gameObject.GetComponentInChildren<FloorScript>();

        // Only one skill entity may sit on a tile, so an occupied tile, or one with no floor, cancels placement.
        if (fs == null || fs.skillEntityAbove != null)
        {
            canPlace = false;
        }
        
        if (canPlace == true)
        {
            int directionX = 0, directionY = 0;

            // Each direction is -1, 0 or 1 from comparing caster and target on x and z, so the
            // trap lands one step toward the target, diagonals included.
            if (sourceCharacter.gameObject.transform.position.x > targetPosition.x)
            {
                directionX = -1;
            }
            else if (sourceCharacter.gameObject.transform.position.x < targetPosition.x)
            {
                directionX = 1;
            }

            if (sourceCharacter.gameObject.transform.position.z > targetPosition.z)
            {
                directionY = -1;
            }
            else if (sourceCharacter.gameObject.transform.position.z < targetPosition.z)
            {
                directionY = 1;
            }

            GameObject bearTrap = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("BearTrapItem")) as GameObject;
            bearTrap.layer = 2; // disables gizmos collision
            bearTrap.gameObject.transform.position = sourceCharacter.gameObject.transform.position + new Vector3(0.0f, -1.0f, 0.0f);
            bearTrap.transform.parent = Global.levelGeometry.transform;
            bearTrap.transform.Translate(new Vector3(directionX, 0.0f, directionY));

            SkillEntity skillEntity = new SkillEntity(bearTrap, targetEntity.room, true);

            sourceCharacter.room.interactableEntities.Add(skillEntity);

            // puts an entity above a floor so the hero doesnt walk over it
            targetEntity.gameObject.GetComponentInChildren<FloorScript>().skillEntityAbove = skillEntity;

            bearTrap.GetComponent<BearTrapControl>().master = sourceCharacter;
            bearTrap.GetComponent<BearTrapControl>().damage = damageData;
            bearTrap.GetComponent<BearTrapControl>().duration = duration;

            // The final spot is kept, then the trap jumps to 0.5 above the caster and tweens to
            // that spot raised by 1.1. Because the spot was one unit below the caster, the trap
            // ends 0.1 above the caster's height.
            Vector3 itemPosition = bearTrap.transform.position;
            bearTrap.gameObject.transform.position = sourceCharacter.gameObject.transform.position + new Vector3(0.0f, 0.5f, 0.0f);
            LeanTween.move(bearTrap.gameObject, itemPosition + new Vector3(0.0f, 1.1f, 0.0f), animationTime);

            yield return new WaitForSeconds(animationTime * 2);
            
            status = ActionStatus.Finished;
        }
        else
        {
            // The refund zeroes the cooldown, returns the mana cost and refreshes the action bar,
            // so the skill shows as usable again.
            damageData.skill.currentCooldown = 0;
            sourceCharacter.mana.current += damageData.skill.manaCost;
            ActionBar.inst.UpdateActionBar(true, false);
            status = ActionStatus.Cancelled;
        }
        
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(TargetlessSkillLog());
    }
}
