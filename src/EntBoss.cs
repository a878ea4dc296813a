/*
 * Ent boss decision logic using the inherited incapacity counter and the shared boss chase, attack
 * and patrol flow. One difference: on each turn spent heading for an aggro point without a target,
 * it first creates a DesumonAction for every non-null entry in the inherited minions array. Both
 * constructors use enter range 10 and end range 15.
 */
using System;
using UnityEngine;

public class EntBoss : BossBehavior
{
	private bool previousCombatState;

	public EntBoss(Monster character)
		: base(character)
	{
		base.enterCombatRange = 10f;
		base.endCombatRange = 15f;
		// Only the Monster constructor records the starting combat state. The ID constructor
		// leaves it false.
		previousCombatState = character.inCombat;
	}

	public EntBoss(int characterID)
		: base(characterID)
	{
		base.enterCombatRange = 10f;
		base.endCombatRange = 15f;
	}

	public override void Decide()
	{
		// Each nonzero value costs one turn: a value of 1 skips this call and the next call acts
		// normally.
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
			// With end range 15, a target farther than 15 ends combat.
			if (distance <= endCombatRange)
			{
				GetPossibleSkill();
				if ((character.currentAction == null && character.distanceLeft > 0) || (character.currentAction != null && !character.currentAction.GetType().IsSubclassOf(typeof(BaseAttackAction))))
				{
					path = PathController.GetPathToCharacter(character, target);
					if (path == null)
					{
						character.AddAction(new IdleAction(character));
					}
					else if (path.Count > 1)
					{
						character.AddAction(new MoveAction(character, null, MathHelper.TranslateVector(path[0])));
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
			// Minions are sent away before the boss moves. Null slots are skipped.
			for (int i = 0; i < minions.Length; i++)
			{
				if (minions[i] != null)
				{
					new DesumonAction(minions[i]);
				}
			}
			// The boss walks until it is within 7.5 of the aggro point, then clears the point and
			// looks for a target.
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
			// Patrol tiles are only picked while no actions are queued, and the null check
			// protects the Count test.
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
