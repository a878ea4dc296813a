/*
 * Assigns texture-atlas tiles to a dungeon cell's meshes once, in Start, by writing the UV arrays
 * returned from MathHelper.SetTextureOffset. An object named "banner" only gets a horizontal
 * texture offset on its material and skips the map entirely. Floor objects get a random plain,
 * cracked or drain tile. Wall objects read their cell and its four neighbours from the saved
 * dungeon map, and SetTopTile matches that neighbourhood against a fixed series of shapes to
 * texture five child meshes. Any other object gets tile 49, and tileIndex is left holding the out
 * value of the last SetTextureOffset call.
 */
using UnityEngine;

public class UVCoordinateSetter : MonoBehaviour
{
    /// <summary>
    /// Dungeon grid copied by reference from the initial save in Start; indexed as [x, y], where a
    /// map value equal to wall marks a wall cell.
    /// </summary>
    public int[,] array;
    /// <summary>
    /// Mesh instance of a floor or fallback object whose UVs are replaced.
    /// </summary>
    Mesh filter;
    /// <summary>
    /// Child meshes of a wall object; SetTopTile writes indices 0 to 4, so a wall needs at least
    /// five MeshFilters in hierarchy order.
    /// </summary>
    public MeshFilter[] filters;
    [SerializeField]
    [Range(1, 99)]
    public int tileIndex;
    /// <summary>
    /// This object's cell in array: x is the first index and comes from the translated position's
    /// y, while y comes from its x.
    /// </summary>
    int x, y;
    /// <summary>
    /// Plain floor atlas tiles, chosen for 65 of every 100 rolls.
    /// </summary>
    int[] floorTiles = new int[] { 6, 7, 13, 14, 25 };
    /// <summary>
    /// Cracked floor tiles, chosen for the other 35 rolls.
    /// </summary>
    int[] crackedFloor = new int[] { 20, 21, 27, 28, 36, 37, 38, 39 };
    /// <summary>
    /// Tiles used only for floor objects whose name contains "Drain".
    /// </summary>
    int[] drainFloor = new int[] { 40, 41, 42, 43 };
    /// <summary>
    /// Random pick sets for wall faces in SetTopTile.
    /// </summary>
    int[] horizontalWalls = new int[] { 2, 4, 16, 18, 30, 32 };
    int[] verticalWalls = new int[] { 8, 10, 12, 22, 24, 26 };
    /// <summary>
    /// Map value that counts as a wall when neighbours are compared.
    /// </summary>
    int wall = 10;
    /// <summary>
    /// Horizontal texture offset applied only to banners.
    /// </summary>
    public float offset;
    /// <summary>
    /// Receives tileIndex as it stands at the end of Start.
    /// </summary>
    int oldValue;
	// Use this for initialization
	public void Start ()
    {
        // The banner check comes first because banners return before reading the map or touching
        // any mesh UVs.
        if(transform.name == "banner")
        {
            gameObject.GetComponentInChildren<MeshRenderer>().material.SetTextureOffset("_MainTex", new Vector2(offset, 0));
            return;
        }
        Vector2 MapLocation = MathHelper.TranslateVector(gameObject.transform.position);
        // SaveManager.inst.initialSave must already hold the dungeon data when Start runs, or this
        // lookup has nothing to read.
        array = SaveManager.inst.initialSave.dungeonData.dungeonMap;
        x = (int)MapLocation.y;
        y = (int)MapLocation.x;
        if (gameObject.tag == "Wall")
        {
            // GetComponentsInChildren also returns a MeshFilter on this object itself, which would
            // then take slot 0.
            filters = gameObject.GetComponentsInChildren<MeshFilter>();
            SetTopTile();
            
        }
        else if(gameObject.tag == "Floor" || name.Contains("Floor"))
        {
            
            // Reading MeshFilter.mesh gives this object its own mesh instance, so the UV change
            // does not spread to other tiles that share the asset.
            filter = gameObject.GetComponent<MeshFilter>().mesh;
            if(name.Contains("Drain"))
            {
                // tileIndex briefly holds a random drainFloor position, then the out argument
                // overwrites it.
                tileIndex = Random.Range(0, this.drainFloor.Length);
                filter.uv = MathHelper.SetTextureOffset(drainFloor[tileIndex], out tileIndex);
            }
            else
            {
                // The integer Random.Range excludes its upper bound, giving 0 to 99. A roll of 64
                // picks a plain tile and a roll of 65 picks a cracked one.
                tileIndex = Random.Range(0, 100);
                if (tileIndex < 65)
                {
                    tileIndex = Random.Range(0, this.floorTiles.Length);
                    filter.uv = MathHelper.SetTextureOffset(floorTiles[tileIndex], out tileIndex);
                }
                else
                {
                    tileIndex = Random.Range(0, this.crackedFloor.Length);
                    filter.uv = MathHelper.SetTextureOffset(crackedFloor[tileIndex], out tileIndex);
                }
            }
        }
        else
        {
            filter = gameObject.GetComponent<MeshFilter>().mesh;
            // Objects that are neither walls nor floors all get atlas tile 49, the same tile an
            // isolated wall gets.
            filter.uv = MathHelper.SetTextureOffset(49, out tileIndex);
        }

        oldValue = tileIndex;
    }

    /// <summary>
    /// Chooses wall tiles from the four orthogonal neighbours. A neighbour counts as a wall only
    /// when it is inside the map and equal to wall; a cell off the map edge counts as open.
    /// Branches are tested in order and only the first match runs. Child 0 gets the tile that names
    /// the shape, and children 1 to 4 get side tiles. Every call overwrites tileIndex.
    /// </summary>
    void SetTopTile()
    {
        //Look we have a sandwich
        if (this.x + 1 < this.array.GetLength(0) && this.array[this.x + 1, this.y] == this.wall && this.x - 1 >= 0 && this.array[this.x - 1, this.y] == this.wall &&
           ((this.y + 1 < this.array.GetLength(1) && this.array[this.x, this.y + 1] != this.wall || this.y + 1 >= this.array.GetLength(1)) && (this.y - 1 >= 0 && this.array[this.x, this.y - 1] != this.wall || this.y - 1 < 0)))
        {
            // Walls at x-1 and x+1, with both y neighbours open. For example, at x=3, y=5 with
            // array[2,5] and array[4,5] equal to 10 and array[3,4] and array[3,6] not equal to 10,
            // this branch runs: child 0 gets a random vertical tile and children 1 and 2 get tile
            // 17.
            filters[0].mesh.uv = MathHelper.SetTextureOffset(this.verticalWalls[Random.Range(0, this.verticalWalls.Length)], out this.tileIndex);
            filters[1].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);
            filters[2].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);
            filters[3].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.verticalWalls.Length)], out this.tileIndex);
            filters[4].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.verticalWalls.Length)], out this.tileIndex);

        }
        //this code is for building a sandwich out the other side
        else if ((this.x + 1 < this.array.GetLength(0) && this.array[this.x + 1, this.y] != this.wall || this.x + 1 >= this.array.GetLength(0)) &&
          (this.x - 1 >= 0 && this.array[this.x - 1, this.y] != this.wall || this.x - 1 < 0) && this.y + 1 < this.array.GetLength(1) &&
          this.array[this.x, this.y + 1] == this.wall && this.y - 1 >= 0 && this.array[this.x, this.y - 1] == this.wall)
        {
            // The reverse case: walls at y-1 and y+1, with both x neighbours open.
            filters[0].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.horizontalWalls.Length)], out this.tileIndex);
            filters[1].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.horizontalWalls.Length)], out this.tileIndex);
            filters[2].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.horizontalWalls.Length)], out this.tileIndex);
            filters[3].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);
            filters[4].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);

        }
        //This code is for an upwards
        else if (this.x + 1 < this.array.GetLength(0) && this.array[this.x + 1, this.y] == this.wall && this.y + 1 < this.array.GetLength(1) && this.array[this.x, this.y + 1] == this.wall &&
            (this.x - 1 >= 0 && this.array[this.x - 1, this.y] != this.wall || this.x - 1 < 0) && (this.y - 1 >= 0 && this.array[this.x, this.y - 1] != this.wall || this.y - 1 < 0))
        {
            // Walls only at x+1 and y+1.
            filters[0].mesh.uv = MathHelper.SetTextureOffset(33, out this.tileIndex);
            filters[1].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);
            filters[2].mesh.uv = MathHelper.SetTextureOffset(35, out this.tileIndex);
            filters[3].mesh.uv = MathHelper.SetTextureOffset(34, out this.tileIndex);
            filters[4].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);
        }
        //This code is a sideways bowl with the opening to the bottom
        else if (this.x + 1 < this.array.GetLength(0) && this.array[this.x + 1, this.y] == this.wall && this.y - 1 >= 0 && this.array[this.x, this.y - 1] == this.wall &&
            (this.x - 1 >= 0 && this.array[this.x - 1, this.y] != this.wall || this.x - 1 < 0) && (this.y + 1 < this.array.GetLength(1) && this.array[this.x, this.y + 1] != this.wall || this.y + 1 >= this.array.GetLength(1)))
        {
            // Walls only at x+1 and y-1.
            filters[0].mesh.uv = MathHelper.SetTextureOffset(29, out this.tileIndex);
            filters[1].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);
            filters[2].mesh.uv = MathHelper.SetTextureOffset(34, out this.tileIndex);
            filters[3].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);
            filters[4].mesh.uv = MathHelper.SetTextureOffset(35, out this.tileIndex);
        }
        //This code is a sideways bowl with the opening to the top
        else if (this.x - 1 >= 0 && this.array[this.x - 1, this.y] == this.wall && this.y - 1 >= 0 && this.array[this.x, this.y - 1] == this.wall &&
            (this.x + 1 < this.array.GetLength(0) && this.array[this.x + 1, this.y] != this.wall || this.x + 1 >= this.array.GetLength(0)) && (this.y + 1 < this.array.GetLength(1) && this.array[this.x, this.y + 1] != this.wall || this.y + 1 >= this.array.GetLength(1)))
        {
            // Walls only at x-1 and y-1.
            filters[0].mesh.uv = MathHelper.SetTextureOffset(1, out this.tileIndex);
            filters[1].mesh.uv = MathHelper.SetTextureOffset(35, out this.tileIndex);
            filters[2].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);
            filters[3].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);
            filters[4].mesh.uv = MathHelper.SetTextureOffset(34, out this.tileIndex);
        }
        //This code is a sideways bowl with the opening to the left
        else if (this.x - 1 >= 0 && this.array[this.x - 1, this.y] == this.wall && this.y + 1 < this.array.GetLength(1) && this.array[this.x, this.y + 1] == this.wall &&
            (this.x + 1 < this.array.GetLength(0) && this.array[this.x + 1, this.y] != this.wall || this.x + 1 >= this.array.GetLength(0)) && (this.y - 1 >= 0 && this.array[this.x, this.y - 1] != this.wall || this.y - 1 < 0))
        {
            // Walls only at x-1 and y+1.
            filters[0].mesh.uv = MathHelper.SetTextureOffset(5, out this.tileIndex);
            filters[1].mesh.uv = MathHelper.SetTextureOffset(34, out this.tileIndex);
            filters[2].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);
            filters[3].mesh.uv = MathHelper.SetTextureOffset(35, out this.tileIndex);
            filters[4].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);
        }
        //This is code for the side bend
        else if (this.x - 1 >= 0 && this.array[this.x - 1, this.y] == this.wall &&
            (this.x + 1 < this.array.GetLength(0) && this.array[this.x + 1, this.y] != this.wall || this.x + 1 >= this.array.GetLength(0)) &&
            (this.y - 1 >= 0 && this.array[this.x, this.y - 1] != this.wall || this.y - 1 < 0) &&
            (this.y + 1 < this.array.GetLength(1) && this.array[this.x, this.y + 1] != this.wall || this.y + 1 >= this.array.GetLength(1)))
        {
            // Wall only at x-1; the other three neighbours are open or off the map.
            filters[0].mesh.uv = MathHelper.SetTextureOffset(11, out this.tileIndex);
            filters[1].mesh.uv = MathHelper.SetTextureOffset(9, out this.tileIndex);
            filters[2].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);
            filters[3].mesh.uv = MathHelper.SetTextureOffset(35, out this.tileIndex);
            filters[4].mesh.uv = MathHelper.SetTextureOffset(34, out this.tileIndex);
        }
        //this code is for a side bend
        else if (this.x + 1 < this.array.GetLength(0) && this.array[this.x + 1, this.y] == this.wall &&
            (this.x - 1 >= 0 && this.array[this.x - 1, this.y] != this.wall || this.x - 1 < 0) &&
            (this.y - 1 >= 0 && this.array[this.x, this.y - 1] != this.wall || this.y - 1 < 0) &&
            (this.y + 1 < this.array.GetLength(1) && this.array[this.x, this.y + 1] != this.wall || this.y + 1 >= this.array.GetLength(1)))
        {
            // Wall only at x+1.
            filters[0].mesh.uv = MathHelper.SetTextureOffset(23, out this.tileIndex);
            filters[1].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);
            filters[2].mesh.uv = MathHelper.SetTextureOffset(9, out this.tileIndex);
            filters[3].mesh.uv = MathHelper.SetTextureOffset(34, out this.tileIndex);
            filters[4].mesh.uv = MathHelper.SetTextureOffset(35, out this.tileIndex);
        }
        //this code is for a upwards bend
        else if (this.y + 1 < this.array.GetLength(1) && this.array[this.x, this.y + 1] == this.wall &&
            (this.y - 1 >= 0 && this.array[this.x, this.y - 1] != this.wall || this.y - 1 < 0) &&
            (this.x - 1 >= 0 && this.array[this.x - 1, this.y] != this.wall || this.x - 1 < 0) &&
            (this.x + 1 < this.array.GetLength(0) && this.array[this.x + 1, this.y] != this.wall || this.x + 1 >= this.array.GetLength(0)))
        {
            // Wall only at y+1.
            filters[0].mesh.uv = MathHelper.SetTextureOffset(35, out this.tileIndex);
            filters[1].mesh.uv = MathHelper.SetTextureOffset(34, out this.tileIndex);
            filters[2].mesh.uv = MathHelper.SetTextureOffset(35, out this.tileIndex);
            filters[3].mesh.uv = MathHelper.SetTextureOffset(9, out this.tileIndex);
            filters[4].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);
        }
        //This code is for a downward bend
        else if (this.y - 1 >= 0 && this.array[this.x, this.y - 1] == this.wall &&
            (this.y + 1 < this.array.GetLength(1) && this.array[this.x, this.y + 1] != this.wall || this.y + 1 >= this.array.GetLength(1)) &&
            (this.x - 1 >= 0 && this.array[this.x - 1, this.y] != this.wall || this.x - 1 < 0) &&
            (this.x + 1 < this.array.GetLength(0) && this.array[this.x + 1, this.y] != this.wall || this.x + 1 >= this.array.GetLength(0)))
        {
            // Wall only at y-1.
            filters[0].mesh.uv = MathHelper.SetTextureOffset(34, out this.tileIndex);
            filters[1].mesh.uv = MathHelper.SetTextureOffset(35, out this.tileIndex);
            filters[2].mesh.uv = MathHelper.SetTextureOffset(34, out this.tileIndex);
            filters[3].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);
            filters[4].mesh.uv = MathHelper.SetTextureOffset(9, out this.tileIndex);
        }

        //all cross code down here

            //this code is for the all cross
        else if (this.y - 1 >= 0 && this.x - 1 >= 0 && this.y + 1 < this.array.GetLength(1) && this.x + 1 < this.array.GetLength(0) && this.array[this.x, this.y + 1] == this.wall &&
            this.array[this.x, this.y - 1] == this.wall && this.array[this.x + 1, this.y] == this.wall && this.array[this.x - 1, this.y] == this.wall)
        {
            // All four neighbours are walls. This branch must stay ahead of the three-neighbour
            // branches below, since each of those also matches a full cross.
            filters[0].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);
            filters[1].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);
            filters[2].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);
            filters[3].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);
            filters[4].mesh.uv = MathHelper.SetTextureOffset(17, out this.tileIndex);
        }
        //this code is for becomming a t of sorts
        else if (this.x + 1 < this.array.GetLength(0) && this.x - 1 >= 0 && this.y - 1 >= 0 && this.array[this.x, this.y - 1] == this.wall && this.array[this.x - 1, this.y] == this.wall && this.array[this.x + 1, this.y] == this.wall)
        {
            // Walls at y-1, x-1 and x+1; y+1 is open here, because the cross branch already
            // failed.
            filters[0].mesh.uv = MathHelper.SetTextureOffset(15, out this.tileIndex);
            filters[1].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.verticalWalls.Length)], out this.tileIndex);
            filters[2].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.verticalWalls.Length)], out this.tileIndex);
            filters[3].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.verticalWalls.Length)], out this.tileIndex);
            filters[4].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.verticalWalls.Length)], out this.tileIndex);
        }
        //this isa lso ont eh upside down t o fsorts
        else if (this.x + 1 < this.array.GetLength(0) && this.x - 1 >= 0 && this.y + 1 < this.array.GetLength(1) && this.array[this.x, this.y + 1] == this.wall && this.array[this.x - 1, this.y] == this.wall && this.array[this.x + 1, this.y] == this.wall)
        {
            // Walls at y+1, x-1 and x+1, with y-1 open.
            filters[0].mesh.uv = MathHelper.SetTextureOffset(19, out this.tileIndex);
            filters[1].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.verticalWalls.Length)], out this.tileIndex);
            filters[2].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.verticalWalls.Length)], out this.tileIndex);
            filters[3].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.verticalWalls.Length)], out this.tileIndex);
            filters[4].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.verticalWalls.Length)], out this.tileIndex);
        }
        //this is the ont eh left with the T  
        else if (this.x + 1 < this.array.GetLength(0) && this.y - 1 >= 0 && this.y + 1 < this.array.GetLength(1) && this.array[this.x, this.y + 1] == this.wall && this.array[this.x, this.y - 1] == this.wall && this.array[this.x + 1, this.y] == this.wall)
        {
            // Walls at y+1, y-1 and x+1, with x-1 open.
            filters[0].mesh.uv = MathHelper.SetTextureOffset(31, out this.tileIndex);
            filters[1].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.verticalWalls.Length)], out this.tileIndex);
            filters[2].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.verticalWalls.Length)], out this.tileIndex);
            filters[3].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.verticalWalls.Length)], out this.tileIndex);
            filters[4].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.verticalWalls.Length)], out this.tileIndex);
        }
        //this code is for the one facing right
        else if (this.x - 1 >= 0 && this.y - 1 >= 0 && this.y + 1 < this.array.GetLength(1) && this.array[this.x, this.y + 1] == this.wall && this.array[this.x, this.y - 1] == this.wall && this.array[this.x - 1, this.y] == this.wall)
        {
            // Walls at y+1, y-1 and x-1, with x+1 open.
            filters[0].mesh.uv = MathHelper.SetTextureOffset(3, out this.tileIndex);
            filters[1].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.verticalWalls.Length)], out this.tileIndex);
            filters[2].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.verticalWalls.Length)], out this.tileIndex);
            filters[3].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.verticalWalls.Length)], out this.tileIndex);
            filters[4].mesh.uv = MathHelper.SetTextureOffset(this.horizontalWalls[Random.Range(0, this.verticalWalls.Length)], out this.tileIndex);
        }
        else
        {
            // No neighbouring walls reach here, so all five children fall back to tile 49.
            filters[0].mesh.uv = MathHelper.SetTextureOffset(49, out this.tileIndex);
            filters[1].mesh.uv = MathHelper.SetTextureOffset(49, out this.tileIndex);
            filters[2].mesh.uv = MathHelper.SetTextureOffset(49, out this.tileIndex);
            filters[3].mesh.uv = MathHelper.SetTextureOffset(49, out this.tileIndex);
            filters[4].mesh.uv = MathHelper.SetTextureOffset(49, out this.tileIndex);
        }

    }

    
}
