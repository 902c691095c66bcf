/*
 * Fades an AudioSource's volume in or out through a component attached to its GameObject. FadeIn
 * records the source's current volume, silences and plays the source, then fades up to the target.
 * FadeOut is called on the returned component: it fades toward its target and then runs EndFade,
 * which restores the recorded volume, stops the source and removes the component. DoFadeToThenDo
 * stops the current fade before starting the next, so one fade coroutine runs per component.
 */
using System;
using System.Collections;
using UnityEngine;

public class AudioFadeInOut : MonoBehaviour {
    private Coroutine currentFade;
    private AudioSource thisSource;
    private float origionalVolume;
    bool scaledTime;

    /// <summary>
    /// Fade an audio source in to the chosen target volume
    /// </summary>
    /// <param name="audioSource">Origional audiosource</param>
    /// <param name="fadeTime">Fade time</param>
    /// <param name="targetVolume">Target volume</param>
    /// <param name="scaledTime">Use scaled time when fading?</param>
    public static AudioFadeInOut FadeIn (AudioSource audioSource, float fadeTime = 1, float targetVolume = 1, bool scaledTime = false) {
        if (audioSource != null) {
            if (audioSource.gameObject.GetComponent<AudioFadeInOut>()) {
                audioSource.gameObject.GetComponent<AudioFadeInOut>().EndFade();
            }
            AudioFadeInOut fadeInOut = audioSource.gameObject.AddComponent<AudioFadeInOut>();
            // EndFade restores this value, not the fade target. For example, a source at 0.6 faded
            // in to 1 and then out to 0 ends stopped, with its volume set back to 0.6.
            fadeInOut.origionalVolume = audioSource.volume;
            fadeInOut.thisSource = audioSource;
            fadeInOut.thisSource.volume = 0;
            fadeInOut.thisSource.Play();
            fadeInOut.scaledTime = scaledTime;
            fadeInOut.DoFadeToThenDo(targetVolume, fadeTime);
            return fadeInOut;
        }
        else {
            Debug.Log("ERROR: Cant crossfade without componenets!");
            return null;
        }
    }

    public void FadeOut(float fadeTime = 1, float targetVolume = 0) {
        DoFadeToThenDo(targetVolume, fadeTime, EndFade);
    }

    void DoFadeToThenDo(float targetVolume, float fadeTime, Action onComplete = null) {
        if (currentFade != null) {
            StopCoroutine(currentFade);
        }
        currentFade = StartCoroutine(FadeToThenDo(targetVolume, fadeTime, onComplete));
    }

    IEnumerator FadeToThenDo(float targetVolume, float fadeTime, Action onComplete) {
        // The start volume is read when the coroutine begins, so a fade that replaces an
        // interrupted one continues from the volume that fade had reached.
        float startVolume = thisSource.volume;
        float counter = 0;

        // A fadeTime of 0 skips the loop, so the volume goes straight to the target and onComplete
        // runs at once.
        while (counter < fadeTime) {
            thisSource.volume = Mathf.Lerp(startVolume, targetVolume, counter / fadeTime);
            yield return null;
            if (scaledTime) {
                counter += Time.deltaTime;
            }
            else {
                counter += Time.unscaledDeltaTime;
            }
        }
        thisSource.volume = targetVolume;
        // Cleared before onComplete runs, because EndFade destroys the component.
        currentFade = null;
        if (onComplete != null) {
            onComplete();
        }
    }

    private void EndFade() {
        thisSource.volume = origionalVolume;
        thisSource.Stop();
        Destroy(this);
    }
}
