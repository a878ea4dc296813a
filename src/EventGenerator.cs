/*
 * Builds the level's event. It loads every Condition from text assets under
 * Resources/EventConditions once, and keeps those whose level ranges include the current level. It
 * picks one of them, at random unless a type is requested, and turns it into one or more condition
 * objects. Finally it wraps them in a linear or non-linear event and publishes that as
 * Global.dungeonEvent. The condition list must be filled before SetEventType, which hands the list
 * to the new event.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class EventGenerator {

    public BaseEvent dungeonEvent;
    ConditionType currentCondition;

    List<BaseCondition> conditions = new List<BaseCondition>();

    /// <summary>
    /// Deserialized conditions, cached on first access.
    /// </summary>
    Condition[] _allConditions;
    private Condition[] GetAllConditions {
        get {
            if (_allConditions == null) {
                var textassets = Resources.LoadAll<TextAsset>("EventConditions");
                _allConditions = new Condition[textassets.Length];
                for (int i = 0; i < textassets.Length; i++) {
                    _allConditions[i] = SaveManager.inst.Deserialize<Condition>(textassets[i]);
                }
            }
            return _allConditions;
        }
    }
    /// <summary>
    /// Rebuilt from the cache on every access, so each read filters again against the current
    /// level.
    /// </summary>
    private Condition[] GetAllValidConditions {
        get {
            List<Condition> conditions = new List<Condition>(GetAllConditions);
            for (int i = 0; i < conditions.Count; i++) {
                if (!CheckCondition(conditions[i].levelRanges)) {
                    // Decrementing i after removal makes the loop check the element that shifted
                    // into this index.
                    conditions.RemoveAt(i--);
                }
            }
            return conditions.ToArray();
        }
    }

    public EventGenerator() {
        var allConditions = GetAllValidConditions;
        // Each access to GetAllValidConditions builds a new array, but the same filter over the
        // same cache gives the same length, so the random index stays in range.
        var eventCondition = GetAllValidConditions[Random.Range(0, GetAllValidConditions.Length)];
        currentCondition = eventCondition.condition;
        GenerateConditions(eventCondition);
        SetEventType(eventCondition.scenarioType);
        // Reassigns the same list that SetEventType already passed to the event constructor.
        dungeonEvent.conditions = conditions;
        Global.dungeonEvent = dungeonEvent;
    }

    public EventGenerator(ScenarioType eventType) {
        var allGonditions = GetAllValidConditions;
        var eventCondition = allGonditions[Random.Range(0, allGonditions.Length)];
        currentCondition = eventCondition.condition;
        GenerateConditions(eventCondition);
        SetEventType(eventType);
        dungeonEvent.conditions = conditions;
        Global.dungeonEvent = dungeonEvent;
    }

    /// <summary>
    /// Uses the first valid condition of the requested type; if none is valid for this level, the
    /// conditions list stays empty.
    /// </summary>
    public EventGenerator(ScenarioType eventType, ConditionType condition) {
        currentCondition = condition;
        for (int i = 0; i < GetAllValidConditions.Length; i++) {
            if (condition.Equals(GetAllValidConditions[i].condition)) {
                GenerateConditions(GetAllValidConditions[i]);
                break;
            }
        }
        SetEventType(eventType);
        // Unlike the other constructors, this one does not reassign dungeonEvent.conditions; the
        // event keeps the list given to its constructor.
        Global.dungeonEvent = dungeonEvent;
    }

    void SetEventType(ScenarioType eventType) {
        if (eventType == ScenarioType.NonLinear) {
            dungeonEvent = new NonlinearEvent(conditions);
        }
        else {
            dungeonEvent = new LinearEvent(conditions);
        }
    }

    bool CheckCondition(ValueRange[] list) {
        if (list != null) {
            for (int i = 0; i < list.Length; i++) {
                // Both bounds are inclusive, so a range of 2 to 4 accepts levels 2, 3 and 4. A
                // null or empty range list rejects the condition.
                if (list[i].minValue <= Global.GetCurrentLevelIndex && list[i].maxValue >= Global.GetCurrentLevelIndex) {
                    return true;
                }
            }
        }
        return false;
    }

    void GenerateConditions(Condition condition) {
        // Switches on currentCondition, which each constructor sets before this call, rather than
        // on condition.condition.
        switch (currentCondition) {
            case ConditionType.DefeatAllEnemies:
                conditions.Add(new DefeatCondition(condition));
                break;
            case ConditionType.GetItem:
                conditions.Add(new GetItemCondition(condition));
                break;
            case ConditionType.DefeatBoss:
                conditions.Add(new DefeatBossConditions(condition));
                break;
            // Tutorial and RescueNPC share RescueCondition, which branches on the type inside its
            // constructor.
            case ConditionType.Tutorial:
                conditions.Add(new RescueCondition(condition));
                break;
            case ConditionType.RescueNPC:
                conditions.Add(new RescueCondition(condition));
                break;
            case ConditionType.DestroyGemCrystals:
            conditions.Add(new DestroyGemCrystals(condition));
            break;
            case ConditionType.ObtainKey:
                conditions.Add(new ObtainKey(condition));
                break;
            case ConditionType.ActivateLever:
                conditions.Add(new ActivateLever(condition));
                break;
            case ConditionType.ForgeWeapon:
                // A two-step event: piece collection uses this condition, and forging uses the
                // condition named first in connectedConditionName, loaded from the same folder.
                // The order matters because BaseEvent.currentCondition is always index 0.
                var c = SaveManager.inst.Deserialize<Condition>(Resources.Load<TextAsset>("EventConditions/" + condition.connectedConditionName[0]));
                conditions.Add(new CollectBrokenSwordPeaces(condition));
                conditions.Add(new ForgeWeapon(c));
                break;
            default:
                conditions.Add(new DefeatCondition(condition));
                break;
        }
    }
}
