/*
 * Controls a captured prisoner that idles until a liberator is set, then frees itself and
 * celebrates. The constructor marks the character Captured once. When Decide first sees a
 * liberator, it clears collision for every prisoner in the room. If a path to the liberator then
 * exists, it removes every Captured status, stops patrolling and runs a release action. After
 * release it idles, and it plays a happy animation unless the player has queued a dungeon exit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class PrisonerBehavior : BaseBehavior
{
	private Character _liberator;
	private readonly float followDistance = 2f;

	public PrisonerBehavior(Character character) : base(character)
	{
		enterCombatRange = 0;
		endCombatRange = 0;
		actions = new List<BaseAction>();
		isPatrolling = true;
		// Adds Captured only if it is absent, so the status list never holds the flag twice from
		// construction.
		if(!character.characterStatus.Contains(CharacterStatus.Captured)) character.characterStatus.Add(CharacterStatus.Captured);
		liberator = null;
    }

	public Character liberator
	{
		get
		{
			return _liberator;
		}
		set
		{
			_liberator = value;
		}
	}

	public override void Decide()
	{
        if (character == null || !character.room.revealEnded)
			return;
        if (liberator == null && isPatrolling)
		{
			IdleNonCombatAction();
		}
        else if (liberator != null && isPatrolling)
		{
			foreach (Character chara in character.room.characters)
			{
				if (chara.behavior is PrisonerBehavior)
				{
					// Every prisoner in the room is marked non-colliding before the path search.
					PathController.ChangeCollisionMapTileState(new CollisionElement(chara, false));
				}
			}
            path = PathController.GetPathToCharacter(character.location, liberator.location, character, liberator.gridSize);
            if (path != null)
            {
                // Removes every Captured entry, stepping i back after each removal so the element
                // shifted into slot i is checked too.
                for (int i = 0; i < character.characterStatus.Count; i++)
                {
                    if (character.characterStatus[i] == CharacterStatus.Captured)
                    {
                        character.characterStatus.RemoveAt(i);
                        i--;
                    }
                }
                isPatrolling = false;
                PrisonerReleaseAction action = new PrisonerReleaseAction(character, null);
                // The prisoner's own tiles are cleared from the collision map before the release
                // action runs.
                PathController.ChangeCollisionMapTileState(new CollisionElement(character.position, false, character.gridSize));
                // The release action is executed immediately and also added to the character's
                // queue.
                action.Execute();
                character.AddAction(action);
            }
			else if (isPatrolling && liberator == null)
				IdleNonCombatAction();
        }
		else if (character.room.revealEnded)
		{
			int playerActionCount = Global.player.GetActionCount;
			// Scans the player's queued actions from the last one backwards; finding any
			// DungeonExitAction makes the prisoner just idle and skip the animation.
			for (int i = playerActionCount - 1; i >= 0; i--)
			{
				if (Global.player.GetAction(i) is DungeonExitAction)
				{
					character.AddAction(new IdleAction(character, null));
					return;
				}
			}

			Animation[] animations = character.gameObject.GetComponentsInChildren<Animation>();
			character.AddAction(new IdleAction(character, null));
			foreach (Animation a in animations)
			{
                foreach (AnimationState s in a)
                {
                    if (s.name == "HappyAnimation")
                    {
                        // Each match plays once at a random speed between 0.8 and 1.2, and break
                        // stops after the first HappyAnimation in each Animation component.
                        s.speed = UnityEngine.Random.Range(0.8f, 1.2f);
                        a.wrapMode = WrapMode.Once;
                        a.Play("HappyAnimation");
                        break;
                    }
                }
			}
		}
	}
}
