/*
 * Plays this GameObject's AudioSource when an animation event calls ANIMEVENT_PLayAudio, and logs
 * an error if no source is found.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PlayAudioSourceOnEvent : MonoBehaviour {
    private AudioSource _source;
    public AudioSource MySource { 
        get {
            // Cached after the first successful lookup. A null result is looked up again on the
            // next access.
            if(_source == null){
                _source = GetComponent<AudioSource>();
            }
            return _source;
        }
    }

    public void ANIMEVENT_PLayAudio(){        
        if(MySource){
            MySource.Play();
        }
        else{
            Debug.LogError("No audio source");
        }
    }
}
