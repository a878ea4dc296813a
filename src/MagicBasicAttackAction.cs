/*
 * Fires a projectile tinted with the caster's weapon element from the caster to the target, and
 * applies damage only when it arrives. Flight time grows with distance. The coroutine waits that
 * flight time plus a fixed margin before stopping the caster's animation and marking the action
 * finished.
 */
using System.Collections;
using UnityEngine;

public class MagicBasicAttackAction : SingleTargetSkillAction
{

    bool targetSelected;

    public MagicBasicAttackAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {
        animationTime = (3.75f) * (int)Global.gameSpeed;
    }

    public override IEnumerator Coroutine()
    {
        GameObject fireball = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_MagicAttack"));

		fireball.transform.parent = Global.levelGeometry.transform;
		fireball.transform.position = new Vector3(sourceCharacter.position.x, 0.3f, sourceCharacter.position.z);

		ParticleSystem particleSystem = fireball.GetComponent<ParticleSystem>();
		// Uses the element color of the caster's weapon, with 255 added to the alpha component.
		particleSystem.startColor = (Color)CombatLog.inst.GetElementColor(sourceCharacter.weaponElementType) + new Color(0, 0, 0, 255);

		yield return new WaitForSeconds(0.1f);

        float distance = Vector3.Distance(sourceCharacter.location, targetEntity.location);
        float animationSpeed = 0;
        float speedCoef = 0.2f;

        // Flight time is 0.2 seconds per unit of distance; for example, a target 5 units away
        // gives 1 second of flight.
        animationSpeed = distance * speedCoef;

        //Getting direction of attack
        int directionX = 0, directionZ = 0;

        GetDirection(out directionX, out directionZ);

        Global.characterSound.PlayMagicShootSound();

        // Damage, combat and health checks run in this completion callback, so they happen on
        // impact rather than when the shot is fired.
        LeanTween.move(fireball, new Vector3(targetEntity.position.x, 0.3f, targetEntity.position.z), animationSpeed).onComplete = delegate ()
        {
			GameObject.Destroy(fireball);
			HitAnimation(targetCharacter, directionX, directionZ);
			GameObject magicHit = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX_MagicHit"));
			particleSystem = magicHit.GetComponent<ParticleSystem>();
			particleSystem.startColor = (Color)CombatLog.inst.GetElementColor(sourceCharacter.weaponElementType) + new Color(0, 0, 0, 255);
			magicHit.transform.position = targetEntity.movable.transform.position + new Vector3(0.25f * directionX, 0.5f, 0.25f * directionZ);

			AddDamage(damageData);
			CheckTargetCombat(targetCharacter);
			CheckTargetCharacterHp(targetCharacter);
		};

        // Waits the flight time plus 0.8 seconds (1.8 seconds for a 5-unit shot), so the impact
        // callback has run before the action reports finished.
        yield return new WaitForSeconds(animationSpeed + 0.2f + 0.6f);

        //Stop actions of source (animation)
        sourceCharacter.StopAct();

        // Set status to finished
        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {
        CombatLog.inst.AddText(OffensiveSkillLog(args));
    }

}
