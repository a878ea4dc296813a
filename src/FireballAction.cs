/*
 * Plays Fire Ball: a projectile tweens from the caster to the target, and on arrival the hit,
 * effect, damage and HP check run; the coroutine then waits out the flight, ends the caster's act
 * and marks the action finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireballAction : SingleTargetSkillAction
{
    private bool targetSelected;

    public FireballAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {
        // The int cast drops any fraction; an integer speed of 2 gives 7.5 seconds.
        animationTime = 3.75f * (int) Global.gameSpeed;
    }

    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayFireBallSound();

        GameObject fireball = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("Firestorm1"));
        fireball.transform.parent = Global.levelGeometry.transform;
        fireball.transform.position = new Vector3(sourceCharacter.position.x, 0.3f, sourceCharacter.position.z);
        yield return new WaitForSeconds(0.1f);

        var distance = Vector3.Distance(sourceCharacter.location, targetEntity.location);
        float animationSpeed = 0;

        float speedCoef = 0.2f;

        // Flight time grows with distance: 5 units take 1 second.
        animationSpeed = distance * speedCoef;
        
        int directionX = 0;
        int directionZ = 0;

        GetDirection(out directionX, out directionZ);

        LeanTween.move(fireball, new Vector3(targetEntity.position.x, 0.3f, targetEntity.position.z), animationSpeed).setEase(LeanTweenType.easeInQuint).onComplete = delegate()
        {
            GameObject.Destroy(fireball);
            HitAnimation(targetCharacter, directionX, directionZ);
            CheckTargetCombat(targetCharacter);

            GameObject particle = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("FireballEffect"));
            // The effect is offset 0.25 toward the attack direction and raised 0.5.
            particle.transform.position = targetEntity.movable.transform.position + new Vector3(0.25f * directionX, 0.5f, 0.25f * directionZ);

            AddDamage(damageData);

            CheckTargetCharacterHp(targetCharacter);
        };

        // Waits past the tween's end so its completion has run before StopAct.
        yield return new WaitForSeconds(animationSpeed + 0.2f + 0.6f);

        sourceCharacter.StopAct();

        for (int i = 0; i < sourceCharacter.skills.Length; i++)
        {
            // A caster named Lava Fireskull sets its Fire Ball cooldown to 3.
            if (sourceCharacter.name == "Lava Fireskull" && sourceCharacter.skills[i].name == "Fire Ball")
            {
                sourceCharacter.skills[i].currentCooldown = 3;
            }
        }

        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(OffensiveSkillLog(args));
    }
}
