/// <summary>
/// Three character ranks in ascending value order: Normal (0), Lieutenant (1), Boss (2).
/// </summary>
public enum CharacterRank
{
    Normal,
    Lieutenant,
    Boss
}
