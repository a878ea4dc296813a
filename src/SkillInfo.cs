/*
 * Fills a skill book's detail panel for one selected skill and upgrades that skill with gems. The
 * constructor looks up the panel's child objects by their exact names and wires the upgrade button
 * and the hover tooltips. Assigning the skill property switches between the learned and unlearned
 * views. For a learned skill it calls UpdateInfo, which sets the upgrade state, the gem cost
 * layout, the requirement icons and the stat rows. Clicking upgrade runs UpgradeSkill, which
 * spends gems, raises the level or turns the skill gold, reports achievements and calls UpdateInfo
 * again. The skill name is re-localized whenever the localization manager raises its event.
 */
using System;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class SkillInfo: OnLocalizationChange
{
	#region Class Methods
	private Image bigGemImage;
	private Image upgradeSkillTooltip;
	private Image smallGemImage;
	/// <summary>
	/// Index 0 holds the "Skill Name" text of the learned view and index 1 holds the
	/// "UnactiveSkillName" text, so both views always show the same localized name.
	/// </summary>
	private Text[] name = new Text[2];
	public Image expBarImage = null;
	private Image melee;
	private Image ranged;
	private Image magical;
	private Text expBarValue = null;
	private Text level = null;
	/// <summary>
	/// Every Image under "RequirementsIcons". UpdateInfo finds icons by GameObject name, so the
	/// names in the hierarchy must match the strings used there.
	/// </summary>
	private List<Image> requirements = new List<Image>();
	private Text requirementText;
	private Image skillImage = null;
	private VerticalLayoutGroup layout = null;
	private Text description = null;
	private SqueezeButton upgradeButton = null;
	private Text smallGemValue = null;
	private Text smallGemCount;
	private Text largeGemValue = null;
	private Text largeGemCount;
	private Text scrollOfGoldValue;
	/// <summary>
	/// One entry per child of the "Skill Info" layout, in child order. UpdateInfo uses indexes 0 to
	/// 5 (damage, cost, then the cooldown, duration, radius and range values), so the layout needs
	/// at least six children.
	/// </summary>
	private SkillDescription[] descriptions = null;

	private GameObject activePart = null;
	private GameObject leftGemDecor;
	private GameObject rightGemDecor;
	private GameObject unActivePart = null;
	private GameObject bigGem = null;
	private GameObject smallGem = null;
	private GameObject scrollOfGold;

	/// <summary>
	/// Local positions for the gem cost row when only small gems are needed: the small gem sits at
	/// center and the two decorations sit at fixed points on each side.
	/// </summary>
	private Vector3 center = new Vector3(135f,-109f, 0);
	private Vector3 leftDecor = new Vector3(91, -109.7f, 0);
	private Vector3 rightDecor = new Vector3(179, -109.7f, 0);

	/// <summary>
	/// Horizontal distances for the two- and three-item gem layouts. gemOffset spaces the gems and
	/// decorOffset places each decoration outside the outermost item.
	/// </summary>
	private float decorOffset = 45;
	private float gemOffset = 60f;

	private BaseSkill _skill = null;
	private ComponentShift textShift;
	Vector3 leftDecorStart;
	Vector3 rightDecorStart;

	Vector3 startPos;
	Vector3 bigGemStartPos;

	public SkillInfo(Transform transform)
	{
		// Without includeInactive, GetComponentsInChildren skips objects that are inactive in the
		// hierarchy, so every named child must be active when this runs. If a name repeats, the
		// last match wins.
		Transform[] childrens = transform.GetComponentsInChildren<Transform>();
		for (int i = 0; i < childrens.Length;i++)
		{
			switch(childrens[i].name)
			{
			case "Small Gem Frame":
				smallGem = childrens[i].gameObject;
				break;
			case"Gem Frame":
				bigGem = childrens[i].gameObject;
				break;
			case "Scroll of Gold":
				scrollOfGold = childrens[i].gameObject;
				break;
			case "SmallGemImage":
				smallGemImage = childrens[i].GetComponent<Image>();
				break;
			case "BigGemImage":
				bigGemImage = childrens[i].GetComponent<Image>();
				break;
			case "Left Gem Decor":
				leftGemDecor = childrens[i].gameObject;
				break;
			case "Right Gem Decor":
				rightGemDecor = childrens[i].gameObject;
				break;
			case "ActivePart":
				activePart = childrens[i].gameObject;
				break;
			case "UnActivePart":
				unActivePart = childrens[i].gameObject;
				break;
			case "UnactiveSkillName":
				name[1] = childrens[i].GetComponent<Text>();
				break;
			case "Skill Description":
				description = childrens[i].GetComponent<Text>();
				break;
			case "Selected SKill Image":
				skillImage = childrens[i].GetComponent<Image>();
				break;
			case "Selected Skill Exp Text":
				expBarValue = childrens[i].GetComponent<Text>();
				break;
			case "Selected Skill Exp Bar":
				expBarImage = childrens[i].GetComponent<Image>();
				break;
			case"Skill Name":
				name[0] = childrens[i].GetComponent<Text>();
				break;
			case "UpgradeButton":
				upgradeButton = childrens[i].GetComponent<SqueezeButton>();
				// The listener upgrades first, then refreshes the skill list so it reflects the
				// new level, then plays the sound.
				upgradeButton.onClick.AddListener(()=>
					{
						UpgradeSkill();
						SkillBook.inst.UpdateListOfSkils();
						Global.uiSound.UpgradeSound();
					});
				textShift = upgradeButton.gameObject.GetComponentInChildren<ComponentShift>();
				break;
			case "Melee":
				melee = childrens[i].GetComponent<Image>();
				break;
			case "Ranged":
				ranged = childrens[i].GetComponent<Image>();
				break;
			case "Magical":
				magical = childrens[i].GetComponent<Image>();
				break;
			case "SmallGemCount":
				smallGemCount = childrens[i].GetComponent<Text>();
				break;
			case "BigGemCount":
				largeGemCount = childrens[i].GetComponent<Text>();
				break;
			case "Scroll of GoldCount":
				scrollOfGoldValue = childrens[i].GetComponent<Text>();
				break;
			case "SmallGemCountText":
				smallGemValue = childrens[i].GetComponent<Text>();
				break;
			case "BigGemCountText":
				largeGemValue = childrens[i].GetComponent<Text>();
				break;
			case "Selected Skill Level Text":
				level = childrens[i].GetComponent<Text>();
				break;
			case "UpgradeSkillTooltip":
				upgradeSkillTooltip = childrens[i].GetComponent<Image>();
				// The triggers list is replaced below, so any entries already on an existing
				// EventTrigger are dropped.
				EventTrigger trigger = upgradeSkillTooltip.gameObject.GetComponent<EventTrigger>()? upgradeSkillTooltip.gameObject.GetComponent<EventTrigger>(): upgradeSkillTooltip.gameObject.AddComponent<EventTrigger>();
				trigger.triggers = new List<EventTrigger.Entry>();
				EventTrigger.Entry trig = new EventTrigger.Entry();
				trig = new EventTrigger.Entry();
				trig.eventID = EventTriggerType.PointerEnter;
				// Previews the result of the next upgrade on a clone, leaving the real skill
				// untouched. A non-gold skill at max level is shown as gold level 1 with zero
				// experience. A skill below max is shown one level higher. A gold skill at max is
				// shown unchanged.
				trig.callback.AddListener((eventData) =>
					{
						BaseSkill tempSkill = skill.Clone();
						if(tempSkill.maxLevel && !tempSkill.isGoldSkill)
						{
							tempSkill.level = 1;
							tempSkill.experience = 0;
							tempSkill.isGoldSkill = true;
						}
						else if(!tempSkill.maxLevel)
						{
							tempSkill.level += 1;
						}
						tempSkill.nextLevelTooltip = true;
						Tooltip.inst.ShowTooltip(eventData as PointerEventData,"SkillToolTip",tempSkill);
					});
				trigger.triggers.Add(trig);
				trig = new EventTrigger.Entry();
				trig.eventID = EventTriggerType.PointerExit;
				trig.callback.AddListener((eventData)=>
					{
						Tooltip.inst.HideTooltip();
					});	
				trigger.triggers.Add(trig);
				break;
			case "Skill Info":
				layout = childrens[i].GetComponent<VerticalLayoutGroup>();
				// One SkillDescription per row child, so the number of rows follows the layout's
				// child count when the panel is built.
				descriptions = new SkillDescription[layout.transform.childCount];
				for (int j = 0; j < layout.transform.childCount;j++)
				{
					descriptions[j] = new SkillDescription(layout.transform.GetChild(j).gameObject);
				}
				break;
			case "RequirementsIcons":
				// GetComponentsInChildren also returns the container's own Image if it has one, so
				// that Image gets a trigger too.
				requirements.AddRange(childrens[i].GetComponentsInChildren<Image>());
				for (int j = 0; j < requirements.Count;j++)
				{
					EventTrigger requireTrigger = requirements[j].gameObject.GetComponent<EventTrigger>()? requirements[j].gameObject.GetComponent<EventTrigger>() : requirements[j].gameObject.AddComponent<EventTrigger>();
					requireTrigger.triggers = new List<EventTrigger.Entry>();
					EventTrigger.Entry trg = new EventTrigger.Entry();
					trg = new EventTrigger.Entry();
					// The GameObject is copied into a local declared inside the loop, so each
					// hover closure reports its own icon and not the last one.
					var temp = requirements[j].gameObject;
					trg.eventID = EventTriggerType.PointerEnter;
					trg.callback.AddListener((eventData)=>
					{
						// Chooses the tooltip text by icon name. Icons not listed here, such as
						// "Axe", "Hammer" or "Weapon", show no tooltip. "Sword" and "RangedReq"
						// describe a weapon class, not a single item type.
						switch(temp.name)
							{
							case "Sword":
								ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Required Item"), ScriptLocalization.Get("Melee weapon").ToLower()), temp, 4, false, string.Empty);
								break;
							case"Shuriken":
								ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Required Item"),ScriptLocalization.Get(ItemType.shuriken.ToString())),temp, 4, false, string.Empty);
								break;
							case"Staff":
								ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Required Item"),ScriptLocalization.Get(ItemType.staff.ToString())),temp, 4, false, string.Empty);
								break;
							case"Bow":
								ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Required Item"),ScriptLocalization.Get(ItemType.bow.ToString())),temp, 4, false, string.Empty);
								break;
							case "Sword2":
								ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Required Item"),ScriptLocalization.Get(ItemType.sword2.ToString())),temp, 4, false, string.Empty);
								break;
							case"Shield":
								ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Required Item"),ScriptLocalization.Get(ItemType.shield.ToString())), temp, 4, false, string.Empty);
								break;
							case"Dagger":
								ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Required Item"),ScriptLocalization.Get(ItemType.dagger.ToString())), temp, 4, false, string.Empty);
								break;
							case"Restricted shield":
								ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Restricted Item"),ScriptLocalization.Get(ItemType.shield.ToString())), temp, 4, false, string.Empty);
								break;
							case"Restricted 2 Handed":
								ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Restricted Item"),ScriptLocalization.Get(ItemType.sword2.ToString())), temp, 4, false, string.Empty);
								break;
							case "RangedReq":
								ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Required Item"), ScriptLocalization.Get("Ranged weapon").ToLower()), temp, 4, false, string.Empty);
								break;
							case "TwoWeapons":
								ToolTip.inst.ShowToolTip(string.Format(ScriptLocalization.Get("Required Item"), ScriptLocalization.Get("Two Weapons").ToLower()), temp, 4, false, string.Empty);
								break;
							}
					});
					requireTrigger.triggers.Add(trg);
					trg = new EventTrigger.Entry();
					trg.eventID = EventTriggerType.PointerExit;
					trg.callback.AddListener((eventData)=>
						{
						ToolTip.inst.HideToolTip();
					});	
					requireTrigger.triggers.Add(trg);
				}
				break;
			case "Requirements":
				requirementText = childrens[i].GetComponent<Text>();
				break;
			}
		}
		// These four lookups require that the gem frames and decorations were found above; a
		// missing child makes the constructor throw here.
		startPos = smallGem.transform.localPosition;
		bigGemStartPos = bigGem.transform.localPosition;
			leftDecorStart = leftGemDecor.transform.localPosition;
			rightDecorStart = rightGemDecor.transform.localPosition;
		// The skill is still null at this point, so the immediate localization pass in
		// SubscribeToLocalization changes nothing yet.
		SubscribeToLocalization();
	}

	
	public BaseSkill skill {
		get 
		{ 
			return _skill;
		}
		set 
		{ 
			_skill = value;
			if(_skill!=null)
			{
				// Writes the raw name first. The OnLocalizationChange call further down replaces
				// it with the localized text.
				name[0].text = name[1].text = _skill.name;
				expBarImage.fillAmount = _skill.skillExpProgress;
				if (_skill.isLearned)
				{
					unActivePart.SetActive(false);
					activePart.SetActive(true);
				}
				else
				{
					unActivePart.SetActive(true);
					activePart.SetActive(false);
				}
					// Only learned skills get the full refresh. An unlearned skill shows just its
					// name, experience fill and the unlearned view.
					if(skill.isLearned)
					UpdateInfo();
				OnLocalizationChange();
			}
			else
			{
				// Clearing the skill hides both views but leaves their last texts and images in
				// place.
				unActivePart.SetActive(false);
				activePart.SetActive(false);
			}
		}
	}
	public void UpdateInfo()
	{
		// An upgrade needs a full experience bar, with experience exactly equal to
		// experienceForLevel. The three grouped states allow every combination except gold at max
		// level, and a non-gold skill at max also needs canUpgradeToGold. The skill must be
		// upgradable and the player must hold enough small and large gems.
		upgradeButton.interactable = _skill.experience == _skill.experienceForLevel && ((_skill.isGoldSkill && !_skill.maxLevel)||(!_skill.isGoldSkill && _skill.maxLevel && _skill.canUpgradeToGold)||(!_skill.isGoldSkill && !_skill.maxLevel)) && (_skill.isUpgradable && _skill.smallGemCount >= _skill.smallGemLeft) && (_skill.largeGemCount >= _skill.largeGemLeft);
		if(upgradeSkillTooltip != null)
		{
			// Uses the same condition as the button so the next-level tooltip area is active only
			// when the button is. A change to one expression must be copied to the other.
			upgradeSkillTooltip.enabled =  _skill.experience == _skill.experienceForLevel && ((_skill.isGoldSkill && !_skill.maxLevel)||(!_skill.isGoldSkill && _skill.maxLevel && _skill.canUpgradeToGold)||(!_skill.isGoldSkill && !_skill.maxLevel)) && (_skill.isUpgradable && _skill.smallGemCount >= _skill.smallGemLeft) && (_skill.largeGemCount >= _skill.largeGemLeft);
		}
		// Level 10 or higher shows the localized MAX text in place of the experience count.
		expBarValue.text = _skill.level < 10? _skill.experience + " / " + _skill.experienceForLevel : ScriptLocalization.Get("MAX");
		skillImage.sprite = _skill.skillImage;
		// The grouped conditions cover every state except a gold skill at max level, which shows
		// MAX in place of a gem count.
		smallGemValue.text = (_skill.isGoldSkill && !_skill.maxLevel) || (!_skill.isGoldSkill && _skill.maxLevel)|| (!_skill.isGoldSkill && !_skill.maxLevel)? _skill.smallGemLeft.ToString() : ScriptLocalization.Get("MAX");
		smallGemCount.text = _skill.smallGemCount.ToString();
		// Three layouts. Case 1: no large gems needed, so only the small gem shows, centered. Case
		// 2: a non-gold skill at max level, where the gold upgrade also shows the scroll. Case 3:
		// anything else, with small and large gems side by side.
		if(_skill.largeGemLeft == 0)
		{
			smallGem.transform.localPosition = center;
			leftGemDecor.transform.localPosition = leftDecor;
			rightGemDecor.transform.localPosition = rightDecor;
			bigGem.SetActive(false);
			scrollOfGold.SetActive(false);
		}
		else if(!_skill.isGoldSkill && _skill.maxLevel)
		{
			// With center.x = 135 and gemOffset = 60, the small gem goes to x 75 and the scroll to
			// x 195. With decorOffset = 45, the decorations go to x 30 and x 240. The small gem
			// takes the y the big gem was just given.
			bigGem.transform.localPosition = center;
			smallGem.transform.localPosition = new Vector3(center.x - gemOffset, bigGem.transform.localPosition.y,0f);
			scrollOfGold.transform.localPosition = new Vector3(center.x+gemOffset,bigGem.transform.localPosition.y,0f);
			leftGemDecor.transform.localPosition = new Vector3(smallGem.transform.localPosition.x-decorOffset,leftDecorStart.y, leftDecorStart.z);
			rightGemDecor.transform.localPosition = new Vector3(scrollOfGold.transform.localPosition.x+decorOffset,rightDecorStart.y, rightDecorStart.z);
			largeGemValue.text = _skill.largeGemLeft.ToString();
			largeGemCount.text = _skill.largeGemCount.ToString();
			// Shows "1" when the gold upgrade is available and "0" when it is not.
			scrollOfGoldValue.text = _skill.canUpgradeToGold? "1":"0";
			bigGem.SetActive(true);
			scrollOfGold.SetActive(true);
		}
		else
		{	
			// With center.x = 135, the small gem goes to x 105 and the big gem to x 165, and the
			// decorations go to x 60 and x 210. The y comes from the big gem's current local
			// position.
			smallGem.transform.localPosition = new Vector3(center.x - gemOffset/2, bigGem.transform.localPosition.y,0f);
			bigGem.transform.localPosition = new Vector3(center.x+gemOffset/2, bigGem.transform.localPosition.y,0f);
			leftGemDecor.transform.localPosition = new Vector3(smallGem.transform.localPosition.x-decorOffset,leftDecorStart.y, leftDecorStart.z);
			rightGemDecor.transform.localPosition = new Vector3(bigGem.transform.localPosition.x+decorOffset,rightDecorStart.y, rightDecorStart.z);
			largeGemValue.text = (_skill.isGoldSkill && !_skill.maxLevel)  || (!_skill.isGoldSkill && !_skill.maxLevel)?  _skill.largeGemLeft.ToString(): ScriptLocalization.Get("MAX");
			largeGemCount.text = _skill.largeGemCount.ToString();
			bigGem.SetActive(true);
			scrollOfGold.SetActive(false);
		}
		// Every icon is hidden first, so only the icons chosen below stay visible after a refresh.
		for (int i = 0; i < requirements.Count; i ++)
		{
			requirements[i].gameObject.SetActive(false);
		}
		if(skill.requirements != null && skill.requirements.slotRequirements != null && skill.requirements.slotRequirements.Length > 0)
		{
			requirementText.enabled = true;
			// Reached only when there are at least two slot requirements, so index 1 exists. Two
			// available melee slots show only the combined "TwoWeapons" icon.
			if(skill.requirements.slotRequirements.Length != 1 && skill.requirements.slotRequirements[0].itemAvailability && skill.requirements.slotRequirements[0].itemType == ItemType.meleeWeapon && skill.requirements.slotRequirements[1].itemAvailability && skill.requirements.slotRequirements[1].itemType == ItemType.meleeWeapon)
			{
				for (int j = 0; j < requirements.Count; j++)
				{
					if(requirements[j].name == "TwoWeapons")
					{
						requirements[j].gameObject.SetActive(true);
						break;
					}
				}
			}
			else
			{
				// Each slot is handled separately. An available slot shows the icon for its
				// required item type. An unavailable slot shows a restricted icon, or both the
				// ranged and sword icons for an empty type. Types with no matching branch or icon
				// add nothing.
				for(int i = 0; i < skill.requirements.slotRequirements.Length; i ++)
				{
					if(skill.requirements.slotRequirements[i].itemAvailability)
					{
						switch(skill.requirements.slotRequirements[i].itemType)
						{
						case ItemType.shield:
							for (int j = 0; j < requirements.Count;j++)
							{
								if(requirements[j].name == "Shield")
								{
									requirements[j].gameObject.SetActive(true);
									break;
								}
							}
							break;
						case ItemType.sword:
							for (int j = 0; j < requirements.Count;j++)
							{
								if(requirements[j].name == "Sword")
								{
									requirements[j].gameObject.SetActive(true);
									break;
								}
							}
							break;
						case ItemType.sword2:
							for (int j = 0; j < requirements.Count;j++)
							{
								if(requirements[j].name == "Sword2")
								{
									requirements[j].gameObject.SetActive(true);
									break;
								}
							}
							break;
						case ItemType.axe:
							for (int j = 0; j < requirements.Count;j++)
							{
								if(requirements[j].name == "Axe")
								{
									requirements[j].gameObject.SetActive(true);
									break;
								}
							}
							break;
						case ItemType.bow:
							for (int j = 0; j < requirements.Count;j++)
							{
								if(requirements[j].name == "Bow")
								{
									requirements[j].gameObject.SetActive(true);
									break;
								}
							}
							break;
						case ItemType.dagger:
							for (int j = 0; j < requirements.Count;j++)
							{
								if(requirements[j].name == "Dagger")
								{
									requirements[j].gameObject.SetActive(true);
									break;
								}
							}
							break;
						case ItemType.hammer:
							for (int j = 0; j < requirements.Count;j++)
							{
								if(requirements[j].name == "Hammer")
								{
									requirements[j].gameObject.SetActive(true);
									break;
								}
							}
							break;
						case ItemType.staff:
							for (int j = 0; j < requirements.Count;j++)
							{
								if(requirements[j].name == "Staff")
								{
									requirements[j].gameObject.SetActive(true);
									break;
								}
							}
							break;
						case ItemType.shuriken:
							for (int j = 0; j < requirements.Count;j++)
							{
								if(requirements[j].name == "Shuriken")
								{
									requirements[j].gameObject.SetActive(true);
									break;
								}
							}
							break;
						case ItemType.weapon:
							for (int j = 0; j < requirements.Count;j++)
							{
								if(requirements[j].name == "Weapon")
								{
									requirements[j].gameObject.SetActive(true);
									break;
								}
							}
							break;
						// A melee-weapon requirement reuses the "Sword" icon, whose tooltip reads
						// as a melee weapon.
						case ItemType.meleeWeapon:
							for (int j = 0; j < requirements.Count;j++)
							{
								if(requirements[j].name == "Sword")
								{
									requirements[j].gameObject.SetActive(true);
									break;
								}
							}
							break;
						case ItemType.rangedWeapon:
							for (int j = 0; j < requirements.Count;j++)
							{
								if(requirements[j].name == "RangedReq")
								{
									requirements[j].gameObject.SetActive(true);
									break;
								}
							}break;
						}
					}
					else
					{
						switch(skill.requirements.slotRequirements[i].itemType)
						{
						case ItemType.shield:
							for (int j = 0; j < requirements.Count;j++)
							{
								if(requirements[j].name == "Restricted shield")
								{
									requirements[j].gameObject.SetActive(true);
									break;
								}
							}
							break;
						case ItemType.sword2:
							for (int j = 0; j < requirements.Count; j ++)
							{
								if(requirements[j].name == "Restricted 2 Handed")
								{
									requirements[j].gameObject.SetActive(true);
									break;
								}
							}
							break;
						case ItemType.empty:
							for(int j =0;j < requirements.Count; j++)
							{
								if(requirements[j].name == "RangedReq")
								{
									requirements[j].gameObject.SetActive(true);
								}
								else if(requirements[j].name == "Sword")
								{
									requirements[j].gameObject.SetActive(true);
								}
							}
							break;
						}
					}
				}
			}
		}
		else
		{
			requirementText.enabled = false;
		}
		// Sprite names are built from the element type in lower case. For example, an element
		// value Fire gives "Common fire gem" and "Large fire gem".
		smallGemImage.sprite = ResourceManager.GetObject<Sprite>("Common " + _skill.elementType.ToString().ToLower() + " gem");
		bigGemImage.sprite = ResourceManager.GetObject<Sprite>("Large " + _skill.elementType.ToString().ToLower() + " gem");
		description.text = _skill.GetSkillDescription();
		level.text = skill.level.ToString();
		// WeaponDamageType.None also shows the melee icon.
		melee.enabled = skill.damageType == WeaponDamageType.Melee || skill.damageType == WeaponDamageType.None;
		ranged.enabled = skill.damageType == WeaponDamageType.Ranged;
		magical.enabled = skill.damageType == WeaponDamageType.Magical;

		// The player's damage for this damage type is scaled by the first effect's modifier,
		// rounded, and kept at least 1. For example, 8 and 12 with a modifier of 1.25 give "10 -
		// 15". When both ends match, only one number is shown.
		int minDamage = Global.player.GetMinSkillDamage(skill.damageType,true);
		minDamage = Mathf.RoundToInt(minDamage * _skill.effect[0].modifier);
		if (minDamage <= 0)minDamage = 1;
		int maxDamage = Global.player.GetMaxSkillDamage(skill.damageType);
		maxDamage = Mathf.RoundToInt(maxDamage * _skill.effect[0].modifier);
		if (maxDamage <= 0)maxDamage = 1;
		// Row 0 is the damage row. It is hidden for a modifier of zero or less and for the named
		// skills below. For all other skills it shows only when the skill's damage is harmful.
		if (skill.effect[0].modifier <= 0)
		{
			descriptions[0].gameObject.SetActive(false);
		}
		else if(skill.name == "Execution")
		{
			descriptions[0].gameObject.SetActive(false);
		}
		else if(skill.name == "Leap")
		{
			if(skill.maxLevel)
			{
				// At max level, Leap's damage row shows a quarter of the player's base damage
				// range, not the scaled skill damage, and it reads from the Stomp skill.
				BaseSkill stomp = SkillBook.inst.GetSkill("Stomp");
				stomp.level = 1;
				minDamage = Global.player.GetMinDamage(WeaponDamageType.None,true);
				minDamage = Mathf.RoundToInt(minDamage*0.25f);
				maxDamage = Global.player.GetMaxDamage(WeaponDamageType.None);
				maxDamage = Mathf.RoundToInt(maxDamage*0.25f);
				descriptions[0].value.text = minDamage == maxDamage? minDamage.ToString() : minDamage + " - " + maxDamage;
				descriptions[0].gameObject.SetActive(true);
			}
			else
			{
				descriptions[0].gameObject.SetActive(false);
			}
		}
		else if (skill.name == "Magic Shield" || skill.name == "Leech Life" || skill.name == "Leech Mana" || skill.name == "War Cry")
		{
			descriptions[0].gameObject.SetActive(false);
		}
		else
		{
			descriptions[0].value.text = minDamage == maxDamage? minDamage.ToString() : minDamage + " - " + maxDamage;
			descriptions[0].gameObject.SetActive(_skill.damageData.isHarmful);
		}
		// The health cost is shown when the mana cost is 0. The row hides when the shown value is
		// "0", which means both costs are zero.
		descriptions[1].value.text = _skill.manaCost != 0? _skill.manaCost.ToString() : _skill.healthCost.ToString();
		descriptions[1].title.text = _skill.manaCost != 0? ScriptLocalization.Get("MANA COST") : ScriptLocalization.Get("HEALTH COST");
		descriptions[1].gameObject.SetActive(!(descriptions[1].value.text == "0"));
		// Rows 2 to 5 hold cooldown, duration, radius and range. Some skills have their own branch
		// below. The default branch shows each row only when its value is positive, and
		// int.MaxValue shows as the localized "inf".
		if(skill.name == "Arcane Blast")
		{
			descriptions[2].value.text = skill.initialCooldown.ToString();
			descriptions[2].gameObject.SetActive(skill.initialCooldown > 0);
			descriptions[3].value.text = skill.effect[0].intitialDuration.ToString();
			descriptions[3].gameObject.SetActive(skill.effect[0].intitialDuration>0);
			// When the first effect has no duration, the first effect with a nonzero duration
			// supplies the value.
			if(skill.effect.Count > 1 && skill.effect[0].intitialDuration == 0)
			{
				for(int i = 0; i < skill.effect.Count;i++)
				{
					if(skill.effect[i].intitialDuration != 0)
					{
						descriptions[3].value.text = skill.effect[i].intitialDuration.ToString();
						descriptions[3].gameObject.SetActive(skill.effect[i].intitialDuration>0);
						break;
					}
				}
			}
			// The radius row shows an action parameter, picked by index according to max level,
			// but its visibility still follows the skill's radius.
			if(skill.maxLevel)
			{
				descriptions[4].value.text = skill.actionParams[2].ToString();
			}
			else
			{
				descriptions[4].value.text = skill.actionParams[1].ToString();
			}
			descriptions[4].gameObject.SetActive(skill.radius > 0);
			descriptions[5].value.text = skill.range == int.MaxValue? ScriptLocalization.Get("inf") : skill.range.ToString();
			descriptions[5].gameObject.SetActive(true);
		}
		else if(skill.name == "Heal Wounds")
		{
			// This skill shows the fixed text "6" in the cooldown row, while the row's visibility
			// still depends on initialCooldown.
			descriptions[2].value.text = "6";
			descriptions[2].gameObject.SetActive(_skill.initialCooldown > 0);
			descriptions[3].gameObject.SetActive(false);
			descriptions[4].gameObject.SetActive(false);
			descriptions[5].gameObject.SetActive(false);
		}
		else if(skill.name =="Bone Wall")
		{
			descriptions[2].value.text = _skill.initialCooldown.ToString();
			descriptions[2].gameObject.SetActive(_skill.initialCooldown > 0);
			descriptions[3].value.text = ((int)_skill.actionParams[3]).ToString();
			descriptions[3].gameObject.SetActive(true);
			descriptions[4].value.text = _skill.radius == int.MaxValue? ScriptLocalization.Get("inf") : _skill.radius.ToString();
			descriptions[4].gameObject.SetActive(_skill.radius > 0);
			descriptions[5].value.text = _skill.range == int.MaxValue? ScriptLocalization.Get("inf") : _skill.range.ToString();
			descriptions[5].gameObject.SetActive(_skill.range > 0);
		}
		else if(skill.name =="Counterattack" ||skill.name == "Riposte")
		{
			descriptions[2].gameObject.SetActive(false);
			descriptions[3].gameObject.SetActive(false);
			descriptions[4].value.text = _skill.radius == int.MaxValue? ScriptLocalization.Get("inf") : _skill.radius.ToString();
			descriptions[4].gameObject.SetActive(_skill.radius > 0);
			descriptions[5].value.text = _skill.range == int.MaxValue? ScriptLocalization.Get("inf") : _skill.range.ToString();
			descriptions[5].gameObject.SetActive(_skill.range > 0);
		}
		else if(skill.name == "Meteorite")
		{
			descriptions[2].value.text = _skill.initialCooldown.ToString();
			descriptions[2].gameObject.SetActive(_skill.initialCooldown > 0);
			descriptions[3].value.text = _skill.effect[0].intitialDuration.ToString();
			descriptions[3].gameObject.SetActive(_skill.effect[0].intitialDuration > 0);
			// At max level, the duration comes from the first upgraded normal effect, or from the
			// second upgraded gold effect for a gold skill, when that effect exists and has a
			// nonzero duration.
			if(skill.maxLevel && !skill.isGoldSkill)
			{
				if(_skill.upgradedNormalEffects[0] != null && _skill.upgradedNormalEffects[0].intitialDuration != 0)
				{
					descriptions[3].value.text = _skill.upgradedNormalEffects[0].intitialDuration.ToString();
					descriptions[3].gameObject.SetActive(_skill.upgradedNormalEffects[0].intitialDuration > 0);
				}
			}
			else if(skill.maxLevel && skill.isGoldSkill)
			{
				if(_skill.upgradedGoldEffects[1] != null && _skill.upgradedGoldEffects[1].intitialDuration != 0)
				{
					descriptions[3].value.text = _skill.upgradedGoldEffects[1].intitialDuration.ToString();
					descriptions[3].gameObject.SetActive(_skill.upgradedGoldEffects[1].intitialDuration > 0);
				}
			}
			descriptions[4].value.text = _skill.radius == int.MaxValue? ScriptLocalization.Get("inf") : _skill.radius.ToString();
			descriptions[4].gameObject.SetActive(_skill.radius > 0);
			descriptions[5].value.text = _skill.range == int.MaxValue? ScriptLocalization.Get("inf") : _skill.range.ToString();
			descriptions[5].gameObject.SetActive(_skill.range > 0);

		}
		else
		{
			descriptions[2].value.text = _skill.initialCooldown.ToString();
			descriptions[2].gameObject.SetActive(_skill.initialCooldown > 0);
			descriptions[3].value.text = _skill.effect[0].intitialDuration.ToString();
			descriptions[3].gameObject.SetActive(_skill.effect[0].intitialDuration > 0);
			if(_skill.effect.Count > 1 && _skill.effect[0].intitialDuration == 0)
			{
				for(int i = 0; i < _skill.effect.Count;i++)
				{
					if(_skill.effect[i].intitialDuration != 0)
					{
						descriptions[3].value.text = _skill.effect[i].intitialDuration.ToString();
						descriptions[3].gameObject.SetActive((_skill.effect[i].intitialDuration>0));
						break;
					}
				}
			}
			descriptions[4].value.text = _skill.radius == int.MaxValue? ScriptLocalization.Get("inf") : _skill.radius.ToString();
			descriptions[4].gameObject.SetActive(_skill.radius > 0);
			descriptions[5].value.text = _skill.range == int.MaxValue? ScriptLocalization.Get("inf") : _skill.range.ToString();
			descriptions[5].gameObject.SetActive(_skill.range > 0);
		}
		// The per-skill rules below run after the branch above and overwrite its row settings, so
		// their order decides what is finally shown.
		if(skill.skillTypes.Contains(SkillType.SelfTarget) || skill.name == "Whirlwind")
		{
			descriptions[5].gameObject.SetActive(false);
		}
		if(skill.name == "Leech Life" || skill.name == "Leech Mana" || skill.name == "Frost Bolt")
		{
			if(skill.isGoldSkill)
			{
				if(skill.maxLevel)
				{
					descriptions[3].value.text = skill.upgradedGoldEffects[0].intitialDuration.ToString();
					descriptions[3].gameObject.SetActive(skill.upgradedGoldEffects[0].intitialDuration > 0);
				}
			}
			else
			{
				if(skill.maxLevel)
				{
					descriptions[3].value.text = skill.upgradedNormalEffects[0].intitialDuration.ToString();
					descriptions[3].gameObject.SetActive(skill.upgradedNormalEffects[0].intitialDuration > 0);
				}
			}
		}
		// These skills always take the duration of their second effect, from the gold or the
		// normal effect set.
		if(skill.name == "Scorch" || skill.name == "Ice Nova")
		{
			if(skill.isGoldSkill)
			{
				descriptions[3].value.text = skill.goldEffects[1].intitialDuration.ToString();
				descriptions[3].gameObject.SetActive(skill.goldEffects[1].intitialDuration > 0);
			}
			else
			{
				descriptions[3].value.text = skill.normalEffects[1].intitialDuration.ToString();
				descriptions[3].gameObject.SetActive(skill.normalEffects[1].intitialDuration > 0);
			}
		}
		// At max level, Leap shows Stomp's duration and radius, read from Stomp at level 1.
		if(skill.name == "Leap")
		{
			if(skill.maxLevel)
			{
				BaseSkill stomp = SkillBook.inst.GetSkill("Stomp");
				stomp.level = 1;
				descriptions[3].value.text = stomp.normalEffects[1].intitialDuration.ToString();
				descriptions[3].gameObject.SetActive(true);
				descriptions[4].value.text = stomp.radius.ToString();
				descriptions[4].gameObject.SetActive(true);
			}
			else
			{
				descriptions[3].gameObject.SetActive(false);
				descriptions[4].gameObject.SetActive(false);
			}
		}
		if(skill.name == "Bear Trap")
		{
			if(skill.maxLevel)
			{
				// Shows the second effect's duration minus one. For example, a duration of 4
				// displays as 3.
				descriptions[3].value.text = (skill.effect[1].intitialDuration -1).ToString();
				descriptions[3].gameObject.SetActive(true);
			}
			else
			{
				descriptions[3].gameObject.SetActive(false);
			}
		}
		if(skill.name == "Stomp")
		{
			descriptions[5].gameObject.SetActive(false);
		}
		// Counts the rows that are active themselves. Up to four visible rows get spacing 20; more
		// rows get 15.
		int activeCount = 0;
		for(int i = 0; i < descriptions.Length;i++)
		{
			if(descriptions[i].gameObject.activeSelf)
			{
				activeCount++;
			}
		}
		// Runs again so the name stays localized after the refresh.
		OnLocalizationChange();
		layout.spacing = activeCount <=4? 20:15;
	}

	~SkillInfo()
	{
		UnsubscribeFromLocalization();
	}
	void UpgradeSkill()
	{
		int temp;
		// Removes the gems for the element of the selected tab. The call with 1 takes smallGemLeft
		// and the call with 2 takes largeGemLeft. Both counts are read before the level changes
		// below.
		Global.player.RemoveConsumableFromInventory<ConsumableGem>((ElementType)SkillBook.inst.selectedTabIndex,1,skill.smallGemLeft,out temp);
		Global.player.RemoveConsumableFromInventory<ConsumableGem>((ElementType)SkillBook.inst.selectedTabIndex,2,skill.largeGemLeft,out temp);
		// Reports the spent gems to the achievement counter for the tab's element: 0 physical, 1
		// air, 2 earth, 3 fire, 4 void, 5 water. Both small and large counts go to the same
		// counter.
		if(SkillBook.inst.selectedTabIndex == 1)
		{
			AchievementsController.inst.AirGemsUsed(skill.smallGemLeft);
			AchievementsController.inst.AirGemsUsed(skill.largeGemLeft);
		}
		else if(SkillBook.inst.selectedTabIndex == 2)
		{
			AchievementsController.inst.EarthGemsUsed(skill.smallGemLeft);
			AchievementsController.inst.EarthGemsUsed(skill.largeGemLeft);
		}
		else if(SkillBook.inst.selectedTabIndex == 3)
		{
			AchievementsController.inst.FireGemsUsed(skill.smallGemLeft);
			AchievementsController.inst.FireGemsUsed(skill.largeGemLeft);
		}
		else if(SkillBook.inst.selectedTabIndex == 5)
		{
		AchievementsController.inst.WaterGemsUsed(skill.smallGemLeft);
		AchievementsController.inst.WaterGemsUsed(skill.largeGemLeft);
		}
		else if(SkillBook.inst.selectedTabIndex == 4)
		{
			AchievementsController.inst.VoidGemsUsed(skill.smallGemLeft);
			AchievementsController.inst.VoidGemsUsed(skill.largeGemLeft);
		}
		else if(SkillBook.inst.selectedTabIndex == 0)
		{
			AchievementsController.inst.PhysicalGemsUsed(skill.smallGemLeft);
			AchievementsController.inst.PhysicalGemsUsed(skill.largeGemLeft);
		}
		// Upgrading at level 10 turns the skill gold and restarts it at level 1. Some skills take
		// new values from their action parameters or lose large-mob use. The action bar and skill
		// borders are refreshed to show the gold state.
		if(skill.level == 10)
		{
			skill.level = 1;
			if(skill.name == "Haunt")
			{
				skill.requirements.usableForLargeMobs = false;
				skill.manaCost = (int)skill.actionParams[1];
			}
			else if(skill.name == "Net Trap")
			{
				skill.manaCost = (int)skill.actionParams[2];
			}
			else if(skill.name == "Teleport")
			{
				skill.initialCooldown = (int)skill.actionParams[1];
			}
			else if(skill.name == "Summon Demon")
			{
				skill.manaCost = (int)skill.actionParams[3];
			}
			else if(skill.name == "Magic Armor")
			{
				skill.manaCost = (int)skill.actionParams[3];
			}
			else if(skill.name == "Execution")
			{
				skill.requirements.usableForLargeMobs = false;
			}
			else if(skill.name == "Set on fire")
			{
				skill.radius = 1;
			}

			skill.isGoldSkill = true;
			ActionBar.inst.UpdateSkillButtonImages();
			SkillBook.inst.UpdateSkillBorders();
		}
		else
		{
			skill.level++;
		}
		// Reaching level 10 again makes these two skills usable on large mobs, which reverses the
		// restriction set at the gold reset.
		if(skill.level == 10 && skill.name == "Haunt")
		{
			skill.requirements.usableForLargeMobs = true;
		}
		else if(skill.name == "Execution" && skill.level == 10)
		{
			skill.requirements.usableForLargeMobs = true;
		}
		AchievementsController.inst.SkillUpgraded();
		// The level-10 milestone also fires on the gold path once that skill climbs back to 10.
		if(skill.level == 5)
		{
			AchievementsController.inst.SkillUpgraded5();
		}
		else if(skill.level == 10)
		{
			AchievementsController.inst.SkillUpgraded10();
		}
		// True only if every player-usable player skill is at level 10. An empty skill list also
		// gives true.
		bool allSkills = true;
		for(int i = 0; i < SkillBook.inst.allSkills.Count; i++)
		{
			if(SkillBook.inst.allSkills[i].level != 10 && SkillBook.inst.allSkills[i].isPlayerUsable && SkillBook.inst.allSkills[i].playerSkill)
			{
				allSkills= false;
				break;
			}
		}
		if(allSkills)
		{
			AchievementsController.inst.AllSkills10();
		}

		// Animates the experience bar over 0.5 seconds before the panel is refreshed with the new
		// values.
		UiController.UpdateFillAmount(expBarImage,skill.experience/skill.experienceForLevel,0.5f,LeanTweenType.easeInOutQuad);
		UpdateInfo();
	}
	#endregion
	#region Localization
	/// <summary>
	/// Adds the handler and applies it once right away. UnsubscribeFromLocalization must be called
	/// to remove the handler.
	/// </summary>
	public void SubscribeToLocalization()
	{
		LocalizationManager.OnLocalizeEvent += OnLocalizationChange;
		OnLocalizationChange();
	}
	public void UnsubscribeFromLocalization()
	{
		LocalizationManager.OnLocalizeEvent -= OnLocalizationChange;
	}
	/// <summary>
	/// Looks up the localized text using the skill's name as the key and writes it to both name
	/// texts. It does nothing while no skill is set.
	/// </summary>
	public void OnLocalizationChange()
	{
		if(skill != null)
		{
			string skillName = I2.Loc.ScriptLocalization.Get(skill.name); 
			for(int i = 0; i < name.Length; i ++)
			{
				name[i].text = skillName;
			}
		}
	}
	#endregion
}
