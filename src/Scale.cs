/// <summary>
/// Size names valued 0 to 4, with Small as 0 and so the default.
/// </summary>
public enum Scale
{
    Small = 0,
    Tiny = 1,
    Medium = 2,
    Large = 3,
    Huge = 4
}
