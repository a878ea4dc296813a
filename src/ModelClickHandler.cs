/*
 * Makes a character model respond to the mouse the way the floor tile beneath it does. A click
 * rounds the model's position to a grid coordinate, finds the first room whose floors contain that
 * coordinate, and caches the tile's FloorScript and, once found, the Character standing on it.
 * Captive prisoners answer with a speech bubble, and other non-player characters with a behavior
 * pass the click on to the floor. Hovering sets the cursor by where the player stands relative to
 * a monster's facing, and enter and exit are forwarded to the cached floor.
 */
using UnityEngine;

public class ModelClickHandler : MonoBehaviour
{
    /// <summary>
    /// Both fields are assigned only in OnMouseDown, so hovering before the first click changes no
    /// cursor and forwards nothing.
    /// </summary>
    Character entity;
    FloorScript floor;

    public void OnMouseDown()
    {
        Vector2 pos;
        Room[] rooms = Global.dungeonController.rooms.ToArray();
        pos = MathHelper.TranslateVector(this.transform.position);
        for (int i = 0; i < rooms.Length; i++)
        {
            NoninteractableEntity floorEntity;
            if (rooms[i].floors.TryGetValue(pos, out floorEntity))
            {
                floor = floorEntity.gameObject.GetComponentInChildren<FloorScript>();               
                break;
            }
        }
        // The Character is looked up once and then kept. The search is repeated here because it
        // also needs floor.entityAbove; a non-Character there leaves entity null, so the next
        // click tries again.
        if(entity == null)
        {
            pos = MathHelper.TranslateVector(this.transform.position);
            rooms = Global.dungeonController.rooms.ToArray();
            for (int i = 0; i < rooms.Length; i++)
            {
                NoninteractableEntity floorEntity;
                if (rooms[i].floors.TryGetValue(pos, out floorEntity))
                {
                    floor = floorEntity.gameObject.GetComponentInChildren<FloorScript>();
                    entity = floor.entityAbove as Character;
                    break;
                }
            }
        }        

        // Only a prisoner not yet captured and with a speech bubble plays the click sound and
        // shows the localized message.
        if (entity != null && entity.behavior is PrisonerBehavior && !entity.characterStatus.Contains(CharacterStatus.Captured) && entity.speechBubble != null)
        {
            Global.uiSound.ButtonClick();
            SpeechBubble.inst.ShowBubble(I2.Loc.ScriptLocalization.Get("GetOutDungeon"), entity.speechBubble.gameObject);
        }

        // Objects whose name contains Player are excluded, so clicking the player model never
        // triggers the floor's click.
        if (entity != null && entity.behavior != null && !(entity.behavior is PrisonerBehavior) && !entity.name.Contains("Player"))
            floor.SimulatOnMouseDown();
    }

    public void OnMouseEnter()
    {
        if (entity != null && entity != null && entity is Monster)
        {
            // The player counts as behind when the direction from player to monster equals the
            // monster's facing. Both melee tests need the nearest occupied cells at most 1.2
            // apart, which admits orthogonal neighbours at distance 1 but not diagonal ones at
            // about 1.41.
            if (MathHelper.GetDirectionEnum(Global.player.gameObject.transform.position, entity.gameObject.transform.position) == entity.faceDirection && Global.player.weaponDamageType == WeaponDamageType.Melee &&
                MathHelper.GetNearestDistance(Global.player.GetCharacterGridCoordinates.ToArray(), entity.GetCharacterGridCoordinates.ToArray()) <= 1.2f)
            {
                CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursorBehind;

            }
            else if (Global.player.weaponDamageType == WeaponDamageType.Melee && MathHelper.GetNearestDistance(Global.player.GetCharacterGridCoordinates.ToArray(), entity.GetCharacterGridCoordinates.ToArray()) <= 1.2f)
            {
                // Approaching at right angles to the monster's facing gives the side cursor;
                // approaching head-on, or any other facing, gives the normal attack cursor.
                switch (entity.faceDirection)
                {
                    case Direction.top:
                        if (MathHelper.GetDirectionEnum(Global.player.gameObject.transform.position, entity.gameObject.transform.position) == Direction.right ||
                            MathHelper.GetDirectionEnum(Global.player.gameObject.transform.position, entity.gameObject.transform.position) == Direction.left)
                            CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursorSide;
                        else
                            CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
                        break;

                    case Direction.left:
                        if (MathHelper.GetDirectionEnum(Global.player.gameObject.transform.position, entity.gameObject.transform.position) == Direction.top ||
                            MathHelper.GetDirectionEnum(Global.player.gameObject.transform.position, entity.gameObject.transform.position) == Direction.bot)
                            CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursorSide;
                        else
                            CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
                        break;

                    case Direction.right:
                        if (MathHelper.GetDirectionEnum(Global.player.gameObject.transform.position, entity.gameObject.transform.position) == Direction.top ||
                            MathHelper.GetDirectionEnum(Global.player.gameObject.transform.position, entity.gameObject.transform.position) == Direction.bot)
                            CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursorSide;
                        else
                            CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
                        break;

                    case Direction.bot:
                        if (MathHelper.GetDirectionEnum(Global.player.gameObject.transform.position, entity.gameObject.transform.position) == Direction.right ||
                            MathHelper.GetDirectionEnum(Global.player.gameObject.transform.position, entity.gameObject.transform.position) == Direction.left)
                            CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursorSide;
                        else
                            CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
                        break;

                    default:
                        CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
                        break;
                }
            }
            else
            {
                // A ranged weapon, or a monster out of melee reach, shows the normal attack
                // cursor.
                CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.attacktCursor;
            }
        }

        if (floor != null)
        {
            floor.OnMouseEnter();
        }
    }

    public void OnMouseExit()
    {
        // The default cursor is restored on every exit.
        CursorHandler.Instance.currentCursorTexture = CursorHandler.Instance.defaultCursor;

        if (floor != null)
        {
            floor.OnMouseExit();
        }
    }


}
