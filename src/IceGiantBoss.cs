/*
 * Drives an ice giant boss each turn once its room is revealed. In combat, Decide refreshes the
 * target; out of combat it clears the queued actions. It then fights the target, walks toward an
 * aggro point, or idles. While fighting it tries self-type skills and other skills first, and
 * queues a single path step or a basic attack only when no attack action is current. Moving beyond
 * the end range drops the target and ends combat.
 */
using UnityEngine;

public class IceGiantBoss : BossBehavior
{
	private bool previousCombatState;
	private int[] cooldowns = new int[2];


	public IceGiantBoss(Monster character) : base(character)
	{
		enterCombatRange = 10;
		endCombatRange = 15;
		// Records the combat state at construction; the ID-based constructor leaves
		// previousCombatState at its default of false.
		previousCombatState = character.inCombat;
	}

	public IceGiantBoss(int characterID) : base(characterID)
	{
		enterCombatRange = 10;
		endCombatRange = 15;
	}


	public override void Decide()
	{

		if (character == null || !character.room.roomRevealed)
			return;
		if (character.inCombat)
		{
			target = GetTarget(character);
			// The remembered target position is reset to zero whenever the target is lost or has
			// moved, so it only holds a value while the target stands still.
			if (target == null || target.location != targetPreviousCoordinates)
				targetPreviousCoordinates = Vector2.zero;
		}
		else
		{
			target = null;
			character.ClearActions();
		}

		if (character == null || !character.room.roomRevealed)
			return;
		if (character.inCombat)
		{
			target = GetTarget(character);
			if (target == null || target.location != targetPreviousCoordinates)
				targetPreviousCoordinates = Vector2.zero;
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
				CheckSelfTypeSkills();
				GetPossibleSkill();
				// Because && binds tighter than ||, movement is considered when nothing is queued
				// but movement remains, or when the current action is not a BaseAttackAction
				// subclass; a chosen attack skips repositioning.
				if (character.currentAction == null && character.distanceLeft > 0 || (character.currentAction != null && !character.currentAction.GetType ().IsSubclassOf (typeof(BaseAttackAction))))
				{
					path = PathController.GetPathToCharacter(character.location, target.location, character, target.gridSize);
					// Takes the nearest distance from the target's tile to any grid tile the boss
					// occupies, so a multi-tile boss counts as adjacent when any one of its tiles
					// is within 1.
					float minimumDistance = MathHelper.GetNearestDistance(new Vector2[] {target.location}, character.GetCharacterGridCoordinates.ToArray());
					if (path == null)
					{
						// When no path to the target exists, the boss falls back to BackupMovement
						// rather than idling.
						BackupMovement();
					}
					else if (minimumDistance > 1)
					{
						// Only the first path step is queued per decision; both positions are
						// stored so the next Decide can tell whether the target moved.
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
							character.autoAttack.CreateAction(character, target);
						}
					}
				}
				else
				{
					if(character.currentAction == null)
						GetPossibleSkill();
					character.OffensiveAction = true;
				}

				// kartotine melee attack, jeigu kazkodel blee negalvojo kas daryti
				if (character.currentAction == null && character.GetActionCount < 1 && distance <= 1)
				{
					character.autoAttack.CreateAction(character, target);
				}
			}
			else
			{
				// With the target beyond 15, combat ends; the next Decide takes the non-combat
				// branch and clears queued actions.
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

	private void CooldownCounter()
	{
		// Slots at int.MaxValue are left as they are; every other slot counts down by one per call
		// and can go below zero.
		for (int i = 0; i < cooldowns.Length; i++)
		{
			if (cooldowns[i] < int.MaxValue)
			{
				cooldowns[i]--;
			}
		}
	}
}
