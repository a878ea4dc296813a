/// <summary>
/// Four directions plus wrong = 0, which is also the type's default value.
/// </summary>
public enum Direction
{
	wrong=0,
	top=1,
	left=2,
	right=3,
	bot=4
}
