/*
 * Runs a damaging area, owned by a master character, for a number of dungeon turns. Its trigger
 * keeps a list of characters whose entity type differs from the master's, adding them on enter and
 * removing them on exit. On each turn change, while the master is alive, every listed character
 * takes the damage and gets a combat log line. The duration then drops by one, or goes straight to
 * zero when the master is dying. Reaching zero unhooks the turn handler and sinks the object
 * before destroying it.
 */
using UnityEngine;
using System.Collections.Generic;

public class IrradiateController : MonoBehaviour, ISaveableData
{
    public Character master;
    public DamageData damage;
    public int _duration;

    Character victim;
    List<Character> target = new List<Character>();

    public int duration
    {
        get
        {
            return _duration;
        }

        set
        {
            if (_duration == 0 && value > 0)
            {
                Global.dungeonController.onTurnChange += NextTurn;
                // The first positive value gets one extra turn: setting 3 stores 4, so NextTurn
                // runs four times before the area sinks.
                value += 1;
            }
            _duration = value;
            if (_duration <= 0)
            {
                Global.dungeonController.onTurnChange -= NextTurn;
                if(gameObject!= null)
                {
                    var trapPos = gameObject.transform.position;
                    // The sink takes 0.2 seconds divided by the integer game speed.
                    LTDescr anim = LeanTween.move(gameObject, gameObject.transform.position - new Vector3(0,1,0), 0.2f / (int)Global.gameSpeed).setOnComplete(() =>
                    {
                    Destroy(gameObject);
                    var cols = Physics.OverlapBox(trapPos, new Vector3(1, 1, 1));
                });
                }
            }
        }
    }


    void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
        {
            var character = collision.gameObject.GetComponentInChildren<UpdateCharacterRoom>();
            // victim keeps the last character seen by either trigger callback. A null master skips
            // the list change.
            victim = character.thisCharacter;
            {
                if (master != null && master.entityType != victim.entityType && !target.Contains(victim))
                {                    
                    target.Add(character.thisCharacter);
                }
 
            }
        }
    }

    void OnTriggerExit(Collider collision)
    {
        if (collision.gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
        {
            var character = collision.gameObject.GetComponentInChildren<UpdateCharacterRoom>();
            victim = character.thisCharacter;
            {
                if (master != null && master.entityType != victim.entityType && target.Contains(victim))
                {                 
                    target.Remove(character.thisCharacter);
                }
               
            }
        }
    }

    public DungeonObjectsContainer GetObjectsSaveData()
    {
        var container = new DungeonObjectsContainer();
        container.prefabName = "CFX3_Irradiate";
        container.prefabPath = "Prefabs/ActionSkills";
        // Saved order is position, master ID and damage. SetObjectsLoadeData reads them back by
        // the same indices and does not set duration.
        container.propertyList.Add(transform.position);
        container.propertyList.Add(master.ID);
        container.propertyList.Add(damage);
        return container;
    }

    public void SetObjectsLoadeData(DungeonObjectsContainer data)
    {
        transform.name = data.prefabName;
        transform.position = (Vector3)data.propertyList[0];
        master = Global.dungeonController.GetCharacterByID((int)data.propertyList[1]);
        damage = (DamageData)data.propertyList[2];
    }

    public void NextTurn()
    {
        if (target.Count != 0)
        {
            if (master.health.current > 0)
            {
                for (int i = 0; i < target.Count; i++)
                {
                    target[i].AddDamage(damage);
                    string text = I2.Loc.ScriptLocalization.Get("Use of offensive skill");
                    string you = I2.Loc.ScriptLocalization.Get("you");
                    // In English the caster text is possessive: "Your" for the player and "Name's"
                    // for others. Other languages get the capitalized "you" or the bare localized
                    // name.
                    string me = master == Global.player ? I2.Loc.LocalizationManager.CurrentLanguage == "English (United States)" ? (you.UppercaseFirst() + "r").SetColor(CombatLog.inst.casterColor) : you.UppercaseFirst().SetColor(CombatLog.inst.casterColor) : I2.Loc.LocalizationManager.CurrentLanguage == "English (United States)" ? (I2.Loc.ScriptLocalization.Get(master.name) + "'s").SetColor(CombatLog.inst.attackerColor) : I2.Loc.ScriptLocalization.Get(master.name).SetColor(CombatLog.inst.attackerColor);
                    string you2 = damage.sourceCharacter is Player ? I2.Loc.ScriptLocalization.Get("use") : I2.Loc.ScriptLocalization.Get("uses");
                    string other = target[i] == Global.player ? you.SetColor(CombatLog.inst.victimColor) : I2.Loc.ScriptLocalization.Get(target[i].name).SetColor(CombatLog.inst.attackerColor);
                    string skill = I2.Loc.ScriptLocalization.Get(damage.skillName).SetColor(CombatLog.inst.skillNameColor);
                    string damageToString = Mathf.Abs(damage.effects[0].effectValue).ToString().SetColor(CombatLog.inst.GetElementColor(damage.elementType));
                    string isCrit = damage.isCrit ? I2.Loc.ScriptLocalization.Get("(critical)") + " " : string.Empty;
                    // Template arguments are the caster {0}, skill {1}, target {2}, damage {3},
                    // critical marker {4} and the verb {5}. The verb is "use" or "uses", depending
                    // on whether the damage source is the player.
                    text = string.Format(text, me, skill, other, damageToString.SetColor(CombatLog.inst.GetElementColor(damage.elementType)), isCrit, you2);
                    CombatLog.inst.AddText(new CombatLogText(text));
                }
            }
        }

        // Checked even when no target was hit, so a dying master ends the area at once through the
        // setter.
        if (master.isDying)
        {
            duration = 0;
        }
        else
        {
            duration--;
        }


    }
}
