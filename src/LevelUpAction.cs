/*
 * Levels up the source character and applies the level's stat gains to the player. The coroutine
 * plays the level-up sound and effect and raises sourceCharacter.level. It then asks
 * levelIncreaseData for this level's increments, adds them to the initial values of
 * Global.player's five attributes and resets health and mana. After that it lights the action
 * bar's level-up indicator and recalculates the player's stats. ActionLog reads the same
 * levelIncreaseData fields afterwards, so it reports the increments set by the latest
 * StatPointEncrease call.
 */
using UnityEngine;

public class LevelUpAction : BaseAction
{
    public LevelUpAction(Character source, Character target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
    }

    public override System.Collections.IEnumerator Coroutine()
    {
        Global.characterSound.PlayLevelUpSound();

        sourceCharacter.level++;

        // Spawns a new copy of the "CFX_LevelUp" prefab from ResourceManager at the world position
        // of the character's movable model; nothing here destroys it.
        GameObject emitterItem = UnityEngine.Object.Instantiate<GameObject>(ResourceManager.GetObject<GameObject>("CFX_LevelUp"));
        emitterItem.transform.position = sourceCharacter.movable.transform.position;

        // This must run before the five additions below, so that they add the increments just
        // produced for this level rather than stale ones.
        Global.player.levelIncreaseData.StatPointEncrease();

        // The gains go to Global.player's attributes, whichever character is sourceCharacter; an
        // increment of zero leaves that attribute unchanged.
        Global.player.strength.initial += Global.player.levelIncreaseData.strength;
        Global.player.intellect.initial += Global.player.levelIncreaseData.intellect;
        Global.player.endurance.initial += Global.player.levelIncreaseData.endurance;
        Global.player.agility.initial += Global.player.levelIncreaseData.agility;
        Global.player.luck.initial += Global.player.levelIncreaseData.luck;

        Global.player.health.ResetCurrentValue();
        Global.player.mana.ResetCurrentValue();

        ActionBar.inst.levelUp.gameObject.SetActive(true);
        ActionBar.inst.levelUp.GetComponent<Animator>().Play("FreePointAnimation", 0);
        ActionBar.inst.UpdateActionBar(true);

        // Runs after the initial values and the action bar are updated, so the recalculated stats
        // include this level's gains.
        Global.player.RecalculateStats();

        // Grants one extra movement point, capped at maxDistance: for example, distanceLeft 2 with
        // max 3 becomes 3, while 3 with max 3 stays 3.
        if (sourceCharacter.distanceLeft < sourceCharacter.maxDistance)
        {
            ++sourceCharacter.distanceLeft;
        }
        yield return new WaitForSeconds(2);

        // The status stays unfinished for the whole two-second wait, and only then is the action
        // marked finished.
        status = ActionStatus.Finished;

        yield return null;
    }

    public override void ActionLog()
    {
        // Writes a headline line, then one line for each attribute whose increment is above zero,
        // as localized text plus the amount and a period. For example, a strength increment of 2
        // gives the "LVL UP STR INC" text followed by " 2.". Attributes that did not grow are not
        // mentioned.
        CombatLog.inst.AddText(new CombatLogText(I2.Loc.ScriptLocalization.Get("new experience level"), CombatLog.inst.levelupColor));

        if(Global.player.levelIncreaseData.strength > 0)
        {
            CombatLog.inst.AddText(new CombatLogText(I2.Loc.ScriptLocalization.Get("LVL UP STR INC") + " " + Global.player.levelIncreaseData.strength + ".", CombatLog.inst.levelupColor));
        }
        if (Global.player.levelIncreaseData.intellect > 0)
        {
            CombatLog.inst.AddText(new CombatLogText(I2.Loc.ScriptLocalization.Get("LVL UP INT INC") + " " + Global.player.levelIncreaseData.intellect + ".", CombatLog.inst.levelupColor));
        }
        if (Global.player.levelIncreaseData.agility > 0)
        {
            CombatLog.inst.AddText(new CombatLogText(I2.Loc.ScriptLocalization.Get("LVL UP AGI INC") + " " + Global.player.levelIncreaseData.agility + ".", CombatLog.inst.levelupColor));
        }
        if (Global.player.levelIncreaseData.endurance > 0)
        {
            CombatLog.inst.AddText(new CombatLogText(I2.Loc.ScriptLocalization.Get("LVL UP END INC") + " " + Global.player.levelIncreaseData.endurance + ".", CombatLog.inst.levelupColor));
        }
        if (Global.player.levelIncreaseData.luck > 0)
        {
            CombatLog.inst.AddText(new CombatLogText(I2.Loc.ScriptLocalization.Get("LVL UP LUC INC") + " " + Global.player.levelIncreaseData.luck + ".", CombatLog.inst.levelupColor));
        }
    }
}
