/*
 * Runs a quest crystal that any harmful hit reduces by exactly one point. When its 3 to 5 health
 * runs out, it executes a Crystal Buff action from the crystal aimed at the striker, plays a hit
 * effect, frees its collision tile and destroys itself. Destruction removes the entity from its
 * room and unsubscribes from turn changes. While revealed, its nameplate is refreshed each turn,
 * never in combat state.
 */
using System.Collections.Generic;
using UnityEngine;
using HighlightingSystem;

public class CrystalOfPowerHandler : MonoBehaviour, IQuestInteractableEntityController
{
    public QuestInteractableEntity entity;
    private Highlighter highlighter;

    private Resource _health = new Resource();
    public Resource health
    {
        get
        {
            if (_health.character == null)
            {
                _health.character = entity;
            }
            return _health;
        }
        set { _health = value; }
    }

    private Resource _mana = new Resource();
    public Resource mana
    {
        get
        {
            if (_mana.character == null)
            {
                _mana.character = entity;
            }
            return _mana;
        }
        set { _mana = value; }
    }

    public void AddDamage(DamageData data)
    {
        // Any harmful source counts while health remains; the hit is rewritten to one point with
        // no crit.
        if (data.isHarmful && health.current > 0)
        {
            data.isCrit = false;
            data.damageValue = 1;
            for (int i = 0; i < data.effects.Count; i++)
            {
                data.effects[i].effectValue = 1;
            }

            health.current--;

            entity.nameplateController.UpdateNameplate(entity, health.GetPercent() / 100f, mana.GetPercent() / 100f, true);
            entity.nameplateController.SetNameplateState(true);

            if (health.current <= 0)
            {
                // The skill is cloned from the shared book before use, and the striker is passed
                // in both target positions; the result is used as a CrystalBuffAction.
                BaseSkill skill = SkillBook.inst.defaultSkills["Crystal Buff"].Clone();
                var action = skill.CreateAction(entity, data.sourceCharacter, data.sourceCharacter) as CrystalBuffAction;
                action.Execute();
                
                var effect = Instantiate(ResourceManager.GetObject<GameObject>("CFX3_Hit_Misc_C")) as GameObject;
                effect.transform.position = gameObject.transform.position + new Vector3(0, 0.5f, 0);
                entity.nameplateController.SetNameplateState(false);
                // The grid cell is marked free before the object is destroyed; OnDestroy then
                // removes the entity from the room list.
                PathController.ChangeCollisionMapTileState(new CollisionElement(entity.location, false, entity.gridSize));
                Destroy(gameObject);
            }
        }
    }

    public void OnDestroy()
    {
        entity.room.interactableEntities.Remove(entity);
        Global.dungeonController.onTurnChange -= EntityUpdate;
    }

    public void EntityUpdate()
    {
        // This stays false, so the nameplate is always shown out of combat.
        var isInCombat = false;
        if (entity.isRevealed)
        {
            entity.nameplateController.UpdateNameplate(entity, health.GetPercent() / 100f, mana.GetPercent() / 100f, isInCombat);
        }
    }

    public void SetUp(QuestInteractableEntity entity)
    {
        this.entity = entity;
        Start();
    }

    // Use this for initialization
    private void Start()
    {
        Animation anim = GetComponent<Animation>();
        foreach (AnimationState state in anim)
        {
            if (state.name.Contains("Idle"))
            {
                anim.Play(state.name);
                break;
            }
        }

        entity.isHitable = true;
        // Max and current are both set to 3, 4 or 5, so the crystal starts at full health.
        health.max = health.current = Random.Range(3, 6);

        highlighter = GetComponent<Highlighter>() ?? gameObject.AddComponent<Highlighter>();
        highlighter.FlashingOn(Color.yellow, Color.clear, 0.5f);
        highlighter.enabled = entity.isHitable;
    }

    public void OnDisable()
    {
        Global.dungeonController.onTurnChange -= EntityUpdate;
    }

    public void OnEnable()
    {
        Global.dungeonController.onTurnChange += EntityUpdate;
    }

    /// <summary>
    /// Nothing is tracked for this crystal.
    /// </summary>
    public void AddObject(object obj)
    {

    }
}
