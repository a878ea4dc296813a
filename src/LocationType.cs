/// <summary>
/// Location kinds numbered from 1, so Nether is 5 and the default value 0 names no member.
/// </summary>
public enum LocationType
{
    Dungeon = 1,
    Snow,
    Desert,
    Lava,
    Nether
}
