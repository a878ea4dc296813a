/*
 * Shows a skill tooltip. GetInfo fills the name, level, experience, description and images, and
 * stores the stats as strings, then calls UpdateTooltip. UpdateTooltip adds one row for each stat
 * that is not "0", grows the frame to fit, and slides the panel at child index 1 down by 500
 * units. While the tooltip is active, Update keeps the game paused with SkillTooltip as the active
 * screen. CloseTooltip slides the panel back up before unpausing and destroying the object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class SkillTooltip : MonoBehaviour 
{
    public Text skillName;
    public Text level;
    public Text experience;
    public Text description;
    public Image skillImage;
    public Image skillTypeImage;
    private SkillResourceType resourceType;

    public Text statsDescription;
    public Text statsValue;

    private string damage;
    private string manaCost;
    private string cooldown;
    private string duration;
    private List<BuffEffect> buff;

    public RectTransform background;
    public RectTransform topPart;
    public RectTransform bottomPart;

    void Update()
    {
        // The check runs every frame, but the flags are only written when the game is not already
        // paused.
        if (gameObject.activeInHierarchy == true)
        {
            if (Global.gamePaused == false)
            {
                Global.gamePaused = true;
                Global.activeScreen = ActiveScreenType.SkillTooltip;
            }
        }
    }

    public void CloseTooltip()
    {
        GameObject skillDesc = gameObject.transform.GetChild(1).gameObject;
        float pos = skillDesc.GetComponent<RectTransform>().anchoredPosition.y;


        // Reverses the opening slide, moving the panel up by 500 units over 0.5 seconds; the pause
        // is lifted only after the tween ends.
        LTDescr tween = LeanTween.value(skillDesc, updateValue, pos, pos + 500, 0.5f).setEase(LeanTweenType.easeInOutQuad);
        tween.onComplete = () =>
        {
            Global.gamePaused = false;
            Global.activeScreen = ActiveScreenType.None;
            enabled = false;
            Destroy(gameObject);
        };
    }

    public void GetInfo(BaseSkill skill)
    {
        // These three skills force the damage row to be hidden, because UpdateTooltip skips any
        // stat equal to "0".
        if (skill.name == "Leap" && skill.maxLevel == false)
            damage = "0";
        else if (skill.name == "Magic Shield")
            damage = "0";
        else if (skill.name == "Execution")
            damage = "0";

        skillName.text = skill.name;
        level.text = skill.level.ToString();
        experience.text = skill.experience + " / " + skill.NextLevel();
        cooldown = skill.initialCooldown.ToString();
        manaCost = skill.manaCost.ToString();

        if (skill.effect.Count > 0)
            duration = skill.effect[0].intitialDuration.ToString();

        // If the first effect has no duration, the first non-zero duration among all effects is
        // used. For example, durations [0, 3, 5] give "3", while [0, 0] leave "0".
        if (skill.effect.Count > 1 && skill.effect[0].intitialDuration == 0)
        {
            for (int i = 0; i < skill.effect.Count; i++)
            {
                if (skill.effect[i].intitialDuration != 0)
                {
                    duration = skill.effect[i].intitialDuration.ToString();
                    break;
                }
            }

        }

        description.text = skill.description;

        // The sprite path comes from the runtime type name with every "Skill" substring removed.
        // For example, a type named LeapSkill loads "Textures/SkillImages/Leap".
        string path = "Textures/SkillImages/" + skill.GetType().ToString().Replace("Skill", string.Empty);
        skillImage.sprite = Resources.Load<Sprite>(path);

        string click = "Sprites/Elements/" + skill.elementType.ToString();
        skillTypeImage.sprite = Resources.Load<Sprite>(click);

        UpdateTooltip();
    }

    public void UpdateTooltip()
    {
        // offset counts the rows created so far and becomes each new row's position index, so the
        // rows stack in the order the stats are checked.
        int offset = 0;
        if (damage != "0")
        {
            CreateStatsText("Damage", damage, offset);
            offset++;
        }

        if (manaCost != "0")
        {
            CreateStatsText("Mana cost", manaCost, offset);
            offset++;
        }

        if (cooldown != "0")
        {
            CreateStatsText("Cooldown", cooldown, offset);
            offset++;
        }

        if (duration != "0" && name != "Counterattack" && name != "Riposte")
        {
            CreateStatsText("Duration", duration, offset);
            offset++;
        }

        if (buff != null && buff.Count > 0)
        {
            for (int i = 0; i < buff.Count; i++)
            {
                string value;
                // A non-negative modifier gets an explicit "+" prefix.
                if (buff[i].modifier >= 0)
                    value = "+" + buff[i].modifier.ToString();
                else
                    value = "-" + buff[i].modifier.ToString();
                CreateStatsText(buff[i].type.ToString(), value, offset);
                offset++;
            }
        }

        // The base frame fits two rows. Each extra row adds 25 units of height, split evenly
        // between the top and bottom parts. For example, 4 rows give offset 2, so the frame gains
        // 50, the top moves up 25 and the bottom moves down 25.
        if (offset >= 2)
        {
            offset -= 2;
            background.sizeDelta = new Vector2(background.sizeDelta.x, background.sizeDelta.y + 25 * offset);
            topPart.anchoredPosition = new Vector3(topPart.anchoredPosition.x, topPart.anchoredPosition.y + 12.5f * offset, 0);
            bottomPart.anchoredPosition = new Vector3(bottomPart.anchoredPosition.x, bottomPart.anchoredPosition.y - 12.5f * offset, 0);
        }
        gameObject.GetComponent<Canvas>().worldCamera = Global.tooltipCamera;


        GameObject skillDesc = gameObject.transform.GetChild(1).gameObject;
        float pos = skillDesc.GetComponent<RectTransform>().anchoredPosition.y;


        // Each call adds its rows and grows the frame again, then slides the panel 500 units down
        // to open it.
        LeanTween.value(skillDesc, updateValue, pos, pos - 500, 0.5f).setEase(LeanTweenType.easeInOutQuad);
    }

    /// <summary>
    /// Tween callback that writes the animated value into the panel's anchored y, keeping x
    /// unchanged.
    /// </summary>
    void updateValue(float val)
    {
        Vector2 pos = gameObject.transform.GetChild(1).gameObject.GetComponent<RectTransform>().anchoredPosition;
        gameObject.transform.GetChild(1).gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x, val);
    }

    private void CreateStatsText(string statsName, string statsNameValue, int position)
    {
        // Row 0 reuses the template Text objects. Later rows are clones placed 25 units lower for
        // each step of position.
        if (position != 0)
        {

            GameObject newStatsDescription = Instantiate(statsDescription.gameObject);
            GameObject newStatsValue = Instantiate(statsValue.gameObject);
            // The clones go under the second child of the panel at child index 1.
            newStatsDescription.transform.SetParent(gameObject.transform.GetChild(1).gameObject.transform.GetChild(1).gameObject.transform);
            newStatsValue.transform.SetParent(gameObject.transform.GetChild(1).gameObject.transform.GetChild(1).gameObject.transform);


            newStatsDescription.GetComponent<Text>().text = statsName;
            newStatsValue.GetComponent<Text>().text = statsNameValue;

            newStatsDescription.GetComponent<RectTransform>().anchoredPosition = new Vector3(statsDescription.gameObject.GetComponent<RectTransform>().anchoredPosition.x, statsDescription.gameObject.GetComponent<RectTransform>().anchoredPosition.y - (25 * position), 0);
            newStatsValue.GetComponent<RectTransform>().anchoredPosition = new Vector3(statsValue.gameObject.GetComponent<RectTransform>().anchoredPosition.x, statsValue.gameObject.GetComponent<RectTransform>().anchoredPosition.y - (25 * position), 0);

            // SetParent keeps the world transform by default, which can change the local scale, so
            // the scale is reset to 1.
            newStatsDescription.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            newStatsValue.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        }
        else
        {
            statsDescription.text = statsName;
            statsValue.text = statsNameValue;
        }
    }
}
