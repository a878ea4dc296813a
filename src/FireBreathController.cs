/*
 * Builds the four straight lines of floor tiles that Fire Breath can target from startPosition,
 * tints them, and turns each tile into a clickable hit box. A click on a line casts the skill on
 * the entity under that tile, while any other release or the end of the turn cancels. FillTiles
 * scans the scene with two overlap boxes, walks outward in each direction until a gap or blocker,
 * and fills parallel per-direction lists. FireBreathTileController children report hover and
 * clicks back through this object. Update drives CheckState, and OnDestroy undoes the tinting and
 * hands the turn state back to the player or to another skill's tiles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FireBreathController : MonoBehaviour
{
    public BaseSkill skill;

    public KeyCode keyCodeForPress;

    /// <summary>
    /// Floor tiles per direction, nearest first; each list ends at the first gap or blocked tile.
    /// The two dictionaries below use the same keys, and their lists are filled index for index
    /// with these.
    /// </summary>
    private Dictionary<string, List<GameObject>> tiles = new Dictionary<string, List<GameObject>>
    {
        {"left", new List<GameObject> ()},
        {"right", new List<GameObject> ()},
        {"top", new List<GameObject> ()},
        {"down", new List<GameObject> ()}
    };

    /// <summary>
    /// This list holds one entry per tile, and in-range tiles record white. The
    /// restore code paints white for any index past its end.
    /// </summary>
    private Dictionary<string, List<Color>> defaultTileColors = new Dictionary<string, List<Color>>
    {
        {"left", new List<Color> ()},
        {"right", new List<Color> ()},
        {"top", new List<Color> ()},
        {"down", new List<Color> ()}
    };

    /// <summary>
    /// True where the tile lies in the hovered monster's range (see
    /// ValidateTileColorAndCheckWithMonsterColor); such tiles keep their own colour instead of the
    /// skill tint.
    /// </summary>
    private Dictionary<string, List<bool>> tilesColorStates = new Dictionary<string, List<bool>>
    {
        {"left", new List<bool> ()},
        {"right", new List<bool> ()},
        {"top", new List<bool> ()},
        {"down", new List<bool> ()}
    };

    /// <summary>
    /// Hit-box children made by SetTilesInGame for every tile of every direction; CheckState scans
    /// them for a click.
    /// </summary>
    public List<GameObject> allLines = new List<GameObject>();

    /// <summary>
    /// Half-length of the search boxes in FillTiles, so it caps how many units each line can reach
    /// on either side.
    /// </summary>
    public int tilesCount;

    /// <summary>
    /// Copied back into the player's distanceLeft on deselect, and passed to other skills'
    /// controllers when no cast was made.
    /// </summary>
    public int tempDistanceLeft;

    public Vector3 startPosition;

    /// <summary>
    /// Tint (RGBA 1,0,1,1) for targetable tiles; FillTiles also compares against it so a tint is
    /// never saved as a tile's default.
    /// </summary>
    private Color color = new Color(1, 0, 1, 1);
    /// <summary>
    /// Set by Update before CheckState; it lets CheckState deselect when no line was clicked.
    /// </summary>
    public bool isClicked = false;

    /// <summary>
    /// Until true, the first release seen by Update only arms it, so the input that selected the
    /// skill doesn't also confirm or cancel it.
    /// </summary>
    public bool firstActivation;

    public void FillTiles()
    {
        // Set back to true in OnDestroy, so enemy range highlights stay off while these lines are
        // shown.
        Global.canUseEnemyRangeHihglight = false;

        // keyPressed is one-based: a value of 3 becomes index 2 and Alpha3. An index outside 0..6
        // leaves keyCodeForPress as it was.
        SetKeyCodeAtPress(ActionBar.inst.keyPressed - 1);

        // Fallback: find the action-bar slot holding a skill with this skill's name and use its
        // position for the key.
        if (keyCodeForPress == KeyCode.None)
        {
            int index = -1;

            for (int i = 0; i < ActionBar.inst.skillButtons.Length; i++)
            {
                if (ActionBar.inst.skillButtons[i].skill != null && ActionBar.inst.skillButtons[i].skill.name == skill.name)
                {
                    index = i;
                    break;
                }
            }

            if (index > -1)
            {
                SetKeyCodeAtPress(index); 
            }
        }

        // OverlapBox takes half extents, so with tilesCount 3 these boxes reach 3 units either way
        // along x and along z from startPosition.
        Collider[] leftRightColliders = Physics.OverlapBox(startPosition, new Vector3(tilesCount, 0.25f, 0.25f));
        Collider[] topDownColliders = Physics.OverlapBox(startPosition, new Vector3(0.25f, 0.25f, tilesCount));

        // Both arrays are sorted nearest first, which the loops below need: a tile is accepted
        // only if it sits one unit past the last accepted tile in its direction. Since a box
        // covers both sides, tiles of the two directions are interleaved in this order.
        Array.Sort(leftRightColliders, delegate(Collider x, Collider Z)
        {
                return Vector3.Distance(startPosition, @x.transform.position).CompareTo(Vector3.Distance(startPosition, Z.transform.position));
        });

        Array.Sort(topDownColliders, delegate(Collider x, Collider Z)
        {
            return Vector3.Distance(startPosition, x.transform.position).CompareTo(Vector3.Distance(startPosition, Z.transform.position));
        });

        for (int i = 0; i < leftRightColliders.Length; i++)
        {
            if (leftRightColliders[i].gameObject.name.Contains("Floor"))
            {
                // Each floor visited before this loop stops has its fire-breath validation flag
                // cleared and its monster range highlight exited; the left and down loops don't do
                // this.
                var floorScript = leftRightColliders[i].gameObject.GetComponentInChildren<FloorScript>();
                if (floorScript != null)
                {
                    floorScript.dontValidateFireBreath = false;
                    floorScript.HighlightMonstersAttackRangeMouseExit();
                }

                // Only tiles to the right are taken here; tiles on the other side are skipped
                // without ending the loop.
                if (leftRightColliders[i].gameObject.transform.position.x > startPosition.x && floorScript != null)
                {
                    SimpleDoor door = null;

                    if (floorScript.entityAbove != null)
                    {
                        door = floorScript.entityAbove as SimpleDoor;
                    }
                
                    // A tile is passable when empty, holding a Character, or holding a SimpleDoor
                    // whose doorState is true; any other occupant ends the line, so it never
                    // reaches past a blocker.
                    if (floorScript.entityAbove == null || floorScript.entityAbove is Character || floorScript.entityAbove is SimpleDoor && door.doorState)
                    {
                        // Adjacency uses exact float equality, so tiles must sit on whole-unit
                        // steps from startPosition. Example: start x 2 and floors at 3, 4 and 6
                        // give 3 and 4, then 6 - 1 is not 4, so the loop stops.
                        if (leftRightColliders[i].gameObject.transform.position.x - 1 == startPosition.x || tiles["right"].Count > 0 && leftRightColliders[i].gameObject.transform.position.x - 1 == tiles["right"][tiles["right"].Count -1].transform.position.x)
                        {
                            tiles["right"].Add(leftRightColliders[i].gameObject);
                            // Kept the same length as tiles["right"] so the two lists can be
                            // indexed together.
                            tilesColorStates["right"].Add(false);

                            // The last accepted tile currently showing a monster's attack range
                            // becomes the hovered monster tile, which later decides which tiles
                            // stay untinted.
                            if (checkMonsterOver)
                            {
                                FloorScript floorScriptt = leftRightColliders[i].gameObject.GetComponent<FloorScript>();
                                if (floorScriptt != null && floorScriptt.wasActivatedHighlightForMonstersAttackRange)
                                {
                                    overedFloorTileWithMonster = floorScriptt;
                                }
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        // Same walk for the left side, with x + 1 compared to the start or to the last left tile.
        for (int i = 0; i < leftRightColliders.Length; i++)
        {
            if (leftRightColliders[i].gameObject.name.Contains("Floor"))
            {
                var floorScript = leftRightColliders[i].gameObject.GetComponentInChildren<FloorScript>();
                if (leftRightColliders[i].gameObject.transform.position.x < startPosition.x && floorScript != null)
                {
                    SimpleDoor door = null;
                    if (floorScript.entityAbove != null)
                    {
                        door = floorScript.entityAbove as SimpleDoor;
                    }

                    if (floorScript.entityAbove == null || floorScript.entityAbove is Character || floorScript.entityAbove is SimpleDoor && door.doorState)
                    {
                        if (leftRightColliders[i].gameObject.transform.position.x + 1 == startPosition.x || tiles["left"].Count > 0 && leftRightColliders[i].gameObject.transform.position.x + 1 == tiles["left"][tiles["left"].Count - 1].transform.position.x)
                        {
                            tiles["left"].Add(leftRightColliders[i].gameObject);
                            tilesColorStates["left"].Add(false);

                            if (checkMonsterOver)
                            {
                                FloorScript floorScriptt = leftRightColliders[i].gameObject.GetComponent<FloorScript>();
                                if (floorScriptt != null && floorScriptt.wasActivatedHighlightForMonstersAttackRange)
                                {
                                    overedFloorTileWithMonster = floorScriptt;
                                }
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        // Top and down repeat the right and left walks along z, using the second box.
        for (int i = 0; i < topDownColliders.Length; i++)
        {
            if (topDownColliders[i].gameObject.name.Contains("Floor"))
            {
                var floorScript = topDownColliders[i].gameObject.GetComponentInChildren<FloorScript>();
                if (floorScript != null)
                {
                    floorScript.dontValidateFireBreath = false;
                    floorScript.HighlightMonstersAttackRangeMouseExit();
                }
                 
                if (topDownColliders[i].gameObject.transform.position.z > startPosition.z && floorScript != null)
                {
                    SimpleDoor door = null;

                    if (floorScript.entityAbove != null)
                    {
                        door = floorScript.entityAbove as SimpleDoor;
                    }

                    if (floorScript.entityAbove == null || floorScript.entityAbove is Character || floorScript.entityAbove is SimpleDoor && door.doorState)
                    {
                        if (topDownColliders[i].gameObject.transform.position.z - 1 == startPosition.z || tiles["top"].Count > 0 && topDownColliders[i].gameObject.transform.position.z - 1 == tiles["top"][tiles["top"].Count - 1].transform.position.z)
                        {
                            tiles["top"].Add(topDownColliders[i].gameObject);
                            tilesColorStates["top"].Add(false);

                            if (checkMonsterOver)
                            {
                                FloorScript floorScriptt = topDownColliders[i].gameObject.GetComponent<FloorScript>();
                                if (floorScriptt != null && floorScriptt.wasActivatedHighlightForMonstersAttackRange)
                                {
                                    overedFloorTileWithMonster = floorScriptt;
                                }
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < topDownColliders.Length; i++)
        {
            if (topDownColliders[i].gameObject.name.Contains("Floor"))
            {
                var floorScript = topDownColliders[i].gameObject.GetComponentInChildren<FloorScript>();
                if (topDownColliders[i].gameObject.transform.position.z < startPosition.z && floorScript != null)
                {
                    SimpleDoor door = null;
                    if (floorScript.entityAbove != null)
                    {
                        door = floorScript.entityAbove as SimpleDoor;
                    }

                    if (floorScript.entityAbove == null || floorScript.entityAbove is Character || floorScript.entityAbove is SimpleDoor && door.doorState)
                    {
                        if (topDownColliders[i].gameObject.transform.position.z + 1 == startPosition.z || tiles["down"].Count > 0 && topDownColliders[i].gameObject.transform.position.z + 1 == tiles["down"][tiles["down"].Count - 1].transform.position.z)
                        {
                            tiles["down"].Add(topDownColliders[i].gameObject);
                            tilesColorStates["down"].Add(false);

                            if (checkMonsterOver)
                            {
                                FloorScript floorScriptt = topDownColliders[i].gameObject.GetComponent<FloorScript>();
                                if (floorScriptt != null && floorScriptt.wasActivatedHighlightForMonstersAttackRange)
                                {
                                    overedFloorTileWithMonster = floorScriptt;
                                }
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        // With no range-showing tile on the lines, fall back to the tile whose monster range is
        // globally shown, and exit its highlight before the lines are tinted.
        if (overedFloorTileWithMonster == null && Global.isHighlightMonsterRangeCurrentTile != null)
        {
            overedFloorTileWithMonster = Global.isHighlightMonsterRangeCurrentTile as FloorScript;
            overedFloorTileWithMonster.dontValidatePiercingAttack = false;
            overedFloorTileWithMonster.HighlightMonstersAttackRangeMouseExit();
        }

        // Must run after the lists are filled, since it overwrites the states index for index.
        ValidateTileColorAndCheckWithMonsterColor();

        foreach (var tile in tiles)
        {
            for (int i = 0; i < tiles[tile.Key].Count; i++)
            {
                // In-range tiles are not tinted and record white as their default colour.
                if (!tilesColorStates[tile.Key][i])
                {
                    MeshRenderer mr = tiles[tile.Key][i].GetComponentInChildren<MeshRenderer>();

                    Color mrColor = mr.material.color;

                    // A tile still carrying the tint, for example from an earlier activation,
                    // records white so OnDestroy doesn't restore the tint.
                    if (mrColor == color)
                    {
                        defaultTileColors[tile.Key].Add(Color.white);    
                    }
                    else
                    {
                        defaultTileColors[tile.Key].Add(mrColor);    
                    }

                    ChangeColor(tiles[tile.Key][i], color);
                }
                else
                {
                    defaultTileColors[tile.Key].Add(Color.white);
                }
            }
        }

        // The tile lists are passed by reference, so every hit box of a side shares its whole
        // line.
        SetTilesInGame(tiles["right"], "rTiles");
        SetTilesInGame(tiles["left"], "lTiles");
        SetTilesInGame(tiles["top"], "tTiles");
        SetTilesInGame(tiles["down"], "dTiles");
    }

    /// <summary>
    /// Maps action-bar indices 0..6 to keys Alpha1..Alpha7; other indices, such as -1, change
    /// nothing.
    /// </summary>
    private void SetKeyCodeAtPress(int index)
    {
        switch (index)
        {
            case 0: keyCodeForPress = KeyCode.Alpha1;
                break;
            case 1: keyCodeForPress = KeyCode.Alpha2;
                break;
            case 2: keyCodeForPress = KeyCode.Alpha3;
                break;
            case 3: keyCodeForPress = KeyCode.Alpha4;
                break;
            case 4: keyCodeForPress = KeyCode.Alpha5;
                break;
            case 5: keyCodeForPress = KeyCode.Alpha6;
                break;
            case 6: keyCodeForPress = KeyCode.Alpha7;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Marks each line tile true when it is among the hovered monster tile's range tiles, false
    /// otherwise. With no hovered monster tile it returns and leaves the states unchanged.
    /// </summary>
    public void ValidateTileColorAndCheckWithMonsterColor()
    {
        if (overedFloorTileWithMonster == null)
        {
            return;
        }

        foreach (var item in tiles)
        {
            for (int i = 0; i < tiles[item.Key].Count; i++)
            {
                if (overedFloorTileWithMonster.entityAboveNearTilesOfRange.Contains(tiles[item.Key][i].GetComponent<FloorScript>()))
                {
                    tilesColorStates[item.Key][i] = true;
                }
                else
                {
                    tilesColorStates[item.Key][i] = false;
                }
            }
        }
    }

    /// <summary>
    /// Repaints the tint only on tiles flagged as in monster range, which FillTiles left
    /// uncoloured; the tile controller calls it when leaving a monster tile.
    /// </summary>
    public void ResetColorAfterMouseExit()
    {
        foreach (var item in tiles)
        {
            for (int i = 0; i < tiles[item.Key].Count; i++)
            {
                if (tilesColorStates[item.Key][i])
                {
                    ChangeColor(tiles[item.Key][i], color);
                }
            }
        }
    }

    /// <summary>
    /// Repaints every line tile with the tint, covering tiles a monster range highlight recoloured.
    /// </summary>
    public void ColorAfterMouseExit()
    {
        foreach (var item in tiles)
        {
            for (int i = 0; i < tiles[item.Key].Count; i++)
            {
                ChangeColor(tiles[item.Key][i], color);
            }
        }
    }
    
    private void Start()
    {
        // Ending the turn cancels the selection through Deselect; OnDestroy unsubscribes.
        ActionBar.inst.onEndTurn += Deselect;
    }

    public bool monsterIsOvered;

    public FloorScript overedFloorTileWithMonster;

    /// <summary>
    /// Read only in FillTiles, where it enables tracking of the hovered monster tile.
    /// </summary>
    private bool checkMonsterOver = true;

    /// <summary>
    /// Set once a cast is made; OnDestroy uses it to decide whether the unspent movement distance
    /// is handed back.
    /// </summary>
    private bool executed;

    public void Update()
    {
        // Any mouse-button release, release of the skill's key, or the action bar losing its
        // selection counts as a confirm-or-cancel event.
        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetKeyUp(keyCodeForPress) || !ActionBar.inst.HasSkillSelected())
        {
            if (firstActivation)
            {
                 isClicked = true;

                 CheckState();
            }

            firstActivation = true;
        }

        // When the globally shown monster range has been switched off, its tiles may have been
        // recoloured, so the whole line is tinted again.
        if (Global.isHighlightMonsterRangeCurrentTile != null && !Global.isHighlightMonsterRangeCurrentTile.wasActivatedHighlightForMonstersAttackRange)
        {
            ColorAfterMouseExit();
        }
    }

    /// <summary>
    /// Gives back the movement distance, clears the path highlight, unselects the action-bar button
    /// if it holds this skill, and destroys the controller, which runs OnDestroy.
    /// </summary>
    private void Deselect()
    {
        Global.player.chip.GetComponentInChildren<PathHighlight>().blockHighlighter = false;

        skill.fireBreathValidation = true;

        Global.player.distanceLeft = tempDistanceLeft;

        Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
        
        if (IsSelected()) ActionBar.inst.currentButton.isSelected = false;

        if (gameObject != null)
            Destroy(gameObject);
    }

    /// <summary>
    /// True only when the action bar's current button is one of its skill buttons and holds a skill
    /// with this skill's name.
    /// </summary>
    private bool IsSelected()
    {
        foreach (var button in ActionBar.inst.skillButtons)
        {
            if (button == ActionBar.inst.currentButton && button.skill != null && button.skill.name == skill.name) return true;
        }

        return false;
    }

    /// <summary>
    /// Casts on each clicked hit box, or deselects when none was clicked and isClicked is set.
    /// </summary>
    public void CheckState()
    {
        // k counts hit boxes that weren't clicked and equals allLines.Count only when none was: 3
        // boxes, none clicked, give k 3 on the last pass and a deselect. An empty allLines never
        // deselects.
        int k = 0;
        for (int i = 0; i < allLines.Count; i++)
        {
            BaseEntity hitEntity = null;
            if (allLines[i].GetComponent<FireBreathTileController>().isClicked)
            {
                FireBreathTileController fireBreathTileController = allLines[i].GetComponent<FireBreathTileController>();
                // The target is the entity on the floor tile under the clicked hit box.
                hitEntity = fireBreathTileController.selfObj.GetComponent<EntityId>().entity;

                skill.fireBreathValidation = true;

                skill.createFireBreathAction = true;

                skill.CreateAction(Global.player, hitEntity);

                executed = true;

                // Destroy is deferred to the end of the frame, so the loop still finishes.
                if (gameObject != null)
                    Destroy(gameObject);
            }

            else
            {
                // Each unclicked box refreshes the path highlight in combat, shown only while the
                // player has actions left.
                if (Global.player.inCombat)
                {
                    if (Global.player.GetActionCount > 0)
                    {
                        Global.player.gameObject.GetComponentInChildren<PathHighlight>().UpdateHighlight();
                    }
                    else
                    {
                        Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
                    }
                }

                k++;

                if (k == allLines.Count && isClicked)
                {
                    Deselect();
                }
            }
        }
    }

    /// <summary>
    /// Destroying the controller runs OnDestroy, which restores tile colours and player state.
    /// </summary>
    public void ClearController()
    {
        if (gameObject != null)
        {
            checkMonsterOver = true;

            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Creates one child hit box per tile, named from the prefix and index (for example rTiles0),
    /// sized to cover the tile, and wired to this controller and to its line.
    /// </summary>
    private void SetTilesInGame(List<GameObject> arr, string name)
    {
        for (int i = 0; i < arr.Count; i++)
        {
            var obj = new GameObject();

            allLines.Add(obj);

            obj.name = name + i;
            obj.transform.parent = transform;
            obj.transform.position = arr[i].transform.position;
            obj.AddComponent<BoxCollider>();
            obj.GetComponent<BoxCollider>().size = new Vector3(1, 0.7f, 1);
            FireBreathTileController f = obj.AddComponent<FireBreathTileController>();
            f.lineObj = arr;
            f.parent = this;
            f.selfObj = arr[i];

            // A small probe at the tile finds what stands on it: a Monster whose behavior isn't
            // PrisonerBehavior marks the box as holding a monster; otherwise a HighlightScriptChip
            // is kept for hover.
            Collider[] colliders = Physics.OverlapBox(new Vector3(obj.gameObject.transform.position.x,
                obj.gameObject.transform.position.y,
                obj.gameObject.transform.position.z),
                new Vector3(0.1f, 0.1f, 0.1f));

            for (int c = 0; c < colliders.Length; c++)
            {
                if (colliders[c].gameObject.GetComponentInChildren<FloorScript>() && colliders[c].gameObject.GetComponentInChildren<FloorScript>().entityAbove is Monster && !(((Monster) colliders[c].gameObject.GetComponentInChildren<FloorScript>().entityAbove).behavior is PrisonerBehavior))
                {
                    f.containsMonster = true;

                    f.floorScript = colliders[c].gameObject.GetComponentInChildren<FloorScript>();
                }     
                else if (colliders[c].gameObject.GetComponentInChildren<HighlightScriptChip>())
                {
                    f.highlightScriptChip = colliders[c].gameObject.GetComponentInChildren<HighlightScriptChip>();
                }     
            }
        }
    }

    /// <summary>
    /// Only revealed tiles are recoloured and made visible; unrevealed tiles are left as they are.
    /// </summary>
    private void ChangeColor(GameObject obj, Color color)
    {
        if (obj.GetComponent<EntityId>().entity.isRevealed)
        {
            MeshRenderer mr = null;
            mr = obj.GetComponentInChildren<MeshRenderer>();
            mr.material.color = color;
            obj.GetComponentInChildren<MeshRenderer>().enabled = true;
        }
    }

    /// <summary>
    /// Undoes what FillTiles and the selection set up; it runs on every Destroy of this object,
    /// whether from a cast, a cancel or ClearController.
    /// </summary>
    public void OnDestroy()
    {
        ActionBar.inst.onEndTurn -= Deselect;

        // Without a cast the movement distance is unspent, so the Targeted Quake and Piercing
        // Attack controllers on the player's skills get the same value to restore.
        if (!executed)
        {
            for (int i = 0; i < Global.player.skills.Length; i++)
            {
                if (Global.player.skills[i] != null && Global.player.skills[i].targetedQuakeController != null && Global.player.skills[i].targetedQuakeController.GetComponent<TargetedQuakeController>() != null)
                {
                    Global.player.skills[i].targetedQuakeController.GetComponent<TargetedQuakeController>().tempDistanceLeft = tempDistanceLeft;
                }

                if (Global.player.skills[i] != null && Global.player.skills[i].piercingAttackController != null && Global.player.skills[i].piercingAttackController.GetComponent<PiercingAttackController>() != null)
                {
                    Global.player.skills[i].piercingAttackController.GetComponent<PiercingAttackController>()
                        .tempDistanceLeft = tempDistanceLeft;
                }
            }
        }

        Global.canUseEnemyRangeHihglight = true;

        skill.fireBreathValidation = false;

        skill.createFireBreathAction = false;

        foreach (var item in tiles)
        {
            for (int i = 0; i < tiles[item.Key].Count; i++)
            {
                if (defaultTileColors[item.Key].Count <= i)
                {
                    ChangeColor(tiles[item.Key][i], Color.white);
                    continue;
                }

                ChangeColor(tiles[item.Key][i], defaultTileColors[item.Key][i]);
            }
        }

        // If a selected, unlocked button holds Targeted Quake or Piercing Attack with a live
        // controller, that skill's tiles are refilled; a live Fire Breath controller is left
        // alone. Each return skips the distance restore, highlighter unblock and monster-range
        // refresh below.
        var currButton = ActionBar.inst.currentButton;
        if (currButton.isSelected && currButton.skill != null && currButton.buttonState != ButtonState.Locked)
        {
            BaseSkill skill = currButton.skill;
            if (skill.name == "Targeted Quake" && skill.targetedQuakeController != null)
            {
                skill.targetedQuakeController.GetComponent<TargetedQuakeController>().FillTiles();
                return;
            }
            if (currButton.skill.name == "Fire Breath" && currButton.skill.fireBreathController != null)
            {
                return;
            }
            if (currButton.skill.name == "Piercing Attack" && currButton.skill.piercingAttackController != null)
            {
                skill.piercingAttackController.GetComponent<PiercingAttackController>().FillTiles();
                return;
            }
        }
    
        if (!executed)
        {
            Global.player.distanceLeft = tempDistanceLeft;
        }

        Global.canUseEnemyRangeHihglight = true;

        skill.fireBreathValidation = false;

        skill.createFireBreathAction = false;
        
        Global.player.chip.GetComponentInChildren<PathHighlight>().blockHighlighter = false;

        foreach (var item in tiles)
        {
            for (int i = 0; i < tiles[item.Key].Count; i++)
            {
                if (defaultTileColors[item.Key].Count <= i)
                {
                    ChangeColor(tiles[item.Key][i], Color.white);
                    continue;
                }

                ChangeColor(tiles[item.Key][i], defaultTileColors[item.Key][i]);
            }
        }

        // Rebuilds the globally shown monster range over the restored colours: its stored range
        // colours are whitened, then exit, clearing the activation flag and enter let the enter
        // call run with the flag cleared.
        if (Global.isHighlightMonsterRangeCurrentTile != null)
        {

            overedFloorTileWithMonster = Global.isHighlightMonsterRangeCurrentTile as FloorScript;
            if (Global.isHighlightMonsterRange && overedFloorTileWithMonster.entityAboveNearTilesOfRangeColor != null)
            {
                for (int i = 0; i < overedFloorTileWithMonster.entityAboveNearTilesOfRangeColor.Length; i++)
                {
                    if (overedFloorTileWithMonster.entityAboveNearTilesOfRangeColor[i] != Color.white)
                    {
                        overedFloorTileWithMonster.entityAboveNearTilesOfRangeColor[i] = Color.white;
                    }       
                }
            }
            overedFloorTileWithMonster.OnMouseExit();
            overedFloorTileWithMonster.wasActivatedHighlightForMonstersAttackRange = false;
            overedFloorTileWithMonster.OnMouseEnter();
        }

    }
}
