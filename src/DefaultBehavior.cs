/*
 * Default monster decision logic, with combat ranges scaled by the character's grid size. Decide
 * runs the base decision first. It then chases or attacks its target only on its own turn, or on
 * the player's turn once the player has finished an action. Otherwise it defers to the base
 * helpers for aggro-point movement or idle behavior.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DefaultBehavior : BaseBehavior
{
	public DefaultBehavior(Character character)
		: base(character)
	{
		// Example: gridSize 2 gives an enter range of 6 and an end range of 10.
		base.enterCombatRange = 3 * character.gridSize;
		base.endCombatRange = 5 * character.gridSize;
		base.actions = new List<BaseAction>();
	}

	public DefaultBehavior(int characterID)
		: base(characterID)
	{
		base.enterCombatRange = 3 * character.gridSize;
		base.endCombatRange = 5 * character.gridSize;
		base.actions = new List<BaseAction>();
	}

	public override void Decide()
	{
		base.Decide();
		// Dying characters make no further decisions.
		if (character == null || !character.room.roomRevealed || character.isDying)
		{
			return;
		}
		if (character.inCombat)
		{
			target = GetTarget(character);
			// The previous target coordinates are kept only while the target stays on them. Any
			// move by the target resets them to zero.
			targetPreviousCoordinates = ((target != null && target.location == targetPreviousCoordinates) ? targetPreviousCoordinates : Vector2.zero);
		}
		else
		{
			target = null;
			character.ClearActions();
		}
		if (target != null && (Global.dungeonController.currentCharacter == character || (Global.dungeonController.currentCharacter is Player && Global.player.finishedAction)))
		{
			distance = PathController.GetDistance(character, target);
			if (distance <= endCombatRange)
			{
				CheckSelfTypeSkills();
				GetPossibleSkill();
				if ((character.currentAction == null && character.distanceLeft > 0) || (character.currentAction != null && !character.currentAction.GetType().IsSubclassOf(typeof(BaseAttackAction))))
				{
					path = PathController.GetPathToCharacter(character.location, target.location, character, target.gridSize);
					if (path == null)
					{
						// When no path exists, BackupMovement decides instead of idling.
						BackupMovement();
					}
					else if (MathHelper.GetNearestDistance(new Vector2[] { target.location }, character.GetCharacterGridCoordinates.ToArray()) > 1f && !character.characterStatus.Contains(CharacterStatus.Immobilized))
					{
						character.AddAction(new MoveAction(character, null, MathHelper.TranslateVector(path[0])));
						previousCoordinates = character.location;
						targetPreviousCoordinates = target.location;
					}
					else
					{
						GetPossibleSkill();
						character.OffensiveAction = true;
						if (character.currentAction == null)
						{
							character.AddAction(new IdleAction(character));
						}
					}
				}
				else
				{
					// The character re-picks a skill only if no action is set, so an attack
					// already chosen is kept.
					if (character.currentAction == null)
					{
						GetPossibleSkill();
					}
					character.OffensiveAction = true;
				}
			}
			else
			{
				target = null;
				character.inCombat = false;
			}
		}
		else if (agroPoint != Vector2.zero)
		{
			MoveToAgroPoint();
		}
		else
		{
			IdleNonCombatAction();
		}
	}
}
