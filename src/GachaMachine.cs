/*
 * Runs a prize-wheel panel that spends stars to pick a character, scrolls a character strip and a
 * spinning wheel to it, then either unlocks it or reports a duplicate. Awake builds the ordered
 * character list and the scroll block, whose index and position callbacks are passed on to
 * serialized UnityEvents and to an optional view callback. BUTTON_SpinWheel chooses the index,
 * deducts the cost and starts ScrollToNumber, which calls SpinComplete when it ends. SpinComplete
 * saves, and WaitAndClose then plays a partial close before BUTTON_PlayAs runs the close callback
 * and opens the character store. The isSpinning flag blocks a second spin until the scroll ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;

public class GachaMachine : MonoBehaviour
{
    /// <summary>
    /// Static handle assigned in Awake, so the most recently woken instance replaces any earlier
    /// one.
    /// </summary>
    public static GachaMachine inst = null;
    public delegate void OnScrollSet(float normalisedPosition);
    public delegate void OnClose();
    public delegate void OnViewcharacter(CharacterAsset asset);

    public enum StartCharacterType
    {
        CurrentCharacter,
        Zero,
        Random
    }

    public bool forceDupe = false;
    [Header("Spin Exclusion Control")]
    public bool forceExclude = false;
    public LocalizationLabel_Format completeLabel;
    public LocalizationLabel_Format costLabel;
    
    [Header("Object Refs")]
    public RectTransform myRect;
    public RectTransform MyScrollParent;
    public Animator anim;
    public Button spinButton;
    public Button playAsButton;
    public Button shareButton;
    public Button backbutton;

    [Header("Scroll Setup Info")]
    public Axis scrolldirection = Axis.Horizontal;
    public StartCharacterType firstcharacter = StartCharacterType.CurrentCharacter;

    [Header("Spin control")]
    public GachaWheel wheel;
    public Animator wheelAnim;
    public AnimationCurve spinCurve;

    [Header("Fading Characters")]
    public CanvasGroup fadeGroup;
    public Image fadeOverlayImage;
    /// <summary>
    /// Holds the running fade so SetCharacterFade can stop it before starting another;
    /// FadeCharacters clears it when it finishes.
    /// </summary>
    Coroutine fadeRoutine;
    /// <summary>
    /// Character chosen by the latest spin, read by ScrollToNumber, SpinComplete and FlashGrey.
    /// </summary>
    CharacterAsset _spunCharacter;
    /// <summary>
    /// False until the first spin; after that each spin first restores the strip's alpha and hides
    /// the overlay.
    /// </summary>
    bool _needsReset;
    public float delayBeforeFlash;

    public float delayBeforeTransitionOutDupe = 1.5f;
    public float delayBeforeTransitionOutWinner = 2.5f;

    public bool randomiseListOrder = true;

    [Header("Spin Dampen : lower == faster")]
    [Range(0.2f,1)] public float dampenSpeedvalue = 0.33f;
    /// <summary>
    /// Overwritten on each spin with the length of the anticipation clip.
    /// </summary>
    public float spinTime = 2;
    public int totalSpins = 5;
    public float forcedMulti = 3;
    public float characterFadeOutTime = 0.5f;

    [Header("Scrolling characters")]
    public float scrollImageSize = 50;
    public float scrollImageGaps = 15;
    /// <summary>
    /// Hash of the PartialClose state, which WaitAndClose plays from its start.
    /// </summary>
    protected int state_ParticalClose = Animator.StringToHash("PartialClose");
    protected int state_FullClose = Animator.StringToHash("Close");

    /// <summary>
    /// Index into _orderedCharacterList chosen by the latest spin; reset to -1 when each spin
    /// begins.
    /// </summary>
    public int randomIndex = -1;

    [Header("Flash Unlock Character")]
    public int numFlashes = 9;
    public float delayBetweenFlash = 0.2f;
    public AudioSource audioDuplicate;

    [Header("Do When Spinning")]
    public PositionSetEvent onPositionSet;
    /// <summary>
    /// A non-generic subclass lets Unity serialize the event and show it in the inspector; the same
    /// holds for the two classes below.
    /// </summary>
    [System.Serializable] public class PositionSetEvent : UnityEvent<float> { }
    public IndexSetEvent onIndexSet;
    [System.Serializable] public class IndexSetEvent : UnityEvent<int> { }
    public CharacterViewedEvent onCharacterViewed;
    [System.Serializable] public class CharacterViewedEvent : UnityEvent<CharacterAsset> { }

    CharacterImageScrollBlock myScrollBlock;
    bool isFreeSpin = true;
    /// <summary>
    /// Order shared by the scroll strip and every index in this class, so an index always refers to
    /// this array.
    /// </summary>
    CharacterAsset[] _orderedCharacterList;
    /// <summary>
    /// Characters whose canShowGacha is false, rebuilt by RecordCharacters.
    /// </summary>
    List<CharacterAsset> excludeTheseCharacters = new List<CharacterAsset>();

    OnClose _onCloseCallback;
    OnViewcharacter _onViewCharacter;
    bool isSpinning = false;

    /// <summary>
    /// Either callback may be null. onClose runs from ANIMEVENT_Closed, and viewCharacter runs on
    /// each index change of the strip.
    /// </summary>
    public void CloseCallback(OnClose onClose, OnViewcharacter viewCharacter)
    {
        _onCloseCallback = onClose;
        _onViewCharacter = viewCharacter;
    }

    /// <summary>
    /// Reached through BUTTON_PlayAs at the end of WaitAndClose. It runs the close callback, hides
    /// the corals and opens the character store over the HUD.
    /// </summary>
    public void ANIMEVENT_Closed()
    {
        if(_onCloseCallback != null)
        {
            _onCloseCallback();
        }

        UpdateSceneForPlayer.Instance.setAllCoralsVisible(false);
        CharacterStore.MakeStore(HUD_Manager.Instance.OverPanelParent, null, null, true);
    }

    /// <summary>
    /// Needs UIPhoneXDetector2.inst, GameManager.inst and the character list to exist already.
    /// RecordCharacters must run here because later spins and callbacks use myScrollBlock.
    /// </summary>
    void Awake()
    {
        inst = this;
        UIPhoneXDetector2.inst.SetRect(myRect);
        RecordCharacters(CharacterManager.Get_AllCharacters);
        playAsButton.gameObject.SetActive(false);
        completeLabel.PopulateRawText(string.Empty);
        costLabel.PopulateRawText(GameManager.inst.costWheelSpin.ToString());
        spinButton.gameObject.SetActive(true);
        shareButton.gameObject.SetActive(false);
        backbutton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Coroutines stop when the object is disabled, so clearing the flag here lets a panel disabled
    /// mid-spin spin again.
    /// </summary>
    private void OnEnable()
    {
        ScoreDisplayBarWrapper.SetHudState(ScoreDisplayState.Hidden);
        MusicManager.SetCurrentState(MusicManager.audioState.Menu_Chill_Low);
        isSpinning = false;
    }

    /// <summary>
    /// Undoes the HUD and music changes made in OnEnable.
    /// </summary>
    private void OnDisable()
    {
        ScoreDisplayBarWrapper.ReturnHudState();
        MusicManager.SetCurrentState(MusicManager.audioState.Menu_Chill);
    }

    void RecordCharacters(CharacterAsset[] allCharacters)
    {
        var rand = new System.Random();
        // Shuffles by giving each character a random sort key.
        _orderedCharacterList = randomiseListOrder ? allCharacters.OrderBy(c => rand.Next()).ToArray() : allCharacters;
        excludeTheseCharacters.Clear();
        for (int i = 0; i < _orderedCharacterList.Length; i++)
        {
            if (_orderedCharacterList[i].canShowGacha == false)
            {
                excludeTheseCharacters.Add(_orderedCharacterList[i]);
            }
        }
        HUD_Manager.Instance.storeFromGameOver = false;

        // Random picks any slot, CurrentCharacter finds the current one by name, and Zero starts
        // at the first entry.
        int index = (firstcharacter == StartCharacterType.Random) ? Random.Range(0, _orderedCharacterList.Length) : (firstcharacter == StartCharacterType.CurrentCharacter) ? characterIndex(CharacterManager.CurrentCharacter(), _orderedCharacterList) : 0;

        // IndexChanged and PositionChanged are handed in as the strip's callbacks.
        myScrollBlock = new CharacterImageScrollBlock(_orderedCharacterList, MyScrollParent, index, scrollImageSize, scrollImageGaps, scrolldirection, IndexChanged, PositionChanged);
    }

    /// <summary>
    /// Sends a new strip index to the view callback, then onIndexSet, then onCharacterViewed.
    /// </summary>
    void IndexChanged(int index)
    {
        if(_onViewCharacter != null)
        {
            // For example, an index of -1 becomes 0, and the clamped value is also what the later
            // events receive.
            index = Mathf.Clamp(index, 0, _orderedCharacterList.Length - 1);
            _onViewCharacter(_orderedCharacterList[index]);
        }

        if(onIndexSet != null)
        {
            onIndexSet.Invoke(index);
        }

        if(onCharacterViewed != null)
        {
            onCharacterViewed.Invoke(_orderedCharacterList[index]);
        }
    }

    void PositionChanged(float normalisedPosition)
    {
        if(onPositionSet != null)
        {
            onPositionSet.Invoke(normalisedPosition);
        }
    }

    /// <summary>
    /// Returns the first entry whose name matches. When nothing matches it logs an error and
    /// returns 0.
    /// </summary>
    int characterIndex(CharacterAsset asset, CharacterAsset[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i].name == asset.name)
            {
                return i;
            }
        }
        Debug.LogError("Did not find given character");
        return 0;
    }

    /// <summary>
    /// Waits startDelay, starts the anticipation clip, then moves the strip from its current
    /// position toward the target along spinCurve while the wheel turns in step. Afterwards it
    /// fades the strip out, shows the winner's idle sprite on the overlay, clears isSpinning and
    /// snaps both to their end positions. onComplete runs last.
    /// </summary>
    IEnumerator ScrollToNumber(int targetIndex, float spinTimeTotal, float overrideDelay = 0.5f, float startDelay = 0, System.Action onComplete = null)
    {
        float timeStart = Time.time;
        float counter = spinTimeTotal * dampenSpeedvalue;
        float normalisedStart = myScrollBlock.NormalizedPosition;
        float normalisedTarget = myScrollBlock.NormalRotationsFromToFinal(targetIndex, totalSpins);

        yield return new WaitForSeconds(startDelay);
        MusicManager.Instance.PlayIsolatedClip(MusicManager.Instance.sfx_Theme_Anticipate, 0.9f);

        bool _animSpinning = true;
        bool setGrey = !CharacterManager.IsUnlocked(_spunCharacter);
        float multi = 1 - dampenSpeedvalue;

        // With the default of 3 turns, position 1 gives 1080 % 360 = 0 degrees, so the wheel
        // starts from its rest angle.
        if (wheel)
        {
            wheel.SetToPositionNoLerp(1);
        }

        while (_animSpinning && (counter < spinTimeTotal))
        {
            float percent = spinCurve.Evaluate(counter / spinTimeTotal);
            myScrollBlock.NormalizedPosition = Mathf.Lerp(normalisedStart, normalisedTarget, percent);
            if (wheel)
            {
                wheel.SetToPositionNoLerp(percent);
            }
            yield return null;
            // Scaled by (1 - dampenSpeedvalue) so the loop lasts spinTimeTotal even though the
            // counter starts part way along.
            counter += Time.deltaTime * multi;
        }

        // Fades the strip out while the overlay shows the winner in its place.
        SetCharacterFade(characterFadeOutTime, 0);
        SetFadeOverlay(true, _orderedCharacterList[targetIndex].idleSprite);

        isSpinning = false;
        if (wheel)
        {
            wheel.SetToPositionNoLerp(1);
        }

        // Snaps to the exact target, since the loop ends on a curve value short of 1.
        myScrollBlock.NormalizedPosition = normalisedTarget;

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Stops any earlier fade first so two coroutines never write the group's alpha at once.
    /// </summary>
    void SetCharacterFade(float time, float alpha)
    {
        if(fadeRoutine != null)
        {
            StopCoroutine(fadeRoutine);
        }

        fadeRoutine = StartCoroutine(FadeCharacters(time, alpha));
    }

    /// <summary>
    /// With a duration of 0 the loop is skipped and the alpha is set at once, as BUTTON_SpinWheel
    /// does when it resets.
    /// </summary>
    IEnumerator FadeCharacters(float duration, float alpha)
    {
        float startAlpha = fadeGroup.alpha;
        float counter = 0;
        while(counter < duration)
        {
            fadeGroup.alpha = Mathf.Lerp(startAlpha, alpha, counter / duration);
            yield return null;
            counter += Time.deltaTime;
        }
        fadeGroup.alpha = alpha;
        fadeRoutine = null;
    }

    void SetFadeOverlay(bool enabled, Sprite image)
    {
        // Sized to match one strip image so the overlay covers the character it replaces.
        fadeOverlayImage.rectTransform.sizeDelta = new Vector2(scrollImageSize, scrollImageSize);
        fadeOverlayImage.sprite = image;
        
        if(image != null)
        {
            fadeOverlayImage.preserveAspect = true;
        }

        fadeOverlayImage.enabled = enabled;
    }

    float ReverseModulus(float origional, float mod)
    {
        return origional - (origional % mod);
    }

    public void BUTTON_SpinWheel()
    {
        if (isSpinning)
            return;

        // Set before the affordability check; if the player cannot pay, the panel is destroyed
        // instead.
        isSpinning = true;
        if (!CanAffordPrize())
        {
            BUTTON_ClosePanel("[Gacha Machine] Not enough stars!? why was this panel opened!?");
            return;
        }

        if(_needsReset)
        {
            SetCharacterFade(0, 1);
            SetFadeOverlay(false, null);
        }
        else
        {
            _needsReset = true;
        }

        completeLabel.PopulateRawText("");
        backbutton.interactable = false;
        shareButton.interactable = false;

        bool alreadyUnlocked = false;
        randomIndex = -1;
        
        // A spin counts as free when exactly one character is unlocked. It then always takes the
        // win path and leaves wheelDuplicateCount unchanged.
        isFreeSpin = CharacterManager.GetUnlockCount() == 1;

        if(isFreeSpin)
        {
            // Scans forward from a random start, wrapping around, for the first shortlisted entry,
            // and setting count to -1 ends the scan. With 5 entries, a start at 3 and the
            // shortlist at 1, it checks 3, 4, 0 and 1.
            int index = Random.Range(0, _orderedCharacterList.Length);
            int count = _orderedCharacterList.Length;
            while(count > 0)
            {
                if(_orderedCharacterList[index].inShortlist)
                {
                    randomIndex = index;
                    count = -1;
                }
                else
                {
                    index++;
                    if(index == _orderedCharacterList.Length)
                    {
                        index = 0;
                    }
                    count--;
                }
            }
            _spunCharacter = _orderedCharacterList[randomIndex];
        }
        else
        {
            randomIndex = Random.Range(0, _orderedCharacterList.Length);
            _spunCharacter = _orderedCharacterList[randomIndex];
            alreadyUnlocked = CharacterManager.IsUnlocked(_spunCharacter);
            bool isOcean = _spunCharacter.isOcean;
            var respinCount = 0;

            var unlockCount = CharacterManager.GetUnlockCount();
            var maxLockout = 10;
            var hasRespun = false;

            // While fewer than 3 characters are unlocked, steps past unlocked or ocean entries,
            // trying up to 10 times.
            while ((alreadyUnlocked || isOcean) && unlockCount < 3 && maxLockout > 0)
            {
                randomIndex++;
                if (randomIndex >= _orderedCharacterList.Length)
                {
                    randomIndex = 0;
                }

                _spunCharacter = _orderedCharacterList[randomIndex];
                alreadyUnlocked = CharacterManager.IsUnlocked(_spunCharacter);
                isOcean = _spunCharacter.isOcean;

                maxLockout--;
                Debug.Log("Respin due to dupe character!");
                hasRespun = true;
            }

            if(hasRespun)
            {
                Debug.Log("Finished respin: lockout? " + maxLockout + " index? " + randomIndex + " char? " + _spunCharacter.name);
            }

            if (forceExclude)
            {
                _spunCharacter = excludeTheseCharacters[Random.Range(0, excludeTheseCharacters.Count)];
            }
            bool bIsExcluded = excludeTheseCharacters.Contains(_spunCharacter);
            // Up to 6 steps back, from index 0 round to the last. The result may still be excluded
            // once the steps run out.
            for (int i = 5; bIsExcluded && i >= 0; i--)
            {
                Debug.LogWarning(string.Format("Got {0}...", _spunCharacter.name));
                if (randomIndex > 0)
                {
                    randomIndex--;
                }
                else
                {
                    randomIndex = _orderedCharacterList.Length - 1;
                }
                _spunCharacter = _orderedCharacterList[randomIndex];
                bIsExcluded = excludeTheseCharacters.Contains(_spunCharacter);
                alreadyUnlocked = CharacterManager.IsUnlocked(_spunCharacter);
                Debug.LogWarning(string.Format("... Shifted to {0} - Attempt {1}", _spunCharacter.name, i));
            }

            // A new character resets the duplicate streak, and a duplicate adds one to it.
            if(!alreadyUnlocked)
            {
                SaveData.Instance.wheelDuplicateCount = 0;
            }
            else
            {
                SaveData.Instance.wheelDuplicateCount++;
            }
        }

        // Stars are deducted here and saved by SpinComplete's AutoSave.
        SaveData.Instance.TotalStars -= GameManager.inst.costWheelSpin;
        spinButton.gameObject.SetActive(false);

        // Ties the scroll length to the anticipation clip so both end together.
        spinTime = MusicManager.Instance.sfx_Theme_Anticipate.length;

        // The lambda captures this spin's alreadyUnlocked so SpinComplete can choose the duplicate
        // or win path.
        StartCoroutine(ScrollToNumber(randomIndex, spinTime, 0.5f, 0f, () => SpinComplete(alreadyUnlocked)));
    }

    public void BUTTON_ClosePanel()
    {
        UpdateSceneForPlayer.Instance.setAllCoralsVisible(true);
        // Only sets the animator's Close flag, and the corals are shown again.
        anim.SetBool("Close", true);
    }

    /// <summary>
    /// Logs the reason and destroys the panel at once, with no animation or close callback.
    /// </summary>
    public void BUTTON_ClosePanel(string reason)
    {
        Debug.Log(reason);
        Destroy(gameObject);
    }

    public static bool CanAffordPrize()
    {
        return SaveData.Instance.TotalStars >= GameManager.inst.costWheelSpin;
    }

    /// <summary>
    /// A duplicate makes the character current, removes the grey state, plays the duplicate sound
    /// and closes after delayBeforeTransitionOutDupe. A win shows confetti, unlocks the character,
    /// starts FlashGrey and closes after delayBeforeTransitionOutWinner. Both paths save.
    /// </summary>
    void SpinComplete(bool alreadUnclocked)
    {
        bool canContinue = (alreadUnclocked && CanAffordPrize());
        if (alreadUnclocked)
        {
            completeLabel.PopulateText("gacha_wheel_tryagain");
            spinButton.gameObject.SetActive(false);
            
            CharacterManager.SetAsCurrent(_spunCharacter);
            UpdateSceneForPlayer.Instance.SetGrey(false);

            if(audioDuplicate != null && audioDuplicate.clip != null)
            {
                audioDuplicate.Play();
            }

            StartCoroutine(WaitAndClose(delayBeforeTransitionOutDupe));
        }
        else
        {
            HUD_Manager.Instance.DoConfetti(CongratsType.WinCharacter);
            spinButton.gameObject.SetActive(false);
            // Unlocked before the save below, so the won character is kept with the spent stars.
            CharacterManager.UnlockCharacter(_spunCharacter, false);
            StartCoroutine(FlashGrey());
            StartCoroutine(WaitAndClose(delayBeforeTransitionOutWinner));
        }
        SaveData.Instance.AutoSave();
    }

    /// <summary>
    /// With the default winner delay of 2.5 s, it waits 0.5 s, then shows the winner label scaled
    /// from 1.2 down to 1. It also scales the overlay from 1.5 down to 1 over 1.75 s, running
    /// alongside WaitAndClose.
    /// </summary>
    IEnumerator FlashGrey()
    {
        int count = numFlashes;
        float flashTime = delayBeforeTransitionOutWinner * 0.2f;
        yield return new WaitForSeconds(flashTime);
        completeLabel.PopulateText("gacha_wheel_winner");
        float scale = 1.2f;
        completeLabel.rect.localScale = new Vector3(scale, scale, scale);
        Go.to(completeLabel.rect, 0.8f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.BackOut).setDelay(0.2f));
        // SpinComplete has already saved the unlock; this makes the character current and saves
        // again.
        CharacterManager.UnlockAndSetAsCurrent(_spunCharacter);
        //new Char reveal here
        scale = 1.5f;
        fadeOverlayImage.rectTransform.localScale = new Vector3(scale, scale, scale);
        Go.to(fadeOverlayImage.rectTransform, delayBeforeTransitionOutWinner * 0.7f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.BackOut));
    }

    /// <summary>
    /// Starts the partial close at once, then after the delay clears the label and hands over to
    /// BUTTON_PlayAs.
    /// </summary>
    IEnumerator WaitAndClose(float delay)
    {
        anim.Play(state_ParticalClose, -1, 0);
        yield return new WaitForSeconds(delay);
        completeLabel.PopulateRawText(string.Empty);
        BUTTON_PlayAs();
    }

    public void BUTTON_Share()
    {
        Debug.LogError("No Share functionality Yet");
    }

    public void BUTTON_PlayAs()
    {
        PointsRecorder.Instance.Reset(false);
        ANIMEVENT_Closed();
    }

    /// <summary>
    /// For example, with a cost of 100 and 60 stars, the text asks for 40 more.
    /// </summary>
    public static string PrizeButtonText()
    {
        if(CanAffordPrize()) return "SPIN PRIZE WHEEL";
        return "ONLY " + (GameManager.inst.costWheelSpin - SaveData.Instance.TotalStars) + " MORE CLAMS TO SPIN THE WHEEL!";
    }
}
