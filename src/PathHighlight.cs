/*
 * Colours the floor tiles a character can walk to this turn and the tiles of enemies the player
 * can hit, and outlines both regions with border segments. LateUpdate decides each frame whether
 * to rebuild the movement highlight through UpdateHighlight, clear it, or show only enemy targets.
 * UpdateHighlight gathers nearby tile colliders and keeps those ValidateTile can reach by
 * pathfinding within distanceLeft. ChangeColor then tints them, AddBorderLine outlines them and
 * EnemyHighlight marks attack targets. Movement state and enemy state live in separate lists that
 * the border and clear methods cross-check, so tiles and borders of the movement region are left
 * alone when only enemy state is cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PathHighlight : MonoBehaviour, IComparable
{
    private static PathHighlight _instance;

    /// <summary>
    /// When true, LateUpdate never builds the movement highlight and ClearHighlight returns without
    /// clearing anything.
    /// </summary>
    public bool blockHighlighter;

    /// <summary>
    /// Tint palette; this class reads only color[0], for empty reachable tiles and tiles with
    /// non-hostile entities, so it needs at least one entry before ChangeColor colours such a tile.
    /// </summary>
    public Color[] color;

    private UpdateCharacterRoom _characterInfo;

    /// <summary>
    /// When true, AddBorderLine recolours every movement border to (0.1, 0.1, 1, 1) after placing
    /// them, overriding the red set for tiles holding hostile monsters.
    /// </summary>
    public bool changeBorderColorOnOverOnMonsters;

    private List<UnityEngine.Material> materials = new List<UnityEngine.Material>();

    /// <summary>
    /// Renderers tinted by EnemyHighlight; ClearEnemyHighlight resets them to white unless they
    /// also appear in renderers.
    /// </summary>
    private List<MeshRenderer> enemyRenderers = new List<MeshRenderer>();

    /// <summary>
    /// Renderers touched by ChangeColor; an empty list is one condition for showHighlight to turn
    /// itself on, so once a highlight is drawn LateUpdate stops rebuilding it.
    /// </summary>
    private List<MeshRenderer> renderers = new List<MeshRenderer>();

    private List<UnityEngine.Material> enemyMaterials = new List<UnityEngine.Material>();

    /// <summary>
    /// Grid coordinates from MathHelper.TranslateVector known to be reachable, including every step
    /// of accepted paths; ValidateTile uses it as a shortcut and the border methods use it to find
    /// region edges.
    /// </summary>
    public List<Vector2> validPositions = new List<Vector2>();

    /// <summary>
    /// Grid coordinates of enemy tiles, index-aligned with validEnemyTiles; no movement border is
    /// drawn toward a position listed here.
    /// </summary>
    private List<Vector2> validEnemyPosition = new List<Vector2>();

    /// <summary>
    /// Tile objects accepted by ValidateTile; ChangeColor and AddBorderLine iterate it and
    /// ClearHighlight empties it.
    /// </summary>
    public List<GameObject> validTiles = new List<GameObject>();

    /// <summary>
    /// Tiles under revealed enemies that the current skill can reach; filled by EnemyHighlight and
    /// emptied by ClearEnemyHighlight.
    /// </summary>
    public List<GameObject> validEnemyTiles = new List<GameObject>();

    /// <summary>
    /// Scratch holder for the latest GetPathTileLocations result; every use checks it for null
    /// first.
    /// </summary>
    private List<Vector2> tempList;

    /// <summary>
    /// Border segments around the movement region; ClearHighlight destroys them, and
    /// ClearEnemyHighlight will not destroy an enemy border that is also listed here.
    /// </summary>
    public List<GameObject> borders = new List<GameObject>();

    private List<GameObject> enemyBorders = new List<GameObject>();

    private GameObject geometry;

    /// <summary>
    /// Template that every border segment is cloned from; being static, it is shared by all
    /// PathHighlight instances.
    /// </summary>
    private static GameObject _border;

    /// <summary>
    /// Counter written into the name of each entity examined in ValidateTile's character branch,
    /// then incremented.
    /// </summary>
    private int index;

    /// <summary>
    /// When false, LateUpdate returns at once and highlights change only through direct calls.
    /// </summary>
    public bool runLateUpdate = true;

    /// <summary>
    /// Set by EnemyHighlight and reset by ClearEnemyHighlight; LateUpdate checks it so the idle
    /// enemy-only highlight is built once rather than every frame.
    /// </summary>
    private bool highlighted;

    /// <summary>
    /// Request stored through the showHighlight setter; the getter drops it once distanceLeft
    /// reaches 0.
    /// </summary>
    private bool _showHightlight;

    /// <summary>
    /// Found with FindObjectOfType on first use and cached; while no instance exists the field
    /// stays null and the search repeats on every access.
    /// </summary>
    public static PathHighlight inst
    {
        get
        {
            if (PathHighlight._instance == null)
            {
                PathHighlight._instance = UnityEngine.Object.FindObjectOfType<PathHighlight>();
            }
            return PathHighlight._instance;
        }
    }

    /// <summary>
    /// Falls back to the UpdateCharacterRoom on this object or a parent the first time it is read;
    /// the setter replaces it, and setting null causes a fresh search on the next read.
    /// </summary>
    public UpdateCharacterRoom characterInfo
    {
        get
        {
            if (this._characterInfo == null)
            {
                this._characterInfo = base.gameObject.GetComponentInParent<UpdateCharacterRoom>();
            }
            return this._characterInfo;
        }
        set
        {
            this._characterInfo = value;
        }
    }

    /// <summary>
    /// Loaded from the Resources path Prefabs/Border and instantiated once on first use; SetBorder
    /// clones this scene instance rather than the prefab, so the template itself stays in the
    /// scene.
    /// </summary>
    private GameObject border
    {
        get
        {
            if (PathHighlight._border == null)
            {
                PathHighlight._border = UnityEngine.Object.Instantiate<GameObject>(Resources.Load("Prefabs/Border") as GameObject);
                PathHighlight._border.transform.position = new Vector3(666f, 666f, 666f);
            }
            return PathHighlight._border;
        }
    }

    /// <summary>
    /// Turns on by itself when this character is the dungeon's current character, in combat, idle,
    /// not Immobilized, with distance left and nothing highlighted yet (renderers empty). Otherwise
    /// it returns the value stored through the setter while distanceLeft is above 0. Once
    /// distanceLeft is 0 the stored flag is cleared. Example: a manual true with distanceLeft 2
    /// reads true; after moving down to distanceLeft 0 it reads false and stays false until it is
    /// set again or the automatic conditions hold.
    /// </summary>
    public bool showHighlight
    {
        get
        {
            if (this.characterInfo.thisCharacter.inCombat && this.renderers.Count == 0 && this.characterInfo.thisCharacter == Global.dungeonController.currentCharacter && this.characterInfo.thisCharacter.currentAction == null && this.characterInfo.thisCharacter.distanceLeft > 0 && !this.characterInfo.thisCharacter.characterStatus.Contains(CharacterStatus.Immobilized))
            {
                return true;
            }
            if (this._showHightlight && this.characterInfo.thisCharacter.distanceLeft > 0)
            {
                return this._showHightlight;
            }
            this._showHightlight = false;
            return false;
        }
        set
        {
            this._showHightlight = value;
        }
    }

    public PathHighlight()
    {
    }

    /// <summary>
    /// Runs after all Update calls each frame and picks one outcome: rebuild the movement
    /// highlight; clear it when another character has the turn or this one is acting; show only
    /// enemy targets once this idle character has spent its distance; or keep rebuilding enemy
    /// targets while it is Immobilized and the player holds the turn.
    /// </summary>
    private void LateUpdate()
    {
        if (!this.runLateUpdate)
        {
            return;
        }
        // Global.isHighlightMonsterRange also suppresses the rebuild, so the movement highlight is
        // not redrawn while that mode is on.
        if (this.showHighlight && Global.dungeonController.dungeonIsLoaded && !this.blockHighlighter && !Global.isHighlightMonsterRange)
        {
            this.UpdateHighlight();
            return;
        }
        if (this.characterInfo.thisCharacter.currentAction != null || Global.dungeonController.currentCharacter != this.characterInfo.thisCharacter)
        {
            // Clearing only happens while a movement or enemy highlight exists, so once it is gone
            // the frames on other turns do nothing here.
            if (this.renderers.Count > 0 || this.enemyMaterials.Count > 0)
            {
                this.ClearHighlight();
                // An Immobilized character still gets its attack targets redrawn after the clear.
                if (this.characterInfo.thisCharacter.characterStatus.Contains(CharacterStatus.Immobilized))
                {
                    this.ClearEnemyHighlight(false);
                    this.EnemyHighlight();
                }
            }
        }
        else if (this.characterInfo.thisCharacter.currentAction == null && Global.dungeonController.currentCharacter == this.characterInfo.thisCharacter && this.characterInfo.thisCharacter.distanceLeft == 0 && !this.highlighted && !this.showHighlight)
        {
            // Reached when this character has the turn, is idle and has no distance left: the
            // movement highlight is replaced by enemy targets, and highlighted becomes true so
            // this branch does not repeat next frame.
            this.ClearHighlight();
            this.ClearEnemyHighlight(false);
            this.EnemyHighlight();
        }
        else if (this.characterInfo.thisCharacter.characterStatus.Contains(CharacterStatus.Immobilized) && Global.dungeonController.currentCharacter == Global.player)
        {
            // Unlike the branch above, this one has no highlighted check, so the enemy highlight
            // is cleared and rebuilt on every frame the condition holds.
            this.ClearHighlight();
            this.ClearEnemyHighlight(false);
            this.EnemyHighlight();
        }
    }

    /// <summary>
    /// Appends to the enemy lists without emptying them, so calling it twice adds the same tiles
    /// again; UpdateHighlight and LateUpdate call ClearEnemyHighlight before it, and the call
    /// inside AddBorderLine is cleared and repeated by UpdateHighlight right after.
    /// </summary>
    public void EnemyHighlight()
    {
        Vector2 vector2h = Vector2.zero;
        BaseSkill skill;
        // Targets are judged with the selected action bar skill, or with a fresh auto-attack of
        // the player when none is selected; every check runs from Global.player's cells, not from
        // this component's character.
        if (ActionBar.inst.currentButton != null && ActionBar.inst.currentButton.skill != null && ActionBar.inst.currentButton.isSelected)
        {
            skill = ActionBar.inst.currentButton.skill;
        }
        else
        {
            skill = new AutoAttackSkill(Global.player);
        }
        for (int i = 0; i < Global.dungeonController.characters.Count; i++)
        {
            Character character = Global.dungeonController.characters[i];
            // Skips the player, the player's own minions and prisoners.
            if (character != Global.player && character.behavior.master != Global.player && !(character.behavior is PrisonerBehavior) && skill != null)
            {
                // A target counts when the skill validates from the player's grid cells to the
                // target's, or, for diagonal attacks, when the tiles between them pass the
                // line-of-sight check.
                if (skill.CheckSkillValidation(Global.player.GetCharacterGridCoordinates.ToArray(), character.GetCharacterGridCoordinates.ToArray()) || skill.skillTypes.Contains(SkillType.DiagonalAttack) && skill.ValidateLineOfSight(skill.GetTilesBetweenTarget(Global.player, character, null, null)))
                {
                    // Targets of these three named skills are never marked, even when in range.
                    if (skill.name == "Targeted Quake" || skill.name == "Fire Breath" || skill.name == "Piercing Attack")
                    {
                        continue;
                    }
                    for (int j = 0; j < character.GetTilesUnderCharacter.Length; j++)
                    {
                        // Unrevealed characters can pass the skill test but add no tiles, so
                        // hidden enemies are not shown.
                        if (character.isRevealed)
                        {
                            this.validEnemyTiles.Add(character.GetTilesUnderCharacter[j]);
                            // Reads back the tile just added to store its grid coordinate, keeping
                            // validEnemyTiles and validEnemyPosition index-aligned.
                            vector2h = MathHelper.TranslateVector(this.validEnemyTiles[this.validEnemyTiles.Count - 1].transform.position);
                            this.validEnemyPosition.Add(vector2h);
                        }
                    }
                }
            }
        }
        for (int k = 0; k < this.validEnemyTiles.Count; k++)
        {
            // The first renderer under each enemy tile is enabled and turned red unless its
            // FloorScript has disabeColoring or monster-range mode is on; it is recorded either
            // way so ClearEnemyHighlight can reset it.
            MeshRenderer component = this.validEnemyTiles[k].gameObject.GetComponentInChildren<MeshRenderer>();
            FloorScript str = this.validEnemyTiles[k].gameObject.GetComponentInChildren<FloorScript>();
            component.enabled = true;
            FloorScript componentInChild = component.gameObject.GetComponentInChildren<FloorScript>();
            if (componentInChild != null && !componentInChild.disabeColoring && !Global.isHighlightMonsterRange)
            {
                component.material.color = Color.red;
            }
            this.enemyMaterials.Add(component.material);
            this.enemyRenderers.Add(component);
        }
        if (!Global.isHighlightMonsterRange)
        {
            // In monster-range mode no enemy borders are made.
            this.AddEnemyBorderLine();
        }
        this.highlighted = true;
    }

    /// <summary>
    /// Undoes EnemyHighlight while leaving what also belongs to the movement highlight: renderers
    /// listed in renderers keep their colour, tiles at the same world position as a valid tile stay
    /// enabled, and borders listed in borders survive. With clearAll true it then clears the
    /// movement highlight too and, if the player is in combat with actions left, rebuilds it.
    /// </summary>
    public void ClearEnemyHighlight(bool clearAll = false)
    {
        for (int i = 0; i < this.enemyRenderers.Count; i++)
        {
            FloorScript componentInParent = this.enemyRenderers[i].gameObject.GetComponentInParent<FloorScript>();
            if (componentInParent != null && !componentInParent.disabeColoring && !this.renderers.Contains(this.enemyRenderers[i]))
            {
                this.enemyRenderers[i].material.color = Color.white;
            }
        }
        for (int j = 0; j < this.validEnemyTiles.Count; j++)
        {
            bool flag = true;
            for (int k = 0; k < this.validTiles.Count; k++)
            {
                if (this.validTiles[k].transform.position == this.validEnemyTiles[j].transform.position)
                {
                    flag = false;
                    break;
                }
            }
            // For tiles outside the movement region whose FloorScript room has meshCombined set,
            // the per-tile renderers enabled by EnemyHighlight are disabled again, unless that
            // FloorScript has disabeColoring.
            if (flag)
            {
                MeshRenderer[] componentsInChildren = this.validEnemyTiles[j].gameObject.GetComponentsInChildren<MeshRenderer>();
                for (int l = 0; l < (int)componentsInChildren.Length; l++)
                {
                    if (componentsInChildren[l].gameObject.GetComponentInChildren<FloorScript>() != null && componentsInChildren[l].gameObject.GetComponentInChildren<FloorScript>().room.meshCombined)
                    {
                        FloorScript componentInParent1 = componentsInChildren[l].gameObject.GetComponentInParent<FloorScript>();
                        if (componentInParent1 != null && !componentInParent1.disabeColoring)
                        {
                            componentsInChildren[l].enabled = false;
                        }
                    }
                }
            }
        }
        for (int m = 0; m < this.enemyBorders.Count; m++)
        {
            if (!this.borders.Contains(this.enemyBorders[m]))
            {
                // A border also listed in borders is left for ClearHighlight to destroy.
                UnityEngine.Object.Destroy(this.enemyBorders[m]);
            }
        }
        this.enemyBorders.Clear();
        this.validEnemyTiles.Clear();
        this.validEnemyPosition.Clear();
        this.enemyMaterials.Clear();
        this.enemyRenderers.Clear();
        if (clearAll)
        {
            // ClearHighlight calls this method with false, so the nested call goes no deeper.
            this.ClearHighlight();
            // GetActionCount must be above 0 for the rebuild, so with no actions left the tiles
            // stay cleared.
            if (Global.player.inCombat && Global.player.GetActionCount > 0)
            {
                this.UpdateHighlight();
            }
        }
        this.highlighted = false;
    }

    /// <summary>
    /// Outlines the enemy region: for each enemy tile that is not also a movement tile, each of its
    /// four grid neighbours that is neither an enemy nor a movement position gets one border
    /// segment, red unless monster-range mode is on. Example: a lone one-tile enemy surrounded by
    /// unlisted positions gets four segments.
    /// </summary>
    private void AddEnemyBorderLine()
    {
        for (int i = 0; i < this.validEnemyTiles.Count; i++)
        {
            GameObject item = this.validEnemyTiles[i];
            bool flag = true;
            // Tiles are matched by world position rather than by object identity.
            for (int j = 0; j < this.validTiles.Count; j++)
            {
                if (this.validTiles[j].transform.position == item.transform.position)
                {
                    flag = false;
                    break;
                }
            }
            if (!flag)
            {
                continue;
            }
            Vector2 vector2 = MathHelper.TranslateVector(item.transform.position);
            Vector2 vector21 = new Vector2(vector2.x + 1f, vector2.y);
            if (!this.validEnemyPosition.Contains(vector21) && !this.validPositions.Contains(vector21))
            {
                // Segments sit half a unit from the tile centre at height 0.006; the two
                // x-neighbour segments are turned 90 degrees about y and the two y-neighbour ones
                // are unrotated.
                this.enemyBorders.Add(this.SetBorder(new Vector3(item.transform.position.x - 0.5f, 0.006f, item.transform.position.z), new Vector3(0f, 90f, 0f)));
                MeshRenderer component = this.enemyBorders[this.enemyBorders.Count - 1].gameObject.GetComponentInChildren<MeshRenderer>();
                if (!Global.isHighlightMonsterRange)
                {
                    component.material.color = Color.red;
                }
            }
            vector21 = new Vector2(vector2.x - 1f, vector2.y);
            if (!this.validEnemyPosition.Contains(vector21) && !this.validPositions.Contains(vector21))
            {
                this.enemyBorders.Add(this.SetBorder(new Vector3(item.transform.position.x + 0.5f, 0.006f, item.transform.position.z), new Vector3(0f, 90f, 0f)));
                MeshRenderer meshRenderer = this.enemyBorders[this.enemyBorders.Count - 1].gameObject.GetComponentInChildren<MeshRenderer>();
                if (!Global.isHighlightMonsterRange)
                {
                    meshRenderer.material.color = Color.red;
                }
            }
            vector21 = new Vector2(vector2.x, vector2.y + 1f);
            if (!this.validEnemyPosition.Contains(vector21) && !this.validPositions.Contains(vector21))
            {
                this.enemyBorders.Add(this.SetBorder(new Vector3(item.transform.position.x, 0.006f, item.transform.position.z + 0.5f), Vector3.zero));
                MeshRenderer component1 = this.enemyBorders[this.enemyBorders.Count - 1].gameObject.GetComponentInChildren<MeshRenderer>();
                if (!Global.isHighlightMonsterRange)
                {
                    component1.material.color = Color.red;
                }
            }
            vector21 = new Vector2(vector2.x, vector2.y - 1f);
            if (!this.validEnemyPosition.Contains(vector21) && !this.validPositions.Contains(vector21))
            {
                this.enemyBorders.Add(this.SetBorder(new Vector3(item.transform.position.x, 0.006f, item.transform.position.z - 0.5f), Vector3.zero));
                MeshRenderer meshRenderer1 = this.enemyBorders[this.enemyBorders.Count - 1].gameObject.GetComponentInChildren<MeshRenderer>();
                if (!Global.isHighlightMonsterRange)
                {
                    meshRenderer1.material.color = Color.red;
                }
            }
        }
        for (int k = 0; k < this.enemyBorders.Count; k++)
        {
            this.enemyBorders[k].gameObject.transform.SetParent(Global.levelGeometry.transform);
        }
    }

    /// <summary>
    /// Builds the full movement highlight: collects colliders touching a sphere of radius
    /// distanceLeft + 0.5 around the character on layer mask 4352, validates each one's tile, and
    /// if at least two tiles pass, colours them, outlines them and redraws the enemy targets.
    /// Example: distanceLeft 3 gives radius 3.5.
    /// </summary>
    public void UpdateHighlight()
    {
        Collider[] array = Physics.OverlapSphere(MathHelper.TranslateVector(this.characterInfo.thisCharacter.location), (float)this.characterInfo.thisCharacter.distanceLeft + 0.5f, 4352);
        // Sorted nearest-first by distance to the player and then walked from the end, so the
        // farthest tiles are validated first; their accepted paths fill validPositions and let
        // closer tiles on those routes pass ValidateTile's first check without another path
        // search.
        Array.Sort(array, (Collider x, Collider y) => Vector3.Distance(Global.player.gameObject.transform.position, x.gameObject.transform.position).CompareTo(Vector3.Distance(Global.player.gameObject.transform.position, y.gameObject.transform.position)));
        for (int i = (int)array.Length - 1; i >= 0; i--)
        {
            // Each collider is taken to sit two levels below its tile object; that grandparent is
            // what gets validated.
            this.ValidateTile(array[i].gameObject.transform.parent.parent.gameObject);
        }
        // With fewer than two valid tiles nothing is drawn and showHighlight is left unchanged, so
        // LateUpdate tries again next frame while it still reads true.
        if (this.validTiles.Count < 2)
        {
            return;
        }
        this.ChangeColor();
        this.AddBorderLine();
        // Dropping the stored request here, together with renderers now being non-empty, stops
        // LateUpdate from rebuilding every frame.
        this.showHighlight = false;
        // EnemyHighlight already ran inside AddBorderLine; clearing first keeps the enemy lists
        // from holding each tile twice.
        this.ClearEnemyHighlight(false);
        this.EnemyHighlight();
    }

    /// <summary>
    /// Does nothing while blockHighlighter is set. Otherwise resets tinted tiles to white and
    /// withdraws their combat-direction flag, destroys the movement borders, disables per-tile
    /// renderers in rooms with meshCombined set, empties the movement lists and finally clears
    /// enemy state.
    /// </summary>
    public void ClearHighlight()
    {
        if (this.blockHighlighter)
        {
            return;
        }
        for (int i = 0; i < this.renderers.Count; i++)
        {
            FloorScript componentInParent = this.renderers[i].gameObject.GetComponentInParent<FloorScript>();
            if (componentInParent != null && !componentInParent.disabeColoring)
            {
                if (componentInParent.canBeUsedForComabatDirection)
                {
                    componentInParent.canBeUsedForComabatDirection = false;
                }
                this.renderers[i].material.color = Color.white;
            }
        }
        for (int j = 0; j < this.borders.Count; j++)
        {
            UnityEngine.Object.Destroy(this.borders[j]);
        }
        this.borders.Clear();
        this.renderers.Clear();
        for (int k = 0; k < this.validTiles.Count; k++)
        {
            MeshRenderer[] componentsInChildren = this.validTiles[k].gameObject.GetComponentsInChildren<MeshRenderer>();
            for (int l = 0; l < (int)componentsInChildren.Length; l++)
            {
                if (componentsInChildren[l].gameObject.GetComponentInChildren<FloorScript>() != null && componentsInChildren[l].gameObject.GetComponentInChildren<FloorScript>().room.meshCombined)
                {
                    FloorScript componentInParent1 = componentsInChildren[l].gameObject.GetComponentInParent<FloorScript>();
                    if (componentInParent1 != null && !componentInParent1.disabeColoring)
                    {
                        componentsInChildren[l].enabled = false;
                    }
                }
            }
        }
        this.validTiles.Clear();
        this.validPositions.Clear();
        // borders and validTiles are already empty at this point, so this call finds no movement
        // tiles or borders to protect and removes every enemy tile and border.
        this.ClearEnemyHighlight(false);
    }

    /// <summary>
    /// Per-channel linear blend from colorA at delta 0 to colorB at delta 1; e.g. red values 0.2
    /// and 0.6 with delta 0.5 give 0.2 + 0.5 * 0.4 = 0.4. Alpha is never assigned, so it keeps the
    /// struct default of 0.
    /// </summary>
    private Color ColorChange(Color colorA, Color colorB, float delta)
    {
        return new Color()
        {
            r = delta * (colorB.r - colorA.r) + colorA.r,
            g = delta * (colorB.g - colorA.g) + colorA.g,
            b = delta * (colorB.b - colorA.b) + colorA.b
        };
    }

    /// <summary>
    /// Tints every valid tile by what stands on it: a living hostile character that is not the
    /// player's minion turns it red; a non-empty chest, a closed door or a quest interactable turns
    /// it yellow; other entities and empty tiles get color[0] and are marked usable for combat
    /// direction. Each tile's renderer is enabled and, on every pass of the inner loop, added to
    /// renderers and materials.
    /// </summary>
    private void ChangeColor()
    {
        for (int i = 0; i < this.validTiles.Count; i++)
        {
            // Truncated world distance from the character; e.g. a tile 2.7 units away gives 2.
            int num = (int)Vector3.Distance(MathHelper.TranslateVector(this.characterInfo.thisCharacter.location), this.validTiles[i].gameObject.transform.position);
            MeshRenderer component = this.validTiles[i].gameObject.GetComponentInChildren<MeshRenderer>();
            FloorScript floorScript = this.validTiles[i].gameObject.GetComponentInChildren<FloorScript>();
            component.enabled = true;
            // Occupied tiles are coloured on every pass regardless of j; empty tiles only on the
            // pass where j equals num, so an empty tile whose num exceeds distanceLeft is enabled
            // but keeps its current colour.
            for (int j = 0; j <= this.characterInfo.thisCharacter.distanceLeft; j++)
            {
                // The entity test passes for anything on the tile other than the player; a tile
                // holding the player falls through to the distance branches.
                if (floorScript != null && floorScript.entityAbove != null && floorScript.entityAbove.gameObject != null && (floorScript.entityAbove != Global.player || floorScript.entityAbove is SimpleDoor && (floorScript.entityAbove as SimpleDoor).doorState))
                {
                    if (floorScript.entityAbove is Character && !(floorScript.entityAbove as Character).isDying && (floorScript.entityAbove as Character).behavior.master != Global.player)
                    {
                        FloorScript componentInChild1 = component.gameObject.GetComponentInChildren<FloorScript>();
                        if (componentInChild1 != null && !componentInChild1.disabeColoring)
                        {
                            component.material.color = Color.red;
                        }
                    }
                    else if (floorScript.entityAbove is InteractableEntity)
                    {
                        LootObjectScript lootObjectScript = floorScript.entityAbove.gameObject.GetComponentInChildren<LootObjectScript>();
                        if (lootObjectScript != null && !lootObjectScript.chestIsEmpty)
                        {
                            FloorScript floorScript1 = component.gameObject.GetComponentInChildren<FloorScript>();
                            if (floorScript1 != null && !floorScript1.disabeColoring)
                            {
                                component.material.color = Color.yellow;
                            }
                        }
                        else if (floorScript.entityAbove is SimpleDoor && !(floorScript.entityAbove as SimpleDoor).doorState)
                        {
                            FloorScript floorScript2 = component.gameObject.GetComponentInChildren<FloorScript>();
                            if (floorScript2 != null && !floorScript2.disabeColoring)
                            {
                                component.material.color = Color.yellow;
                            }
                        }
                        else if (floorScript.entityAbove is QuestInteractableEntity)
                        {
                            CrystalHandler componentInChildren = floorScript.entityAbove.gameObject.GetComponentInChildren<CrystalHandler>();
                            LeverHandler leverHandler = floorScript.entityAbove.gameObject.GetComponentInChildren<LeverHandler>();
                            FloorScript floorScript3 = component.gameObject.GetComponentInChildren<FloorScript>();
                            if (floorScript3 != null && !floorScript3.disabeColoring)
                            {
                                component.material.color = Color.yellow;
                            }
                        }
                        else
                        {
                            FloorScript floorScript4 = component.gameObject.GetComponentInChildren<FloorScript>();
                            if (floorScript4 != null && !floorScript4.disabeColoring)
                            {
                                component.material.color = this.color[0];
                                floorScript4.canBeUsedForComabatDirection = true;
                            }
                        }
                    }
                    else
                    {
                        FloorScript floorScript5 = component.gameObject.GetComponentInChildren<FloorScript>();
                        if (floorScript5 != null && !floorScript5.disabeColoring)
                        {
                            component.material.color = this.color[0];
                            floorScript5.canBeUsedForComabatDirection = true;
                        }
                    }
                }
                else if (j == 0 && num == j)
                {
                    FloorScript floorScript6 = component.gameObject.GetComponentInChildren<FloorScript>();
                    if (floorScript6 != null && !floorScript6.disabeColoring)
                    {
                        component.material.color = this.color[0];
                        floorScript6.canBeUsedForComabatDirection = true;
                    }
                }
                else if (num == j && j > 0)
                {
                    FloorScript floorScript7 = component.gameObject.GetComponentInChildren<FloorScript>();
                    if (floorScript7 != null && !floorScript7.disabeColoring)
                    {
                        // Both ends of the blend are color[0], so every distance yields color[0]'s
                        // red, green and blue with zero alpha; e.g. j 2 of distanceLeft 4 gives
                        // delta 0.5. j above 0 means distanceLeft is at least 1, so the division
                        // never divides by zero.
                        Color color = this.ColorChange(this.color[0], this.color[0], (float)j / (float)this.characterInfo.thisCharacter.distanceLeft);
                        floorScript7.canBeUsedForComabatDirection = true;
                        component.material.color = color;
                    }
                }
                this.materials.Add(component.material);
                this.renderers.Add(component);
            }
        }
    }

    /// <summary>
    /// Fills the enemy lists first so that edges facing enemy tiles are not outlined, then gives
    /// each valid tile a border segment toward each of its four grid neighbours that is neither a
    /// valid nor an enemy position. A segment is red when a hostile Monster not owned by the player
    /// stands on the tile and monster-range mode is off. Example: a straight line of three valid
    /// tiles gets eight segments, three on each end tile and two on the middle one.
    /// </summary>
    public void AddBorderLine()
    {
        this.EnemyHighlight();
        float single = 0.006f;
        float single1 = 0.5f;
        for (int i = 0; i < this.validTiles.Count; i++)
        {
            GameObject item = this.validTiles[i];
            Vector2 vector2 = MathHelper.TranslateVector(item.transform.position);
            Vector2 vector21 = new Vector2(vector2.x + 1f, vector2.y);
            if (!this.validPositions.Contains(vector21) && !this.validEnemyPosition.Contains(vector21))
            {
                this.borders.Add(this.SetBorder(new Vector3(item.transform.position.x - single1, single, item.transform.position.z), new Vector3(0f, 90f, 0f)));
                FloorScript componentInChild = item.GetComponentInChildren<FloorScript>();
                if (componentInChild != null && componentInChild.entityAbove != null && componentInChild.entityAbove is Monster && (componentInChild.entityAbove as Monster).behavior.master != Global.player && !Global.isHighlightMonsterRange)
                {
                    MeshRenderer meshRenderer = this.borders[this.borders.Count - 1].gameObject.GetComponentInChildren<MeshRenderer>();
                    meshRenderer.material.color = Color.red;
                }
            }
            vector21 = new Vector2(vector2.x - 1f, vector2.y);
            if (!this.validPositions.Contains(vector21) && !this.validEnemyPosition.Contains(vector21))
            {
                this.borders.Add(this.SetBorder(new Vector3(item.transform.position.x + single1, single, item.transform.position.z), new Vector3(0f, 90f, 0f)));
                FloorScript floorScript = item.GetComponentInChildren<FloorScript>();
                if (floorScript != null && floorScript.entityAbove != null && floorScript.entityAbove is Monster && (floorScript.entityAbove as Monster).behavior.master != Global.player && !Global.isHighlightMonsterRange)
                {
                    MeshRenderer component = this.borders[this.borders.Count - 1].gameObject.GetComponentInChildren<MeshRenderer>();
                    component.material.color = Color.red;
                }
            }
            vector21 = new Vector2(vector2.x, vector2.y + 1f);
            if (!this.validPositions.Contains(vector21) && !this.validEnemyPosition.Contains(vector21))
            {
                this.borders.Add(this.SetBorder(new Vector3(item.transform.position.x, single, item.transform.position.z + single1), Vector3.zero));
                FloorScript floorScript1 = item.GetComponentInChildren<FloorScript>();
                if (floorScript1 != null && floorScript1.entityAbove != null && floorScript1.entityAbove is Monster && (floorScript1.entityAbove as Monster).behavior.master != Global.player && !Global.isHighlightMonsterRange)
                {
                    MeshRenderer meshRenderer1 = this.borders[this.borders.Count - 1].gameObject.GetComponentInChildren<MeshRenderer>();
                    meshRenderer1.material.color = Color.red;
                }
            }
            vector21 = new Vector2(vector2.x, vector2.y - 1f);
            if (!this.validPositions.Contains(vector21) && !this.validEnemyPosition.Contains(vector21))
            {
                this.borders.Add(this.SetBorder(new Vector3(item.transform.position.x, single, item.transform.position.z - single1), Vector3.zero));
                FloorScript floorScript2 = item.GetComponentInChildren<FloorScript>();
                if (floorScript2 != null && floorScript2.entityAbove != null && floorScript2.entityAbove is Monster && (floorScript2.entityAbove as Monster).behavior.master != Global.player && !Global.isHighlightMonsterRange)
                {
                    MeshRenderer component1 = this.borders[this.borders.Count - 1].gameObject.GetComponentInChildren<MeshRenderer>();
                    component1.material.color = Color.red;
                }
            }
        }
        for (int j = 0; j < this.borders.Count; j++)
        {
            if (this.borders[j] != null)
            {
                this.borders[j].gameObject.transform.SetParent(Global.levelGeometry.transform);
            }
            if (this.borders[j] != null && this.changeBorderColorOnOverOnMonsters)
            {
                MeshRenderer meshRenderer2 = this.borders[j].gameObject.GetComponentInChildren<MeshRenderer>();
                meshRenderer2.material.color = new Color(0.1f, 0.1f, 1f, 1f);
            }
        }
    }

    /// <summary>
    /// Clones the shared border template at the given position and Euler rotation and names it
    /// after characterInfo's object; the caller adds it to borders or enemyBorders, the lists the
    /// clear methods destroy from.
    /// </summary>
    private GameObject SetBorder(Vector3 position, Vector3 rotation)
    {
        GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.border);
        gameObject.transform.position = position;
        gameObject.transform.eulerAngles = rotation;
        gameObject.name = this.characterInfo.name + " border";
        return gameObject;
    }

    /// <summary>
    /// Accepts a tile into validTiles, and its grid coordinate into validPositions, when the
    /// character can reach it within distanceLeft, trying cheaper checks first: an already known
    /// position, then a direct path search. Failing those, occupied tiles are reconsidered: the
    /// character's own tile always counts, tiles with nothing on them or a Decoration or Brazier
    /// are dropped, and other entities are pathed to with their collision cell temporarily freed.
    /// </summary>
    public void ValidateTile(GameObject tile)
    {
        if (this.validPositions.Contains(MathHelper.TranslateVector(tile.transform.position)))
        {
            this.validTiles.Add(tile);
            return;
        }
        this.tempList = PathController.GetPathTileLocations(this.characterInfo.thisCharacter, MathHelper.TranslateVector(tile.gameObject.transform.position));
        // A path of N locations is accepted when N is at most distanceLeft; e.g. distanceLeft 3
        // accepts three locations and rejects four. Each location on it is recorded once, so later
        // tiles along the same route pass the first check.
        if (this.tempList != null && this.tempList.Count <= this.characterInfo.thisCharacter.distanceLeft)
        {
            this.validTiles.Add(tile);
            for (int i = 0; i < this.tempList.Count; i++)
            {
                if (!this.validPositions.Contains(this.tempList[i]))
                {
                    this.validPositions.Add(this.tempList[i]);
                }
            }
            return;
        }
        // Without a FloorScript the tile cannot be examined further and is rejected.
        if (tile.GetComponentInChildren<FloorScript>() == null)
        {
            return;
        }
        BaseEntity baseEntity = tile.GetComponentInChildren<FloorScript>().entityAbove;
        if (this.characterInfo.thisCharacter.location == MathHelper.TranslateVector(tile.gameObject.transform.position))
        {
            this.validTiles.Add(tile);
            this.validPositions.Add(MathHelper.TranslateVector(tile.transform.position));
            return;
        }
        if (baseEntity == null || baseEntity is Decoration || baseEntity is Brazier)
        {
            return;
        }
        // A character that is not a quest interactable only continues when it has an IClickable
        // whose CheckClick returns true.
        if (baseEntity is Character && !(baseEntity is QuestInteractableEntity) && (baseEntity.gameObject.GetComponentInChildren<IClickable>() == null || !baseEntity.gameObject.GetComponentInChildren<IClickable>().CheckClick()))
        {
            return;
        }
        // For a character whose cells read true on the collision map, the player's collision is
        // set false so a path can run from that character to the player; if the path is non-empty,
        // within the player's distanceLeft and touches one of the character's own cells, every
        // tile under the character is accepted. The player's collision is set back to true either
        // way.
        if (baseEntity != null && baseEntity is Character && PathController.GetColisionMapState(tile.gameObject.transform.position, (baseEntity as Character).gridSize))
        {
            PathController.ChangeCollisionMapTileState(new CollisionElement[] { new CollisionElement(Global.player, false) });
            this.tempList = PathController.GetPathTileLocations(baseEntity as Character, Global.player.location);
            baseEntity.gameObject.transform.name = this.index.ToString();
            this.index++;
            bool flag = false;
            if (this.tempList != null && this.tempList.Count > 0 && this.tempList.Count <= Global.player.distanceLeft)
            {
                for (int j = 0; j < this.tempList.Count; j++)
                {
                    if ((baseEntity as Character).GetCharacterGridCoordinates.Contains(this.tempList[j]))
                    {
                        flag = true;
                        break;
                    }
                }
            }
            if (this.tempList != null && flag)
            {
                this.validTiles.AddRange((baseEntity as Character).GetTilesUnderCharacter);
                this.validPositions.AddRange((baseEntity as Character).GetCharacterGridCoordinates);
            }
            PathController.ChangeCollisionMapTileState(new CollisionElement[] { new CollisionElement(Global.player, true) });
        }
        else if (PathController.GetColisionMapState(tile.gameObject.transform.position, 1))
        {
            // The target cell is set false just for this search so a path can end on it, then set
            // back to true.
            PathController.ChangeCollisionMapTileState(new CollisionElement[] { new CollisionElement(tile.gameObject.transform.position, false, 1) });
            this.tempList = PathController.GetPathTileLocations(this.characterInfo.thisCharacter, MathHelper.TranslateVector(tile.gameObject.transform.position));
            PathController.ChangeCollisionMapTileState(new CollisionElement[] { new CollisionElement(tile.gameObject.transform.position, true, 1) });
        }
        else
        {
            this.tempList = PathController.GetPathTileLocations(this.characterInfo.thisCharacter, MathHelper.TranslateVector(tile.gameObject.transform.position));
        }
        // In the character branch tempList still holds the character-to-player path, so that
        // path's length is what is tested here, and the tile itself may also be added below.
        if (this.tempList == null || this.tempList.Count > this.characterInfo.thisCharacter.distanceLeft)
        {
            return;
        }
        // flag1 rejects a crystal whose health is at or below 0, an activated lever, an empty
        // chest, or a door with any entries in its master list.
        bool flag1 = true;
        if (baseEntity is QuestInteractableEntity)
        {
            CrystalHandler crystalHandler = baseEntity.gameObject.GetComponentInChildren<CrystalHandler>();
            LeverHandler leverHandler = baseEntity.gameObject.GetComponentInChildren<LeverHandler>();
            if (crystalHandler != null && crystalHandler.health.current <= 0 || leverHandler != null && leverHandler.isActivated)
            {
                flag1 = false;
            }
        }
        // baseEntity cannot be null here, because the null case returned earlier.
        LootObjectScript lootObjectScript = baseEntity.gameObject.GetComponentInChildren<LootObjectScript>();
        if (lootObjectScript != null && lootObjectScript.chestIsEmpty)
        {
            flag1 = false;
        }
        DoorScript doorScript = baseEntity.gameObject.GetComponentInChildren<DoorScript>();
        if (doorScript != null && doorScript.master != null && doorScript.master.Count > 0)
        {
            flag1 = false;
        }
        if (!flag1)
        {
            return;
        }
        this.validTiles.Add(tile);
        this.validPositions.Add(MathHelper.TranslateVector(tile.transform.position));
    }

    /// <summary>
    /// Reports every instance as equal to any object, including null.
    /// </summary>
    public int CompareTo(object obj)
    {
        return 0;
    }
}
