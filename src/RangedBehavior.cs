/*
 * Controls a ranged attacker whose combat ranges scale with its grid size: it enters combat at 4
 * times gridSize and gives up at 6 times. After the base Decide runs, it may kite away when it
 * sees the target in a clear line, is not immobilized, and queued a skill on the previous call. It
 * then tries skills, and if none is queued it either steps toward the target or idles. The kited
 * flag is reset at the end of every call.
 */
using UnityEngine;
using System;
using System.Linq;

public class RangedBehavior : BaseBehavior
{
	public RangedBehavior(Character character) : base(character)
	{
		// For a gridSize of 2 this gives 8 to enter and 12 to leave combat.
		enterCombatRange = 4 * character.gridSize;
		endCombatRange = 6 * character.gridSize;
		actions = new System.Collections.Generic.List<BaseAction>();
	}

	public RangedBehavior(int characterID) : base(characterID)
	{
		enterCombatRange = 4 * character.gridSize;
		endCombatRange = 6 * character.gridSize;
		actions = new System.Collections.Generic.List<BaseAction>();
	}

	public override void Decide()
	{
		base.Decide();
		if (character == null || !character.room.roomRevealed || character.isDying)
			return;
		if (character.inCombat)
		{
			target = GetTarget(character);
			// Keeps the remembered target position only while the target has not moved; otherwise
			// resets it to zero.
			targetPreviousCoordinates = target != null && target.location == targetPreviousCoordinates ? targetPreviousCoordinates : Vector2.zero;
		}
		else
		{
			target = null;
			character.ClearActions();
		}

		if (target != null)
		{
			distance = PathController.GetDistance(character, target);
			if (distance <= endCombatRange)
			{
				if (!kited)
				{
					// targetAttackable still holds whether a skill was queued during the previous
					// Decide, since it is updated only further below.
					if (targetAttackable == true && character.autoAttack.ValidateLineOfSight(character.autoAttack.GetTilesBetweenTarget(character, target)) &&
						!character.characterStatus.Contains(CharacterStatus.Immobilized) )
					{
						Kite();
					}
				}

				CheckSelfTypeSkills();
				GetPossibleSkill();
				// Records whether a skill was queued this turn, for the kiting check on the next
				// call.
				if (character.currentAction == null)
				{
					targetAttackable = false;
				}
				else
				{
					targetAttackable = true;
				}

				if (character.currentAction == null && character.distanceLeft > 0)
				{
					path = PathController.GetPathToCharacter(character.location, target.location, character, target.gridSize);
					if (path == null)
					{
						character.AddAction(new IdleAction(character, null));
					}
					else if (path.Count > 1 && !character.characterStatus.Contains(CharacterStatus.Immobilized))
					{
						kited = true;
						character.AddAction(new MoveAction(character, null, MathHelper.TranslateVector(path[0])));
					}
					else
					{
						GetPossibleSkill();
						character.OffensiveAction = true;
						if (character.currentAction == null)
						{
							character.AddAction(new IdleAction(character, null));
						}
					}
				}
				else if(character.currentAction == null)
				{
					character.AddAction(new IdleAction(character, null));
				}
			}
			else
			{
				target = null;
				character.inCombat = false;
			}
		}
		else
		{
			IdleNonCombatAction();
		}
		// Resetting kited here lets the next Decide consider kiting again.
		kited = false;
	}
}
