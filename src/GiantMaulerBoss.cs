/*
 * Giant mauler boss decision logic built on the shared boss flow, with three differences. It idles
 * on the first turn a target is in range. It decides adjacency from grid distance rather than path
 * length. When adjacent with no action chosen, it falls back to its auto-attack. On aggro-point
 * turns, it also creates a DesumonAction for each non-null minion, and both constructors set enter
 * range 10 and end range 15.
 */
using System;
using UnityEngine;

public class GiantMaulerBoss : BossBehavior
{
	private bool previousCombatState;

	/// <summary>
	/// Set once a target is first in range. Nothing here resets it, so the idle delay happens once
	/// per behavior instance.
	/// </summary>
	private bool madeFirstTurn;

	public GiantMaulerBoss(Monster character)
		: base(character)
	{
		base.enterCombatRange = 10f;
		base.endCombatRange = 15f;
		// The starting combat state is recorded only by the Monster constructor.
		previousCombatState = character.inCombat;
	}

	public GiantMaulerBoss(int characterID)
		: base(characterID)
	{
		base.enterCombatRange = 10f;
		base.endCombatRange = 15f;
	}

	public override void Decide()
	{
		// The incapacity counter is decremented once per call until it reaches 0.
		if (currentIncapacity != 0)
		{
			currentIncapacity--;
			character.distanceLeft = 0;
			character.OffensiveAction = true;
			return;
		}
		if (character == null)
		{
			return;
		}
		if (!character.room.roomRevealed)
		{
			return;
		}
		if (character.inCombat)
		{
			target = GetTarget(character);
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
				// The first in-range turn only queues an idle action and returns, so the boss acts
				// from the next call.
				if (!madeFirstTurn)
				{
					madeFirstTurn = true;
					character.AddAction(new IdleAction(character));
					return;
				}
				GetPossibleSkill();
				if ((character.currentAction == null && character.distanceLeft > 0) || (character.currentAction != null && !character.currentAction.GetType().IsSubclassOf(typeof(BaseAttackAction))))
				{
					// The path is found with the target's grid size, so it can end next to a
					// multi-cell target.
					path = PathController.GetPathToCharacter(character.location, target.location, character, target.gridSize);
					// This is the nearest distance from the target's location to any cell the boss
					// occupies. A value of 1 or less counts as adjacent.
					float nearestDistance = MathHelper.GetNearestDistance(new Vector2[] { target.location }, character.GetCharacterGridCoordinates.ToArray());
					if (path == null)
					{
						// With no path, BackupMovement decides instead of idling.
						BackupMovement();
					}
					else if (nearestDistance > 1f)
					{
						// The boss's and target's positions are stored after a step.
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
							// When adjacent with no skill chosen, the boss creates an auto-attack
							// on the target instead of idling.
							character.autoAttack.CreateAction(character, target);
						}
					}
				}
				else
				{
					GetPossibleSkill();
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
			// Null minion slots are skipped.
			for (int i = 0; i < minions.Length; i++)
			{
				if (minions[i] != null)
				{
					new DesumonAction(minions[i]);
				}
			}
			// The boss walks until it is within 7.5 of the aggro point.
			if (Vector2.Distance(agroPoint, character.location) >= endCombatRange / 2f)
			{
				path = PathController.GetPathToAgropoint(character, agroPoint);
				if (path != null)
				{
					character.AddAction(new MoveAction(character, null, MathHelper.TranslateVector(path[0])));
				}
			}
			else
			{
				agroPoint = Vector2.zero;
				target = GetTarget(character);
			}
		}
		else
		{
			target = null;
			agroPoint = Vector2.zero;
			character.inCombat = false;
			// The boss patrols to a random free tile only when the action list exists and is
			// empty.
			if (isPatrolling && actions != null && actions.Count == 0)
			{
				Vector2[] array = FindFreeTileInRoom();
				path = PathController.PatrolInRoom(character, array[UnityEngine.Random.Range(0, array.Length)]);
			}
			if (path == null || path.Count == 0)
			{
				character.AddAction(new IdleAction(character));
			}
			else
			{
				MoveCharacter(character);
			}
		}
	}
}
