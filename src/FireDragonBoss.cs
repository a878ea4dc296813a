/*
 * Fire dragon boss decision logic, with the same chase, attack, aggro-point and patrol flow as
 * BossBehavior. It declares its own incapacity counter and minions array, which hide the inherited
 * members of the same names, so this Decide reads only its own counter. Both constructors use
 * enter range 10 and end range 15.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FireDragonBoss : BossBehavior
{
	/// <summary>
	/// Backing field for this class's currentIncapacity. Setting the inherited BossBehavior
	/// property does not change it.
	/// </summary>
	private int _currentIncapacity;

	public Character[] minions;

	public FireDragonBoss(Character character)
		: base(character)
	{
		base.enterCombatRange = 10f;
		base.endCombatRange = 15f;
		base.actions = new List<BaseAction>();
	}

	public FireDragonBoss(int characterID)
		: base(characterID)
	{
		base.enterCombatRange = 10f;
		base.endCombatRange = 15f;
		base.actions = new List<BaseAction>();
	}

	public int currentIncapacity
	{
		get
		{
			return _currentIncapacity;
		}
		set
		{
			_currentIncapacity = value;
		}
	}

	public override void Decide()
	{
		// Example: a value of 3 makes the next three calls zero distanceLeft and set
		// OffensiveAction, and the fourth call acts normally.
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
			// A target farther than 15 ends combat rather than being chased.
			if (distance <= endCombatRange)
			{
				GetPossibleSkill();
				// The boss paths only when no action is chosen and movement remains, or when the
				// current action is not an attack.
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
			// The aggro point is treated as reached once the boss is within 7.5 of it.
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
			// The action list is recreated if missing, so the Count check below cannot fail on
			// null.
			if (actions == null)
			{
				actions = new List<BaseAction>();
			}
			if (isPatrolling && actions.Count == 0)
			{
				Vector2[] array = FindFreeTileInRoom();
				// A random free tile in the room becomes the patrol destination.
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
