/*
 * Checks the rules behind saving, ads, text and sharing, running each test against a fresh
 * temporary data folder and its own SaveData. NewDataDir points EngineHost.DataPath at a new
 * folder and records it, and Dispose restores the path and deletes every recorded folder.
 * Saves.With swaps SaveData.Instance by reflection for the length of a test body, so GameManager
 * and PointsRecorder read and update the test's save rather than a shared one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Mirevik.Utilities;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules the services rest on: which save copy loads, the ad timers read back from the save,
/// LocM's placeholders and the free-gift reminder times.</summary>
[Collection("SaveData")]
public class ServiceRuleTests : IDisposable
{
    /// <summary>
    /// Captured when the test object is built, before any NewDataDir call changes the path, so
    /// Dispose can restore the value the test started with.
    /// </summary>
    readonly string dataPath = EngineHost.DataPath;
    readonly List<string> dirs = new List<string>();

    /// <summary>Puts the engine's data path back and removes the data folders the test made.</summary>
    public void Dispose()
    {
        EngineHost.DataPath = dataPath;
        dirs.ForEach(d => Directory.Delete(d, true));
    }

    string NewDataDir()
    {
        // The "N" format gives 32 hex digits with no hyphens, so every call gets an empty folder
        // and no earlier save can be picked up.
        string dir = Path.Combine(Path.GetTempPath(), "svc-rules-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        dirs.Add(dir);
        EngineHost.DataPath = dir;
        // Only the path is returned, not a file; it matches the "PlayerDataFile" name and "Save"
        // folder that Loaded passes to TryLoadJSON.
        return Path.Combine(dir, "Save", "PlayerDataFile.txt");
    }

    /// <summary>Loads with the given local file text and cloud text (null: none); the HighScore of the copy used, or -1.</summary>
    int Loaded(string local, string cloud)
    {
        string path = NewDataDir();
        if (local != null)
        {
            Saves.Write(path, local);
        }
        // Set even when null, so a cloud copy from an earlier call cannot linger into this load.
        FirebaseManager.Instance.LoadedData = cloud;
        SaveData data;
        // The local copy always carries HighScore 1 and the cloud copy 2, so the returned score
        // names the copy that won, and -1 means neither loaded.
        return SaveManager.TryLoadJSON("PlayerDataFile", out data, "Save") ? data.HighScore : -1;
    }

    [Fact]
    public void SaveCopy_HigherVersionWins_ThenLaterTime_ThenLocal_AndCloudStandsInForAMissingOrBrokenFile()
    {
        DateTime now = DateTime.Now;
        // Cloud version 5 beats local 4 even though its time is a day older; the next line
        // reverses this, so version is compared before time.
        Assert.Equal(2, Loaded(Saves.Text(1, 4, now), Saves.Text(2, 5, now.AddDays(-1))));
        Assert.Equal(1, Loaded(Saves.Text(1, 5, now.AddDays(-1)), Saves.Text(2, 4, now)));
        Assert.Equal(2, Loaded(Saves.Text(1, 4, now), Saves.Text(2, 4, now.AddSeconds(1))));
        Assert.Equal(1, Loaded(Saves.Text(1, 4, now.AddSeconds(1)), Saves.Text(2, 4, now)));
        Assert.Equal(1, Loaded(Saves.Text(1, 4, now), null));
        Assert.Equal(2, Loaded(null, Saves.Text(2, 4, now)));
        // A local file whose type cannot be made falls back to the cloud copy, as a missing file
        // does.
        Assert.Equal(2, Loaded("{\"@type\":\"NoSuchType\"}", Saves.Text(2, 4, now)));
        Assert.Equal(-1, Loaded(null, null));
    }

    [Fact]
    public void AdTimers_AreReadBackFromTheirSavedNumbersAfterDecoding()
    {
        DateTime adTime = DateTime.Now.AddMinutes(-7);
        SaveData back;
        // The timer is stored as its ToBinary number under key "3", and the loaded SaveData must
        // rebuild adTimers from that map.
        TinyJSON.JSON.Load("{\"@type\":\"SaveData\",\"serialisedAdTimers\":{\"3\":" + adTime.ToBinary() + "}}").Make<SaveData>(out back);

        Assert.Equal(adTime, back.adTimers[3]);
    }

    [Fact]
    public void LocM_TurnsNumberedPlaceholdersIntoFormatSlots_AndBackslashIntoANewLine()
    {
        GameObject go = new GameObject("Label");
        LocM loc = go.AddComponent<LocM>();
        go.AddComponent<Text>();
        var label = go.AddComponent<LocalizationLabel_Format>();

        Assert.Equal("I scored {0} points! Total {1}", loc.GetLocalizedStringRaw("SHARE_SCORE"));
        Assert.Equal("Only {0} more clams\nto spin the prize machine!", loc.GetLocalizedStringRaw("offer_worldspinreminder_1"));
        // The two arguments fill the key's format slots in order, so "3" and "7" give "3/7".
        label.PopulateText("store_index_display", "3", "7");
        Assert.Equal("3/7", go.GetComponent<Text>().text);
        label.PopulateText("highscore_lable_new");
        Assert.Equal("New best score!", go.GetComponent<Text>().text);
    }

    [Fact]
    public void GiftReminders_NoneAtTheChestTimeOnceTheGiftIsReady_TenOClockThreeFiveAndSevenDaysOn()
    {
        GameObject go = new GameObject("Managers");
        GameManager game = go.AddComponent<GameManager>();
        // A LocM is added only when LocM.inst is null, so an instance already present is reused.
        if (LocM.inst == null)
        {
            go.AddComponent<LocM>();
        }
        var data = new SaveData();
        try
        {
            Saves.With(data, () =>
            {
                // The chest time is an hour in the past, so the gift is ready and no reminder for
                // the chest time is expected.
                data.NextFreeChest = DateTime.Now.AddHours(-1);
                // Clearing first leaves only what SetupNotifications schedules in the list.
                game.CancelAllNotifications();
                DateTime now = DateTime.Now;
                game.SetupNotifications();

                var notes = EtceteraAndroid.Notifications;
                Assert.Equal(3, notes.Count);
                for (int i = 0; i < 3; i++)
                {
                    // At 15:00, i = 0 targets 10:00 three days on: 259200 − 18000 = 241200 s; i =
                    // 1 and i = 2 add 5 and 7 days. SetupNotifications reads the clock a little
                    // later, so its value can fall a few seconds below this figure.
                    double expected = (now.Date.AddHours(10).AddDays(3 + 2 * i) - now).TotalSeconds;
                    Assert.Equal(i + 1, notes[i].requestCode);
                    Assert.InRange(notes[i].secondsFromNow, expected - 5, expected + 1);
                }
            });
        }
        finally
        {
            // Runs even after a failed assert, so no scheduled reminders carry into other tests.
            game.CancelAllNotifications();
        }
    }

    [Fact]
    public void ShareMessage_NamesANewBestOnlyWhenTheRunBeatTheHighScore()
    {
        NewDataDir();
        GameObject go = new GameObject("Managers");
        GameManager game = go.AddComponent<GameManager>();
        go.AddComponent<ShareManager>();
        if (LocM.inst == null)
        {
            go.AddComponent<LocM>();
        }
        var data = new SaveData { HighScore = 300 };
        data.TotalPoints = 1000;
        try
        {
            Saves.With(data, () =>
            {
                var messages = new System.Collections.Generic.List<string>();
                foreach (int run in new[] { 400, 350 })
                {
                    // Reset before each run so the second run's points do not include the first's.
                    PointsRecorder.Instance.Reset();
                    PointsRecorder.Instance.AddPoints(run);
                    PointsRecorder.Instance.UpdateSaveData();
                    game.ShareScreenshot();
                    messages.Add(NativeShare.LastShare.text);
                }
                // 400 beats 300 and becomes the high score, so 350 does not; the total 1750 = 1000
                // + 400 + 350 shows that UpdateSaveData adds each run.
                Assert.Equal(new[] { "New best! I scored 400 points!", "I scored 350 points! Total 1750" }, messages);
            });
        }
        finally
        {
            // PointsRecorder.Instance outlives the test, so its points are cleared even after a
            // failure.
            PointsRecorder.Instance.Reset();
        }
    }
}

/// <summary>Save helpers the test classes share: a save file's text, writing a file, and a save of the
/// test's own swapped in for SaveData.Instance.</summary>
static class Saves
{
    /// <summary>
    /// Reads the private static field that backs SaveData.Instance, so With can swap the save
    /// without a public setter.
    /// </summary>
    static readonly FieldInfo Instance = typeof(SaveData).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);

    public static string Text(int highScore, int version, DateTime time)
    {
        return "{\"@type\":\"SaveData\",\"HighScore\":" + highScore + ",\"lastSaveVersion\":" + version
            + ",\"serialisedLastSaveTime\":" + time.ToBinary() + "}";
    }

    public static void Write(string path, string text)
    {
        // File.WriteAllText does not create folders, so the Save folder is made first.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    /// <summary>Runs body with data as SaveData.Instance, then puts the one it replaced back.</summary>
    public static void With(SaveData data, Action body)
    {
        // Kept before the swap so the finally block restores it even if body throws.
        object kept = Instance.GetValue(null);
        try
        {
            Instance.SetValue(null, data);
            body();
        }
        finally
        {
            Instance.SetValue(null, kept);
        }
    }
}
