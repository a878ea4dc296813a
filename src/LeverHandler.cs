using HighlightingSystem;
using UnityEngine;

/// <summary>
/// Lever of the "pull every lever" objective, the controller of its QuestInteractableEntity. A
/// click on an unpulled lever queues UseQuestItem for the player, walking there first when the
/// lever is not next to the player; that action plays "LeverAnimation" and sets isActivated,
/// which ActivateLever counts.
/// </summary>
public class LeverHandler : MonoBehaviour, IQuestInteractableEntityController
{
    public Animation animation;
    public bool isActivated;

    private QuestInteractableEntity entity;

    public void SetUp(QuestInteractableEntity entity)
    {
        this.entity = entity;
        entity.isHitable = false;

        if (animation == null)
        {
            animation = GetComponent<Animation>() ?? entity.animation;
        }
    }

    public void OnEnable()
    {
        Global.dungeonController.onTurnChange += EntityUpdate;
    }

    public void OnDisable()
    {
        if (Global.dungeonController != null)
        {
            Global.dungeonController.onTurnChange -= EntityUpdate;
        }
    }

    /// <summary>
    /// Runs at each turn change: a pulled lever stops drawing attention.
    /// </summary>
    public void EntityUpdate()
    {
        Highlighter highlighter = GetComponentInChildren<Highlighter>();
        if (isActivated && highlighter != null)
        {
            highlighter.FlashingOff();
        }
    }

    /// <summary>
    /// A lever cannot be broken: the hit is reported as missed.
    /// </summary>
    public void AddDamage(DamageData data)
    {
        data.isDodged = true;
    }

    public void AddObject(object obj)
    {
        // Levers keep no linked objects.
    }

    public void OnMouseDown()
    {
        if (isActivated || entity == null || !entity.isRevealed)
        {
            return;
        }

        if (!Global.player.lootinAllowed || Global.player.dungeonLevelCompleted || Global.player.teleportingToExit)
        {
            return;
        }

        // One pull request at a time.
        if (Global.player.GetAllActions().Exists(x => x is UseQuestItem))
        {
            return;
        }

        // 1.1 accepts an adjacent tile but not a diagonal one, as for containers.
        float distance = Vector3.Distance(Global.player.gameObject.transform.position, entity.gameObject.transform.position);

        if (distance <= 1.1f)
        {
            Global.player.AddAction(new UseQuestItem(Global.player, entity));
        }
        else if (PathController.CheckPathToDestination(Global.player.position, entity.position, Global.player) != null)
        {
            PathController.PathToLootObject(entity, entity.gameObject.transform.position, Global.player, entity.room, false);
            Global.player.AddAction(new UseQuestItem(Global.player, entity));
            MovementArrow.DrawLinesPath(entity.gameObject.transform.position, false);
        }
    }
}
