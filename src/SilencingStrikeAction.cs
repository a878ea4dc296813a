/*
 * Melee strike on one target: plays a sound, applies damage, plays a hit animation between source
 * and target, then finishes after half a second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class SilencingStrikeAction: SingleTargetSkillAction {
    public SilencingStrikeAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters) { }

    public override IEnumerator Coroutine() {
        Global.characterSound.PlaySilencingStrikeSound();
        int directionX = 0; int directionZ = 0;
        GetDirection(out directionX, out directionZ);
        // Damage is applied before the animation, and this action runs no HP or combat check
        // afterward.
        AddDamage(damageData);
        HitAnimation(sourceCharacter, targetCharacter, directionX, directionZ);
        yield return new WaitForSeconds(0.5f);
        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(TargetlessSkillLog());
    }
}
