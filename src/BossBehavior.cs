/*
 * Decision logic for a boss character, run once per call to Decide. If the incapacity counter is
 * nonzero, the call only uses up one turn. Otherwise the boss chases and attacks a combat target,
 * walks toward an aggro point, or idles and patrols its room. Target, path, agroPoint, the two
 * ranges and the helper methods all come from BaseBehavior.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BossBehavior : BaseBehavior
{
	/// <summary>
	/// Backing field for currentIncapacity. While it is nonzero, each Decide call lowers it by one
	/// and does nothing else.
	/// </summary>
	private int _currentIncapacity;

	public Character[] minions;

	public BossBehavior(Character character)
		: base(character)
	{
		base.enterCombatRange = 10f;
		base.endCombatRange = 15f;
		base.actions = new List<BaseAction>();
	}

	/// <summary>
	/// The ID constructor uses much shorter ranges (3 and 5) than the character constructor (10 and
	/// 15).
	/// </summary>
	public BossBehavior(int characterID)
		: base(characterID)
	{
		base.enterCombatRange = 3f;
		base.endCombatRange = 5f;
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
		// Worked example: with a value of 2, the next two calls set distanceLeft to 0 and
		// OffensiveAction to true, and the third call acts normally.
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
		// Leaving combat clears every queued action, so stale moves or attacks do not carry over.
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
			// A target beyond endCombatRange (15 with the character constructor) ends combat
			// instead of being chased.
			if (distance <= endCombatRange)
			{
				GetPossibleSkill();
				// The boss paths only when no action is chosen yet and movement remains, or when
				// the chosen action is not an attack. Otherwise the skill picked by
				// GetPossibleSkill stands.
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
			// With endCombatRange 15, the boss walks until it is within 7.5 of the point, then
			// drops the point and looks for a target.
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
			// A new random patrol tile is picked only when no actions are queued, so a patrol
			// already under way is not replaced.
			if (isPatrolling && actions.Count == 0)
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
