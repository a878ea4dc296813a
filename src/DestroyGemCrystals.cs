/*
 * Tracks destroying crystals. The constructor picks 3 to 5 crystal props at random between two
 * variants. SetUp takes the number of CrystalHandler objects in the scene as the target. Update
 * counts the crystals whose current health is zero or below, fills the progress bar and sets the
 * tooltip.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class DestroyGemCrystals : BaseCondition {
    CrystalHandler[] gems;

    public DestroyGemCrystals(Condition condition) : base(condition) {
        totalCount = UnityEngine.Random.Range(3, 6); ;
        propName = new List<Props>();
        for (int i = 0; i < totalCount; i++) {
            // Each slot picks Crystal1 or Crystal2 on its own, since Range(0, 2) returns 0 or 1.
            propName.Add(UnityEngine.Random.Range(0, 2) == 0 ? Props.Crystal1 : Props.Crystal2);
        }
        isSatisfied = false;
    }

    public override void SetUp(BaseEvent baseEvent) {

        gems = GameObject.FindObjectsOfType<CrystalHandler>();
        // The target becomes the number of crystals actually found, replacing the constructor's
        // random count.
        totalCount = gems.Length;
        EventText.instance.objectiveImage.sprite = conditionIcon;
        EventText.instance.gameObject.SetActive(true);
    }

    public override string Update() {
        currentCount = 0;

        for (int i = 0; i < gems.Length; i++) {
            // Broken crystals are detected by their health, so the handlers stay in the gems array
            // after they break.
            if (gems[i].health.current <= 0) {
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
            // The placeholder gets the number of crystals left to destroy.
            descr = string.Format(descr, (totalCount - currentCount));
            EventText.instance.tooltipDescription = descr;
        }
        return (currentCount) + "/" + totalCount;
    }
}
