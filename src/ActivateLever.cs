/*
 * Tracks a lever-activation objective. The constructor picks a random number of levers and lists
 * one lever prop for each. SetUp swaps that number for the count of LeverHandler objects actually
 * in the scene. Each Update recounts the activated levers, animates the shared progress bar and
 * rewrites the tooltip text.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class ActivateLever : BaseCondition {
    LeverHandler[] lever;

    public ActivateLever(Condition condition) : base(condition) {
        // Random.Range with int bounds excludes the upper bound, so this gives 3, 4 or 5 levers.
        totalCount = UnityEngine.Random.Range(3, 6);
        propName = new List<Props>();
        for (int i = 0; i < totalCount; i++) {
            propName.Add(Props.Lever);
        }
    }

    public override void SetUp(BaseEvent baseEvent) {
        EventText.instance.objectiveImage.sprite = conditionIcon;
        EventText.instance.gameObject.SetActive(true);
        isSatisfied = false;
        lever = GameObject.FindObjectsOfType<LeverHandler>();
        // From here on, totalCount is the scene's lever count, not the random number picked in the
        // constructor.
        totalCount = lever.Length;
    }

    public override string Update() {
        currentCount = 0;
        for (int i = 0; i < lever.Length; i++) {
            if (lever[i].isActivated) {
                currentCount++;
            }
        }

        isSatisfied = currentCount == totalCount;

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
            // The placeholder receives the number of levers still to activate; for example, 2 of 5
            // activated gives 3.
            descr = string.Format(descr, totalCount - currentCount);
            EventText.instance.tooltipDescription = descr;
        }
        return currentCount + "/" + totalCount;
    }
}
