/*
 * Detonates a placed dynamite: it collects the characters inside a sphere around the dynamite,
 * removes the dynamite object and plays an explosion effect at its position, and applies the first
 * effect to each victim and logs it. It then frees the dynamite's collision tiles and removes it
 * from its room's interactable entities. After a short delay it leaves a burning area that carries
 * the same damage data. Both effect values are overwritten at the start of the coroutine, so the
 * burning area sees the overwritten values too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

/// <summary>
/// The action component that handles dynamite explosion.
/// </summary>
public class DynamiteExplosionAction : AoeSkillAction
{
    int radius;
    int duration;
    public GameObject dynamite;
    public BaseEntity dynamiteEntity;

    /// <summary>
    /// Initialize a new instance of a skill action
    /// </summary>
    /// <param name="source">The character that is assigned to this action</param>
    /// <param name="target">The target entity of this action</param>
    /// <param name="actionParameters">different variable provided for inherited classes</param>
    public DynamiteExplosionAction(QuestInteractableEntity source = null, BaseEntity target = null, params object[] actionParameters) 
        : base(source, target, actionParameters)
    {
    }

    /// <summary>
    /// Override method. Stop when current action ended.
    /// </summary>
    /// <returns>current action coroutine</returns>
    public override IEnumerator Coroutine()
    {
        // Fixed values replace whatever the skill data held: effects[0] (300) is the blast applied
        // to each victim and shown in the log, while effects[1] (150) only travels inside
        // damageData to the burning area.
        this.damageData.effects[0].effectValue=300;
        this.damageData.effects[1].effectValue=150;
        Global.characterSound.PlayDynamiteExplosionSound();
        radius = damageData.skill.radius;
        // This duration is copied into the burning area's control component, not used by the blast
        // itself.
        duration = 3;

        //Detect the characters in explosion center
        Collider[] collidersToDestroy = Physics.OverlapSphere(dynamite.transform.position, radius);

        // A collider counts only if it or a child carries UpdateCharacterRoom, and that
        // component's thisCharacter becomes the victim.
        for (int i = 0; i < collidersToDestroy.Length; ++i)
        {
            if (collidersToDestroy[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>() != null)
            {
                UpdateCharacterRoom characterScript = collidersToDestroy[i].gameObject.GetComponentInChildren<UpdateCharacterRoom>();
                victims.Add(characterScript.thisCharacter);
            }
        }

        // The position is cached before Destroy so that the explosion effect and the burning area,
        // which is created after the 0.2 s wait, still have a place to appear.
        Vector3 explosionPos = dynamite.transform.position;

        //Destroy the dynamite
        Destroy(dynamite);

        GameObject emitterItem = Instantiate(ResourceManager.GetObject<GameObject>("CFX_Explosion"));
        emitterItem.transform.position = explosionPos;

        // Each victim gets effects[0] as a buff, then a health check, then a combat log line.
        for (int i = 0; i < victims.Count; ++i)
        {
            victims[i].AddBuff(damageData.effects[0]);
            CheckTargetCharacterHp(victims[i]);
            DamageLog(victims[i], damageData);
        }

        // Marks the dynamite's tiles as free in the collision map so that paths can cross where it
        // stood.
        PathController.ChangeCollisionMapTileState(new CollisionElement[] {new CollisionElement (dynamiteEntity.location, false, dynamiteEntity.gridSize)});
        dynamiteEntity.room.interactableEntities.Remove(dynamiteEntity as InteractableEntity);

        // The burning area appears 0.2 s after the blast, and the Monstropedia update follows it.
        yield return new WaitForSeconds(0.2f);

        CreateBurningArea(explosionPos);

        // Only monster casters feed this combat data to Monstropedia.
        if (sourceCharacter is Monster)
            Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, sourceCharacter, true);

        yield return new WaitForSeconds(0.5f);

        //Destroy the InteractableEntity
        dynamiteEntity.room.interactableEntities.Remove(dynamiteEntity as InteractableEntity);

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Builds a flat 3 by 3 by 0.1 trigger box at the blast position, parented to the level
    /// geometry on layer 2 (Ignore Raycast). It then attaches DynamiteExplosionControl with this
    /// action's duration, the dynamite entity as master and the shared damage data.
    /// </summary>
    void CreateBurningArea(Vector3 vector3)
    {
        GameObject burningArea = Instantiate(ResourceManager.GetObject<GameObject>("CFX_BurningArea"));
        burningArea.name = "BurningArea";
        burningArea.transform.parent = Global.levelGeometry.transform;
        burningArea.transform.position = vector3;
        burningArea.transform.localScale = new Vector3(1,1,1);
        burningArea.AddComponent<BoxCollider> ();
        burningArea.GetComponent<BoxCollider>().size = new Vector3(3,3,0.1f);
        burningArea.GetComponent<BoxCollider>().center = new Vector3(0,0,0);
        burningArea.GetComponent<BoxCollider>().isTrigger = true;
        burningArea.layer = 2;

        burningArea.AddComponent<DynamiteExplosionControl>();
        burningArea.GetComponent<DynamiteExplosionControl>().duration = duration;
        burningArea.GetComponent<DynamiteExplosionControl>().master = dynamiteEntity;
        burningArea.GetComponent<DynamiteExplosionControl>().damage = damageData;
    }

    /// <summary>
    /// Writes one combat log line by filling the localized template with the skill name in caster
    /// colour, the target name ("you" for the player) in target colour, the damage value and an
    /// optional critical tag.
    /// </summary>
    void DamageLog(Character selectedCharacter, DamageData damage)
    {
        List<CombatLogText> texts = new List<CombatLogText>();
        string logSent = ScriptLocalization.Get("Use of AoE skill not master");

        string skillName = ScriptLocalization.Get(damage.skillName);

        String targetName = selectedCharacter == Global.player ? ScriptLocalization.Get("you") : ScriptLocalization.Get(selectedCharacter.name);
        // The value is printed without a sign in the element's colour; with the value set above it
        // reads 300.
        String damageValue = Mathf.Abs(damageData.effects[0].effectValue).ToString().SetColor(CombatLog.inst.GetElementColor(damageData.elementType));
        string damageText = damageData.isCrit ? ScriptLocalization.Get("(critical)") + " " : string.Empty;
        logSent = string.Format(logSent, skillName.SetColor(CombatLog.inst.casterColor), targetName.SetColor(CombatLog.inst.targetColor), damageValue, damageText);
        texts.Add(new CombatLogText(logSent));

        CombatLog.inst.AddText(texts);
    }

    /// <summary>
    /// Override method. No operation.
    /// </summary>
    public override void ActionLog()
    {

    }
}
