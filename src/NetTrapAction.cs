/*
 * Places a net trap on a floor tile next to the attacker. The constructor reads the trap duration
 * from actionParameters[1] and keeps a door target. The coroutine swaps a door for the empty tile
 * at its position and checks that the tile's FloorScript holds no skill entity. It then spawns the
 * trap, registers it as a SkillEntity and gives its controller the attacker, damage and duration.
 * If the tile cannot take a trap, the cooldown and mana cost are refunded and the action is
 * Cancelled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NetTrapAction : SingleTargetSkillAction
{
    private int duration;
    bool canPlace;

    private SimpleDoor door;

    public NetTrapAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {
        // A higher game speed shortens the throw, e.g. a game speed of 2 gives 0.0625 seconds.
        animationTime = 0.125f / (int)Global.gameSpeed;

        duration = (int)actionParameters[1];

        if (target is SimpleDoor)
            door = target as SimpleDoor;
    }

    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayNetTrapSound();

        canPlace = true;

        if (door != null)
        {
            // For a door target, the empty tile within range 1 of the attacker at the door's
            // position becomes the target, so the floor check below runs on that tile.
            var scripts = PathController.GetEmptyTiles(sourceCharacter.position, 1);
            for (var i = 0; i < scripts.Length; i++)
            {
                if (scripts[i].transform.position == targetEntity.gameObject.transform.position)
                {
                    targetEntity = scripts[i].entity;
                    break;
                }
            }
        }

        var floorScript = targetEntity.gameObject.GetComponentInChildren<FloorScript>();
        // A tile that already holds a skill entity, such as an earlier trap, cannot take another.
        if (floorScript == null || floorScript.skillEntityAbove != null)
            canPlace = false;

        if (canPlace)
        {
            int directionX = 0;
            int directionY = 0;
            // Sign of the offset toward the target on each axis, e.g. attacker x 3 and target x 4
            // gives directionX 1. Equal coordinates leave 0.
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

            var netTarp = Object.Instantiate(ResourceManager.GetObject<GameObject>("NetTrapItem"));
            // Layer 2 is Unity's built-in Ignore Raycast layer.
            netTarp.layer = 2;
            netTarp.transform.position = sourceCharacter.gameObject.transform.position + new Vector3(0, -1, 0);
            netTarp.transform.parent = Global.levelGeometry.transform;
            // Resting spot: one unit below the attacker, shifted one unit toward the target on
            // each axis that differs.
            netTarp.transform.position = new Vector3(netTarp.transform.position.x + directionX, netTarp.transform.position.y, netTarp.transform.position.z + directionY);

            var en = new SkillEntity(netTarp, targetEntity.room, true);
            sourceCharacter.room.interactableEntities.Add(en);
            // Marking the tile here makes later placements on it fail the check above.
            targetEntity.gameObject.GetComponentInChildren<FloorScript>().skillEntityAbove = en;

            netTarp.GetComponent<NetTrapControl>().master = sourceCharacter;
            netTarp.GetComponent<NetTrapControl>().damage = damageData;
            netTarp.GetComponent<NetTrapControl>().duration = duration;

            // Saves the resting spot and restarts the trap half a unit above the attacker. It then
            // tweens to 1.1 above the resting spot, which is 0.1 above the attacker's height.
            var itemPosition = netTarp.transform.position;
            netTarp.transform.position = sourceCharacter.gameObject.transform.position + new Vector3(0, 0.5f, 0);

            LeanTween.move(netTarp, itemPosition + new Vector3(0, 1.1f, 0), animationTime);

            if (sourceCharacter is Monster)
                Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, sourceCharacter, true);

            // Waits twice the throw time so the tween finishes before the action ends.
            yield return new WaitForSeconds(animationTime * 2);

            status = ActionStatus.Finished;
        }
        else
        {
            // Refunds the skill: resets the cooldown, returns the mana cost and refreshes the
            // action bar.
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
