/*
 * Applies the skill's effects to the target as non-harmful damage data, with a mind-control effect
 * at the target, then waits one second and finishes. At max level, both effect durations are first
 * overwritten from the third action parameter. ActionLog picks a localized message by who cast the
 * skill and who received it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class MindControlAction : SingleTargetSkillAction
{
	public MindControlAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
	{

	}
	public override IEnumerator Coroutine()
	{
		damageData.sourceCharacter = sourceCharacter;



		Global.characterSound.PlayMindControlSound();

		damageData.isHarmful = false;

		//Direction of impact
		int directionX = 0, directionZ = 0;

		GetDirection(out directionX, out directionZ);

		if (currentSkill.maxLevel)
		{
			// Both durations are set before AddDamage, so the applied effects carry the value from
			// actionParameters[2]. This needs at least three parameters and two effects.
			damageData.effects[0].intitialDuration = damageData.effects[1].intitialDuration = (int)actionParameters[2];
		}

		AddDamage(damageData);

		GameObject emitterItem = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX3_MindControl"));
		emitterItem.transform.position = targetCharacter.movable.gameObject.transform.position;

		yield return new WaitForSeconds(1);

		status = ActionStatus.Finished;
	}


	public override void ActionLog()
	{
		List<CombatLogText> combatLogText = new List<CombatLogText>();

		// Format 4 Arguments
		string argument0 = ScriptLocalization.Get(damageData.skillName);

		string argument1 = ScriptLocalization.Get(targetCharacter.name);
		string argument2, argument3;
		// For this language, argument2 is a fixed string rather than a lookup, and the player
		// message below gets a fixed prefix.
		if (LocalizationManager.CurrentLanguage == "Dutch (Standard)")
		{
			argument2 = "gedankenkontrolliert";
			argument3 = ScriptLocalization.Get(sourceCharacter.name);
		}
		else
		{

			argument2 = ScriptLocalization.Get("mind controlled");
			argument3 = ScriptLocalization.Get(sourceCharacter.name);
		}

		// The monster template (target, verb, caster, skill) is used when the player is the caster
		// or neither side is the player. Only when a non-player caster targets the player does the
		// three-value player template apply.
		if (sourceCharacter== Global.player || (sourceCharacter != Global.player && targetCharacter != Global.player))
        {
			combatLogText.Add(new CombatLogText(String.Format(ScriptLocalization.Get("Skill effect on monster"), argument1, argument2, argument3, argument0)));
		}
		else
        {
            if (LocalizationManager.CurrentLanguage == "Dutch (Standard)")
            {
				combatLogText.Add(new CombatLogText("Du wurdest von "));
				combatLogText.Add(new CombatLogText(String.Format(ScriptLocalization.Get("Skill effect on player"), argument2, argument3, argument0)));
			}
            else
            {
				combatLogText.Add(new CombatLogText(String.Format(ScriptLocalization.Get("Skill effect on player"), argument2, argument3, argument0)));
            }
		}
		CombatLog.inst.AddText(combatLogText);
	}
}
