/// <summary>
/// Character statuses, with Playable as value 0, which is also the type's default.
/// </summary>
public enum CharacterStatus
{
    Playable,
    Captured,
    Immobilized,
    Stun,
    Slow,
    Silence,
    ManaSilence,
    Fear,
    ThornDefense,
    Possession,
    RestrictHeal,
	Freezing
}
