using System.Collections;
using UnityEngine;

/// <summary>
/// Last step of the walk out of a cleared dungeon, queued by PlayerEnterExitScript after the moves
/// down the stairs. The hero stops acting and the level-complete window comes up; that window pays
/// out the rewards, saves and leads back to the tavern.
/// </summary>
public class DungeonExitAction : BaseAction
{
    public DungeonExitAction(Character source, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
    }

    public override IEnumerator Coroutine()
    {
        sourceCharacter.StopAct();
        InputBlocker.inst.blockEnable = true;

        // Lets the last step down the stairs finish before the window covers the scene.
        yield return new WaitForSeconds(0.5f);

        GameObject completeScreen = Object.Instantiate(ResourceManager.GetObject<GameObject>("LevelCompleteScreen"));
        completeScreen.SetActive(true);

        status = ActionStatus.Finished;
    }
}
