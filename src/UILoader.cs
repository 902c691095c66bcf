/*
 * Plays a splash logo as a one-shot sprite sequence, fading in text and starting music at chosen
 * frames, then loads scene build index 1 asynchronously while a looping sprite sequence keeps
 * playing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UILoader : MonoBehaviour
{
    public Image logoAnimation;
    public AudioSource logoSFX;
    public Sprite[] logoSprites;

    public Sprite[] logoSpritesLoop;
    public CanvasGroup logoTextCanvas;

    [Header("Logo Timings")] public float logoFrameDelay = .4f;
    public int logoIndexForTextToFadeIn = 10;
    public float logoTextFadeInTime = .5f;
    public float logoHoldDelayBeforeSceneLoad = .5f;
    public int startMusicAtAnimationFrame = 5;

    private int frameIndex;
    private bool showloop;

    /// <summary>
    /// A missing key counts as music on, because the default read is 1.
    /// </summary>
    public bool Music_isOn => PlayerPrefs.GetInt("musicKey", 1) == 1;

    private IEnumerator Start()
    {
        Application.targetFrameRate = 60;
        logoAnimation.sprite = logoSprites[0];
        frameIndex = 0;

        logoTextCanvas.alpha = 0;

        // Frame zero is shown before the loop, so the loop check never sees index zero; music for
        // frame zero starts here.
        if (startMusicAtAnimationFrame == 0 && Music_isOn) logoSFX.Play();

        // Frame zero is already shown, so with 12 sprites the loop runs 11 times; a text or music
        // frame index outside 1 to 11 never fires here.
        while (frameIndex < logoSprites.Length - 1)
        {
            yield return new WaitForSeconds(logoFrameDelay);
            frameIndex++;
            logoAnimation.sprite = logoSprites[frameIndex];

            if (frameIndex == logoIndexForTextToFadeIn) logoTextCanvas.alphaTo(logoTextFadeInTime, 1, GoUpdateType.TimeScaleIndependentUpdate);

            if (frameIndex == startMusicAtAnimationFrame)
            {
                if (Music_isOn) logoSFX.Play();
            }
        }
       

        yield return new WaitForSeconds(0.75f);
        // Runs as a separate coroutine so the logo keeps animating while the scene loads.
        StartCoroutine(ShowLoop());
        var async = Application.LoadLevelAsync(1);
        //loop until we are ready
        yield return async;
    }

    private IEnumerator ShowLoop()
    {
        frameIndex = 0;
        while (true)
        {
            yield return new WaitForSeconds(logoFrameDelay);

            frameIndex++;
            // The first pass shows loop sprite 1, so sprite 0 appears only after a full cycle
            // wraps back.
            if (frameIndex == logoSpritesLoop.Length) frameIndex = 0;
            logoAnimation.sprite = logoSpritesLoop[frameIndex];
        }
    }
}
