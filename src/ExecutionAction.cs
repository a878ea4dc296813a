using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

/// <summary>
/// The action component that handles ExecutionAction
/// </summary>
public class ExecutionAction : SingleTargetSkillAction
{
    DamageData damage = null;

    /// <summary>
    /// Initialize a new instance of a skill action
    /// </summary>
    /// <param name="source">The character that is assigned to this action</param>
    /// <param name="target">The target entity of this action</param>
    /// <param name="actionParameters">different variable provided for inherited classes</param>
    public ExecutionAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {
    }

    /// <summary>
    /// Override method. Stop when current action ended.
    /// </summary>
    /// <returns>current action coroutine</returns>
    public override IEnumerator Coroutine()
    {
        Global.characterSound.PlayExecutionSound();

        //Check target character health is Low HP
        //If Yes, do move attack
        //If not, be useless attack
        if (targetCharacter.health.current < targetCharacter.health.max*damageData.effects[0].modifier)
        {
            // Below the threshold, damage equals the target's whole current HP. For example, with
            // max 1000 and modifier 0.2, a current HP of 150 is under 200, so the hit is 150.
            // Otherwise no damage is dealt.
            damageData.effects[0].effectValue = targetCharacter.health.current;
            damage = AddDamage(damageData);
            // The heal exists only at max skill level and is turned into a beneficial effect.
            if (currentSkill.maxLevel)
            {
                damageData.effects[1].isHarmful = false;
                // This preliminary value is replaced below when the hit lands. A dodged hit leaves
                // it set but applies no heal.
                damageData.effects[1].effectValue = Mathf.RoundToInt(damageData.effects[0].effectValue * damageData.effects[1].modifier);
                if (!damage.isDodged)
                {
                    // The heal is the dealt damage times effects[1].modifier, truncated, with a
                    // floor of 1. For example, 150 × 0.005 = 0.75 truncates to 0 and is raised to
                    // 1.
                    damageData.effects[1].effectValue = (int)(damage.effects[0].effectValue * damageData.effects[1].modifier);
                    if (damageData.effects[1].effectValue == 0)
                        damageData.effects[1].effectValue = 1;
                    sourceCharacter.AddBuff(damageData.effects[1]);

                    HealLog();
                }
            }
        }

        int directionX = 0;
        int directionZ = 0;
        GetDirection(out directionX, out directionZ);

        //Play the vfx
        GameObject emitterItem = Instantiate(ResourceManager.GetObject<GameObject>(targetCharacter.gridSize == 1 ? "CFX2_Execute1" : "CFX2_Execute2"));
        emitterItem.transform.position = targetCharacter.movable.gameObject.transform.position + new Vector3(0.5f * directionX, 0.5f, 0.5f * directionZ);

        emitterItem = Instantiate(ResourceManager.GetObject<GameObject>("CartoonFight"));
        emitterItem.transform.position = sourceCharacter.movable.gameObject.transform.position + new Vector3(0.5f * directionX, 0.5f, 0.5f * directionZ);

        // The effects and hit animation play even when the HP threshold was not met.
        HitAnimation(sourceCharacter, targetCharacter, directionX, directionZ);

        yield return new WaitForSeconds(.5f);
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Override method. Outputs the log texts that describe this action result.
    /// </summary>
    public override void ActionLog()
    {
        CombatLog.inst.AddText(OffensiveSkillLog(args));
    }

    /// <summary>
    /// Fills the localized "HoT" template with {0} heal amount, {1} "health", {2} skill name.
    /// </summary>
    void HealLog()
    {
        List<CombatLogText> texts = new List<CombatLogText>();
        string logHealSent = damageData.effects[1].effectValue.ToString().SetColor(CombatLog.inst.healColor);
        string healthText = ScriptLocalization.Get("health");
        string skillName = ScriptLocalization.Get(damageData.skillName);
        texts.Add(new CombatLogText(string.Format(ScriptLocalization.Get("HoT"), logHealSent, healthText, skillName)));
        CombatLog.inst.AddText(texts);
    }
}
