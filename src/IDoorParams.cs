/// <summary>
/// Contract for doors that accept attributes as a variable-length object array.
/// </summary>
public interface IDoorParams
{
	void AddDoorAtributes(params object[] parametrs);
}
