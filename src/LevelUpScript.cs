/*
 * Runs a level-up screen that applies the level's stat gains, then lets the player spread
 * available points across strength, agility, intellect and endurance before confirming. The first
 * UpdateStats call records the post-gain stats as a baseline. Every later call rewrites each stat
 * as baseline plus its pending increase, recalculates the player, and redraws the text and button
 * states. IncreaseStats and DecreaseStats move single points between the save's available pool and
 * those increases, with maxPoints as the refund ceiling. The panel slides in on Start and out on
 * ConfirmLevelUp, whose tween ends by destroying the screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpScript : MonoBehaviour {

    public Text availableStats;
    public Text strength, agility, intellect, endurance;
    public Text critical, dodge, damage, defense;
    /// <summary>
    /// Pending points per stat that are not yet confirmed; maxPoints is the pool size when the
    /// screen opened.
    /// </summary>
    int strengthIncrease = 0, agilityIncrease = 0, intellectIncrease = 0, enduranceIncrease = 0,maxPoints;
    public Button[] buttons;
    /// <summary>
    /// True until the first UpdateStats call captures the baseline fields below.
    /// </summary>
    bool setStats = true;
    /// <summary>
    /// Baseline values taken after the level gains. Decreases never go below them, and the green
    /// deltas are measured from them.
    /// </summary>
    int playerStrength, playerAgility, playerIntellect, playerEndurance;
    float playerCritical, playerDodge;
    int playerMinDamage, playerMaxDamage;
    float playerDefense;
    Color initialColor, greenColor;
    public Button confirmButton;

    // Use this for initialization
    void Start() {
        // Pauses the game while the screen is up; ConfirmLevelUp clears it.
        Global.gamePaused = true;
        Global.activeScreen = ActiveScreenType.LevelUp;

        // Runs before maxPoints and the level gains are read, so both see any change it makes.
        Global.player.levelIncreaseData.StatPointEncrease();
        maxPoints = SaveManager.inst.initialSave.legacyStats.availablePoints;

        // Gains go into the initial values before UpdateStats runs, so the baseline it takes
        // already includes them.
        Global.player.strength.initial += Global.player.levelIncreaseData.strength;
        Global.player.intellect.initial += Global.player.levelIncreaseData.intellect;
        Global.player.endurance.initial += Global.player.levelIncreaseData.endurance;
        Global.player.agility.initial += Global.player.levelIncreaseData.agility;
        Global.player.luck.initial += Global.player.levelIncreaseData.luck;
        initialColor = new Color(111f / 255f, 78f / 255f, 55f / 255f);
        greenColor = new Color(0f, 120f / 255f, 0f);
        Global.player.health.ResetCurrentValue();
        Global.player.mana.ResetCurrentValue();

        UpdateStats();
        gameObject.GetComponent<Canvas>().worldCamera = Global.tooltipCamera;
        GameObject panel = gameObject.transform.GetChild(1).gameObject;
        float anchorPosY = panel.GetComponent<RectTransform>().anchoredPosition.y;
        // Slides the second child panel down 570 units over half a second; updateValue applies
        // each tweened y.
        LeanTween.value(panel, updateValue, anchorPosY, anchorPosY - 570f, 0.5f).setEase(LeanTweenType.easeInOutQuad);
    }

    void UpdateStats() {
        availableStats.text = SaveManager.inst.initialSave.legacyStats.availablePoints.ToString();

        if (setStats) {
            setStats = false;
            playerStrength = Global.player.strength.initial;
            playerAgility = Global.player.agility.initial;
            playerIntellect = Global.player.intellect.initial;
            playerEndurance = Global.player.endurance.initial;

            playerCritical = Global.player.GetCrit();
            playerDodge = Global.player.GetDodge();
            playerMinDamage = Global.player.GetMinDamage(WeaponDamageType.None, true);
            playerMaxDamage = Global.player.GetMaxDamage();
            playerDefense = Global.player.GetDefense();
        }

        // Rewritten from the baseline each time rather than incremented, so repeated calls never
        // stack increases.
        Global.player.strength.initial = playerStrength + strengthIncrease;
        Global.player.agility.initial = playerAgility + agilityIncrease;
        Global.player.intellect.initial = playerIntellect + intellectIncrease;
        Global.player.endurance.initial = playerEndurance + enduranceIncrease;

        Global.player.RecalculateStats();

        strength.text = "STR: " + Global.player.strength.current;
        agility.text = "AGI: " + Global.player.agility.current;
        intellect.text = "INT: " + Global.player.intellect.current;
        endurance.text = "END: " + Global.player.endurance.current;
        critical.text = Global.player.GetCrit().ToString("0.00") + "% (<color=#088A08>+" + (Global.player.GetCrit() - playerCritical).ToString("0.00") + "%</color>)";
        dodge.text = Global.player.GetDodge().ToString("0.00") + "% (<color=#088A08>+" + (Global.player.GetDodge() - playerDodge).ToString("0.00") + "%</color>)";
        // When min and max damage grew by different amounts, the gain shows as a range such as
        // +(2-3); otherwise it shows as a single number.
        if ((Global.player.GetMinDamage(WeaponDamageType.None, true) - playerMinDamage) != (Global.player.GetMaxDamage() - playerMaxDamage) ) {
            damage.text = Global.player.GetMinDamage(WeaponDamageType.None, true).ToString() + "-" + Global.player.GetMaxDamage().ToString() + " (<color=#088A08>+(" + (Global.player.GetMinDamage(WeaponDamageType.None, true) - playerMinDamage) +"-" + (Global.player.GetMaxDamage() - playerMaxDamage) + ")</color>)";
        }
        else {
            damage.text = Global.player.GetMinDamage(WeaponDamageType.None, true).ToString() + "-" + Global.player.GetMaxDamage().ToString() + " (<color=#088A08>+" + (Global.player.GetMaxDamage(WeaponDamageType.None, true) - playerMaxDamage) + "</color>)";
        }
        defense.text = Global.player.GetDefense().ToString("0.00") + "% (<color=#088A08>+" + (Global.player.GetDefense() - playerDefense).ToString("0.00") + "%</color>)";
        // Pads each of the four derived stat lines with leading dots to fill its label width.
        updateStat(critical, critical.text);
        updateStat(dodge, dodge.text);
        updateStat(damage, damage.text);
        updateStat(defense, defense.text);

        // Even buttons add a point to strength, agility, intellect and endurance, and all of them
        // are off when the pool is empty. Odd buttons remove a point and are off while that stat
        // sits at its baseline.
        if (SaveManager.inst.initialSave.legacyStats.availablePoints == 0) {
            buttons[0].interactable = false;
            buttons[2].interactable = false;
            buttons[4].interactable = false;
            buttons[6].interactable = false;
        }
        else {
            buttons[0].interactable = true;
            buttons[2].interactable = true;
            buttons[4].interactable = true;
            buttons[6].interactable = true;
        }

        if (playerStrength >= Global.player.strength.initial) {
            buttons[1].interactable = false;
        }
        else {
            buttons[1].interactable = true;
        }

        if (playerAgility >= Global.player.agility.initial) {
            buttons[3].interactable = false;
        }
        else {
            buttons[3].interactable = true;
        }

        if (playerIntellect >= Global.player.intellect.initial) {
            buttons[5].interactable = false;
        }
        else {
            buttons[5].interactable = true;
        }

        if (playerEndurance >= Global.player.endurance.initial) {
            buttons[7].interactable = false;
        }
        else {
            buttons[7].interactable = true;
        }

        // Stats with pending points are redrawn in green over the plain text set above.
        if (strengthIncrease > 0) {
            strength.text = "STR: <color=#088A08>" + Global.player.strength.current + "</color>";
        }
        if (agilityIncrease > 0) {
            agility.text = "AGI: <color=#088A08>" + Global.player.agility.current + "</color>";
        }
        if (intellectIncrease > 0) {
            intellect.text = "INT: <color=#088A08>" + Global.player.intellect.current + "</color>";
        }
        if (enduranceIncrease > 0) {
            endurance.text = "END: <color=#088A08>" + Global.player.endurance.current + "</color>";
        }
    }

    /// <summary>
    /// Starts with 12 dots and adds one at the front while the text still fits the rect width, then
    /// drops one so the line ends within the width. A value that already overflows with 12 dots
    /// ends up with 11.
    /// </summary>
    void updateStat(Text textComponent, string value) {
        float width = textComponent.rectTransform.sizeDelta.x;
        textComponent.text = "............" + value;

        while (width >= textComponent.preferredWidth) {
            textComponent.text = textComponent.text.Insert(0, ".");
        }

        textComponent.text = textComponent.text.Remove(0, 1);
    }

    /// <summary>
    /// Unpauses at once, then slides the panel back up 570 units. Only after the tween ends is the
    /// active screen cleared and the object destroyed. Allocated points stay in the player's
    /// initial stats, and unspent ones stay in the save pool.
    /// </summary>
    public void ConfirmLevelUp() {
        Global.gamePaused = false;
        GameObject panel = gameObject.transform.GetChild(1).gameObject;
        float anchorPosY = panel.GetComponent<RectTransform>().anchoredPosition.y;
        LeanTween.value(panel, updateValue, anchorPosY, anchorPosY + 570f, 0.5f).setEase(LeanTweenType.easeInOutQuad).onComplete = () => {
            Global.gamePaused = false;
            Global.activeScreen = ActiveScreenType.None;
            Destroy(gameObject);
        };
    }

    /// <summary>
    /// Indices 0 to 3 mean strength, agility, intellect and endurance, not indices into the buttons
    /// array. Does nothing when the pool is empty.
    /// </summary>
    public void IncreaseStats(int buttonIndex) {
        if (SaveManager.inst.initialSave.legacyStats.availablePoints > 0) {
            if (buttonIndex == 0) {
                strengthIncrease += 1;
            }
            else if (buttonIndex == 1) {
                agilityIncrease += 1;
            }
            else if (buttonIndex == 2) {
                intellectIncrease += 1;
            }
            else if (buttonIndex == 3) {
                enduranceIncrease += 1;
            }
            SaveManager.inst.initialSave.legacyStats.availablePoints -= 1;
            UpdateStats();
        }
    }

    /// <summary>
    /// Refuses when that stat is at or below its baseline, and refunds only while the pool is below
    /// its size at Start, so the pool never grows past that size.
    /// </summary>
    public void DecreaseStats(int buttonIndex) {
        if (buttonIndex == 0 && playerStrength >= Global.player.strength.initial) {
            return;
        }
        else if (buttonIndex == 1 && playerAgility >= Global.player.agility.initial) {
            return;
        }
        else if (buttonIndex == 2 && playerIntellect >= Global.player.intellect.initial) {
            return;
        }
        else if (buttonIndex == 3 && playerEndurance >= Global.player.endurance.initial) {
            return;
        }
        if (SaveManager.inst.initialSave.legacyStats.availablePoints < maxPoints) {
            if (buttonIndex == 0) {
                strengthIncrease -= 1;
            }
            else if (buttonIndex == 1) {
                agilityIncrease -= 1;
            }
            else if (buttonIndex == 2) {
                intellectIncrease -= 1;
            }
            else if (buttonIndex == 3) {
                enduranceIncrease -= 1;
            }
            SaveManager.inst.initialSave.legacyStats.availablePoints += 1;
            UpdateStats();
        }
    }

    /// <summary>
    /// Tween callback: sets the second child's anchored y to the tweened value and keeps x.
    /// </summary>
    void updateValue(float val) {
        Vector2 anchoredPos = gameObject.transform.GetChild(1).gameObject.GetComponent<RectTransform>().anchoredPosition;
        gameObject.transform.GetChild(1).gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(anchoredPos.x, val);
    }
}
