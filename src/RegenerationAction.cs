/*
 * Heals the target by applying the skill's damage data as non-harmful with the first effect's
 * value zeroed. It keeps the data AddDamage returns, shows a star effect half a unit above the
 * caster and finishes after 0.3 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RegenerationAction : SingleTargetSkillAction {


    public RegenerationAction(Character source = null, BaseEntity target = null,params object[] actionParameters) : base (source, target, actionParameters) {
    }

    public override IEnumerator Coroutine()
    {
        damageData.isHarmful = false;
        damageData.effects[0].effectValue = 0;
        // Reassigning damageData means later reads in this action, including the log, see the
        // object AddDamage returned.
        damageData = targetCharacter.AddDamage(damageData);
        GameObject particleEffect = (GameObject)MonoBehaviour.Instantiate(ResourceManager.GetObject<GameObject>("CFX_SoftStar"));
        particleEffect.transform.position = sourceCharacter.position + new Vector3(0, 0.5f, 0);
    
        yield return new WaitForSeconds(0.3f);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(ActiveSkillLog());
    }
}
