/*
 * Counts down dungeon turns at its own position, then drops a single icicle there. The first
 * positive duration assignment subscribes NextTurn to onTurnChange, and each turn change
 * decrements the duration. At zero or below, SingeIcicle tweens a frost bolt down onto the tile
 * and damages characters of another entity type found there. It then resets the floor tint,
 * refreshes the player's path highlight, destroys the object and unsubscribes. Input stays blocked
 * while the bolt falls. The dungeon controller's dropped flag is cleared when the drop starts and
 * set again in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class IciclesDropController : MonoBehaviour
{
    public Character master;
    public DamageData damage;
    Character target;
    /// <summary>
    /// Setting this property can subscribe to turn changes and can trigger the drop, so assign it
    /// after master and damage.
    /// </summary>
    public int duration
    {
        get { return _duration; }
        set
        {
            // Only the first positive assignment subscribes; decrements coming from NextTurn never
            // resubscribe.
            if (_duration == 0 && value > 0)
            {
                Global.dungeonController.onTurnChange += NextTurn;
                // One extra turn is added. For example, assigning 2 stores 3, and the icicle drops
                // on the third turn change (3→2→1→0).
                value++;
            }
            _duration = value;
            // Assigning zero or a negative value directly, with no prior countdown, fires the drop
            // immediately without ever subscribing.
            if (_duration <= 0)
            {
                Global.dungeonController.dropped = false;
                StartCoroutine(SingeIcicle(this.gameObject.transform.position, master, damage));
            }
        }
    }
    /// <summary>
    /// Writing this field directly bypasses the subscription and drop logic in the property.
    /// </summary>
    public int _duration;
    void NextTurn()
    {
        duration--;
    }
    public IEnumerator SingeIcicle(Vector3 coor, Character master, DamageData damage)
    {
        // Input stays blocked until the tween's completion callback re-enables it.
        InputBlocker.inst.blockEnable = true;
        GameObject icicle1 = Instantiate(ResourceManager.GetObject<GameObject>("CFX_FrostBolt"));
        icicle1.transform.eulerAngles = new Vector3(-90, 0, 0);
        icicle1.transform.parent = Global.levelGeometry.transform;
        // The bolt starts 10 units above the tile and eases in over 1.5 seconds down to y = -0.1.
        icicle1.transform.position = new Vector3(coor.x, 10, coor.z);
        float rndTime = UnityEngine.Random.Range(1f, 1.8f);
        LeanTween.move(icicle1, new Vector3(coor.x, -0.1f, coor.z), 1.5f).setEase(LeanTweenType.easeInSine).onComplete = () =>
        {
            Destroy(icicle1);
            GameObject groundIndo = Instantiate(ResourceManager.GetObject<GameObject>("CFX3_Blizzard3"));
            groundIndo.transform.parent = Global.levelGeometry.transform;
            groundIndo.transform.position = new Vector3(coor.x, 0.2f, coor.z);
            // A 0.1 half-extent box at ground level only catches colliders on this exact tile.
            Collider[] hitColliders = Physics.OverlapBox(new Vector3(coor.x, 0, coor.z), new Vector3(0.1f, 0.1f, 0.1f));
            for (int i = 0; i < hitColliders.Length; i++)
            {
                if (hitColliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
                {
                    UpdateCharacterRoom euto = hitColliders[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>();
                    target = euto.thisCharacter;
                    // Characters sharing the master's entity type are left unharmed.
                    if (master.entityType != target.entityType)
                    {
                        target = euto.thisCharacter;
                        target.AddDamage(damage);
                        DamageLog(master, target);
                    }
                }
            }
            // The matching floor is found by exact x and z equality with this controller's
            // position, unlit and repainted white; only the first match is changed.
            for (int i = 0; i < master.room.noninteractableEnties.Count; i++)
            {
                if (master.room.noninteractableEnties[i].position.x == this.gameObject.transform.position.x)
                {
                    if (master.room.noninteractableEnties[i].position.z == this.gameObject.transform.position.z)
                    {
                        FloorScript floorScript = master.room.noninteractableEnties[i].gameObject.GetComponentInChildren<FloorScript>();
                        if (floorScript != null)
                        {
                            floorScript.disabeColoring = false;
                            MeshRenderer meshRenderer = null;
                            meshRenderer = floorScript.gameObject.GetComponentInChildren<MeshRenderer>();
                            meshRenderer.material.color = Color.white;
                            break;
                        }
                    }
                }
            }
            // The tile's state has changed, so the player's path highlight is rebuilt while in
            // combat, or cleared when no actions remain.
            if (Global.player.inCombat)
            {
                if (Global.player.GetActionCount > 0)
                {
                    Global.player.gameObject.GetComponentInChildren<PathHighlight>().UpdateHighlight();
                }
                else
                {
                    Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
                }
            }
            // Unity defers the actual destruction to the end of the frame, so the unsubscribe and
            // unblock lines below still run.
            Destroy(this.gameObject);
            Global.dungeonController.onTurnChange -= NextTurn;
            InputBlocker.inst.blockEnable = false;
        };
        // The hit logic runs in the tween callback, not after this wait, so the two timings are
        // independent.
        yield return new WaitForSeconds(2f);
    }
    void OnDestroy()
    {
        // Guards against the dungeon controller already being gone when this object is destroyed.
        if (Global.dungeonController != null)
        {
            Global.dungeonController.dropped = true;
        }
    }
    /// <summary>
    /// Writes a localized combat line using placeholders in this order: caster, skill, victim,
    /// value, crit text.
    /// </summary>
    void DamageLog(Character master, Character target)
    {
        List<CombatLogText> combatLogList = new List<CombatLogText>();
        // A possessive "'s" is appended only when the language is English (United States); other
        // languages use the bare name.
        string caster = master == Global.player ? I2.Loc.ScriptLocalization.Get("Your") : I2.Loc.LocalizationManager.CurrentLanguage == "English (United States)" ? I2.Loc.ScriptLocalization.Get(master.name) + "'s" : I2.Loc.ScriptLocalization.Get(master.name);
        string skill = I2.Loc.ScriptLocalization.Get(damage.skillName);
        string victim = target == Global.player ? I2.Loc.ScriptLocalization.Get("you") : I2.Loc.ScriptLocalization.Get(target.name);
        // The first effect's value is shown as an absolute number, so a negative damage entry
        // prints as positive.
        string value = Mathf.Abs(damage.effects[0].effectValue).ToString();
        string critText = damage.isCrit ? I2.Loc.ScriptLocalization.Get("(critical)") + " " : string.Empty;

        string log = I2.Loc.ScriptLocalization.Get("Use of offensive skill");

        log = string.Format(log, caster.SetColor(CombatLog.inst.casterColor, false), skill, victim.SetColor(CombatLog.inst.victimColor, false), value.SetColor(CombatLog.inst.GetElementColor(damage.elementType), true), critText);

        combatLogList.Add(new CombatLogText(log));
        CombatLog.inst.AddText(combatLogList);
    }
}
