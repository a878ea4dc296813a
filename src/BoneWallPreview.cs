/*
 * Shows a bone wall placement preview: tinted wall cubes appear on free floor tiles on both sides
 * of the target tile. The player's position decides which axis the walls run along. Max level
 * fills two tiles per side instead of one. PreviewObject spawns the cubes, collects their
 * renderers and this object's own renderers into one list, and saves each original colour in
 * startColor at the same index. DeletePreview restores the colours by that index and destroys the
 * cubes, so PreviewObject must run before DeletePreview.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class BoneWallPreview : SkillPreview
{
    /// <summary>
    /// Wall cubes spawned for the current preview; DeletePreview destroys them.
    /// </summary>
    List<GameObject> walls = new List<GameObject>();
    /// <summary>
    /// Renderers that get tinted, kept index-aligned with startColor so DeletePreview can restore
    /// each colour.
    /// </summary>
    List<MeshRenderer> list = new List<MeshRenderer>();
    /// <summary>
    /// Reused buffer for the colliders found by CheckFloor.
    /// </summary>
    Collider[] hit;
    FloorScript tempFloor;
    /// <summary>
    /// Resource name used to load the wall cube prefab.
    /// </summary>
    string itemName = "BoneWallCube";

    public override void PreviewObject(bool value, FloorScript floor, BaseSkill skill = null)
    {
        // A character standing on the target tile means no preview at all: no cubes, and no tint
        // on this object.
        if(floor.entityAbove is Character)
        {
            return;
        }

        walls.Clear();

        // skill is only read when value is true, so a false preview can pass a null skill.
        if (value && !skill.maxLevel)
        {
            Vector3 wallPos = floor.entity.position;

            // Same x as the player means the player lines up along z, so the walls spread along x,
            // across that line; otherwise they spread along z.
            if (Global.player.location.x == floor.entity.location.x)
            {
                // Non-max level tries one tile each side: from x = 5 the walls go to 4, then 4 + 2
                // = 6.
                wallPos.x -= 1;
                if (CheckFloor(wallPos))
                {
                    walls.Add(Instantiate(ResourceManager.GetObject<GameObject>(itemName)));
                    walls[walls.Count - 1].transform.position = wallPos;
                }
                wallPos.x += 2;
                if (CheckFloor(wallPos))
                {
                    walls.Add(Instantiate(ResourceManager.GetObject<GameObject>(itemName)));
                    walls[walls.Count - 1].transform.position = wallPos;
                }
            }
            else
            {
                wallPos.z -= 1;
                if (CheckFloor(wallPos))
                {
                    walls.Add(Instantiate(ResourceManager.GetObject<GameObject>(itemName)));
                    walls[walls.Count - 1].transform.position = wallPos;
                }
                wallPos.z += 2;
                if (CheckFloor(wallPos))
                {
                    walls.Add(Instantiate(ResourceManager.GetObject<GameObject>(itemName)));
                    walls[walls.Count - 1].transform.position = wallPos;
                }
            }

            for (int i = 0; i < walls.Count; i++)
            {
                list.AddRange(walls[i].GetComponentsInChildren<MeshRenderer>());
            }
        }
        else if (value && skill.maxLevel)
        {
            Vector3 wallPos = floor.entity.position;
            
            if (Global.player.location.x == floor.entity.location.x)
            {
                // Max level tries two tiles each side, stepping -2, +1, +2, +1: from x = 5 the
                // walls go to 3, 4, 6 and 7, skipping the target tile.
                wallPos.x -= 2;
                if (CheckFloor(wallPos))
                {
                    walls.Add(Instantiate(ResourceManager.GetObject<GameObject>(itemName)));
                    walls[walls.Count - 1].transform.position = wallPos;
                }
                wallPos.x += 1;
                if (CheckFloor(wallPos))
                {
                    walls.Add(Instantiate(ResourceManager.GetObject<GameObject>(itemName)));
                    walls[walls.Count - 1].transform.position = wallPos;
                }
                wallPos.x += 2;
                if (CheckFloor(wallPos))
                {
                    walls.Add(Instantiate(ResourceManager.GetObject<GameObject>(itemName)));
                    walls[walls.Count - 1].transform.position = wallPos;
                }
                wallPos.x += 1;
                if (CheckFloor(wallPos))
                {
                    walls.Add(Instantiate(ResourceManager.GetObject<GameObject>(itemName)));
                    walls[walls.Count - 1].transform.position = wallPos;
                }
            }
            else
            {
                wallPos.z -= 2;
                if (CheckFloor(wallPos))
                {
                    walls.Add(Instantiate(ResourceManager.GetObject<GameObject>(itemName)));
                    walls[walls.Count - 1].transform.position = wallPos;
                }
                wallPos.z += 1;
                if (CheckFloor(wallPos))
                {
                    walls.Add(Instantiate(ResourceManager.GetObject<GameObject>(itemName)));
                    walls[walls.Count - 1].transform.position = wallPos;
                }
                wallPos.z += 2;
                if (CheckFloor(wallPos))
                {
                    walls.Add(Instantiate(ResourceManager.GetObject<GameObject>(itemName)));
                    walls[walls.Count - 1].transform.position = wallPos;
                }
                wallPos.z += 1;
                if (CheckFloor(wallPos))
                {
                    walls.Add(Instantiate(ResourceManager.GetObject<GameObject>(itemName)));
                    walls[walls.Count - 1].transform.position = wallPos;
                }
            }

            for (int i = 0; i < walls.Count; i++)
            {
                list.AddRange(walls[i].GetComponentsInChildren<MeshRenderer>());
            }
        }

        
        
        // This object's own renderers are tinted too, even when no wall was placed.
        list.AddRange(gameObject.GetComponentsInChildren<MeshRenderer>());

        // A fresh colour array is sized to the whole list, so it must be built after every
        // renderer has been added.
        startColor = new Color[list.Count];

        for (int i = 0; i < list.Count; i++)
        {
            startColor[i] = list[i].material.color;
            // Reading material gives each renderer its own material instance, so the tint does not
            // reach the shared prefab material.
            list[i].material.color = value ? enableColor : disableColor;
            list[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            gameObject.transform.localPosition = new Vector3(0, 0, -0.1f);
        }
    }

    /// <summary>
    /// Returns true only if the sphere touches at least one collider and every collider hit is a
    /// revealed FloorScript tile with nothing standing on it.
    /// </summary>
    bool CheckFloor(Vector3 position)
    {
        // Radius 0.5 stays within a unit tile; the mask is the sum of two layer bits, so only
        // those layers are tested.
        hit = Physics.OverlapSphere(position, 0.5f, 256 + 4096);
        if (hit != null)
        {
            if (hit.Length == 0)
            {
                return false;
            }
            else
            {
                for (int i = 0; i < hit.Length; i++)
                {
                    tempFloor = hit[i].gameObject.GetComponent<FloorScript>();

                    // Any collider without a FloorScript, such as a wall on one of the masked
                    // layers, blocks the spot.
                    if(tempFloor == null)
                    {
                        return false;
                    }

                    if (tempFloor != null)
                    {
                        // An unrevealed tile or any occupant above it, door or otherwise, rejects
                        // the spot.
                        if (!tempFloor.entity.isRevealed || tempFloor.entityAbove != null || tempFloor.entityAbove is SimpleDoor && ((SimpleDoor)tempFloor.entityAbove).doorState)
                        {
                            return false;
                        }
                    }
                }
            }
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Puts back the colours saved by PreviewObject, clears the renderer list for the next preview,
    /// and destroys the spawned cubes. walls itself is emptied at the start of the next
    /// PreviewObject.
    /// </summary>
    public override void DeletePreview()
    {
        for (int i = 0; i < list.Count; i++)
        {
            list[i].material.color = startColor[i];
        }
        list.Clear();

        for (int i = 0; i < walls.Count; i++)
        {
            Destroy(walls[i]);
        }

        base.DeletePreview();
    }
}
