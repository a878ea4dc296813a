/*
 * Decides who is in combat and moves the player toward a clicked entity. CombatCheck handles both
 * sides: for the player it scans every character, and for an NPC it uses target, aggro point and
 * distance. MoveToCharacter starts a path and stores the entity and room in static fields.
 * MovePlayerToDestination replays those stored values, and clearing movePlayer forgets them.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombatController {

	/// <summary>
	/// Holds the last entity and room for which MoveToCharacter started a path;
	/// MovePlayerToDestination replays them.
	/// </summary>
	private static BaseEntity entityAboveItem = null;
	private static Room currentRoom;

	private static bool _movePlayer;
	/// <summary>
	/// Reading this while the player is in combat forces the flag to false; that path skips the
	/// setter, so the stored target and room are kept.
	/// </summary>
	public static bool movePlayer {
		get {
			if (Global.player.inCombat) {
				_movePlayer = false;
			}
			return _movePlayer;
		}
		set {
			_movePlayer = value;
			// Setting false forgets the stored target and room, so MovePlayerToDestination then
			// returns at once until MoveToCharacter runs again.
			if (!_movePlayer) {
				entityAboveItem = null;
				currentRoom = null;
			}
		}
	}

	public CombatController () {}

	/// <summary>
	/// Characters not yet revealed are skipped entirely, and their combat flags stay unchanged.
	/// </summary>
	public static void CombatCheck (Character character) {
		BaseBehavior behavior = character.behavior;
		DynamicEntityType entityType = character.entityType;
		if (!character.isRevealed) {
			return;
		}
		if (entityType == DynamicEntityType.PC && character is Player) {
			bool inCombat = false;
			// The player is in combat if any revealed character of another entity type is already
			// fighting or passes CheckCombat with its own enterCombatRange; each such character is
			// flagged too.
			for (int i = 0; i < Global.dungeonController.characters.Count; i++) {
				Character c = Global.dungeonController.characters[i];
				if (c == Global.player) {
					continue;
				}
				if (c != Global.player && c.isRevealed && c.entityType != Global.player.entityType) {
					if ((c.inCombat || PathController.CheckCombat(c, character, c.behavior.enterCombatRange))) {
						inCombat = true;
						Global.player.inCombat = true;
						c.inCombat = true;
					}
				}
			}
			// With no such character, the player leaves combat and the PathController tiles are
			// cleared.
			if (!inCombat) {
				Global.player.inCombat = false;
				PathController.ClearTiles();
			}
		} else if (entityType == DynamicEntityType.NPC) {
			// An NPC with a target or a non-zero aggro point stays in combat without a distance
			// check and pulls the player in as well.
			if (behavior.target != null || behavior.agroPoint != Vector2.zero) {
				character.inCombat = true;
				// ClearActions runs only when the player first enters combat, dropping its queued
				// actions once.
				if (!Global.player.inCombat) {
					Global.player.inCombat = true;
					Global.player.ClearActions();
				}
			} else {
				// Single-tile characters use straight-line distance; larger ones use
				// PathController.GetDistance.
				if (character.gridSize == 1) {
					behavior.distance = Vector3.Distance(character.position, Global.player.position);
				} else {
					behavior.distance = PathController.GetDistance(character, Global.player);
				}
				// Entering combat needs both a distance within enterCombatRange and a passing
				// CheckCombat; leaving needs a distance of at least endCombatRange. Between the
				// two ranges nothing changes: with ranges 5 and 10, a distance of 7 keeps the
				// current state.
				if (behavior.distance <= behavior.enterCombatRange && PathController.CheckCombat (character, Global.player, character.behavior.enterCombatRange)) {
					character.inCombat = true;
					behavior.target = Global.player;
					if (!Global.player.inCombat) {
						Global.player.inCombat = true;
						Global.player.ClearActions();
					}
				} else if (behavior.distance >= behavior.endCombatRange) {
					character.inCombat = false;
					// The path may be null, so it is cleared only when present.
					if (behavior.path != null) {
						behavior.path.Clear();
					}
				}
			}
		}
	}

	/// <summary>
	/// Does nothing when there is no player or no target.
	/// </summary>
	public static void MoveToCharacter (BaseEntity entityAbove, Room room) {
		if (Global.player == null || entityAbove == null) {
			return;
		}
		// The auto-attack action is created first; the path is started only if that leaves no
		// current action or a MoveAction.
		Global.player.autoAttack.CreateAction(Global.player, entityAbove);
		if (Global.player.currentAction == null || Global.player.currentAction is MoveAction) {
			movePlayer = true;
			// The path target is passed as a Character only when the entity's type derives from
			// Character, otherwise null.
			PathController.CreatePath(entityAbove.gameObject.transform.position, Global.player, room, entityAbove.GetType().IsSubclassOf(typeof(Character)) ? (Character)entityAbove : null);
			Global.player.behavior.tryToAttack = true;
			if (entityAbove != null) {
				if (entityAbove is Character || entityAbove.GetType().IsSubclassOf(typeof(Character))) {
					Global.player.behavior.target = (Character)entityAbove;
				}
			}
			// Stored so MovePlayerToDestination can rebuild the path later.
			entityAboveItem = entityAbove;
			currentRoom = room;
		}
	}

	public static void MovePlayerToDestination () {
		MoveToCharacter (entityAboveItem, currentRoom);
	}

	public static int checkActiveSkillButton () {
		return -1;
	}

	/// <summary>
	/// Linear search; an empty array yields false.
	/// </summary>
	public static bool CheckSkillType (SkillType[] types, SkillType type) {
		for (int i = 0; i < types.Length; i++) {
			if (types[i] == type) {
				return true;
			}
		}
		return false;
	}

	public static bool CheckSkillPositiveEffect (List<BaseSkill> skills, Character character) {
		for (int i = 0; i < skills.Count; i++) {

		}
		return false;
	}

    /// <summary>
    /// obj must not be null, because GetType is called whenever the is test fails.
    /// </summary>
    public static bool CheckEntityType<T>(object obj) {
        if(obj is T || obj.GetType().IsSubclassOf(typeof(T))) {
            return true;
        }
        return false;
    }
}
