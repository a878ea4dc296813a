using UnityEngine;

/// <summary>
/// Integers from min to max, both included, drawn from a normal curve centred between them with
/// the range spanning six standard deviations; draws outside the range are drawn again. Uses
/// UnityEngine.Random, so a seeded level draws the same numbers.
/// </summary>
public class NormalRandomGenerator : IRandomGenerator
{
    private int min;
    private int max;

    public NormalRandomGenerator(int min, int max)
    {
        this.min = Mathf.Min(min, max);
        this.max = Mathf.Max(min, max);
    }

    public int Next()
    {
        if (min == max)
        {
            return min;
        }
        float mean = (min + max) / 2f;
        float deviation = (max - min) / 6f;
        while (true)
        {
            // Box-Muller: two uniform draws give one standard normal draw.
            float u1 = Random.Range(0f, 1f);
            float u2 = Random.Range(0f, 1f);
            if (u1 <= 0f)
            {
                continue;
            }
            double normal = System.Math.Sqrt(-2.0 * System.Math.Log(u1)) * System.Math.Sin(2.0 * System.Math.PI * u2);
            int result = Mathf.RoundToInt(mean + (float)normal * deviation);
            if (result >= min && result <= max)
            {
                return result;
            }
        }
    }
}
