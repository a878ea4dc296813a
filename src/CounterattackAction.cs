/*
 * Performs a counterattack on the target and, for a skill that is both gold and at max level, also
 * on nearby monsters in line of sight of it. It writes a derived value into the last action
 * parameter, spawns a fight effect beside the attacker, and applies damage and hit animations to
 * each victim. After half a second it stops the source's act and finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CounterattackAction : SingleTargetSkillAction{

	public CounterattackAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters){}

	public override IEnumerator Coroutine(){
		Global.characterSound.PlayCounterAttackSound();

		// Picks which action parameter to read: slot 1 normally, slot 2 at max level.
		int index = 1;
		if (currentSkill.maxLevel){
			index = 2;
		}

		// Stores the chosen parameter minus its own index into the last slot. For example, without
		// max level and with actionParameters[1] = 5, the last slot becomes 4; at max level with
		// actionParameters[2] = 5, it becomes 3.
		actionParameters[actionParameters.Length-1] = (int)actionParameters[index] - index;

		int directionX = 0;
		int directionZ = 0;
		GetDirection(out directionX, out directionZ);

		List<BaseEntity> victims = new List<BaseEntity>();
		victims.Add(targetEntity);

		if (currentSkill.isGoldSkill && currentSkill.maxLevel){
			List<Collider> hitColliders = new List<Collider>(Physics.OverlapSphere(MathHelper.TranslateVector(targetEntity.location), 1, 4352));

			// Keeps colliders within 1.5 of the attacker; i-- re-checks the element that shifts
			// into slot i after a removal.
			for (int i = 0; i < hitColliders.Count; i++){
				if (Vector3.Distance(hitColliders[i].gameObject.transform.position, sourceCharacter.gameObject.transform.position) > 1.5f) {
					hitColliders.RemoveAt(i);
					i--;

				}
			}
			for (int i = 0; i < hitColliders.Count; i++){
				FloorScript script = hitColliders[i].gameObject.GetComponentInChildren<FloorScript>();
				if (script != null
					&& script.entityAbove != null && script.entityAbove != sourceCharacter
					&& script.entityAbove is Monster
					&& !victims.Contains(script.entityAbove)
					&& PathController.CheckLineOfSide(script.entityAbove, targetEntity, null, null))
				{
					victims.Add((Character)script.entityAbove);
				}
			}
		}

		GameObject emitterItem = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CartoonFight")) as GameObject;
		// The effect appears half a tile from the attacker toward the facing direction, raised by
		// 0.5.
		emitterItem.transform.position = sourceCharacter.movable.gameObject.transform.position + new Vector3(0.5f * directionX, 0.5f, 0.5f * directionZ);

		HitAnimation(sourceCharacter, directionX, directionZ);


		// Each victim becomes targetCharacter in turn before its hit animation and AddDamage.
		for (int i = 0; i < victims.Count; i++){
			targetCharacter = victims[i] as Character;
			GetDirection(out directionX, out directionZ);
			HitAnimation(targetCharacter, directionX, directionZ);

			AddDamage(damageData);
		}
		yield return new WaitForSeconds(0.5f);

		sourceCharacter.StopAct();

		status = ActionStatus.Finished;

		yield return new WaitForEndOfFrame();
	}

    public override void ActionLog ()
    {
        // Unlike most skills here, the log is built from args.
        CombatLog.inst.AddText(OffensiveSkillLog(args));
    }
}
