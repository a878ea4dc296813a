using System.Collections.Generic;

/// <summary>
/// The scroll of return's skill. Reading a scroll takes the hero to a free tile next to one of the
/// dungeon's exit doors (TeleportToExitAction) and uses up one scroll of the stack. It has no
/// target and does not need missing health or mana, unlike the other consumables.
/// </summary>
public class TeleportToExitSkill : ConsumeSkill
{
    public TeleportToExitSkill(ConsumableItem item) : base(item)
    {
        actionName = typeof(TeleportToExitAction).Name;
        skillTypes = new List<SkillType> { SkillType.SelfTarget };
    }

    /// <summary>
    /// A scroll must be left, off cooldown, and the hero alive and not already on the way out.
    /// </summary>
    public override bool CheckSkillValidation(Character source, BaseEntity target)
    {
        return consumableItem != null && consumableItem.itemsInStack > 0 && currentCooldown == 0 &&
            source.health.current > 0 && !Global.player.teleportingToExit && !Global.player.dungeonLevelCompleted;
    }

    /// <summary>
    /// Replaces whatever the hero still had queued (a step in progress is let finish) with the
    /// teleport. As for other consumables, the cooldown applies only in combat; the last scroll of
    /// a stack leaves the inventory but stays bound to this skill, whose name the teleport logs.
    /// </summary>
    public override void CreateAction(Character source, BaseEntity target = null)
    {
        if (!CheckSkillValidation(source, target))
        {
            return;
        }

        initialCooldown = source.inCombat ? consumableItem.initialCooldown : 0;
        sourceCharacter = source;

        int keep = source.currentAction != null && source.currentAction.GetStatus == ActionStatus.InProgress ? 1 : 0;
        if (source.GetActionCount > keep)
        {
            source.RemoveAction(keep, source.GetActionCount - keep);
        }

        source.AddAction(new TeleportToExitAction(source, null, this));

        consumableItem.itemsInStack--;

        if (consumableItem.itemsInStack == 0)
        {
            source.RemoveItemFromInventory(consumableItem);
        }
        else if (currentCooldown == 0)
        {
            StartCooldown(source);
        }

        Inventory.inst.UpdateInventory(false, false, true);
    }
}
