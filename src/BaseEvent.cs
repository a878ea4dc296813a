/*
 * Steps an event through its status values. Initialized events set up every condition and become
 * InProgress. InProgress events poll each condition's satisfied flag. An event that reaches
 * Finished at once hands out its reward and becomes Complete. Update relies on being called
 * repeatedly, and the status field is the only thing that carries progress between calls.
 */
using System.Collections.Generic;
using UnityEngine;
using FullSerializer;

public abstract class BaseEvent {
    public EventStatus status;
    public List<BaseCondition> conditions;
    [fsIgnore]
    EventText _script;
    public ScenarioType scenarioType;
    public string eventDescription = string.Empty;

    public BaseEvent(List<BaseCondition> conditions) {
        this.conditions = conditions;
        status = EventStatus.Initialized;
    }

    public List<BaseCondition> GetConditions {
        get {
            return conditions;
        }
    }

    public BaseCondition currentCondition {
        get {
            // The first condition in the list; the indexer throws if the list is empty.
            return conditions[0];
        }
    }

    public void Start() {
        SetConditions();
    }

    public void Update() {
        // These are separate ifs, so a single call can both set up and run the first update pass,
        // because SetConditions moves status to InProgress.
        if (status == EventStatus.Initialized) {
            SetConditions();
        }
        if (status == EventStatus.InProgress) {
            UpdateConditions();

            if (status == EventStatus.Finished) {
                GiveReward();
            }
        }
    }

    protected virtual void SetConditions() {
        foreach (BaseCondition item in conditions) {
            item.SetUp(this);
        }
        status = EventStatus.InProgress;
    }

    protected virtual void UpdateConditions() {
        // Status starts at Finished and falls back to InProgress if any condition is unsatisfied,
        // so an empty list finishes on the first pass.
        status = EventStatus.Finished;
        for (int i = 0; i < conditions.Count; i++) {
            if (!conditions[i].isSatisfied) {
                status = EventStatus.InProgress;
            }
        }
    }

    protected virtual void GiveReward() {
        status = EventStatus.Complete;

        Global.levelComplete = true;

        var allExitDoors = GameObject.FindObjectsOfType<DungeonEnteranceDoor>();
        // Only the first door that is not the entrance room is made interactable and flashed; the
        // loop breaks after it.
        for (int i = 0; i < allExitDoors.Length; i++) {
            if (allExitDoors[i].enteranceRoom == false) {
                allExitDoors[i].GetComponent<EntityId>().state = EntityState.IsInteractable;
                // Reuses an existing Highlighter, or adds one if the door has none.
                var highlighter = allExitDoors[i].GetComponent<HighlightingSystem.Highlighter>() ?? allExitDoors[i].gameObject.AddComponent<HighlightingSystem.Highlighter>();
                highlighter.FlashingOn(Color.yellow, Color.clear, .5f);
                break;
            }
        }
    }
}
