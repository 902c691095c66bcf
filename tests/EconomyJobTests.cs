/*
 * Each test writes a save, scripts a session as lines of commands, runs the host once or more on
 * the same data folder, and then checks the printed text and the save left on disk. Returning
 * edits single fields of Template by regular expression. PlayRun builds the usual
 * menu-to-game-over script. Field, Int and RunClams pull values back out of the output and the
 * save. A later Run on the same HostRun starts a new process on the save the earlier one wrote,
 * which is how the two-run tests check what persists. Tests that hinge on a random outcome replay
 * a whole fresh session a bounded number of times.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The economy jobs driven through the host as a player would: map progress and level-goal chests,
/// end-of-run offers, the store, the prize machine, the free chest, purchases, ads and the shield.
/// A returning player's save is written into the data folder first where a job needs clams or past runs.
/// </summary>
public class EconomyJobTests
{
    /// <summary>
    /// A returning player's save with five games played, no clams (totalStars 0) and only Pacific
    /// unlocked; the tests that compute totals count from that 0 unless a field overrides it. Every
    /// value is flat except characterUnlocks, a one-level object, and these are the only shapes the
    /// Returning and Field patterns can match.
    /// </summary>
    const string Template = "{\"@type\":\"SaveData\",\"gamesPlayed\":5,\"notificationsAsked\":true,\"seenWelcomeOffer\":true," +
        "\"seenFirstGift\":true,\"hasBoughtCharacter\":false,\"NumFreeChests\":0,\"wheelDuplicateCount\":0,\"totalStars\":0," +
        "\"totalPoints\":5000,\"vipPass\":false,\"curCharacterName\":\"Pacific\",\"characterUnlocks\":{\"Pacific\":true}," +
        "\"serialisedNextFreeChest\":-1,\"serialisedShieldLastActivatedTime\":-1,\"lastSpecialOffer\":0,\"lastSaveVersion\":4}";

    /// <summary>A host run on a save made from the template with the given fields replaced.</summary>
    static HostRun Returning(params string[] fields)
    {
        string json = Template;
        foreach (string f in fields)
        {
            // The key ends at the first colon, so the value may hold colons of its own, as in
            // characterUnlocks:{"Pacific":true,"Kraken":true}.
            string key = f.Substring(0, f.IndexOf(':'));
            // The old value matched is either a brace-free object or the text up to the next comma
            // or closing brace; "totalPoints:299" turns "totalPoints":5000 into "totalPoints":299.
            // A key not in Template matches nothing, and the save keeps its old text.
            json = Regex.Replace(json, "\"" + key + "\":(\\{[^}]*\\}|[^,}]*)", "\"" + key + "\":" + f.Substring(key.Length + 1));
        }
        return new HostRun().WithSave(json);
    }

    /// <summary>Play from the menu, tapping left and right, until the run ends (free retries included).</summary>
    static string[] PlayRun(params string[] after)
    {
        // The first three entries are the menu steps; tests that start their runs with Replay drop
        // them with Skip(3).
        var c = new List<string> { "wait 1", "click Play", "wait 3" };
        // 200 rounds of four commands give 120 s of waiting at 0.6 s a round, and the after
        // commands are sent only once the final 10-second wait is over.
        for (int i = 0; i < 200; i++)
        {
            c.AddRange(new[] { "tap left", "wait 0.3", "tap right", "wait 0.3" });
        }
        c.Add("wait 10");
        c.AddRange(after);
        return c.ToArray();
    }

    /// <summary>
    /// Gives the raw text of the value at the key's first occurrence, quotes and braces included
    /// ("Kraken" with its quotes, or {"Pacific":true}); a missing key gives an empty string.
    /// </summary>
    static string Field(string json, string key) => Regex.Match(json, "\"" + key + "\":(\\{[^}]*\\}|[^,}]*)").Groups[1].Value;
    /// <summary>
    /// Parses the first group of the first match; when the pattern does not match, the group is
    /// empty, int.Parse throws a FormatException and the test fails.
    /// </summary>
    static int Int(string text, string pattern) => int.Parse(Regex.Match(text, pattern).Groups[1].Value);
    /// <summary>
    /// Clams from the first GameOver record printed; [^}]* keeps the match inside that one record,
    /// so in an output with several runs this is the first run's count.
    /// </summary>
    static int RunClams(string output) => Int(output, @"GameOver \{[^}]*clams=(\d+)");

    [Fact]
    public void MapGoalCrossed_OpensPickChest_ClamsSaved_PickAgainByAdGivesNewValues()
    {
        // The pick-again is offered only when the first pick missed the top prize: a run that took it is played again.
        string output = null, save = null;
        // At most five sessions; whatever the last one printed is asserted, even if it never
        // reached Pick Again?.
        for (int tries = 0; tries < 5 && (output == null || !output.Contains("Pick Again?")); tries++)
        {
            using var host = Returning("gamesPlayed:2", "totalPoints:299");
            output = host.Run(PlayRun("click ChestOne", "wait 3", "click PickChestClose", "wait 6", "click PickAgainAccept",
                "wait 3", "click ChestOne", "wait 3", "click PickChestClose", "wait 6"));
            // Read inside the loop: disposing the host at the end of the iteration deletes the
            // data folder along with this file.
            save = host.Save;
        }
        Assert.Contains("AudioFade True", output);
        Assert.Contains("Pick Again?", output);
        int clams = RunClams(output);
        // The PickAgain ad line's coins include the run's clams; subtracting them leaves the first
        // chest's prize, e.g. coins=180 with clams=80 gives 100.
        int first = Int(output, @"ShowAd \{[^}]*coins=(\d+), type=PickAgain") - clams;
        // totalStars starts at 0, so what the save holds beyond the clams is the single prize kept
        // after picking again.
        int won = int.Parse(Field(save, "totalStars")) - clams;
        int[] low = { 50, 100, 250 }, high = { 75, 150, 300 };
        Assert.Contains(first, new[] { 50, 100, 75, 150 });
        // The second prize must come from the other set: a first pick of 100, which is in low,
        // needs 75, 150 or 300; a first pick of 75 needs 50, 100 or 250.
        Assert.Contains(won, low.Contains(first) ? high : low);
        Assert.Equal("1", Field(save, "adsWatched"));
        // The last rate-us marker must come after the first audio fade.
        Assert.True(output.LastIndexOf("~~~next rateus") > output.IndexOf("AudioFade True"));
    }

    [Fact]
    public void Offers_FreeGiftAcceptedOpensTheChest_ThenSpinWheelOfferedWhenAffordable_Cancelled()
    {
        using var host = Returning();
        string first = host.Run(PlayRun("click Offer_FreeGift_Accept", "wait 3", "click ChestOpen", "wait 5", "click ChestClose", "wait 3"));
        Assert.Contains("OFFER: Adding Special FreeGift", first);
        // lastSpecialOffer is saved as the enum's integer, so the expected text is that number.
        Assert.Equal(((int)OfferPanelTypes.FreeGift).ToString(), Field(host.Save, "lastSpecialOffer"));
        // With totalStars 0 at the start, the total is the run's clams plus the 250-clam gift.
        Assert.Equal(RunClams(first) + 250, int.Parse(Field(host.Save, "totalStars")));

        // Same data folder, so this second start reads the save the first left, with FreeGift
        // recorded as the last special offer.
        string second = host.Run(PlayRun("click Offer_SpinWheel_Cancel", "wait 3", "click Offer_FreeGift_Accept", "click Home", "wait 2"));
        Assert.DoesNotContain("Adding Special FreeGift", second);
        Assert.Contains("OFFER: Adding Special SpinWheel", second);
        // The accept click finds no FreeGift panel shown, so the same special did not come up
        // twice in a row.
        Assert.Contains("no active object named Offer_FreeGift_Accept", second);
        Assert.Equal(((int)OfferPanelTypes.SpinWheel).ToString(), Field(host.Save, "lastSpecialOffer"));
    }

    [Fact]
    public void SpecialOverrideOffer_TheAdGivesFiveSpecialRuns_WhichBringTheSpecialClamEarly()
    {
        // Where the special clam comes in is random, and a player kept on one side may miss it: such a run is played again.
        string output = null;
        for (int tries = 0; tries < 3 && (output == null || !output.Contains("New speed? 3.5")); tries++)
        {
            using var host = Returning("lastSpecialOffer:" + (int)OfferPanelTypes.FreeGift);
            var c = new List<string> { "wait 1", "click Play", "wait 3", "tap left", "wait 0.3", "key P", "key P", "wait 10",
                "click Offer_AdForSpecialOverride_Accept", "wait 3", "click Offer_AdForSpecialOverride_Close", "wait 3", "click Replay", "wait 3" };
            // Skip(3) drops the menu steps, as Replay has already started this run; Take(240)
            // keeps 60 left-right rounds, 36 s of waiting, and leaves out PlayRun's final wait.
            c.AddRange(PlayRun().Skip(3).Take(240));
            output = host.Run(c.ToArray());
        }
        Assert.Contains("[Ads stand-in] rewarded video shown", output);
        // IndexOf finds the first occurrence, so the ordering checks use where the special runs
        // first show up and where speed 3.5 first shows.
        int overrideRuns = output.IndexOf("Using Special Ovveride - 4 plays left!");
        Assert.True(overrideRuns > output.IndexOf("click Replay"));
        Assert.True(output.IndexOf("New speed? 3.5") > overrideRuns);
    }

    [Fact]
    public void Store_BrowsesChargesNoClams_PlaysAsAnUnlockedCharacter()
    {
        // Kraken is unlocked and 600 clams are on hand, so any charge would show in totalStars.
        using var host = Returning("gamesPlayed:2", "totalStars:600", "characterUnlocks:{\"Pacific\":true,\"Kraken\":true}");
        string output = host.Run("wait 1", "click Store", "wait 2", "click StoreNext", "wait 1", "click StoreNext", "wait 1",
            "click StorePlay", "click StorePrev", "wait 1", "click StorePlay", "wait 3");
        // Two steps on, StorePlay is off for a character that is not unlocked; one step back, on
        // Kraken, it starts a run.
        Assert.Contains("no active object named StorePlay", output);
        Assert.Contains("Kraken plays 1", output);
        Assert.Contains("MakePlayer", output);
        // Field keeps a string's quotes.
        Assert.Equal("\"Kraken\"", Field(host.Save, "curCharacterName"));
        // Browsing and playing leave the 600 clams untouched, and Robber stays locked.
        Assert.Equal("600", Field(host.Save, "totalStars"));
        Assert.DoesNotContain("\"Robber\":true", host.Save);

        string fromEnd = host.Run(PlayRun("click EndStore", "wait 2", "click StorePrev", "wait 1", "click StoreNext", "wait 1",
            "click StorePlayCurrent", "wait 3"));
        // Counted in the second output only.
        Assert.Equal(2, Regex.Matches(fromEnd, "Kraken plays").Count);
    }

    [Fact]
    public void PrizeMachine_SpinsUnlockThenDuplicate_CostsClams_PrizeOffWhenShort()
    {
        using var host = Returning("gamesPlayed:2", "totalStars:800");
        var c = new List<string>(PlayRun());
        // Four prize rounds after one run: open, spin, wait 12 s for the reveal, close.
        for (int i = 0; i < 4; i++)
        {
            c.AddRange(new[] { "click Prize", "wait 2", "click Spin", "wait 12", "click StoreClose", "wait 3" });
        }
        string output = host.Run(c.ToArray());
        // A spin costs 250 (see the next test): 800 plus the run's clams pays for three, 750 in
        // all, leaving 50 plus the clams, so as long as the run earns under 200 clams the fourth
        // button is off and no spin is attempted.
        Assert.Single(Regex.Matches(output, "Prize is not interactable"));
        Assert.DoesNotContain("Not enough stars", output);
        Assert.Equal(800 + RunClams(output) - 750, int.Parse(Field(host.Save, "totalStars")));
        // Pacific plus two new characters from three spins; one spin repeats a character, counted
        // in wheelDuplicateCount.
        Assert.Equal(3, Regex.Matches(Field(host.Save, "characterUnlocks"), ":true").Count);
        Assert.Equal("1", Field(host.Save, "wheelDuplicateCount"));
    }

    [Fact]
    public void PrizeMachine_AWinSavedWithItsCost_WhenTheGameEndsBeforeTheReveal()
    {
        using var host = Returning("gamesPlayed:2", "totalStars:800");
        // Quits 3.2 s after Spin, well before the 12 s the test above waits for the reveal.
        string output = host.Run(PlayRun("click Prize", "wait 2", "click Spin", "wait 3.2", "quit"));
        // The save already holds both the 250-clam charge and the new unlock, two characters true.
        Assert.Equal(800 + RunClams(output) - 250, int.Parse(Field(host.Save, "totalStars")));
        Assert.Equal(2, Regex.Matches(Field(host.Save, "characterUnlocks"), ":true").Count);
    }

    [Fact]
    public void FreeChest_CollectedOnce_DoubledByAd_NextTimeSavedAndKept()
    {
        using var host = Returning("gamesPlayed:2");
        // With totalStars 0 the Prize button is off from the start, so its click only prints that
        // it is not interactable.
        string output = host.Run(PlayRun("click Prize", "click FreeChest", "wait 2", "click ChestOpen", "wait 5",
            "click DoubleGiftAccept", "wait 4", "click ChestClose", "wait 3", "click FreeChest"));
        Assert.Contains("Prize is not interactable", output);
        Assert.Contains("type=DoubleReward", output);
        Assert.Contains("FreeChest is not interactable", output);
        // The 250-clam gift doubled by the ad gives 500 on top of the run's clams.
        Assert.Equal(RunClams(output) + 500, int.Parse(Field(host.Save, "totalStars")));
        Assert.Equal("1", Field(host.Save, "NumFreeChests"));
        string next = Field(host.Save, "serialisedNextFreeChest");
        // The template's -1 is replaced by a next-chest time once the chest is collected.
        Assert.NotEqual("-1", next);

        string again = host.Run(PlayRun("click Offer_SpinWheel_Cancel", "wait 3", "click FreeChest"));
        Assert.Contains("FreeChest is not interactable", again);
        // The new process keeps the saved time and the chest count, so no second collection took
        // place.
        Assert.Equal(next, Field(host.Save, "serialisedNextFreeChest"));
        Assert.Equal("1", Field(host.Save, "NumFreeChests"));
    }

    [Fact]
    public void Purchase_BillingUnpaid_AlertsAndGrantsNothing_RestoreFindsNothing()
    {
        using var host = Returning("totalStars:600");
        string output = host.Run("wait 1", "click Store", "wait 2", "click StoreNext", "wait 1", "click StoreBuy", "wait 2",
            "click StoreClose", "wait 2", "click Options", "wait 1", "click RestorePurchases", "wait 1", "click OptionsClose", "wait 1");
        Assert.Contains("Purchasing product asychronously: 'Robber'", output);
        Assert.Contains("Purchase Result BLOCKED for item Robber", output);
        Assert.Contains("[Alert] Purchase failed", output);
        Assert.Contains("RestorePurchases FAIL.", output);
        // Nothing is granted: no purchase flag, no VIP, Pacific the only unlock and the 600 clams
        // unchanged.
        Assert.Equal("false", Field(host.Save, "hasBoughtCharacter"));
        Assert.Equal("false", Field(host.Save, "vipPass"));
        Assert.Single(Regex.Matches(Field(host.Save, "characterUnlocks"), ":true"));
        Assert.Equal("600", Field(host.Save, "totalStars"));
    }

    [Fact]
    public void Ads_RewardThroughStandInEvents_CountersSaved_InterstitialByTheSessionCadence()
    {
        using var host = Returning("gamesPlayed:2");
        var c = new List<string>(PlayRun("click ShieldInfo", "wait 1", "click ShieldWatchAd", "wait 2", "click Replay", "wait 3"));
        for (int i = 0; i < 3; i++)
        {
            // Three more runs, each started by Replay, so Skip(3) drops PlayRun's menu steps; four
            // runs in one session in all.
            c.AddRange(PlayRun("click Offer_FreeGift_Cancel", "wait 3", "click Replay", "wait 3").Skip(3));
        }
        string output = host.Run(c.ToArray());
        Assert.Contains("[Ads stand-in] rewarded video shown", output);
        Assert.Contains("type=ActivateShield, num_ads=1", output);
        Assert.Contains("\"" + (int)AdTimerType.ActivateShield + "\":", Field(host.Save, "serialisedAdTimers"));
        // The session count printed at each check goes 1, 2, 3 against a minimum of 2, and exactly
        // one interstitial is shown, after the check at 2.
        Assert.Equal(new[] { "1", "2", "3" }, Regex.Matches(output, @"Runs\? (\d+) - min\? 2").Select(m => m.Groups[1].Value));
        Assert.Single(Regex.Matches(output, @"\[Analytics\] ShowInterstitial"));
        Assert.True(output.IndexOf("ShowInterstitial") > output.IndexOf("Runs? 2 - min"));
        // One rate-us marker per run, four in all.
        Assert.Equal(4, Regex.Matches(output, "~~~next rateus").Count);
        // Only the shield's rewarded ad counts towards adsWatched; the interstitial does not.
        Assert.Equal("1", Field(host.Save, "adsWatched"));
    }

    [Fact]
    public void Shield_BoughtByAd_ActiveAcrossStarts_ButtonsOffWhileActive()
    {
        using var host = Returning();
        // The shield is bought from the menu before playing; the second ShieldInfo click meets a
        // button already off.
        var c = new List<string> { "wait 1", "click ShieldInfo", "wait 1", "click ShieldWatchAd", "wait 2", "click ShieldInfo" };
        c.AddRange(PlayRun());
        string first = host.Run(c.ToArray());
        Assert.Contains("type=ActivateShield", first);
        Assert.Contains("ShieldInfo is not interactable", first);

        // This start comes about 138 s of waits after the first one began (1+1+2+1+3+120+10),
        // within the shield's 900 s, so the shield is still active here.
        string second = host.Run("wait 2", "click Shield", "click ShieldInfo", "click Play", "wait 3", "quit");
        Assert.NotEqual("-1", Field(host.Save, "serialisedShieldLastActivatedTime"));
        Assert.Contains("Shield is not interactable", second);
        Assert.Contains("ShieldInfo is not interactable", second);
        Assert.DoesNotContain("ActivateShield", second);
    }
}
