/*
 * Applies the skill's effects to the caster as non-harmful buffs, with the first effect's value
 * zeroed, then waits briefly. For monsters it also records the use in the Monstropedia combat
 * data; the log uses the active skill line.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using System.Collections.Generic;
public class HealWoundsAction : SingleTargetSkillAction
{
    public HealWoundsAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
    }

    public override IEnumerator Coroutine()
    {
        damageData.isHarmful = false;
        damageData.effects[0].effectValue = 0;
        sourceCharacter.AddBuffs(damageData.effects);
        yield return new WaitForSeconds(0.1f);
        if (sourceCharacter is Monster)
        {
            Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, sourceCharacter, true);
        }
        status = ActionStatus.Finished;
    }
    /// <summary>
    /// Logs the action into the player's combat log
    /// </summary>
    public override void ActionLog()
    {
        CombatLog.inst.AddText(ActiveSkillLog());
    }
}
