/*
 * Base class for a UI Text that shows one score, chosen by a ScoreDisplayState: gameplay, total,
 * high score, or gameplay plus total. Subclasses supply the score getters and hook the two update
 * callbacks to their events while the component is enabled. A callback changes the display only
 * when the current state shows that score. Every change goes through SetScore, which stops any
 * running count and starts a coroutine. The coroutine either writes the value at once or counts
 * toward it over updateValueDuration, with optional animation and sound ("juice"). SetState also
 * shows or hides the object and the trophy image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class ScoreDisplayGeneric : MonoBehaviour {
    public bool doJuiceOnUpdate = false;
    public bool animateOnJuice = false;
    public bool soundOnJuice = false;
    /// <summary>
    /// Set by SetUp on the first SetScore, so the Text check runs only until it passes.
    /// </summary>
    bool _init = false;

    public Text m_myText = null;
    public Animator m_anim = null;
    public Image trophyImage = null;

    public AudioSource m_audioOneShot = null;
    public AudioSource m_audioLoop = null;

    Coroutine ScoreUpdating = null;

    /// <summary>
    /// Public so that it can be edited in the Inspector. Update compares it each frame with the
    /// private copy and applies any change through SetState.
    /// </summary>
    public ScoreDisplayState _curDisplayState = ScoreDisplayState.Gameplay;
    ScoreDisplayState _debugCurDisplayState = ScoreDisplayState.Gameplay;

    //for time based updating vals:
    public float updateValueDuration = -1f;
    public float scoreShowDelay = -1f;

    /// <summary>
    /// The target of the last SetScore, used as the starting point of the next count.
    /// </summary>
    int _currentScore = -1;

    void Update() {
        if (_debugCurDisplayState != _curDisplayState){
            // Calls SetState without timings, which resets updateValueDuration and scoreShowDelay
            // to -1 and turns counting off.
            SetState(_curDisplayState);
        }
    }

    protected virtual string LocaleID() {
        return "topbar_defaultlocale";
    }

    protected virtual void PlayUpdatedSoundOneShot() {
        if (m_audioOneShot != null) {
            m_audioOneShot.Play();
        }
        else {
            Debug.LogError("Sound requested on score update but no audiosource is present!");
        }
    }
    protected virtual void PlayUpdatingSound() {
        if (m_audioLoop != null) {
            m_audioLoop.Play();
        }
        else {
            Debug.LogError("Sound requested on score update but no audiosource is present!");
        }
    }
    protected virtual void StopUpdatingSound() {
        if (m_audioLoop != null) {
            if(m_audioLoop.isPlaying){
                m_audioLoop.Stop();
            }
        }
    }
    protected virtual void PlayUpdateAnimOneShot() {
        if (m_anim != null) {
            m_anim.SetTrigger("NewScoreOneShot");
        }
        else {
            Debug.LogError("Anim requested on score update but no Animator is present!");
        }
    }
    protected virtual void PlayUpdatingAnim() {
        if (m_anim != null) {
            m_anim.SetBool("NewScore", true);
        }
        else {
            Debug.LogError("Anim requested on score update but no Animator is present!");
        }
    }
    protected virtual void StopUpdatingAnim() {
        if (m_anim != null) {
            m_anim.SetBool("NewScore", false);
        }
        else {
            Debug.LogError("Anim requested on score update but no Animator is present!");
        }
    }

    #region SetUp
    protected virtual bool IsSetUp() {
        return m_myText != null;
    }
    protected virtual bool SetUp() {
        if (m_myText) {
            _init = true;
            return true;
        }
        else {
            Debug.LogError("ERROR: This object has not been set up correctly!? ensure text component is attached.");
            // Destroys the whole GameObject when no Text is assigned, and SetScore then returns
            // without showing anything.
            Destroy(gameObject);
            return false;
        }
    }
    #endregion

    #region ScoreEvents
    /// <summary>
    /// Each call passes new delegates for the same two methods. Delegates for the same target and
    /// method compare equal, so removal matches what was added.
    /// </summary>
    protected abstract void addEventListeners(System.Action<int> gameplayUpdated, System.Action<int> totalUpdated);
    protected abstract void removeEventListeners(System.Action<int> gameplayUpdated, System.Action<int> totalUpdated);

    protected abstract int GetScoreTotal();
    protected abstract int GetScoreGameplay();
    protected abstract int GetScoreHighScore();

    void OnEnable() {
        addEventListeners(ScoreUpdated_Gameplay, ScoreUpdated_Total);
    }
    void OnDisable() {
        removeEventListeners(ScoreUpdated_Gameplay, ScoreUpdated_Total);
    }
    
    #endregion

    public void SetState(ScoreDisplayState state, float updateDuration = -1f, float updateDelau = -1f) {
        _curDisplayState = state;
        _debugCurDisplayState = state;
        scoreShowDelay = updateDelau;
        updateValueDuration = updateDuration;

        // Hidden deactivates the object, and no switch case matches it, so no score is set.
        gameObject.SetActive(state != ScoreDisplayState.Hidden);
        if(trophyImage){
            trophyImage.gameObject.SetActive(state == ScoreDisplayState.Highscore);
        }
        switch(state){
            case ScoreDisplayState.Gameplay:
            SetScore(GetScoreGameplay());
            break;
            case ScoreDisplayState.Total:
            SetScore(GetScoreTotal());
            break;
            case ScoreDisplayState.Highscore:
            SetScore(GetScoreHighScore());
            break;
            case ScoreDisplayState.TotalGame:
            SetScore(GetScoreGameplay() + GetScoreTotal());
            break;
        }
    }

    void ScoreUpdated_Total(int newValue) {
        if (_curDisplayState == ScoreDisplayState.Total) {
            SetScore(newValue, doJuiceOnUpdate);
        }
        else if(_curDisplayState == ScoreDisplayState.TotalGame){
            // For example, with a gameplay score of 40 and a new total of 100, the display shows
            // 140.
            SetScore(GetScoreGameplay() + newValue, doJuiceOnUpdate);
        }
    }
    void ScoreUpdated_Gameplay(int newValue) {
        if (_curDisplayState == ScoreDisplayState.Gameplay) {
            SetScore(newValue, doJuiceOnUpdate);
        }
        else if(_curDisplayState == ScoreDisplayState.TotalGame){
            SetScore(newValue + GetScoreTotal(), doJuiceOnUpdate);
        }
    }

    void SetScore(int value, bool doJuice = false) {
        if (!_init && !SetUp()) {
            return;
        }
        // Stopping a count also stops its looping animation and sound. The new count starts from
        // _currentScore, the previous target, not from the number on screen. For example, a count
        // from 0 to 100 that is cut off at 50 and given a new target of 120 then counts from 100
        // to 120.
        if (ScoreUpdating != null) {
            StopCoroutine(ScoreUpdating);
            StopUpdating();
        }
        // StartCoroutine runs the routine up to its first yield before it returns, so an immediate
        // write has already happened by this point.
        ScoreUpdating = StartCoroutine(SetDisplayOverTime(_currentScore, value, doJuice));
        _currentScore = value;
    }
    
    IEnumerator SetDisplayOverTime(int lastScore, int newScore, bool doJuice = false) {
        // The instant path is taken when no duration is set or juice is off. One-shot effects play
        // only when juice is on.
        if (updateValueDuration <= 0 || !doJuice) {
            if(doJuice){
                if (animateOnJuice) { PlayUpdateAnimOneShot(); }
                if (soundOnJuice) { PlayUpdatedSoundOneShot(); }
            }
            SetTextlocalised(newScore);
        }
        else {
            if (scoreShowDelay > 0) {
                // WaitForSeconds uses scaled time, as the counter below does, so both pause while
                // timeScale is 0.
                yield return new WaitForSeconds(scoreShowDelay);
            }
            if (doJuice) {
                if (animateOnJuice) { PlayUpdatingAnim(); }
                if (soundOnJuice) { PlayUpdatingSound(); }
            }
            float counter = 0f;
            while (counter < updateValueDuration) {
                // Example: counting from 100 to 200 over 2 s, at counter 0.5 the fraction is 0.25,
                // so the text shows 125.
                int score = Mathf.RoundToInt(Mathf.Lerp(lastScore, newScore, (counter) / updateValueDuration));
                SetTextlocalised(score);
                yield return null;
                counter += Time.deltaTime;
            }
            // The loop exits before the fraction reaches 1, so the exact target is written here.
            SetTextlocalised(newScore);
        }
        StopUpdating();
    }
    void StopUpdating() {
        StopUpdatingAnim();
        StopUpdatingSound();
        ScoreUpdating = null;
    }

    void SetTextlocalised(int value) {
        string locID = LocaleID();
        m_myText.text = value.ToString();
    }

}
