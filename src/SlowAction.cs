/*
 * Melee slow that goes ahead only against an adjacent character of another entity type. It shows
 * an impact effect beside the source toward the target, animates the hit and waits, then damages
 * and checks the target. Otherwise the action is marked Cancelled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SlowAction : SingleTargetSkillAction {
    public SlowAction (Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters) {}

    public override IEnumerator Coroutine ()
    {
        Global.characterSound.PlaySlowSound();
        // The sound plays before this check, so it is heard even when the action is cancelled.
        if (distance <= 1 && targetCharacter != null && sourceCharacter.entityType != targetCharacter.entityType) {
            int directionX = 0; int directionZ = 0;
            GetDirection(out directionX, out directionZ);
            GameObject emitterItem = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("CartoonFight"));
            // Offsets the effect half a unit toward the target and half a unit up from the
            // source's movable object.
            emitterItem.transform.position = sourceCharacter.movable.gameObject.transform.position + new Vector3(0.5f * directionX, 0.5f, 0.5f * directionZ);
            HitAnimation(sourceCharacter, targetCharacter, directionX, directionZ);
            yield return new WaitForSeconds(0.5f);

            // Damage waits until after the animation delay, so the target is hit only once the
            // effect has played.
            AddDamage(damageData);
            CheckTargetCharacterHp(targetCharacter);
            CheckTargetCombat(targetCharacter);
            sourceCharacter.StopAct();
            status = ActionStatus.Finished;
        }
        else {
            status = ActionStatus.Cancelled;
        }
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(OffensiveSkillLog(null));
    }
}
