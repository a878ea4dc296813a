/*
 * Lets the player, during combat, hold the right mouse button on a chosen tile and drag onto one
 * of its four neighbours to pick a facing side, shown by a class-coloured arrow. Pressing the
 * right button records selectedTile's orthogonal neighbours and creates the arrow the first time.
 * While the button stays down, each frame compares overedTile with those neighbours and moves or
 * hides the arrow. Releasing commits selectedSide and asks PathController for a path to
 * selectedTile, while a left click during the drag cancels without committing. selectedTile is
 * read on every right-button press, so it must be set before one.
 */
using UnityEngine;
using HighlightingSystem;

public class CombatDirectionController : MonoBehaviour
{
    /// <summary>
    /// none means no neighbour is chosen; the other four values match the neighbour slots filled by
    /// GetCrossTiles.
    /// </summary>
    public enum Sides { none, left, right, top, bot }
    /// <summary>
    /// Committed side: reset to none on each press and written only on right-button release, so it
    /// stays none after a left-click cancel.
    /// </summary>
    public Sides selectedSide = Sides.none;
    /// <summary>
    /// Side the arrow currently shows while dragging; it is compared each frame so UpdateArrow runs
    /// only when the hovered neighbour changes.
    /// </summary>
    private Sides currentSelectedSide = Sides.none;
    public FloorScript selectedTile;
    public FloorScript overedTile;

    /// <summary>
    /// Orthogonal neighbours of selectedTile at the moment of the press; a neighbour that does not
    /// exist stays null.
    /// </summary>
    private FloorScript leftTile;
    private FloorScript rightTile;
    private FloorScript topTile;
    private FloorScript botTile;

    /// <summary>
    /// Created on the first press and reused afterwards, only toggled active and inactive.
    /// </summary>
    private GameObject playerDirectionalArrow;
    private Highlighter arrowHighlighter;

    /// <summary>
    /// True from a qualifying right-button press until release or a left-click cancel; it gates all
    /// drag handling.
    /// </summary>
    public bool isMouseButtonDown = false;

    /// <summary>
    /// Highlight colour for the arrow, chosen by player class; types not listed fall back to black.
    /// </summary>
    private static Color color
    {
        get
        {
            switch (Global.player.type)
            {
                case CharactersEnums.Warrior:
                    return new Color32(117, 85, 70, 255);

                case CharactersEnums.Mage:
                    return Color.blue;

                case CharactersEnums.Warlock:
                    return Color.black;

                case CharactersEnums.Archer:
                    return Color.green;

                case CharactersEnums.Paladin:
                    return Color.yellow;

                case CharactersEnums.Summoner:
                    return new Color32(160, 32, 244,255);

                case CharactersEnums.Rogue:
                    return Color.red;

                default:
                    return Color.black;
            }
        }
    }

    public void Update()
    {
        // While any screen is open no input is read, so a drag in progress stays pending until the
        // screen closes.
        if (Global.activeScreen != ActiveScreenType.None)
        {
            return;
        }

        // A drag starts only in combat and only from a tile that allows choosing a direction;
        // selectedSide is cleared so the previous choice does not carry over.
        if (Input.GetMouseButtonDown(1) && Global.player.inCombat && selectedTile.canBeUsedForComabatDirection)
        {
            isMouseButtonDown = true;

            currentSelectedSide = Sides.none;
            selectedSide = currentSelectedSide;
            // Neighbours are recomputed on every press because selectedTile may have changed since
            // the last drag.
            GetCrossTiles(selectedTile);
            if (playerDirectionalArrow == null)
            {
                CreateDirectionalArrow(selectedTile);
            }            
        }

        else if (Input.GetMouseButtonUp(1) && Global.player.inCombat && isMouseButtonDown)
        {
            // Release commits whatever side the arrow showed, or none if it was hidden, before the
            // path request, then hands selectedTile back to the hovered tile and hides the arrow.
            isMouseButtonDown = false;

            selectedSide = currentSelectedSide;
            currentSelectedSide = Sides.none;
            // The target character is passed only when a Character stands on the tile; otherwise
            // null is passed.
            PathController.CreatePath(selectedTile.transform.position, (Character)Global.player, selectedTile.room, ((selectedTile.entityAbove != null &&  selectedTile.entityAbove is Character) ? (Character)selectedTile.entityAbove : null));            
            selectedTile = overedTile;
            playerDirectionalArrow.SetActive(false);
        }

        // A left click while dragging cancels, dropping the shown side without writing it to
        // selectedSide. This runs after the release branch, so a left click in the same frame as a
        // release finds isMouseButtonDown already false.
        if (isMouseButtonDown && Global.player.inCombat && Input.GetMouseButtonDown(0))
        {
            isMouseButtonDown = false;

            currentSelectedSide = Sides.none;
            selectedTile = overedTile;
            playerDirectionalArrow.SetActive(false);
        }

        // While dragging off the selected tile, the arrow follows the hovered tile if it is one of
        // the four neighbours and hides when it is none of them; the side checks keep each branch
        // from repeating every frame.
        if (isMouseButtonDown && Global.player.inCombat && (selectedTile != overedTile))
        {
            if (overedTile == leftTile && (currentSelectedSide != Sides.left))
            {                
                // Yaw per side: top 0, right 90, bot 180, left -90 degrees.
                UpdateArrow(Sides.left, true, new Vector3(0, -90, 0));             
            }
            else if (overedTile == rightTile && (currentSelectedSide != Sides.right))
            {
                UpdateArrow(Sides.right, true, new Vector3(0, 90, 0));
            }
            else if (overedTile == topTile && (currentSelectedSide != Sides.top))
            {
                UpdateArrow(Sides.top, true, new Vector3(0, 0, 0));
            }
            else if (overedTile == botTile && (currentSelectedSide != Sides.bot))
            {
                UpdateArrow(Sides.bot, true, new Vector3(0, 180, 0));
            }
            else if (overedTile != leftTile && overedTile != rightTile && overedTile != topTile && overedTile != botTile && currentSelectedSide != Sides.none)
            {
                DisableArrow();
            }
        }

        else if (isMouseButtonDown && Global.player.inCombat && (selectedTile == overedTile) && currentSelectedSide != Sides.none)
        {
            // Dragging back onto the selected tile hides the arrow.
            DisableArrow();
        }
    }

    private void CreateDirectionalArrow(FloorScript tile)
    {
        // A primitive quad supplies MeshFilter, MeshRenderer and MeshCollider; its mesh is then
        // swapped for the arrow model.
        playerDirectionalArrow = GameObject.CreatePrimitive(PrimitiveType.Quad);
        Mesh mesh = (Mesh)Resources.Load("Models/PlayerDirectionalArrow", typeof(Mesh));
        playerDirectionalArrow.GetComponent<MeshFilter>().mesh = mesh;
        playerDirectionalArrow.GetComponent<MeshRenderer>().material = ResourceManager.GetObject<Material>("GeometryMaterialFade");
        playerDirectionalArrow.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        // The collider is disabled so the arrow takes no part in raycasts or overlap tests.
        playerDirectionalArrow.GetComponent<MeshCollider>().enabled = false;

        // Reading material gives this renderer its own material instance, so the texture set here
        // affects only the arrow; the default case uses black, as the color property does.
        switch (Global.player.type)
        {
            case CharactersEnums.Warrior:
                playerDirectionalArrow.GetComponent<MeshRenderer>().material.mainTexture = (Resources.Load("Sprites/MovementArrows/brown/brown3") as Texture2D);
                break;

            case CharactersEnums.Mage:
                playerDirectionalArrow.GetComponent<MeshRenderer>().material.mainTexture = (Resources.Load("Sprites/MovementArrows/blue/blue3") as Texture2D);
                break;

            case CharactersEnums.Warlock:
                playerDirectionalArrow.GetComponent<MeshRenderer>().material.mainTexture = (Resources.Load("Sprites/MovementArrows/black/black3") as Texture2D);
                break;

            case CharactersEnums.Archer:
                playerDirectionalArrow.GetComponent<MeshRenderer>().material.mainTexture = (Resources.Load("Sprites/MovementArrows/green/green3") as Texture2D);
                break;

            case CharactersEnums.Paladin:
                playerDirectionalArrow.GetComponent<MeshRenderer>().material.mainTexture = (Resources.Load("Sprites/MovementArrows/yellow/yellow3") as Texture2D);
                break;

            case CharactersEnums.Summoner:
                playerDirectionalArrow.GetComponent<MeshRenderer>().material.mainTexture = (Resources.Load("Sprites/MovementArrows/purple/purple3") as Texture2D);
                break;

            case CharactersEnums.Rogue:
                playerDirectionalArrow.GetComponent<MeshRenderer>().material.mainTexture = (Resources.Load("Sprites/MovementArrows/red/red3") as Texture2D);
                break;

            default:
                playerDirectionalArrow.GetComponent<MeshRenderer>().material.mainTexture = (Resources.Load("Sprites/MovementArrows/black/black3") as Texture2D);
                break;
        }

        playerDirectionalArrow.AddComponent<Highlighter>();
        arrowHighlighter = playerDirectionalArrow.GetComponent<Highlighter>();

        playerDirectionalArrow.name = "DirectionalArrow";
        // The arrow starts hidden; UpdateArrow shows it when a neighbour is hovered.
        playerDirectionalArrow.SetActive(false);
    }

    private void UpdateArrow(Sides side ,bool arrowIsActive, Vector3 arrowRoatation)
    {
        // Positioning always uses overedTile, so this must be called while overedTile is the
        // neighbour that matches side.
        currentSelectedSide = side;
        playerDirectionalArrow.SetActive(arrowIsActive);
        arrowHighlighter.ConstantOn(color);
        UpdateDirectionalArrowPositionAndRotation(overedTile.transform.position, arrowRoatation);
    }

    private void UpdateDirectionalArrowPositionAndRotation(Vector3 position, Vector3 rotation)
    {
        // Places the arrow halfway between the two tile centres, at height 0.06. Example:
        // selectedTile at (3, y, 5) and position (3, y, 6) give diff (0, -0.5) and an arrow at (3,
        // 0.06, 5.5).
        Vector2 diff = new Vector2((selectedTile.transform.position.x - position.x) / 2, (selectedTile.transform.position.z - position.z) / 2);
        playerDirectionalArrow.transform.position = new Vector3(selectedTile.transform.position.x - diff.x, 0.06f, selectedTile.transform.position.z - diff.y);
        playerDirectionalArrow.transform.eulerAngles = rotation;
    }

    private void DisableArrow()
    {
        // Clearing currentSelectedSide lets the next hover over any neighbour show the arrow
        // again.
        currentSelectedSide = Sides.none;
        playerDirectionalArrow.SetActive(false);
    }

    private void GetCrossTiles(FloorScript tile)
    {
        // Slots are cleared first so neighbours of a previously selected tile cannot survive.
        leftTile = null;
        rightTile = null;
        topTile = null;
        botTile = null;
               
        // OverlapBox takes half-extents, so the box reaches one unit either way on each axis and
        // also catches diagonal tiles, which the exact checks below reject.
        Collider[] hitColliders = Physics.OverlapBox(new Vector3(tile.transform.position.x, tile.transform.position.y, tile.transform.position.z), new Vector3(1, 1, 1));
        for (int i = 0; i < hitColliders.Length; i++)
        {
            // Only floor objects other than the tile itself are considered.
            if (hitColliders[i].gameObject.name.Contains("Floor") && hitColliders[i].gameObject.GetComponent<FloorScript>() != null && hitColliders[i].gameObject.GetComponent<FloorScript>() != tile)
            {
                // Positions are compared exactly, so tiles must sit on whole-unit offsets. For a
                // tile at (3, y, 5), x 2 is top, x 4 is bot, z 4 is left and z 6 is right; a
                // diagonal such as (2, y, 4) matches none.
                if (tile.transform.position.x - 1 == hitColliders[i].gameObject.transform.position.x && tile.transform.position.z == hitColliders[i].gameObject.transform.position.z)
                {
                    // top tile
                    topTile = hitColliders[i].gameObject.GetComponent<FloorScript>();
                }
                else if (tile.transform.position.x + 1 == hitColliders[i].gameObject.transform.position.x && tile.transform.position.z == hitColliders[i].gameObject.transform.position.z)
                {
                    // bot tile
                    botTile = hitColliders[i].gameObject.GetComponent<FloorScript>();
                }
                else if (tile.transform.position.z - 1 == hitColliders[i].gameObject.transform.position.z && tile.transform.position.x == hitColliders[i].gameObject.transform.position.x)
                {
                    // left tile
                    leftTile = hitColliders[i].gameObject.GetComponent<FloorScript>();
                }
                else if (tile.transform.position.z + 1 == hitColliders[i].gameObject.transform.position.z && tile.transform.position.x == hitColliders[i].gameObject.transform.position.x)
                {
                    // right tile
                    rightTile = hitColliders[i].gameObject.GetComponent<FloorScript>();
                }
            }                
        }
    }
}
