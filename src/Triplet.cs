/// <summary>
/// Three parallel values; DungeonBuilder keeps the candidate door pairs, their distances and the
/// room indexes in one.
/// </summary>
public class Triplet<T1, T2, T3>
{
    public T1 coorinateList;
    public T2 distanceList;
    public T3 indexList;

    public Triplet(T1 coorinateList, T2 distanceList, T3 indexList)
    {
        this.coorinateList = coorinateList;
        this.distanceList = distanceList;
        this.indexList = indexList;
    }
}
