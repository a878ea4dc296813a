/*
 * Models a serialized, timed status effect on a Character: a modifier, type, element, duration and
 * flags, plus behaviour looked up by name. The constructor fills defaults. Callers then run
 * OnApplyEffect once, OnEffectUpdate each cycle and OnEffectRemove at the end. Each of these
 * resolves its delegate through EffectMethods.GetMethod from the matching name field and writes
 * combat log lines. The level setter raises numeric members by reflection, Equals defines which
 * effects count as the same for stacking, and effectDescription builds localized tooltip text.
 * Applying an effect carried by damageData can also charge and discharge the source character's
 * Heal Wounds buff.
 */
using UnityEngine;
using FullSerializer;
using System;
using I2.Loc;
using System.Collections.Generic;


/// <summary>
/// The strings given to fsObject and fsProperty are the keys FullSerializer writes, so changing one
/// stops saved data under the old key from loading into that member.
/// </summary>
[fsObject("1")]
public class BuffEffect :  IComparable {
	[fsProperty("Effect name")]
	string _getEffectName;
	[fsProperty("Icon name")]
	public string 	iconName;
	[fsProperty("Message")]
	string _message;
	[fsProperty("Level")]
	int _level =1;
	
	/// <summary>
	/// These delegates are reassigned from applyEffectName, updateEffectName and removeEffectName
	/// on every On* call, so the name strings are what decides behaviour.
	/// </summary>
	EffectMethods.EffectMethod applyEffect;
	EffectMethods.EffectMethod updateEffect;
	EffectMethods.EffectMethod removeEffect;
	
	[fsProperty("Apply effect name")]
	public string 			applyEffectName;
	[fsProperty("Remove effect name")]
	public string 			removeEffectName;
	[fsProperty("Update effect name")]
	public string 			updateEffectName;
	
	[fsProperty("Effect value")]
	int _effectValue;
	[fsProperty("Modifier")]
	public float 				modifier;
	[fsProperty("Buffeffect type")]
	public BuffEffectType 		type;
	[fsProperty("Initial duration")]	
	public int 					intitialDuration;
	/// <summary>
	/// Remaining duration. The constructor only sets intitialDuration, so this stays 0 until a
	/// caller assigns duration.
	/// </summary>
	[fsProperty("Current duration")]
	public int	 				_duration;
	[fsProperty("Chance to apply")]
	public int					applyChance =100;
	[fsProperty("Is applayed")]
	public bool 				isApplayed;	// For use thrue the update cycle
	[fsProperty("Is stackable")]
	public bool 				isStackable;
	[fsProperty("Is harmful")]
	public bool					isHarmful; // This flag means if for a negative efects is good effect and vice-versa
	[fsProperty("Can crit")]
	public bool					canCrit;
	[fsProperty("Element type")]
	public ElementType 			elementType;
	[fsProperty("Effect source")]
	public BuffEffectSource 	effectSource;
	[fsProperty("Skill name")]
	public string 				skillName;
	[fsProperty("Target name")]
	public string 				targetName;
	// This property should be set separetely for each skill, and used for some special behaviour
	[fsProperty("Parameters")]
	public object[] 			parameters;
	
	/// <summary>
	/// Per-level increments. The level setter adds each entry's value to the member with the same
	/// name once for every level gained.
	/// </summary>
	[fsProperty("Update parameters")]
	public PropertyData[] 		updateParams;
	/// <summary>
	/// Extra increments applied once, only when level is set to exactly 10, and only to members of
	/// this effect.
	/// </summary>
	[fsProperty("Last update")]
	public PropertyData[]       lastUpdate;
	
	[fsProperty("Tooltip data")]
	public SkillTooltipData 	tooltipData;
	[fsIgnore]
	public DamageData 			damageData;
	public BaseItem 			item;
	public BaseSkill 			skill;
	

	/// <summary>
	/// Comes from the linked skill, so item-only effects (skill null) have no sprite.
	/// </summary>
	public Sprite image
	{
		
		get
		{
			if (skill != null)
				return skill.skillImage;
			else
				return null;
		}
	}


	
	/// <summary>
	/// Defaults set here: canCrit true, isApplayed false and applyEffectName "AddStats". The
	/// removeEffectName stays unset unless the name marks a potion.
	/// </summary>
	public BuffEffect(string skillName,
                      float modifier,
	                  BuffEffectType type,
	                  ElementType elementType,
	                  BuffEffectSource effectSource,
	                  string message = null,
	                  int duration = 0,
	                  bool isHarmful = true,
	                  bool isStackable = false,
                      BaseSkill skill = null,
                      BaseItem item = null,
                      string iconName = null
                      )
	{
		this.skillName = skillName;
		this.modifier = modifier;
		this.type = type;
		this.elementType = elementType;
		this.effectSource = effectSource;
		this.intitialDuration = duration;
		this.isHarmful = isHarmful;
		this.isStackable = isStackable;
		this.message = message;

		this.skill = skill;
		this.item = item;
		this.isApplayed = false;
		this.canCrit = true;
		this.applyEffectName = "AddStats";

		// A skillName containing "Potion of" overrides any iconName argument with the skill name
		// and gives the effect the "RemoveStats" remove method.
		if (skillName != null && skillName.Contains("Potion of")) {
			iconName = skillName;
			this.removeEffectName = "RemoveStats";
		}

		// With no icon given, the element's enum name is used as the icon name.
		if (iconName == null)
			this.iconName = elementType.ToString ();
		else
			this.iconName = iconName;

	}
	
	/// <summary>
	/// Reading with no stored name caches elementType's name, so a later change to elementType no
	/// longer changes the result.
	/// </summary>
	public string getEffectName { 
		get {
			if (_getEffectName == null) {
				_getEffectName = elementType.ToString(); 
			}
			return _getEffectName;
		}
		set{
			_getEffectName = value;
		} 
	}
	
	/// <summary>
	/// Same lazy default as getEffectName: a null message becomes the element name on first read
	/// and stays cached.
	/// </summary>
	public string message { 
		get {
			if (_message == null) {
				_message = elementType.ToString(); 
			}
			return _message;
		}
		set {
			_message = value;
		}
	}


	/// <summary>
	/// Only increases take effect. Setting an equal or lower level leaves _level and every member
	/// unchanged.
	/// </summary>
	public int level {
		get {
			return _level;
		}

		set {
			if (_level < value)
			{
				// Runs once per level gained. For example, going from 1 to 3 with an update entry
				// {modifier, 0.1} adds 0.1 twice, so modifier rises by 0.2.
				for (int i = 0; i < (value - _level); i++)
				{ // i for a case when player can skip levels  
					for (int j = 0; updateParams != null && j < updateParams.Length; ++j)
					{
						// First tries a float addition on a same-named field, then a property, of
						// this effect. An exception, such as a missing member or a value that does
						// not unbox as float, moves the step to the catch.
						try
						{
							
							object field = this.GetType().GetField(updateParams[j].name);
							if (field == null)
							{
								field = this.GetType().GetProperty(updateParams[j].name);
								object fieldValue = ((System.Reflection.PropertyInfo)field).GetValue(this, null);
								((System.Reflection.PropertyInfo)field).SetValue(this, (float)fieldValue + (float)updateParams[j].value, null);
							}	
							else{
								object fieldValue = ((System.Reflection.FieldInfo)field).GetValue(this);
								((System.Reflection.FieldInfo)field).SetValue(this, (float)fieldValue + (float)updateParams[j].value);
							}
						}
						catch (Exception)
						{
							// Fallback: adds the value as an int to the same-named field or
							// property of the linked skill.
							object field = skill.GetType().GetField(updateParams[j].name);
							if (field == null)
							{
								field = skill.GetType().GetProperty(updateParams[j].name);
								object fieldValue = ((System.Reflection.PropertyInfo)field).GetValue(skill, null);
								((System.Reflection.PropertyInfo)field).SetValue(skill, (int)fieldValue + (int)updateParams[j].value, null);
							}
							else{
								object fieldValue = ((System.Reflection.FieldInfo)field).GetValue(skill);
								((System.Reflection.FieldInfo)field).SetValue(skill, (int)fieldValue + (int)updateParams[j].value);
							}
						}
					}
				}
				if (value == 10 && lastUpdate != null)
				{
					for (int j = 0; j < lastUpdate.Length; ++j)
					{
						object field = this.GetType().GetField(lastUpdate[j].name);
						if (field == null)
						{
							field = this.GetType().GetProperty(lastUpdate[j].name);
							object fieldValue = ((System.Reflection.PropertyInfo)field).GetValue(this, null);
							((System.Reflection.PropertyInfo)field).SetValue(this, (int)fieldValue + (int)lastUpdate[j].value, null);
						}	
						else{
							object fieldValue = ((System.Reflection.FieldInfo)field).GetValue(this);
							((System.Reflection.FieldInfo)field).SetValue(this, (int)fieldValue + (int)lastUpdate[j].value);
						}
					}	
				}
				// Stored only after all increments, so the loop bound value - _level stays fixed
				// while it runs.
				_level = value;
			}
		}
	}
	
	/// <summary>
	/// Reads are sign-adjusted: a stored 15 on a harmful effect reads as -15. The setter stores
	/// whatever it is given, without changing the sign.
	/// </summary>
	public int effectValue { 
		get
		{
			if (isHarmful){
				return _effectValue * -1;
			}
			return _effectValue;
		}
		set{
			 _effectValue = value;
		} 
	}

	//this property needs for percent and flat values displaing in tooltips, directly in effectDescription used in tooltips for the skills
	public float damagePercent
	{
		get {
			// Example: a modifier of 0.25 reads as 25.
			return modifier * 100f;
		}
	}

	// Duration
	public int duration { 
		get
		{
			return _duration;
		}
		set
		{
			 _duration = value;
		} 
	}
	
	// Apply
	public void OnApplyEffect(Character character)
	{
		// The apply method is looked up by name every time. If none is found, nothing runs and no
		// log is written, but isApplayed is still set at the end.
		if (( applyEffect = EffectMethods.GetMethod(applyEffectName)) != null){
			applyEffect(character, this);
			OnApplyLog();
			
			// Heal Wounds charging: when this effect came from a source character who has the Heal
			// Wounds skill with currentCooldown of at least 6, this effect's value is added to
			// that character's Heal Wounds buff.
			if (damageData != null && damageData.sourceCharacter != null) 
			{
				for (int i = 0; i < damageData.sourceCharacter.buffs.Count; i++) 
				{
					if (damageData.sourceCharacter.skills != null) 
					{
						for (int j = 0; j < damageData.sourceCharacter.skills.Length; j++) {
							BaseSkill damageDataSkill = damageData.sourceCharacter.skills [j];
						
							if (damageDataSkill != null
							    && damageDataSkill.name == "Heal Wounds" &&
							    damageDataSkill.currentCooldown >= 6
							    ) 
							{
								// The signed effectValue accumulates in parameters[0], so harmful
								// hits add negative amounts. A null array starts the total at this
								// value.
								if (damageData.sourceCharacter.buffs [i].skillName == "Heal Wounds") 
								{
									int maxParam = 0;
									if (damageData.sourceCharacter.buffs [i].parameters == null) 
									{
										damageData.sourceCharacter.buffs [i].parameters = new object[1]{0};
										damageData.sourceCharacter.buffs [i].parameters [0] = effectValue;
									} else 
									{							 
										int temp = this.effectValue + (int)damageData.sourceCharacter.buffs [i].parameters [0];
										damageData.sourceCharacter.buffs [i].parameters [0] = temp;
									}
									
									// Chooses the actionParams index: 3 for a gold skill at max
									// level, 2 for max level only, otherwise 1.
									if (damageDataSkill.maxLevel && damageDataSkill.isGoldSkill) 
									{
										maxParam = 3;
									} else if (damageDataSkill.maxLevel) 
									{
										maxParam = 2;
									} else 
									{
										maxParam = 1;
									}
								
									// Discharge threshold as a percentage of the source's max
									// health. For example, a max of 200 with a param of 30 gives
									// 60.
									float toDischarge = damageData.sourceCharacter.health.max * ((int)damageDataSkill.actionParams [maxParam] / 100.0f);
									// Once the absolute accumulated total reaches the threshold,
									// the buff fires. The total is cleared, the buff is re-armed
									// with effectValue equal to modifier times max health (0.1 ×
									// 200 = 20) and run again, and both cooldowns are reset to 6.
									if (Math.Abs((int)damageData.sourceCharacter.buffs [i].parameters [0]) >= toDischarge) 
									{
										Global.characterSound.PlayHealSound();
										damageData.sourceCharacter.buffs [i].parameters = null;
										damageData.sourceCharacter.buffs [i].duration = 0;
										damageDataSkill.currentCooldown = 6;
										damageDataSkill.initialCooldown = 6;
										damageData.sourceCharacter.buffs [i].effectValue = (int)(damageData.sourceCharacter.buffs [i].modifier * damageData.sourceCharacter.health.max);
										damageData.sourceCharacter.buffs [i].isApplayed = false;
										damageData.sourceCharacter.RunBuffEffects(damageData.sourceCharacter.buffs [i]);
										// Logs this effect's text again, not the Heal Wounds
										// buff's text.
										OnApplyLog();
									}
									// Ends the skill scan after the Heal Wounds buff is handled.
									// The outer loop then moves on to the next buff.
									break;
								}
								// Reached when the skill matched but buff i is not Heal Wounds.
								// The scan stops here too, and the next buff is checked against
								// the skills again.
								break;
							}
						}
					}
				}
			}
		}
		isApplayed = true;
	}
	
	// Update
	public void OnEffectUpdate(Character character)
	{
		// The update method is resolved by name on each cycle. The character is passed to the log
		// so that damage lines can name the target.
		if (( updateEffect = EffectMethods.GetMethod(updateEffectName)) != null){
			updateEffect(character, this);
			OnUpdateLog(character);
		}
	}
	// Remove
	public void OnEffectRemove(Character character)
	{
		// The remove log is currently an empty method, so only the remove delegate has an effect
		// here.
		if (( removeEffect = EffectMethods.GetMethod(removeEffectName)) != null){
			removeEffect(character, this);
			OnRemoveLog (); 
		}
	}
	
	/// <summary>
	/// Decides whether the buff at index may take effect alongside earlier ones. A non-stackable
	/// effect always gets false, and a character with fewer than two buffs gets true.
	/// </summary>
	public bool CheckEffectStacks (Character character, int index)
	{
		if (!isStackable)
		{
			return false;
		}
		
		if (character.buffs.Count < 2) 
		{
			return true;
		}
		
		// Only buffs before index are compared. The first equal one decides the result: applied
		// and non-stackable gives false, stackable gives true. With no equal earlier buff the
		// result is true.
		for (int i = 0; i < index; ++i)
		{
			// self-compare		
			if (character.buffs[i].Equals(character.buffs[index]))
			{
				if (character.buffs[i].isApplayed && !character.buffs[i].isStackable)
				{
					return false;
				}
				
				if (character.buffs[i].isStackable ) 
				{
					return true;
				}
			}
		}
		return true;
	}
	
	/// <summary>
	/// Identity for stacking is modifier, type, isStackable, elementType and skillName. Duration,
	/// level, effectValue and source are ignored.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj is BuffEffect)
		{
			BuffEffect effect =  obj as BuffEffect; 
			
			if (this.modifier == effect.modifier &&
				this.type == effect.type &&
				this.isStackable == effect.isStackable&&
				this.elementType == effect.elementType &&
				this.skillName == effect.skillName
				){
				return true;
			}
			
			return false;
		}
		return false;
	}
	
	public override int GetHashCode ()
	{
		return base.GetHashCode ();
	}

	/// <summary>
	/// Treats modifier as a percentage and truncates the result. For example, a value of 200 with a
	/// modifier of 15 gives 30. A modifier of zero or less gives 0.
	/// </summary>
	public int GetPercent(float value)
	{
		int result = 0;
		if (modifier > 0)
			result = (int)(value * modifier/100);
		return result;
	}

	public void OnApplyLog()
	{
		LogText ();
	}
	
	public void OnUpdateLog(Character character = null)
	{
		LogText(character);
	}
	
	public void OnRemoveLog()
	{
	}
	
	void LogText (Character character = null)
	{
		// Nothing is logged for a zero value or when no CombatLog instance exists.
		if (effectValue == 0 || CombatLog.inst == null)
			return;

		List<CombatLogText> logText = new List<CombatLogText>();

		// Beneficial health or mana restores need an item. Names containing "Potion" use the
		// potion key, and all others use the food key, with the arguments in a different order.
		if (!isHarmful && (type == BuffEffectType.Health || type == BuffEffectType.Mana))
		{
			if (item != null)
				if (skillName.Contains("Potion")) {logText.Add(new CombatLogText(string.Format(ScriptLocalization.Get("ConsumableRestoredLog"), item.itemName, new CombatLogText(effectValue.ToString(), CombatLog.inst.healColor), string.Format(ScriptLocalization.Get(type.ToString().ToLower())).ToLower())));
				} else logText.Add(new CombatLogText(string.Format(ScriptLocalization.Get("ConsumableRestoredFoodLog"), new CombatLogText(effectValue.ToString(), CombatLog.inst.healColor), string.Format(ScriptLocalization.Get (type.ToString ().ToLower ())).ToLower (), item.itemName)));
		}
		else if (!isHarmful && (type == BuffEffectType.Agility || type == BuffEffectType.Strength || type == BuffEffectType.Intellect || type == BuffEffectType.Luck || type == BuffEffectType.Endurance || type == BuffEffectType.AirResist || type == BuffEffectType.EarthResist || type == BuffEffectType.FireResist || type == BuffEffectType.VoidResist || type == BuffEffectType.WaterResist))
			{
			// Beneficial stat and resist effects produce a log line only for "Potion of" names.
			if (skillName.Contains("Potion of"))
				logText.Add(new CombatLogText(string.Format(ScriptLocalization.Get("ConsumableRestoredStatPositionLog"), item.itemName, string.Format(ScriptLocalization.Get(type.ToString())).ToLower(), effectValue.ToString(), intitialDuration.ToString())));
			else
				Debug.Log("IF u see this message contact with Lorin");
		}
		else if (isHarmful && modifier>0 && intitialDuration > 1 && type == BuffEffectType.Health && character != null && damageData != null && damageData.skillName != null && damageData.skillName != string.Empty)
		{
			// Damage received
			string skillPart = ScriptLocalization.Get("Use of offensive skill");
			string you = ScriptLocalization.Get("you");
			// Player as attacker: "you" with its first letter capitalized, plus "r" under English
			// (United States), giving a possessive. Other attackers get their localized name, plus
			// "'s" in that language.
			string attacker = damageData.sourceCharacter == Global.player ? LocalizationManager.CurrentLanguage == "English (United States)" ? (you.UppercaseFirst () + "r").SetColor(CombatLog.inst.casterColor) : you.UppercaseFirst().SetColor(CombatLog.inst.casterColor) : LocalizationManager.CurrentLanguage == "English (United States)" ? (ScriptLocalization.Get(damageData.sourceCharacter.name) + "'s").SetColor(CombatLog.inst.attackerColor) :ScriptLocalization.Get(damageData.sourceCharacter.name).SetColor(CombatLog.inst.attackerColor);
			// The player's summons are shown in the caster colour rather than the attacker colour.
			if (damageData.sourceCharacter.behavior is SummonBehaviour && damageData.sourceCharacter.behavior.master == Global.player)
				attacker = ScriptLocalization.Get(damageData.sourceCharacter.name).SetColor(CombatLog.inst.casterColor);
			string use = damageData.sourceCharacter == Global.player ? ScriptLocalization.Get("use") : ScriptLocalization.Get("uses");
			string target = character == Global.player ? you.SetColor(CombatLog.inst.victimColor) : ScriptLocalization.Get(character.name).SetColor(CombatLog.inst.attackerColor); 
			if (character is Character && character.behavior is SummonBehaviour && character.behavior.master == Global.player)
				target = ScriptLocalization.Get(character.name).SetColor(CombatLog.inst.casterColor);
			// These locals hide the fields with the same names. this.effectValue is still used for
			// the number, shown as an absolute value.
			string skillName = ScriptLocalization.Get(damageData.skillName).SetColor(CombatLog.inst.skillNameColor);
			string effectValue = Mathf.Abs(this.effectValue).ToString().SetColor(CombatLog.inst.GetElementColor(damageData.elementType));
			string crit = damageData.isCrit ? ScriptLocalization.Get("(critical)") + " " : string.Empty;
			skillPart = string.Format(skillPart, attacker, skillName, target, effectValue.SetColor(CombatLog.inst.GetElementColor(damageData.elementType)), crit, use);
			logText.Add(new CombatLogText(skillPart));
		}
		// Called even when no branch added a line, in which case the list is empty.
		CombatLog.inst.AddText (logText);
	}
	
	/// <summary>
	/// Returns an empty string unless tooltipData has at least one property name.
	/// </summary>
	public string effectDescription ()
	{
		string text = String.Empty;

		if (tooltipData != null)
		{
			if(tooltipData.propertyNames != null && tooltipData.propertyNames.Length > 0)
			{
				object[] values = new object[tooltipData.propertyNames.Length];
				for (int i = 0; i < values.Length; ++i)
				{
					// Starts from tooltipData's value at each index. Entries named "modifier" are
					// then replaced according to type, reading damageData.effects at the same
					// index.
					values[i] = tooltipData.GetValue(this, i);
					if(tooltipData.propertyNames[i] == "modifier" && type == BuffEffectType.Health)
					{
						float weaponDmg = damageData.sourceCharacter.GetDamage(WeaponDamageType.None).damageValue;

						// Health: weapon damage times the modifier, rounded, with a minimum of 1.
						// For example, 37 × 0.05 = 1.85 gives 2, and 10 × 0.02 = 0.2 gives 1.
						values[i] = (Mathf.RoundToInt(weaponDmg * damageData.effects[i].modifier) >= 1 ? Mathf.RoundToInt(weaponDmg * damageData.effects[i].modifier) : 1);
					}
					else if(tooltipData.propertyNames[i] == "modifier" && type == BuffEffectType.MaxHealth)
					{
						values[i] = effectValue;
					}
					else if(tooltipData.propertyNames[i] == "modifier" && type == BuffEffectType.DamageModifier)
					{
						values[i] = effectValue;
					}
					else if(tooltipData.propertyNames[i] == "modifier")
					{
						// Other types show the modifier as a whole percent, so 0.25 becomes 25.
						values[i] = Mathf.RoundToInt(100.0f * damageData.effects[i].modifier);
					}
				}	
				// Heal Wounds ignores values. It shows how much is left before discharge
				// (threshold minus the absolute charge, for example 60 − 45 = 15) and the heal
				// amount, both based on Global.player's max health.
				if (skillName == "Heal Wounds") 
				{
					int maxParam = 0;
					if (SkillBook.inst.GetSkill (skillName).maxLevel && SkillBook.inst.GetSkill (skillName).isGoldSkill) 
					{
						maxParam = 3;
					} else if (SkillBook.inst.GetSkill (skillName).maxLevel) 
					{
						maxParam = 2;
					} else {
						maxParam = 1;
					}

					int effectValue = parameters != null ? (int)parameters [0] : 0;
					float toDischarge = Global.player.health.max * (((int)SkillBook.inst.GetSkill (skillName).actionParams [maxParam]) / 100.0f);
						
					text = string.Format (ScriptLocalization.Get ("HealWoundsBuff"), UnityEngine.Mathf.RoundToInt (toDischarge - Math.Abs (effectValue)), (int)(modifier * Global.player.health.max));
				} else if (skillName == "Acid Web Shot") 
				{
					text = string.Format (ScriptLocalization.Get ("AcidWebShotBuff"), values);
				} else if (skillName == "Bleeding Strike") 
				{
					text = string.Format (ScriptLocalization.Get ("BleedingStrikeBuff"), values);
				} else if (skillName == "Buckle Up") 
				{
					text = string.Format (ScriptLocalization.Get ("BuckleUpBuff"), values);
				} else if (skillName == "Crystal Buff") 
				{
					text = string.Format (ScriptLocalization.Get ("CrystalBuffBuff"), values);
				} else if (skillName == "Fortitude") 
				{
					text = string.Format (ScriptLocalization.Get ("FortitudeBuff"), values);
				} else if (skillName == "Freezing") 
				{
					text = string.Format (ScriptLocalization.Get ("FreezingBuff"), values);
				} else if (skillName == "Ice Nova") 
				{
					text = string.Format (ScriptLocalization.Get ("IceNovaBuff"), values);
				} else if (skillName == "Ice Slab" && type == BuffEffectType.Health) 
				{
					text = string.Format (ScriptLocalization.Get ("IceSlabBuff1"), values);
				} else if (skillName == "Ice Slab" && type == BuffEffectType.Stun) 
				{
					text = string.Format (ScriptLocalization.Get ("IceSlabBuff2"), values);
				} else if (skillName == "Icicles Drop") 
				{
					text = string.Format (ScriptLocalization.Get ("IciclesDropBuff"), values);
				} else if (skillName == "Ignore Armor") 
				{
					text = string.Format (ScriptLocalization.Get ("IgnoreArmorBuff"), values);
				} else if (skillName == "Magic Armor") 
				{
					text = string.Format (ScriptLocalization.Get ("MagicArmorBuff"), values);
				} else if (skillName == "Magic Shield") 
				{
					// Magic Shield shows only one number: parameters[1] at max level, otherwise
					// parameters[0].
					int shieldPower;
					if (skill.maxLevel)
						shieldPower = (int)parameters [1];
					else
						shieldPower = (int)parameters [0];
					
					text = string.Format (ScriptLocalization.Get ("MagicShieldBuff"), shieldPower);
				} else if (skillName == "Net Trap") 
				{
					text = string.Format (ScriptLocalization.Get ("NetTrapBuff"), values);
				} else if (skillName == "Parry") 
				{
					text = string.Format (ScriptLocalization.Get ("ParryBuff"), values);
				} else if (skillName == "Poison Puddle") 
				{
					text = string.Format (ScriptLocalization.Get ("PoisonPuddleBuff"), values);
				} else if (skillName == "Poison Trap" && type == BuffEffectType.Health) 
				{
					text = string.Format (ScriptLocalization.Get ("PoisonTrapBuff1"), values);
				} else if (skillName == "Poison Trap" && type == BuffEffectType.StatsDebuff) 
				{
					text = string.Format (ScriptLocalization.Get ("PoisonTrapBuff2"), values);
				} else if (skillName == "Poisonous Strike") 
				{
					text = string.Format (ScriptLocalization.Get ("PoisonousStrikeBuff"), values);
				} else if (skillName == "Scorch") 
				{
					text = string.Format (ScriptLocalization.Get ("ScorchBuff"), values);
				} else if (skillName == "Shield Bash") 
				{
					text = string.Format (ScriptLocalization.Get ("ShieldBashBuff"), values);
				} else if (skillName == "Silencing Strike") 
				{
					text = string.Format (ScriptLocalization.Get ("SilencingStrikeBuff"), values);
				} else if (skillName == "Slow") 
				{
					text = string.Format (ScriptLocalization.Get ("SlowBuff"), values);
				} else if (skillName == "Stomp") 
				{
					text = string.Format (ScriptLocalization.Get ("StompBuff"), values);
				} else if (skillName == "Teleport") 
				{
					text = string.Format (ScriptLocalization.Get ("TeleportBuff"), values);
				} else if (skillName == "Thorn Defense") 
				{
					text = string.Format (ScriptLocalization.Get ("ThornDefenseBuff"), values);
				} else if (skillName == "War Cry") 
				{
					text = string.Format (ScriptLocalization.Get ("WarCryBuff"), values);
				} else if (skillName == "Web Shot") 
				{
					text = string.Format (ScriptLocalization.Get ("WebShotBuff"), values);
				} else {
					// Names without a dedicated key format the tooltip's own text with the
					// collected values.
					text = string.Format (tooltipData.text.ToString (), values);
				}
			}
		}
		return  text;
	}

	public object Clone () {
		// Shallow copy: arrays such as parameters and references such as skill, item and
		// damageData are shared. Changing parameters[0] on a clone therefore also changes the
		// original.
		return this.MemberwiseClone();
	}
	
	/// <summary>
	/// Orders effects by current duration, shortest first. A null argument sorts before this
	/// effect, and a non-BuffEffect argument throws.
	/// </summary>
	public int CompareTo(object obj)
	{
		if (obj == null)
			return 1;
			
		BuffEffect buffEffect = obj as BuffEffect;
		
		if (buffEffect != null)
			return this.duration.CompareTo(buffEffect.duration);
		else
			throw new ArgumentException("Object is not a BuffEffect");
	}
}
