/*
 * Skill action that moves its caster to a free tile next to an exit door. The constructor takes
 * the skill from the action parameters. Coroutine blocks input and scans each room for a fake door
 * that is not an entrance. For such a door, it reveals the room, hides the room's noninteractable
 * meshes and runs a TeleportAction to a random empty tile near the door.
 */
using System;
using UnityEngine;
using System.Collections;

public class TeleportToExitAction : SingleTargetSkillAction
{
	/// <summary>
	/// The first BaseSkill found among the parameters, passed on to TeleportAction; it stays null
	/// if none is given.
	/// </summary>
	BaseSkill currentSkill;
	public TeleportToExitAction( Character source, BaseEntity target = null, params object[] actionParameters ) : base( source, target, actionParameters )
	{
		for (int i = 0; i < actionParameters.Length; i++) {
			if (actionParameters [i] is BaseSkill) {
				currentSkill = actionParameters [i] as BaseSkill;
				break;
			}
		}
	}

	public override IEnumerator Coroutine()
	{
		// Saved before the move so the starting tile can be updated again once the caster has left
		// it.
		Vector3 tempPlayerPos = sourceCharacter.GetTilesUnderCharacter [0].transform.position;
		InputBlocker.inst.blockEnable = true;
		PathController.ChangeCollisionMapTileState( new CollisionElement[]{ new CollisionElement( sourceCharacter.GetTilesUnderCharacter[0].transform.position, false, sourceCharacter.gridSize  )} );

		Room[] rooms = Global.dungeonController.rooms.ToArray();
		for (int i = 0; i < rooms.Length; i++) {
			for (int j = 0; j < rooms [i].interactableEntities.Count; j++) {
				if (rooms [i].interactableEntities [j].entityType == InteractableEntityType.FakeDoor) {
					rooms [i].roomRevealed = true;
					DungeonEnteranceDoor door = rooms[i].interactableEntities[j].gameObject.GetComponentInChildren<DungeonEnteranceDoor> ();
					if (door.enteranceRoom == false) {
						float range = 0.5f;
						FloorScript[] script = null;
						// The search radius doubles until at least one empty tile is found: 0.5,
						// then 1, 2, 4 and so on.
						do {
							script = PathController.GetEmptyTiles (door.gameObject.transform.position, range, false);
							range += range;
						} while (script.Length <= 0);

						rooms [i].CombineMesh ();

						for (int k = 0; k < rooms [i].noninteractableEnties.Count; k++) {
							Renderer[] meshes = rooms [i].noninteractableEnties[k].gameObject.transform.GetComponentsInChildren<MeshRenderer>();

							for (int x = 0; x < meshes.Length; x++) {
								meshes [x].enabled = false;
							}
						}

						MovementArrow.dontDraw = true;
						TeleportAction action = new TeleportAction( sourceCharacter, script[UnityEngine.Random.Range( 0, script.Length )].entity, currentSkill );
						action.Execute();
						// Leaves only this room's entity loop; the outer loop goes on to check the
						// next room.
						break;
					}
				}
			}
		}
		this.sourceCharacter.StopAct ();
		// Marked finished before the one-second wait, so the start-tile update below runs after
		// the action already reports completion.
		this.status = ActionStatus.Finished;

		yield return new WaitForSeconds( 1f );
		PathController.ChangeCollisionMapTileState( new CollisionElement[]{ new CollisionElement( tempPlayerPos, false, sourceCharacter.gridSize  )} );
	}

	public override void ActionLog () {
	}
}
