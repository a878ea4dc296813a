using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enemy that picks fights: it notices the player from farther away than a standard melee enemy,
/// follows much farther before giving up, and attacks whenever it can before thinking of moving.
/// </summary>
public class AgressiveBehavior : BaseBehavior
{
    public AgressiveBehavior(Character character) : base(character)
    {
        SetRanges();
    }

    public AgressiveBehavior(int characterID) : base(characterID)
    {
        SetRanges();
    }

    /// <summary>
    /// Ranges scale with footprint: gridSize 1 engages at 5 and gives up at 10.
    /// </summary>
    private void SetRanges()
    {
        enterCombatRange = 5 * character.gridSize;
        endCombatRange = 10 * character.gridSize;
        actions = new List<BaseAction>();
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

            // An attack or skill comes first; only with nothing to use does it close in.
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
