/*
 * Tracks clearing a level of enemies. SetUp counts the non-player, non-prisoner characters flagged
 * countDefeated. Update counts those still present, skipping summons, to drive the progress bar
 * and tooltip. currentCount holds the enemies remaining, and the returned text turns it into
 * defeated over total.
 */
using UnityEngine;
using I2.Loc;

public class DefeatCondition : BaseCondition {
    public DefeatCondition(Condition condition) : base(condition) { }

    public override void SetUp(BaseEvent baseEvent) {
        EventText.instance.objectiveImage.sprite = conditionIcon;
        EventText.instance.gameObject.SetActive(true);
        totalCount = 0;
        foreach (var character in Global.dungeonController.characters) {
            if (character.entityType != DynamicEntityType.PC && !(character.behavior is PrisonerBehavior)) {
                if (character.countDefeated) {
                    totalCount++;
                }
            }
        }
        isSatisfied = false;
    }

    public override string Update() {
        currentCount = 0;
        foreach (var character in Global.dungeonController.characters) {
            // Unlike SetUp, this check skips summoned characters, so summons never keep the
            // objective open.
            if (character.entityType != DynamicEntityType.PC && !(character.behavior is PrisonerBehavior) && !(character.behavior is SummonBehaviour)) {
                if (character.countDefeated) {
                    currentCount++;
                }
            }
        }

        // Satisfied once no counted enemy remains in the character list.
        isSatisfied = currentCount == 0;



        float start = EventText.instance.progressBar.fillAmount;
        // For example, 8 enemies at the start with 3 left fills the bar to 5/8.
        float end = (float)(totalCount - currentCount) / (float)totalCount;
        LeanTween.value(EventText.instance.progressBar.gameObject, val => {
            EventText.instance.progressBar.fillAmount = val;
        }, start, end, 0.25f);

        if (isSatisfied) {
            EventText.instance.tooltipDescription = ScriptLocalization.Get(condition.complitionText);
        }
        else {
            string descr = ScriptLocalization.Get(condition.descriptionFormat);
            // The placeholder gets the number of enemies still left.
            descr = string.Format(descr, currentCount);
            EventText.instance.tooltipDescription = descr;
        }
        return (totalCount - currentCount) + "/" + totalCount;
    }
}
