/*
 * Performs a melee hit. It blocks input, applies damage, spawns a hit effect offset toward the
 * target, plays the hit animation and checks the target's HP. After 0.5 s it marks the action
 * Finished and releases input.
 */
using System.Collections;
using UnityEngine;

public class WeaponStrikeAction : SingleTargetSkillAction
{
    public WeaponStrikeAction(Character source = default(Character), BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {

    }

    public override IEnumerator Coroutine()
    {
        InputBlocker.inst.blockEnable = true;
        distance = Vector3.Distance((Vector3)sourceCharacter.TranslateVector(), (Vector3)targetEntity.TranslateVector());
        Global.characterSound.PlayWeaponStrikeSound();
        // damageData is replaced by the value that AddDamage returns.
        damageData = AddDamage(damageData);
        int directionX = 0;
        int directionZ = 0;
        GetDirection(out directionX, out directionZ);
        GameObject emitterItem = Object.Instantiate(ResourceManager.GetObject<GameObject>("CartoonFight"));
        // The effect sits 0.5 units along the direction and 0.5 up; for example, direction (1, 0)
        // puts it 0.5 along x.
        emitterItem.transform.position = sourceCharacter.movable.gameObject.transform.position + new Vector3(0.5f * directionX, 0.5f, 0.5f * directionZ);
        HitAnimation(sourceCharacter, targetCharacter, directionX,directionZ);
        CheckTargetCharacterHp(targetCharacter);
        yield return new WaitForSeconds(0.5f);
        status = ActionStatus.Finished;
        // Input is released only after status has been set to Finished.
        InputBlocker.inst.blockEnable = false;
        yield return new WaitForEndOfFrame();
    }


    public override void ActionLog()
    { 
        CombatLog.inst.AddText(OffensiveSkillLog(null));
    }
    

    
}
