/*
 * Fires a frost bolt projectile from the caster to the target, then applies damage, spawns an ice
 * hit effect shifted toward the hit direction, and plays the target's hit animation. The tween and
 * the coroutine wait use the same duration, distance divided by animationTime, so the bolt is
 * destroyed when it arrives.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using System.Collections.Generic;
using System;

public class FrostBoltAction : SingleTargetSkillAction
{
    public FrostBoltAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
            // Here animationTime works as a speed: at game speed 2 it is 18, so a 9-unit flight
            // takes 0.5 seconds.
            animationTime = 9 * (int)Global.gameSpeed;
    }
    public override IEnumerator Coroutine()
    {
        GameObject arrow = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX_FrostBolt"));
        arrow.transform.position = sourceCharacter.movable.transform.position;
        // Both ends of the flight are fixed at height 0.75, so the bolt flies level.
        arrow.transform.position = new Vector3(arrow.transform.position.x, 0.75f, arrow.transform.position.z);

        Vector3 newTargetPosition = new Vector3(targetPosition.x, 0.75f, targetPosition.z);

        // LookRotation of source minus target points the bolt's forward axis from the target back
        // toward the caster.
        arrow.transform.localRotation = Quaternion.LookRotation(sourceCharacter.gameObject.transform.position - targetEntity.gameObject.transform.position);
        Global.characterSound.PlayFrostBoltSound();
        LeanTween.move(arrow, newTargetPosition, Vector3.Distance(arrow.transform.position, newTargetPosition) / animationTime);
        yield return new WaitForSeconds(Vector3.Distance(arrow.transform.position, newTargetPosition) / animationTime);
        GameObject.Destroy(arrow);

        yield return new WaitForSeconds(0.1f);
        AddDamage(damageData);
        int directionX = 0;
        int directionZ = 0;
        GetDirection(out directionX, out directionZ);

        GameObject emitterItem = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_Ice_Hit"));
        // The hit effect is moved 0.25 units along each axis sign from GetDirection and raised 0.5
        // above the target.
        emitterItem.transform.position = targetEntity.movable.transform.position + new Vector3(0.25f * directionX, 0.5f, 0.25f * directionZ);

        HitAnimation(targetCharacter, directionX, directionZ);
        yield return new WaitForSeconds(0.5f);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(OffensiveSkillLog(null));
    }
}
