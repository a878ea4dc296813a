/*
 * Strikes the same target twice, half a second apart, each time with a fight effect, hit animation
 * and multi-attack sound. The dodge flag is reset before each hit. At max level, the first
 * effect's apply chance is first raised for each level the attacker has over the target, capped at
 * 100.
 */
using UnityEngine;
using System.Collections;

public class DoubleStrikeAction : SingleTargetSkillAction{

	public DoubleStrikeAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters){}

	public override IEnumerator Coroutine(){
		damageData.isDodged = false;

		// Each level the attacker has above the target adds effects[0].parameters[0] to the apply
		// chance, provided the attacker has a skill named damageData.skillName. For example,
		// target level 3, attacker 6, parameter 10 and starting chance 20 give 20 + 3 × 10 = 50.
		// An attacker at or below the target's level adds nothing.
		if (currentSkill.maxLevel && targetCharacter != null){
			int heroAmount = targetCharacter.level;

			for (int i = heroAmount; i < sourceCharacter.level; i++){
				for (int ii = 0; ii < sourceCharacter.skills.Length; ii++){
					if (sourceCharacter.skills[ii] != null && sourceCharacter.skills[ii].name == damageData.skillName){
						damageData.effects[0].applyChance += (int)damageData.effects[0].parameters[0];
						break;
					}
				}

				if (damageData.effects[0].applyChance >= 100){
					damageData.effects[0].applyChance = 100;
					break;
				}
			}
		}
		
		// Both hits use the same damageData, so the raised apply chance holds for both.
		AddDamage(damageData);

		int directionX = 0;
		int directionZ = 0;
		GetDirection(out directionX, out directionZ);

		GameObject emitterItem = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CartoonFight")) as GameObject;
		emitterItem.transform.position = sourceCharacter.movable.gameObject.transform.position + new Vector3(0.5f * directionX, 0.5f, 0.5f * directionZ);

		HitAnimation(sourceCharacter, targetCharacter, directionX, directionZ);

		Global.characterSound.PlayMultiAttackSound();

		// The combat log line is written after the first hit, before the half-second pause.
		CombatLog.inst.AddText(OffensiveSkillLog(null));

		damageData.isDodged = false;

		yield return new WaitForSeconds(0.5f);

		AddDamage(damageData);
		
		emitterItem = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CartoonFight")) as GameObject;
		emitterItem.transform.position = sourceCharacter.movable.gameObject.transform.position + new Vector3(0.5f * directionX, 0.5f, 0.5f * directionZ);

		HitAnimation(sourceCharacter, targetCharacter, directionX, directionZ);

		Global.characterSound.PlayMultiAttackSound();

		yield return new WaitForSeconds(0.5f);

		status = ActionStatus.Finished;
	}

    public override void ActionLog ()
    {
        CombatLog.inst.AddText(OffensiveSkillLog(null));
    }
}
