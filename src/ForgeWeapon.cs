/*
 * Forge step of the sword quest. Update scans every character's quest items for a QuestSword.
 * Exactly one character holding one counts as success and clears the player's quest items.
 * Progress is measured against a fixed total of one. SetUp touches no UI, so the icon and panel
 * from the earlier condition stay in place.
 */
using System.Linq;
using UnityEngine;
using I2.Loc;

public class ForgeWeapon : BaseCondition {
    LootObjectScript anvil;
    public ForgeWeapon(Condition condition) : base(condition) {
    }

    public override void SetUp(BaseEvent baseEvent) {
        isSatisfied = false;
        totalCount = 1;
    }

    public override string Update() {
        currentCount = 0;
        var allCharacters = Global.dungeonController.characters.ToArray();
        for (int i = 0; i < allCharacters.Length; i++) {
            if (allCharacters[i].questItems != null) {
                for (int j = 0; j < allCharacters[i].questItems.Count; j++) {
                    if (allCharacters[i].questItems[j] is QuestSword) {
                        // The inner break counts each character once, however many swords they
                        // hold.
                        currentCount++;
                        break;
                    }
                }
            }
        }

        // Requires exactly one holder, so two holders would not satisfy it.
        isSatisfied = currentCount == 1;

        if (isSatisfied) {
            // Runs on every Update while the condition is satisfied.
            Global.player.questItems.Clear();
        }

        float start = EventText.instance.progressBar.fillAmount;
        float end = (float)currentCount / (float)totalCount;
        LeanTween.value(EventText.instance.progressBar.gameObject, val => {
            EventText.instance.progressBar.fillAmount = val;
        }, start, end, 0.25f);

        if (isSatisfied) {
            EventText.instance.tooltipDescription = ScriptLocalization.Get(condition.complitionText);
        }
        else {
            // The description comes from the event's first condition rather than this one's.
            string descr = ScriptLocalization.Get(Global.dungeonEvent.currentCondition.condition.descriptionFormat);
            EventText.instance.tooltipDescription = descr;
        }
        return currentCount + "/" + totalCount;
    }
}
