/// <summary>
/// Tileset themes numbered 0 to 9, with Default as 0.
/// </summary>
public enum TileSetType
{
    Default = 0, 
    Snow = 1,
    Lava = 2,
    Sand = 3,
    Netherworld = 4,
    Swamp = 5,
    Mines = 6,
    Jungle = 7,
    Magic = 8,
    Gems = 9,
}
