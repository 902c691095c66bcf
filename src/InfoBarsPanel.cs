/*
 * Chooses which notification bars to show, using a pool of three InfoBar objects. Awake, or the
 * first public call, snapshots the play counters from SaveData and queues the bars. SetBars then
 * walks the definitions in array order and gives a free bar to each one whose thresholds,
 * exclusion list and per-ID extra check pass, staggering their opening. A closed bar returns to
 * the queue through the callback handed to SetToButton. The EVENT_ methods serve as shown or used
 * event targets; the reminder ones keep a bar's label current and close it when its goal is
 * reached, then call SetBars to refill the slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class InfoBarsPanel : MonoBehaviour
{
    [Header( "Show Details" )]
    public float delayBetweenBars = 0.3f;
    /// <summary>
    /// Runs the reminder coroutines, so they live on that object rather than on this panel.
    /// </summary>
    public MonoBehaviour coroutineParent;

    [Header( "Bar Info" )]
    public InfoBar.InfoBarInfo[] InfroBarDefinitions;

    [Header( "Bars" )]
    public InfoBar bar01;
    public InfoBar bar02;
    public InfoBar bar03;

    private bool                _barsInit;
    /// <summary>
    /// Holds the bars not in use; a bar is dequeued when shown and enqueued again by BarWasClosed.
    /// </summary>
    private Queue<InfoBar>      inactiveBars;
    /// <summary>
    /// Maps each UniqueID to the bar showing it right now.
    /// </summary>
    private Dictionary<string, InfoBar>   shownTypes;
    private List<string> closedBars;
    /// <summary>
    /// Only ever grows, so each definition is shown at most once per panel lifetime, and exclusion
    /// lists also see bars that have already closed.
    /// </summary>
    private List<string>        allShownAndClosed;

    private delegate bool        extraConditions();
    private Dictionary<string, extraConditions>   ExtraConditions;

    /// <summary>
    /// These counters are read only in _initBars, so later SaveData changes do not reach the
    /// condition checks.
    /// </summary>
    private int                  _roundsPlayedSession;
    private int                  _roundsPlayedtotal;
    private int                  _stageMetSession;
    private int                  _stageMetTotal;

    void Awake()
    {
        if( !_barsInit )
        {
            _initBars();
        }
    }

    void _initBars()
    {
        // Definitions whose UniqueID is missing from this map have no extra check.
        ExtraConditions = new Dictionary<string, extraConditions>()
        {
            {InfoBar.RewardedAd,                  ExtraConditions_AdButton},
            {InfoBar.RateUs,                      ExtraConditions_RateUs},
            {InfoBar.TimedReward,                 ExtraConditions_FreeGift},
            {InfoBar.TimedRewardReminder,         ExtraConditions_FreeGiftReminder},
            {InfoBar.Gacha,                       ExtraConditions_GachaMachine},
            {InfoBar.GachaReminder,               ExtraConditions_GachaMachineReminder},

        };

        _roundsPlayedSession = SaveData.Instance.gamesPlayedSession;
        _roundsPlayedtotal   = SaveData.Instance.gamesPlayed;
        _stageMetSession     = SaveData.Instance.highestLevelSession;
        _stageMetTotal       = SaveData.Instance.highestLevel;

        // Every bar starts hidden; SetToButton activates it when it is assigned.
        bar01.gameObject.SetActive( false );
        bar02.gameObject.SetActive( false );
        bar03.gameObject.SetActive( false );


        inactiveBars      = new Queue<InfoBar>();
        shownTypes        = new Dictionary<string, InfoBar>();
        closedBars        = new List<string>();
        allShownAndClosed = new List<string>();

        inactiveBars.Enqueue( bar01 );
        inactiveBars.Enqueue( bar02 );
        inactiveBars.Enqueue( bar03 );

        _barsInit = true;
    }

    public void SetBars()
    {
        if( !_barsInit )
        {
            _initBars();
        }

        // Grows only for bars actually shown, so with delayBetweenBars 0.3 the shown bars open at
        // 0, 0.3 and 0.6 seconds.
        var delay = 0f;
        for(int i = 0; i < InfroBarDefinitions.Length; i++)
        {
            if( InfroBarDefinitions[i].label == "infobar_rate_us" )
            {
                Debug.Log( $"{InfroBarDefinitions[i].label} {_roundsPlayedSession} {_roundsPlayedtotal}" );
            }
            _trySetBar( InfroBarDefinitions[i], ref delay );
        }
    }

    public void SetBarText( string barID, string newLabel, params object[] context )
    {
        if( !_barsInit )
        {
            _initBars();
        }

        // Only a bar that is currently showing can be relabelled; the context is forwarded as
        // name/value pairs.
        if( shownTypes.ContainsKey( barID ) )
        {
            shownTypes[barID].UpdateLabel( newLabel, context );
        }
        else
        {
            Debug.LogError( "No info bar of the given type is in use!" );
        }
    }

    void _trySetBar( InfoBar.InfoBarInfo info, ref float openDelay )
    {
        // Does nothing when all three bars are busy or when this ID was already shown, so earlier
        // definitions in the array get priority.
        if( inactiveBars.Count == 0 || allShownAndClosed.Contains(info.UniqueID) )
        {
            return;
        }

        // ShowWithThese receives every ID shown so far, including closed ones.
        var conditionsMet = info.ConditionsMet( _roundsPlayedSession, _roundsPlayedtotal, _stageMetSession, _stageMetTotal ) &&
        info.ShowWithThese( allShownAndClosed ) &&
        info.ShouldShow();

        // The extra check runs only after the base conditions pass.
        var extraConditionsMet = conditionsMet && (!ExtraConditions.ContainsKey( info.UniqueID ) ||
            ExtraConditions[info.UniqueID]());

        if( extraConditionsMet )
        {
            var bar   = inactiveBars.Dequeue();

            if( bar != null )
            {
                // Registered before SetToButton, because SetToButton fires the shown events and
                // the reminder handlers look the bar up in shownTypes.
                shownTypes.Add( info.UniqueID, bar );
                allShownAndClosed.Add( info.UniqueID );

                bar.SetToButton( info, openDelay, null, () => BarWasClosed(bar) );
            }

            openDelay += delayBetweenBars;
        }
    }

    /// <summary>
    /// Frees the bar for reuse; its ID stays in allShownAndClosed, so only a different definition
    /// can take the slot on a later SetBars.
    /// </summary>
    void BarWasClosed( InfoBar bar )
    {
        inactiveBars.Enqueue( bar );
        shownTypes.Remove( bar.myInfo.UniqueID );
        closedBars.Add( bar.myInfo.UniqueID );
    }

    //////////////////////////////////////////////////////////////////////////////////////////////////////////////
    //                                      Extra conditional Checks for bar types
    //////////////////////////////////////////////////////////////////////////////////////////////////////////////

    public bool ExtraConditions_AdButton()
    {
        return AdManager.inst.IsAdAvailable;
    }
    /// <summary>
    /// Needs at least 70% of the high score, for example 700 of 1000. The division is in floats, so
    /// a HighScore of 0 does not throw: positive points give infinity, which passes, and 0/0 gives
    /// NaN, which fails.
    /// </summary>
    public bool ExtraConditions_RateUs()
    {
        var hasBeen      = SaveData.Instance.hasBeenRated;
        var scorePercent = (float)PointsRecorder.Instance.Points / (float)SaveData.Instance.HighScore;

        return !hasBeen && scorePercent >= 0.7f;
    }
    /// <summary>
    /// With no free chests recorded, the bar needs more than one round played this session;
    /// otherwise it depends on a chest being available.
    /// </summary>
    public bool ExtraConditions_FreeGift()
    {
        if( SaveData.Instance.NumFreeChests == 0 )
        {

            return _roundsPlayedSession > 1;
        }

        return FreeChestManager.FreechestAvailable();
    }
    public bool ExtraConditions_FreeGiftReminder()
    {
        return !FreeChestManager.FreechestAvailable();
    }
    public bool ExtraConditions_GachaMachine()
    {
        return SaveData.Instance.TotalStars >= GameManager.inst.costWheelSpin;
    }
    /// <summary>
    /// True only below the spin cost but at or above the reminder minimum. For example, with a
    /// minimum of 50 and a cost of 100, 70 stars passes and 100 stars fails.
    /// </summary>
    public bool ExtraConditions_GachaMachineReminder()
    {
        var hasReached = SaveData.Instance.TotalStars >= GameManager.inst.minClamsforReminder &&
        SaveData.Instance.TotalStars < GameManager.inst.costWheelSpin;
        return hasReached;
    }

    //////////////////////////////////////////////////////////////////////////////////////////////////////////////
    //                                      Event Callbacks -> delegates added to info bar action Do On
    //////////////////////////////////////////////////////////////////////////////////////////////////////////////

    public void EVENT_RateUsUsed()
    {
       SaveData.Instance.hasBeenRated = true;
    }

    public void EVENT_GiftReminderShown()
    {
        // Started on coroutineParent, so the loop keeps running while this panel is inactive.
        coroutineParent.StartCoroutine(UpdateGiftReminderText(gameObject));
    }
    IEnumerator UpdateGiftReminderText(GameObject checkActive)
    {
        // Waits for the panel to be active before looking the bar up.
        while(!checkActive.activeInHierarchy)
        {
            yield return null;
        }

        if( !shownTypes.ContainsKey( InfoBar.TimedRewardReminder ) )
        {
            Debug.LogError("No Timed Gift reminder found! Check unique id used!");
            yield break;
        }

        InfoBar reminder = shownTypes[InfoBar.TimedRewardReminder];

        reminder.UpdateLabel("infobar_timed_reward_reminder", "time",
        FreeChestManager.TimeUntillNextFreeChest().TotalSeconds );

        // Refreshes the countdown every frame until a chest becomes available.
        while(!FreeChestManager.FreeChestAvailable())
        {
            reminder.UpdateLabel("infobar_timed_reward_reminder", "time",
                FreeChestManager.TimeUntillNextFreeChest().TotalSeconds );
            yield return null;
        }


        while (!checkActive.activeInHierarchy)
        {
            yield return null;
        }

        // Closing waits until both the panel and the bar are active.
        while(!reminder.gameObject.activeInHierarchy)
        {
            yield return null;
        }

        // Frees the slot, waits a second, then calls SetBars so another definition can take it;
        // the reminder's own ID is already recorded and will not show again.
        reminder.CloseInfoBar();
        yield return new WaitForSeconds(1);
        SetBars();
    }

    public void EVENT_OnGachaReminderShown()
    {
        coroutineParent.StartCoroutine(UpdateGachaReminder(gameObject));
    }
    IEnumerator UpdateGachaReminder(GameObject checkActive)
    {
        while(!checkActive.activeInHierarchy)
        {
            yield return null;
        }

        if( !shownTypes.ContainsKey( InfoBar.GachaReminder ) )
        {
            Debug.LogError("No GAcha reminder reminder found! Check unique id used!");
            yield break;
        }

        InfoBar reminder = shownTypes[InfoBar.GachaReminder];

        // Shows how many stars are missing, for example 30 with a cost of 100 and 70 stars. The
        // label is set only once here.
        reminder.UpdateLabel( "infobar_gacha_reminder", "val",
            GameManager.inst.costWheelSpin - SaveData.Instance.TotalStars );

        // Checks five times a second until the stars cover a spin.
        while(
        SaveData.Instance.TotalStars < GameManager.inst.costWheelSpin)
        {
            yield return new WaitForSeconds(0.2f);
        }

        while (!checkActive.activeInHierarchy)
        {
            yield return null;
        }

        while(!reminder.gameObject.activeInHierarchy)
        {
            yield return null;
        }

        reminder.CloseInfoBar();
        yield return new WaitForSeconds(1);
        SetBars();
    }
}
