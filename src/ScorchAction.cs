/*
 * Casts a flame on one target. It sets the duration of the skill's second effect from that
 * effect's parameters, then damages the target, shows a flame particle there and plays the hit
 * animation. After a two-second wait, it checks the target's HP and combat state and finishes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ScorchAction: SingleTargetSkillAction {
    public ScorchAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters) {
        // Coroutine waits this long between the hit and the HP check.
        animationTime = 2f;
    }

    public override IEnumerator Coroutine() {
        Global.characterSound.PlayScorchSound();
        // The gold flag picks the effect list and max level picks the parameter index. For
        // example, a gold skill below max level uses goldEffects[1].parameters[0]. Each list needs
        // at least two effects, and each effect needs two parameters.
        if (currentSkill.isGoldSkill == false && currentSkill.maxLevel == false) {
            currentSkill.normalEffects[1].duration = (int)currentSkill.normalEffects[1].parameters[0];
        }
        else if (currentSkill.isGoldSkill == false && currentSkill.maxLevel == true) {
            currentSkill.normalEffects[1].duration = (int)currentSkill.normalEffects[1].parameters[1];
        }
        else if (currentSkill.isGoldSkill && currentSkill.maxLevel == false) {
            currentSkill.goldEffects[1].duration = (int)currentSkill.goldEffects[1].parameters[0];
        }
        else {
            currentSkill.goldEffects[1].duration = (int)currentSkill.goldEffects[1].parameters[1];
        }
        // Damage lands before the visuals, but the HP and combat checks wait until after the
        // animation time.
        AddDamage(damageData);
        int directionX = 0; int directionZ = 0;
        GetDirection(out directionX, out directionZ);
        GameObject emitterItem = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("CFX_Flame1"));
        emitterItem.transform.position = targetEntity.movable.transform.position;
        HitAnimation(targetCharacter, directionX, directionZ);
        
        yield return new WaitForSeconds(animationTime);
        CheckTargetCharacterHp(targetCharacter);
        CheckTargetCombat(targetCharacter);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(OffensiveSkillLog(null));
    }
}
