/*
 * Makes the acting character kill itself: after it stops acting and one second passes, its current
 * health is reduced by its full maximum. When the caster is a Boss, the action finishes at once
 * without any effect.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using System.Collections.Generic;
using System;

public class FreezeToDeathAction : SingleTargetSkillAction
{
    public FreezeToDeathAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
        this.animationTime = 2f;
    }

    public override IEnumerator Coroutine()
    {
        if (sourceCharacter is Boss)
        {
            status = ActionStatus.Finished;
            yield break;
        }
        sourceCharacter.StopAct();
        yield return new WaitForSeconds(1f);
        // Subtracting max rather than setting zero leaves current at or below zero whatever it
        // started at.
        sourceCharacter.health.current -= sourceCharacter.health.max;
        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {
    }
}
