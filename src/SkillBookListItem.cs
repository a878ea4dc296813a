/*
 * Keeps one row of a skill book list in sync with a BaseSkill. The constructor finds the row's two
 * visual states and their named widgets, then sends drag and click events to SkillBook.inst.
 * Setting skill fills in the widgets and picks the learned or unlearned state, or hides the row if
 * the value is null. UpdateData refreshes the changing values later. I2 localization events
 * rewrite both name labels with the translated skill name.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System.Collections.Generic;

public class SkillBookListItem:OnLocalizationChange
{
	public MyToggleButton btn;
	GameObject activePart,unActivePart;
	/// <summary>
	/// Slot 0 is the label in the unlearned state and slot 1 is the SkillName label in the learned
	/// state; both always get the same text.
	/// </summary>
	Text[] name;
	Image skillImage,possibleUpgradeImage,lockImage;
	public Image activeSkillBase;
	Text level;
	Image expProgressBar;
	static Dictionary<string,int>localicationUsage;
	BaseSkill _skill;
	public SkillBookListItem(Transform transform)
	{
		// Child order matters: child 0 must be the unlearned state and child 1 the learned state.
		unActivePart = transform.GetChild(0).gameObject;
		activePart = transform.GetChild(1).gameObject;
		btn = transform.gameObject.GetComponent<MyToggleButton>();
		_skill = null;
		name = new Text[2];
		skillImage = null;
		possibleUpgradeImage = null;
		lockImage = null;
		level = null;
		expProgressBar = null;
		name[0] =unActivePart.GetComponentInChildren<Text>();
		// Widgets are matched by exact object name anywhere under the learned state; a missing
		// name leaves its field null, and later use of that field will throw.
		Transform[]trans = activePart.GetComponentsInChildren<Transform>();
		for(int i =0;i<trans.Length;i++)
		{
			switch(trans[i].name)
			{
				case "SkillImage":
				{
					skillImage = trans[i].GetComponent<Image>();
					break;
				}
				case "PossibleUpgradeImage":
				{
					possibleUpgradeImage = trans[i].GetComponent<Image>();
					break;
				}
				case "LockImage":
				{
					lockImage = trans[i].GetComponent<Image>();
					break;
				}
				case "SkillLevelText":
				{
					level = trans[i].GetComponent<Text>();
					break;
				}
				case "SkillExpProgressBar":
				{
					expProgressBar = trans[i].GetComponent<Image>();
					break;
				}
				case "SkillName":
				{
					name[1] = trans[i].GetComponent<Text>();
					break;
				}
				case "ActiveSkillBase":
				{
					activeSkillBase = trans[i].GetComponent<Image>();
					break;
				}
			}
		}

		unActivePart.SetActive(false);
		activePart.SetActive(false);
		btn.button.isOn = false;
		// These handlers are bound to SkillBook.inst when the row is built, so that instance must
		// already exist.
		btn.StartDragAction = SkillBook.inst.SkillDragStart;
		btn.DragAction = SkillBook.inst.SkillDrag;
		btn.EndDragAction = SkillBook.inst.SkillDragEnd;
		btn.OnClick = SkillBook.inst.SkillClick;
		// While _skill is still null, UpdateData and the first localization pass change nothing.
		UpdateData();
		SubscribeToLocalization();
	}
	public BaseSkill skill
	{
		set
		{
			// A null skill hides both states and disables the button, so the row is blank.
			if(value == null)
			{
				_skill = null;
				unActivePart.SetActive(false);
				activePart.SetActive(false);
				btn.enabled = false;
				btn.button.interactable=false;
			}
			else
			{
				_skill = value;
				skillImage.sprite = ResourceManager.GetObject<Sprite>(_skill.iconName);
				level.text = _skill.level.ToString();
				expProgressBar.fillAmount = _skill.skillExpProgress;
				name[0].text = name[1].text = _skill.name;
				// The lock is cleared first and then set again if any player in the initial save
				// has a skill with the same name.
				lockImage.enabled = _skill.isLocked = false;
				for(int j = 0;j < SaveManager.inst.initialSave.players.Count;j++)
				{
					for(int i = 0;i <SaveManager.inst.initialSave.players[j].skills.Length;i++)
					                                      {
						if(!_skill.isLocked&&
						   SaveManager.inst.initialSave.players[j].skills[i]!=null&&
						   _skill.name.Equals(SaveManager.inst.initialSave.players[j].skills[i].name))
						{
							lockImage.enabled = _skill.isLocked = true;
							break;
						}
					}

				}
				// This first check looks only at gem counts; UpdateData later applies the full
				// rule.
				possibleUpgradeImage.enabled = (_skill.smallGemCount >= _skill.smallGemLeft)&&!(_skill.largeGemCount < _skill.largeGemLeft);

				if(_skill.isLearned)
				{
					
					unActivePart.SetActive(false);
					activePart.SetActive(true);
					// The base frame is reloaded only when the sprite name differs, which avoids a
					// Resources.Load on every refresh.
					if(_skill.isGoldSkill && activeSkillBase.sprite.name!="Skill base gold frame")
						activeSkillBase.sprite = Resources.Load<Sprite>("Sprites/SkillBook/Skill base gold frame");
					else if(!_skill.isGoldSkill && activeSkillBase.sprite.name!="Skill base")
						activeSkillBase.sprite = Resources.Load<Sprite>("Sprites/SkillBook/Skill base");
				}
				else
				{
					unActivePart.SetActive(true);
					activePart.SetActive(false);
				}
				btn.enabled = true;
				btn.button.interactable=true;
			}
		}
		get
		{
			return _skill;
		}
	}
	public string skillName
	{
		get
		{
			// After a localization pass this is the translated name, not skill.name.
			return name[0].text;
		}
	}
	~SkillBookListItem()
	{
		// Removes the static event handler so the event no longer calls this row.
		UnsubscribeFromLocalization();
	}
    public void UpdateData()
    {
        if (skill != null)
        {
            // The upgrade marker needs experience to be full, the gems to be on hand and the skill
            // to be upgradable. Also one of three states must hold: a gold skill below max level,
            // a non-gold skill at max level that can become gold, or any non-gold skill below max
            // level. A gold skill at max level never shows it.
            possibleUpgradeImage.enabled = _skill.experience == _skill.experienceForLevel
                && ((_skill.isGoldSkill && !_skill.maxLevel)
                || (!_skill.isGoldSkill && _skill.maxLevel && _skill.canUpgradeToGold)
                || (!_skill.isGoldSkill && !_skill.maxLevel))
                && (_skill.isUpgradable && (_skill.smallGemCount >= _skill.smallGemLeft)
                && !(_skill.largeGemCount < _skill.largeGemLeft));

            expProgressBar.fillAmount = skill.skillExpProgress;

            level.text = skill.level.ToString();

            lockImage.enabled = skill.isLocked;

            if (skill != null)
            {
                lockImage.enabled = skill.isLocked = false;

                for (int j = 0; j < SaveManager.inst.initialSave.players.Count; j++)
                {
                    for (int i = 0; i < SaveManager.inst.initialSave.players[j].skills.Length; i++)
                    {
                        if (!_skill.isLocked &&
                            SaveManager.inst.initialSave.players[j].skills[i] != null &&
                            _skill.name.Equals(SaveManager.inst.initialSave.players[j].skills[i].name))
                        {
                            lockImage.enabled = _skill.isLocked = true;
                            break;
                        }
                    }

                }
            }

            // The setter writes the raw skill.name into both labels, and this call replaces it
            // with the translation.
            OnLocalizationChange();
        }
    }
    public void SubscribeToLocalization()
    {
        LocalizationManager.OnLocalizeEvent += OnLocalizationChange;
        // Runs once right away, so the labels are translated without waiting for a language
        // change.
        OnLocalizationChange();
    }
    public void UnsubscribeFromLocalization()
    {
        LocalizationManager.OnLocalizeEvent -= OnLocalizationChange;
    }
    public void OnLocalizationChange()
    {
        if(skill!=null)
        {
            var copy = ScriptLocalization.Get(skill.name);
            for (int i = 0; i < name.Length;i++)
                name[i].text = copy;
        }
    }
}
