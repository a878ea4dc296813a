/*
 * Builds the targeting overlay for a piercing shot. FillTiles scans the floor from startPosition
 * in the four grid directions, keeps each straight, unblocked run of tiles that ends on a
 * character, tints those tiles and spawns one clickable child per tile. Each child
 * PiercingShotTileController recolors its whole direction line on hover, passes hover to a
 * monster's floor and chip, and marks itself clicked on release. Update ignores the first mouse or
 * key release and calls CheckState on later ones, which destroys the controller. OnDestroy then
 * restores tile colors and the global highlight flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PiercingShotController : MonoBehaviour
{
    /// <summary>
    /// Matched by name against the action bar buttons when the pressed key gives no slot.
    /// </summary>
    public BaseSkill skill;

    /// <summary>
    /// Tiles of each direction in order of distance from startPosition; l and r run along x below
    /// and above startPosition.x.
    /// </summary>
    private List<GameObject> lTiles = new List<GameObject>();
    private List<GameObject> rTiles = new List<GameObject>();

    /// <summary>
    /// t holds tiles with greater z than startPosition, d tiles with smaller z.
    /// </summary>
    private List<GameObject> tTiles = new List<GameObject>();
    private List<GameObject> dTiles = new List<GameObject>();

    /// <summary>
    /// Parallel to the tile lists, one flag per tile at the same index; FillTiles adds every flag
    /// as false and the coloring loops choose tiles by it, so each add or remove must touch both
    /// lists.
    /// </summary>
    private List<bool> lTilesColorState = new List<bool>();
    private List<bool> rTilesColorState = new List<bool>();

    private List<bool> tTilesColorState = new List<bool>();
    private List<bool> dTilesColorState = new List<bool>();

    /// <summary>
    /// Every clickable child created by SetTilesInGame; CheckState walks these to find a clicked
    /// tile.
    /// </summary>
    private List<GameObject> allLines = new List<GameObject>();

    /// <summary>
    /// Magenta (RGBA 1,0,1,1), the resting tint of line tiles; the tile controller uses cyan while
    /// hovered.
    /// </summary>
    private Color color = new Color(1, 0, 1, 1);

    public KeyCode keyCodeForPress;
    public bool startCounting;

    /// <summary>
    /// Used as the half extent of each overlap box along its axis, so the scan reaches tilesCount
    /// units to either side of startPosition.
    /// </summary>
    public int tilesCount;

    /// <summary>
    /// Number of characters a line may pass before it stops; each direction counts down its own
    /// copy.
    /// </summary>
    public int enemyCount;
    /// <summary>
    /// Written back to Global.player.distanceLeft when CheckState cancels the shot.
    /// </summary>
    public int tempDistanceLeft;
    public Vector3 startPosition;

    private bool checkMonsterOver = true;
    /// <summary>
    /// Becomes true on the first release seen by Update, so only later releases reach CheckState.
    /// </summary>
    public bool isClicked;
    public bool firstActivation;
    /// <summary>
    /// Set and cleared by PiercingShotTileController while the pointer is over a tile holding a
    /// monster.
    /// </summary>
    public bool monsterIsOvered;

    /// <summary>
    /// Floor tiles whose characters lie inside a line; their enemy range highlight is turned off in
    /// FillTiles and back on in OnDestroy.
    /// </summary>
    public List<FloorScript> overedFloorTilesWithMonsters = new List<FloorScript>();

    /// <summary>
    /// Needs startPosition, tilesCount and enemyCount set first; a second call would append to the
    /// same lists and add more children.
    /// </summary>
    public void FillTiles()
    {
        // Suspends the general enemy range highlight until OnDestroy sets the flag back.
        Global.canUseEnemyRangeHihglight = false;

        // keyPressed is taken as one-based: a value of 1 maps to slot 0 and Alpha1, and values
        // outside 1 to 7 leave keyCodeForPress unchanged.
        SetKeyCodeAtPress(ActionBar.inst.keyPressed - 1);

        // Fallback when the pressed key gave no slot: the first action bar button whose skill has
        // this skill's name supplies the key.
        if (keyCodeForPress == KeyCode.None)
        {
            int keyPress = -1;
            for (int i = 0; i < ActionBar.inst.skillButtons.Length; i++)
            {
                if (ActionBar.inst.skillButtons[i].skill != null && ActionBar.inst.skillButtons[i].skill.name == skill.name)
                {
                    keyPress = i;
                    break;
                }
            }
            if (keyPress > -1)
            {
                SetKeyCodeAtPress(keyPress);
            }
        }


        Global.isHighlightMonsterRange = true;
        // Two thin boxes centred on startPosition, one along x and one along z; each returns
        // colliders on both sides, which the loops below split by comparing coordinates.
        Collider[] rCols = Physics.OverlapBox(startPosition, new Vector3(tilesCount, 0.25F, 0.25F));
        Collider[] dCols = Physics.OverlapBox(startPosition, new Vector3(0.25F, 0.25F, tilesCount));

        // Sorted nearest first, so each direction loop meets its tiles in walking order and can
        // stop at the first gap or blocker.
        Array.Sort(rCols, (x, z) => Vector3.Distance(startPosition, x.transform.position).CompareTo(Vector3.Distance(startPosition, z.transform.position)));
        Array.Sort(dCols, (x, z) => Vector3.Distance(startPosition, x.transform.position).CompareTo(Vector3.Distance(startPosition, z.transform.position)));

        // Example with enemyCount 2: tiles at x+1 empty, x+2 character, x+3 character take the
        // count to 1 and then 0, ending the line at three tiles. A non-positive enemyCount never
        // reaches zero on decrement, so the line then ends only at a blocker, a gap or the edge of
        // the box.
        int checkRTiles = enemyCount;
        for (int i = 0; i < rCols.Length; i++)
        {
            // Colliders whose object name lacks "Floor" are skipped without ending the line.
            if (rCols[i].gameObject.name.Contains("Floor"))
            {
                FloorScript script = rCols[i].gameObject.GetComponentInChildren<FloorScript>();
                if (rCols[i].gameObject.transform.position.x > startPosition.x && script != null)
                {
                    SimpleDoor doorScript = null;
                    if (script.entityAbove != null)
                    {
                        doorScript = script.entityAbove as SimpleDoor;
                    }
                    // A tile is passable when empty, when it holds a character, or when it holds a
                    // SimpleDoor whose doorState is true; anything else ends the line.
                    if (script.entityAbove == null || script.entityAbove is Character || (script.entityAbove is SimpleDoor && doorScript.doorState))
                    {
                        // Exact float equality: the tile must sit one unit past startPosition or
                        // one unit past the last kept tile, so a missing floor tile ends the line
                        // and positions must lie on a whole-unit grid to match.
                        if (rCols[i].gameObject.transform.position.x - 1f == startPosition.x || (rTiles.Count > 0 && rCols[i].gameObject.transform.position.x - 1f == rTiles[rTiles.Count - 1].transform.position.x))
                        {
                            rTiles.Add(rCols[i].gameObject);
                            rTilesColorState.Add(false);
                         if (script.entityAbove is Character)
                            {
                                checkRTiles--;
                                overedFloorTilesWithMonsters.Add(script);
                            }
                            if (checkRTiles == 0)
                            {
                                break;
                            }
                        }
                        else
                        {
                            // for blocking  right tiles
                            break;
                        }
                    }
                    else
                    {
                        //for blocking  right tiles
                        break;
                    }
                }
            }
        }

        // Walks back from the end dropping tiles beyond the farthest character; for example
        // [empty, character, empty] becomes [empty, character], and a line with no character is
        // emptied so it offers no target.
        for (int i = rTiles.Count - 1; i >= 0; i--)
        {
            FloorScript script = rTiles[i].gameObject.GetComponentInChildren<FloorScript>();
            if (!(script.entityAbove != null && script.entityAbove is Character))
            {
                rTiles.RemoveAt(i);
                rTilesColorState.RemoveAt(i);
            }
            else
            {
                break;
            }
        }




        // Same scan toward smaller x, reusing rCols; adjacency now checks one unit before
        // startPosition or before the last kept tile.
        int checkLTiles = enemyCount;
        for (int i = 0; i < rCols.Length; i++)
        {
            if (rCols[i].gameObject.name.Contains("Floor"))
            {
                FloorScript script = rCols[i].gameObject.GetComponentInChildren<FloorScript>();
                if (rCols[i].gameObject.transform.position.x < startPosition.x && script != null)
                {


                    SimpleDoor doorScript = null;
                    if (script.entityAbove != null)
                    {
                        doorScript = script.entityAbove as SimpleDoor;
                    }


                    if (script.entityAbove == null || script.entityAbove is Character || (script.entityAbove is SimpleDoor && doorScript.doorState))
                    {

                        if (rCols[i].gameObject.transform.position.x + 1f == startPosition.x || (lTiles.Count > 0 && rCols[i].gameObject.transform.position.x + 1f == lTiles[lTiles.Count - 1].transform.position.x))
                        {
                            lTiles.Add(rCols[i].gameObject);
                            lTilesColorState.Add(false);


                            if (script.entityAbove is Character)
                            {
                                checkLTiles--;
                                overedFloorTilesWithMonsters.Add(script);
                            }

                            if (checkLTiles == 0)
                            {
                                break;
                            }
                        }
                        else
                        {
                            //for blocking  left tiles
                            break;
                        }
                    }
                    else
                    {
                        //for blocking  left tiles
                        break;
                    }

                }
            }
        }


        for (int i = lTiles.Count - 1; i >= 0; i--)
        {
            FloorScript script = lTiles[i].gameObject.GetComponentInChildren<FloorScript>();
            if (!(script.entityAbove != null && script.entityAbove is Character))
            {
                lTiles.RemoveAt(i);
                lTilesColorState.RemoveAt(i);
            }
            else
            {
                break;
            }
        }



        // Scan toward greater z into tTiles, counted down by checkDTiles.
        int checkDTiles = enemyCount;
        for (int i = 0; i < dCols.Length; i++)
        {
            if (dCols[i].gameObject.name.Contains("Floor"))
            {
                FloorScript script = dCols[i].gameObject.GetComponentInChildren<FloorScript>();
                if (dCols[i].gameObject.transform.position.z > startPosition.z && script != null)
                {


                    SimpleDoor doorScript = null;
                    if (script.entityAbove != null)
                    {
                        doorScript = script.entityAbove as SimpleDoor;
                    }
                    if (script.entityAbove == null || script.entityAbove is Character || (script.entityAbove is SimpleDoor && doorScript.doorState))
                    {

                        if (dCols[i].gameObject.transform.position.z - 1f == startPosition.z || (tTiles.Count > 0 && dCols[i].gameObject.transform.position.z - 1f == tTiles[tTiles.Count - 1].transform.position.z))
                        {
                            tTiles.Add(dCols[i].gameObject);
                            tTilesColorState.Add(false);



                            if (script.entityAbove is Character)
                            {
                                checkDTiles--;
                                overedFloorTilesWithMonsters.Add(script);
                            }

                            if (checkDTiles == 0)
                            {
                                break;
                            }
                        }
                        else
                        {
                            //for blocking  up tiles

                            break;
                        }
                    }
                    else
                    {
                        //for blocking  up tiles
                        break;
                    }

                }
            }
        }

        for (int i = tTiles.Count - 1; i >= 0; i--)
        {
            FloorScript script = tTiles[i].gameObject.GetComponentInChildren<FloorScript>();
            if (!(script.entityAbove != null && script.entityAbove is Character))
            {
                tTiles.RemoveAt(i);
                tTilesColorState.RemoveAt(i);
            }
            else
            {
                break;
            }
        }




        // Scan toward smaller z into dTiles, counted down by checkUTiles.
        int checkUTiles = enemyCount;
        for (int i = 0; i < dCols.Length; i++)
        {
            if (dCols[i].gameObject.name.Contains("Floor"))
            {
                FloorScript script = dCols[i].gameObject.GetComponentInChildren<FloorScript>();
                if (dCols[i].gameObject.transform.position.z < startPosition.z && script != null)
                {

                    SimpleDoor doorScript = null;
                    if (script.entityAbove != null)
                    {
                        doorScript = script.entityAbove as SimpleDoor;
                    }

                    if (script.entityAbove == null || script.entityAbove is Character || (script.entityAbove is SimpleDoor && doorScript.doorState))
                    {

                        if (dCols[i].gameObject.transform.position.z + 1f == startPosition.z || (dTiles.Count > 0 && dCols[i].gameObject.transform.position.z + 1f == dTiles[dTiles.Count - 1].transform.position.z))
                        {
                            dTiles.Add(dCols[i].gameObject);
                            dTilesColorState.Add(false);



                            if (script.entityAbove is Character)
                            {
                                checkUTiles--;
                                overedFloorTilesWithMonsters.Add(script);
                            }

                            if (checkUTiles == 0)
                            {
                                break;
                            }
                        }
                        else
                        {
                            //for blocking  down tiles
                            break;
                        }
                    }
                    else
                    {
                        //for blocking  down tiles
                        break;
                    }
                }
            }
        }

        for (int i = dTiles.Count - 1; i >= 0; i--)
        {
            FloorScript script = dTiles[i].gameObject.GetComponentInChildren<FloorScript>();
            if (!(script.entityAbove != null && script.entityAbove is Character))
            {
                dTiles.RemoveAt(i);
                dTilesColorState.RemoveAt(i);
            }
            else
            {
                break;
            }
        }




        // Keeps those tiles from showing their own enemy range highlight while the lines are
        // displayed.
        if (overedFloorTilesWithMonsters != null)
        {
            for (int i = 0; i < overedFloorTilesWithMonsters.Count; i++)
            {
                overedFloorTilesWithMonsters[i].dontUseEnemyRangeHighlight = true;
            }
        }

        // Every flag is still false here, so each revealed tile of all four lines takes the
        // resting color.
        for (int i = 0; i < rTiles.Count; i++)
        {
            if (!rTilesColorState[i])
            {
                ChangeColor(rTiles[i], color);
            }
        }

        for (int i = 0; i < lTiles.Count; i++)
        {
            if (!lTilesColorState[i])
            {
                ChangeColor(lTiles[i], color);
            }
        }

        for (int i = 0; i < tTiles.Count; i++)
        {
            if (!tTilesColorState[i])
            {
                ChangeColor(tTiles[i], color);
            }
        }

        for (int i = 0; i < dTiles.Count; i++)
        {
            if (!dTilesColorState[i])
            {
                ChangeColor(dTiles[i], color);
            }
        }





        // Child names are the list name plus the index, such as rTiles0.
        SetTilesInGame(rTiles, "rTiles");
        SetTilesInGame(lTiles, "lTiles");
        SetTilesInGame(tTiles, "tTiles");
        SetTilesInGame(dTiles, "dTiles");


    }


    /// <summary>
    /// Maps slot indices 0 to 6 onto the number keys Alpha1 to Alpha7; any other index keeps the
    /// current key.
    /// </summary>
    void SetKeyCodeAtPress(int index)
    {
        switch (index)
        {
            case 0:
                keyCodeForPress = KeyCode.Alpha1;
                break;
            case 1:
                keyCodeForPress = KeyCode.Alpha2;
                break;
            case 2:
                keyCodeForPress = KeyCode.Alpha3;
                break;
            case 3:
                keyCodeForPress = KeyCode.Alpha4;
                break;
            case 4:
                keyCodeForPress = KeyCode.Alpha5;
                break;
            case 5:
                keyCodeForPress = KeyCode.Alpha6;
                break;
            case 6:
                keyCodeForPress = KeyCode.Alpha7;
                break;
            default:
                break;
        }

    }


    /// <summary>
    /// Restores the resting color only on tiles whose flag is true; a tile controller calls this on
    /// leaving a monster tile when its own coloring is disabled.
    /// </summary>
    public void ResetColorAfterMouseExit()
    {
        for (int i = 0; i < rTiles.Count; i++)
        {
            if (rTilesColorState[i])
            {
                ChangeColor(rTiles[i], color);
            }
        }


        for (int i = 0; i < lTiles.Count; i++)
        {
            if (lTilesColorState[i])
            {
                ChangeColor(lTiles[i], color);
            }
        }


        for (int i = 0; i < tTiles.Count; i++)
        {
            if (tTilesColorState[i])
            {
                ChangeColor(tTiles[i], color);
            }
        }


        for (int i = 0; i < dTiles.Count; i++)
        {
            if (dTilesColorState[i])
            {
                ChangeColor(dTiles[i], color);
            }
        }
    }

    /// <summary>
    /// Puts every tile of all lines back to the resting color, ignoring the flags.
    /// </summary>
    public void ColorAfterMouseExit()
    {
        for (int i = 0; i < rTiles.Count; i++)
        {
            ChangeColor(rTiles[i], color);
        }


        for (int i = 0; i < lTiles.Count; i++)
        {
            ChangeColor(lTiles[i], color);
        }


        for (int i = 0; i < tTiles.Count; i++)
        {
            ChangeColor(tTiles[i], color);
        }


        for (int i = 0; i < dTiles.Count; i++)
        {
            ChangeColor(dTiles[i], color);
        }
    }

    public void Update()
    {
        // The first release after creation only sets isClicked; each later release runs
        // CheckState.
        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetKeyUp(keyCodeForPress))
        {
            if (isClicked)
            {
                CheckState();
            }
            isClicked = true;
        }



        // While the globally tracked tile has not activated its monster attack range, the lines
        // are repainted with the resting color every frame.
        if (Global.isHighlightMonsterRangeCurrentTile != null && !Global.isHighlightMonsterRangeCurrentTile.wasActivatedHighlightForMonstersAttackRange)
        {
            ColorAfterMouseExit();
        }
    }

    /// <summary>
    /// Ends targeting. If any child was clicked, the controller is destroyed, that child's
    /// OnMouseUp having already passed the click to its floor. If none was clicked, the player's
    /// move distance and path highlight are restored and the action bar button is deselected before
    /// destroying.
    /// </summary>
    public void CheckState()
    {
        int count = 0;
        for (int i = 0; i < allLines.Count; i++)
        {
            BaseEntity entity = null;
            if (allLines[i].GetComponent<PiercingShotTileController>().isClicked)
            {
                PiercingShotTileController tileScript = allLines[i].GetComponent<PiercingShotTileController>();

                entity = tileScript.selfObj.GetComponent<EntityId>().entity;

                // Unity defers Destroy to the end of the frame, so the loop keeps running over
                // allLines after this call.
                if (this.transform.gameObject != null)
                {
                    Destroy(this.transform.gameObject);
                }
            }
            else
            {
                // For each unclicked tile during combat, the path highlight is refreshed if the
                // player still has actions and cleared otherwise.
                if (Global.player.inCombat )
                {
                    if(Global.player.GetActionCount > 0)
                    {
                        Global.player.gameObject.GetComponentInChildren<PathHighlight>().UpdateHighlight();
                    }
                    else
                    {
                        Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
                    }
                }
                count++;
                // True only on the last tile when no tile before it was clicked.
                if (count == allLines.Count && isClicked)
                {
                    Global.player.chip.GetComponentInChildren<PathHighlight>().blockHighlighter = false;
                    Global.player.distanceLeft = tempDistanceLeft;
                    Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
                    ActionBar.inst.currentButton.isSelected = false;

                    if (this.transform.gameObject != null)
                    {
                        Destroy(this.transform.gameObject);
                    }
                }
            }
        }

        // Repeats the cancel path after the loop so an empty allLines, where count 0 equals Count
        // 0, still restores the player and destroys the controller.
        if (count == allLines.Count && isClicked)
        {
            Global.player.chip.GetComponentInChildren<PathHighlight>().blockHighlighter = false;
            Global.player.distanceLeft = tempDistanceLeft;
            Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
            ActionBar.inst.currentButton.isSelected = false;

            if (this.transform.gameObject != null)
            {
                Destroy(this.transform.gameObject);
            }

        }
    }


    /// <summary>
    /// OnDestroy then performs the color and flag cleanup.
    /// </summary>
    public void ClearController()
    {
        if (this.transform.gameObject != null)
        {
            checkMonsterOver = true;
            Destroy(this.transform.gameObject);
        }
    }

    /// <summary>
    /// Creates one child per tile, placed on the tile with a 1 by 0.7 by 1 box collider so Unity
    /// mouse events reach its PiercingShotTileController. All children of one direction share that
    /// direction's list as lineObj, so hovering any tile recolors the whole line.
    /// </summary>
    private void SetTilesInGame(List<GameObject> arr, string name)
    {
        for (int i = 0; i < arr.Count; i++)
        {
            GameObject rLine = new GameObject();
            allLines.Add(rLine);

            rLine.name = name + i.ToString();
            rLine.transform.parent = this.transform;
            rLine.transform.position = arr[i].transform.position;
            rLine.AddComponent<BoxCollider>();
            rLine.GetComponent<BoxCollider>().size = new Vector3(1, 0.7f, 1);


            PiercingShotTileController rLineTileCOntroller = rLine.AddComponent<PiercingShotTileController>();
            rLineTileCOntroller.lineObj = arr;
            rLineTileCOntroller.parent = this;
            rLineTileCOntroller.selfObj = arr[i];



            // A 0.1 half-extent box at the tile finds the floor and chip colliders there; a
            // Monster on the floor marks the child as a monster tile for hover forwarding.
            Collider[] rollider = Physics.OverlapBox(new Vector3(rLine.gameObject.transform.position.x, rLine.gameObject.transform.position.y, rLine.gameObject.transform.position.z), new Vector3(0.1F, 0.1f, 0.1f));
            for (int v = 0; v < rollider.Length; v++)
            {
                if (rollider[v].gameObject.GetComponentInChildren<FloorScript>())
                {
                    rLineTileCOntroller.floorScript = rollider[v].gameObject.GetComponentInChildren<FloorScript>();
                    if (rollider[v].gameObject.GetComponentInChildren<FloorScript>().entityAbove is Monster)
                    {
                        rLineTileCOntroller.containsMonster = true;
                    }
                }
                else if (rollider[v].gameObject.GetComponentInChildren<HighlightScriptChip>())
                {
                    rLineTileCOntroller.highlightScriptChip = rollider[v].gameObject.GetComponentInChildren<HighlightScriptChip>();
                }
            }
        }
    }



    /// <summary>
    /// Tiles whose entity is not revealed are left untouched; otherwise the first child
    /// MeshRenderer gets the color and is switched on.
    /// </summary>
    private void ChangeColor(GameObject obj, Color color)
    {
        if (obj.GetComponent<EntityId>().entity.isRevealed)
        {
            MeshRenderer rMeshRen = null;

            rMeshRen = obj.GetComponentInChildren<MeshRenderer>();
            rMeshRen.material.color = color;
            obj.GetComponentInChildren<MeshRenderer>().enabled = true;
        }
    }

    /// <summary>
    /// Undoes FillTiles: re-enables the enemy range highlight, unblocks the player's path
    /// highlighter, paints all line tiles white and lets the monster tiles show their range
    /// highlight again.
    /// </summary>
    public void OnDestroy()
    {
        Global.canUseEnemyRangeHihglight = true;

        Global.isHighlightMonsterRange = false;
        Global.player.chip.GetComponentInChildren<PathHighlight>().blockHighlighter = false;
        for (int i = 0; i < rTiles.Count; i++)
        {
            ChangeColor(rTiles[i], Color.white);
        }


        for (int i = 0; i < lTiles.Count; i++)
        {
            ChangeColor(lTiles[i], Color.white);
        }


        for (int i = 0; i < tTiles.Count; i++)
        {
            ChangeColor(tTiles[i], Color.white);
        }


        for (int i = 0; i < dTiles.Count; i++)
        {
            ChangeColor(dTiles[i], Color.white);
        }

        if (overedFloorTilesWithMonsters != null)
        {
            for (int i = 0; i < overedFloorTilesWithMonsters.Count; i++)
            {
                overedFloorTilesWithMonsters[i].dontUseEnemyRangeHighlight = false;
            }
        }


    }
}


/// <summary>
/// Sits on each child created by SetTilesInGame and relays pointer events for one tile.
/// </summary>
public class PiercingShotTileController : MonoBehaviour
{
    /// <summary>
    /// The whole direction list this tile belongs to, shared with the controller.
    /// </summary>
    public List<GameObject> lineObj;
    public GameObject selfObj;
    public PiercingShotController parent;

    /// <summary>
    /// When true, hover leaves the line colors alone, and leaving a monster tile asks the parent to
    /// repaint flagged tiles instead.
    /// </summary>
    public bool dontColor;
    public bool containsMonster;
    public FloorScript floorScript;
    public HighlightScriptChip highlightScriptChip;

    Color color = new Color(1, 0, 1, 1);
    Color overColor = new Color(0, 1, 1, 1);

    public bool isClicked;


    /// <summary>
    /// Unity calls this when the pointer enters the child's box collider. A monster tile also
    /// passes the enter to its floor and chip, switching off the floor's enemy range highlight
    /// first.
    /// </summary>
    public void OnMouseEnter()
    {
        if (!dontColor)
        {
            for (int i = 0; i < lineObj.Count; i++)
            {
                ChangeColor(lineObj[i], overColor);
            }
        }


        if (containsMonster)
        {
            parent.monsterIsOvered = true;
            floorScript.dontUseEnemyRangeHighlight = true;
            floorScript.OnMouseEnter();
            highlightScriptChip.OnMouseEnter();
        }
    }

    /// <summary>
    /// Mirror of OnMouseEnter: floor and chip receive the exit before the floor's range highlight
    /// flag is cleared.
    /// </summary>
    public void OnMouseExit()
    {
        if (!dontColor)
        {
            for (int i = 0; i < lineObj.Count; i++)
            {
                ChangeColor(lineObj[i], color);
            }
        }


        if (containsMonster)
        {
            floorScript.OnMouseExit();
            floorScript.dontUseEnemyRangeHighlight = false;
            highlightScriptChip.OnMouseExit();
            parent.monsterIsOvered = false;

            if (dontColor)
            {
                parent.ResetColorAfterMouseExit();
            }
        }
    }

    /// <summary>
    /// The flag is read by the parent's CheckState on the next release; the floor receives a
    /// simulated mouse down at once.
    /// </summary>
    public void OnMouseUp()
    {
        isClicked = true;
        floorScript.SimulatOnMouseDown();
    }


    /// <summary>
    /// Same as the parent's ChangeColor except that the renderer is enabled before the color is
    /// set.
    /// </summary>
    private void ChangeColor(GameObject obj, Color color)
    {
        if (obj.GetComponent<EntityId>().entity.isRevealed)
        {
            MeshRenderer rMeshRen = null;

            rMeshRen = obj.GetComponentInChildren<MeshRenderer>();
            obj.GetComponentInChildren<MeshRenderer>().enabled = true;
            rMeshRen.material.color = color;
        }
    }
}
