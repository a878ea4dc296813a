/*
 * Performs a bleeding melee strike. It picks the bleed modifier from the skill's gold or normal
 * effect table, writes it into the second damage effect and applies the damage. It spawns a bleed
 * effect on the target, turned toward the caster, plus a hit effect beside the caster. It then
 * plays the hit animation, stops the caster's act after half a second and finishes.
 */
using UnityEngine;
using System.Collections;

public class BleedingStrikeAction : SingleTargetSkillAction
{
    private double modif;
	public BleedingStrikeAction (Character source = null,
		BaseEntity target = null,
		params object[] actionParameters)
		: base (source, target, actionParameters)
	{
	}
	
	public override IEnumerator Coroutine()
	{
        Global.characterSound.PlayBleedingStrikeSound();

        // The gold flag chooses the table and the max level flag chooses the column: parameters[1]
        // at max level, parameters[0] otherwise.
        if (currentSkill.isGoldSkill)
        {
            if (currentSkill.maxLevel)
            {
                modif = (double)currentSkill.goldEffects[1].parameters[1];
                damageData.effects[1].modifier = (float)modif;
            }
            else
            {
                modif = (double)currentSkill.goldEffects[1].parameters[0];
                damageData.effects[1].modifier = (float)modif;
            }
        }
        else
        {
            if (currentSkill.maxLevel)
            {
                modif = (double)currentSkill.normalEffects[1].parameters[1];
                damageData.effects[1].modifier = (float)modif;
            }
            else
            {
                modif = (double)currentSkill.normalEffects[1].parameters[0];
                damageData.effects[1].modifier = (float)modif;
            }
        }

        // A zero effect value is raised to 1 so the bleed effect carries a nonzero value when
        // damage is applied.
        if (damageData.effects[1] != null && damageData.effects[1].effectValue == 0)
        {
            damageData.effects[1].effectValue = 1;
        }
        AddDamage(damageData);

        int directionX = 0, directionZ = 0;
        GetDirection(out directionX, out directionZ);

        GameObject emitterItem;
        emitterItem = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFXM2_BleedingStrike")) as GameObject;
        emitterItem.transform.position = targetEntity.movable.gameObject.transform.position + new Vector3(0.5f * directionX, 0.5f, 0.5f * directionZ);
        // The rotation looks along the line from target to caster.
        emitterItem.transform.localRotation = Quaternion.LookRotation(sourceCharacter.position - targetEntity.position);

        emitterItem = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CartoonFight")) as GameObject;
        emitterItem.transform.position = sourceCharacter.movable.gameObject.transform.position + new Vector3(0.5f * directionX, 0.5f, 0.5f * directionZ);

        HitAnimation(sourceCharacter, targetCharacter, directionX, directionZ);

        yield return new WaitForSeconds (0.5f);

		sourceCharacter.StopAct ();
		status = ActionStatus.Finished;
		
		yield return new WaitForEndOfFrame();
	}
	
	public override void ActionLog ()
	{
		CombatLog.inst.AddText (OffensiveSkillLog (args));
	}
}
