/*
 * Moves a character to a target position while keeping the collision map in step. When the
 * character is visible and not stunned, the root transform jumps to the target at once while the
 * movable model is tweened across with a small chip hop, so game logic sees the new position
 * immediately. The old tiles are freed after the animation, and the target tiles are marked
 * occupied again. When the character is unseen, the move is an instant teleport with no animation.
 * The tile is also left free if the character is dead or dying.
 */
using UnityEngine;

public class MoveAction : BaseAction
{
    /// <summary>
    /// Recorded at the start of an animated move so the old tiles can still be freed after the root
    /// transform has moved.
    /// </summary>
    private Vector2 sourceLocation;

    Vector3 movablePosition = Vector3.zero;

    public MoveAction(Character source, BaseEntity target = null, params object[] actionParameters)
        : base(source, target, actionParameters)
    {
        // Scales a 0.2-second move by the integer game speed: for example, speed 2 gives 0.1
        // seconds. The chip hop and the later wait use the same value.
        animationTime = 0.2f / (int)Global.gameSpeed;
        movablePosition = sourceCharacter.movable.transform.localPosition;

        // actionParameters[0] must be a boxed Vector3; any other type fails the unboxing cast, and
        // an empty array fails the index.
        targetPosition = (Vector3)actionParameters[0];
    }

    public override System.Collections.IEnumerator Coroutine()
    {
        // The animated path needs all three conditions: the character is seen, it is not already
        // at the target, and it is not stunned. Any other case goes to the else branch.
        if (sourceCharacter.isBeingSeen && sourceCharacter.position != targetPosition && !sourceCharacter.characterStatus.Contains(CharacterStatus.Stun))
        {            
            sourceLocation = sourceCharacter.location;

            // A child "Camera" is reparented to the movable model so it follows the tweened model
            // instead of jumping with the root transform.
            var camera = sourceCharacter.GetChildInGameobject("Camera") ;
            if (camera != null)
            {
                camera.transform.parent = sourceCharacter.movable.transform;
            }

            PathController.ChangeCollisionMapTileState(new CollisionElement(sourceCharacter, false));

            var chip = sourceCharacter.GetChildInGameobject("chip");

            Vector3 startPosition = sourceCharacter.gameObject.transform.position;

            // The root jumps to the target, but the movable is put back at its old world position.
            // The tween below then slides it to its original local offset, so the model visibly
            // travels from the old tile to the new one.
            var movableLocalPosition = sourceCharacter.movable.transform.localPosition;
            var movableWorldPosition = sourceCharacter.movable.transform.position;
            sourceCharacter.gameObject.transform.position = targetPosition;
            sourceCharacter.movable.transform.position = movableWorldPosition;
            PathController.ChangeCollisionMapTileState(new CollisionElement(targetPosition, true, sourceCharacter.gridSize));
            // An "Angry snail" in combat leaves poison behind. The code finds the room entity
            // whose x and z match the start position (y is ignored), clones the "Poison Trail"
            // skill and creates its act on that tile. It then executes the character's last queued
            // action as a PoisonTrailAction. Only the first matching tile is used.
            if (sourceCharacter.name == "Angry snail" && sourceCharacter.inCombat)
            {
                for (int i = 0; i < sourceCharacter.room.noninteractableEnties.Count; i++)
                {
                    if (sourceCharacter.room.noninteractableEnties[i].position.x == startPosition.x && sourceCharacter.room.noninteractableEnties[i].position.z == startPosition.z)
                    {
                        BaseSkill skill = SkillBook.inst.defaultSkills["Poison Trail"].Clone();
                        skill.CreateAct(sourceCharacter, sourceCharacter.room.noninteractableEnties[i]);
                        PoisonTrailAction action = sourceCharacter.GetAction(sourceCharacter.GetActionCount - 1) as PoisonTrailAction;
                        action.Execute();
                        break;
                    }
                }

            }

            LeanTween.moveLocal(sourceCharacter.movable, movableLocalPosition, animationTime);

            // When the player is in combat with exactly one queued action and a side has been
            // picked in the direction controller, the player faces that side. The pick is then
            // reset to none, so it applies to one move only. Every other move faces along the line
            // from the start to the target.
            if (sourceCharacter == Global.player &&
                Global.player.inCombat && Global.player.GetActionCount == 1 &&
                Global.dungeonController.combatDirectionController.selectedSide != CombatDirectionController.Sides.none)
            {
                switch (Global.dungeonController.combatDirectionController.selectedSide)
                {
                    case CombatDirectionController.Sides.left:
                        sourceCharacter.faceDirection = Direction.left;
                        Global.dungeonController.combatDirectionController.selectedSide = CombatDirectionController.Sides.none;
                        break;
                    case CombatDirectionController.Sides.right:
                        sourceCharacter.faceDirection = Direction.right;
                        Global.dungeonController.combatDirectionController.selectedSide = CombatDirectionController.Sides.none;
                        break;
                    case CombatDirectionController.Sides.top:
                        sourceCharacter.faceDirection = Direction.top;
                        Global.dungeonController.combatDirectionController.selectedSide = CombatDirectionController.Sides.none;
                        break;
                    case CombatDirectionController.Sides.bot:
                        sourceCharacter.faceDirection = Direction.bot;
                        Global.dungeonController.combatDirectionController.selectedSide = CombatDirectionController.Sides.none;
                        break;
                }
            }
            else 
            { 
                sourceCharacter.faceDirection = MathHelper.GetDirectionEnum(startPosition, targetPosition, 1); 
            }

            // The chip rises to local y 0.3 over half the animation time, and the completion
            // callback brings it back to 0 over the other half.
            LTDescr descr = LeanTween.moveLocalY(chip, 0.3f, animationTime / 2).setEase(LeanTweenType.animationCurve);
            descr.onComplete = delegate
            {
               LeanTween.moveLocalY(chip, 0f, animationTime / 2).setEase(LeanTweenType.animationCurve);
            };

            // Waits 0.01 seconds past the animation time so both tweens have ended before the
            // model is snapped into place.
            yield return new WaitForSeconds(animationTime + 0.01f);
            Global.characterSound.PlayMoveSound(); 

            // Characters with gridSize above 1 keep their recorded local offset, while single-tile
            // characters are snapped to a zero offset.
            sourceCharacter.movable.transform.localPosition = sourceCharacter.gridSize > 1 ? movableLocalPosition : Vector3.zero;

            // The old tiles are freed only if they are still marked occupied.
            if (PathController.GetColisionMapState(sourceLocation, sourceCharacter.gridSize) == true)
            {
                PathController.ChangeCollisionMapTileState(new CollisionElement(sourceLocation, false, sourceCharacter.gridSize));
            }

            // This condition is true whenever the player is in combat, or when the player itself
            // moves outside combat.
            if ((!Global.player.inCombat && sourceCharacter == Global.player) || Global.player.inCombat)
            {
                Global.player.CheckMovementActions();
            }        

            // The target is marked occupied again after the old tiles are freed. For a character
            // larger than one tile, the old and new areas overlap, so the clearing above may have
            // wiped shared target tiles.
            PathController.ChangeCollisionMapTileState(new CollisionElement(targetPosition, true, sourceCharacter.gridSize));

            // A dead character, or one whose last queued action is a DyingAction, must not block
            // the tile it reached, so the target is freed again.
            if (sourceCharacter.health.current <= 0 || (sourceCharacter.GetActionCount > 0 &&
                    (sourceCharacter.GetAction(sourceCharacter.GetActionCount - 1) != null && 
                     sourceCharacter.GetAction(sourceCharacter.GetActionCount - 1) is DyingAction)))
            {
                Debug.Log("walking dead");
                PathController.ChangeCollisionMapTileState(new CollisionElement(targetPosition, false, sourceCharacter.gridSize));
            }

            status = ActionStatus.Finished;
        }
        else
        {
            // An unseen, non-stunned character, or one already at the target, is teleported: its
            // current tiles are freed, the target is occupied and the root moves. A stunned
            // character finishes without moving.
            if (!sourceCharacter.characterStatus.Contains(CharacterStatus.Stun))
            {
                PathController.ChangeCollisionMapTileState(new CollisionElement(sourceCharacter.gameObject.transform.position, false, sourceCharacter.gridSize));
                PathController.ChangeCollisionMapTileState(new CollisionElement(targetPosition, true, sourceCharacter.gridSize));
                
                sourceCharacter.gameObject.transform.position = targetPosition;

                if (sourceCharacter.health.current <= 0 || (sourceCharacter.GetActionCount > 0 && 
                        (sourceCharacter.GetAction(sourceCharacter.GetActionCount - 1) != null && 
                         sourceCharacter.GetAction(sourceCharacter.GetActionCount - 1) is DyingAction)))
                {
                    Debug.Log("walking dead");
                    // After the teleport, the current position equals the target, so both calls
                    // clear the same area.
                    PathController.ChangeCollisionMapTileState(new CollisionElement(sourceCharacter.gameObject.transform.position, false, sourceCharacter.gridSize));
                    PathController.ChangeCollisionMapTileState(new CollisionElement(targetPosition, false, sourceCharacter.gridSize));
                }

                    status = ActionStatus.Finished;
            }
            else
            {
                status = ActionStatus.Finished;
            }
        }
    }

    public override void ActionLog()
    {
    }
}
