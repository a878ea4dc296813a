/*
 * Applies the skill's effects to the caster as buffs, plays a sound and particle effect, and waits
 * half a second. For a monster caster it also records the use in Monstropedia before finishing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class BuckleUpAction : SingleTargetSkillAction
{
    public BuckleUpAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
		: base(source, target, actionParameters)
	{

	}

	public override IEnumerator Coroutine()
	{  
		// An effect value of 0 is raised to 1 so every buff added has some strength. The damage
		// data is marked non-harmful before the buffs are applied.
		for (int i = 0; i < damageData.effects.Count; i++)
		{
			if (damageData.effects[i].effectValue == 0)
				damageData.effects[i].effectValue = 1;
		}
		damageData.isHarmful = false;
		sourceCharacter.AddBuffs(damageData.effects);
        Global.characterSound.PlayBuckleUpSound();
        GameObject emitterItem = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_BuckleUp"));
		emitterItem.transform.position = sourceCharacter.movable.transform.position;

		yield return new WaitForSeconds(0.5f);



		if (sourceCharacter is Monster)
		{
			Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, sourceCharacter, true);
		}
		
		status = ActionStatus.Finished;
	}


	public override void ActionLog()
	{
		CombatLog.inst.AddText(TargetlessSkillLog());
	}
}
