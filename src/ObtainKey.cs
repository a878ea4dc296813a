/*
 * Scatters key fragments. SetUp clears every character's quest items, then gives one
 * QuestKeyFragment to each of up to three randomly chosen non-player, non-prisoner characters.
 * Update counts the quest items still held by non-player characters and reports fragments
 * recovered out of those handed out. The condition is satisfied once no non-player character holds
 * any quest item.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using I2.Loc;

public class ObtainKey : BaseCondition {
    public ObtainKey(Condition condition) : base(condition) {
    }

    public override void SetUp(BaseEvent baseEvent) {
        EventText.instance.objectiveImage.sprite = conditionIcon;
        EventText.instance.gameObject.SetActive(true);
        isSatisfied = false;

        List<Character> characters = new List<Character>(Global.dungeonController.characters);
        for (int i = 0; i < characters.Count; i++) {
            // Quest lists are cleared before filtering, so players and prisoners also start with
            // empty lists.
            characters[i].questItems = new List<QuestItem>();
            if (characters[i].entityType == DynamicEntityType.PC || characters[i].behavior is PrisonerBehavior) {
                // Decrementing i makes the next pass check the element that shifted into this
                // slot.
                characters.RemoveAt(i--);
            }
        }

        characters.Shuffle();
        // Capped at three: 5 eligible characters gives 3, and 2 eligible gives 2.
        totalCount = characters.Count > 3 ? 3 : characters.Count;
        for (int i = 0; i < totalCount; i++) {
            characters[i].inventory = new Bag[1];
            characters[i].AddQuestItem(new QuestKeyFragment());
        }
    }

    public override string Update() {
        currentCount = 0;
        var allCharacters = Global.dungeonController.characters.ToArray();
        for (int i = 0; i < allCharacters.Length; i++) {
            if (allCharacters[i].entityType != DynamicEntityType.PC) {
            // Any quest item is counted, not only key fragments.
            currentCount += allCharacters[i].questItems.Count;
            }
        }

        isSatisfied = currentCount == 0;
        // For example, 3 handed out with 1 still held gives 2 recovered.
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
            // Here totalCount - currentCount is again the number of fragments still held.
            descr = string.Format(descr, totalCount - currentCount);
            EventText.instance.tooltipDescription = descr;
        }
        return currentCount + "/" + totalCount;
    }
}
