/*
 * Chooses which offer panel, if any, to show after a run, and sequences panels as they close.
 * ShowOffer asks FindOfferToShow for a pick in a fixed order: a forced override, early-game rules,
 * a map-goal spin wheel, the lowest-priority eligible special, then a round-robin through the
 * default offers. It then records when the picked type may return. Save data keeps the last
 * special and default types so the same offer does not repeat back to back. When a panel closes,
 * ClosingOffer either opens that panel's complimentaryOffer or hides the root and tells the HUD
 * the offer step is over.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Stored in save data as ints (lastSpecialOffer, lastDefaultOffer), so 0 is None.
/// </summary>
public enum OfferPanelTypes { None, RateUs, FreeGiftFirst, EarnClams, DoubleClams, UpsellWorldBuy, NewWorld, SpinWheelReminder,
 Welcome, SpinWheelSpecial, FreeGiftReminder, FreeGift, SpinWheel, FreeEnergyOffer, UpsellRobberBuy, ThemeReward,
 BuyRobberForClams, AskNotifications, AdForSpecialOverride };

public class OfferPanels : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; Offer and OfferSpecial reach the shared audio source and ClosingOffer through
    /// it.
    /// </summary>
    public static OfferPanels inst = null;

    public GameObject root;

    public bool cahcedSomethingSpecialHappened = false;

    /// <summary>
    /// When not None, FindOfferToShow returns the panel of this type ahead of every other rule.
    /// </summary>
    public OfferPanelTypes overrideOffer = OfferPanelTypes.None;

    public AudioSource audio;

    /// <summary>
    /// The default rotation, walked in list order.
    /// </summary>
    public List<Offer> delfaultOffers = new List<Offer>();

    public List<Offer> specialOffers = new List<Offer>();

    //overrides
    public Offer welcomeOffer;
    public Offer wheelFirstTime;
    public Offer firstFreeGift;

    public bool mapGoalReached = false;

    [Header("Skip Specials - TURN OFF FOR BUILD!")]
    public bool skipSpecials = false;

    public bool hasOffer = false;

    public Offer currentOffer;

    void Awake()
    {
        inst = this;

        //unrate me, if I've been rated
        if (SaveData.Instance.hasBeenRated)
        {
            // A player who has already rated never gets the rate prompt from the rotation.
            Offer o = delfaultOffers.Find(p => p.offertype == OfferPanelTypes.RateUs);

            if (o != null)
            {
                delfaultOffers.Remove(o);
            }
        }
    }

    public void ShowOffer()
    {
        Offer pick = FindOfferToShow();

        print("~~~next rateus|upsellworld|earnclams|nextfreegiftreminder " + SaveData.Instance.nextRateUs + " " + SaveData.Instance.nextUpsellWorldBuy + " " + SaveData.Instance.nextEarnClams + " " + SaveData.Instance.nextfreeGiftReminder);

        hasOffer = (pick != null);
        currentOffer = pick;

        if (pick != null)
        {
            if (!root.activeSelf)
                root.SetActive(true);
            pick.ShowOffer(true);

            //set next instances
            if (pick.offertype == OfferPanelTypes.RateUs)
            {
                // Sets the game count at which this type may return: with 10 games played and an
                // interval of 5, RateUs is allowed again from game 16.
                SaveData.Instance.nextRateUs = SaveData.Instance.gamesPlayed + GameManager.inst.rateUsInterval + 1;
            }
            else if (pick.offertype == OfferPanelTypes.UpsellRobberBuy)
            {
                // The robber upsell is throttled by wall-clock time, not by game count.
                SaveData.Instance.NextRobberUpsell = (DateTime.Now).AddMinutes(30);
            }
            else if (pick.offertype == OfferPanelTypes.UpsellWorldBuy)
            {
                SaveData.Instance.nextUpsellWorldBuy = SaveData.Instance.gamesPlayed + GameManager.inst.upsellWorldBuyInterval + 1;
            }
            else if (pick.offertype == OfferPanelTypes.EarnClams)
            {
                SaveData.Instance.nextEarnClams = SaveData.Instance.gamesPlayed + GameManager.inst.earnClamsInterval + 1;
            }
            else if (pick.offertype == OfferPanelTypes.FreeGiftReminder)
            {
                SaveData.Instance.nextfreeGiftReminder =
                    SaveData.Instance.gamesPlayed + GameManager.inst.freeGiftReminderInterval + 1;
            }
        }
        else
        {
            // With nothing picked, the offer step ends at once: lastOffer is reset, the HUD is
            // told and the share panel is shown.
            if (root.activeSelf)
                root.SetActive(false);
            Debug.LogError("OFFER: None!");

            SaveData.Instance.lastOffer = 0;

            HUD_Manager.Instance.OfferComplete();
            UISharePanel.inst.Show(true);
        }
    }

    Offer FindOfferToShow()
    {
        // Welcome and SpinWheelSpecial have dedicated panels; other override types are looked up
        // in the special panels first, then the defaults, and a type found in neither gives null.
        if (overrideOffer != OfferPanelTypes.None)
        {
            if (overrideOffer == OfferPanelTypes.Welcome)
            {
                return welcomeOffer;
            }
            else if (overrideOffer == OfferPanelTypes.SpinWheelSpecial)
            {
                return wheelFirstTime;
            }
            else
            {
                Offer special = specialOffers.Find(p => p.offertype == overrideOffer);

                if (special == null)
                {
                    special = delfaultOffers.Find(p => p.offertype == overrideOffer);
                }
                return special;
            }
        }

        // The first game never gets an offer.
        if (SaveData.Instance.gamesPlayed == 1)
        {
            return null;
        }

        //First free gift
        if (!SaveData.Instance.seenFirstGift)
        {
            // The flag is set when the gift is picked, so the first gift shows only once even if
            // it is closed early.
            SaveData.Instance.seenFirstGift = true;
            return firstFreeGift;
        }

        // The third game also gets no offer.
        if (SaveData.Instance.gamesPlayed == 3)
        {
            return null;
        }

        //Map goal earned you a special
        if (mapGoalReached && !GameManager.inst.offers_AllowAfterMysteryChest &&
         SaveData.Instance.TotalStars >= GameManager.inst.costWheelSpin)
        {
            // A reached map goal with enough clams forces the wheel, unless offers are allowed
            // after the mystery chest.
            return specialOffers.Find(p => p.offertype == OfferPanelTypes.SpinWheel);
        }

        // The special shown last is left out below, so no special shows twice in a row.
        OfferPanelTypes lastSpecial = (OfferPanelTypes)SaveData.Instance.lastSpecialOffer;

        //special offers
        if (!skipSpecials)
        {
            List<Offer> spOffers = new List<Offer>();

            int minReminders = GameManager.inst.minClamsforReminder;
            //check standards first
            int stars = SaveData.Instance.TotalStars;
            int gamesPlayed = SaveData.Instance.gamesPlayed;
            // Zero or less means the free chest is ready now.
            int freeChestSeconds = (int)(SaveData.Instance.NextFreeChest - DateTime.Now).TotalSeconds;

            if (freeChestSeconds <= 0 &&
                lastSpecial != OfferPanelTypes.FreeGift)
            {
                Debug.LogError("OFFER: Adding Special FreeGift ");
                spOffers.Add(specialOffers.Find(p => p.offertype == OfferPanelTypes.FreeGift));
            }

            // Adds either the wheel (affordable) or its reminder, never both: cost 100, 80 stars
            // and minClamsforReminder 25 leave a shortfall of 20, so the reminder qualifies.
            if (stars - GameManager.inst.costWheelSpin >= 0)
            {
                if (lastSpecial != OfferPanelTypes.SpinWheel)
                {
                    Debug.LogError("OFFER: Adding Special SpinWheel ");
                    spOffers.Add(specialOffers.Find(p => p.offertype == OfferPanelTypes.SpinWheel));
                }
            }
            else if (GameManager.inst.costWheelSpin - stars <= GameManager.inst.minClamsforReminder &&
                     lastSpecial != OfferPanelTypes.SpinWheelReminder)
            {
                Debug.LogError("OFFER: Adding Special SpinWhelReminder ");
                spOffers.Add(specialOffers.Find(p => p.offertype == OfferPanelTypes.SpinWheelReminder));
            }

            // Needs more than offerMinutesBforeRobberAvailable minutes of total play, a game count
            // divisible by offerRunsRobberAvailable (with 4: games 8, 12, 16) and the 30-minute
            // cooldown set in ShowOffer to have passed.
            if (SaveData.Instance.gameSecondsPlayed > 60 * GameManager.inst.offerMinutesBforeRobberAvailable &&
                gamesPlayed % GameManager.inst.offerRunsRobberAvailable == 0 &&
                SaveData.Instance.NextRobberUpsell < DateTime.Now &&
                lastSpecial != OfferPanelTypes.UpsellRobberBuy)
            {
                Debug.LogError("OFFER: Adding Special Upsell Robber");
                spOffers.Add(specialOffers.Find(p => p.offertype == OfferPanelTypes.UpsellRobberBuy));
            }

            //Priority of spinwheelreduce, sprinwheelreminder, freechest, 
            if (spOffers.Count > 1)
            {
                // Sorts by ascending priority, so the smallest value is shown.
                spOffers.Sort(delegate (Offer o1, Offer o2)
                {
                    return o1.priority.CompareTo(o2.priority);
                });
            }

            if (spOffers.Count > 0)
            {
                // Recording the pick keeps it out of the next call.
                SaveData.Instance.lastSpecialOffer = (int)spOffers[0].offertype;
                return spOffers[0];
            }
            else
            {
                // When no special qualifies, a run that scores at or below offer_MinPointsToShow
                // gets no offer; this check runs only when specials are not skipped.
                if (PointsRecorder.Instance.Points <= GameManager.inst.offer_MinPointsToShow)
                {
                    SaveData.Instance.lastOffer = 0;
                    return null;
                }
            }
        }

        int n = delfaultOffers.Count;

        OfferPanelTypes lastType = (OfferPanelTypes)SaveData.Instance.lastDefaultOffer;
        OfferPanelTypes newType = OfferPanelTypes.None;

        // The rotation resumes just after the last default type; if that type is not in the list,
        // FindIndex returns -1 and the walk starts at index 0.
        int index = delfaultOffers.FindIndex(p => p.offertype == lastType);

        // Walks the list with wraparound for up to Count + 1 steps. Example: with [EarnClams,
        // RateUs, UpsellWorldBuy] and RateUs last, it checks indexes 2, 0, 1, 2, and skips RateUs
        // as a repeat.
        while (newType == OfferPanelTypes.None && n >= 0)
        {
            index += 1;
            n -= 1;
            if (index < 0)
            {
                index += 1;
            }

            else if (index >= delfaultOffers.Count)
            {
                index = 0;
            }

            OfferPanelTypes temp = delfaultOffers[index].offertype;

            // Only FreeGiftReminder, AdForSpecialOverride, UpsellWorldBuy, EarnClams and RateUs
            // can be picked here, each behind its own gate; other types in the list are passed
            // over.
            if (lastType != temp)
            {
                if (temp == OfferPanelTypes.FreeGiftReminder && lastSpecial != OfferPanelTypes.FreeGift &&
                    SaveData.Instance.nextfreeGiftReminder <= SaveData.Instance.gamesPlayed)
                {
                    newType = temp;
                }
                else if (temp == OfferPanelTypes.AdForSpecialOverride &&
                    AdManager.inst.IsAdAvailable &&
                    SaveData.Instance.specialOverrideCount == 0 )
                {
                    // AdForSpecialOverride needs an ad ready and no boost runs left.
                    newType = temp;
                }
                else if (temp == OfferPanelTypes.UpsellWorldBuy &&
                         !SaveData.Instance.hasBoughtCharacter &&
                         SaveData.Instance.nextUpsellWorldBuy <= SaveData.Instance.gamesPlayed)
                {
                    newType = temp;
                }
                else if (temp == OfferPanelTypes.EarnClams &&
                         SaveData.Instance.nextEarnClams <= SaveData.Instance.gamesPlayed)
                {
                    newType = temp;
                }
                else if (temp == OfferPanelTypes.RateUs &&
                         SaveData.Instance.nextRateUs <= SaveData.Instance.gamesPlayed)
                {
                    newType = temp;
                }
            }

            //show offer
            if (newType != OfferPanelTypes.None)
            {
                // A default pick clears the last special, so any special may return next time.
                SaveData.Instance.lastSpecialOffer = 0;
                SaveData.Instance.lastDefaultOffer = (int)newType;
                Offer showingOffer = delfaultOffers[index];

                return showingOffer;
            }
        }
        return null;
    }

    public void ClosingOffer(Offer o, bool wasCancelled = false, bool blockComplete = false)
    {
        // Chaining is skipped after a cancel, when no follow-up is set, or when CanComplimentry
        // refuses; the root stays active for the next panel.
        if (!wasCancelled && o.complimentaryOffer != OfferPanelTypes.None && CanComplimentry(o))

        {
            //See if there's something else to show
            Offer oNow = specialOffers.Find(p => p.offertype.Equals(o.complimentaryOffer));

            if (oNow == null)
            {
                oNow = delfaultOffers.Find(p => p.offertype == o.complimentaryOffer);
            }

            if (oNow != null)
            {
                oNow.ShowOffer(true);
            }
        }
        else
        {
            if (root.activeSelf)
                root.SetActive(false);

            // blockComplete carries the closing offer's hasBonus, set when the wheel or store has
            // taken over.
            if (!blockComplete)
            {
                HUD_Manager.Instance.OfferComplete();
                UISharePanel.inst.Show(true);
            }
        }
    }

    bool CanComplimentry(Offer o)
    {
        // The notifications prompt chains only until it has been asked once.
        if (o.complimentaryOffer == OfferPanelTypes.AskNotifications)
        {
            return !SaveData.Instance.notificationsAsked;
        }

        return true;
    }
}
