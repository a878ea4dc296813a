/// <summary>
/// Receives a Kill callback with the player Character and the mob Character.
/// </summary>
public interface IKillListener
{
    void Kill(Character player, Character mob);
}
