/*
 * Dashes the caster in a straight line toward the target and stops before the first wall, blocking
 * entity or character. A character hit this way takes damage and is knocked onto a random empty
 * neighbouring tile. Coroutine first works out sourceEndPosition, targetPosition and targetEntity
 * from sorted ray hits, and marks the destination in the collision map. It then tweens the
 * caster's movable child. After the tween it sets the real transforms and collision entries for
 * caster and target and resets the child offsets. The direction fixed in the constructor also
 * drives the rotation property.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChargeAction : BaseAttackAction
{
    private Vector3 sourceEndPosition;
    private Vector3 oldPosition;
    private Vector3 oldTargetPosition;	
	private GameObject targetchip;
	private Direction direction;
	private Vector3 knockDir;
	private Vector3 knockbackPosition;
	private Vector3 _rotation;

	/// <summary>
	/// rotation is computed on first read as a 20-degree tilt about z for left and right, or about
	/// x for top and bottom. A zero vector counts as not yet computed, so any other direction keeps
	/// returning zero.
	/// </summary>
	public Vector3 rotation
	{
		get
		{
			if(_rotation == Vector3.zero)
			{
				if(direction == Direction.left)
				{
					_rotation = new Vector3(0, 0, 20);
				}
				else if(direction == Direction.right)
				{
					_rotation = new Vector3(0, 0, -20);
				}
				else if(direction == Direction.top)
				{
					_rotation = new Vector3(20, 0, 0);
				}
				else if(direction == Direction.bot)
				{
					_rotation = new Vector3(-20, 0, 0);
				}
			}

			return _rotation;
		}
	}

	/// <summary>
	/// animationTime is 0.2 divided by game speed. The facing direction is fixed here from caster
	/// and target.
	/// </summary>
	public ChargeAction(Character source = null, BaseEntity target = null, params object[] actionParameters)
		: base(source, target, actionParameters)
	{
		animationTime = 0.2f / (int)Global.gameSpeed;


	    direction = MathHelper.GetDirectionEnum(sourceCharacter, target);
	}

	public override IEnumerator Coroutine()
    {

        Global.characterSound.PlayChargeSound();

        knockbackPosition = targetEntity.position;
    
        
		int directionX = 0;
		int directionZ = 0;

		// directionX and directionZ are used below as a one-tile step along each axis.
		GetDirection(out directionX, out directionZ);
     
       


        oldPosition = sourceCharacter.position;
        Vector3 rayOrigin = sourceCharacter.gameObject.transform.position;
        Vector3 rayDirection = new Vector3(directionX, 0, directionZ);
        // RaycastAll reaches 20 units and returns hits in no set order, so they are sorted by
        // distance from the caster.
        List<RaycastHit> hitColliders = new List<RaycastHit>(Physics.RaycastAll(rayOrigin, rayDirection.normalized, 20));
        
        hitColliders.Sort((x, y) => (Vector3.Distance(sourceCharacter.position, x.transform.position).CompareTo(Vector3.Distance(sourceCharacter.position, y.transform.position))));
        
        for (int i = 0; i < hitColliders.Count; i++)
        {

            RaycastHit temp = hitColliders[i];
            FloorScript script = temp.collider.gameObject.GetComponentInChildren<FloorScript>();


            Vector2 temp1 = Vector2.zero;
            bool wall = false;
            if (script != null)
            {


                // temp1 is the absolute x,z of the tile one step beyond this one, matching how the
                // room wall dictionaries are keyed. An empty tile with a wall after it becomes the
                // stop tile. entityAbove is null in this branch, so targetEntity becomes null.
                temp1 = new Vector2(Mathf.Abs(script.gameObject.transform.position.x + directionX), Mathf.Abs(script.gameObject.transform.position.z + directionZ));
          


                for (int g = 0; g < Global.dungeonController.rooms.Count; g++)
                {


                    if (script.entityAbove == null)
                    {
                        if (Global.dungeonController.rooms[g].walls.ContainsKey(temp1))
                        {
                            sourceEndPosition = targetPosition = script.gameObject.transform.position;
                            targetEntity = script.entityAbove != null && script.entityAbove is Character ? script.entityAbove : null;
                            wall = true;
                            break;
                        }
                    }

                }

            }
            if (wall)
                break;

             // A tile blocks the charge when it holds something other than the caster or a spider
             // web, and that thing is not an open door.
             if (script != null && script.entityAbove != null && script.entityAbove != sourceCharacter && !(script.entityAbove is SpiderWeb))
             {
                if (!(script.entityAbove is SimpleDoor) || (script.entityAbove is SimpleDoor && !(((SimpleDoor)script.entityAbove).doorState)))
                {
                    if (script.entityAbove != null)
                    {
                        // For a single-size non-character the caster stops one tile before it. For
                        // a character or size-2 entity, its tile nearest the caster is found and
                        // the caster stops one step before that.
                        if (script.entityAbove.gridSize != 2 && !(script.entityAbove is Character))
                        {
                            sourceEndPosition = targetPosition = script.gameObject.transform.position - new Vector3(directionX, 0, directionZ);
                            targetEntity = script.entityAbove;
                            
                        }
                        else
                        {
                            GameObject[] tiles = (script.entityAbove as Character).GetTilesUnderCharacter;
                            System.Array.Sort(tiles, (x, y) => (Vector3.Distance(x.transform.position, sourceCharacter.position).CompareTo(Vector3.Distance(y.transform.position, sourceCharacter.position))));
                            sourceEndPosition = targetPosition = tiles[0].transform.position - new Vector3(directionX, 0, directionZ);
                            targetEntity = script.entityAbove;
                            

                            Vector2 tempVector = new Vector2(Mathf.Abs(targetPosition.x), Mathf.Abs(targetPosition.z));
                            for (int g = 0; g < Global.dungeonController.rooms.Count; g++)
                            {
                                if (Global.dungeonController.rooms[g].walls.ContainsKey(tempVector))
                                {
                                    wall = true;
                                    break;
                                }
                            }
                            // If the stop tile is a wall or already occupied, the caster stays
                            // where it is but still targets the character.
                            if (wall || PathController.GetColisionMapState(targetPosition, 1))
                            {
                                targetPosition = sourceEndPosition = sourceCharacter.gameObject.transform.position; 
                                targetEntity = script.entityAbove != null && script.entityAbove is Character ? script.entityAbove : null;

                            }


                            if (wall)
                                break;


                        }




                    }
                    else
                    {
                        targetPosition = sourceEndPosition = script.gameObject.transform.position;
                        targetEntity = null;
                    }



                    // Vector3.zero counts as not set, so the first position found ends the scan.
                    if (targetPosition != Vector3.zero)
                        break;
                }
            }


        }

        // If nothing stopped the charge, the farthest floor tile hit becomes the destination,
        // scanning backward through the sorted list.
        if (sourceEndPosition == Vector3.zero)
        {
            for (int i = hitColliders.Count; i > 0; i--)
            {
                FloorScript script = hitColliders[i - 1].collider.gameObject.GetComponentInChildren<FloorScript>();
                if (script != null)
                {
                    sourceEndPosition = targetPosition = script.gameObject.transform.position;
                    break;
                }

            }

        }
        // The destination is reserved before any movement so other actions treat it as taken
        // during the tween.
        PathController.ChangeCollisionMapTileState(new CollisionElement(sourceEndPosition, true, sourceCharacter.gridSize));

        // The camera is reparented to movable so it follows the tweened child.
        GameObject camera = sourceCharacter.GetChildInGameobject("Camera");
        if (camera != null)
            camera.transform.parent = sourceCharacter.movable.transform;

        
        if (targetEntity is Character)
        	targetchip = targetEntity.GetChildInGameobject("chip");

		GameObject chip = sourceCharacter.GetChildInGameobject("chip");


		LeanTween.move(sourceCharacter.movable, targetPosition, animationTime);
		
		// This runs whenever combat is on, and out of combat only when the player is the one
		// charging.
		if ((!Global.player.inCombat && sourceCharacter == Global.player) || Global.player.inCombat)
		{
			Global.player.CheckMovementActions();
		}

		yield return new WaitForSeconds(animationTime * 0.9f);



		GameObject effect = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("CFX_SmokePuffsAlt"));
		effect.transform.SetParent(sourceCharacter.gameObject.transform);
		effect.transform.localPosition = Vector3.zero;
        // Prisoners take no damage. A hit character is knocked to a random empty tile within 1, or
        // stays put if there is none. Only targets whose size is not 2 are tweened.
        if (targetEntity is Character && !((targetEntity as Character).behavior is PrisonerBehavior))
        {

            ((Character)targetEntity).AddDamage(damageData);
            oldTargetPosition = targetEntity.position;

            FloorScript[] emptyTiles = PathController.GetEmptyTiles(targetEntity.position, 1, true);
            knockbackPosition = emptyTiles == null || emptyTiles.Length == 0 ? targetEntity.position : emptyTiles[Random.Range(0, emptyTiles.Length)].entity.position;

            if (targetEntity.gridSize != 2)
            {
                LTDescr desc = LeanTween.move(targetEntity.gameObject, knockbackPosition, animationTime);
                desc.onComplete = () => ((Character)targetEntity).faceDirection = MathHelper.GetDirectionEnum(targetEntity, sourceCharacter);
            }

            CombatLog.inst.AddText(UseOffensiveSkill(sourceCharacter, targetEntity, damageData));
			yield return new WaitForSeconds(animationTime);
        }
        else
        {
            CombatLog.inst.AddText(TargetlessSkillLog());
            
        }

        // The caster's old tiles are freed and the end tiles marked, and the transform snaps to
        // the end. Chip and movable local offsets are zeroed because the tween moved the child,
        // not the root.
        PathController.ChangeCollisionMapTileState(new CollisionElement(oldPosition, false, sourceCharacter.gridSize));
        PathController.ChangeCollisionMapTileState(new CollisionElement(sourceEndPosition, true, sourceCharacter.gridSize));
		sourceCharacter.gameObject.transform.position = sourceEndPosition;
		chip.transform.localPosition = Vector3.zero;
        // The knocked-back target is moved the same way: its old tiles are freed, its knockback
        // tiles marked and its chip offset reset.
        if (targetEntity != null && targetEntity is Character && targetEntity.gridSize != 2 && !((targetEntity as Character).behavior is PrisonerBehavior))
        {
            PathController.ChangeCollisionMapTileState(new CollisionElement(oldTargetPosition, false, ((Character)targetEntity).gridSize));
            targetEntity.gameObject.transform.position = knockbackPosition;
            PathController.ChangeCollisionMapTileState(new CollisionElement(knockbackPosition, true, ((Character)targetEntity).gridSize));
            targetchip.transform.localPosition = Vector3.zero;
            ((Character)targetEntity).faceDirection = MathHelper.GetDirectionEnum(sourceCharacter, targetEntity); 
        }
        

		
		
        sourceCharacter.movable.transform.localPosition = Vector3.zero;



        yield return new WaitForSeconds(0.1f);


		// The caster faces the target's old position when there is a target, and otherwise faces
		// along the line it charged.
		if (targetEntity != null)
		{
		    sourceCharacter.faceDirection = MathHelper.GetDirectionEnum(sourceCharacter.position, oldTargetPosition);

		}
		else
		{
		    sourceCharacter.faceDirection = MathHelper.GetDirectionEnum(oldPosition, sourceEndPosition);
        }

        status = ActionStatus.Finished;
    }

    public override void ActionLog()
    {
    }
}
