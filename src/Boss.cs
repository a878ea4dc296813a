/// <summary>
/// Common base for the boss characters; it adds nothing to Monster.
/// </summary>
public class Boss : Monster {
}
