/// <summary>
/// Only its name is used: SaveLoadScript loads a character saved with this behaviour as a DefaultBehavior.
/// </summary>
public class AgressiveBehavior
{
}
