using UnityEngine;
using Xunit;

/// <summary>The run statistics kept in the save (min, max and average of scores and clams; play time's float stats
/// are the same code).</summary>
public class StatsTests
{
    [Fact]
    public void IntStatsKeepMinMaxAndAverage_AndZeroMinMeansNoValueYet()
    {
        var stats = new MinMaxAvgIntContainer();
        Assert.Equal(0f, stats.GetAverage());

        stats.LogStat(0);
        stats.LogStat(40);
        stats.LogStat(10);
        stats.LogStat(70);

        Assert.Equal(10, stats.min);
        Assert.Equal(70, stats.max);
        Assert.Equal(4, stats.count);
        Assert.Equal(30f, stats.GetAverage());
        Assert.Equal(30f / 70f, stats.NormalisedAverage(), 5);
    }
}

/// <summary>The jump and wall-bounce velocities: an angle turned clockwise from up, plus an upward extra.</summary>
public class ForceTests
{
    [Fact]
    public void AngleTurnsClockwiseFromUp_AndUpwardExtraIsAddedAfterScaling()
    {
        Vector3 right = ForceHelper.ForceAtAngle_FromUp(90f, 2f);
        Assert.Equal(2f, right.x, 4);
        Assert.Equal(0f, right.y, 4);

        Vector3 bounce = ForceHelper.ForceAtAngle_FromUp(50f, 3f, 0.65f);
        Assert.Equal(2.298f, bounce.x, 3);
        Assert.Equal(1.928f + 0.65f, bounce.y, 3);
    }
}
