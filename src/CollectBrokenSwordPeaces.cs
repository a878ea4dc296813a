/*
 * Runs the piece-collecting step of a sword quest. SetUp clears quest items on every character,
 * puts a quest sword into the first anvil loot object while marking that object empty, and gives
 * one broken weapon piece to each of a few randomly chosen non-player, non-prisoner characters.
 * Update counts the pieces that non-player characters still carry; once none remain, it unlocks
 * the anvil's loot and makes it flash. Progress is reported as pieces recovered over pieces handed
 * out.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using I2.Loc;

public class CollectBrokenSwordPeaces : BaseCondition {
    LootObjectScript anvilLoot;

    public CollectBrokenSwordPeaces(Condition condition) : base(condition) {
        propName = new List<Props> { Props.Anvil };
    }

    public override void SetUp(BaseEvent baseEvent) {
        // Gives 3, 4 or 5, later capped by how many characters qualify.
        int total = UnityEngine.Random.Range(3, 6);
        EventText.instance.objectiveImage.sprite = conditionIcon;
        EventText.instance.gameObject.SetActive(true);
        isSatisfied = false;

        // Works on a copy, so removals leave the controller's list intact; quest items are reset
        // on every character before filtering, including the ones removed.
        List<Character> characters = new List<Character>(Global.dungeonController.characters);
        for (int i = 0; i < characters.Count; i++) {
            characters[i].questItems = new List<QuestItem>();
            if (characters[i].entityType == DynamicEntityType.PC || characters[i].behavior is PrisonerBehavior) {
                // Decrementing i after RemoveAt makes the next pass check the element that shifted
                // into this slot.
                characters.RemoveAt(i--);
            }
        }

        var allAnvilLoot = GameObject.FindObjectsOfType<LootObjectScript>();
        for (int i = 0; i < allAnvilLoot.Length; i++) {
            if (allAnvilLoot[i].type == Props.Anvil) {
                anvilLoot = allAnvilLoot[i];
                anvilLoot.items.Add(new QuestSword());
                // The sword sits in the anvil, but the loot stays marked empty until every piece
                // is collected.
                anvilLoot.chestIsEmpty = true;
                break;
            }
        }

        characters.Shuffle();
        // For example, 7 eligible characters and a total of 4 gives 4, while 2 eligible characters
        // gives 2.
        totalCount = characters.Count > total ? total : characters.Count;
        for (int i = 0; i < totalCount; i++) {
            // Each carrier's inventory is replaced by a one-element Bag array before the piece is
            // added.
            characters[i].inventory = new Bag[1];
            characters[i].AddQuestItem(new QuestBrokenWeapon());
        }
    }

    public override string Update() {
        currentCount = 0;
        var allCharacters = Global.dungeonController.characters.ToArray();
        for (int i = 0; i < allCharacters.Length; i++) {
            if (allCharacters[i].entityType != DynamicEntityType.PC) {
            // Sums every quest item held by non-player characters, which here are the pieces not
            // yet taken.
            currentCount += allCharacters[i].questItems.Count;
            }
        }

        isSatisfied = currentCount == 0;

        if (isSatisfied) {
            // Searches for the anvil again if SetUp found none.
            if (anvilLoot == null) {
                var allAnvilLoot = GameObject.FindObjectsOfType<LootObjectScript>();
                for (int i = 0; i < allAnvilLoot.Length; i++) {
                    if (allAnvilLoot[i].type == Props.Anvil) {
                        anvilLoot = allAnvilLoot[i];
                        anvilLoot.items.Add(new QuestSword());
                        anvilLoot.chestIsEmpty = true;
                        break;
                    }
                }
            }
            // This runs on every Update while the condition is satisfied, so the loot is reopened
            // and the highlight reapplied on each call.
            anvilLoot.chestIsEmpty = false;
            var highlighter = anvilLoot.GetComponent<HighlightingSystem.Highlighter>() ?? anvilLoot.gameObject.AddComponent<HighlightingSystem.Highlighter>();
            highlighter.FlashingOn(Color.yellow, Color.clear, 0.5f);

        }

        // Converts the count to pieces recovered: 4 handed out with 1 still carried gives 3.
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
            // Here totalCount - currentCount is again the number of pieces still carried.
            descr = string.Format(descr, totalCount - currentCount);
            EventText.instance.tooltipDescription = descr;
        }
        return currentCount + "/" + totalCount;
    }
}
