/*
 * Plays blowhole sounds from animation events through one AudioSource. The suck event plays the
 * source's own assigned clip. Charge, swallow and spit play their clips as one-shots at full
 * volume, and swallow stops the source first.
 */
using UnityEngine;

public class BlowHoleAudio : MonoBehaviour
{
    public AudioSource sfxSource;
    public AudioClip blowholeSwallow;
    public AudioClip blowholeCharge;
    public AudioClip blowholeSpit;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void ANIMEVENT_BlowholeSuck()
    {
        sfxSource.Play();
    }

    public void ANIMEVENT_BlowholeCharge()
    {
        sfxSource.volume = 1f;
        sfxSource.PlayOneShot(blowholeCharge);
    }

    public void ANIMEVENT_BlowholeSwallow()
    {
        sfxSource.Stop();
        sfxSource.volume = 1f;

        sfxSource.PlayOneShot(blowholeSwallow);
    }
    public void ANIMEVENT_BlowholeSpit()
    {
        sfxSource.volume = 1f;
        sfxSource.PlayOneShot(blowholeSpit);
    }
}
