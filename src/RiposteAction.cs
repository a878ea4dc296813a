/*
 * Applies the first effect to the target as a buff. At max level it also gives the caster a
 * non-harmful second effect sized from the first effect's value and logs that as a heal over time.
 * It then overwrites the last action parameter, spawns a hit effect and plays the hit animation.
 * After half a second it records combat data when the caster is a Monster and finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RiposteAction : SingleTargetSkillAction {


    public RiposteAction(Character source = null, BaseEntity target = null,params object[] actionParameters) : base (source, target, actionParameters) {
    }

    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayRiposteSound();
        if (currentSkill.maxLevel)
        {
            // Example: a first-effect value of -8 with modifier 0.5 gives Abs(RoundToInt(-4)) = 4;
            // a result of 0 is raised to 1.
            damageData.effects[1].effectValue = Mathf.Abs(Mathf.RoundToInt(damageData.effects[0].effectValue * damageData.effects[1].modifier));
            damageData.effects[1].isHarmful = false;
            if(damageData.effects[1].effectValue == 0){
                damageData.effects[1].effectValue = 1;
            }
            sourceCharacter.AddBuff(damageData.effects[1]);
			HealLog();
        }
        if (targetCharacter != null)
        {
            targetCharacter.AddBuff(damageData.effects[0]);
        }
		// The last parameter becomes parameter[index] minus index, with index 2 for gold and 1
		// otherwise: a gold parameter of 5 stores 3.
		int index = (currentSkill.isGoldSkill) ? 2 : 1;
		actionParameters[actionParameters.Length - 1] = (int)actionParameters[index] - index;
        int directionX = 0;
        int directionZ = 0;
        GetDirection(out directionX, out directionZ);
        GameObject emitterItem = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CartoonFight"));
        emitterItem.transform.position = sourceCharacter.movable.gameObject.transform.position + new Vector3(0.5f * directionX, 0.5f, 0.5f * directionZ);
        HitAnimation(sourceCharacter, targetCharacter, directionX, directionZ);
        yield return new WaitForSeconds(0.5f);
		if(sourceCharacter is Monster)
		{
			Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, sourceCharacter, true);
		}
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
        yield return new WaitForEndOfFrame();
    }

	public override void ActionLog()
    {
        CombatLog.inst.AddText(OffensiveSkillLog(args));
    }

	/// <summary>
	/// Builds one combat-log line from the localized HoT format string, filled with the
	/// heal-coloured value, the localized word for health and the localized skill name.
	/// </summary>
	void HealLog(){
        List<CombatLogText> allText = new List<CombatLogText>();
        string value = damageData.effects[1].effectValue.ToString().SetColor(CombatLog.inst.healColor);
        string type = I2.Loc.ScriptLocalization.Get("health");
        string skillName = I2.Loc.ScriptLocalization.Get(damageData.skillName);

        allText.Add(new CombatLogText(string.Format(I2.Loc.ScriptLocalization.Get("HoT"),value, type, skillName)));
        CombatLog.inst.AddText(allText);
	}
}
