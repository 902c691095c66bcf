/*
 * Adds each float passed to LogStat to a running total, count, minimum and maximum. From those it
 * derives the plain average and the average as a fraction of the maximum, clamped to 0–1.
 */
using UnityEngine;

public class MinMaxAvgFloatContainer
{
    public float total;
    public float min;
    public float max;
    public int count;

    public MinMaxAvgFloatContainer()
    {
    }

    public void LogStat(float stat)
    {
        total += stat;

        // A min of zero counts as unset, so the next stat replaces it even when larger.
        if (min > stat || min == 0f)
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
        if (total == 0f || count == 0)
        {
            return 0f;
        }
        return total / count;
    }

    public float NormalisedAverage()
    {
        // No stats yet, or a max of zero, gives 0 rather than dividing by zero.
        if (count == 0 || max == 0f)
        {
            return 0f;
        }
        return Mathf.Clamp(total / count / max, 0f, 1f);
    }
}
