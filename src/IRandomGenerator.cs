/// <summary>
/// Abstracts a source of integers returned by Next; their range is left to each implementation.
/// </summary>
public interface IRandomGenerator
{
    int Next();
}
