/// <summary>
/// Generic lookup contract returning a T for an index of type U.
/// </summary>
public interface IIndexer<T, U>
{
	T GetIndex(U index);
}
