/*
 * Picks a random free floor tile and moves the target character there with a sink and rise
 * animation. The tile comes from the caster's room, or, when the caster is in a corridor, from a
 * nearby Room found by searching growing boxes. Coroutine first sets skillTile through
 * TilePreValidation and CreateZoneForSkill. It then inverts the target's collision cells, spawns
 * two effects, applies damage and logs, and runs two chained tweens. After landing, the collision
 * state is inverted again at the new position. Targets with grid size 1 draw from roomTiles and
 * 2x2 targets draw from roomTilesFor2x2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


public class TeleportEnemyAction : SingleTargetSkillAction
{
    /// <summary>
    /// Candidate tiles for targets with grid size below 2, tested free at size 1.
    /// </summary>
    private List<NoninteractableEntity> roomTiles = new List<NoninteractableEntity>();
    /// <summary>
    /// Candidate tiles for targets with grid size 2, tested free at size 2.
    /// </summary>
    private List<NoninteractableEntity> roomTilesFor2x2 = new List<NoninteractableEntity>();
    private GameObject effect;
    /// <summary>
    /// Destination world position chosen by CreateZoneForSkill. It is the target's own position
    /// when no candidate exists.
    /// </summary>
    private Vector3 skillTile;
    /// <summary>
    /// Room ID found by TilePreValidation. Passing 0 to CreateZoneForSkill selects the caster's own
    /// room instead.
    /// </summary>
    private int nearRoomID;
    private GameObject firstEffectPart;
    private GameObject secondEffectPart;

    public TeleportEnemyAction(Character source = default(Character), BaseEntity target = null, params object[] actionParameters) : base(source, target, actionParameters)
    {

    }

    public override IEnumerator Coroutine()
    {      
        Global.characterSound.PlayTeleportEnemySound();
        float animTime = 0.5f;
        // In a corridor the tile search uses the nearby Room; anywhere else it uses the caster's
        // room.
        if (sourceCharacter.room.roomType == RoomType.Coridor)
        {
            TilePreValidation(sourceCharacter);
            CreateZoneForSkill(sourceCharacter, nearRoomID);
        }
        else
        {
            CreateZoneForSkill(sourceCharacter, 0);
        }
        // Sets the target's current cells to the opposite of the state read there, before the
        // target moves away.
        PathController.ChangeCollisionMapTileState(new CollisionElement(targetCharacter.TranslateVector(), !PathController.GetColisionMapState(targetCharacter.TranslateVector(), targetCharacter.gridSize), targetCharacter.gridSize));
        // The first call fills firstEffectPart at the target and the second fills secondEffectPart
        // at the destination.
        CreateTeleport(targetCharacter.chip.transform.position);
        CreateTeleport(skillTile);
        // Damage and the log entry are applied before the animation starts.
        AddDamage(damageData);
        CombatLog.inst.AddText(OffensiveSkillLog(null));
        yield return new WaitForSeconds(0.3f);

        // The target sinks to y = -1.5 over 0.5 s, is snapped to skillTile's x and z, then rises
        // back to y = 0. Status is set only in the last callback.
        LeanTween.moveY(targetCharacter.gameObject, -1.5f, animTime).setEase(LeanTweenType.easeInOutSine).setOnComplete(
            () => {
                targetCharacter.gameObject.transform.position = new Vector3(skillTile.x, targetCharacter.gameObject.transform.position.y, skillTile.z);
                LeanTween.moveY(targetCharacter.gameObject, 0, animTime).setEase(LeanTweenType.easeInOutSine).setOnComplete(
                    () => {
                        Object.Destroy(firstEffectPart);
                        Object.Destroy(secondEffectPart);
                        // Inverts the collision state again, this time read and written at the
                        // landing position.
                        PathController.ChangeCollisionMapTileState(new CollisionElement(targetCharacter.TranslateVector(), !PathController.GetColisionMapState(targetCharacter.TranslateVector(), targetCharacter.gridSize), targetCharacter.gridSize));
                        sourceCharacter.StopAct();
                        status = ActionStatus.Finished;
                    });
                }
            );
    }

    /// <summary>
    /// Searches an axis-aligned box centred on the character, with half-extent 1, then 2, then 3
    /// and so on, until some Floor collider belongs to a Room. nearRoomID ends as the ID of the
    /// last such floor seen in that pass.
    /// </summary>
    private void TilePreValidation(Character player)
    {
        bool needsValidation=false;
        int shperesize=1;
        do
        {
            Collider[] pointsCollider = Physics.OverlapBox(new Vector3(player.gameObject.transform.position.x, player.gameObject.transform.position.y, player.gameObject.transform.position.z), new Vector3(shperesize, shperesize, shperesize));
            for (int i = 0; i < pointsCollider.Length; i++)
            {
                if (pointsCollider[i].name.Contains("Floor"))
                {
                    // The room is read through the collider's FloorScript entityId.
                    if (pointsCollider[i].GetComponent<FloorScript>().entityId.room.roomType == RoomType.Room)
                    {
                        needsValidation = true;
                        nearRoomID = pointsCollider[i].GetComponent<FloorScript>().entityId.room.roomID;
                    }
                }
            }
            shperesize++;
        }
        while (!needsValidation);
    }

    /// <summary>
    /// ID 0 selects the caster's own room. Any other value selects the dungeon room with that
    /// roomID. A random tile from the list that matches the target's grid size then becomes
    /// skillTile.
    /// </summary>
    private void CreateZoneForSkill(Character player, int ID)
    {
        if (ID == 0)
        {
            // Only Floor and DrainFloor entities whose cell is free in the collision map count.
            // Each one is tested at size 1 and at size 2, but only the list that matches the
            // target's grid size is filled.
            for (int m = 0; m < player.room.noninteractableEnties.Count; m++)
            {
                if (player.room.noninteractableEnties[m].type.EqualsOne(NonInteractableEntityType.Floor, NonInteractableEntityType.DrainFloor))
                {
                    if (!PathController.GetColisionMapState(new Vector3(player.room.noninteractableEnties[m].gameObject.transform.position.x, 0, player.room.noninteractableEnties[m].gameObject.transform.position.z), 1))
                    {
                        if (targetCharacter.gridSize < 2)
                        {
                            roomTiles.Add(player.room.noninteractableEnties[m]);
                        }
                    }
                }
                if (player.room.noninteractableEnties[m].type.EqualsOne(NonInteractableEntityType.Floor, NonInteractableEntityType.DrainFloor))
                {
                    if (!PathController.GetColisionMapState(new Vector3(player.room.noninteractableEnties[m].gameObject.transform.position.x, 0, player.room.noninteractableEnties[m].gameObject.transform.position.z), 2))
                    {
                        if (targetCharacter.gridSize == 2)
                        {
                            roomTilesFor2x2.Add(player.room.noninteractableEnties[m]);
                        }
                    }
                }
            }
            // Drops from roomTiles each tile whose position equals that of a collider inside a box
            // of half-extent 1 around the caster. roomTilesFor2x2 is not filtered here.
            Collider[] pointsCollider = Physics.OverlapBox(new Vector3(player.gameObject.transform.position.x, player.gameObject.transform.position.y, player.gameObject.transform.position.z), new Vector3(1, 1, 1));
            for (int i = 0; i < roomTiles.Count; i++)
            {
                for (int j = 0; j < pointsCollider.Length; j++)
                {
                    if (roomTiles[i]!=null)
                    {

                        if (roomTiles[i].gameObject.transform.position == pointsCollider[j].transform.position)
                        {
                            roomTiles.RemoveAt(i);
                            i = 0;
                        }
                    }
                }
            }
        }
        else
        {
            Room needRoom=null;
            // The first room with a matching roomID is used.
            for (int k = 0; k < Global.dungeonController.rooms.Count; k++)
            {
                if (Global.dungeonController.rooms[k].roomID == ID)
                {
                    needRoom = Global.dungeonController.rooms[k];
                    break;
                }
            }
            // Uses the same filtering as the own-room case, and additionally excludes the tile at
            // the target's location.
            for (int m = 0; m < needRoom.noninteractableEnties.Count; m++)
            {
                if (needRoom.noninteractableEnties[m].type.EqualsOne(NonInteractableEntityType.Floor, NonInteractableEntityType.DrainFloor))
                {
                    if (!PathController.GetColisionMapState(new Vector3(needRoom.noninteractableEnties[m].gameObject.transform.position.x, 0, needRoom.noninteractableEnties[m].gameObject.transform.position.z),1))
                    {
                        // The tile the target stands on is excluded. 1x1 targets check cells
                        // at grid size 1, 2x2 targets at grid size 2.
                        if (needRoom.noninteractableEnties[m].location != targetCharacter.location)
                        {
                            if (targetCharacter.gridSize < 2)
                            {
                                roomTiles.Add(needRoom.noninteractableEnties[m]);
                            }
                        }
                    }
                }
                if (needRoom.noninteractableEnties[m].type.EqualsOne(NonInteractableEntityType.Floor, NonInteractableEntityType.DrainFloor))
                {
                    if (!PathController.GetColisionMapState(new Vector3(needRoom.noninteractableEnties[m].gameObject.transform.position.x, 0, needRoom.noninteractableEnties[m].gameObject.transform.position.z), 2))
                    {
                        if (needRoom.noninteractableEnties[m].location != targetCharacter.location)
                        {
                            if (targetCharacter.gridSize == 2)
                            {
                                roomTilesFor2x2.Add(needRoom.noninteractableEnties[m]);
                            }
                        }
                    }
                }
            }

        }
        if (targetCharacter.gridSize < 2)
        {
            // Random.Range with ints excludes the upper bound. With an empty roomTiles the target
            // stays where it is.
            if (roomTiles.Count > 0)
            {
                int randomIndex = Random.Range(0, roomTiles.Count);
                skillTile = roomTiles[randomIndex].gameObject.transform.position;
            }
            else
            {
                skillTile = targetCharacter.position;
            }
        }
        else
        {
            // 2x2 targets use roomTilesFor2x2, and likewise stay in place when that list is empty.
            if (roomTilesFor2x2.Count > 0)
            {
                int randomIndex = Random.Range(0, roomTilesFor2x2.Count);
                skillTile = roomTilesFor2x2[randomIndex].gameObject.transform.position;
            }
            else
            {
                skillTile = targetCharacter.position;
            }
        }
    }

    /// <summary>
    /// Spawns a teleport effect under the level geometry at the given x and z, at height 0.1. It
    /// fills firstEffectPart first and secondEffectPart on later calls.
    /// </summary>
    private void CreateTeleport(Vector3 coor)
    {
        GameObject emitterItem = Object.Instantiate(ResourceManager.GetObject<GameObject>("TeleportEnemyEffect"));
        emitterItem.transform.parent = Global.levelGeometry.transform;
        emitterItem.transform.position = new Vector3(coor.x, 0.1f, coor.z);
        if (firstEffectPart == null)
        {
            firstEffectPart = emitterItem;
        }
        else
        {
            secondEffectPart = emitterItem;
        }
    }

    /// <summary>
    /// Left empty because Coroutine logs through OffensiveSkillLog.
    /// </summary>
    public override void ActionLog()
    {
        
    }
}
