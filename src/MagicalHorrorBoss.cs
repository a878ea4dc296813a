/*
 * Controls a magical horror boss that can be incapacitated for a number of turns and otherwise
 * chases and attacks its target. While currentIncapacity is non-zero, each Decide spends one turn
 * of it, zeroes the remaining movement and returns. Once the room is revealed and its reveal has
 * ended, the boss does one of three things: steps toward its target and uses skills, walks toward
 * an aggro point, or patrols a random free tile in its room.
 */
using UnityEngine;

public class MagicalHorrorBoss : BossBehavior
{

	/// <summary>
	/// Turns of incapacity left; a value of 3 keeps the boss inactive for the next three Decide
	/// calls.
	/// </summary>
	private int 		_currentIncapacity;
	public Character[] minions;

	public MagicalHorrorBoss(Character character) : base(character)
	{
		enterCombatRange = 10;
		endCombatRange = 15;
		phase = 3;
		actions = new System.Collections.Generic.List<BaseAction>();
	}

	public MagicalHorrorBoss(int characterID) : base(characterID)
	{
		enterCombatRange = 10;
		endCombatRange = 15;
		phase = 3;
		actions = new System.Collections.Generic.List<BaseAction>();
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
		// Incapacity is consumed before any reveal check, so it counts down even while the room is
		// still hidden.
		if (currentIncapacity != 0)
		{
			currentIncapacity--;
			// Zeroing distanceLeft and flagging an offensive action uses up the boss's movement
			// for this turn.
			character.distanceLeft = 0;
			character.OffensiveAction = true;
			return;
		}
		if (character == null)
			return;
		if (!character.room.roomRevealed || !character.room.revealEnded)
			return;
		if (character.inCombat)
			target = GetTarget(character);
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
				GetPossibleSkill();
				if (character.currentAction == null && character.distanceLeft > 0 || (character.currentAction != null && !character.currentAction.GetType().IsSubclassOf(typeof(BaseAttackAction))))
				{
					path = PathController.GetPathToCharacter(character, target);
					// Without a path the boss simply idles this turn.
					if (path == null)
					{
						character.AddAction(new IdleAction(character, null));
					}
					else
					{
						// Paths of zero or one entries fall to the attack branch: it tries a skill
						// again and idles if none was queued.
						if (path.Count > 1)
							character.AddAction(new MoveAction(character, null, MathHelper.TranslateVector(path[0])));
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
			// Walks toward the aggro point until within half the end range, 7.5 for a range of 15,
			// then clears the point and looks for a target.
			if (Vector2.Distance(agroPoint, character.location) >= endCombatRange / 2f)
			{
				path = PathController.GetPathToAgropoint(character, agroPoint);
				if (path != null)
					character.AddAction(new MoveAction(character, null, MathHelper.TranslateVector(path[0])));
			}
			else
			{
				agroPoint = Vector2.zero;
				target = GetTarget(character);
			}
		}
		else
		{
			// A boss with no health left does nothing in the idle branch.
			if (character.health.current <= 0)
				return;
			target = null;
			agroPoint = Vector2.zero;
			character.inCombat = false;
			// A new random patrol path is chosen only when the behavior's action list is empty;
			// otherwise the existing path is used.
			if (isPatrolling && actions.Count == 0)
			{
				Vector2[] tile = FindFreeTileInRoom();
				path = PathController.PatrolInRoom(character, tile[UnityEngine.Random.Range(0, tile.Length)]);
			}
			if (path == null || path.Count == 0)
			{
				character.AddAction(new IdleAction(character, null));
			}
			else
			{
				MoveCharacter(character);
			}

		}
	}
}
