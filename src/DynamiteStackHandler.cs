/*
 * Runs a dynamite stack placed during a boss fight. Clicking it queues a Dynamite Throw for the
 * player at the boss, walking there first when the stack is out of reach. Once revealed, a
 * three-turn fuse counts down on each turn change and then a Dynamite Explosion fires. If the boss
 * is gone, dead or out of combat, the stack frees its tile and is removed. Position and activation
 * state are saved and restored through the container methods.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamiteStackHandler : MonoBehaviour, IQuestInteractableEntityController, ISaveableData
{
    public bool isActivated = false;
    private float distance;
    private Vector3 position;
    public EntityId id;
    private MeshRenderer meshRenderer;

    [HideInInspector]
    public HighlightingSystem.Highlighter highlighter;

    private QuestInteractableEntity entity;
    [HideInInspector]
    public Character boss;
    [HideInInspector]
    public int duration;

    private void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        meshRenderer.enabled = true;
        // The fuse is not saved, so a loaded stack starts again at 3.
        duration = 3;
        position = gameObject.transform.position;
        highlighter = GetComponent<HighlightingSystem.Highlighter>() ?? gameObject.AddComponent<HighlightingSystem.Highlighter>();
        highlighter.enabled = !isActivated;
    }

    public void OnDisable()
    {
        Global.dungeonController.onTurnChange -= EntityUpdate;
    }

    public void OnEnable()
    {
        Global.dungeonController.onTurnChange += EntityUpdate;
    }

    public void OnMouseDown()
    {
        if (!isActivated)
        {
            distance = Vector3.Distance(Global.player.gameObject.transform.position, position);
            // Vector3.Distance is three-dimensional. At equal heights, one tile away gives 1.0 and
            // a diagonal about 1.41, so only orthogonal neighbours throw in place.
            if (distance <= 1.1f)
            {
                BaseSkill explosion = SkillBook.inst.defaultSkills["Dynamite Throw"].Clone();
                explosion.CreateAction(Global.player, boss);
                // This reads the last queued action and relies on CreateAction having appended the
                // throw to the player's queue.
                DynamiteThrowAction action = Global.player.GetAction(Global.player.GetActionCount - 1) as DynamiteThrowAction;
                action.dynamite = gameObject;
                action.dynamiteEntity = entity;
            }
            else
            {
                // The walk is requested before the throw is created, so the throw is still the
                // last action read back.
                PathController.PathToLootObject(entity, position, Global.player, id.room, false);
                BaseSkill explosion = SkillBook.inst.defaultSkills["Dynamite Throw"].Clone();
                explosion.CreateAction(Global.player, boss);
                DynamiteThrowAction action = Global.player.GetAction(Global.player.GetActionCount - 1) as DynamiteThrowAction;
                action.dynamite = gameObject;
                action.dynamiteEntity = entity;
                MovementArrow.DrawLinesPath(gameObject.transform.position, false);
            }
        }
    }

    public DungeonObjectsContainer GetObjectsSaveData()
    {
        DungeonObjectsContainer container = new DungeonObjectsContainer();
        container.prefabName = "DynamiteStack";
        container.prefabPath = "Prefabs/InteractableEntyties/QuestItems/";

        // Order matters: SetObjectsLoadeData reads index 0 as the position and index 1 as
        // isActivated.
        container.propertyList.Add(transform.position);
        container.propertyList.Add(isActivated);
        return container;
    }

    public void SetObjectsLoadeData(DungeonObjectsContainer data)
    {
        // Start runs first so that highlighter exists before its state is set.
        Start();

        transform.name = data.prefabName;
        transform.position = (Vector3)data.propertyList[0];
        isActivated = (bool)data.propertyList[1];
        highlighter.enabled = !isActivated;
    }

    public void SetUp(QuestInteractableEntity entity)
    {
        this.entity = entity;
        Start();
    }

    public void EntityUpdate()
    {
        // Without a live boss in combat, the stack clears its grid cell, leaves the room list and
        // is destroyed; Destroy takes effect after this call, so the fuse code below still runs
        // this time.
        if (boss == null || boss.health.current <= 0 || !boss.inCombat)
        {
            PathController.ChangeCollisionMapTileState(new CollisionElement(entity.location, false, entity.gridSize));
            entity.room.interactableEntities.Remove(entity);
            Destroy(gameObject);
        }

        if (entity.isRevealed)
        {
            // Only turns while revealed are counted: 3 becomes 2, 1 and 0 over three turns, and
            // the explosion fires on the fourth; isActivated stops it from firing again.
            if (duration > 0 && !isActivated)
            {
                --duration;
            }
            else if (duration <= 0 && !isActivated)
            {
                highlighter.FlashingOff();
                isActivated = true;
                BaseSkill explosion = SkillBook.inst.defaultSkills["Dynamite Explosion"].Clone();
                DynamiteExplosionAction action = explosion.CreateAction(entity, Global.player, boss) as DynamiteExplosionAction;
                action.dynamite = gameObject;
                action.dynamiteEntity = entity;

                action.Execute();
            }
        }
    }

    /// <summary>
    /// Damage is ignored; the stack reacts only to clicks and turn changes.
    /// </summary>
    public void AddDamage(DamageData data)
    {
    }

    public void AddObject(object obj)
    {
    }
}
