/*
 * Adds all effects of damageData to the caster as non-harmful buffs, shows a glow effect half a
 * unit above the caster, records monster casts in the Monstropedia, and finishes after 0.5 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


public class WarCryAction : SingleTargetSkillAction
{
    public WarCryAction(Character source = default(Character), BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {

    }

    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayWarCrySound();
        damageData.isHarmful = false;
        sourceCharacter.AddBuffs(damageData.effects);

        GameObject particleEffect = Object.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_LightGlow_A_Air"));
        particleEffect.transform.position = sourceCharacter.position + new Vector3(0, 0.5f, 0);

        // Only casts by Monster characters are recorded.
        if (sourceCharacter is Monster)
        {
            Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, sourceCharacter, true);
        }

        yield return new WaitForSeconds(0.5f);

        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(TargetlessSkillLog());
    }
}
