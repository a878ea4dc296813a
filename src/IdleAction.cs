/*
 * Stops whatever the character is doing and finishes in the same step. The coroutine ends without
 * waiting on anything, and nothing is logged.
 */
using System.Collections;

public class IdleAction : BaseAction {
    public IdleAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(
        source, target, actionParameters)

    {

    }

    public override IEnumerator Coroutine()
    {
        sourceCharacter.StopAct();
        status = ActionStatus.Finished;
        yield break;
    }

    public override void ActionLog()
    {
    }
}
