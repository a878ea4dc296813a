/*
 * Adds the skill's effects to the caster as non-harmful buffs and plays a shield effect, but first
 * sets the caster's reflectCount from the skill data. After half a second, a monster caster
 * records the use in Monstropedia, then the animation stops and the action finishes.
 */
using System.Collections;
using UnityEngine;

public class MagicShieldAction : SingleTargetSkillAction
{
	public MagicShieldAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
	{

	}
	public override IEnumerator Coroutine()
	{
		Global.characterSound.PlayMagicShieldSound();

		// reflectCount comes from the first gold effect or the first normal effect, depending on
		// isGoldSkill. parameters[0] is used below max level and parameters[1] at max level, each
		// cast to int.
		if (!currentSkill.isGoldSkill && !currentSkill.maxLevel) {
			sourceCharacter.reflectCount = (int)currentSkill.normalEffects[0].parameters[0];
		}
		else if (!currentSkill.isGoldSkill && currentSkill.maxLevel)
        {
			sourceCharacter.reflectCount = (int)currentSkill.normalEffects[0].parameters[1];
        }else if(currentSkill.isGoldSkill && !currentSkill.maxLevel)
        {
			sourceCharacter.reflectCount = (int)currentSkill.goldEffects[0].parameters[0];
		}
        else
        {
			sourceCharacter.reflectCount = (int)currentSkill.goldEffects[0].parameters[1];
		}

		damageData.isHarmful = false;
		sourceCharacter.AddBuffs(damageData.effects);
		GameObject emitterItem = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_MagicShield"));
		emitterItem.transform.position = sourceCharacter.movable.transform.position + new Vector3(0, 0.5f, 0);

		yield return new WaitForSeconds(0.5f);


		if (sourceCharacter is Monster)
		{
			Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, sourceCharacter, true);
		}


		//Stop actions of source (animation)
		sourceCharacter.StopAct();


		// Set status to finished
		status = ActionStatus.Finished;
	}


	public override void ActionLog()
	{
		CombatLog.inst.AddText(TargetlessSkillLog());
	}
}
