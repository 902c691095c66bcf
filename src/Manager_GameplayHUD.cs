/*
 * Runs the game's menu, gameplay, end-screen and store UI by setting bools and playing states on
 * uiAnimator, while inkAnimator drives a separate ink overlay. Many transitions take two steps: a
 * method stores an Action in one of the pending-action fields and sets an animator bool, and an
 * ANIMEVENT_ method raised by the animation later runs that action once and clears it. Replay goes
 * BUTTON_Replay, then ContinueReplay, then ANIMEVENT_TransitionComplete, then SetMainMenu, which
 * either jumps straight into gameplay or reopens the main menu. Store, chest and prize panels are
 * instantiated under OverPanelParent and report back through CALLBACK_ methods that bring the
 * hidden screen back. Other code reaches the component through the lazily found Instance, and
 * Awake removes duplicates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Manager that contains all the UI stuff for the game
/// </summary>
public class HUD_Manager : MonoBehaviour
{


    /// <summary>
    /// Animator bool parameter names that SetAnimatorBool passes to uiAnimator; each must match a
    /// parameter in its controller exactly or the call changes nothing.
    /// </summary>
    private const string animBool_MainMenu = "MainMenu";
    private const string animBool_MainMenuHide = "MainMenuHide";
    private const string animBool_Options = "Options";
    private const string animBool_Gameplay = "Gameplay";
    private const string animBool_Endscreen = "EndScreen";
    private const string animBool_EndscreenHide = "EndScreenHide";
    private const string animBool_EndscreenHideBlack = "EndScreenHideBlack";
    private const string animBool_MapFilled = "MapComplete";
    private const string animBool_TransitionGame = "TransitionPlay";
    private const string animBool_TransitionRestart = "TransitionRestart";
    private const string animBool_Offer = "Offer";


    [Header("Panels")]
    public GameObject PanelStartMenu;
    public GameObject PanelOptions;
    public GameObject PanelLanguages;
    public GameObject PanelGameplay;
    public GameObject PanelGameOver;
    /// <summary>
    /// Parent for the store, chest and prize panels built at runtime; they are attached with
    /// SetParent(parent, false) so they keep the prefab's local layout.
    /// </summary>
    public RectTransform OverPanelParent;
    public ProgressUI mapProgress;
    public GameObject pauseButton;
    public Button buttonStoreMenu;
    public Button buttonTapToStart;
    public Sprite buttonStoreMenuDefaultSprite;

    [Header("Shield")]
    public Text shieldText;


    [Header("Score Displays")]
    public ScoreDisplayGeneric pointsDisplay;
    public ScoreDisplayGeneric starsDisplay;
    public CanvasGroup tryAgainCanvas;

    [Header("Game Over Panel")]
    public LocalizationLabel_Format highScoreText;
    public InfoBarsPanel infoBars;
    public GameObject freeChestPanelPrefab;
    public GameObject UnlockPrizePanelPrefab;
    public GameObject PickChestPrefab;
    public Animator uiAnimator;
    public Animator inkAnimator;
    public AudioSource inkSound;
    public AudioSource gameOverSFX;
    public AudioSource justInkSFX;
    [Header("Juice")]
    public ParticleSystem confetti;
    public ParticleSystem confettiClams;


    [Header("Audio")]
    public CongratsSound[] congratsSounds;
    private AudioSource thisAudio;
    public bool storeSetsRobber;

    [Header("Options")]
    public LocalizationLabel_Format options_Notifications;
    public GameObject BackdropStub;
    /// <summary>
    /// These flags are flipped rather than set, so every open must be matched by exactly one more
    /// call to close.
    /// </summary>
    private bool _isOptionsOpen = false;
    private bool _isLanguagesOpen = false;
    private bool _isPaused = false;
    /// <summary>
    /// Actions to fire once animatons complete
    /// </summary>
    private Action _onEndScreenHidden;
    /// <summary>
    /// Each field holds one pending action; assigning a new one replaces any action still waiting
    /// for its animation event.
    /// </summary>
    private Action _onEndScreenHiddenToBlack;
    private Action _onMainMenuHidden;
    /// <summary>
    /// True when the store was opened from the end screen and false when it was opened from the
    /// main menu.
    /// </summary>
    public bool storeFromGameOver;

    static HUD_Manager _inst = null;
    /// <summary>
    /// Returns the cached _inst, or searches the scene with FindObjectOfType the first time it is
    /// used; it returns null if no HUD_Manager exists.
    /// </summary>
    public static HUD_Manager Instance
    {
        get
        {
            if (_inst == null)
            {
                _inst = FindObjectOfType<HUD_Manager>();
            }
            return _inst;
        }
    }
    /// <summary>
    /// Hashes of state names for Animator.Play, computed once per instance; each must match a state
    /// name in the controller exactly, spelling included.
    /// </summary>
    protected int state_TransitionIn = Animator.StringToHash("TransitionIn");
    protected int state_MainMenu = Animator.StringToHash("MainMenu_Open");
    protected int state_MainMenuUnhide = Animator.StringToHash("MainMeniu_UnHide");
    protected int state_SkipMainMenu = Animator.StringToHash("Gameplay_Open");
    protected int state_QuickIn = Animator.StringToHash("QuickIn");
    protected int state_Highscore = Animator.StringToHash("ShowHighScore");
    protected int state_Normalscore = Animator.StringToHash("ShowScore");
    protected int state_EndScreenFinish = Animator.StringToHash("EndScreen_Open");
    protected int state_showInk = Animator.StringToHash("ShowInk");
    protected int state_showInkFade = Animator.StringToHash("ShowInkFade");
    protected int state_showInkJustFade = Animator.StringToHash("Fade");
    protected int state_hideInk = Animator.StringToHash("HideInk");
    protected int state_resetInk = Animator.StringToHash("ReadyInk");

    /// <summary>
    /// Flips the saved notification flag; turning it on also marks notificationsAsked, which
    /// nothing here ever clears, then the label is refreshed.
    /// </summary>
    public void BUTTON_ToggleNotifications()
    {
        SaveData.Instance.notificationsActive = !SaveData.Instance.notificationsActive;
        if (SaveData.Instance.notificationsActive && !SaveData.Instance.notificationsAsked)
        {
            SaveData.Instance.notificationsAsked = true;
        }
        SetNotificationLabel();
    }

    void SetNotificationLabel()
    {
        // Writes raw ON/OFF text rather than a localization key.
        options_Notifications.PopulateRawText(SaveData.Instance.notificationsActive ? "ON" : "OFF");
    }

    #region Sounds
    /// <summary>
    /// Linear search that returns the first entry of the matching type, so later duplicates are
    /// ignored; returns null when no entry matches.
    /// </summary>
    public AudioClip GetCongratsSound(CongratsType cType)
    {
        for (int i = 0; i < congratsSounds.Length; i++)
        {
            if (congratsSounds[i].cType == cType)
            {
                return congratsSounds[i].sfxClip;
            }
        }
        return null;
    }

    /// <summary>
    /// Does nothing when no clip is configured for the type.
    /// </summary>
    public void PlayCongratsClip(CongratsType cType, AudioSource source)
    {
        AudioClip clip = GetCongratsSound(cType);
        if (clip != null)
        {
            source.PlayOneShot(clip);
        }
    }
    #endregion

    #region Paticle Effect

    /// <summary>
    /// Uses confettiDelay and the normal confetti system; the sound goes through thisAudio, which
    /// is only assigned in Start.
    /// </summary>
    public void DoConfetti(CongratsType cType)
    {
        StartCoroutine(DoConfetti(confettiDelay, false, cType));
    }

    /// <summary>
    /// WaitForSeconds runs on scaled time, so with Time.timeScale at zero the burst and its sound
    /// wait until time runs again.
    /// </summary>
    IEnumerator DoConfetti(float delayInSeconds, bool isClams, CongratsType cType)
    {
        yield return new WaitForSeconds(delayInSeconds);
        //THEN play!
        if (isClams)
        {
            confettiClams.Play();
        }
        else
        {
            confetti.Play();
        }
        PlayCongratsClip(cType, thisAudio);
    }

    /// <summary>
    /// Seconds between the request and the burst, editable in the inspector.
    /// </summary>
    public float confettiDelay = 0.2f;
    public void DoConfetti_Clams()
    {
        StartCoroutine(DoConfetti(confettiClamsDelay, true, CongratsType.ClamFall));
    }

    public float confettiClamsDelay = 0.2f;

    #endregion

    #region main
    /// <summary>
    /// Keeps the first instance and destroys the whole GameObject of any later one; if Instance
    /// already found this object through FindObjectOfType, _inst equals this and it is kept.
    /// </summary>
    void Awake()
    {
        if ((_inst != null) && (_inst != this))
        {
            Debug.LogError("?Mutliple hud managers in scene");
            Destroy(this.gameObject);
        }
        else
        {
            _inst = this;
        }
    }
    #endregion
    #region start
    /// <summary>
    /// Hides the pause button and the score bar until play begins, and caches the AudioSource on
    /// this GameObject for congrats sounds.
    /// </summary>
    void Start()
    {
        pauseButton.SetActive(false);
        ScoreDisplayBarWrapper.SetHudState(ScoreDisplayState.Hidden, ScoreDisplayState.Total, -1, -1, -1, -1);
        thisAudio = GetComponent<AudioSource>();

    }
    #endregion

    /// <summary>
    /// Called on Restart and Awake
    /// </summary>
    public void SetMainMenu(bool skipMenu)
    {
        // Hides the share panel when there is one, then clears every animator parameter so bools
        // from the last run do not carry over.
        if (UISharePanel.inst != null)
        {
            UISharePanel.inst.Show(false);
        }
        uiAnimator.ResetParameters();
        PointsRecorder.Instance.Reset(true);

        // Layer -1 lets the Animator find the named state on whichever layer holds it, while the
        // transition state plays on layer 1 from its start.
        if (skipMenu)
        {
            UILogoFader.inst.ShowFader();
            // hide menu immediatly
            uiAnimator.Play(state_SkipMainMenu, -1, 0f);
            uiAnimator.Play(state_TransitionIn, 1, 0f);
            SetAnimatorBool(animBool_MainMenu, false);
            SetAnimatorBool(animBool_TransitionGame, false);
            // Clears the flag so the next replay shows the menu unless BUTTON_Replay sets it
            // again.
            GameManager.inst.skipMenuThisRun = false;
            // do burial
            if (SaveData.Instance.LogCharacterPlay())
            {
                MusicManager.Instance.musicSource.Stop();
                MusicManager.Instance.musicSource.Play();
            }
            // Both branches restart and clear the level as coroutines on this component, so they
            // stop if this GameObject is disabled or destroyed.
            StartCoroutine(LevelManager.Instance.RestartPlay());
            StartCoroutine(LevelManager.Instance.ClearLevel());
            // play music
            MusicManager.SetCurrentState(MusicManager.audioState.Gameplay);
        }
        else
        {
            // Menu path: reopens the main menu, resets the sections and re-enables deleteOnPlay
            // when it is set.
            uiAnimator.Play(state_MainMenu, -1, 0f);
            uiAnimator.Play(state_TransitionIn, 1, 0f);
            Sections_StageManager.inst.ResetSections();
            if (LevelManager.Instance.deleteOnPlay != null)
            {
                LevelManager.Instance.deleteOnPlay.SetActive(true);
            }
            ScoreDisplayBarWrapper.SetHudState(ScoreDisplayState.Hidden, ScoreDisplayState.Total, -1, -1, -1, -1);

            StartCoroutine(LevelManager.Instance.RestartPlay());
            StartCoroutine(LevelManager.Instance.ClearLevel());
            // play music
            MusicManager.SetCurrentState(MusicManager.audioState.Menu);
        }

    }

    /// <summary>
    /// Returns to the menu with the unhide state, without restarting or clearing the level and
    /// without resetting sections.
    /// </summary>
    public void StraightToMenu()
    {
        if (UISharePanel.inst != null)
        {
            UISharePanel.inst.Show(false);
        }
        // do restart animations
        uiAnimator.ResetParameters();

        ScoreDisplayBarWrapper.SetHudState(ScoreDisplayState.Hidden, ScoreDisplayState.Total, -1, -1, -1, -1);
        if (LevelManager.Instance.deleteOnPlay != null)
        {
            LevelManager.Instance.deleteOnPlay.SetActive(true);
        }

        PointsRecorder.Instance.Reset(true);

        uiAnimator.Play(state_TransitionIn, 1, 0f);
        uiAnimator.Play(state_MainMenuUnhide, -1, 0f);
        // play music
        MusicManager.SetCurrentState(MusicManager.audioState.Menu);
    }

    public void ANIMEVENT_ResetForReplay()
    {
    }

    /// <summary>
    /// When showing a canvas that is inactive, alpha is set to 0 first so the half-second fade
    /// starts from invisible; hiding only fades to 0 and leaves the object active.
    /// </summary>
    public void ShowTryAgain(bool state)
    {
        if (state == true && !tryAgainCanvas.gameObject.activeSelf)
        {
            tryAgainCanvas.alpha = 0;
            tryAgainCanvas.gameObject.SetActive(true);
        }
        // Time-scale independent, so the fade also runs while the game is paused.
        tryAgainCanvas.alphaTo(0.5f, state ? 1f : 0, GoUpdateType.TimeScaleIndependentUpdate);
    }

    /// <summary>
    /// Animation event hooks that forward to the map progress display.
    /// </summary>
    public void ANIMEVENT_SetupMapProgress()
    {
        mapProgress.Setup();
    }

    public void ANIMEVENT_StartMapProgress()
    {
        mapProgress.StartProgress();
    }

    #region HUD STUFF
    /// <summary>
    /// Called on Start of fail animation
    /// </summary>
    public void ANIMEVENT_HideInk()
    {
        PlayInkSequence(false);
    }
    public void ANIMEVENT_SetHudWrapper_EndScreen()
    {
        ScoreDisplayBarWrapper.SetHudState(ScoreDisplayState.Gameplay, ScoreDisplayState.Total, -1, -1, -1, -1);
    }
    /// <summary>
    /// Each handler runs its stored action and then clears the field, so an action fires at most
    /// once per assignment.
    /// </summary>
    public void ANIMEVENT_EndScreen_BecameHidden()
    {
        if (_onEndScreenHidden != null)
        {
            _onEndScreenHidden();
            _onEndScreenHidden = null;
        }
    }
    public void ANIMEVENT_EndScreen_TransitonToBlack()
    {
        if (_onEndScreenHiddenToBlack != null)
        {
            _onEndScreenHiddenToBlack();
            _onEndScreenHiddenToBlack = null;
        }
    }
    public void ANIMEVENT_MainMenu_BecameHidden()
    {
        if (_onMainMenuHidden != null)
        {
            _onMainMenuHidden();
            _onMainMenuHidden = null;
        }
    }

    /// <summary>
    /// Plays the normal confetti with the high score sound after confettiDelay.
    /// </summary>
    public void ANIMEVENT_DoConfetti()
    {
        DoConfetti(CongratsType.HighScore);
    }
    #endregion
    #region OPTIONS
    ///<summary>
    /// Flips the state of the options panel
    ///</summary>
    public void BUTTON_Options()
    {
        // Opening switches to chill menu music and points the back button at Settings; closing
        // restores menu music, marks the save dirty so a notification change is written, and
        // points the back button at the main menu.
        _isOptionsOpen = !_isOptionsOpen;
        if (_isOptionsOpen)
        {
            SetNotificationLabel();
            MusicManager.SetCurrentState(MusicManager.audioState.Menu_Chill);
            BackButtonHandler.Instance.State = GameState.Settings;
        }
        else
        {
            MusicManager.SetCurrentState(MusicManager.audioState.Menu);
            SaveData.Instance.SetDirty();
            BackButtonHandler.Instance.State = GameState.MainMenu;
        }
        SetAnimatorBool(animBool_Options, _isOptionsOpen);
    }

    public void BUTTON_RateUs()
    {
        GameManager.inst.DoRateUs();
    }

    public void BUTTON_Options_RestorePurchase()
    {
        // Ignores the press unless the options panel is marked open.
        if (_isOptionsOpen)
        {
            Purchaser.inst.RestorePurchases();
        }
    }

    ///<summary>
    /// Flips the state of the language panel
    ///</summary>
    public void BUTTON_Languages()
    {
        // The languages panel is toggled by SetActive, not through the animator.
        _isLanguagesOpen = !_isLanguagesOpen;
        PanelLanguages.SetActive(_isLanguagesOpen);
    }

    #endregion

    #region MAINMENU

    public void BUTTON_OpenLeaderboard()
    {
        // When the user is not signed in this only starts authentication, so the leaderboard needs
        // another press afterwards.
        if (UnityEngine.Social.localUser.authenticated)
        {
            GameManager.inst.OpenLeaderboards();
        }
        else
        {
            GameManager.inst.Authenticate();
        }
    }
    /// <summary>
    /// Play button on title screen pressed
    /// </summary>
    private float lastClickPlay = 0;
    public void BUTTON_Play()
    {
        if (lastClickPlay < Time.time)
        {

            lastClickPlay = Time.time + 1;
            BeginPlay();
        }
    }

    /// <summary>
    /// Clears all animator parameters, then requests the transition into the game with the menu
    /// bool off.
    /// </summary>
    public void BeginPlay()
    {
        MusicManager.PlayButtonSound(MusicManager.ButtonTypes.StartGame);
        // setgame ready
        uiAnimator.ResetParameters();
        SetAnimatorBool(animBool_MainMenu, false);
        SetAnimatorBool(animBool_TransitionGame, true);
        // Called for its side effect; the result is not used on this path.
        if (SaveData.Instance.LogCharacterPlay())
        {
        }
    }

    /// <summary>
    /// Leaves the menu and spawns the character directly, without BeginPlay's sound or transition.
    /// </summary>
    public void SkipStartMenu()
    {

        SetAnimatorBool(animBool_MainMenu, false);
        LevelManager.Instance.MakeCharacter();

    }

    public void EVENT_TtutorialOver()
    {

    }

    /// <summary>
    /// Restart button on game over pressed
    /// </summary>
    public void BUTTON_Replay(bool skipMenu)
    {
        // The flag is read later by ANIMEVENT_TransitionComplete through SetMainMenu, which also
        // clears it on the skip path.
        GameManager.inst.skipMenuThisRun = skipMenu;
        if (!skipMenu)
        {
            BackButtonHandler.Instance.State = GameState.MainMenu;
        }
        // Saves before the reset so progress from the finished run is kept.
        SaveData.Instance.AutoSave();
        ContinueReplay();
    }

    void ContinueReplay()
    {
        // Runs the transition-complete handler directly instead of waiting for an animation event.
        ANIMEVENT_TransitionComplete();
        DebugHelper.SectionRecording_Reset();

    }

    /// <summary>
    /// Called after screen transition to restet various things that would have pooped iun the players face
    /// </summary>
    public void ANIMEVENT_TransitionComplete()
    {
        // Resets points with false, then SetMainMenu resets them again with true, so both kinds of
        // reset happen on every replay.
        PointsRecorder.Instance.Reset(false);
        SetMainMenu(GameManager.inst.skipMenuThisRun);
    }


    /// <summary>
    /// Switches the score bar to its in-game mode, removes menu-only objects and spawns the player
    /// character.
    /// </summary>
    public void ANIMEVENT_TransitionToGame()
    {
        ScoreDisplayBarWrapper.SetHudState(ScoreDisplayState.Gameplay, ScoreDisplayState.TotalGame, -1, -1, -1, -1);

        // move stuff out of the way
        LevelManager.Instance.DeleteExtraObjects();
        LevelManager.Instance.MakeCharacter();
    }

    #endregion
    #region STORE


    public void BUTTON_StoreMainMenu()
    {
        // The store is built only once ANIMEVENT_MainMenu_BecameHidden runs the stored action
        // after the hide animation.
        UpdateSceneForPlayer.Instance.setAllCoralsVisible(false);
        storeFromGameOver = false;
        _onMainMenuHidden = () => { CharacterStore.MakeStore(OverPanelParent, CALLBACK_StoreClosedMainMenu, CALLBACK_ViewedCharacter); };
        SetAnimatorBool(animBool_MainMenuHide, true);
    }

    public void SetAnimatorBool(string name, bool value)
    {
        uiAnimator.SetBool(name, value);
    }

    /// <summary>
    /// Unlike the main menu path, the store is built at once while the end screen hide animation
    /// plays.
    /// </summary>
    public void BUTTON_StoreEndScreen()
    {
        if (UISharePanel.inst != null)
        {
            UISharePanel.inst.Show(false);
        }
        storeFromGameOver = true;
        SetAnimatorBool(animBool_EndscreenHide, true);
        CharacterStore.MakeStore(OverPanelParent, CALLBACK_StoreClosedGameOver, CALLBACK_ViewedCharacter);
    }
    public void BUTTON_StoreEndScreen_FromOffer()
    {
        StartCoroutine(StoreEndscreenDelay());
    }

    /// <summary>
    /// Waits 0.75 s of scaled time for the hide, forces the end screen open state, builds the
    /// store, then clears the offer bool 0.1 s later.
    /// </summary>
    IEnumerator StoreEndscreenDelay()
    {
        if (UISharePanel.inst != null)
        {
            UISharePanel.inst.Show(false);
        }
        storeFromGameOver = true;
        SetAnimatorBool(animBool_EndscreenHide, true);
        yield return new WaitForSeconds(0.75f);
        uiAnimator.Play(state_EndScreenFinish);
        CharacterStore.MakeStore(OverPanelParent, CALLBACK_StoreClosedGameOver, CALLBACK_ViewedCharacter);

        yield return new WaitForSeconds(0.1f);
        SetAnimatorBool(animBool_Offer, false);
    }

    // Unhide?
    public void BUTTON_RestoreEndScreen()
    {
        SetAnimatorBool(animBool_EndscreenHide, false);
        MusicManager.SetCurrentState(MusicManager.audioState.EndScreen);
        ScoreDisplayBarWrapper.SetHudState(ScoreDisplayState.Gameplay, ScoreDisplayState.TotalGame, -1, -1, -1, -1);

        if (UISharePanel.inst != null)
        {
            UISharePanel.inst.Show(true);
        }
    }
    #endregion
    #region Button Callbacks

    /// <summary>
    /// Call Ad timer to play an ad now
    /// </summary>
    public void BUTTON_WatchAd(Action<bool> callback = null)
    {
        if (callback == null)
        {
            callback = CALLBACK_AdCompleted;
        }
        AdManager.inst.PlayVideoAd(AdTimerType.GetClams, callback);
    }

    /// <summary>
    /// Same as BUTTON_WatchAd but requests the Continue ad type.
    /// </summary>
    public void BUTTON_WatchAd_SaveLife(Action<bool> callback = null)
    {
        if (callback == null)
        {
            callback = CALLBACK_AdCompleted;
        }
        AdManager.inst.PlayVideoAd(AdTimerType.Continue, callback);
    }

    /// <summary>
    /// Store close handlers undo the hide bool they came from and reset the world view by passing
    /// null.
    /// </summary>
    void CALLBACK_StoreClosedMainMenu()
    {
        SetAnimatorBool(animBool_MainMenuHide, false);
        UpdateSceneForPlayer.SetWorldToCharacter(null);
    }

    void CALLBACK_StoreClosedGameOver()
    {
        SetAnimatorBool(animBool_EndscreenHide, false);
        UpdateSceneForPlayer.SetWorldToCharacter(null);
    }

    /// <summary>
    /// Shows the world styled for the character being browsed in the store or prize machine.
    /// </summary>
    void CALLBACK_ViewedCharacter(CharacterAsset asset)
    {
        UpdateSceneForPlayer.SetWorldToCharacter(asset);
    }

    void CALLBACK_GachaClosed()
    {
        SetAnimatorBool(animBool_EndscreenHide, false);
        UpdateSceneForPlayer.SetWorldToCharacter(null);
    }

    /// <summary>
    /// The pick-chest screen is destroyed when the black transition event fires; when map progress
    /// must run again it is also destroyed right away, the offer bool is set and progress is
    /// recalculated once the map is active.
    /// </summary>
    void CALLBACK_PickChestClosed(LevelGoalChestManager screen)
    {
        _onEndScreenHiddenToBlack = () =>
        {
            Destroy(screen.gameObject);
        };
        if (mapProgress.needsToRunAgain)
        {
            StartCoroutine(WaitAndRecalcProgress());
            SetAnimatorBool(animBool_Offer, true);
            SetAnimatorBool(animBool_EndscreenHideBlack, false);
            Destroy(screen.gameObject);
        }
        else
        {
            SetAnimatorBool(animBool_EndscreenHideBlack, false);
        }
    }

    /// <summary>
    /// Opens the social page in the external browser or app.
    /// </summary>
    public void BUTTON_OpenTwitter()
    {
        Application.OpenURL("https://twitter.com/example_studio");
    }

    /// <summary>
    /// Each sound method skips an unassigned AudioSource.
    /// </summary>
    public void PlayInkSound()
    {
        if (inkSound != null)
        {
            inkSound.Play();
        }
    }

    public void PlayDeathSound()
    {
        if (gameOverSFX != null)
        {
            gameOverSFX.Play();
        }
    }

    public void PlayJustInkSound()
    {
        if (justInkSFX != null)
        {
            justInkSFX.Play();
        }
    }

    /// <summary>
    /// Show and hide restart their state from the beginning even when it is already playing.
    /// </summary>
    public void PlayInkSequence(bool show)
    {
        if (show)
        {
            inkAnimator.Play(state_showInk, -1, 0f);
        }
        else
        {
            inkAnimator.Play(state_hideInk, -1, 0f);
        }
    }

    public void PlayInkSequenceFade()
    {
        inkAnimator.Play(state_showInkFade, -1, 0f);
    }

    public void PlayInkSequenceJustFade()
    {
        inkAnimator.Play(state_showInkJustFade, -1, 0f);
    }

    public void ResetInk()
    {
        // Played without a start time, unlike the other ink methods.
        inkAnimator.Play(state_resetInk);
    }
    /// <summary>
    /// Waits for the map object to be active in the hierarchy three times, with two-frame gaps
    /// between checks, before DoOnEnable; it keeps waiting for as long as the object stays
    /// inactive.
    /// </summary>
    IEnumerator WaitAndRecalcProgress()
    {
        float t = 0;
        while (!mapProgress.gameObject.activeSelf || !mapProgress.gameObject.activeInHierarchy)
        {
            t += Time.deltaTime;
            yield return null;
        }

        yield return null;
        yield return null;

        while (!mapProgress.gameObject.activeSelf || !mapProgress.gameObject.activeInHierarchy)
        {
            t += Time.deltaTime;
            yield return null;
        }

        yield return null;
        yield return null;

        while (!mapProgress.gameObject.activeSelf || !mapProgress.gameObject.activeInHierarchy)
        {
            t += Time.deltaTime;
            yield return null;
        }

        mapProgress.DoOnEnable();
    }

    /// <summary>
    /// The free chest screen is destroyed when the black transition event fires after the black
    /// cover is lifted.
    /// </summary>
    void CALLBACK_FreeChestClosed(FreeChestManager freeChestScreen)
    {
        _onEndScreenHiddenToBlack = () =>
        {
            Destroy(freeChestScreen.gameObject);
        };
        SetAnimatorBool(animBool_EndscreenHideBlack, false);
    }

    /// <summary>
    /// Yields every frame until a free chest is available, then finishes.
    /// </summary>
    IEnumerator setNextFreeChestText()
    {
        while (!FreeChestManager.FreeChestAvailable())
        {
            yield return null;
        }
    }

    /// <summary>
    /// A null action logs an error and does nothing; a null object logs an error and runs the
    /// action at once; otherwise the action waits until the object is active in the hierarchy.
    /// </summary>
    void DoOnGameobjectActive(GameObject gObject, Action doThis)
    {
        if (doThis == null)
        {
            Debug.LogError("No action provided, doing nothing");
            return;
        }
        if (gObject == null)
        {
            Debug.LogError("Given gameobject was null, doing return action now");
            if (doThis != null)
            {
                doThis();
            }
            return;
        }
        StartCoroutine(DoOnceGameobjectActive(gObject, doThis));
    }

    IEnumerator DoOnceGameobjectActive(GameObject gObject, Action doThis)
    {
        while (!gObject.activeInHierarchy)
        {
            yield return null;
        }
        doThis();
    }


    /// <summary>
    /// Unfinished ads give nothing; a finished ad adds GameManager's watchAdRewards stars and
    /// writes them to save data.
    /// </summary>
    void CALLBACK_AdCompleted(bool finishedAd)
    {
        if (!finishedAd)
        {
            return;
        }
        // give the player some stars
        int amount = GameManager.inst.watchAdRewards;
        PointsRecorder.Instance.AddStar(amount);
        PointsRecorder.Instance.UpdateSaveData();
    }

    public void BUTTON_Pause()
    {
        Debug.Log("BUTTON_Pause");
        // Pausing hides the gameplay panel and pause button and shows the pause screen; unpausing
        // only brings the panel and button back.
        _isPaused = !_isPaused;

        PanelGameplay.SetActive(!_isPaused);
        pauseButton.SetActive(!_isPaused);
        if (_isPaused)
        {
            UIPauseScreen.inst.Show(true);
        }
    }

    public void ShowEndScreen(bool fast = false)
    {
        // Leaves pause first so the end screen never opens over a paused HUD.
        if (_isPaused)
        {
            BUTTON_Pause();
            Debug.LogError("[HUD] End Screen Caklled while paused?! why did this happen");
        }
        SaveData.Instance.gamesPlayedSession++;
        SaveData.Instance.gamesPlayed++;
        // Keeps the larger value, so with highestLevel 5 and 3 stages reached it stays 5.
        SaveData.Instance.highestLevelSession = Mathf.Max(SaveData.Instance.highestLevelSession, Sections_SpawnerBase.Instance.StagesReached());
        SaveData.Instance.highestLevel = Mathf.Max(SaveData.Instance.highestLevel, Sections_SpawnerBase.Instance.StagesReached());
        StartCoroutine(ShowEndScreen_Now(fast));
    }

    /// <summary>
    /// Waits 0.2 s when fast and 0.4 s otherwise before hiding the backdrop and choosing the score
    /// state.
    /// </summary>
    IEnumerator ShowEndScreen_Now(bool fast)
    {
        SetAnimatorBool(animBool_Endscreen, true);
        yield return new WaitForSeconds(0.2f);
        if (!fast)
        {
            yield return new WaitForSeconds(0.2f);
        }
        Instance.BackdropStub.SetActive(false);


        // A new high score uses the new-record label and state; otherwise the old score is filled
        // into the label.
        if (PointsRecorder.Instance.NewHighScore)
        {
            highScoreText.PopulateText("highscore_lable_new");
            uiAnimator.Play(state_Highscore);
        }
        else
        {
            uiAnimator.Play(state_Normalscore);
            highScoreText.PopulateText("highscore_lable_old",
                new string[] { PointsRecorder.Instance.HighScore.ToString() });
        }

        if (fast)
        {
            PlayInkSequenceJustFade();
        }

    }

    public void BUTTON_FreeChest()
    {
        // spawn an instance of the free chest manager
        _onEndScreenHiddenToBlack = () =>
        {
            SetAnimatorBool(animBool_TransitionRestart, false);
            var fChest = Instantiate(freeChestPanelPrefab).GetComponent<RectTransform>();
            fChest.SetParent(OverPanelParent, false);
            fChest.GetComponent<FreeChestManager>().CloseCallback(CALLBACK_FreeChestClosed);
        };
        SetAnimatorBool(animBool_EndscreenHideBlack, true);

    }
    /// <summary>
    /// Same as BUTTON_FreeChest, but the caller's callback receives the close, and the restart bool
    /// is left unchanged.
    /// </summary>
    public void BUTTON_FreeChestFromOffer(Action<int> callback)
    {
        _onEndScreenHiddenToBlack = () =>
        {
            var fChest = Instantiate(freeChestPanelPrefab).GetComponent<RectTransform>();
            fChest.SetParent(OverPanelParent, false);
            fChest.GetComponent<FreeChestManager>().CloseCallback(callback);
        };
        SetAnimatorBool(animBool_EndscreenHideBlack, true);
    }


    public void BUTTON_UnlockPrize()
    {
        Debug.Log("Unlock Prize");
        // hide character
        UpdateSceneForPlayer.Instance.setAllCoralsVisible(false);
        StartCoroutine(LevelManager.Instance.ClearLevel());
        // Unlike the chest panels, the prize machine waits for the normal end screen hide event,
        // not the black one.
        _onEndScreenHidden = () =>
        {
            var gachaMachine = Instantiate(UnlockPrizePanelPrefab).GetComponent<RectTransform>();
            gachaMachine.SetParent(OverPanelParent, false);
            gachaMachine.GetComponent<GachaMachine>().CloseCallback(CALLBACK_GachaClosed, CALLBACK_ViewedCharacter);
        };

        SetAnimatorBool(animBool_EndscreenHide, true);
    }

    public void ShowPickChestPanel()
    {


        // The chest picker is built once the end screen has gone to black.
        _onEndScreenHiddenToBlack = () =>
        {
            var pickChest = Instantiate(PickChestPrefab).GetComponent<RectTransform>();
            pickChest.SetParent(OverPanelParent, false);
            pickChest.GetComponent<LevelGoalChestManager>().CloseCallback(CALLBACK_PickChestClosed);
        };
        SetAnimatorBool(animBool_EndscreenHideBlack, true);
    }

    #endregion Button Callbacks

    /// <summary>
    /// Marks the map as filled and shows the offer; OfferComplete later clears the offer bool.
    /// </summary>
    public void ProgressUIMapFillComplete()
    {
        SetAnimatorBool(animBool_MapFilled, true);
        // set the back to nromal state
        SetAnimatorBool(animBool_Offer, true);
        OfferPanels.inst.ShowOffer();

    }



    /// <summary>
    /// Closes the offer, forces the end screen open state, clears the offer flag and points the
    /// back button at the game over screen.
    /// </summary>
    public void OfferComplete()
    {
        SetAnimatorBool(animBool_Offer, false);
        // restore gameplay objects
        uiAnimator.Play(state_EndScreenFinish);

        OfferPanels.inst.hasOffer = false;

        BackButtonHandler.Instance.State = GameState.GameOver;
    }

    /// <summary>
    /// The shield is active before the ad starts, and play resumes after the ad whether or not it
    /// finished, subject to BUTTON_Play's one-second guard.
    /// </summary>
    public void BUTTON_ActivateShield()
    {
        // trigger the shield!
        ShieldManager.Instance.ActivateShield();
        // start playing the ad right away though
        AdManager.inst.PlayVideoAd(AdTimerType.ActivateShield, CALLBACK_ShieldAfterAd);
    }

    void CALLBACK_ShieldAfterAd(bool finishedAd)
    {
        // resume play as we are alrreaddy inside the shield
        BUTTON_Play();
    }

}

/// <summary>
/// Pairs a clip with a congrats type; Serializable so the congratsSounds array can be edited in the
/// inspector.
/// </summary>
[Serializable]
public class CongratsSound
{
    public AudioClip sfxClip;
    public CongratsType cType = CongratsType.HighScore;
}
