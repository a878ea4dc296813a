/*
 * Builds and runs the targeting overlay for a straight-line attack skill. FillTiles collects
 * unbroken runs of passable floor tiles along the four axis directions from startPosition, paints
 * them magenta while saving their earlier colours, and spawns one child GameObject per tile
 * carrying a collider and a PiercingAttackTileControler. Those tile controllers write
 * monsterIsOvered, overedFloorTileWithMonster and isClicked back into this controller. Update
 * turns mouse or key releases into CheckState, which either records the attack as executed or
 * deselects. Deselect, CheckState and ClearController all end by destroying this object. OnDestroy
 * then restores tile colours, player distance and shared highlight state, or hands the board to
 * another selected skill's controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class PiercingAttackController : MonoBehaviour
{
    public BaseSkill skill;
    public KeyCode keyCodeForPress;
    /// <summary>
    /// Per-direction runs of floor tiles, nearest first. Each list lines up by index with the same
    /// key's lists in defaultTileColors and tilesColorStates; FillTiles fills all three together
    /// and OnDestroy relies on that when restoring colours.
    /// </summary>
    private Dictionary<string, List<GameObject>> tiles = new Dictionary<string, List<GameObject>>() { { "left", new List<GameObject>() }, { "right", new List<GameObject>() }, { "top", new List<GameObject>() }, { "down", new List<GameObject>() } };
    /// <summary>
    /// Colour each tile had before FillTiles painted it, or white for tiles flagged as in range of
    /// the hovered monster.
    /// </summary>
    private Dictionary<string, List<Color>> defaultTileColors = new Dictionary<string, List<Color>>() { { "left", new List<Color>() }, { "right", new List<Color>() }, { "top", new List<Color>() }, { "down", new List<Color>() } };
    /// <summary>
    /// True when the tile at the same index is in entityAboveNearTilesOfRange of
    /// overedFloorTileWithMonster. FillTiles leaves such tiles unpainted, and
    /// ResetColorAfterMouseExit repaints them.
    /// </summary>
    private Dictionary<string, List<bool>> tilesColorStates = new Dictionary<string, List<bool>>() { { "left", new List<bool>() }, { "right", new List<bool>() }, { "top", new List<bool>() }, { "down", new List<bool>() } };
    /// <summary>
    /// One generated child object per collected tile, in right, left, top, down order; CheckState
    /// scans them for a clicked tile.
    /// </summary>
    public List<GameObject> allLines = new List<GameObject>();
    /// <summary>
    /// Half-extent of the physics boxes along the search axis, so the search reaches about
    /// tilesCount units on either side of startPosition.
    /// </summary>
    public int tilesCount;
    /// <summary>
    /// Movement distance written back to the player by Deselect and, when no attack was executed,
    /// by OnDestroy.
    /// </summary>
    public int tempDistanceLeft;
    public Vector3 startPosition;
    /// <summary>
    /// Magenta, the colour of line tiles that are not under the mouse.
    /// </summary>
    Color color = new Color(1f, 0f, 1f, 1f);
    /// <summary>
    /// Set by Update after the first release event and by a tile's OnMouseUp. While it is false, a
    /// release only arms it instead of running CheckState.
    /// </summary>
    public bool isClicked;
    public bool firstActivation;
    /// <summary>
    /// When true, FillTiles records any collected tile whose monster attack range highlight is
    /// active as overedFloorTileWithMonster.
    /// </summary>
    bool checkMonsterOver = true;
    /// <summary>
    /// Set by CheckState when a click on a monster tile is accepted. If it is still false at
    /// destroy, the saved distance is given back to the player and to other skills' controllers.
    /// </summary>
    bool executed;
    /// <summary>
    /// True while the mouse is over a generated tile holding a monster; CheckState accepts a click
    /// only while this holds.
    /// </summary>
    public bool monsterIsOvered = false;
    public FloorScript overedFloorTileWithMonster = null;

    /// <summary>
    /// Needs startPosition, tilesCount and skill to be set first. Turns off the global enemy range
    /// highlight while the overlay is built, then resolves the key that ends targeting.
    /// </summary>
    public void FillTiles()
    {
        Global.canUseEnemyRangeHihglight = false;
        // keyPressed is one-based, so a value of 3 becomes index 2 and Alpha3. Values outside 1 to
        // 7 leave the key as it was.
        SetKeyCodeAtPress(ActionBar.inst.keyPressed - 1);
        // KeyCode 0 is KeyCode.None, so no key was resolved; fall back to the slot holding a skill
        // with this skill's name.
        if (keyCodeForPress == 0)
        {
            int index = -1;
            for (int i = 0; i < ActionBar.inst.skillButtons.Length; i++) {
                if (ActionBar.inst.skillButtons[i].skill != null && ActionBar.inst.skillButtons[i].skill.name == skill.name) {
                    index = i;
                    break;
                }
            }
            if (index > -1) {
                SetKeyCodeAtPress(index);
            }
        }

        
        // The first box spans tilesCount units on each side of startPosition along x, the second
        // along z. Each is a quarter unit thick, so only the row and column through startPosition
        // are hit.
        Collider[] lTiles = Physics.OverlapBox(startPosition, new Vector3(tilesCount, 0.25f, 0.25f));
        Collider[] tTiles = Physics.OverlapBox(startPosition, new Vector3(0.25f, 0.25f, tilesCount));
        // Sorting by distance lets each direction loop walk outward from startPosition. Tiles from
        // both sides interleave, so every loop filters by side.
        Array.Sort<Collider>(lTiles, delegate (Collider x, Collider z) { return Vector3.Distance(startPosition, x.transform.position).CompareTo(Vector3.Distance(startPosition, z.transform.position)); });
        Array.Sort<Collider>(tTiles, delegate (Collider x, Collider z) { return Vector3.Distance(startPosition, x.transform.position).CompareTo(Vector3.Distance(startPosition, z.transform.position)); });
        for (int i = 0; i < lTiles.Length; i++)
        {
            // Only colliders whose object name contains Floor are candidates; others are skipped
            // without ending the run.
            if (lTiles[i].gameObject.name.Contains("Floor"))
            {
                FloorScript floorScript = lTiles[i].gameObject.GetComponentInChildren<FloorScript>();
                if (floorScript != null)
                {
                    // Clears monster range highlight state on the floor tiles this loop visits
                    // before the right-hand run ends; the top loop does the same along z.
                    floorScript.dontValidatePiercingAttack = false;
                    floorScript.HighlightMonstersAttackRangeMouseExit();
                }
                if (lTiles[i].gameObject.transform.position.x > startPosition.x && floorScript != null)
                {
                    SimpleDoor simpleDoor = null;
                    CrystalHandler crystalHandler = null;
                    if (floorScript.entityAbove != null)
                    {
                        simpleDoor = floorScript.entityAbove as SimpleDoor;
                        crystalHandler = floorScript.entityAbove.gameObject.GetComponentInChildren<CrystalHandler>();
                    }
                    // A tile is passable when it is empty, holds a Character, holds a crystal, or
                    // holds a SimpleDoor whose doorState is true. Anything else ends the
                    // right-hand run before that tile.
                    if (floorScript.entityAbove == null || floorScript.entityAbove is Character || crystalHandler != null || (floorScript.entityAbove is SimpleDoor && simpleDoor.doorState))
                    {
                        {
                            // Positions are compared exactly, so tiles must sit one whole unit
                            // apart. Example: with startPosition.x at 3 and floors at 4, 5 and 7,
                            // tiles 4 and 5 are added, then 7 is not one step past 5 and ends the
                            // run.
                            if (lTiles[i].gameObject.transform.position.x - 1 == startPosition.x || tiles["right"].Count > 0 && (lTiles[i].gameObject.transform.position.x - 1 == tiles["right"][tiles["right"].Count - 1].transform.position.x))
                            {
                                // Each added tile gets a matching false colour-state entry so the
                                // indexes stay aligned.
                                tiles["right"].Add(lTiles[i].gameObject);
                                tilesColorStates["right"].Add(false);
                                if (checkMonsterOver) {
                                    FloorScript floor = lTiles[i].gameObject.GetComponent<FloorScript>();
                                    // The tile's own FloorScript is checked here; a later match
                                    // overwrites an earlier one, across all four loops.
                                    if (floor != null && floor.wasActivatedHighlightForMonstersAttackRange) {
                                        overedFloorTileWithMonster = floor;
                                    }
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        // A second pass over the same x hits builds the left-hand run; here x + 1 must equal
        // startPosition.x or the x of the last added tile.
        for (int i = 0; i < lTiles.Length; i++)
        {

            if (lTiles[i].gameObject.name.Contains("Floor"))
            {
                FloorScript fScript = lTiles[i].gameObject.GetComponentInChildren<FloorScript>();
                if (lTiles[i].gameObject.transform.position.x < startPosition.x && fScript != null)
                {
                    SimpleDoor simpleDoor = null;
                    CrystalHandler crystalHandler = null;
                    if (fScript.entityAbove != null)
                    {
                        simpleDoor = fScript.entityAbove as SimpleDoor;
                        crystalHandler = fScript.entityAbove.gameObject.GetComponentInChildren<CrystalHandler>();
                    }
                    if (fScript.entityAbove == null || fScript.entityAbove is Character || crystalHandler != null || (fScript.entityAbove is SimpleDoor && simpleDoor.doorState))
                    {

                        if (lTiles[i].gameObject.transform.position.x + 1 == startPosition.x || tiles["left"].Count > 0 && (lTiles[i].gameObject.transform.position.x + 1 == tiles["left"][tiles["left"].Count - 1].transform.position.x))
                        {
                            tiles["left"].Add(lTiles[i].gameObject);
                            tilesColorStates["left"].Add(false);
                            if (checkMonsterOver) {
                                FloorScript floor = lTiles[i].gameObject.GetComponent<FloorScript>();
                                if (floor != null && floor.wasActivatedHighlightForMonstersAttackRange) {
                                    overedFloorTileWithMonster = floor;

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

        // The z box gives the top run (greater z) here and the down run (smaller z) in the next
        // loop, under the same passability and adjacency rules.
        for (int i = 0; i < tTiles.Length; i++)
        {
            if (tTiles[i].gameObject.name.Contains("Floor"))
            {
                FloorScript floorScript = tTiles[i].gameObject.GetComponentInChildren<FloorScript>();
                if (floorScript != null)
                {
                    floorScript.dontValidatePiercingAttack = false;
                    floorScript.HighlightMonstersAttackRangeMouseExit();
                }
                if (tTiles[i].gameObject.transform.position.z > startPosition.z && floorScript != null)
                {
                    SimpleDoor simpleDoor = null;
                    CrystalHandler crystalHandler = null; 
                    if (floorScript.entityAbove != null) {
                        simpleDoor = floorScript.entityAbove as SimpleDoor;
                        crystalHandler = floorScript.entityAbove.gameObject.GetComponentInChildren<CrystalHandler>();
                    }
                    if (floorScript.entityAbove == null || floorScript.entityAbove is Character || crystalHandler != null ||( floorScript.entityAbove is SimpleDoor && simpleDoor.doorState))
                    {
                        if (tTiles[i].gameObject.transform.position.z - 1 == startPosition.z || tiles["top"].Count > 0 && (tTiles[i].gameObject.transform.position.z - 1 == tiles["top"][tiles["top"].Count - 1].transform.position.z))
                        {
                            tiles["top"].Add(tTiles[i].gameObject);
                            tilesColorStates["top"].Add(false);
                            if (checkMonsterOver) {
                                FloorScript floor = tTiles[i].gameObject.GetComponent<FloorScript>();
                                if (floor != null && floor.wasActivatedHighlightForMonstersAttackRange) {
                                    overedFloorTileWithMonster = floor;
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

        for (int i = 0; i < tTiles.Length; i++)
        {
            if (tTiles[i].gameObject.name.Contains("Floor"))
            {
                FloorScript fScript = tTiles[i].gameObject.GetComponentInChildren<FloorScript>();
                if (tTiles[i].gameObject.transform.position.z < startPosition.z && fScript != null)
                {
                    SimpleDoor simpleDoor = null;
                    CrystalHandler crystalHandler = null;
                    if (fScript.entityAbove != null)
                    {
                        simpleDoor = fScript.entityAbove as SimpleDoor;
                        crystalHandler = fScript.entityAbove.gameObject.GetComponentInChildren<CrystalHandler>();
                    }
                    if (fScript.entityAbove == null || fScript.entityAbove is Character || crystalHandler != null || (fScript.entityAbove is SimpleDoor && simpleDoor.doorState))
                    {
                        if (tTiles[i].gameObject.transform.position.z + 1 == startPosition.z || tiles["down"].Count > 0 && (tTiles[i].gameObject.transform.position.z + 1 == tiles["down"][tiles["down"].Count - 1].transform.position.z))
                        {
                            tiles["down"].Add(tTiles[i].gameObject);
                            tilesColorStates["down"].Add(false);
                            if (checkMonsterOver) {
                                FloorScript floor = tTiles[i].gameObject.GetComponent<FloorScript>();
                                if (floor != null && floor.wasActivatedHighlightForMonstersAttackRange) {
                                    overedFloorTileWithMonster = floor;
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
        // When no collected tile has an active monster highlight, the globally highlighted monster
        // tile is adopted and its own highlight switched off.
        if (overedFloorTileWithMonster == null && Global.isHighlightMonsterRangeCurrentTile != null) {
            overedFloorTileWithMonster = Global.isHighlightMonsterRangeCurrentTile;
            overedFloorTileWithMonster.dontValidatePiercingAttack = false;
            overedFloorTileWithMonster.HighlightMonstersAttackRangeMouseExit();
        }
        // Must run after every tile has a colour-state entry, because it indexes tilesColorStates
        // by the tiles' indexes.
        ValidateTileColorAndCheckWithMonsterColor();
        
        foreach (var item in tiles)
        {
            
            for (int i = 0; i < tiles[item.Key].Count; i++)
            {
                // Tiles recoloured in this loop store their colour; in-range tiles store white.
                if (tilesColorStates[item.Key][i] == false)
                {
                    MeshRenderer meshRenderer = tiles[item.Key][i].GetComponentInChildren<MeshRenderer>();
                    // Reads the colour before ChangeColor overwrites it, so OnDestroy can put it
                    // back.
                    defaultTileColors[item.Key].Add(meshRenderer.material.color);
                    ChangeColor(tiles[item.Key][i], color);
                }
                else
                {
                    defaultTileColors[item.Key].Add(Color.white);
                }
            }

        }

        // Child objects are made in right, left, top, down order, which fixes the order in which
        // CheckState scans allLines.
        SetTilesInGame(tiles["right"], "rTiles");
        SetTilesInGame(tiles["left"], "lTiles");
        SetTilesInGame(tiles["top"], "tTiles");
        SetTilesInGame(tiles["down"], "dTiles");
    }

    /// <summary>
    /// Maps a zero-based slot index from 0 to 6 onto the number keys Alpha1 to Alpha7; any other
    /// index, including -1, keeps the current keyCodeForPress.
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
    /// Flags each collected tile as in range when the hovered monster tile lists it in
    /// entityAboveNearTilesOfRange. With no hovered monster tile, the flags stay as they are.
    /// </summary>
    public void ValidateTileColorAndCheckWithMonsterColor() {
        if (overedFloorTileWithMonster == null) {
            return;
        }
        foreach (var item in tiles) {
            for (int i = 0; i < tiles[item.Key].Count; i++) {
                if (overedFloorTileWithMonster.entityAboveNearTilesOfRange.Contains(tiles[item.Key][i].GetComponent<FloorScript>())) {
                    tilesColorStates[item.Key][i] = true;
                } else {
                    tilesColorStates[item.Key][i] = false;
                }
            }
        }
    }
    /// <summary>
    /// Repaints only the tiles flagged by ValidateTileColorAndCheckWithMonsterColor back to
    /// magenta.
    /// </summary>
    public void ResetColorAfterMouseExit() {
        foreach (var item in tiles) {
            for (int i = 0; i < tiles[item.Key].Count; i++) {
                if (tilesColorStates[item.Key][i]) {
                    ChangeColor(tiles[item.Key][i], color);
                }
            }
        }
    }

    /// <summary>
    /// Repaints every collected tile magenta, whatever its colour-state flag.
    /// </summary>
    public void ColorAfterMouseExit() {
        foreach (var item in tiles) {
            for (int i = 0; i < tiles[item.Key].Count; i++) {
                    ChangeColor(tiles[item.Key][i], color);
            }
        }
    }


    void Start()
    {
        
        // Ending the turn cancels targeting; OnDestroy removes this handler so a destroyed
        // controller is not called.
        ActionBar.inst.onEndTurn += Deselect;
    }
   
    public void Update()
    {
        // A left or right mouse release, the skill key's release, or having no skill selected
        // counts as an ending event. While isClicked is false the event only sets it; later events
        // run CheckState. With no skill selected this is true every frame, so CheckState runs from
        // the second such frame on.
        if(Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetKeyUp(keyCodeForPress) || ActionBar.inst.HasSkillSelected() == false)
        {
            if (isClicked)
            {
                
                CheckState();
            }
            isClicked = true;
        }
        // While a global monster range tile is recorded but its highlight is off, all line tiles
        // are repainted magenta every frame.
        if (Global.isHighlightMonsterRangeCurrentTile != null && !Global.isHighlightMonsterRangeCurrentTile.wasActivatedHighlightForMonstersAttackRange) {
            ColorAfterMouseExit();
        }
    }


    /// <summary>
    /// Cancels targeting: unblocks the path highlighter, restores the player's saved movement
    /// distance, clears the path highlight and the button's selection, then destroys this object,
    /// which runs OnDestroy.
    /// </summary>
    void Deselect()
    {
        Global.player.chip.GetComponentInChildren<PathHighlight>().blockHighlighter = false;
        // OnDestroy, run after the Destroy below, sets this back to false.
        skill.piercingAttackValidation = true;
        Global.player.distanceLeft = tempDistanceLeft;
        
        Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();  
        if (IsSelected())
        {
            ActionBar.inst.currentButton.isSelected = false;
        }
        if (transform.gameObject != null)
        {
            
            Destroy(transform.gameObject);
        }
    }
    /// <summary>
    /// True only when the action bar's current button is one of its skill buttons and holds a skill
    /// with this skill's name.
    /// </summary>
    bool IsSelected()
    {
        foreach (ActionBarButton item in ActionBar.inst.skillButtons)
        {
            if (item == ActionBar.inst.currentButton && item.skill != null && item.skill.name == skill.name)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Looks for a generated tile that was clicked while a monster tile is hovered. Such a click
    /// marks the attack as executed and destroys the controller; if no line had an accepted click,
    /// the path highlight is refreshed and targeting is cancelled.
    /// </summary>
    public void CheckState()
    {
        
        // x counts lines without an accepted click. Only when it reaches allLines.Count, such as 6
        // of 6, does the controller deselect; with no lines at all, nothing happens.
        int x = 0;
        for (int i = 0; i < allLines.Count; i++)
        {
            BaseEntity instance = null;
            if (allLines[i].GetComponent<PiercingAttackTileControler>().isClicked && monsterIsOvered)
            {
                
                PiercingAttackTileControler pATileController = allLines[i].GetComponent<PiercingAttackTileControler>();
                instance = pATileController.selfObj.GetComponent<EntityId>().entity;
                skill.createPiercingAttackAction = true;
                executed = true;
                // Range is first measured to the monster's location. A monster with gridSize 2
                // still counts as executed unless exactly four of its grid coordinates are beyond
                // skill.range; any other size is rejected outright.
                if (Vector2.Distance(Global.player.location, pATileController.floorScript.entityAbove.location) > skill.range)
                {
                    //for 4x4 monsters
                    int checkTilesTooFarAway = 0;
                    if (pATileController.floorScript.entityAbove.gridSize == 2)
                    {
                        for (int z  = 0; z < pATileController.floorScript.entityAbove.GetCharacterGridCoordinates.Count; z++)
                        {
                            if (Vector2.Distance(Global.player.location, pATileController.floorScript.entityAbove.GetCharacterGridCoordinates[z]) > skill.range)
                            {
                                checkTilesTooFarAway++;
                            }
                        }
                        
                    }
                    else
                    {
                        checkTilesTooFarAway = 4;
                    }

                    if (checkTilesTooFarAway == 4)
                    {
                        executed = false;
                    }

                }

                // Unity defers Destroy to the end of the frame, so the loop finishes and OnDestroy
                // then reads executed.
                if (transform.gameObject != null)
                {
                    Destroy(transform.gameObject);
                }
                
                
            }
            else
            {
                // In combat the path highlight is redrawn while actions remain and cleared
                // otherwise; this runs once for every line without an accepted click.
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
                x++;
                if (x == allLines.Count)
                {
                    if (isClicked)
                    {
                        Deselect();
                    }
                    
                }

            }
            
        }

    }

    /// <summary>
    /// Destroys the overlay without changing executed, so OnDestroy restores colours and distance
    /// as for any other teardown.
    /// </summary>
    public void ClearController()
    {
        if(transform.gameObject != null)
        {
            checkMonsterOver = true;
            Destroy(transform.gameObject);
        }
    }

    /// <summary>
    /// Creates one child object per tile at the tile's position, named with the prefix plus the
    /// index, such as rTiles0. Its 1 by 0.7 by 1 box collider lets Unity mouse events reach its
    /// PiercingAttackTileControler. Every controller in a run shares that run's list as lineObj, so
    /// hovering one tile recolours the whole direction.
    /// </summary>
    void SetTilesInGame(List<GameObject> arr, string name)
    {
        for (int i = 0; i < arr.Count; i++)
        {
            GameObject line = new GameObject();
            allLines.Add(line);
            line.name = name + i.ToString();
            line.transform.parent = this.transform;
            line.transform.position = arr[i].transform.position;
            line.AddComponent<BoxCollider>();
            line.GetComponent<BoxCollider>().size = new Vector3(1f,0.7f,1f);
            PiercingAttackTileControler pierCon = line.AddComponent<PiercingAttackTileControler>();
            pierCon.lineObj = arr;
            pierCon.parent = this;
            pierCon.selfObj = arr[i];
            
            // A probe with 0.1 half-extents at the tile's position finds the floor script and any
            // highlight chip there. A collider carrying a FloorScript is not also checked for a
            // chip; containsMonster is set when the floor holds a Monster.
            Collider[] col = Physics.OverlapBox(new Vector3(line.gameObject.transform.position.x, line.gameObject.transform.position.y, line.gameObject.transform.position.z)
                    , new Vector3(.1f, .1f, .1f));
            for (int z = 0; z < col.Length; z++)
            {
                if (col[z].gameObject.GetComponentInChildren<FloorScript>())
                {
                    if (col[z].gameObject.GetComponentInChildren<FloorScript>().entityAbove is Monster)
                    {
                        pierCon.containsMonster = true;
                    }
                    pierCon.floorScript = col[z].gameObject.GetComponentInChildren<FloorScript>();
                }else if (col[z].gameObject.GetComponentInChildren<HighlightScriptChip>())
                {
                    pierCon.highlightScriptChip = col[z].gameObject.GetComponentInChildren<HighlightScriptChip>();
                }
            }
        }
    }

    /// <summary>
    /// Needs an EntityId on the tile; unrevealed tiles keep their current colour and renderer
    /// state.
    /// </summary>
    void ChangeColor(GameObject obj, Color color)
    {

        if (obj.GetComponent<EntityId>().entity.isRevealed)
        {
            // Changing Color
            MeshRenderer rend = null;
            rend = obj.GetComponentInChildren<MeshRenderer>();
            rend.material.color = color;
            obj.GetComponentInChildren<MeshRenderer>().enabled = true;
        }


    }

    /// <summary>
    /// Tears down the overlay. If no attack was executed, the saved movement distance is first
    /// handed to the player's Targeted Quake and Fire Breath controllers.
    /// </summary>
    public void OnDestroy() {
        ActionBar.inst.onEndTurn -= Deselect;

        if (!executed) {
            for (int i = 0; i < Global.player.skills.Length; i++) {
                if (Global.player.skills[i] != null && Global.player.skills[i].targetedQuakeController != null && Global.player.skills[i].targetedQuakeController.GetComponent<TargetedQuakeController>() != null) {
                    Global.player.skills[i].targetedQuakeController.GetComponent<TargetedQuakeController>().tempDistanceLeft = tempDistanceLeft;
                }
                if (Global.player.skills[i] != null && Global.player.skills[i].fireBreathController != null && Global.player.skills[i].fireBreathController.GetComponent<FireBreathController>() != null) {
                    Global.player.skills[i].fireBreathController.GetComponent<FireBreathController>().tempDistanceLeft = tempDistanceLeft;
                }
            }
        }
        Global.canUseEnemyRangeHihglight = false;
        skill.piercingAttackValidation = false;
        skill.createPiercingAttackAction = false;
        // Restores each tile's saved colour by index, relying on defaultTileColors matching tiles
        // one for one.
        foreach (var item in tiles)
        {

            for (int i = 0; i < tiles[item.Key].Count; i++)
            {
                ChangeColor(tiles[item.Key][i], defaultTileColors[item.Key][i]);
            }

        }    
        
        // If another unlocked skill is selected on the current button, its controller rebuilds its
        // own overlay and this method returns early. canUseEnemyRangeHihglight then stays false,
        // and the player's distance is not restored here.
        ActionBarButton actionBarButton = ActionBar.inst.currentButton;
        if (actionBarButton.isSelected && actionBarButton.skill != null && actionBarButton.buttonState != ButtonState.Locked)
        {
            // This local shadows the skill field and holds the selected button's skill.
            BaseSkill skill = actionBarButton.skill;
            if (skill.name == "Targeted Quake" && skill.targetedQuakeController != null)
            {
                skill.targetedQuakeController.GetComponent<TargetedQuakeController>().FillTiles();
                return;
            }
            else if (actionBarButton.skill.name == "Fire Breath" && actionBarButton.skill.fireBreathController != null)
            {
                skill.fireBreathController.GetComponent<FireBreathController>().FillTiles();
                return;
            }
            else if (actionBarButton.skill.name == "Piercing Attack" && actionBarButton.skill.piercingAttackController != null)
            {
                // A selected piercing attack with its own controller also returns early, leaving
                // the shared state as set above.
                return;
            }
            
            
        }
        
        

        // Reached only when no other skill takes over; the player's movement distance comes back
        // only if the attack was not executed.
        if (!executed)
        {
            Global.player.distanceLeft = tempDistanceLeft;
        }

        Global.canUseEnemyRangeHihglight = true;
        skill.piercingAttackValidation = false;
        skill.createPiercingAttackAction = false;
        Global.player.chip.GetComponentInChildren<PathHighlight>().blockHighlighter = false;
        


        foreach (var item in tiles)
        {
            for (int i = 0; i < tiles[item.Key].Count; i++)
            {
                ChangeColor(tiles[item.Key][i], defaultTileColors[item.Key][i]);
            }
        }

        // Redraws the globally hovered monster tile. Its range colours are reset to white, then a
        // synthetic exit, a cleared flag and an enter make it rebuild its highlight.
        if (Global.isHighlightMonsterRangeCurrentTile != null) {
            overedFloorTileWithMonster = Global.isHighlightMonsterRangeCurrentTile; 
            if (Global.isHighlightMonsterRange && overedFloorTileWithMonster.entityAboveNearTilesOfRangeColor != null) {
                for (int i = 0; i < overedFloorTileWithMonster.entityAboveNearTilesOfRangeColor.Length; i++) {
                    if (overedFloorTileWithMonster.entityAboveNearTilesOfRangeColor[i] != Color.white) {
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
