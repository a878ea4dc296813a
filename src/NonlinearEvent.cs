/*
 * Updates every condition in list order and stops at the first unsatisfied one. The event is
 * Finished only when all conditions are satisfied in one pass, and none are removed.
 */
using UnityEngine;

public class NonlinearEvent : BaseEvent
{
    public NonlinearEvent(System.Collections.Generic.List<BaseCondition> conditions) : base(conditions)
    {
        scenarioType = ScenarioType.NonLinear;
    }

    //Override
    protected override void UpdateConditions()
    {
        foreach (BaseCondition condition in conditions)
        {
            EventText.instance.message = condition.Update();
            if (condition.isSatisfied == false)
            {
                return;
            }
        }

        status = EventStatus.Finished;
    }
}
