using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cube of a bone wall. The cube blocks its tile on the collision map for duration turns (the
/// wall also falls when the player enters or leaves combat, which sets duration to 0), then sinks
/// into the floor and frees the tile. When the wall has risen, HitOnCreate hurts the hostile
/// characters right next to it.
/// </summary>
public class BoneWallControler : SkillTileControl
{
    private void Start()
    {
        if (!PathController.GetColisionMapState(tile, 1))
        {
            PathController.ChangeCollisionMapTileState(new CollisionElement(tile, true, 1));
        }
    }

    /// <summary>
    /// Called once, on the last cube raised, for the whole wall: every hostile character with a
    /// cell orthogonally next to any cube of the wall is hit once.
    /// </summary>
    public void HitOnCreate()
    {
        if (damage == null)
        {
            return;
        }

        BoneWallControler[] cubes = transform.parent != null ?
            transform.parent.GetComponentsInChildren<BoneWallControler>() :
            new BoneWallControler[] { this };

        List<Vector2> wall = new List<Vector2>();
        for (int i = 0; i < cubes.Length; i++)
        {
            wall.Add(cubes[i].tile);
        }

        Character[] characters = Global.dungeonController.characters.ToArray();
        for (int i = 0; i < characters.Length; i++)
        {
            if (IsHostile(characters[i]) && characters[i].gameObject != null && NextToWall(characters[i], wall))
            {
                Hit(characters[i]);
            }
        }
    }

    private static bool NextToWall(Character character, List<Vector2> wall)
    {
        List<Vector2> cells = character.GetCharacterGridCoordinates;
        for (int i = 0; i < cells.Count; i++)
        {
            for (int j = 0; j < wall.Count; j++)
            {
                if (Vector2.Distance(cells[i], wall[j]) <= 1f)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The cube only blocks its tile.
    /// </summary>
    protected override void OnEnter(Character character)
    {
    }

    /// <summary>
    /// Frees the cell unless a character's footprint covers it.
    /// </summary>
    protected override void ReleaseTile()
    {
        base.ReleaseTile();

        List<Character> characters = Global.dungeonController.characters;
        for (int i = 0; i < characters.Count; i++)
        {
            if (characters[i].gameObject != null && characters[i].GetCharacterGridCoordinates.Contains(tile))
            {
                return;
            }
        }

        PathController.ChangeCollisionMapTileState(new CollisionElement(tile, false, 1));
    }

    /// <summary>
    /// Sinks one unit, faster at higher game speed, then goes.
    /// </summary>
    protected override void RemoveObject()
    {
        LeanTween.move(gameObject, transform.position + new Vector3(0, -1f, 0), 0.2f / (int)Global.gameSpeed).setOnComplete(() => Destroy(gameObject));
    }
}
