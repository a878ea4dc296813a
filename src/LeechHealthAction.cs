/*
 * Two single-target drain skills share one flow. Each plays a sound, applies the skill's damage
 * data to the target at once, shows a skull effect over the target and a hit animation, and waits
 * two seconds. It then checks the target's health and combat state, stops the caster's animation
 * and writes its own combat log line. LeechLifeAction reports mana taken from the target and
 * health gained by the caster, while LeechManaAction reports health taken and mana gained. Both
 * read the first two entries of damageData.effects, the first for what is drained and the second
 * for what is gained.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using System.Linq;


public class LeechLifeAction : SingleTargetSkillAction
{
	public LeechLifeAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
	{
		animationTime = 2;
	}
	public override IEnumerator Coroutine()
	{
		Global.characterSound.PlayLeechLifeSound();
		// Set before AddDamage so the damage data carries the caster when it is applied.
		damageData.sourceCharacter = sourceCharacter;
		AddDamage(damageData);
		//Getting direction of attack
		int directionX = 0, directionZ = 0;

		GetDirection(out directionX, out directionZ);

		//Starting particle effect
		GameObject particleEffect = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX2_SkullRotate"));
		particleEffect.transform.position = targetCharacter.position + new Vector3(0, .5f, 0) ; 

		//Starting animation
		HitAnimation(sourceCharacter, targetCharacter, directionX, directionZ);

		// The full two-second animation time passes before the health and combat checks, so a
		// target brought down by the drain is handled only after the effect has played.
		yield return new WaitForSeconds(animationTime);

		CheckTargetCharacterHp(targetCharacter);

		CheckTargetCombat(targetCharacter);





		//Stop actions of source (animation)
		sourceCharacter.StopAct();
		// The logged figures are computed here, not read back from the applied damage: the
		// target's max mana times the first effect's modifier, truncated by the int cast. For
		// example, max 80 with modifier 0.25 gives 20. The caster's max health times the second
		// modifier gives the gain.
		int manaDrain = (int)(targetCharacter.mana.max * damageData.effects[0].modifier);
		int healthGain = (int)(sourceCharacter.health.max * damageData.effects[1].modifier);
		DamageLog(targetCharacter, damageData, manaDrain, healthGain);
		status = ActionStatus.Finished;




	}

	/// <summary>
	/// Builds one localized line. The player template takes six values (skill, amount drained,
	/// stat, target, amount gained, stat), and the monster template takes seven, starting with the
	/// caster's name.
	/// </summary>
	private void DamageLog(Character targetCharacter, DamageData damage, int manaDrain, int healthGain)
    {
		string text;
		if(sourceCharacter == Global.player)
        {
			text = ScriptLocalization.Get("Skill consume stat from-to for player");
			// Format 6 arguments

			string argument0 = ScriptLocalization.Get(damage.skillName).SetColor(CombatLog.inst.skillNameColor);
			string argument1 = manaDrain.ToString().SetColor(CombatLog.inst.healColor);
			string argument2 = ScriptLocalization.Get("mana");
			string argument3 = ScriptLocalization.Get(targetCharacter.name).SetColor(CombatLog.inst.targetColor);
			string argument4 = healthGain.ToString().SetColor(CombatLog.inst.healColor);
			string argument5 = ScriptLocalization.Get("health");

			text = string.Format(text, argument0, argument1, argument2, argument3, argument4,argument5);


		}
		else
        {
			text = ScriptLocalization.Get("Skill consume stat from-to for monster");
			// Format 7 arguments
			string argument0 = ScriptLocalization.Get(sourceCharacter.name).SetColor(CombatLog.inst.attackerColor);
			string argument1 = ScriptLocalization.Get(damage.skillName).SetColor(CombatLog.inst.skillNameColor);
			string argument2 = manaDrain.ToString().SetColor(CombatLog.inst.healColor);
			string argument3 = ScriptLocalization.Get("mana");
			string argument5 = healthGain.ToString().SetColor(CombatLog.inst.healColor);
			string argument6 = ScriptLocalization.Get("health");

			// Slot 4 receives argument0, the caster's name, a second time.
			text = string.Format(text, argument0, argument1, argument2, argument3, argument0, argument5, argument6);


		}
		List<CombatLogText> combatLogText = new List<CombatLogText>();
		combatLogText.Add(new CombatLogText(text));
		CombatLog.inst.AddText(combatLogText);
	}

	/// <summary>
	/// Left empty because DamageLog writes the entry at the end of Coroutine.
	/// </summary>
	public override void ActionLog()
	{
		return;
	}
}

/// <summary>
/// Same sequence as LeechLifeAction with the stats swapped: health is drained from the target and
/// mana is given to the caster.
/// </summary>
public class LeechManaAction : SingleTargetSkillAction
{
	public LeechManaAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
	{
		animationTime = 2;
	}
	public override IEnumerator Coroutine()
	{
		Global.characterSound.PlayLeechManaSound();
		damageData.sourceCharacter = sourceCharacter;
		AddDamage(damageData);
		//Getting direction of attack
		int directionX = 0, directionZ = 0;

		GetDirection(out directionX, out directionZ);

		//Starting particle effect
		GameObject particleEffect = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX2_SkullRotate"));
		particleEffect.transform.position = targetCharacter.position + new Vector3(0, .5f, 0);

		//Starting animation
		HitAnimation(sourceCharacter, targetCharacter, directionX, directionZ);

		yield return new WaitForSeconds(animationTime);

		CheckTargetCharacterHp(targetCharacter);

		CheckTargetCombat(targetCharacter);





		//Stop actions of source (animation)
		sourceCharacter.StopAct();
		// For example, a target with max health 200 and a first modifier of 0.1 gives 20. The
		// caster's max mana times the second modifier gives the gain, and both values are
		// truncated toward zero.
		int healthDrain = (int)(targetCharacter.health.max * damageData.effects[0].modifier);
		int manaGain = (int)(sourceCharacter.mana.max * damageData.effects[1].modifier);

		DamageLog(targetCharacter, damageData, healthDrain, manaGain);
		status = ActionStatus.Finished;


	}

	/// <summary>
	/// Despite the parameter names, the first value here is the health drained and the second the
	/// mana gained, matching the health and mana labels chosen below.
	/// </summary>
	private void DamageLog(Character targetCharacter, DamageData damage, int manaDrain, int healthGain)
	{
		string text;
		if (sourceCharacter == Global.player)
		{
			text = ScriptLocalization.Get("Skill consume stat from-to for player");
			// Format 6 arguments
			string argument0 = ScriptLocalization.Get(damage.skillName).SetColor(CombatLog.inst.skillNameColor);
			string argument1 = manaDrain.ToString().SetColor(CombatLog.inst.healColor);
			string argument2 = ScriptLocalization.Get("health");
			string argument3 = ScriptLocalization.Get(targetCharacter.name).SetColor(CombatLog.inst.targetColor);
			string argument4 = healthGain.ToString().SetColor(CombatLog.inst.healColor);
			string argument5 = ScriptLocalization.Get("mana");
			text = string.Format(text, argument0, argument1, argument2,argument3,argument4,argument5);


		}
		else
		{
			text = ScriptLocalization.Get("Skill consume stat from-to for monster");
			// Format 7 arguments
			string argument0 = ScriptLocalization.Get(sourceCharacter.name).SetColor(CombatLog.inst.attackerColor);
			string argument1 = ScriptLocalization.Get(damage.skillName).SetColor(CombatLog.inst.skillNameColor);
			string argument2 = manaDrain.ToString().SetColor(CombatLog.inst.healColor);
			string argument3 = ScriptLocalization.Get("health");
			string argument5 = healthGain.ToString().SetColor(CombatLog.inst.healColor);
			string argument6 = ScriptLocalization.Get("mana");
			text = string.Format(text, argument0, argument1, argument2, argument3, argument0, argument5, argument6);
		}
		List<CombatLogText> combatLogText = new List<CombatLogText>();
		combatLogText.Add(new CombatLogText(text));
		CombatLog.inst.AddText(combatLogText);
	}

	public override void ActionLog()
	{
		return;
	}
}
