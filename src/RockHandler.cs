/*
 * Controls a destructible quest object. SetUp stores the entity, and OnDrop shows the mesh, makes
 * it hittable, gives it a small health pool and starts a red flashing highlight. Each harmful hit
 * is cut to 1 damage and removes one health point. At zero health the object spawns a hit effect,
 * hides the nameplate, updates its tiles in the collision map and destroys itself. While enabled
 * it refreshes the nameplate on each turn change, and after the pointer leaves the nameplate it
 * refreshes once more following a one-second delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HighlightingSystem;

public class RockHandler : MonoBehaviour, IQuestInteractableEntityController
{	
	public QuestInteractableEntity entity;
    private Resource _health = new Resource();
    private Resource _mana = new Resource();

	private Highlighter highlighter;
	private MeshRenderer meshRenderer;
	public BaseEntity movable;
	private NameplateUI nameplate;
	private IEnumerator mouseExitedCoroutine;

	/// <summary>
	/// Binds the pool to the entity on first read so that change notifications reach it; using
	/// _health directly skips this binding.
	/// </summary>
	public Resource health {
		get {
			if (_health.character == null)
				_health.character = entity;
			return _health;
		}
		set {
			_health = value;
		}
	}

	public Resource mana {
		get {
			if (_mana.character == null)
				_mana.character = entity;
			return _mana;
		}
		set {
			_mana = value;
		}
	}
    public void AddDamage(DamageData data)
    {
        // Only harmful hits on a rock with health left count; the damage data is rewritten in
        // place as a non-critical 1-point hit with every effect value set to 1.
        if (data.isHarmful && health.current > 0)
        {
            data.isCrit = false;
            data.damageValue = 1;
            for (int i = 0; i < data.effects.Count; i++)
            {
                data.effects[i].effectValue = 1;
            }
            health.current--;
            entity.nameplateController.UpdateNameplate(entity, health.GetPercent() / 100, mana.GetPercent() / 100, true);
            entity.nameplateController.SetNameplateState(true);
            if (health.current <= 0)
            {
                GameObject hitEffect = Instantiate(ResourceManager.GetObject<GameObject>("CFX3_Hit_Misc_C"));
                hitEffect.transform.position = gameObject.transform.position + new Vector3(0, 0.5f, 0);
                entity.nameplateController.SetNameplateState(false);
                // Passes the entity's location and grid size to the collision map before the
                // object is destroyed.
                PathController.ChangeCollisionMapTileState(new CollisionElement[] { new CollisionElement(entity.location, false, entity.gridSize) });
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Removes the entity from its room's list and leaves the turn event; removing a handler that
    /// is already gone has no effect.
    /// </summary>
    public void OnDestroy()
    {
        entity.room.interactableEntities.Remove(entity);
        Global.dungeonController.onTurnChange -= EntityUpdate;
    }
	public void EntityUpdate() {
		bool soundMute = false;
		if (entity.isRevealed)            
			entity.nameplateController.UpdateNameplate(entity, health.GetPercent() / 100, mana.GetPercent() / 100, soundMute);
	}

	private void OnMouseEnter() {
		if (nameplate != null)
			nameplate.OnMouseEnter();
	}

	private void OnMouseExit() {
		if (nameplate != null)
			nameplate.OnMouseExit();
	}

	public void SetUp(QuestInteractableEntity entity) {
		this.entity = entity;

		OnDrop();
		StartCoroutine(AddMouseEventMethods());
	}

	private IEnumerator AddMouseEventMethods() {
		// Waits across frames until the entity has a nameplate UI; only a NameplateUI instance
		// gets the mouse handlers.
		yield return new WaitUntil(() => entity.nameplateUI != null);
		nameplate = entity.nameplateUI as NameplateUI;
		if (nameplate == null)
			yield break;
		nameplate.MouseEntered += OnMouseEntered;
		nameplate.MouseExited += StartOnMouseExited;
	}

	private void RemoveMouseEventMethods() {
		if (nameplate != null) {
			nameplate.MouseEntered -= OnMouseEntered;
			nameplate.MouseExited -= StartOnMouseExited;
		}
	}

	private void StartOnMouseExited() {
		// Keeps a reference to the routine so that re-entering within the one-second delay can
		// stop it before the refresh.
		mouseExitedCoroutine = OnMouseExited();
		StartCoroutine(mouseExitedCoroutine);
	}

	private void OnMouseEntered() {
		if (mouseExitedCoroutine != null)
			StopCoroutine(mouseExitedCoroutine);
	}

	private IEnumerator OnMouseExited() {
		yield return new WaitForSeconds(1);
		EntityUpdate();
	}

	public void OnDrop() {
		meshRenderer = GetComponent<MeshRenderer>();
		meshRenderer.enabled = true;
		entity.isHitable = true;
        // Integer Random.Range excludes its upper bound, so health is set to 2 of 2.
        health.max = health.current = Random.Range(2, 3);
		highlighter = GetComponent<Highlighter>() ?? gameObject.AddComponent<Highlighter>();
		highlighter.FlashingOn(Color.red, Color.clear, 0.5f);
		highlighter.enabled = entity.isHitable;
	}

	public void OnDisable() {
		Global.dungeonController.onTurnChange -= EntityUpdate;
		RemoveMouseEventMethods();
	}

	/// <summary>
	/// Subscribing on enable and unsubscribing on disable means a disabled rock gets no turn
	/// updates.
	/// </summary>
	public void OnEnable() {
		Global.dungeonController.onTurnChange += EntityUpdate;
	}

    public void AddObject(object obj)
    {
        
    }
}
