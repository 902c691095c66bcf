/*
 * Runs the service features through HostRun, feeding it command scripts and checking its log, the
 * save file and the PlayerPrefs text file it writes. After slices the log from a given command
 * onward, Saved takes the JSON of the last save line printed, and NoTime strips the save timestamp
 * so two saves can be compared. Several tests call Run more than once on one host, so a later run
 * starts from the files the earlier one left. Tests edit those files between runs to stage cloud
 * copies or older versions.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The services' jobs (boot, save and cloud copy, options, languages, sounds, notifications,
/// leaderboards, back button, debug tools), each run through the host as a user drives it.</summary>
public class ServiceJobTests
{
    /// <summary>
    /// The cloud copy is looked up under this id's folder in the host's data directory.
    /// </summary>
    const string Device = "00000000-0000-0000-0000-000000000001";

    static string After(string output, string command)
    {
        // Ordinal search for the "> " prefix the log puts before each command; the first
        // occurrence wins.
        int at = output.IndexOf("> " + command, StringComparison.Ordinal);
        Assert.True(at >= 0, "no command " + command);
        return output.Substring(at);
    }

    static string Saved(string output)
    {
        // A save line has a prefix up to a pipe, then the JSON, which group 1 captures to the end
        // of the line.
        MatchCollection saves = Regex.Matches(output, @"\*\*\* Saving: [^|]*\|(.*)");
        Assert.NotEmpty(saves);
        return saves[saves.Count - 1].Groups[1].Value;
    }

    static string NoTime(string json)
    {
        // Removes the timestamp key and value but leaves its comma; both sides are treated alike,
        // so they still compare.
        return Regex.Replace(json, @"""serialisedLastSaveTime"":-?\d+", "");
    }

    [Fact]
    public void Boot_CreatesTheSave_SignsIn()
    {
        using var host = new HostRun();
        string output = host.Run("wait 1");

        Assert.Contains("[SaveManager] No local save data found", output);
        Assert.Contains("\"lastSaveVersion\":4", host.Save);
        Assert.Contains("Social Ready? True", output);
    }

    [Fact]
    public void SaveAndLoad_RoundTripsFieldForField_CloudCopyWins_OlderVersionIsReset()
    {
        using var host = new HostRun();
        host.Run("wait 0.5");
        // Changes defaults to distinct values, including an ad timer three minutes in the past, so
        // a round trip that drops any field shows up.
        string edited = host.Save.Replace("\"HighScore\":0", "\"HighScore\":512").Replace("\"totalStars\":0", "\"totalStars\":230")
            .Replace("\"localBestScores\":[]", "\"localBestScores\":[512,400]").Replace("\"serialisedAdTimers\":{}",
            "\"serialisedAdTimers\":{\"1\":" + DateTime.Now.AddMinutes(-3).ToBinary() + "}");
        File.WriteAllText(host.SavePath, edited);
        // Opening and closing options saves; that save's JSON must match the edited file apart
        // from the time.
        string output = host.Run("wait 0.5", "click Options", "click OptionsClose");
        Assert.DoesNotContain("No local save data found", output);
        Assert.Equal(NoTime(edited), NoTime(Saved(output)));

        string cloud = Path.Combine(host.DataDir, "cloud", "users", Device, "value.json");
        // A cloud copy with 900 points and version 4, timed five minutes ahead, so it counts as
        // newer than the local save.
        Saves.Write(cloud, Saves.Text(900, 4, DateTime.Now.AddMinutes(5)));
        output = host.Run("wait 0.5", "click Options", "click OptionsClose");
        Assert.Contains("*** Using Cloud", output);
        Assert.Contains("\"HighScore\":900", host.Save);

        // With no local file the cloud copy is used even though it is not newer.
        File.Delete(host.SavePath);
        Saves.Write(cloud, Saves.Text(700, 4, DateTime.Now));
        output = host.Run("wait 0.5", "click Options", "click OptionsClose");
        Assert.Contains("*** No Local, Using Cloud", output);
        Assert.Contains("\"HighScore\":700", host.Save);

        File.Delete(cloud);
        // A version 3 local save with no cloud copy is replaced by a fresh version 4 save with
        // HighScore 0.
        File.WriteAllText(host.SavePath, Saves.Text(300, 3, DateTime.Now));
        output = host.Run("wait 0.5");
        Assert.Contains("** Stomping version to due mismiatch - Save? 3 actual? 4", output);
        Assert.Contains("\"HighScore\":0,", host.Save);
        Assert.Contains("\"lastSaveVersion\":4", host.Save);
    }

    [Fact]
    public void Options_NotificationsToggle_SavedOnClose_RateUsAndLinkOpenUrls()
    {
        using var host = new HostRun();
        string output = host.Run("wait 1", "click Options", "click Notifications", "click RateUs", "click Twitter",
            "click OptionsClose", "click Options", "click Notifications", "click OptionsClose");

        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.game", output);
        Assert.Contains("OpenURL: https://twitter.com/example_studio", output);
        string firstClose = After(output, "click OptionsClose");
        // Cuts the log at the second Options click to read the save from the first close: true
        // after one toggle, then false after the second.
        Assert.Contains("\"notificationsActive\":true,\"notificationsAsked\":true", Saved(firstClose.Substring(0, firstClose.IndexOf("> click Options\n", StringComparison.Ordinal))));
        Assert.Contains("\"notificationsActive\":false,\"notificationsAsked\":true", host.Save);
    }

    [Fact]
    public void Languages_SwitchAndKeepLastLang_EscapeAndCloseKeepThePanelInStep()
    {
        using var host = new HostRun();
        string output = host.Run("wait 1", "click Options", "click Languages", "click Lang_FR", "key Escape", "click Lang_IT",
            "click Languages", "click Lang_DE", "click LanguagesClose", "click Lang_IT", "click Languages", "click Lang_ES");

        // Escape closes the language panel, so Lang_IT is not clickable; reopening it with
        // Languages lets Lang_DE switch.
        Assert.Contains("no active object named Lang_IT", After(output, "key Escape"));
        Assert.Contains("*** LM SWITCHING LANGUAGE!", After(output, "click Lang_DE"));
        Assert.Contains("no active object named Lang_IT", After(output, "click LanguagesClose"));
        Assert.Contains("*** LM SWITCHING LANGUAGE!", After(output, "click Lang_ES"));
        // The last language picked is kept in the PlayerPrefs text file.
        Assert.Contains("LastLang=ES", File.ReadAllText(Path.Combine(host.DataDir, "PlayerPrefs.txt")));
    }

    [Fact]
    public void MusicAndSoundToggles_AreKeptAcrossARestart()
    {
        using var host = new HostRun();
        host.Run("wait 1", "click Options", "click Music", "click Sound", "click OptionsClose");
        string prefs = Path.Combine(host.DataDir, "PlayerPrefs.txt");
        Assert.Contains("musicKey=0", File.ReadAllText(prefs));
        Assert.Contains("sfxKey=0", File.ReadAllText(prefs));

        // A second Run on the same host restarts the game; only music is toggled back, and sound
        // stays off.
        host.Run("wait 1", "click Options", "click Music", "click OptionsClose");
        Assert.Contains("musicKey=1", File.ReadAllText(prefs));
        Assert.Contains("sfxKey=0", File.ReadAllText(prefs));
    }

    [Fact]
    public void Notifications_PauseSchedulesTheGiftReminders_ResumeCancels_OffMeansNone()
    {
        using var host = new HostRun();
        // A save with notifications on and the next free chest one hour away.
        host.WithSave("{\"@type\":\"SaveData\",\"notificationsActive\":true,\"lastSaveVersion\":4,\"serialisedNextFreeChest\":"
            + DateTime.Now.AddHours(1).ToBinary() + "}");
        string output = host.Run("wait 1", "pause", "resume", "click Options", "click Notifications", "click OptionsClose", "pause");

        string paused = After(output, "pause");
        paused = paused.Substring(0, paused.IndexOf("> resume", StringComparison.Ordinal));
        // Pausing schedules four reminders.
        Assert.Equal(4, Regex.Matches(paused, @"\[Notification\] scheduled in \d+s").Count);
        string gift = Array.Find(File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Languages", "EN.txt")),
            l => l.StartsWith("NOTE_GIFT_1=")).Substring(12);
        // One reminder is due in 3000 to 3699 seconds, near the chest's hour, and carries the
        // first gift text from the English language file.
        Assert.Matches(@"scheduled in 3[0-6]\d\ds: .* - " + Regex.Escape(gift), paused);
        Assert.Contains("[Notification] cancelled all", After(output, "resume"));
        // After notifications are switched off and options closed, the next pause schedules
        // nothing.
        string off = After(After(output, "click OptionsClose"), "pause");
        Assert.Contains("Notifications are disabled", off);
        Assert.DoesNotContain("scheduled", off);
    }

    [Fact]
    public void Leaderboards_SignInFromTheButton_BoardOpens_ScoresReportedAtGameOver()
    {
        using var host = new HostRun();
        // SocialConnected −1 keeps boot from signing in, as the check before the first Leaderboard
        // click shows.
        File.WriteAllText(Path.Combine(host.DataDir, "PlayerPrefs.txt"), "SocialConnected=-1\n");
        string output = host.Run("wait 1", "click Leaderboard", "click Leaderboard", "click Play", "wait 3", "tap left",
            "wait 0.3", "key P", "key P", "wait 8");

        Assert.DoesNotContain("Social Ready?", output.Substring(0, output.IndexOf("> click Leaderboard", StringComparison.Ordinal)));
        string first = After(output, "click Leaderboard");
        // The first Leaderboard click signs in before the board is shown.
        Assert.Contains("Social Ready? True", first.Substring(0, first.IndexOf("showing", StringComparison.Ordinal)));
        Assert.Contains("[Leaderboard stand-in] showing leaderboard", first);
        string points = Regex.Match(output, @"GameOver \{.*points=(\d+)\}").Groups[1].Value;
        // The run's points go to the points board and a clam count to the clams board.
        Assert.Contains("reported " + points + " to YOUR_POINTS_LEADERBOARD_ID", output);
        Assert.Matches(@"reported \d+ to YOUR_CLAMS_LEADERBOARD_ID", output);
    }

    [Fact]
    public void BackButton_ClosesStoreCreditsOptions_CancelsTheOffer_GoesHome_ThenQuits()
    {
        using var host = new HostRun();
        host.WithSave("{\"@type\":\"SaveData\",\"gamesPlayed\":3,\"lastSaveVersion\":4}");
        string output = host.Run("wait 1", "click Store", "wait 1", "key Escape", "wait 1", "click StoreNext", "click Options",
            "click Credits", "key Escape", "click CreditsClose", "key Escape", "click Play", "wait 3", "tap left", "wait 0.3", "key P",
            "key P", "wait 8", "key Escape", "wait 2", "key Escape", "wait 2", "key Escape");

        Assert.Contains("no active object named StoreNext", output);
        Assert.Contains("no active object named CreditsClose", output);
        // Six Escape presses split the log into seven parts; part i follows the i-th Escape.
        string[] escapes = Regex.Split(output, "> key Escape");
        Assert.Equal(7, escapes.Length);
        // The third Escape closes options and saves before Play is clicked.
        Assert.Contains("*** Saving:", escapes[3].Substring(0, escapes[3].IndexOf("> click Play", StringComparison.Ordinal)));
        // The fourth Escape, after the run ends, cancels the offer.
        Assert.Contains("Cancel Offer", escapes[4]);
        // The fifth goes home, and gamesPlayed rises from 3 to 4.
        Assert.Contains("\"gamesPlayed\":4", escapes[5]);
        // The sixth, on the menu, quits the application.
        Assert.Contains("Application.Quit", escapes[6]);
    }

    [Fact]
    public void DebugTools_DeleteDataRebuildsTheScene_KeysAddClamsAndPointsInARun()
    {
        using var host = new HostRun();
        string output = host.Run("wait 1", "key C", "click Options", "click Notifications", "click OptionsClose", "click Options",
            "click DeleteData", "wait 1", "click Play", "wait 3", "tap left",
            "wait 0.3", "key P", "key C", "key P", "key H", "wait 8");

        Assert.Contains("\"notificationsActive\":true", After(output, "click OptionsClose"));
        string deleted = After(output, "click DeleteData");
        // The save made by Delete Data, before the reloaded scene reports its language, has
        // notifications back off.
        Assert.Contains("\"notificationsActive\":false", Saved(deleted.Substring(0, deleted.IndexOf("Language: EN", StringComparison.Ordinal))));
        Assert.Contains("~~~Initial SaveData load", deleted);
        Match over = Regex.Match(output, @"GameOver \{runs=0, clams=(\d+), length=[^,]*, points=(\d+)\}");
        // The key presses during the run lift clams to at least 250 and points to at least 200.
        Assert.True(int.Parse(over.Groups[1].Value) >= 250 && int.Parse(over.Groups[2].Value) >= 200, over.Value);
        Assert.DoesNotContain("EXCEPTION", output);
    }
}
