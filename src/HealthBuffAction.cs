/*
 * Grants a health buff to the caster sized from its maximum health, then plays a sound and a
 * particle effect. At max skill level a second effect is scaled from the first. ActionLog reports
 * the first effect's value as a heal over time.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using System.Collections.Generic;

public class HealthBuffAction : BuffAction
{
    public HealthBuffAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
    }

    public override IEnumerator Coroutine()
    {
        damageData.isHarmful = false;
        // The value is max health times the modifier, truncated: 120 max health with modifier 0.25
        // gives 30.
        damageData.effects[0].effectValue = (int)(sourceCharacter.health.max * damageData.effects[0].modifier);
        // The parameter array is replaced so that slot 0 can carry the caster's current health at
        // cast time.
        damageData.effects[0].parameters = new object[] { 0 };
        damageData.effects[0].parameters[0] = sourceCharacter.health.current;
        if (currentSkill.maxLevel)
        {
            // The second value is rounded from the first and kept at least 1: 30 times 0.01 rounds
            // to 0 and is raised to 1.
            damageData.effects[1].effectValue = Mathf.RoundToInt(damageData.effects[0].effectValue * damageData.effects[1].modifier);
            if(damageData.effects[1].effectValue <= 0)
            {
                damageData.effects[1].effectValue = 1;
            }
        }
        Global.characterSound.PlayFortitudeSound();
        sourceCharacter.AddBuffs(damageData.effects);
        GameObject particleEffect = (GameObject)GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX_SoftStar"));
        particleEffect.transform.position = sourceCharacter.position + new Vector3(0f, 0.5f, 0f);
        yield return new WaitForSeconds(0.3f);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
    }
    /// <summary>
    /// Logs the action into the player's combat log
    /// </summary>
    public override void ActionLog()
    {
        List<CombatLogText> combatLogText = new List<CombatLogText>();
        string value = damageData.effects[0].effectValue.ToString().SetColor(CombatLog.inst.healColor);
        string name = ScriptLocalization.Get("health");
        string skillName = ScriptLocalization.Get(damageData.skillName);
        combatLogText.Add(new CombatLogText(string.Format(ScriptLocalization.Get("HoT"), value, name, skillName)));
        CombatLog.inst.AddText(combatLogText);
    }
}
