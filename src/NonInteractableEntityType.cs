/// <summary>
/// Kinds of non-interactable entity; Floor is 0 and so the default value.
/// </summary>
public enum NonInteractableEntityType
{
    Floor = 0,
    DrainFloor = 1,
    Wall = 2,
    Stairs = 3,
    FloorUnderWall = 4
}
