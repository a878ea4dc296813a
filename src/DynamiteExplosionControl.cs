/*
 * Keeps a damage-over-time area alive for a number of dungeon turns. Characters touching its
 * trigger are collected. On each turn change, every collected character still alive gets the
 * second effect of the damage data as a buff, plus a combat log line, and then the duration drops
 * by one. The duration setter owns the turn subscription: the first positive value hooks NextTurn,
 * and reaching zero unhooks it and destroys the object. Saving stores only the position and the
 * damage.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamiteExplosionControl : MonoBehaviour, ISaveableData {

    public BaseEntity master;
    public DamageData damage;
    public int _duration;

    /// <summary>
    /// Entries are only ever added; nothing in this class removes one.
    /// </summary>
    List<Character> targets = new List<Character>();

    bool notNull = false;

    public int duration
    {
        get
        {
            return _duration;
        }

        // Example: starting from 0, setting 3 subscribes NextTurn; three turn changes lower it to
        // 0, which unsubscribes and destroys the area.
        set
        {
            if (_duration == 0 && value >0)
            {
                Global.dungeonController.onTurnChange += NextTurn;   
            }
            _duration = value;
            if (_duration <= 0)
            {   
                Global.dungeonController.onTurnChange -= NextTurn; 
                Destroy(gameObject);
            }
        }
    }

    void OnTriggerEnter(Collider collision)
    {
        // The child lookup only gates the check. The character is read from the collider's own
        // object, so a component found only on a child adds nothing.
        if (collision.GetComponentInChildren<UpdateCharacterRoom>() != null)
        {
            var character = collision.GetComponent<UpdateCharacterRoom>();
            if (character != null)
            {
                if (!targets.Contains(character.thisCharacter))
                {
                    targets.Add(character.thisCharacter);
                }
            }
        }
    }

    void OnTriggerStay(Collider collision)
    {
        if (collision.GetComponentInChildren<UpdateCharacterRoom>() != null)
        {
            var character = collision.gameObject.GetComponent<UpdateCharacterRoom>();
            if (character != null)
            {
                if (!targets.Contains(character.thisCharacter))
                {
                    targets.Add(character.thisCharacter);
                }
            }
        }
    }

    void OnTriggerExit(Collider collision)
    {
    }

    public DungeonObjectsContainer GetObjectsSaveData()
    {
        var container = new DungeonObjectsContainer();
        container.prefabName = "CFX_BurningArea";
        container.prefabPath = "Prefabs/ActionSkills/";
        container.propertyList.Add(transform.position);
        container.propertyList.Add(damage);
        return container;
    }

    public void SetObjectsLoadeData(DungeonObjectsContainer data)
    {
        transform.name = data.prefabName;
        transform.position = (Vector3)data.propertyList[0];
        damage = (DamageData)data.propertyList[1];
        // Duration is not stored, so a loaded area restarts at the 3 turns DynamiteExplosionAction
        // gives it; setting it subscribes the area to turn changes again.
        duration = 3;
    }

    void NextTurn()
    {
        if (targets != null)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                if (targets[i].health.current > 0)
                {
                    targets[i].AddBuff(damage.effects[1]);
                    damageLog(targets[i]);
                }
            }
        }
        duration--;
    }

    void damageLog(Character target)
    {
        // The localized template gets the effect's skill name as {0}, the target ("you" for the
        // player) as {1}, the absolute effect value in the element colour as {2} and the critical
        // marker as {3}.
        var line = new List<CombatLogText>();
        string text = I2.Loc.ScriptLocalization.Get("Use of AoE skill not master");

        string caster = I2.Loc.ScriptLocalization.Get(damage.effects[1].skillName);
        string ally = target == Global.player ? I2.Loc.ScriptLocalization.Get("you") : I2.Loc.ScriptLocalization.Get(target.name);
        string damageLog = Mathf.Abs(damage.effects[1].effectValue).ToString().SetColor(CombatLog.inst.GetElementColor(damage.elementType));
        string isCrit = damage.isCrit ? I2.Loc.ScriptLocalization.Get("(critical)") + " " : string.Empty;

        text = string.Format(text, caster.SetColor(CombatLog.inst.casterColor), ally.SetColor(CombatLog.inst.targetColor), damageLog, isCrit);
        line.Add(new CombatLogText(text));
        CombatLog.inst.AddText(line);
    }
}
