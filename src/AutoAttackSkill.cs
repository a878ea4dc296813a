/*
 * Builds a character's basic weapon attack. The constructor picks a default reach from the held
 * weapons. CreateAction filters the source and target, then picks a ranged, magic or melee path
 * from monster equipment or held item types and queues the matching action on the source. Each
 * queued action carries a DamageData from GetDamage. GetDamage reads sourceCharacter and
 * targetCharacter, which CreateAction assigns before building any action, so it depends on that
 * order.
 */
using System.Collections.Generic;
using I2.Loc;

public class AutoAttackSkill : BaseSkill {

	/// <summary>
	/// Extra effects appended to every hit's DamageData, ahead of the standard health effect that
	/// GetDamage always adds.
	/// </summary>
	public List<BuffEffect> effects;
	// attack skill
	public AutoAttackSkill (Character character) {
		sourceCharacter = character;
		Weapon w1 = null;
		Weapon w2 = null;
		if (character.rightHand != null && sourceCharacter.rightHand is Weapon) {
			w1 = character.rightHand as Weapon;
		}
		if (character.leftHand != null && sourceCharacter.leftHand is Weapon) {
			w2 = character.leftHand as Weapon;
		}
		// Range is unlimited only when a right-hand weapon exists and it is ranged or magical, or
		// when the left-hand weapon is ranged; e.g. a sword in the right hand and a bow in the
		// left gives int.MaxValue, while a left-hand bow with an empty right hand gives 1.
		range = (w1 != null && (w1.damageType == WeaponDamageType.Ranged || ((w2 != null && w2.damageType == WeaponDamageType.Ranged) || w1.damageType == WeaponDamageType.Magical))) ? int.MaxValue : 1;
		name = "Auto Attack";
		description = "no description";
		skillTypes = new List<SkillType> { SkillType.RequiredTarget};
	}

	public override void CreateAction(Character source, BaseEntity target) {
		// A null target, a self target or a target out of line of sight cancels the pending
		// attack. A player then gets a combat-log and floating message, unless the target is a
		// prisoner, a player-controlled character or the player's own summon.
		if (source == null || target == null || source.Equals(target) || !PathController.CheckLineOfSide(source, target)) {
			source.behavior.tryToAttack = false;
			if (source is Player && !source.Equals(target) && target is Character
				&& !(((Character)target).behavior is PrisonerBehavior) && !(((Character)target).behavior is PlayerBehavior)) {
					if (!(target is Character) || (!(((Character)target).behavior is SummonBehaviour)
						|| ((SummonBehaviour)((Character)target).behavior).master != source)) {
						List<CombatLogText> logTextList = new List<CombatLogText>();
				logTextList.Add(new CombatLogText(string.Format(ScriptLocalization.Get("Cannot use skill yet"), string.Format(ScriptLocalization.Get(name)).SetColor (CombatLog.inst.skillNameColor))));
						logTextList.Add(new CombatLogText(string.Format(ScriptLocalization.Get("Target is not in line of sight"))));
						CombatLog.inst.AddText(logTextList);
						CombatLog.inst.AddFloatingText(logTextList);
					}
			} else if (target != null && !(target is Character) && source is Player) {
				List<CombatLogText> logTextList = new List<CombatLogText>();
				logTextList.Add(new CombatLogText(string.Format(ScriptLocalization.Get("Cannot use skill yet"), string.Format(ScriptLocalization.Get(name)).SetColor (CombatLog.inst.skillNameColor))));
				logTextList.Add(new CombatLogText(string.Format(ScriptLocalization.Get("Target is not in line of sight"))));
				CombatLog.inst.AddText(logTextList);
				CombatLog.inst.AddFloatingText(logTextList);
			}
			return;
		}
		sourceCharacter = source;

		// From here on the target must be a character or a quest entity flagged isHitable, and
		// only the dungeon's current character may attack.
		if (source == target || (!(target is Character) && (!(target is QuestInteractableEntity) || (target is QuestInteractableEntity && !((QuestInteractableEntity)target).isHitable)))||source!= Global.dungeonController.currentCharacter) /*check if target is character and not location*/
			return;

		if (target is Character) {
			if (((Character)target).isDying || ((Character)target).behavior is PrisonerBehavior) {	
				return;
			}
		}
			

		// A monster whose equipment has the enum's default damage type does not attack.
		if (sourceCharacter is Monster && ((Monster)sourceCharacter).equipedItems.itemType == default(WeaponDamageType))
			return;
		targetCharacter = null;
		if (target is Character) {
			targetCharacter = (Character)target;
			// A player cannot strike its own summon unless that summon has the Possession status.
			if (source is Player && targetCharacter.behavior is SummonBehaviour && ((SummonBehaviour)targetCharacter.behavior).master == source && !(targetCharacter.characterStatus.Contains(CharacterStatus.Possession))) {
			 
				return;
			}
		}

		if (target != null && target is QuestInteractableEntity) {
			QuestInteractableEntity q = target as QuestInteractableEntity;
			q.underAttack = true;
		}

		Weapon w1 = null;
		Weapon w2 = null;
		if (source.rightHand != null && sourceCharacter.rightHand is Weapon) {
			w1 = source.rightHand as Weapon;
		}
		if (source.leftHand != null && sourceCharacter.leftHand is Weapon) {
			w2 = source.leftHand as Weapon;
		}
		// && binds tighter than ||, so this branch means a monster with ranged equipment, a bow or
		// shuriken in the right hand, or a shuriken in the left hand.
		if (sourceCharacter is Monster && ((Monster)sourceCharacter).equipedItems.itemType == WeaponDamageType.Ranged || (source.rightHand != null && (source.rightHand.itemType == ItemType.bow || source.rightHand.itemType == ItemType.shuriken)) || (source.leftHand != null && source.leftHand.itemType == ItemType.shuriken)) {
			if (w1 != null && w2 != null) {
				// With one melee and one ranged weapon, a target whose nearest occupied cell is
				// within 1.2 grid units gets a melee swing at range 1; anything farther away is
				// shot at range 100.
				if (((w1.damageType == WeaponDamageType.Melee && w2.damageType == WeaponDamageType.Ranged) 
					|| (w2.damageType == WeaponDamageType.Melee && w1.damageType == WeaponDamageType.Ranged)) 
					&& (((targetCharacter != null) && (MathHelper.GetNearestDistance (sourceCharacter.GetCharacterGridCoordinates.ToArray (), targetCharacter.GetCharacterGridCoordinates.ToArray ()) <= 1.2f)) 
						|| (target != null && MathHelper.GetNearestDistance (sourceCharacter.GetCharacterGridCoordinates.ToArray (), target.GetCharacterGridCoordinates.ToArray ()) <= 1.2f))) {
					range = 1;
					if (CheckSkillValidation (sourceCharacter, target)) {
						source.AddAction (new BasicAttackAction (source, targetCharacter ?? target, GetDamage (WeaponDamageType.Melee)));
					}
				} else {
					range = 100;
					// Shots also need a clear line of tiles from the source to the target.
					if (CheckSkillValidation (sourceCharacter, target) && ValidateLineOfSight (GetTilesBetweenTarget (source, target))) {
						source.AddAction (new ShootBowAction (source, targetCharacter ?? target, GetDamage (WeaponDamageType.Ranged)));
					}
				}
			} else {
				range = 100;
				if (CheckSkillValidation (sourceCharacter, target) && ValidateLineOfSight (GetTilesBetweenTarget (source, target))) {
					source.AddAction (new ShootBowAction (source, targetCharacter ?? target, GetDamage (WeaponDamageType.Ranged)));
				}
			}
		} else if (sourceCharacter is Monster && ((Monster)sourceCharacter).equipedItems.itemType == WeaponDamageType.Magical || (source.rightHand != null && source.rightHand.itemType == ItemType.staff)) {
			range = 100;
			if (CheckSkillValidation (sourceCharacter, target) && ValidateLineOfSight (GetTilesBetweenTarget (source, target))) {
				source.AddAction (new MagicBasicAttackAction (source, targetCharacter ?? target, GetDamage (WeaponDamageType.Magical)));
			}
		} else if (sourceCharacter is Monster && ((Monster)sourceCharacter).equipedItems.itemType == WeaponDamageType.Melee
			|| sourceCharacter is Monster && ((Monster)sourceCharacter).equipedItems.itemType == WeaponDamageType.Bite
			|| sourceCharacter is Player) {
			range = 1;
			if (target != source) {
				// A non-character target is measured from its single location. More than 1 grid
				// unit away ends the attack without queuing anything.
				if (MathHelper.GetNearestDistance (sourceCharacter.GetCharacterGridCoordinates.ToArray (), targetCharacter != null ? targetCharacter.GetCharacterGridCoordinates.ToArray () : new UnityEngine.Vector2[]{ target.location }) > range) {
					return;
				}
			}
			if (CheckSkillValidation (sourceCharacter, target)) {
				source.AddAction (new BasicAttackAction (source, targetCharacter ?? target, GetDamage (WeaponDamageType.Melee)));
			}
		}
		textPrinted = false;
	}

	/// <summary>
	/// Builds the hit from the source's own weapon damage, then gives every effect the skill level
	/// and a value of damageValue times the effect's modifier, truncated to int. For example,
	/// damage 20 with modifier 1.5 gives 30, and a crit doubles it to 60.
	/// </summary>
	public override DamageData GetDamage(WeaponDamageType damageType) {
		if (sourceCharacter is Player && targetCharacter != null && targetCharacter is Monster) {
			((Player)sourceCharacter).selectedMonster = (Monster)targetCharacter;
		}
		DamageData dmg;
		if (sourceCharacter is Player) {
			dmg = sourceCharacter.GetDamage(damageType, true);
		} else {
			dmg = sourceCharacter.GetDamage (damageType);
		}
		dmg.sourceCharacter = sourceCharacter;
		dmg.skillName = name;
		SetElementType( dmg);

		if (effects != null && effects.Count > 0) {
			dmg.effects.AddRange (effects);
		}
		// This health effect is added to every hit, so the loop below always has at least one
		// effect.
		dmg.effects.Add (new BuffEffect (sourceCharacter.name, 1, BuffEffectType.Health, ElementType.Physical, BuffEffectSource.Attack, name));
		dmg.isHarmful = true; 
		for (int i = 0; i < dmg.effects.Count; i++) {  
			dmg.effects [i].level = level;
			dmg.effects[i].effectValue = (int)(dmg.damageValue * dmg.effects [i].modifier);
			// Players add the Monstropedia crit bonus for the current target; other sources add 0.
			int critMonstropediaBuff = (sourceCharacter is Player) ? Monstropedia.inst.GetBuffAgainsMonster (targetCharacter, MonstropediaBuffType.crit) : 0;

			float critChance = sourceCharacter.GetCrit () + critMonstropediaBuff;

			// A crit needs a roll in 0–100 at or below the chance; e.g. a chance of 25 crits on
			// any roll of 25 or less, and a chance of 100 or more always crits.
			float randomNum = UnityEngine.Random.Range (0f, 100f);
			if (dmg.effects[i].canCrit && critChance >= randomNum) {
				dmg.isCrit = true;
				dmg.effects [i].effectValue *= 2;
			} else {
				// isCrit is rewritten on each pass, so after the loop it holds the roll for the
				// last effect, which is the health effect.
				dmg.isCrit = false;
			}
		}
		return dmg;
	}

	/// <summary>
	/// The element comes from monster equipment first, then the right-hand weapon, then the
	/// left-hand weapon, and falls back to Physical when no weapon is held.
	/// </summary>
	void SetElementType(DamageData data) {
		if (sourceCharacter is Monster) {
			data.elementType = ((Monster)sourceCharacter).equipedItems.elementType;
		} else if (sourceCharacter.rightHand != null && sourceCharacter.rightHand is Weapon) {
			data.elementType = ((Weapon)sourceCharacter.rightHand).elementType;
		} else if (sourceCharacter.leftHand != null && sourceCharacter.leftHand is Weapon) {
			data.elementType = ((Weapon)sourceCharacter.leftHand).elementType;
		} else {
			data.elementType = ElementType.Physical;
		}
	}
}
