/*
 * Throws dynamite at a target and damages every character of another entity type within the
 * skill's radius of it. Victims are collected first from colliders around the target. The dynamite
 * then either slides straight to the target or arcs over it, depending on distance. Damage, hit
 * animations, log lines and the explosion effect happen in the tween's completion callback. The
 * coroutine waits past the animation before stopping the act and finishing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DynamiteAction : AoeSkillAction{
	private int radius;

    public DynamiteAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters) {
		// The radius from the skill sets both the victim search range and the explosion effect's
		// scale.
		radius = currentSkill.radius;
		animationTime = 0.3f;
    }

    public override IEnumerator Coroutine() {
		// Victims are found around targetCharacter's position; only colliders carrying an
		// UpdateCharacterRoom script count.
		Collider[] colliderArray = Physics.OverlapSphere(targetCharacter.position, radius);

		for (int i = 0; i < colliderArray.Length; i++){
			if (colliderArray[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null){
				UpdateCharacterRoom characterScript = colliderArray[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>();
				// Excludes the thrower and any character sharing the thrower's entity type, so
				// allies of the thrower are not hit.
				if (characterScript.thisCharacter != sourceCharacter && characterScript.thisCharacter.entityType != sourceCharacter.entityType){
					victims.Add(characterScript.thisCharacter);
				}
			}
		}

		GameObject dynamite = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("Dynamite")) as GameObject;
		dynamite.transform.position = sourceCharacter.position + new Vector3(0.0f, 0.5f, 0.0f);

		Global.characterSound.PlayDynamiteThrowSound();

		yield return new WaitForSeconds(0.1f);

		float distance = Vector3.Distance(dynamite.transform.position, targetEntity.location);

		int directionX = 0;
		int directionZ = 0;
		GetDirection(out directionX, out directionZ);

		// A close target within 1.6 gets a straight 0.3-second slide; a farther one gets an arc.
		if (distance <= 1.6f){
			LeanTween.move(dynamite, new Vector3(targetEntity.position.x, 0.5f, targetEntity.position.z), animationTime).setEase(LeanTweenType.easeInOutSine).onComplete = () => {
				for (int i = 0; i < victims.Count; i++){
					if (victims[i] != sourceCharacter){
						victims[i].AddDamage(damageData);

						// Hit direction comes from integer-truncated position differences; for
						// example, a victim at x 4.7 and a thrower at x 2.2 give 4 - 2 = 2.
						int victimDirectionX = (int)victims[i].gameObject.transform.position.x - (int)sourceCharacter.gameObject.transform.position.x;
						int victimDirectionZ = (int)victims[i].gameObject.transform.position.z - (int)sourceCharacter.gameObject.transform.position.z;

						HitAnimation(victims[i], victimDirectionX, victimDirectionZ);

						CombatLog.inst.AddText(UseAoESkill(sourceCharacter, victims[i], damageData));
					}
				}

				GameObject.Destroy(dynamite);
				GameObject emitterItem = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX_Explosion")) as GameObject;
				Global.characterSound.PlayDynamiteExplosionSound();
				// The explosion is offset a quarter tile toward the throw direction and scaled by
				// the radius.
				emitterItem.transform.position = targetEntity.movable.transform.position + new Vector3(0.25f * directionX, 0.5f, 0.25f * directionZ);
				emitterItem.transform.localScale = new Vector3(radius, radius, radius);
			};
		}else{
			// The arc runs X and Z over the full 0.3 seconds, while Y rises to 1.5 in the first
			// half and falls back to 0.5 in the second.
			LeanTween.moveX(dynamite, targetEntity.position.x, animationTime).setEase(LeanTweenType.easeInOutSine);
			LeanTween.moveZ(dynamite, targetEntity.position.z, animationTime).setEase(LeanTweenType.easeInOutSine);
			LeanTween.moveY(dynamite, 1.5f, animationTime / 2).setEase(LeanTweenType.easeInOutSine).onComplete = () => {

				LeanTween.moveY(dynamite, 0.5f, animationTime / 2).setEase(LeanTweenType.easeInOutSine).onComplete = () => {
					for (int i = 0; i < victims.Count; i++){
						if (victims[i] != sourceCharacter){
							victims[i].AddDamage(damageData);

							int victimDirectionX = (int)victims[i].gameObject.transform.position.x - (int)sourceCharacter.gameObject.transform.position.x;
							int victimDirectionZ = (int)victims[i].gameObject.transform.position.z - (int)sourceCharacter.gameObject.transform.position.z;

							HitAnimation(victims[i], victimDirectionX, victimDirectionZ);

							CombatLog.inst.AddText(UseAoESkill(sourceCharacter, victims[i], damageData));
						}
					}

					GameObject.Destroy(dynamite);
					GameObject emitterItem = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX_Explosion")) as GameObject;
					Global.characterSound.PlayDynamiteExplosionSound();
					emitterItem.transform.position = targetEntity.movable.transform.position + new Vector3(0.25f * directionX, 0.5f, 0.25f * directionZ);
					emitterItem.transform.localScale = new Vector3(radius, radius, radius);
				};
			};
		}

        // Monster data is recorded right after the tweens start, before the damage lands in the
        // callback.
        if (sourceCharacter is Monster) {
            Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, sourceCharacter, true);
        }

        // Waits 0.3 + 0.2 + 0.6 = 1.1 seconds, longer than either 0.3-second flight path, so the
        // explosion callback has run before StopAct and Finished.
        yield return new WaitForSeconds(animationTime + 0.2f + 0.6f);

		sourceCharacter.StopAct();
		status = ActionStatus.Finished;
	}

    public override void ActionLog()
    {
    }
}
