/*
 * Crossfades a playing AudioSource into a new clip by attaching a temporary component to the same
 * GameObject. The static CrossFade fills in the component's fields, adds a second AudioSource that
 * plays the new clip, and starts a coroutine that lowers the old volume while raising the new one.
 * When the fade finishes, EndFade destroys the original source and the component, which leaves the
 * new source playing alone. Before a new crossfade starts on an object, any crossfade already on
 * it is ended.
 */
using System.Collections;
using UnityEngine;

public class AudioCrossFade : MonoBehaviour {
    private AudioSource origionalSource;
    private AudioSource newSource;
    private bool scaledTime;

    /// <summary>
    /// Crossfades between an audiosource to another audio source
    /// </summary>
    /// <param name="audioSource">Origional audio source</param>
    /// <param name="newClip">The new clip to transition to</param>
    /// <param name="fadeTime">Fade time</param>
    /// <param name="synchronise">Does it synchronise the new clip to start around the same point as the origional</param>
    /// <param name="scaledTime">Use scaled time when fading?</param>
    public static AudioSource CrossFade (AudioSource audioSource, AudioClip newClip, float fadeTime = 1, bool synchronise = true, bool scaledTime = false, float synchroniseOffset = 0) {
        if (audioSource != null && newClip != null) {
            // A crossfade already running on this object is ended first, which destroys its
            // original source and its component.
            if (audioSource.gameObject.GetComponent<AudioCrossFade>()) {
                audioSource.gameObject.GetComponent<AudioCrossFade>().EndFade();
            }
            AudioCrossFade crossFade = audioSource.gameObject.AddComponent<AudioCrossFade>();
            crossFade.origionalSource = audioSource;
            // The copy takes only the mixer group and volume from the original. Every other
            // setting stays at the AudioSource default.
            crossFade.newSource = crossFade.AddCopyOfOrigional(audioSource);
            crossFade.newSource.clip = newClip;
            crossFade.newSource.Play();
            // The new source does not loop, whatever the original's loop setting was.
            crossFade.newSource.loop = false;
            crossFade.scaledTime = scaledTime;

            if (synchronise) {
                // The new clip starts at the original's playback time plus the offset, if that
                // point falls inside the new clip. For example, with the original at 12 s, an
                // offset of 0.5 and a 30 s clip, the new clip starts at 12.5 s. With a 10 s clip,
                // or with a sum of 0 or less, it starts at 0.
                if (crossFade.newSource.clip.length >= crossFade.origionalSource.time + synchroniseOffset && crossFade.origionalSource.time + synchroniseOffset > 0) {
                    crossFade.newSource.time = crossFade.origionalSource.time + synchroniseOffset;
                }
                else {
                    crossFade.newSource.time = 0;
                }
            }
            crossFade.StartCoroutine(crossFade.CrossFadeRoutine(fadeTime));
            return crossFade.newSource;
        }
        else {
            Debug.Log("ERROR: Cant crossfade without componenets!");
            return null;
        }
    }

    AudioSource AddCopyOfOrigional(AudioSource origional) {
        AudioSource source = origional.gameObject.AddComponent<AudioSource>();
        source.outputAudioMixerGroup = origional.outputAudioMixerGroup;
        source.volume = origional.volume;
        return source;
    }

    void EndFade() {
        Destroy(origionalSource);
        Destroy(this);
    }

    IEnumerator CrossFadeRoutine(float fadeTime) {
        if (newSource != null && origionalSource != null) {
            float counter = 0;
            float origionalVolume = origionalSource.volume;
            // A fadeTime of 0 skips the loop, so the new source jumps straight to the original
            // volume.
            while (counter < fadeTime) {
                origionalSource.volume = Mathf.Lerp(origionalVolume, 0, counter / fadeTime);
                // New volume rises as old falls, e.g. from 0.8 the new one goes 0 to 0.8.
                newSource.volume = origionalVolume-origionalSource.volume;
                yield return null;
                // Unscaled time is the default, so the fade still advances while Time.timeScale is
                // 0.
                if (scaledTime) {
                    counter += Time.deltaTime;
                }
                else {
                    counter += Time.unscaledDeltaTime;
                }
            }
            // Snaps the new source to the full original volume, because the loop ends before the
            // lerp reaches 1.
            newSource.volume = origionalVolume;
        }
        else {
            Debug.Log("ERROR: crossfade script is trying to run without two audio sources!?");
        }
        // EndFade also runs on the error path, so the component always removes itself.
        EndFade();
    }
}
