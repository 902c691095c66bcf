/*
 * Gives animation events two methods that play the swoosh and info-bar HUD sounds through
 * MusicManager.
 */
using UnityEngine;

public class UiHudAnimEventSound : MonoBehaviour {
    public void ANIMEVENT_SoundQue_Swoosh() {
        MusicManager.PlayHudEffect(MusicManager.HudEffectSounds.Swoosh);
    }

    public void ANIMEVENT_SoundQue_InfoBarEnable() {
        MusicManager.PlayHudEffect(MusicManager.HudEffectSounds.InfoBar);
    }
}
