/*
 * Rescue objective used for both rescue and tutorial levels. The constructor chooses which
 * prisoner types to list: only the trader in the tutorial while the first level is uncompleted,
 * otherwise entries drawn from a fixed set of characters. SetUp takes the number of captured NPCs
 * as the target and gives the tutorial lieutenant a key fragment relabelled as a prison door key.
 * Update counts NPCs with prisoner behavior that are no longer captured.
 */
using System.Linq;
using UnityEngine;
using I2.Loc;

public class RescueCondition : BaseCondition {
    public CharactersEnums[] prisonerEnum;

    /// <summary>
    /// The pool for random prisoners; the trader is kept separate for the first tutorial.
    /// </summary>
    CharactersEnums[] randomCharacters = new [] { CharactersEnums.PeasantWoman, CharactersEnums.ScrubbyOldDwarf, CharactersEnums.RichElfMan };
    CharactersEnums trader = CharactersEnums.Trader;

    public RescueCondition(Condition condition) : base(condition) {
        // Only the tutorial, while the first level is uncompleted, gets the fixed trader.
        if (conditionType == ConditionType.Tutorial && !Global.gameLevels[0].isCompleted) {
            totalCount = 1;
            prisonerEnum = new CharactersEnums[totalCount];
            prisonerEnum[0] = trader;
        }
        else if (conditionType == ConditionType.RescueNPC || conditionType == ConditionType.Tutorial) {
            // Int Range excludes the upper bound, so this is always 1.
            totalCount = UnityEngine.Random.Range(1, 2);
            prisonerEnum = new CharactersEnums[totalCount];
            for (int i = 0; i < totalCount; i++) {
                prisonerEnum[i] = randomCharacters.RandomElement();
            }
        }
    }

    public override void SetUp(BaseEvent baseEvent) {
        EventText.instance.objectiveImage.sprite = conditionIcon;
        EventText.instance.gameObject.SetActive(true);
        var allCharacters = Global.dungeonController.characters.ToArray();
        // The target is recounted from the scene, so the length of prisonerEnum does not set it.
        totalCount = 0;
        for (int i = 0; i < allCharacters.Length; i++) {
            if (allCharacters[i].entityType == DynamicEntityType.NPC && allCharacters[i].characterStatus.Contains(CharacterStatus.Captured)) {
                totalCount++;
            }
            else if (allCharacters[i].type == CharactersEnums.TutorialLieutenant) {
                allCharacters[i].inventory = new Bag[1];
                allCharacters[i].AddQuestItem(new QuestKeyFragment());
                allCharacters[i].questItems[0].itemName = ScriptLocalization.Get("Prison door key");
                allCharacters[i].questItems[0].description = ScriptLocalization.Get("Prison door key");

            }
        }

        isSatisfied = false;
    }

    public override string Update() {
        currentCount = 0;
        var allCharacters = Global.dungeonController.characters.ToArray();
        for (int i = 0; i < allCharacters.Length; i++) {
            // A character is counted only while it is still an NPC with prisoner behavior and
            // lacks the captured status.
            if (allCharacters[i].behavior is PrisonerBehavior && !allCharacters[i].characterStatus.Contains(CharacterStatus.Captured) && allCharacters[i].entityType == DynamicEntityType.NPC) {
                currentCount++;
            }
        }

        // For example, 1 captured NPC at the start that is then freed gives 1 == 1.
        isSatisfied = currentCount == totalCount;

        float start = EventText.instance.progressBar.fillAmount;
        float end = (float)currentCount / (float)totalCount;
        LeanTween.value(EventText.instance.progressBar.gameObject, val => {
            EventText.instance.progressBar.fillAmount = val;
        }, start, end, 0.25f);

        if (isSatisfied) {
            // Uses a fixed localized completion text rather than condition.complitionText.
            EventText.instance.tooltipDescription = I2.Loc.ScriptLocalization.ObjectiveCompleteText;
        }
        else {
            string descr = ScriptLocalization.Get(condition.descriptionFormat);
            descr = string.Format(descr, totalCount - currentCount);
            EventText.instance.tooltipDescription = descr;

        }
        return currentCount + "/" + totalCount;
    }
}
