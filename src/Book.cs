using I2.Loc;

/// <summary>
/// Dropped instead of a skill the player already knows. Using it gives its experience to every
/// skill on the action bar. A book holds 10, 15 or 20 experience.
/// </summary>
public class Book : BaseItem
{
    static readonly int[] experienceValues = new int[] { 10, 15, 20 };

    public int experience;

    public Book()
    {
        experience = experienceValues[UnityEngine.Random.Range(0, experienceValues.Length)];
        itemName = ScriptLocalization.Get("Book");
        iconName = "Book";
    }
}
