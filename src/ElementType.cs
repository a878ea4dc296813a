/// <summary>
/// Element kinds, Physical and five others, with Physical as value 0.
/// </summary>
public enum ElementType
{
	Physical,
	Air,
	Nature,
	Fire,
	Void,
	Water
}
