/*
 * Each test builds the components it needs on new GameObjects, runs them against a new SaveData
 * through Saves.With, and checks return values and the save fields the calls change. The private
 * members FindOfferToShow and purchaseCallback, and the non-public constructors of the purchasing
 * types, are reached by reflection. The xUnit collection keeps these tests from running at the
 * same time as others in the same collection, since the swapped save is shared static state.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// The rules the economy jobs rest on, called in process on a save of the test's own (swapped in
/// for SaveData.Instance and put back after): free gift rewards and waits, the shield's time left,
/// interstitial conditions, the choice of end-of-run offer and the purchase results.
/// </summary>
[Collection("SaveData")]
public class EconomyRuleTests
{
    static T Make<T>() where T : Component => new GameObject(typeof(T).Name).AddComponent<T>();

    [Fact]
    public void FreeGift_Reward250ForEveryChest_WaitGrowsWithChestCount_TimeGateReadsTheSavedNextChest()
    {
        var game = Make<GameManager>();
        // The reward does not depend on the chest count: 250 for none and for nine.
        Assert.Equal(new[] { 250, 250 }, new[] { 0, 9 }.Select(game.Reward_FreeGift));
        // Chest counts 1 to 6 wait 5, 10, 30, 60, 180 and 360 minutes; 12 still waits 360, so the
        // wait stops growing at the sixth.
        Assert.Equal(new[] { 5, 10, 30, 60, 180, 360, 360 }, new[] { 1, 2, 3, 4, 5, 6, 12 }.Select(game.MinutesUntillNextChest));

        var data = new SaveData();
        Saves.With(data, () =>
        {
            // A fresh SaveData counts as available at once.
            Assert.True(FreeChestManager.FreeChestAvailable());
            Assert.Equal("FREE GIFT", FreeChestManager.FreeChestButtonText());
            data.NextFreeChest = DateTime.Now.AddMinutes(5);
            Assert.False(FreeChestManager.FreeChestAvailable());
            // Set 5 minutes ahead, a moment has passed by the time the text is built, so about 4m
            // 59s remain and the minutes show as 4.
            Assert.StartsWith("NEXT GIFT IN 4m:", FreeChestManager.FreeChestButtonText());
            // One second in the past is enough to make it available again.
            data.NextFreeChest = DateTime.Now.AddSeconds(-1);
            Assert.True(FreeChestManager.FreeChestAvailable());
        });
    }

    [Fact]
    public void Shield_ActiveFor900SecondsFromActivation_NeverActivatedMeansNoTimeLeft()
    {
        var shield = Make<ShieldManager>();
        var data = new SaveData();
        Saves.With(data, () =>
        {
            // A fresh save was never activated, so no time is left.
            Assert.Equal(0, shield.SecondsRemaining());
            Assert.False(shield.IsShieldActived());
            shield.ActivateShield();
            // 898 to 900 leaves room for the time between activating and reading, and for
            // rounding.
            Assert.InRange(shield.SecondsRemaining(), 898, 900);
            Assert.True(shield.IsShieldActived());
            // 901 s ago is one second past the 900-second span.
            data.ShieldLastActivatedTime = DateTime.Now.AddSeconds(-901);
            Assert.True(shield.SecondsRemaining() <= 0);
            Assert.False(shield.IsShieldActived());
        });
    }

    [Fact]
    public void Interstitial_OnlyFromTheThirdRunAndSecondOfTheSession_NeverForBuyersOrVip()
    {
        var ads = Make<AdManager>();
        var data = new SaveData { gamesPlayed = 3, gamesPlayedSession = 2 };
        Saves.With(data, () =>
        {
            // Three games played and the second run of the session is the lowest pair allowed;
            // each case below changes one condition and restores it before the next.
            Assert.True(ads.CanShowInterstitial());
            data.gamesPlayedSession = 1;
            Assert.False(ads.CanShowInterstitial());
            data.gamesPlayedSession = 2;
            data.gamesPlayed = 2;
            Assert.False(ads.CanShowInterstitial());
            data.gamesPlayed = 3;
            data.hasBoughtCharacter = true;
            Assert.False(ads.CanShowInterstitial());
            data.hasBoughtCharacter = false;
            data.vipPass = true;
            Assert.False(ads.CanShowInterstitial());
        });
    }

    [Fact]
    public void OfferChoice_FirstGiftOnce_NoneInGamesOneAndThree_SpecialsByPriorityNeverTheLastAgain_DefaultsInTurn()
    {
        // Made only when none exists, as an earlier test in the process may already have created
        // one.
        if (GameManager.inst == null)
        {
            Make<GameManager>();
        }
        if (AdManager.inst == null)
        {
            Make<AdManager>();
        }
        var data = new SaveData { gamesPlayed = 2 };
        Saves.With(data, () =>
        {
            data.TotalStars = 600;
            var panels = Make<OfferPanels>();
            Offer Panel(OfferPanelTypes type, int priority)
            {
                var o = Make<Offer>();
                o.offertype = type;
                o.priority = priority;
                return o;
            }
            panels.firstFreeGift = Panel(OfferPanelTypes.FreeGiftFirst, 0);
            panels.specialOffers.AddRange(new[] { Panel(OfferPanelTypes.SpinWheel, 0), Panel(OfferPanelTypes.FreeGift, 1),
                Panel(OfferPanelTypes.SpinWheelReminder, 2), Panel(OfferPanelTypes.UpsellRobberBuy, 3) });
            MethodInfo find = typeof(OfferPanels).GetMethod("FindOfferToShow", BindingFlags.NonPublic | BindingFlags.Instance);
            // The private chooser is called by reflection; a null result, meaning no offer, reads
            // as None.
            Func<OfferPanelTypes> pick = () => ((Offer)find.Invoke(panels, null))?.offertype ?? OfferPanelTypes.None;

            // The first call takes the first gift and marks it seen, so it is not offered again.
            Assert.Equal(OfferPanelTypes.FreeGiftFirst, pick());
            Assert.True(data.seenFirstGift);
            Assert.Equal(OfferPanelTypes.SpinWheel, pick());
            // SpinWheel, priority 0, comes before FreeGift, priority 1, and is not picked twice
            // running; the pick is saved as lastSpecialOffer.
            Assert.Equal(OfferPanelTypes.FreeGift, pick());
            Assert.Equal((int)OfferPanelTypes.FreeGift, data.lastSpecialOffer);
            data.NextFreeChest = DateTime.Now.AddMinutes(5);
            data.TotalStars = 120;
            // With the next chest five minutes off and only 120 clams, neither of the first two
            // specials is picked, and SpinWheelReminder, priority 2, is.
            Assert.Equal(OfferPanelTypes.SpinWheelReminder, pick());
            data.gamesPlayed = 3;
            // Games 3 and 1 give no offer at all, whatever the specials.
            Assert.Equal(OfferPanelTypes.None, pick());
            data.gamesPlayed = 1;
            Assert.Equal(OfferPanelTypes.None, pick());

            // With specials skipped, the defaults are taken in turn.
            panels.skipSpecials = true;
            foreach (var t in new[] { OfferPanelTypes.FreeGiftReminder, OfferPanelTypes.AdForSpecialOverride,
                OfferPanelTypes.UpsellWorldBuy, OfferPanelTypes.EarnClams, OfferPanelTypes.RateUs })
            {
                panels.delfaultOffers.Add(Panel(t, 1));
            }
            data.gamesPlayed = 6;
            // Six games, one special override and the next rate-us at game 9: in the picks below,
            // AdForSpecialOverride and RateUs never come up.
            data.specialOverrideCount = 1;
            data.nextRateUs = 9;
            Assert.Equal(OfferPanelTypes.FreeGiftReminder, pick());
            Assert.Equal(OfferPanelTypes.UpsellWorldBuy, pick());
            data.hasBoughtCharacter = true;
            Assert.Equal(OfferPanelTypes.EarnClams, pick());
            // After EarnClams the turn wraps back to the first default, which is saved as
            // lastDefaultOffer.
            Assert.Equal(OfferPanelTypes.FreeGiftReminder, pick());
            Assert.Equal((int)OfferPanelTypes.FreeGiftReminder, data.lastDefaultOffer);
        });
    }

    [Fact]
    public void PurchaseFailure_ReasonsMapToResults_CallbackClearedAndNothingGranted()
    {
        var purchaser = new Purchaser();
        FieldInfo callback = typeof(Purchaser).GetField("purchaseCallback", BindingFlags.NonPublic | BindingFlags.Instance);
        // ProductDefinition and Product are made through their non-public constructors by
        // reflection.
        object definition = Activator.CreateInstance(typeof(ProductDefinition), BindingFlags.NonPublic | BindingFlags.Instance, null,
            new object[] { "Robber", "robber" }, null);
        var product = (Product)Activator.CreateInstance(typeof(Product), BindingFlags.NonPublic | BindingFlags.Instance, null,
            new object[] { definition, null }, null);
        var data = new SaveData();
        Saves.With(data, () =>
        {
            foreach (var (reason, result) in new[] { (PurchaseFailureReason.UserCancelled, IAPResults.CANCELLED),
                (PurchaseFailureReason.PurchasingUnavailable, IAPResults.BLOCKED),
                (PurchaseFailureReason.ProductUnavailable, IAPResults.UNAVAILABLE), (PurchaseFailureReason.Unknown, IAPResults.FAILED) })
            {
                // Starts at SUCCESS, which no case expects, so a callback that never runs fails
                // the check.
                IAPResults got = IAPResults.SUCCESS;
                string item = null;
                // Set again each round, as OnPurchaseFailed leaves the field null.
                callback.SetValue(purchaser, (Action<IAPResults, string>)((r, id) => { got = r; item = id; }));
                purchaser.OnPurchaseFailed(product, reason);
                Assert.Equal(result, got);
                // The callback gets the definition's first id, "Robber", not "robber".
                Assert.Equal("Robber", item);
                Assert.Null(callback.GetValue(purchaser));
            }
            // After all four failures, nothing is granted.
            Assert.False(data.hasBoughtCharacter);
            Assert.False(data.HasRobber);
        });
    }
}
