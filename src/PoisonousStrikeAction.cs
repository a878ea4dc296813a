/*
 * Performs a melee poison strike. It sets the second effect's initial duration from the skill's
 * gold or normal effect parameters, applies the damage data, and spawns a hit effect half a unit
 * from the caster toward the target while the hit animation plays. After half a second it marks
 * the action finished and checks the target's health and combat state.
 */
using UnityEngine;
using System.Collections;

public class PoisonousStrikeAction : SingleTargetSkillAction {


    public PoisonousStrikeAction(Character source = null, BaseEntity target = null,params object[] actionParameters) : base (source, target, actionParameters) {
    }

    public override IEnumerator Coroutine()
    {
        if (currentSkill.isGoldSkill)
        {
            // In both the gold and normal tables, parameter 1 is the max-level duration and
            // parameter 0 the lower-level one.
            if(currentSkill.maxLevel){
                damageData.effects[1].intitialDuration = (int)currentSkill.goldEffects[1].parameters[1];
            }else{
                damageData.effects[1].intitialDuration = (int)currentSkill.goldEffects[1].parameters[0];
            }   
        }
        else
        {
            if(currentSkill.maxLevel){
                damageData.effects[1].intitialDuration = (int)currentSkill.normalEffects[1].parameters[1];
            }else{
                damageData.effects[1].intitialDuration = (int)currentSkill.normalEffects[1].parameters[0];
            }   
        }

        Global.characterSound.PlayPoisonousStrikeSound();
        // Damage is applied before the effect and animation, so the target's health has already
        // changed when the checks after the wait run.
        AddDamage(damageData);
        int directionX = 0;
        int directionZ = 0;
        GetDirection(out directionX, out directionZ);
        GameObject emitterItem = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CartoonFight"));
        emitterItem.transform.position = sourceCharacter.movable.gameObject.transform.position + new Vector3(0.5f * directionX, 0.5f, 0.5f * directionZ);
        HitAnimation(sourceCharacter, targetCharacter, directionX, directionZ);
        yield return new WaitForSeconds(0.5f);
        // Status becomes Finished before the HP and combat checks, and StopAct is not called in
        // this action.
        status = ActionStatus.Finished;
        CheckTargetCharacterHp(targetCharacter);
        CheckTargetCombat(targetCharacter);
        yield return new WaitForEndOfFrame();
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(OffensiveSkillLog(null));
    }
}
