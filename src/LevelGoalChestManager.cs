/*
 * Runs the three-chest star prize screen. Start saves the chests' anchor positions, shuffles the
 * chest list and deals a win value set so that winValues[i] is the prize in chests[i]. A chest
 * button sets chosenChest, and CollectFreeGift awards that value, reveals the other chests and
 * later shows the back button. Closing may first offer one ad-funded pick again, which takes the
 * won stars back and deals the next value set. Much of the code indexes chests 0 to 2 directly, so
 * the list must hold exactly three chests.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelGoalChestManager : MonoBehaviour
{
    public List<MysteryChest> chests = new List<MysteryChest>();


    /// <summary>
    /// Holds the stars added by the latest pick; PickAgainReset subtracts them again.
    /// </summary>
    private int starsWon;

    public OfferSpecial offerPickAgain;
    /// <summary>
    /// Set when the pick-again offer starts, so it is offered at most once.
    /// </summary>
    private bool pickAgainShown = false;


    [SerializeField]
    private GameObject BackButton;
    public GameObject tapFlasher;

    // Sounds
    [SerializeField]
    private float spinningSoundFadeInTime = 0.3f;
    [SerializeField]
    private float spinningSoundFadeOutTime = 0.3f;
    [SerializeField]
    private AnimationCurve starCounterCurve;
    [SerializeField]
    private AudioSource spinningSound;
    [SerializeField]
    private AudioClip jiggleSound01;
    [SerializeField]
    private AudioClip jiggleSound02;
    [SerializeField]
    private AudioClip jiggleSound03;
    [SerializeField]
    private AudioSource chestOpenSFX;
    public AudioSource clamPlosion;


    // Animator booleans
    [Header("Chests and anchors")]
    private List<Vector2> chestAnchorPositions = new List<Vector2>();
    private const string WINNER_Bool = "Winner";
    private const string START_Bool = "Active";
    private const string STOP_TRIGGER = "Stop";
    private const string OPEN_BOOL = "Open";
    private const string INSTANT_OPEN_TRIGGER = "InstantOpen";

    public Image pickedChest;
    /// <summary>
    /// Delays before each chest's Active bool is set, staggering their start animations by half a
    /// second.
    /// </summary>
    private float chestOneAnimatorStartDelay = 0;
    private float chestTwoAnimatorStartDelay = 0.5f;
    private float chestThreeAnimatorStartDelay = 1;

    public RectTransform particleRect;


    // Win Values
    public MysteryChestWinValues[] winValueSets;
    private List<int> chestValues;
    private List<int> winValues;
    /// <summary>
    /// Holds the largest dealt value, taken after any doubling; winning it flags OfferPanels and
    /// skips the pick-again offer.
    /// </summary>
    private int maxWinValue;

    /// <summary>
    /// Stays at -1 until the first deal picks a random set; after that, each deal steps to the next
    /// set.
    /// </summary>
    private int winValueSetIndex = -1;

    [Header("Cycle through colours")]
    [SerializeField]
    private float cycleTime = 2;

    [SerializeField]
    private AnimationCurve cycleCurve;
    [SerializeField]
    private List<Color> tints;


    public PlayUIParticles uiParticles;
    public float uiParticlesOpenDelay = 0.33f; 
    private System.Action<LevelGoalChestManager> _onCloseCallback;


    /// <summary>
    /// True when a fresh deal is due; OnEnable and PickAgainReset set it, and SetChests clears it.
    /// </summary>
    private bool setupChests = true;
    /// <summary>
    /// Index into the shuffled chests list, or -1 while nothing is picked.
    /// </summary>
    public int chosenChest = -1;

    public MysteryChest SelectedChest
    {
        get
        {
            if(chosenChest < 0)
            {
                return null;
            }
            return chests[chosenChest];
        }
    }

    AudioFadeInOut audioFade;

    public void CloseCallback( System.Action<LevelGoalChestManager> onClose )
    {
        _onCloseCallback = onClose;
    }

    /// <summary>
    /// Hides the HUD score and the music while the screen is up; OnDisable restores them and saves,
    /// but only in play mode.
    /// </summary>
    void OnEnable()
    {
        ScoreDisplayBarWrapper.SetHudState( ScoreDisplayState.Hidden, ScoreDisplayState.Total );

        MusicManager.SetCurrentState( MusicManager.audioState.NoMusic );

        setupChests                 = true;
    }

    void OnDisable()
    {
        if( Application.isPlaying )
        {
            SaveData.Instance.AutoSave();
            ScoreDisplayBarWrapper.ReturnHudState();
            MusicManager.SetCurrentState( MusicManager.audioState.EndScreen );
        }
    }

    void Awake()
    {
        BackButton.SetActive( false );
    }

    void Start()
    {
        // Positions are recorded in the list's original order before Shuffle, and
        // CycleChestColours writes position i onto the shuffled chests[i], so the chests change
        // places on screen.
        chestAnchorPositions.Clear();
        for( int i = 0; i < chests.Count; i++ )
        {
            chestAnchorPositions.Add( chests[i].anchorRect.anchoredPosition );
        }

        Shuffle( chests );

        if( particleRect != null)
        {
            particleRect.localScale = new Vector3( 0.8f, 0.8f, 0.8f );
        }

        // No chest is picked yet, so ChestsSetActive(false) closes all three; CycleChestColours
        // then activates them again.
        SetChests();
        ChestsSetActive( false );
        StartCoroutine( CycleChestColours() );
    }

    private void PrepareWinValues()
    {
        // The first deal picks a random set, and later deals wrap around. For example, with 3
        // sets, index 2 moves to 0.
        if( winValueSetIndex < 0 )
        {
            winValueSetIndex = UnityEngine.Random.Range(0, winValueSets.Length);
        }
        else
        {
            winValueSetIndex = (winValueSetIndex + 1) % winValueSets.Length;
        }

        var set = winValueSets[winValueSetIndex];
        winValues = new List<int>() {set.winVal1, set.winVal2, set.winVal3};
        // Draws the three values without replacement into a random order. For example, the set
        // (10, 20, 50) might become (50, 10, 20).
        var listCopy = new List<int>(winValues);
        var chestIndex = new List<int>() {0, 1, 2,};
        winValues.Clear();
        while(chestIndex.Count > 0)
        {
            var index = UnityEngine.Random.Range(0, chestIndex.Count);
            winValues.Add( listCopy[chestIndex[index]] );
            chestIndex.RemoveAt(index);
        }

        // With a robber, every value doubles, for example (50, 10, 20) becomes (100, 20, 40).
        if( SaveData.Instance.HasRobber )
        {
            for( var i = 0; i < winValues.Count; i++ )
            {
                winValues[i] *= 2;
            }
        }
        // Computed after the doubling, so it stays comparable with starsWon.
        maxWinValue = Mathf.Max(winValues[0], winValues[1]);
        maxWinValue = Mathf.Max(maxWinValue, winValues[2]);
    }

    void SetChests()
    {
        if(setupChests)
        {
            PrepareWinValues();
            setupChests = false;
        }

        // Each label shows the value that CollectFreeGift will award for the chest at the same
        // index.
        for( var i = 0; i < chests.Count; i++ )
        {
            chests[i].chestLabel.PopulateText("Pick_chest_stars_val", winValues[i].ToString());
        }

        // Jiggle sounds follow list position, not a particular chest.
        chests[0].chestAudio.MySource.clip = jiggleSound01;
        chests[1].chestAudio.MySource.clip = jiggleSound02;
        chests[2].chestAudio.MySource.clip = jiggleSound03;
    }

    /// <summary>
    /// Fisher–Yates shuffle: each pass swaps a random index below n into the last unshuffled slot.
    /// For [A, B, C], the first pass swaps some k in 0–2 with slot 2, and the second swaps some k
    /// in 0–1 with slot 1.
    /// </summary>
    public static void Shuffle<T> (List<T> list)
    {
        var n = list.Count;
        System.Random rng = new System.Random();

        while (n > 1)
        {
            int k = rng.Next(0, n) % n;
            n--;
            T temp = list[k];
            list[k] = list[n];
            list[n] = temp;
        }
    }

    /// <summary>
    /// Removes the stars from the first pick, then sets the next value set in a new order.
    /// </summary>
    void PickAgainReset()
    {
        BackButton.SetActive( false );

        if(uiParticles != null)
        {
            uiParticles.DestroyParticles();
        }

        // chosenChest is reset before SetChests, so ChestsSetActive(false) takes the close-all
        // branch instead of revealing the previous pick.
        SaveData.Instance.TotalStars -= starsWon;
        chosenChest                  = -1;
        setupChests                  = true;
        SetChests();
        // Closes every chest, then restarts the staggered Active animations for the new deal.
        ChestsSetActive(false);
        ChestsSetActive(true);
    }

    void MovechestToAnchor(RectTransform chest, RectTransform anchor)
    {
        chest.SetParent( anchor, false );
    }

    IEnumerator CycleChestColours()
    {
        // Starts the spinning sound that CollectFreeGift fades out.
        audioFade = AudioFadeInOut.FadeIn(spinningSound, spinningSoundFadeInTime, 1);
        Debug.Log("AudioFade " + (audioFade != null));


        for (int i = 0; i < chests.Count; i++)
        {
            chests[i].anchorRect.anchoredPosition = chestAnchorPositions[i];
            (chests[i].anchorRect).SetAsFirstSibling();
        }

        // Walking backwards leaves chests[0] as the first sibling and chests[2] as the last, so
        // later chests draw on top.
        for (int i = chests.Count - 1; i >= 0; i--)
        {
            (chests[i].anchorRect).SetAsFirstSibling();
        }


        ChestsSetActive( true );

        yield return null;
    }

    /// <summary>
    /// Returns the next index, wrapping past maxIndex; (2, 2) gives 0.
    /// </summary>
    int getNextIndex(int currentIndex, int maxIndex)
    {
        var nextIndex = currentIndex + 1;
        if(nextIndex > maxIndex)
        {
            nextIndex = 0;
        }
        return nextIndex;
    }

    public void BUTTON_ChestOne()
    {
        // Refers to a position in the shuffled list, not to a fixed chest.
        chosenChest = 0;
        CollectFreeGift();
    }

    public void BUTTON_ChestTwo()
    {
        chosenChest = 1;
        CollectFreeGift();
    }

    public void BUTTON_ChestThree()
    {
        chosenChest = 2;
        CollectFreeGift();
    }

    void SetChosenChestVariables( RectTransform chestAnchor )
    {

    }

    public void CollectFreeGift( int chest = -1 )
    {
        if( audioFade != null )
        {
            audioFade.FadeOut( spinningSoundFadeOutTime, 0 );
        }

        // The index found here is chosenChest itself, so the prize is winValues[chosenChest].
        starsWon = winValues[chests.IndexOf(SelectedChest)];

        // Taking the best value marks a special event for OfferPanels.
        if( starsWon == maxWinValue )
        {
            OfferPanels.inst.cahcedSomethingSpecialHappened = true;
        }

       // Hides the buttons, reveals the other chests, schedules the back button and plays the open
       // sound.
       ChestsSetActive(false, true);

       SaveData.Instance.TotalStars += starsWon;

       StartCoroutine( ShowParticles(uiParticlesOpenDelay) );

       SelectedChest.chestAnimator.SetBool( WINNER_Bool, true );
       SelectedChest.chestAnimator.SetBool( OPEN_BOOL, true );

    }

    IEnumerator ShowParticles(float delay)
    {
        yield return new WaitForSeconds(delay);
        SelectedChest.chestPS.Play();
        clamPlosion.Play();
    }

    void ChestsSetActive( bool active, bool playSound = false )
    {
        chests[0].chestButton.SetActive( active );
        chests[1].chestButton.SetActive( active );
        chests[2].chestButton.SetActive( active );
        if( active )
        {
            // The chests start their animation 0, 0.5 and 1 second apart.
            StartCoroutine(DelayAnimationBool( chests[0].chestAnimator, chestOneAnimatorStartDelay, START_Bool));
            StartCoroutine(DelayAnimationBool( chests[1].chestAnimator, chestTwoAnimatorStartDelay, START_Bool));
            StartCoroutine(DelayAnimationBool( chests[2].chestAnimator, chestThreeAnimatorStartDelay, START_Bool));
        }
        else if(SelectedChest != null)
        {
            // After a pick, the other chests close at once and, 2 seconds later, the InstantOpen
            // trigger shows what they held.
            for(int i = 0; i < chests.Count; i++)
            {
                if(SelectedChest != chests[i])
                {
                    CloseChest(i);
                    StartCoroutine(DelayAnimationTrigger( chests[i].chestAnimator, 2, INSTANT_OPEN_TRIGGER));
                }
            }
            StartCoroutine( ShowBackButton() );
        }
        else
        {
            CloseChest(0);
            CloseChest(1);
            CloseChest(2);
        }

        if( playSound )
        {
            chestOpenSFX.Play();
        }

    }

    /// <summary>
    /// Clears all three bools and fires Stop, returning the chest to its idle state.
    /// </summary>
    private void CloseChest(int chestIndex)
    {
        chests[chestIndex].chestAnimator.SetBool(OPEN_BOOL, false);
        chests[chestIndex].chestAnimator.SetBool( START_Bool, false );
        chests[chestIndex].chestAnimator.SetBool( WINNER_Bool, false );
        chests[chestIndex].chestAnimator.SetTrigger( STOP_TRIGGER );
    }

    IEnumerator ShowBackButton()
    {
        // The back button appears 2 seconds after the pick, and the tap hint 1.5 seconds after
        // that.
        yield return new WaitForSeconds( 2.0f );
        BackButton.SetActive( true );
        StartCoroutine( ShowTap( 1.5f ) );
    }

    IEnumerator ShowTap( float delay = 1.0f )
    {
        yield return new WaitForSeconds( delay );
        tapFlasher.SetActive( true );
    }

    IEnumerator ShowPickAgainButton()
    {
        pickAgainShown = true;
        Debug.Log( "Pick Again?" );
        yield return new WaitForSeconds( 0.1f );
        // Cancels pending timers such as ShowTap and the delayed chest triggers before the offer
        // appears.
        StopAllCoroutines();
        tapFlasher.SetActive( false );
        offerPickAgain.ShowOffer( true );
    }

    IEnumerator DelayAnimationTrigger( Animator animator, float delay, string triggerName )
    {
        yield return new WaitForSeconds( delay );
        animator.SetTrigger( triggerName );
    }

    IEnumerator DelayAnimationBool( Animator animator, float delay, string boolName )
    {
        yield return new WaitForSeconds( delay );
        animator.SetBool( boolName, true );
    }

    public void BUTTON_ClosePanel()
    {
        // The offer appears only if it has not been shown yet, the pick was below the best value
        // and an ad is ready. For example, winning 20 from (10, 20, 50) qualifies.
        if( !pickAgainShown && starsWon < maxWinValue && AdManager.inst.IsAdAvailable )
        {
            BackButton.SetActive( false );
            StartCoroutine( ShowPickAgainButton() );
        }
        else
        {
            if(uiParticles != null)
            {
                uiParticles.DestroyParticles();
            }


            // Lets the owner react to the close; the panel does not hide itself here.
            if( _onCloseCallback != null )
            {
                _onCloseCallback.Invoke(this);
            }

            StopAllCoroutines();
            tapFlasher.SetActive( false );
        }
    }

    public void BUTTON_PickAgain()
    {
        // When the ad finishes, PickAgainAdComplete deals the next set.
        AdManager.inst.PlayVideoAd( AdTimerType.PickAgain, PickAgainAdComplete );
    }

    void PickAgainAdComplete( bool success )
    {
        PickAgainReset();

    }
}
