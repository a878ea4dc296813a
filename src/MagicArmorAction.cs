/*
 * Buffs the caster itself: the skill's effects are added as buffs with isHarmful set to false, and
 * an armor effect spawns half a unit above the caster. After half a second, a monster caster
 * records the use in Monstropedia's dungeon data, then the caster's animation stops and the action
 * finishes.
 */
using System.Collections;
using UnityEngine;

public class MagicArmorAction : SingleTargetSkillAction
{
	public MagicArmorAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
	{

	}
	public override IEnumerator Coroutine()
	{
		Global.characterSound.PlayMagicSound();

		damageData.isHarmful = false;

		sourceCharacter.AddBuffs(damageData.effects);

		GameObject emitterItem = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_MagicArmor"));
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
