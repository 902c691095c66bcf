/*
 * Drives a play session from the menu to game over. StartGame spawns an uncontrolled player and
 * hands it to the tutorial, whose callback StartPlay starts scrolling, spawning and timing. Die
 * then picks a free retry through KeepPlayerAlive, a continue offer through SavePlayer_Part1 whose
 * answer returns to OnSavedPlayerResult, or game over through DeathSequence and
 * ClearLevelWithDelay. The flags hasUsedContinue, hasCancelledContinue and usingContinue carry the
 * outcome between these coroutines, and the static events broadcast changes to points, stars and
 * the character.
 */
using UnityEngine;
using UnityEngine.Events;

using System.Collections;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour
{
    public LayerMask coralLayerMask = ~0;
	
    static LevelManager m_Instace = null;
    /// <summary>
    /// Found lazily with FindObjectOfType and cached; if no LevelManager exists it returns null,
    /// logging an error only while playing.
    /// </summary>
    public static LevelManager Instance
    {
        get
        {
            if (m_Instace == null)
            {
                m_Instace = FindObjectOfType<LevelManager>();
                if (m_Instace == null && Application.isPlaying)
                {
                    Debug.LogError("ERROR: No Level Manager in scene!");
                }
            }

            return m_Instace;
        }
    }

    [Header("Player")]
    public GameObject player_Prefab;
    public Transform player_SpawnPoint;
    public Transform player_StartPoint;
    /// <summary>
    /// Set anew by each StartGame; destroyed by RestartPlay, by the cancelled-continue path of Die,
    /// or at the end of a real DeathSequence.
    /// </summary>
    PlayerController player;

    public Sections_StageManager sectionManager;

    public EnemyPoint crabzy;

	[HideInInspector]
	public UnityEngine.Events.UnityEvent playerDied = new UnityEngine.Events.UnityEvent();
    [HideInInspector]
    public UnityEngine.Events.UnityEvent resetLevel = new UnityEngine.Events.UnityEvent();

    /// <summary>
    /// Everything listed is destroyed and the list emptied during retry, continue and game-over
    /// cleanup; the add and remove helpers keep entries unique.
    /// </summary>
    public List<GameObject> itemsToDestroyOnContinue = new List<GameObject>();

    /// <summary>
    /// Set once the continue panel has been answered, which makes CanSavePlayer refuse a second
    /// offer; cleared at the end of Die. hasCancelledContinue marks a declined offer so the next
    /// Die goes straight to game over.
    /// </summary>
    public bool hasUsedContinue = false;
    public bool hasCancelledContinue = false;
    public bool wasContinue = false;
    public bool didKeepAlive = false;

    public StarSpawn starSpawner;
    public HUD_Manager HUD;
    public ParticleSystem startBubbles;

    public Tutorial tutorialObject;

    /// <summary>
    /// SavePlayer_Part1 and DeathSequence ease Time.timeScale down to slowmoTimescale over
    /// slowmoStartDelay real seconds, then hold it for about slowmoDuration real seconds.
    /// </summary>
    [Header("Game Over Timescale")]
    public bool slowmoFade = true;
    [Range(0.0f, 4.0f)]
    public float slowmoStartDelay = 1.0f;
    [Range(0.0f, 4.0f)]
    public float slowmoDuration = 1.0f;
    [Range(0.0f, 1.0f)]
    public float slowmoTimescale = 0.3f;

    [Header("Extra coral in start menu")]
    public GameObject deleteOnPlay;

    /// <summary>
    /// Handlers receive the current SaveData totals; the Fire methods check for null because an
    /// event with no subscribers is null.
    /// </summary>
    public static event System.Action<int> onStarsChanged;
    public static event System.Action<int> onPointsChanged;
	[HideInInspector]
	public static UnityEvent onCharacterChanged = new UnityEvent(); 
		

    /// <summary>
    /// Spawns the prefab, lets the selected character asset set it up, and returns its
    /// PlayerController, which is null if the prefab has none.
    /// </summary>
    private PlayerController MakePlayerGameObject(Vector3 position)
    {
        CharacterAsset asset = CharacterManager.CurrentCharacter();

        GameObject pgo = Instantiate(player_Prefab, position, Quaternion.identity);
        asset.SetupPlayerObject(pgo, false);

        PlayerController pc = pgo.GetComponent<PlayerController>();


        return pc;
    }

    public static void FirePointsChanged()
    {
		if (onPointsChanged != null)
        {
            onPointsChanged(SaveData.Instance.TotalPoints);
        }
    }

    public static void FireStarsChanged()
    {
		if (onStarsChanged != null)
        {
            onStarsChanged(SaveData.Instance.TotalStars);
        }
    }

    public static void FireCharacterChanged()
	{
		if (LevelManager.onCharacterChanged != null) 
		{
			LevelManager.onCharacterChanged.Invoke ();
		}

	}

    void Start()
    {
        // CheckForOldDevice returns false, so the target is 60 fps.
        Application.targetFrameRate = CheckForOldDevice() ? 30 : 60;

        MusicManager.SetCurrentState(MusicManager.audioState.Menu);

        hasUsedContinue = false;
        hasCancelledContinue = false;

        gameDuration = 0.0f;
        gameDurationSaveLife = 0.0f;

        if (deleteOnPlay != null)
        {
            deleteOnPlay.SetActive(true);
        }
    }

    public void DeleteExtraObjects()
    {
        if (deleteOnPlay != null)
        {
            deleteOnPlay.SetActive(false);
        }
    }

    public void AddToDestroyOnContinue(GameObject g)
    {
        if (!itemsToDestroyOnContinue.Contains(g))
        {
            itemsToDestroyOnContinue.Add(g);
        }
    }

    public void RemoveToDestroyOnContinue(GameObject g)
    {
        if (itemsToDestroyOnContinue.Contains(g))
        {
            itemsToDestroyOnContinue.Remove(g);
        }
    }

    public void MakeCharacter()
    {
        BackButtonHandler.Instance.State = GameState.None;

        Debug.Log("MakePlayer");
        StartCoroutine(StartGame());

        DeleteExtraObjects();
    }

    /// <summary>
    /// Set by SavePlayer_Part2 and consumed by the next StartPlay, which then does not call
    /// ScrollManager.Start for the continued run.
    /// </summary>
    bool usingContinue = false;
    IEnumerator StartGame()
    {
        ParticleSystem.EmissionModule emit = startBubbles.emission;
        emit.enabled = false;

        HUD_Manager.Instance.ResetInk();
        HUD_Manager.Instance.pauseButton.SetActive(false);

        tutorialObject.gameObject.SetActive(true);
        player = MakePlayerGameObject(player_SpawnPoint.position);
        player.SetIsControlled(false);


        isSpecialOverrideActive = SaveData.Instance.UseSpecialOverrideCount();
        if (OfferPanels.inst != null)
        {
            OfferPanels.inst.mapGoalReached = false;
        }

        player.SetupIdleScreenshot();

        // DoTutorial is called only once the tutorial object is active in the hierarchy, which
        // also needs its parents active; StartPlay is passed in as the completion callback.
        while (!tutorialObject.gameObject.activeInHierarchy)
        {
            yield return null;
        }

        tutorialObject.DoTutorial(
            StartPlay,
            0.0f,
            player.transform,
            player_SpawnPoint.position,
            player_StartPoint.position
        );
    }

    void StartPlay()
    {
        HUD.EVENT_TtutorialOver();

        MusicManager.SetCurrentState(MusicManager.audioState.Gameplay);
        crabzy.SetActive(true);
        if (!usingContinue)
        {
            ScrollManager.Instance.Start();
        }
        else
        {
            usingContinue = false;
        }

        // Only a player's first game (gamesPlayed 0) passes 20 to SetFirstDelay; later games pass
        // 0.
        crabzy.SetFirstDelay(SaveData.Instance.gamesPlayed == 0 ? 20 : 0);
        ScrollManager.Instance.StartScrolling();
        starSpawner.InitiateSpawner();
        player.SetIsControlled(true);

        HUD_Manager.Instance.pauseButton.SetActive(true);

        PointsTicker.startTicking = true;
        trackingTime = true;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so two frames pass before the run timer is
    /// reset; gameDurationSaveLife keeps running.
    /// </summary>
    public IEnumerator RestartPlay()
    {
        if (player != null)
        {
            Destroy(player.gameObject);
        }
        yield return null;
        yield return null;

        gameDuration = 0.0f;
    }


    bool trackingTime = false;
    private void Update()
    {
        if (trackingTime)
        {
            gameDuration += Time.deltaTime;
            gameDurationSaveLife += Time.deltaTime;

            // These keys act only while a run is timed: C adds 250 stars and P adds 100 points. H
            // shakes the camera at any time.
            if (Input.GetKeyDown(KeyCode.C))
            {
                PointsRecorder.Instance.AddStar(250);
            }
            else if (Input.GetKeyDown(KeyCode.P))
            {
                PointsRecorder.Instance.AddPoints(100);
            }
        }

        if (Input.GetKeyDown(KeyCode.H))
        {
            CamShake.ShakeCam(Camera.main, PlayerController.Instance.shakeVariables);
        }
    }


    /// <summary>
    /// gameDuration restarts with each RestartPlay, so it counts only the latest attempt.
    /// gameDurationSaveLife is reset only in Start and Die, so it spans every retry and feeds the
    /// free-retry check in Die.
    /// </summary>
    float gameDuration = 0.0f;
    float gameDurationSaveLife = 0.0f;

    /// <summary>
    /// Callback of Panel_SaveLife: true continues the run, and false declines and ends it through a
    /// second call to Die.
    /// </summary>
    public void OnSavedPlayerResult(bool save)
    {
        hasUsedContinue = true;

        if (save)
        {
            StartCoroutine(SavePlayer_Part2());
        }
        else
        {
            hasCancelledContinue = true;
            StartCoroutine(DieFromCancelContinue());
        }
    }
    /// <summary>
    /// Plays the ink sound and waits 0.05 scaled seconds, then calls Die, which now takes the
    /// game-over path because hasCancelledContinue is set.
    /// </summary>
    IEnumerator DieFromCancelContinue()
    {
        HUD_Manager.Instance.PlayJustInkSound();

        yield return new WaitForSeconds(0.05f);

        Die();
    }

    bool CheckForOldDevice()
    {
        return false;
    }

    /// <summary>
    /// Offers a continue only if every check passes, in this order: an ad is available, enough
    /// games have been played, no continue was used this run, the score reaches cont_MinScore, and
    /// the score is a large enough share of the average.
    /// </summary>
    bool CanSavePlayer()
    {
        if (!AdManager.inst.IsAdAvailable)
        {
            return false;
        }

        if (SaveData.Instance.gamesPlayed < GameManager.inst.cont_MinPlays)
        {
            return false;
        }

        if (hasUsedContinue)
        {
            return false;
        }

        if (PointsRecorder.Instance.Points < GameManager.inst.cont_MinScore)
        {
            return false;
        }

        // For example, with cont_MinAvgPerc 0.8, 700 points against an average of 1000 gives 0.7
        // and the offer is refused; a value of 0 or below skips this check.
        if (GameManager.inst.cont_MinAvgPerc > 0.0f)
        {
            float curr = PointsRecorder.Instance.Points;
            float avg = SaveData.Instance.statScore.GetAverage();
            float perc = curr / avg;

            if (perc < GameManager.inst.cont_MinAvgPerc)
            {
                return false;
            }
        }

        return true;
    }

    public void Die()
    {
        trackingTime = false;
        HUD_Manager.Instance.pauseButton.SetActive(false);

        if (!hasCancelledContinue)
        {
            // A free retry needs all three: fewer session plays than tryAgainMaxPlays, less time
            // than ac_MaxSecs counted across retries, and points below ac_MaxScore. For example,
            // with 2 plays against a limit of 3 and 8 seconds against 10, a low score gets a
            // retry.
            if (SaveData.Instance.gamesPlayedSession < GameManager.inst.tryAgainMaxPlays
                && (gameDurationSaveLife < GameManager.inst.ac_MaxSecs
                && PointsRecorder.Instance.Points < GameManager.inst.ac_MaxScore))
            {
                StartCoroutine(KeepPlayerAlive());
                // Both early returns skip every game-over step below.
                return;
            }
            else
            {
                if (CanSavePlayer())
                {
                    StartCoroutine(SavePlayer_Part1());
                    return;
                }
            }
        }


        if (playerDied != null)
        {
            playerDied.Invoke();
        }

        if (player != null)
        {
            player.IgnoreCollision(true);
        }

        starSpawner.StopSpawning();

        // Scores are committed to SaveData here, before the run totals are reported.
        PointsRecorder.Instance.UpdateSaveData();

        ParticleSystem.EmissionModule emit = startBubbles.emission;
        emit.enabled = true;

        // Both branches start the same two coroutines. On a cancelled continue, the code first
        // switches to end-screen music, destroys the player at once and clears both flags, so
        // DeathSequence gets false for skip and for cancelled.
        if (!hasCancelledContinue)
        {
            StartCoroutine(DeathSequence(false, hasUsedContinue, hasCancelledContinue));
            StartCoroutine(ClearLevelWithDelay(1.0f));
        }
        else
        {
            MusicManager.SetCurrentState(MusicManager.audioState.EndScreen);

            if (player != null)
            {
                Destroy(player.gameObject);
            }
            hasCancelledContinue = false;
            hasUsedContinue = false;

            StartCoroutine(DeathSequence(false, hasUsedContinue, hasCancelledContinue));
            StartCoroutine(ClearLevelWithDelay(1.0f));
        }
        wasContinue = false;
        ScrollManager.Instance.StopScrolling();
        PointsTicker.startTicking = false;

        // Keeps the length of the latest attempt, since gameDuration is zeroed below.
        lastRunTime = gameDuration;

        SaveData.Instance.TrackGameTime(gameDuration);

        string customEventName = "GameOver";
        var dict = new Dictionary<string, object>();
        dict.Add("runs", SaveData.Instance.gamesPlayed);
        dict.Add("clams", PointsRecorder.Instance.Stars);
        dict.Add("length", gameDuration);
        dict.Add("points", PointsRecorder.Instance.Points);
        UnityEngine.Analytics.Analytics.CustomEvent(customEventName, dict);
        GameManager.inst.ReportLeaderboardScore(GameManager.LeaderboardType.Points, PointsRecorder.Instance.Points);
        GameManager.inst.ReportLeaderboardScore(GameManager.LeaderboardType.Clams, PointsRecorder.Instance.Stars);
        gameDuration = 0.0f;
        gameDurationSaveLife = 0.0f;

        hasUsedContinue = false;
    }
    public bool isSpecialOverrideActive = false;
    public float lastRunTime = 0.0f;

    /// <summary>
    /// Free retry: halts spawning and scrolling, disables crabzy, plays a fake death, rebuilds the
    /// level, resets PointsRecorder and restarts the player. Try Again shows for two seconds before
    /// crabzy is enabled again.
    /// </summary>
    IEnumerator KeepPlayerAlive()
    {
        didKeepAlive = true;

        starSpawner.StopSpawning();
        ScrollManager.Instance.StopScrolling();
        crabzy._timeInTrigger = -5;
        crabzy.SetActive(false);
        crabzy.MyCurrentShooter.KillEnemy();

        if (playerDied != null)
        {
            playerDied.Invoke();
        }


        yield return StartCoroutine(DeathSequence(true, false, false));
        yield return StartCoroutine(ClearLevel());

        PointsRecorder.Instance.Reset(true);

        yield return StartCoroutine(RestartPlay());

        // StartGame is not awaited, so the tutorial runs while Try Again is on screen.
        StartCoroutine(StartGame());
        HUD_Manager.Instance.PlayInkSequence(false);
        HUD_Manager.Instance.ShowTryAgain(true);

        yield return new WaitForSeconds(2.0f);
        HUD_Manager.Instance.ShowTryAgain(false);
        crabzy._timeInTrigger = -5;
        crabzy.SetActive(true);

        didKeepAlive = false;
    }


    /// <summary>
    /// Full rebuild used by the free retry. After destroying tracked items and clearing the current
    /// section, it waits one frame for the pending Destroy calls, then spawns a fresh section.
    /// </summary>
    public IEnumerator ClearLevel()
    {
        Sections_StageManager.inst.ResetSections();
        if (resetLevel != null)
        {
            resetLevel.Invoke();
        }

        if (itemsToDestroyOnContinue.Count > 0)
        {
            foreach (GameObject item in itemsToDestroyOnContinue)
            {
                if (item != null)
                {
                    Destroy(item);
                }
            }
            itemsToDestroyOnContinue.Clear();
        }

        Sections_SpawnerBase.Instance.ClearCurrentSectionForReset();
        yield return null; // wait for everything to be deleted

        Sections_SpawnerBase.Instance.SpawnSection(false);
    }

    /// <summary>
    /// Game-over cleanup after delay scaled seconds: the same destruction as ClearLevel, but with
    /// no section reset or respawn; KillLeftOverCoral runs last.
    /// </summary>
    public IEnumerator ClearLevelWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (resetLevel != null)
        {
            resetLevel.Invoke();
        }

        if (itemsToDestroyOnContinue.Count > 0)
        {
            foreach (GameObject item in itemsToDestroyOnContinue)
            {
                if (item != null)
                {
                    Destroy(item);
                }
            }
            itemsToDestroyOnContinue.Clear();
        }
        KillLeftOverCoral();
    }

    /// <summary>
    /// Runs the same slow-motion beat as DeathSequence, then opens the save-life panel with
    /// OnSavedPlayerResult as its callback.
    /// </summary>
    IEnumerator SavePlayer_Part1()
    {
        starSpawner.StopSpawning();
        ScrollManager.Instance.StopScrolling();

        HUD_Manager.Instance.PlayDeathSound();

        if (slowmoFade)
        {
            float startScale = Time.timeScale;
            float startTime = Time.unscaledTime;

            while (Time.unscaledTime - startTime < slowmoStartDelay)
            {
                // Eases from the scale at entry. With a start of 1, slowmoTimescale 0.3 and a
                // delay of 1 second, the scale is 0.65 after 0.5 real seconds.
                Time.timeScale = Mathf.Lerp(startScale, slowmoTimescale, (Time.unscaledTime - startTime) / slowmoStartDelay);
                yield return null;
            }
        }
        else
        {
            yield return new WaitForSeconds(slowmoStartDelay);
        }

        Time.timeScale = slowmoTimescale;

        // WaitForSeconds counts scaled time, so multiplying by slowmoTimescale keeps the real hold
        // near slowmoDuration: 1 × 0.3 = 0.3 scaled seconds, which lasts 1 real second at speed
        // 0.3.
        yield return new WaitForSeconds(slowmoDuration * slowmoTimescale);

        Time.timeScale = 1.0f;

        Panel_SaveLife.inst.Show(true, OnSavedPlayerResult);
    }

    IEnumerator SavePlayer_Part2()
    {
        usingContinue = true;
        wasContinue = true;

        if (itemsToDestroyOnContinue.Count > 0)
        {
            foreach (GameObject item in itemsToDestroyOnContinue)
            {
				if (item != null)
                {
					Destroy (item);
				}
			}
			itemsToDestroyOnContinue.Clear ();
		}
        if (resetLevel != null)
        {
            resetLevel.Invoke();
        }

        KillLeftOverCoral();
		yield return StartCoroutine (RestartPlay ());

		StartCoroutine (StartGame ());
		HUD_Manager.Instance.PlayInkSequence (false);
	}

    void KillLeftOverCoral()
    {
        // A cast with zero distance from the origin acts as a circle overlap of radius
        // coralKillradius, so its direction does not matter. The whole GameObject of each hit is
        // destroyed.
        RaycastHit2D[] hits = Physics2D.CircleCastAll(Vector2.zero, GameManager.inst.coralKillradius, new Vector2(1, 1), 0f, coralLayerMask);
        if (hits.Length > 0)
        {
            for (int i = 0; i < hits.Length; i++)
            {
                GameObject g = hits[i].collider.gameObject;
                Destroy(g);
            }
        }
    }
	
    /// <summary>
    /// isFakeDeath selects the retry ending, skip forces cancelled to false, and cancelled only
    /// suppresses the ink fade.
    /// </summary>
    IEnumerator DeathSequence(bool isFakeDeath = false, bool skip = false, bool cancelled = false)
    {
        Debug.Log("Skip? " + skip + "  Cancelled? " + cancelled);
        // Captured at the start, so the final destroy targets this player even if the field is
        // reassigned during the waits.
        PlayerController dyingPlayer = player;
        if (skip)
        {
            cancelled = false;
        }

        HUD_Manager.Instance.PlayInkSound();

        if (slowmoFade)
        {
            float startScale = Time.timeScale;
            float startTime = Time.unscaledTime;

            while (Time.unscaledTime - startTime < slowmoStartDelay)
            {
                Time.timeScale = Mathf.Lerp(startScale, slowmoTimescale, (Time.unscaledTime - startTime) / slowmoStartDelay);
                yield return null;
            }
        }
        else
        {
            yield return new WaitForSeconds(slowmoStartDelay);
        }

        Time.timeScale = slowmoTimescale;

        yield return new WaitForSeconds(slowmoDuration * slowmoTimescale);

        Time.timeScale = 1.0f;

        if (isFakeDeath)
        {
            HUD_Manager.Instance.PlayInkSequence(true);
            yield return new WaitForSeconds(1.0f);
        }
        else
        {
            if (!cancelled)
            {
                HUD_Manager.Instance.PlayInkSequenceFade();
            }
            MusicManager.SetCurrentState(MusicManager.audioState.EndScreen);

            // An interstitial is shown only when it is allowed, ready and due this cycle, with
            // JustShowEndScreen as its callback; otherwise the end screen appears after 0.5
            // seconds.
            if (AdManager.inst.CanShowInterstitial() && AdManager.inst.IsInterstitialReady())
            {
                if (AdManager.inst.CheckForInterstitialAfterCycle())
                {
                    yield return new WaitForSeconds(0.7f);

                    AdManager.inst.ShowInterstitial(JustShowEndScreen);
                    HUD_Manager.Instance.BackdropStub.SetActive(true);
                }
                else
                {
                    yield return new WaitForSeconds(0.5f);
                    JustShowEndScreen();
                }
            }
            else
            {
                yield return new WaitForSeconds(0.5f);
                JustShowEndScreen();
            }

            yield return new WaitForSeconds(4.0f);

            if (dyingPlayer != null)
            {
                Destroy(dyingPlayer.gameObject);
            }
        }
    }

    public void JustShowEndScreen()
    {
        HUD.ShowEndScreen(false);
    }

    public static bool PlayGame_SkipMenu = false;
}
