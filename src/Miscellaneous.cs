/// <summary>
/// Items with no use of their own; they are only sold and shown with the plain tooltip.
/// </summary>
public class Miscellaneous : BaseItem
{
}
