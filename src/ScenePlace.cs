/// <summary>
/// Scene places valued 0 to 4, from MainMenu through Tavern and Map to two tilesets.
/// </summary>
public enum ScenePlace
{
    MainMenu = 0,
    Tavern = 1,
    Map = 2,
    Tileset1 = 3,
    Tileset2 = 4
}
