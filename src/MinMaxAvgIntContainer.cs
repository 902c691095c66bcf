/*
 * The integer counterpart of the float container: LogStat folds each sample into total, count, min
 * and max, and both averages are computed as floats from those sums.
 */
using UnityEngine;

public class MinMaxAvgIntContainer
{
    public int total;
    public int min;
    public int max;
    public int count;

    public MinMaxAvgIntContainer()
    {
    }

    public void LogStat(int stat)
    {
        total += stat;

        // Zero doubles as the unset marker for min, so any stat replaces a min of 0.
        if (min > stat || min == 0)
        {
            min = stat;
        }

        if (max < stat)
        {
            max = stat;
        }

        count++;
    }

    public float GetAverage()
    {
        if (total == 0 || count == 0)
        {
            return 0f;
        }
        // Both operands are cast first so the fraction survives: a total of 7 over a count of 2
        // gives 3.5, not 3.
        return (float)total / (float)count;
    }

    public float NormalisedAverage()
    {
        // No stats yet, or a max of zero, gives 0 rather than dividing by zero.
        if (count == 0 || max == 0)
        {
            return 0f;
        }
        return Mathf.Clamp((float)total / (float)count / max, 0f, 1f);
    }
}
