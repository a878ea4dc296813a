/*
 * Tracks a boss objective by counting characters whose behavior is or inherits BossBehavior. SetUp
 * records how many there are at the start. Each Update counts the ones left, reports defeated over
 * total, and names a remaining boss in the tooltip.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class DefeatBossConditions : BaseCondition {
    public DefeatBossConditions(Condition condition) : base(condition) {
    }

    public List<Character> victims {
        get {
            // Reads the live character list on each access, so a boss counts as defeated only once
            // it leaves this list or stops having boss behavior.
            return Global.dungeonController.characters;
        }
    }

    public override void SetUp(BaseEvent baseEvent) {
        EventText.instance.objectiveImage.sprite = conditionIcon;
        EventText.instance.gameObject.SetActive(true);
        totalCount = 0;
        foreach (var character in victims) {
            if (character.behavior.IsOrInherits<BossBehavior>()) {
                totalCount++;
            }
        }
        isSatisfied = false;
    }

    public override string Update() {
        currentCount = 0;
        Character unit = null;
        foreach (var character in victims) {
            if (character.behavior.IsOrInherits<BossBehavior>()) {
                currentCount++;
                // When several bosses remain, the last one in list order is named.
                unit = character;
            }
        }

        isSatisfied = currentCount == 0;

        // For example, 2 bosses at the start with 1 left gives 1 defeated.
        currentCount = totalCount - currentCount;

        float start = EventText.instance.progressBar.fillAmount;
        float end = (float)currentCount / (float)totalCount;
        LeanTween.value(EventText.instance.progressBar.gameObject, val => {
            EventText.instance.progressBar.fillAmount = val;
        }, start, end, 0.25f);

        if (isSatisfied) {
            EventText.instance.tooltipDescription = ScriptLocalization.Get(condition.complitionText);
        }
        else {
            string descr = ScriptLocalization.Get(condition.descriptionFormat);
            // unit is null only when no boss remains, and that case takes the satisfied branch
            // instead.
            descr = string.Format(descr, unit.name);
            EventText.instance.tooltipDescription = descr;
        }
        return currentCount + "/" + totalCount;
    }
}
