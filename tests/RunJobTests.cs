/*
 * Drives whole runs through HostRun by feeding it scripted command lists, then checks the printed
 * log and the save JSON it leaves. Each test builds its script with Cmds, which flattens single
 * commands and command sequences such as Start or Taps into one array and appends quit. The host
 * runs the commands in order and returns the log text. Count, All and Length pull numbers out of
 * that log or the save with regular expressions, so the assertions depend on the exact wording the
 * game prints.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The jobs of a run, driven through the host as a player would: start, jump, clams,
/// sections, retry, continue, game over, replay or home, pause.</summary>
public class RunJobTests
{
    // The first touch ends the tutorial; the next ones jump, alternating sides around the middle.
    static readonly string[] Start = { "tap left", "wait 0.3", "tap right", "wait 0.33" };

    /// <summary>
    /// Yields count taps on alternating sides, starting on the left, each followed by a 0.28-second
    /// wait; Taps(3) gives tap left, wait, tap right, wait, tap left, wait.
    /// </summary>
    static IEnumerable<string> Taps(int count)
    {
        for (int i = 0; i < count; i++)
        {
            yield return i % 2 == 0 ? "tap left" : "tap right";
            yield return "wait 0.28";
        }
    }

    /// <summary>
    /// Each part is either a sequence of strings, picked up by the as-cast, or a single command
    /// cast to string, so a part of any other type throws. The appended quit ends the host run.
    /// </summary>
    static string[] Cmds(params object[] parts)
    {
        return parts.SelectMany(p => p as IEnumerable<string> ?? new[] { (string)p }).Concat(new[] { "quit" }).ToArray();
    }

    /// <summary>A returning player's save, as an earlier session would have left it.</summary>
    static HostRun Returning(int gamesPlayed)
    {
        // The save JSON is built by hand with lastSaveVersion 4, the version a fresh boot writes,
        // so it loads as a current save rather than being replaced.
        return new HostRun().WithSave("{\"@type\":\"SaveData\",\"gamesPlayed\":" + gamesPlayed + ",\"lastSaveVersion\":4}");
    }

    /// <summary>
    /// Escaping the part makes brackets, braces and question marks in log text match literally;
    /// non-overlapping occurrences are counted.
    /// </summary>
    static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

    static List<int> All(string text, string pattern)
    {
        // Returns group 1 of every match as an int, in order of appearance; a pattern without a
        // numeric first group makes int.Parse throw.
        return Regex.Matches(text, pattern).Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToList();
    }

    static float Length(string output)
    {
        // Reads the length from the first GameOver line. The invariant culture keeps the decimal
        // point from depending on the machine's locale. With no GameOver line the group is empty
        // and float.Parse throws.
        return float.Parse(Regex.Match(output, @"GameOver \{.*length=([\d.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
    }

    [Fact]
    public void StartRun_PlayMakesOnePlayerThatWaitsForTheTouchThenFallsIntoPlay()
    {
        using var run = new HostRun();
        // Play is clicked twice to show that a second click makes no second player; the
        // eight-second wait shows the player is held until the touch.
        string output = run.Run(Cmds("wait 1", "click Play", "click Play", "wait 8", "tap left", "wait 3"));

        Assert.Equal(1, Count(output, "MakePlayer"));
        Assert.Equal(1, Count(output, "Pacific plays 1"));
        int touch = output.IndexOf("> tap left");
        // Skip? is the death prompt here; it appearing only after the tap shows the player fell
        // once released.
        Assert.True(output.IndexOf("Skip?") > touch, "the player should be held until the touch, then fall and die");
    }

    [Fact]
    public void Jump_TapsKeepThePlayerUpWhereWithoutThemItFalls()
    {
        using HostRun first = new HostRun(), second = new HostRun();
        // Both runs share the opening and the same two key P presses. One taps once, the other
        // taps through Start and eight more taps, so only the jumping differs.
        string falls = first.Run(Cmds("wait 1", "click Play", "wait 5", "tap left", "wait 0.3", "key P", "key P", "wait 6"));
        string jumps = second.Run(Cmds("wait 1", "click Play", "wait 5", Start, "key P", "key P", Taps(8), "wait 6"));

        // The gap between the bounds 1.5 and 2.5 keeps a falling run and a jumping run apart.
        Assert.True(Length(falls) < 1.5f, falls);
        Assert.True(Length(jumps) > 2.5f, jumps);
    }

    [Fact]
    public void ClamsAndPoints_CollectedInPlayAreAddedToTheSaveAtGameOver()
    {
        using var run = new HostRun();
        // Sixteen alternating taps keep the player up long enough to collect clams before the key
        // P presses end the run.
        string output = run.Run(Cmds("wait 1", "click Play", "wait 5", Start, Taps(16), "key P", "key P", "wait 6"));

        Assert.Contains("WARNING: Stats: Run 0,", output);
        // Takes the first totalStars and totalPoints in the save; index 0 throws if a field is
        // missing.
        int stars = All(run.Save, "\"totalStars\":(\\d+)")[0], points = All(run.Save, "\"totalPoints\":(\\d+)")[0];
        Assert.True(stars >= 7, "each clam collected reveals the next, so the first chain's 7 all count: " + run.Save);
        Assert.True(points > 200, run.Save);
        // On a fresh save with one run, the high score must equal this run's points.
        Assert.Equal(points, All(run.Save, "\"HighScore\":(\\d+)")[0]);
    }

    [Fact]
    public void Sections_AResetOnTheFreeRetryStartsAtTheNextStage_WhichGameOverSaves()
    {
        using var run = new HostRun();
        // The second tap left, after eight seconds, starts the retried run; Replay after game over
        // starts another.
        run.Run(Cmds("wait 1", "click Play", "wait 5", "tap left", "wait 8", "tap left", "wait 0.3", "key P", "key P", "wait 8", "click Replay", "wait 1"));

        Assert.Contains("\"highestLevel\":1", run.Save);
        Assert.Contains("\"gamesPlayed\":1", run.Save);
    }

    [Fact]
    public void FreeRetry_AnEarlyDeathRestartsWithoutSavingAndDropsItsPoints()
    {
        using var run = new HostRun();
        // A single key P after the first touch ends the first attempt early; after the restart two
        // key P presses end the second.
        string output = run.Run(Cmds("wait 1", "click Play", "wait 5", "tap left", "wait 0.3", "key P", "wait 8",
            "tap left", "wait 0.3", "key P", "key P", "wait 8"));

        // Two death prompts but one GameOver: the first death was retried without reporting a game
        // over.
        Assert.Equal(2, Count(output, "Skip?"));
        Assert.Equal(1, Count(output, "[Analytics] GameOver"));
        // Only the second attempt's 200 points reach the save, so the dropped attempt added
        // nothing.
        Assert.Contains("points=200}", output);
        Assert.Contains("\"totalPoints\":200", run.Save);
    }

    [Fact]
    public void ContinueByAd_KeepsThePointsOnce_AndDecliningEndsTheRun()
    {
        // Shared death sequence; in the first run one more key P after the continue lifts its
        // total from 400 to 500.
        string[] dieWith400 = { "wait 8", "tap left", "wait 0.3", "key P", "key P", "key P", "key P", "wait 4" };
        using var run = Returning(3);
        string output = run.Run(Cmds("wait 1", "click Play", dieWith400, "click SaveLifeWatch", "wait 5",
            "tap right", "wait 0.3", "key P", "wait 8", "click Replay", dieWith400, "click SaveLifeNo", "wait 8"));

        Assert.Contains("[Ads stand-in] rewarded video shown", output);
        Assert.Contains("type=Continue", output);
        // GameOver points in log order: the continued run kept its 400 and added to it, the
        // declined run stopped at 400.
        Assert.Equal(new List<int> { 500, 400 }, All(output, @"GameOver \{.*points=(\d+)\}"));
        Assert.Contains("\"adsWatched\":1", run.Save);
    }

    [Fact]
    public void GameOver_SavesTotalsHighScoreAndStats()
    {
        using var run = Returning(3);
        // Each game taps once, ends with two key P presses and waits for game over.
        string[] game = { "tap left", "wait 0.3", "key P", "key P", "wait 9" };
        string output = run.Run(Cmds("wait 1", "click Play", "wait 5", game, "click Replay", "wait 5", game, "click Home", "wait 1"));

        Assert.Equal(2, Count(output, "[Analytics] GameOver"));
        Assert.Equal(2, Count(output, "[Leaderboard stand-in] reported 200"));
        // Two runs on top of the returning save's three games give five.
        Assert.Contains("\"gamesPlayed\":5", run.Save);
        Assert.Contains("\"totalPoints\":400", run.Save);
        Assert.Contains("\"HighScore\":200", run.Save);
        // The score stat accumulates total, min, max and count over the two 200-point runs.
        Assert.Contains("\"statScore\":{\"@type\":\"MinMaxAvgIntContainer\",\"total\":400,\"min\":200,\"max\":200,\"count\":2}", run.Save);
    }

    [Fact]
    public void ReplayStartsANewRunStraightAway_HomeWaitsOnTheMenu()
    {
        // Replay comes before the last run's player is removed, which must not take the new one.
        string[] game = { "tap left", "wait 0.3", "key P", "key P", "wait 6" };
        using var run = new HostRun();
        string output = run.Run(Cmds("wait 1", "click Play", "wait 5", game, "click Replay", "wait 5", game, "click Home", "wait 5"));

        Assert.Equal(2, Count(output, "MakePlayer"));
        Assert.Equal(2, Count(output, "[Analytics] GameOver"));
        // Both players are made before Home is clicked, so Home makes no new player.
        Assert.True(output.LastIndexOf("MakePlayer") < output.IndexOf("> click Home"));
    }

    [Fact]
    public void Pause_StopsTimeUntilTheCountdownAfterResumeEnds()
    {
        using var run = new HostRun();
        // Ten seconds paused, then Resume, then two key Z presses 2.5 seconds apart before the
        // final wait.
        string output = run.Run(Cmds("wait 1", "click Play", "wait 5", "tap left", "wait 0.1", "click Pause",
            "wait 10", "click Resume", "wait 1", "key Z", "wait 2.5", "key Z", "wait 5"));

        // Slices the log from the pause click so the later checks see only what followed it.
        string paused = output.Substring(output.IndexOf("> click Pause"));
        // Up to the first key Z, BUTTON_Pause appears once and no death prompt shows, so the
        // player did not fall while paused.
        Assert.Equal(1, Count(paused.Substring(0, paused.IndexOf("> key Z")), "BUTTON_Pause"));
        Assert.DoesNotContain("Skip?", paused.Substring(0, paused.IndexOf("> key Z")));
        Assert.Equal(2, Count(paused, "BUTTON_Pause"));
        // After the last key Z the player dies, so time runs again.
        Assert.Contains("Skip?", paused.Substring(paused.LastIndexOf("> key Z")));
    }
}
