/*
 * Runs conditions strictly in order on each update and stops at the first unsatisfied one.
 * Satisfied conditions are dropped until one remains, and when the loop completes the event is
 * Finished.
 */
using System.Collections.Generic;
using UnityEngine;

public class LinearEvent : BaseEvent
{
    public LinearEvent(List<BaseCondition> conditions) : base(conditions)
    {
        scenarioType = ScenarioType.Linear;
    }

    protected override void UpdateConditions()
    {
        for (int i = 0; i < conditions.Count; i++)
        {
            EventText.instance.message = conditions[i].Update();

            if (!conditions[i].isSatisfied)
            {
                return;
            }
            else
            {
                // Satisfied conditions are removed, and i-- keeps the index on the element that
                // shifts into this slot.
                if (conditions.Count > 1)
                {
                    //Don't remove last condition!
                    conditions.RemoveAt(i--);
                }
            }
        }

        status = EventStatus.Finished;
    }
}
