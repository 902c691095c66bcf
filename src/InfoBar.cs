/*
 * Drives one animated notification bar. SetToButton fills the label and the optional button from
 * an InfoBarInfo definition, activates the object and opens it through the Animator's "Open" bool,
 * either at once or after a delay. CloseInfoBar cancels a pending open, runs the close callback
 * and clears the bool. InfoBarInfo holds a bar's Inspector settings, decides through ConditionsMet
 * and ShowWithThese whether the bar may appear, and fires its shown and used events once Init
 * hooks it to the button. InfoBarConditions holds the round and stage thresholds that a definition
 * tests twice, once against session counts and once against lifetime counts.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class InfoBar : MonoBehaviour
{

    /// <summary>
    /// InfoBarsPanel uses these strings as keys for its per-ID extra checks and to find the
    /// reminder bars, so a definition's UniqueID must equal the constant exactly for those lookups
    /// to match.
    /// </summary>
    public const string Disabled       = "Disabled";
    public const string RewardedAd     = "RewardedAd";
    public const string RateUs         = "RateUs";
    public const string TimedReward    = "TimedReward";
    public const string TimedRewardReminder    = "TimedRewardReminder";
    public const string Gacha          = "Gacha";
    public const string GachaReminder  = "GachaReminder";

    public LocalizationLabel_Format labelText;
    public Button                   myButton;

    private Animator   _myAnim;
    /// <summary>
    /// Holds the pending delayed-open coroutine, or null. OpenDelayed and CloseInfoBar stop it so
    /// that an old timer cannot open the bar later.
    /// </summary>
    private Coroutine  openDelay;

    public InfoBarInfo myInfo;

    /// <summary>
    /// Holds the last value written to the Open parameter, so OnEnable can write it again.
    /// </summary>
    private bool             _animIsOpen;
    /// <summary>
    /// Holds the close callback from the latest SetToButton call; CloseInfoBar invokes it.
    /// </summary>
    private UnityAction      onclose;

    /// <summary>
    /// Fetches the Animator on first use, so calls made before Awake still get it; RequireComponent
    /// keeps one on the object.
    /// </summary>
    private Animator MyAnim
    {
        get
        {
            if( _myAnim == null )
            {
                _myAnim = GetComponent<Animator>();
            }
            return _myAnim;
        }
    }

    /// <summary>
    /// Writes the cached Open value again so the animator matches the bar's state after the object
    /// is re-enabled.
    /// </summary>
    void OnEnable()
    {
        SetAnimOpen(_animIsOpen);
    }

    public void UpdateLabel( string locale )
    {
        labelText.PopulateText( locale );
    }

    /// <summary>
    /// The context comes as name/value pairs ("time", seconds); the values fill the label's
    /// placeholders in order, numbers shown whole.
    /// </summary>
    public void UpdateLabel( string locale, params object[] context )
    {
        // Context is read as name/value pairs, so an odd trailing name is dropped. For example,
        // ("time", 75.6) gives the single value "76".
        string[] values = new string[context.Length / 2];
        for( int i = 0; i < values.Length; i++ )
        {
            values[i] = string.Format( "{0:0}", context[i * 2 + 1] );
        }
        labelText.PopulateText( locale, values );
    }



    /// <summary>
    /// Reconfigures a pooled bar for a new definition; calling it again on a bar in use replaces
    /// the label, click handler, close callback and pending open.
    /// </summary>
    public void SetToButton( InfoBarInfo barInfo, float openDelay = 0, UnityAction onPressedCallback = null, UnityAction onClosedCallback = null )
    {
        labelText.PopulateText( barInfo.label );
        myInfo  = barInfo;
        onclose = onClosedCallback;
        myButton.gameObject.SetActive( barInfo.doButton );
        if(barInfo.doButton)
        {
            myButton.image.sprite = barInfo.buttonimage;
            // SpriteState is a struct, so it is copied, edited and assigned back; editing
            // myButton.spriteState in place would not change the button.
            SpriteState buttonState = myButton.spriteState;
            buttonState.highlightedSprite = barInfo.buttonimagePressed;
            buttonState.pressedSprite     = barInfo.buttonimagePressed;
            myButton.spriteState          = buttonState;
            myButton.image.SetNativeSize();

            // Bars are reused, so old handlers are removed first; otherwise a press would also run
            // the handlers of earlier definitions.
            myButton.onClick.RemoveAllListeners();
            myButton.onClick.AddListener( () =>
            {
                if( !string.IsNullOrEmpty( barInfo.animationBool ) )
                {
                    MyAnim.SetBool( barInfo.animationBool, false );
                }

                // closeOnPressed wins over disableOnPressed when both are set.
                if( barInfo.closeOnPressed )
                {
                    CloseInfoBar();
                }
                else if( barInfo.disableOnPressed )
                {
                    DisableButton();
                }

                onPressedCallback?.Invoke();

            } );
        }

        // Runs the shown events now and adds _wasUsed after the handler above, so a press runs the
        // bar's own handling first. This happens even when doButton is false.
        myInfo.Init( myButton.onClick );

        // The object must be active before OpenDelayed, because a coroutine cannot start on an
        // inactive GameObject.
        gameObject.SetActive( true );
        if( !string.IsNullOrEmpty( barInfo.animationBool ) )
        {
            MyAnim.SetBool( barInfo.animationBool, true );
        }

        OpenDelayed( openDelay );
    }

    /// <summary>
    /// Cancels any earlier timer so that only the latest request opens the bar. A delay of 0 or
    /// less opens it in the same call.
    /// </summary>
    private void OpenDelayed( float delay )
    {
        if( openDelay != null )
        {
            StopCoroutine( openDelay );
            openDelay = null;
        }

        if( delay > 0 )
        {
            openDelay = StartCoroutine( DoAfterTime( delay, () =>
            {
                SetAnimOpen( true );
                openDelay = null;
            } ) );
        }
        else
        {
            SetAnimOpen( true );
        }
    }

    private IEnumerator DoAfterTime( float delay, UnityAction action )
    {
        yield return new WaitForSeconds( delay );

        action.Invoke();
    }

    public void DisableButton()
    {
        if( myButton != null )
        {
            myButton.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Runs onclose before removing the button listeners, then sets Open to false. The GameObject
    /// stays active; hiding it is left to the animation.
    /// </summary>
    public void CloseInfoBar()
    {
        if( openDelay != null )
        {
            StopCoroutine( openDelay );
            openDelay = null;
        }

        if( onclose != null )
        {
            onclose();
        }

        if( myButton != null )
        {
            myButton.onClick.RemoveAllListeners();
        }

        SetAnimOpen( false );
    }

    private void SetAnimOpen( bool open )
    {
        MyAnim.SetBool( "Open", open );

        _animIsOpen = open;
    }

    [System.Serializable]
    public class InfoBarInfo
    {
        private const string kCookiePreffix = "lastSession";

        /// <summary>
        /// Identity used by InfoBarsPanel for its dictionaries, its extra checks and other
        /// definitions' dontShowIfThese lists.
        /// </summary>
        [Disabled]
        public string UniqueID;

        [Header( "Display info and how to use" )]
        [Tooltip( "The label used in this info bars text field" )]
        public string label;
        [Tooltip( "Animation bool will be set to true when enabled if not empty" )]
        public string animationBool;
        [Tooltip( "If set to false, the button will be hidden and will not be set using the following variables" )]
        public bool   doButton;
        public bool   closeOnPressed = true;
        public bool   disableOnPressed;
        public Sprite buttonimage;
        public Sprite buttonimagePressed;

        [Header("ConditionChecks")]
        [Tooltip("these conditions must be met based on the current session")]
        public InfoBarConditions   conditionsSession;
        [Tooltip("these conditions must be met based on the total values accrued through game lifetime")]        
        public InfoBarConditions   CoonditionsTotal;
        [Tooltip("If any bars with these Unique ID's are present, dont show thus bar")]
        public List<string>        dontShowIfThese;
        [Tooltip("Random chance that bar will show if ALL conditions were met")]
        [Range(0, 1)]
        public float randomChance = 1;

        [Header("Do Events on Shown/Used")]
        [Tooltip("Record last time bar was used when the bar is shown, if false it will record when the bar is used (button press)")]        
        public bool recordUsedOnShown;
        public InfoBarAction DoOnShown = new InfoBarAction();
        public InfoBarAction DoOnUsed  = new InfoBarAction();

        /// <summary>
        /// Counts cached by the latest ConditionsMet call; _valsInit marks that they were set, and
        /// RecordLastSession checks it.
        /// </summary>
        private int _roundSession;
        private int _roundTotal;
        private int _stageSession;
        private int _stageTotal;
        private bool _valsInit;

        /// <summary>
        /// Fires the shown events at once; the used events fire only if a button event is passed.
        /// </summary>
        public void Init( UnityEvent onButtonUsed = null )
        {
            _wasShown();
            if( onButtonUsed != null )
            {
                onButtonUsed.AddListener( _wasUsed );
            }
        }

        /// <summary>
        /// Returns false if any shown ID is on the exclusion list. For example, dontShowIfThese
        /// ["RateUs"] with ShownBars ["RewardedAd", "RateUs"] gives false; an empty list allows the
        /// bar at once.
        /// </summary>
        public bool ShowWithThese( List<string> ShownBars )
        {
            if( dontShowIfThese.Count == 0 )
            {
                return true;
            }

            for( int i = 0; i < ShownBars.Count; i++ )
            {
                if( dontShowIfThese.Contains(ShownBars[i]) )
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Caches the counts, then requires the session thresholds, the lifetime thresholds and a
        /// random roll all to pass. The &amp;&amp; chain stops at the first failure, so the roll is
        /// skipped when a threshold fails. Random.value lies in [0, 1], so randomChance 1 always
        /// passes.
        /// </summary>
        public bool ConditionsMet( int roundSession, int roundTotal, int stageSession, int stageTotal )
        {
            _roundSession = roundSession;
            _roundTotal   = roundTotal;
            _stageSession = stageSession;
            _stageTotal   = stageTotal;
            _valsInit     = true;

            var lastRoundSession = -1;
            var lastRoundTotal = -1;

            return conditionsSession.ConditionsMet( roundSession, lastRoundSession, stageSession ) &&
            CoonditionsTotal.ConditionsMet(roundTotal, lastRoundTotal, stageTotal) &&
            Random.value <= this.randomChance;
        }

        public bool ShouldShow()
        {
            return true;
        }

        public void RecordLastSession()
        {
            if(_valsInit)
            {

            }
            else
            {
                Debug.LogError("Cant record last time info bar uised, vals are not Init! Should not record before doing condition check");
            }
        }

        /// <summary>
        /// _wasShown and _wasUsed each fire their event; recordUsedOnShown decides which of the two
        /// also calls RecordLastSession.
        /// </summary>
        private void _wasShown()
        {
            DoOnShown.Invoke(this);

            if(recordUsedOnShown)
            {
                RecordLastSession();
            }
        }

        private void _wasUsed()
        {
            DoOnUsed.Invoke(this);

            if(!recordUsedOnShown)
            {
                RecordLastSession();
            }
        }

        /// <summary>
        /// A concrete non-generic subclass, so the event can be serialized and wired up in the
        /// Inspector.
        /// </summary>
        [System.Serializable]
        public class InfoBarAction : UnityEvent<InfoBarInfo>
        {}
    }

    [System.Serializable]
    public class InfoBarConditions
    {
        public int roundsBeforeFirst;
        public int roundsSinceLast; //test if last rounds played - current rounds played get compared to this
        public int stageMet;

        /// <summary>
        /// Each threshold must be reached. For example, with roundsBeforeFirst 3 and roundsPlayed 2
        /// the result is false; with lastRound 5, roundsPlayed 7 and roundsSinceLast 3, the gap of
        /// 2 fails.
        /// </summary>
        public bool ConditionsMet( int roundsPlayed, int lastRound, int stageMet )
        {
            if( roundsPlayed < roundsBeforeFirst )
            {
                return false;
            }

            // A negative lastRound means no recorded showing, so the gap check is skipped.
            if( lastRound >= 0 && (roundsPlayed - lastRound) < roundsSinceLast )
            {
                return false;
            }

            // The parameter shadows the field; this.stageMet is the required stage.
            if( stageMet < this.stageMet )
            {
                return false;
            }

            return true;
        }
    }
}
