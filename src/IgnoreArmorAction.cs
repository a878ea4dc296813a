/*
 * Applies a melee hit to an adjacent enemy. It requires a distance of at most 1, a target
 * character and a different entity type; otherwise the action is cancelled with no effect. On a
 * valid hit it plays the sound, applies damage, spawns a particle effect and plays the hit
 * animation. After waiting animationTime it checks the target's HP and combat state, then
 * finishes.
 */
using System.Collections;

using UnityEngine;

public class IgnoreArmorAction : SingleTargetSkillAction
{
    double dmg;
    public IgnoreArmorAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {
        // This is the pause, in seconds, between the hit and the HP and combat checks.
        animationTime = 1.25f;
    }
    public override IEnumerator Coroutine()
    {
        if (distance <= 1f && targetCharacter != null && sourceCharacter.entityType != targetCharacter.entityType)
        {
            Global.characterSound.PlayIgnoreArmorSound();
            // Damage is applied before the wait, so the checks at the end see the reduced HP.
            AddDamage(damageData);
            int path = 0;
            int stop = 0;
            GetDirection(out path, out stop);
            GameObject particleEffect = Instantiate(ResourceManager.GetObject<GameObject>("CFX2_BrokenHeart"));
            particleEffect.transform.position = targetCharacter.position + new Vector3(0, 0.5f, 0f);
            HitAnimation(sourceCharacter, targetCharacter, path, stop);

            yield return new WaitForSeconds(animationTime);

            CheckTargetCharacterHp(targetCharacter);
            CheckTargetCombat(targetCharacter);
            sourceCharacter.StopAct();
            status = ActionStatus.Finished;
        }
        else
        {
            status = ActionStatus.Cancelled;
        }
    }
    public override void ActionLog()
    {
        // Passes null as the argument to the base offensive-skill log.
        CombatLog.inst.AddText(OffensiveSkillLog(null));
    }
}
