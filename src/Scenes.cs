/// <summary>
/// Scene names; ToString gives the name SceneManager knows.
/// </summary>
public enum Scenes
{
    GameEnter,
    Tavern,
    DungeonScene
}
