using System;
using System.IO;
using System.Reflection;
using Mirevik.Utilities;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules the services rest on: which save copy loads, the version reset, the save's time
/// fields, LocM's placeholders and the free-gift reminder times.</summary>
[Collection("SaveData")]
public class ServiceRuleTests
{
    static string NewDataDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "svc-rules-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        EngineHost.DataPath = dir;
        return Path.Combine(dir, "Save", "PlayerDataFile.txt");
    }

    /// <summary>Loads with the given local file text and cloud text (null: none); the HighScore of the copy used, or -1.</summary>
    static int Loaded(string local, string cloud)
    {
        string path = NewDataDir();
        if (local != null)
        {
            Saves.Write(path, local);
        }
        FirebaseManager.Instance.LoadedData = cloud;
        SaveData data;
        return SaveManager.TryLoadJSON("PlayerDataFile", out data, "Save") ? data.HighScore : -1;
    }

    [Fact]
    public void SaveCopy_HigherVersionWins_ThenLaterTime_ThenLocal_AndCloudStandsInForAMissingOrBrokenFile()
    {
        DateTime now = DateTime.Now;
        Assert.Equal(2, Loaded(Saves.Text(1, 4, now), Saves.Text(2, 5, now.AddDays(-1))));
        Assert.Equal(1, Loaded(Saves.Text(1, 5, now.AddDays(-1)), Saves.Text(2, 4, now)));
        Assert.Equal(2, Loaded(Saves.Text(1, 4, now), Saves.Text(2, 4, now.AddSeconds(1))));
        Assert.Equal(1, Loaded(Saves.Text(1, 4, now.AddSeconds(1)), Saves.Text(2, 4, now)));
        Assert.Equal(1, Loaded(Saves.Text(1, 4, now), null));
        Assert.Equal(2, Loaded(null, Saves.Text(2, 4, now)));
        Assert.Equal(2, Loaded("{\"@type\":\"NoSuchType\"}", Saves.Text(2, 4, now)));
        Assert.Equal(-1, Loaded(null, null));
    }

    [Fact]
    public void OlderOrMissingVersion_IsResetToDefaults_AndWrittenAtOnce()
    {
        MethodInfo load = typeof(SaveData).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static);
        foreach (string old in new[] { Saves.Text(512, 3, DateTime.Now), "{\"@type\":\"SaveData\",\"HighScore\":512}" })
        {
            string path = NewDataDir();
            Saves.Write(path, old);
            FirebaseManager.Instance.LoadedData = null;

            var data = (SaveData)load.Invoke(null, null);

            Assert.Equal(0, data.HighScore);
            Assert.Equal(SaveData.VERSION, data.lastSaveVersion);
            Assert.Contains("\"HighScore\":0,", File.ReadAllText(path));
        }
    }

    [Fact]
    public void TimeFields_UnsetMeansMinValueOrNow_AndTimesSurviveTheFile_AdTimersThroughAfterDecode()
    {
        var fresh = new SaveData();
        Assert.Equal(DateTime.MinValue, fresh.NextFreeChest);
        Assert.True(fresh.FreeGiftAvailable);
        Assert.Equal(DateTime.MinValue, fresh.DoubleClamTime);
        Assert.InRange(fresh.NextRateUs, DateTime.Now.AddSeconds(-5), DateTime.Now);
        Assert.InRange(fresh.NextRobberUpsell, DateTime.Now.AddSeconds(-5), DateTime.Now);

        DateTime chest = DateTime.Now.AddHours(2), adTime = DateTime.Now.AddMinutes(-7);
        fresh.NextFreeChest = chest;
        fresh.adTimers[3] = adTime;
        fresh.BeforeSerialize();
        SaveData back;
        TinyJSON.JSON.Load(TinyJSON.JSON.Dump(fresh)).Make<SaveData>(out back);

        Assert.Equal(chest, back.NextFreeChest);
        Assert.False(back.FreeGiftAvailable);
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
        label.PopulateText("store_index_display", "3", "7");
        Assert.Equal("3/7", go.GetComponent<Text>().text);
        label.PopulateText("highscore_lable_new");
        Assert.Equal("New best score!", go.GetComponent<Text>().text);
    }

    [Fact]
    public void GiftReminders_AtTheChestTimeWhilePending_ThenTenOClockThreeFiveAndSevenDaysOn()
    {
        GameObject go = new GameObject("Managers");
        GameManager game = go.AddComponent<GameManager>();
        if (LocM.inst == null)
        {
            go.AddComponent<LocM>();
        }
        var data = new SaveData();
        try
        {
            Saves.With(data, () =>
            {
                foreach (bool pending in new[] { true, false })
                {
                    data.NextFreeChest = DateTime.Now.AddHours(pending ? 1 : -1);
                    game.CancelAllNotifications();
                    DateTime now = DateTime.Now;
                    game.SetupNotifications();

                    var notes = EtceteraAndroid.Notifications;
                    Assert.Equal(pending ? 4 : 3, notes.Count);
                    int first = notes.Count - 3;
                    if (pending)
                    {
                        Assert.Equal(0, notes[0].requestCode);
                        Assert.InRange(notes[0].secondsFromNow, 3590, 3600);
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        double expected = (now.Date.AddHours(10).AddDays(3 + 2 * i) - now).TotalSeconds;
                        Assert.Equal(i + 1, notes[first + i].requestCode);
                        Assert.InRange(notes[first + i].secondsFromNow, expected - 5, expected + 1);
                    }
                }
            });
        }
        finally
        {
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
                    PointsRecorder.Instance.Reset();
                    PointsRecorder.Instance.AddPoints(run);
                    PointsRecorder.Instance.UpdateSaveData();
                    game.ShareScreenshot();
                    messages.Add(NativeShare.LastShare.text);
                }
                Assert.Equal(new[] { "New best! I scored 400 points!", "I scored 350 points! Total 1750" }, messages);
            });
        }
        finally
        {
            PointsRecorder.Instance.Reset();
        }
    }
}

/// <summary>Save helpers the test classes share: a save file's text, writing a file, and a save of the
/// test's own swapped in for SaveData.Instance.</summary>
static class Saves
{
    static readonly FieldInfo Instance = typeof(SaveData).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);

    public static string Text(int highScore, int version, DateTime time)
    {
        return "{\"@type\":\"SaveData\",\"HighScore\":" + highScore + ",\"lastSaveVersion\":" + version
            + ",\"serialisedLastSaveTime\":" + time.ToBinary() + "}";
    }

    public static void Write(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    /// <summary>Runs body with data as SaveData.Instance, then puts the one it replaced back.</summary>
    public static void With(SaveData data, Action body)
    {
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
