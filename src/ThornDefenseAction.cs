/*
 * Adds the first effect of damageData to the caster as a buff, shows a thorn particle effect half
 * a unit to the caster's side, waits 0.5 s, stops the caster and finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


public class ThornDefenseAction : SingleTargetSkillAction
{
    public ThornDefenseAction(Character source = default(Character), BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {

    }

    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayThornDefenceSound();
        // The damage data is marked as not harmful before the buff is added. Only effects[0] is
        // applied; any further effects are ignored.
        damageData.isHarmful = false;
        sourceCharacter.AddBuff(damageData.effects[0]);

        GameObject emitterItem = Object.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_ThornDefense"));
        emitterItem.transform.position = sourceCharacter.movable.transform.position + new Vector3(0.5f, 0, 0);

        yield return new WaitForSeconds(0.5f);

        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {
        // Writes the targetless log entry when the action is logged.
        CombatLog.inst.AddText(TargetlessSkillLog());
    }
}
