/*
 * Places a poison trap one step from the caster toward the target tile, or cancels and refunds the
 * skill when the tile lacks a FloorScript or already holds a skill entity. Door targets are first
 * resolved to the matching empty neighbouring tile. On success the first two effects get their
 * durations from the action parameters, the second effect is made non-harmful, and the third is as
 * well for a max-level gold skill cast by the player. The trap is then spawned, registered in the
 * caster's room, linked to the tile and configured with the caster, the damage data and a
 * lifetime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PoisonTrapAction : SingleTargetSkillAction {

    private int duration;
    private bool canPlace;
    private SimpleDoor door;

    public PoisonTrapAction(Character source = null, BaseEntity target = null,params object[] actionParameters) : base (source, target, actionParameters) {
          // Shorter at higher game speed: at speed 2 the wait is 0.0625 s, doubled to 0.125 s once
          // the trap is placed.
          animationTime = 0.125f / (int)Global.gameSpeed;
          // Index 3 sets the trap controller's lifetime; indices 1 and 2 are read later for the
          // effect durations.
          duration = (int)actionParameters[3];
          if (target is SimpleDoor)
          {
              door = target as SimpleDoor;
          }
    }

    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayPoisonTrapSound();
        canPlace = true;
        if (door != null)
        {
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
            if (targetfloor.skillEntityAbove != null)
            {
                canPlace = false;
            }
        }
        else
        {
            canPlace = false;
        }

        if (canPlace)
        {
            // Both the first and second effects get the same initial duration: parameter 2 when
            // the skill is at max level and the caster is the player, parameter 1 otherwise, so
            // monsters never use the max-level value.
            damageData.effects[0].intitialDuration = damageData.effects[1].intitialDuration = currentSkill.maxLevel && sourceCharacter == Global.player ? (int)actionParameters[2] : (int)actionParameters[1];
            // A zero first-effect value is raised to 1 so the trap is never given a value of zero.
            if (damageData.effects[0].effectValue == 0)
                damageData.effects[0].effectValue = 1;
            damageData.effects[1].isHarmful = false;
            // Only this gold, max-level, player-cast path touches effects[2], so the skill data
            // must hold a third effect there.
            if(currentSkill.isGoldSkill && currentSkill.maxLevel && sourceCharacter == Global.player){
                damageData.effects[2].isHarmful = false;
            }
            int directionX = 0;
            int directionY = 0;
            GetDirection(out directionX, out directionY);
            GameObject poisonTrap = (GameObject)MonoBehaviour.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_PoisonTrap"));
            // The trap is placed from the caster's position plus the direction step, not from
            // targetfloor: direction (1, 0) puts it one unit along +X and 0.1 below the caster.
            poisonTrap.transform.position = sourceCharacter.gameObject.transform.position + new Vector3(directionX, -0.1f, directionY);
            poisonTrap.transform.parent = Global.levelGeometry.transform;
            SkillEntity fireEntity = new SkillEntity(poisonTrap, targetEntity.room);
            sourceCharacter.room.interactableEntities.Add(fireEntity);
            // Storing the entity on the tile is what makes a later cast on this tile fail the
            // skillEntityAbove check and refund.
            targetfloor.skillEntityAbove = fireEntity;
            poisonTrap.GetComponent<Poisontrapcontrol>().master = sourceCharacter;
            poisonTrap.GetComponent<Poisontrapcontrol>().damage = damageData;
            poisonTrap.GetComponent<Poisontrapcontrol>().duration = duration;
            poisonTrap.layer = 2;
            yield return new WaitForSeconds(animationTime * 2);
            sourceCharacter.StopAct();
            status = ActionStatus.Finished;
        }
        else
        {
            // Same refund as the trail: cooldown cleared, mana cost returned, action bar
            // refreshed, status Cancelled without StopAct.
            damageData.skill.currentCooldown = 0;
            sourceCharacter.mana.current += damageData.skill.manaCost;
            ActionBar.inst.UpdateActionBar();

            status = ActionStatus.Cancelled;
        }
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(TargetlessSkillLog());
    }
}
