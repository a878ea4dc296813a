/*
 * Controls a destructible gem quest entity. SetUp stores the entity, then OnDrop resets it to a
 * visible, hittable, red-flashing object with 2 health, and a coroutine waits for its nameplate to
 * hook hover events. Each harmful hit removes exactly one health point and refreshes the
 * nameplate. At zero health the gem spawns a hit effect, updates its collision tiles and destroys
 * itself, and OnDestroy removes the entity from its room. While enabled, it refreshes the
 * nameplate on every dungeon turn change.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using UnityEngine;

public class GemHandler : MonoBehaviour, IQuestInteractableEntityController
{
    public QuestInteractableEntity entity;
    private HighlightingSystem.Highlighter highlighter;
    private MeshRenderer meshRenderer;

    public BaseEntity movable;
    private NameplateUI nameplate;
    private IEnumerator mouseExitedCoroutine;

    private Resource _health = new Resource();
    public Resource health
    {
        get
        {
            // The backing Resource exists before entity is set, so its owner is filled in lazily
            // on the first read after SetUp.
            if (_health.character == null)
            {
                _health.character = entity;
            }
            return _health;
        }
        set
        {
            _health = value;
        }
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
        set
        {
            _mana = value;
        }
    }

    public void AddDamage(DamageData data)
    {
        if (!data.isHarmful)
        {
            return;
        }

        // A gem already at zero ignores further hits, so the destruction block cannot run twice
        // from this path.
        if (health.current <= 0)
        {
            return;
        }

        // The incoming damage data is rewritten so the crit flag is off and the damage and effect
        // values all read 1, matching the single point taken below. For example, a gem with 2
        // health dies on its second harmful hit.
        data.isCrit = false;
        data.damageValue = 1;

        for (int i = 0; i < data.effects.Count; i++)
        {
            data.effects[i].effectValue = 1;
        }

        health.current -= 1;

        entity.nameplateController.UpdateNameplate(entity, health.GetPercent() / 100f, mana.GetPercent() / 100f, true);

        entity.nameplateController.SetNameplateState(true);

        if (health.current <= 0)
        {
            var healingParticles = Instantiate(ResourceManager.GetObject<GameObject>("CFX3_Hit_Misc_C"));
            healingParticles.transform.position = gameObject.transform.position + new Vector3(0, 0.5f, 0);

            entity.nameplateController.SetNameplateState(false);
            // Updates the collision map for the gem's tiles with state false before the object is
            // destroyed.
            PathController.ChangeCollisionMapTileState(new[] { new CollisionElement(entity.location, false, entity.gridSize) });

            Destroy(gameObject);
        }
    }

    public void OnDestroy()
    {
        entity.room.interactableEntities.Remove(entity);
        Global.dungeonController.onTurnChange -= EntityUpdate;
    }

    public void EntityUpdate()
    {
        var isDead = false;
        if (entity.isRevealed)
        {
            entity.nameplateController.UpdateNameplate(entity, health.GetPercent() / 100f, mana.GetPercent() / 100f, isDead);
        }
    }

    private void OnMouseEnter()
    {
        if (nameplate != null)
        {
                nameplate.OnMouseEnter();
        }
    }

    private void OnMouseExit()
    {
        if (nameplate != null)
        {
                nameplate.OnMouseExit();
        }
    }

    public void SetUp(QuestInteractableEntity entity)
    {
        this.entity = entity;
        OnDrop();
        StartCoroutine(AddMouseEventMethods());
    }

    private IEnumerator AddMouseEventMethods()
    {
        // Waits frame by frame until the entity has a nameplate; if it is not a NameplateUI, no
        // events are hooked.
        yield return new WaitUntil(() => { return entity.nameplateUI != null; });

        nameplate = entity.nameplateUI as NameplateUI;

        if (nameplate == null)
        {
            yield break;
        }

        nameplate.MouseEntered += OnMouseEntered;
        nameplate.MouseExited += StartOnMouseExited;
    }

    private void RemoveMouseEventMethods()
    {
        if (nameplate != null)
        {
            nameplate.MouseEntered -= OnMouseEntered;
            nameplate.MouseExited -= StartOnMouseExited;
        }
    }

    private void StartOnMouseExited()
    {
        // The handle is kept so that a re-entry within one second can stop the delayed refresh in
        // OnMouseEntered.
        mouseExitedCoroutine = OnMouseExited();
        StartCoroutine(mouseExitedCoroutine);
    }

    private void OnMouseEntered()
    {
        if (mouseExitedCoroutine != null)
            StopCoroutine(mouseExitedCoroutine);
    }

    private IEnumerator OnMouseExited()
    {
        yield return new WaitForSeconds(1f);
        EntityUpdate();
    }

    public void OnDrop()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        meshRenderer.enabled = true;
        entity.isHitable = true;

        // Integer Random.Range excludes its maximum, so this always yields 2 for both max and
        // current.
        health.max = health.current = UnityEngine.Random.Range(2,3);

        highlighter = GetComponent<HighlightingSystem.Highlighter>() ?? gameObject.AddComponent<HighlightingSystem.Highlighter>();
        highlighter.FlashingOn(Color.red, Color.clear, 0.5f);
        highlighter.enabled = entity.isHitable;
    }

    public void OnDisable()
    {
        Global.dungeonController.onTurnChange -= EntityUpdate;
        RemoveMouseEventMethods();
    }

    public void OnEnable()
    {
        Global.dungeonController.onTurnChange += EntityUpdate;
    }

    public void AddObject(object obj)
    {
    }
}
