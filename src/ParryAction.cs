/*
 * Plays the parry sound and effect and applies the skill's effects to the attacker as buffs. The
 * action finishes after half a second, and a monster's use is recorded in the Monstropedia.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParryAction : SingleTargetSkillAction
{
   public ParryAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters) { }

    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayCounterAttackSound();

        // The effects go onto the user, so the damage data is flagged not harmful before they are
        // applied.
        damageData.isHarmful = false;
        sourceCharacter.AddBuffs(damageData.effects);

        var emitterItem = Object.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_Parry"));

        emitterItem.transform.position = sourceCharacter.movable.transform.position;

        yield return new WaitForSeconds(0.5f);

        if (sourceCharacter is Monster)
            Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, sourceCharacter, true);

        status = ActionStatus.Finished;
    }
   public override void ActionLog()
   {
       
   CombatLog.inst.AddText(TargetlessSkillLog());
}
}
