/*
 * Opens or closes a door as a timed action. The extra parameter chooses the direction, and the
 * door's collision tile, animation and sound switch at once. After one second the entrance-door
 * flag and input state are updated and the action finishes. Closing also restores the player's
 * dungeon, looting and path flags and clears its queued actions.
 */
using UnityEngine;

public class FakeDoorAction : BaseAction {
    private bool doorState;
    private SimpleDoor door;
    public FakeDoorAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(
        source, target,
        actionParameters)

    {

        // Target must be a SimpleDoor and the first extra parameter a bool, where true opens. With
        // no extra parameters, the indexing throws.
        door = (SimpleDoor) target;
        doorState = (bool) actionParameters[0];
    }

    public override System.Collections.IEnumerator Coroutine()
    {
        PathController.ChangeCollisionMapTileState(new CollisionElement(door.location, !doorState, 1));

        if (doorState)
        {
            door.interactableAnimator.Play("Open");
            Global.uiSound.PlayDoorSound();
            Inventory.inst.CloseWindow();
        }
        else
        {
            door.interactableAnimator.Play("Close");
            Global.uiSound.PlayCloseDoorSound();
            Global.player.enteredDungeon = true;
            Global.player.lootinAllowed = true;
            Global.player.pathRecreateAllowed = true;
            InputBlocker.inst.blockEnable = false;
            Global.player.ClearActions();
        }

        Global.uiController.highlightObject.HideLastHighlight();

        yield return new WaitForSeconds(.2f);

        yield return new WaitForSeconds(.8f);

        if (door.gameObject.GetComponentInChildren<DungeonEnteranceDoor>() != null)
        {
            door.gameObject.GetComponentInChildren<DungeonEnteranceDoor>().doorOpened = doorState;
        }

        InputBlocker.inst.blockEnable = false;
        Global.player.lootinAllowed = true;
        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {
    }
}
