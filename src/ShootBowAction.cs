/*
 * Shoots an arrow effect from the source to one target. The particle starts at the source at
 * height 0.5, takes the colour of the weapon's element and is tweened to the target over a time
 * that grows with distance. On arrival, the completion delegate runs the dual-wield check, removes
 * the arrow, spawns a matching hit effect next to the target and plays the hit animation. The
 * coroutine waits for the flight plus a fixed margin, then finishes.
 */
using System.Collections;
using UnityEngine;

public class ShootBowAction : SingleTargetSkillAction {

    public ShootBowAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {
        // Shrinks with game speed: a speed value of 2 gives 0.25 / 2 = 0.125 seconds.
        animationTime = 0.25f / (int)Global.gameSpeed;
    }

    public override IEnumerator Coroutine ()
    {
        GameObject shootBowEffect = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("ShootBowEffect"));
        shootBowEffect.transform.parent = Global.levelGeometry.transform;
        shootBowEffect.transform.position = new Vector3(sourceCharacter.position.x, 0.5f, sourceCharacter.position.z);
        // Rotation faces from the target back toward the source.
        shootBowEffect.transform.localRotation = Quaternion.LookRotation(sourceCharacter.gameObject.transform.position - targetEntity.gameObject.transform.position);
        ParticleSystem particleSystem = shootBowEffect.GetComponent<ParticleSystem>();
        particleSystem.startColor = (Color)CombatLog.inst.GetElementColor(sourceCharacter.weaponElementType) + new Color(0,0,0,255);
        float distance = Vector3.Distance(sourceCharacter.location, targetEntity.location);
        float animationSpeed = 0f;
        float speedCoef = 0.1f;
        // Flight lasts 0.1 seconds per unit of distance, so 5 units take 0.5 seconds.
        animationSpeed = distance * speedCoef;
        Global.characterSound.PlayShootSound();
        LeanTween.move(shootBowEffect, new Vector3(targetEntity.gameObject.transform.position.x, shootBowEffect.transform.position.y, targetEntity.gameObject.transform.position.z), animationSpeed).setEase(LeanTweenType.easeInQuint).onComplete = delegate () {
            DualWieldCheck();
            UnityEngine.Object.Destroy(shootBowEffect);
            var directionX = 0; var directionZ = 0;
            GetDirection(out directionX, out directionZ);
            HitAnimation(targetCharacter, directionX, directionZ);
            GameObject arrowHit = UnityEngine.Object.Instantiate(ResourceManager.GetObject<GameObject>("ArrowHit"));
            particleSystem = arrowHit.GetComponent<ParticleSystem>();
            particleSystem.startColor = (Color)CombatLog.inst.GetElementColor(sourceCharacter.weaponElementType) + new Color(0,0,0,255);
            // Places the hit effect 0.25 units along the hit direction and 0.5 units up from the
            // target's movable object.
            arrowHit.transform.position = targetEntity.movable.transform.position + new Vector3(0.25f * directionX, 0.5f, 0.25f * directionZ);
            HitAnimation(targetCharacter, directionX, directionZ);
        };
        // Waits for the flight plus 0.8 seconds, so the delegate and hit effects play out before
        // StopAct.
        yield return new WaitForSeconds(animationSpeed + 0.2f + 0.6f);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(OffensiveSkillLog(args));
    }
}
