/*
 * Abstract base for every event objective. It holds the condition data and the counts and
 * satisfied flag that subclasses keep current, and it lazily loads the objective icon from a
 * sprite atlas. Subclasses run SetUp once and Update repeatedly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using FullSerializer;

public abstract class BaseCondition {
    #region variables
    public bool isSatisfied;
    public ConditionType conditionType;
    /// <summary>
    /// The counts are serialized under spaced names, while the cached icon field below is left out
    /// of serialization.
    /// </summary>
    [fsProperty("total count")]
    public int totalCount;
    [fsProperty("current count")]
    public int currentCount;
    public List<Props> propName;
    [fsIgnore]
    Sprite _conditionIcon;

    public Condition condition;

    #endregion

    public abstract string Update();
    public abstract void SetUp(BaseEvent baseEvent);
    public BaseCondition(Condition condition) {
        this.condition = condition;
        this.conditionType = condition.condition;
    }

    public Sprite conditionIcon {
        get {
            // The atlas is loaded and searched by name only until a match is cached; if no sprite
            // matches, the field stays null and the search repeats on each access.
            if (_conditionIcon == null) {
                var icons = Resources.LoadAll<Sprite>("Sprites/Objectives/atlas");
                for (int i = 0; i < icons.Length; i++) {
                    if (icons[i].name == condition.iconName) {
                        _conditionIcon = icons[i];
                        break;
                    }
                }
            }
            return _conditionIcon;
        }
    }

    public virtual BaseItem GetReward() {
        // By default a condition yields no reward item.
        return null;
    }
}
