using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enemy that fights like a standard melee enemy while it is healthy, but once it is down to a
/// third of its health it runs from its foe as far as its steps allow, and only strikes back when
/// cornered. It gives up the chase sooner than others.
/// </summary>
public class CowardBehavior : BaseBehavior
{
    public CowardBehavior(Character character) : base(character)
    {
        SetRanges();
    }

    public CowardBehavior(int characterID) : base(characterID)
    {
        SetRanges();
    }

    /// <summary>
    /// Ranges scale with footprint: gridSize 1 engages at 3 and gives up at 4. RunAway only moves
    /// kiting characters.
    /// </summary>
    private void SetRanges()
    {
        enterCombatRange = 3 * character.gridSize;
        endCombatRange = 4 * character.gridSize;
        isKiting = true;
        actions = new List<BaseAction>();
    }

    private bool afraid
    {
        get { return character.health.current * 3 < character.health.max; }
    }

    public override void Decide()
    {
        base.Decide();
        if (character == null || !character.room.roomRevealed || character.isDying)
        {
            return;
        }

        if (target != null)
        {
            // Acts during its own turn, or during the player's turn once the player has acted.
            if (Global.dungeonController.currentCharacter != character && !(Global.dungeonController.currentCharacter is Player && Global.player.finishedAction))
            {
                return;
            }

            distance = PathController.GetDistance(character, target);
            if (distance > endCombatRange)
            {
                target = null;
                character.inCombat = false;
                return;
            }

            if (afraid && !character.characterStatus.Contains(CharacterStatus.Immobilized))
            {
                // Flees while the foe is within its leash; RunAway queues the steps.
                RunAway(endCombatRange);
                if (character.currentAction != null)
                {
                    return;
                }

                // Cornered: fights back.
                GetPossibleSkill();
                character.OffensiveAction = true;
                if (character.currentAction == null)
                {
                    character.AddAction(new IdleAction(character));
                }
                return;
            }

            GetPossibleSkill();
            if (character.currentAction != null)
            {
                character.OffensiveAction = true;
                return;
            }

            if (character.distanceLeft <= 0)
            {
                return;
            }

            path = PathController.GetPathToCharacter(character.location, target.location, character, target.gridSize);
            if (path == null)
            {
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
                character.OffensiveAction = true;
                character.AddAction(new IdleAction(character));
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
