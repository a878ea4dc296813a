/*
 * Turns its character into a werewolf. It plays a summon sound and a dark aura effect, waits 1.5
 * s, then swaps the character's second mesh, its material and the collider mesh for those of the
 * Werewolf prefab. If the character has a master, it is then promoted to a WerewolfBoss carrying
 * the master's name, stats and skills. A final 1.5 s wait comes before the action finishes.
 */
using UnityEngine;
using System.Collections;

public class TransformationToWerewolfAction : BaseAction
{
	/// <summary>
	/// Materials the swapped renderer had before the werewolf material replaced them.
	/// </summary>
	Material[] mat;
	public TransformationToWerewolfAction( Character source, BaseEntity target = null, params object[] actionParameters ) : base( source, target, actionParameters ){
	}

	public override IEnumerator Coroutine(){

		Global.characterSound.PlayWerewolfSummonSound();
		GameObject emitterItem = (GameObject)GameObject.Instantiate( ResourceManager.GetObject<GameObject>( "CFX3_DarkMagicAura_B_Runic (Black)" ) );
		// The aura sits 0.2 units above the character's movable transform.
		emitterItem.transform.position = new Vector3( sourceCharacter.movable.transform.position.x, sourceCharacter.movable.transform.position.y + 0.2f, sourceCharacter.movable.transform.position.z );

		yield return new WaitForSeconds (1.5f);

		MeshRenderer[] meshes = sourceCharacter.gameObject.transform.GetComponentsInChildren<MeshRenderer>();
		GameObject werewolfPrefab = Resources.Load("Prefabs/CharactersModels/Werewolf") as GameObject;
		Mesh mesh = werewolfPrefab.GetComponent<MeshFilter>().sharedMesh;
		Material material = werewolfPrefab.GetComponent<Renderer>().sharedMaterial;


		MeshFilter[] meshFilter = sourceCharacter.gameObject.transform.GetComponentsInChildren<MeshFilter>();
		// Index 1 is the second MeshFilter and MeshRenderer in hierarchy order, so the character
		// needs at least two. The first one is left unchanged.
		meshFilter[1].mesh = mesh;
		mat = meshes[1].materials;	
		meshes[1].material = material;

			MeshCollider colliders = sourceCharacter.gameObject.transform.GetComponentInChildren<MeshCollider>();
			// The collider gets the same werewolf mesh as the visible model.
			colliders.sharedMesh = mesh;

			Transform chipTransform = sourceCharacter.chip.GetChild(0);
			if (chipTransform.GetComponentInChildren<HighlightingSystem.Highlighter>() != null) {
				// Rebuilds the highlighter's materials after the swap, but only if the chip has a
				// highlighter.
				chipTransform.GetComponentInChildren<HighlightingSystem.Highlighter> ().ReinitMaterials ();
			}
		// The master's behavior must be a WerewolfBoss, because the casts below assume it.
		if (sourceCharacter.behavior.master != null) {
			Character master = sourceCharacter.behavior.master;
			// Clears every slot in the master's minion array that refers to this character.
			for (int i = 0; i < ((WerewolfBoss)master.behavior).minions.Length; i++) {
				if (((WerewolfBoss)master.behavior).minions [i] == sourceCharacter) {
					((WerewolfBoss)master.behavior).minions [i] = null;
				}	
			}
			// Removed from both lists before its behavior is replaced, then added back further
			// down, so each list still holds it once.
			sourceCharacter.room.characters.Remove (sourceCharacter);
			Global.dungeonController.characters.Remove (sourceCharacter);
			sourceCharacter.behavior.master = null;
			sourceCharacter.behavior = new WerewolfBoss (sourceCharacter as Monster);

			sourceCharacter.name = master.name;

			// The promoted character counts toward the defeated total, and both the player's enemy
			// count and the event condition's total go up by one.
			sourceCharacter.countDefeated = true;
			Global.player.overallEnemiesCount++;

			sourceCharacter.room = sourceCharacter.room;
			sourceCharacter.inCombat = true;

			// Copies the master's type, rank and the five attributes, then refreshes the nameplate
			// so it shows the new name and rank.
			sourceCharacter.entityType = master.entityType;
			sourceCharacter.isRevealed = true;
			sourceCharacter.strength = master.strength;
			sourceCharacter.intellect = master.intellect;
			sourceCharacter.agility = master.agility;
			sourceCharacter.endurance = master.endurance;
			sourceCharacter.luck = master.luck;
			sourceCharacter.rank = master.rank;
			sourceCharacter.nameplateController.SetNameplate(sourceCharacter);

			sourceCharacter.room.characters.Add( sourceCharacter );
			((WerewolfBoss)sourceCharacter.behavior).minions = null;

			Global.dungeonController.characters.Add( sourceCharacter );

			Global.dungeonEvent.currentCondition.totalCount++;

			// Copies by index up to the master's skill count, so this character's skills array
			// must be at least that long. Each entry receives the master skill's Clone().
			for (int i = 0; i < master.skills.Length; i++) {
				sourceCharacter.skills[i] = master.skills[i].Clone();
			}

		}
		yield return new WaitForSeconds (1.5f);
		this.sourceCharacter.StopAct ();
		this.status = ActionStatus.Finished;

	}

	public override void ActionLog () {

	}
}
