/// <summary>
/// Sizes of the monstropedia's pages: one tileset per TileSetType (Default to Gems) and nine
/// monster slots on a page.
/// </summary>
public static class WorldDesignManager
{
    public const int TILESET_COUNT = 10;
    public const int MAX_MONSTER_TYPE_COUNT_ON_ROOM = 9;
}
