/// <summary>
/// Internal class with no members, carrying no state or behavior.
/// </summary>
internal class EmptyMarker
{
}
