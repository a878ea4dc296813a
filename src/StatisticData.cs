/*
 * Keeps a running maximum, minimum and sum of float samples, then logs them. The logged average
 * divides the sum by the generationCount given at construction, not by how many samples were
 * recorded.
 */
using UnityEngine;

/// <summary>
/// Class that gathers statistic data - max, min, total count
/// </summary>
public class StatisticData
{
    public int generationCount;
    float totalCount;
    public string dataName;
    /// <summary>
    /// Starting at the opposite extremes makes the first sample both min and max; with no samples,
    /// these extremes are what gets logged.
    /// </summary>
    float maxValue = float.MinValue;
    float minValue = float.MaxValue;

    public StatisticData(string dataName, int generationCount)
    {
        this.generationCount = generationCount;
        this.dataName = dataName;
    }

    public void SetData(float value)
    {
        if (maxValue < value) maxValue = value;
        if (minValue > value) minValue = value;
        totalCount += value;
    }

    public void GetData()
    {
        Debug.Log("=========================================");
        Debug.Log("after " + generationCount + " loops " + dataName + " results are");
        Debug.Log("average value is " + (float)totalCount / generationCount);
        Debug.Log("minimal value is " + minValue);
        Debug.Log("maximum value is " + maxValue);
        Debug.Log("=========================================");
    }
}
