/*
 * Applies the skill's damage data to the target at once, ends the caster's act and finishes after
 * half a second; the combat log gets a targetless skill line.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using System.Collections.Generic;
using System;

public class FreezingAction : SingleTargetSkillAction
{
    public FreezingAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
        this.animationTime = 2f;
    }

    public override IEnumerator Coroutine()
    {
        // Damage lands before any wait, so it is applied in the same frame the coroutine starts.
        targetCharacter.AddDamage(damageData);
        sourceCharacter.StopAct();
        yield return new WaitForSeconds(0.5f);
        status = ActionStatus.Finished;
    }

    /// <summary>
    /// Logs the action into the player's combat log
    /// </summary>
    public override void ActionLog()
    {
        CombatLog.inst.AddText(TargetlessSkillLog());
    }
}
