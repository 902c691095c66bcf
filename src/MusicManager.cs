/*
 * Keeps one persistent audio manager that plays and loops background music, routes it through
 * mixer snapshots per game state, and plays pitch-varied button and HUD one-shots. Player on/off
 * choices for music and effects live in PlayerPrefs and are re-applied to the mixer in Start and
 * whenever a setting changes. Static entry points go through the lazily found Instance and do
 * nothing when no manager exists. The last audible game state is remembered so that switching
 * music back on restores it, and each crossfade hands back the AudioSource that later calls must
 * use.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class MusicManager : MonoBehaviour
{
  /// <summary>
  /// PlayerPrefs keys holding 1 for on and 0 for off; a missing key reads as on.
  /// </summary>
  private const string ppKey_MusicOn = "musicKey";
  private const string ppKey_SFXOn = "sfxKey";
  /// <summary>
  /// Filled by the Instance getter, which runs Init each time a lookup fills it.
  /// </summary>
  private static MusicManager m_instance = null;
  [Header("Audio Sources")]
  public AudioSource musicSource;
  public AudioSource buttonSource;
  public AudioSource HudEffectsSource;
  public AudioSource FixedPitchSource;
  [Header("Audio Mixer Groups")]
  public AudioMixerGroup group_Menu;
  public AudioMixerGroup defaultUIMixer;
  public AudioMixerGroup startUIMixer;
  public AudioMixerGroup group_Menu_Chill;
  [Header("Mute Toggle Snapshots")]
  public AudioMixerSnapshot snap_SfxOn;
  public AudioMixerSnapshot snap_SfxOff;
  [Header("Game State Snapshots")]
  public AudioMixerSnapshot snap_State_Menu;
  public AudioMixerSnapshot snap_State_MenuChill;
  public AudioMixerSnapshot snap_State_MenuChill_Low;
  public AudioMixerSnapshot snap_State_GamePlay;
  public AudioMixerSnapshot snap_State_GamePlay_Powerup;
  public AudioMixerSnapshot snap_State_SpecialEvent;
  public AudioMixerSnapshot snap_State_EndScreen;
  public AudioMixerSnapshot snap_State_NoMusic;
  [Range(0.0f, 1f)]
  public float snapshotTransitionTime = 0.5f;
  [Range(0.0f, 1f)]
  public float snapshotTransitionTimeChill = 0.25f;
  public AudioClip musicTrack_Main;
  public AudioClip musicTrack_Special;
  [Header("Music Tracks")]
  public float musicLoopDelay = 3f;
  /// <summary>
  /// Passed as the last CrossFade argument when DoLoop starts the main track.
  /// </summary>
  public float musicLoopoffset = 1.1f;
  [Header("SoundFX Isoltaed")]
  public AudioClip sfx_Theme_Anticipate;
  public AudioClip sfx_CycleCharacter;
  [Header("Button Sounds")]
  public MusicManager.AudioClipPitchVariance VariedSound_StartGame;
  public MusicManager.AudioClipPitchVariance VariedSound_Purchase;
  public MusicManager.AudioClipPitchVariance VariedSound_PlayAs;
  public MusicManager.AudioClipPitchVariance VariedSound_Paper;
  public MusicManager.AudioClipPitchVariance VariedSound_Metal;
  public MusicManager.AudioClipPitchVariance VariedSound_Default;
  [Header("Hud Effects Sounds")]
  public MusicManager.AudioClipPitchVariance hudEffect_Swoosh;
  public MusicManager.AudioClipPitchVariance hudEffect_InfoBar;
  /// <summary>
  /// Last state applied while music was on, never NoMusic; as an enum field it starts as Menu, the
  /// first member, so a first restore goes to the menu snapshot.
  /// </summary>
  private MusicManager.audioState lastState;

  public bool Music_isOn
  {
    get
    {
      return PlayerPrefs.GetInt(ppKey_MusicOn, 1) == 1;
    }
    set
    {
      // The preference is written before the mute toggle because the toggle re-reads Music_isOn
      // and would otherwise still see the old value.
      PlayerPrefs.SetInt(ppKey_MusicOn, value ? 1 : 0);
      PlayerPrefs.Save();
      this.SetChanelMuteToggle(MusicManager.AudioChannels.Music, value);
    }
  }

  public bool SFX_isOn
  {
    get
    {
      return PlayerPrefs.GetInt(ppKey_SFXOn, 1) == 1;
    }
    set
    {
      PlayerPrefs.SetInt(ppKey_SFXOn, value ? 1 : 0);
      // Same order as the music setter: the value is stored first so SetChanelMuteToggle sees it.
      this.SetChanelMuteToggle(MusicManager.AudioChannels.SFX, value);
    }
  }

  public static MusicManager Instance
  {
    get
    {
      // Resolved lazily so static callers work from any scene; a manager found here is made
      // persistent through Init.
      if (MusicManager.m_instance == null)
      {
        MusicManager.m_instance = UnityEngine.Object.FindObjectOfType<MusicManager>();
        if (MusicManager.m_instance != null)
          MusicManager.m_instance.Init();
        else
          Debug.LogError("[Audio Manager] no music manager in scene!?");
      }
      return MusicManager.m_instance;
    }
  }

  private void Awake()
  {
    // A second manager loaded with a new scene destroys itself and starts no music.
    if (MusicManager.Instance != this)
    {
      UnityEngine.Object.Destroy(this.gameObject);
      return;
    }
    if (!this.Music_isOn)
      return;
    this.musicSource.Play();
  }

  private void Start()
  {
    // Re-applies both saved preferences to the mixer, then schedules DoLoop after musicLoopDelay
    // seconds; DoLoop itself does not check Music_isOn.
    this.SetChanelMuteToggle(MusicManager.AudioChannels.Music, this.Music_isOn);
    this.SetChanelMuteToggle(MusicManager.AudioChannels.SFX, this.SFX_isOn);
    this.Invoke("DoLoop", this.musicLoopDelay);
  }

  public static void PlayButtonSound(MusicManager.ButtonTypes buttonType)
  {
    if (MusicManager.Instance == null)
      return;
    MusicManager.Instance.ButtonSound(buttonType);
  }

  private void ButtonSound(MusicManager.ButtonTypes buttonType)
  {
    // Button clicks are dropped while effects are off, before any clip lookup.
    if (this.buttonSource == null || !this.SFX_isOn)
      return;
    // The mixer group is reset on every call because StartGame switches the source to
    // startUIMixer, and that choice would otherwise carry over to later buttons.
    this.buttonSource.outputAudioMixerGroup = this.defaultUIMixer;
    MusicManager.AudioClipPitchVariance clipPitchVariance;
    switch (buttonType)
    {
      case MusicManager.ButtonTypes.StartGame:
        clipPitchVariance = this.VariedSound_StartGame;
        this.buttonSource.outputAudioMixerGroup = this.startUIMixer;
        break;
      case MusicManager.ButtonTypes.PlayAs:
        clipPitchVariance = this.VariedSound_PlayAs;
        break;
      case MusicManager.ButtonTypes.Purchase:
        clipPitchVariance = this.VariedSound_Purchase;
        break;
      case MusicManager.ButtonTypes.Metal:
        clipPitchVariance = this.VariedSound_Metal;
        break;
      case MusicManager.ButtonTypes.Paper:
        clipPitchVariance = this.VariedSound_Paper;
        break;
      default:
        // Every enum member has its own case, so this is reached only by a value cast from an
        // integer outside the enum.
        clipPitchVariance = this.VariedSound_Default;
        break;
    }
    if (clipPitchVariance == null)
      Debug.LogWarning("Button sound (" + buttonType + ") has no audio clip");
    else
      this.PlayVariedPitchClip(clipPitchVariance, this.buttonSource);
  }

  public static void PlayHudEffect(MusicManager.HudEffectSounds buttonType)
  {
    if (MusicManager.Instance == null)
      return;
    MusicManager.Instance.HudEffect(buttonType);
  }

  private void HudEffect(MusicManager.HudEffectSounds effectType)
  {
    // Unlike ButtonSound, this path does not consult SFX_isOn before playing.
    if (this.buttonSource == null)
      return;
    MusicManager.AudioClipPitchVariance clipPitchVariance;
    switch (effectType)
    {
      case MusicManager.HudEffectSounds.Swoosh:
        clipPitchVariance = this.hudEffect_Swoosh;
        break;
      case MusicManager.HudEffectSounds.InfoBar:
        clipPitchVariance = this.hudEffect_InfoBar;
        break;
      default:
        // Both enum members have cases; only an out-of-range cast value falls back to the swoosh
        // sound.
        clipPitchVariance = this.hudEffect_Swoosh;
        break;
    }
    if (clipPitchVariance == null)
      Debug.LogWarning("Hud effect sound (" + effectType + ") has no audio clip");
    else
      this.PlayVariedPitchClip(clipPitchVariance, this.HudEffectsSource);
  }

  private void Init()
  {
    // Keeps the manager and its sources alive across scene loads, so Awake in a later scene finds
    // this one as Instance.
    UnityEngine.Object.DontDestroyOnLoad(this);
  }

  public static void SetSpecialMusic(bool on, bool isPlayerDead = false)
  {
    if (MusicManager.Instance == null)
      return;
    if (on)
    {
      MusicManager.SetCurrentState(MusicManager.audioState.Gameplay_Powerup);
      // CrossFade returns the AudioSource now carrying the track, which must replace musicSource
      // so snapshot routing and LoopMusic act on it.
      MusicManager.Instance.musicSource = AudioCrossFade.CrossFade(MusicManager.Instance.musicSource, MusicManager.Instance.musicTrack_Special, 0f, false, false, 0f);
    }
    else
    {
      // After a death the mixer state is left as it was and only the track switches back to the
      // main music.
      if (!isPlayerDead)
        MusicManager.SetCurrentState(MusicManager.audioState.Gameplay);
      MusicManager.Instance.musicSource = AudioCrossFade.CrossFade(MusicManager.Instance.musicSource, MusicManager.Instance.musicTrack_Main, 1f, true, false, 0f);
    }
  }

  private void DoLoop()
  {
    this.musicSource = AudioCrossFade.CrossFade(this.musicSource, this.musicTrack_Main, 0.5f, true, false, this.musicLoopoffset);
    // The loop coroutine starts right after the first crossfade and runs for the manager's
    // lifetime.
    this.StartCoroutine(this.LoopMusic(1f, 1f));
  }

  private IEnumerator LoopMusic(float loopHeadstart, float loopFadeTime = 1f)
  {
    // If the clip is shorter than headstart plus fade, the headstart is dropped: for a 1.5 s clip
    // with 1 s each, every frame would otherwise meet the restart condition, while with headstart
    // 0 the restart waits until 0.5 s.
    if (this.musicSource.clip.length - loopHeadstart - loopFadeTime < 0f)
      loopHeadstart = 0.0f;
    while (true)
    {
      // Checked every frame: with a 120 s clip, headstart 1 and fade 1, the crossfade onto the
      // same clip begins once playback reaches 118 s; musicSource is re-read each frame so the
      // check follows the returned source.
      if (this.musicSource.time + loopHeadstart + loopFadeTime >= this.musicSource.clip.length)
        this.musicSource = AudioCrossFade.CrossFade(this.musicSource, this.musicSource.clip, loopFadeTime, false, false, 0.0f);
      yield return null;
    }
  }

  public static void SetCurrentState(MusicManager.audioState state)
  {
    if (MusicManager.Instance != null)
      MusicManager.Instance.SetState(state);
    else
      Debug.LogWarning("No audio manager in scene!");
  }

  private void SetState(MusicManager.audioState state)
  {
    float transitionTime = this.snapshotTransitionTime;
    // Example: going from Menu to Menu_Chill uses snapshotTransitionTimeChill (0.25 s by default)
    // instead of snapshotTransitionTime (0.5 s).
    if (this.lastState == MusicManager.audioState.Menu && (state == MusicManager.audioState.Menu_Chill || state == MusicManager.audioState.Menu_Chill_Low))
      transitionTime = this.snapshotTransitionTimeChill;
    else if ((state == MusicManager.audioState.Menu_Chill || state == MusicManager.audioState.Menu_Chill_Low) && state == MusicManager.audioState.Menu)
      transitionTime = this.snapshotTransitionTimeChill;
    // With music off, any requested state lands on the NoMusic snapshot and lastState is not
    // updated, so a state asked for while muted is not remembered.
    if (!this.Music_isOn)
    {
      this.snap_State_NoMusic.TransitionTo(transitionTime);
    }
    else
    {
      // NoMusic is never stored, so re-enabling music restores the last audible state rather than
      // silence.
      if (state != MusicManager.audioState.NoMusic)
        this.lastState = state;
      switch (state)
      {
        case MusicManager.audioState.Menu:
          // Each case both routes the music source to a mixer group and moves to a snapshot; the
          // gameplay states share the menu group while EndScreen uses the chill group.
          this.musicSource.outputAudioMixerGroup = this.group_Menu;
          this.snap_State_Menu.TransitionTo(transitionTime);
          break;
        case MusicManager.audioState.Menu_Chill:
          this.musicSource.outputAudioMixerGroup = this.group_Menu_Chill;
          this.snap_State_MenuChill.TransitionTo(transitionTime);
          break;
        case MusicManager.audioState.Menu_Chill_Low:
          this.musicSource.outputAudioMixerGroup = this.group_Menu_Chill;
          this.snap_State_MenuChill_Low.TransitionTo(transitionTime);
          break;
        case MusicManager.audioState.Gameplay:
          this.musicSource.outputAudioMixerGroup = this.group_Menu;
          this.snap_State_GamePlay.TransitionTo(transitionTime);
          break;
        case MusicManager.audioState.Gameplay_Powerup:
          this.musicSource.outputAudioMixerGroup = this.group_Menu;
          this.snap_State_GamePlay_Powerup.TransitionTo(transitionTime);
          break;
        case MusicManager.audioState.EndScreen:
          this.musicSource.outputAudioMixerGroup = this.group_Menu_Chill;
          this.snap_State_EndScreen.TransitionTo(transitionTime);
          break;
        case MusicManager.audioState.NoMusic:
          this.snap_State_NoMusic.TransitionTo(transitionTime);
          break;
      }
    }
  }

  /// <summary>
  /// soundOn is passed through as each channel's active flag: false silences both, true brings them
  /// back; the overload below still keeps a channel off while its player setting is off.
  /// </summary>
  public void PauseAllSound(bool soundOn)
  {
    this.SetChanelMuteToggle(MusicManager.AudioChannels.Music, soundOn);
    this.SetChanelMuteToggle(MusicManager.AudioChannels.SFX, soundOn);
  }

  private void SetChanelMuteToggle(MusicManager.AudioChannels channel, bool active)
  {
    // Only an on request is filtered against the preferences; an off request always goes through.
    if (active)
    {
      if (channel == MusicManager.AudioChannels.SFX && !this.SFX_isOn)
        active = false;
      else if (channel == MusicManager.AudioChannels.Music && !this.Music_isOn)
        active = false;
    }
    this.SetChanelMuteToggle(channel, active, this.snapshotTransitionTime);
  }

  private void SetChanelMuteToggle(MusicManager.AudioChannels channel, bool active, float transitionTime)
  {
    // Only the SFX branch uses transitionTime; the music branch takes its timing from SetState.
    switch (channel)
    {
      case MusicManager.AudioChannels.Music:
        if (active)
        {
          // Restoring music replays lastState through SetState, which checks Music_isOn again
          // before picking a snapshot.
          this.SetState(this.lastState);
          break;
        }
        // Silencing goes through the NoMusic state, which SetState does not store, so lastState
        // survives the mute.
        this.SetState(MusicManager.audioState.NoMusic);
        break;
      case MusicManager.AudioChannels.SFX:
        if (active)
        {
          this.snap_SfxOn.TransitionTo(transitionTime);
          break;
        }
        this.snap_SfxOff.TransitionTo(transitionTime);
        break;
    }
  }

  private void PlayVariedPitchClip(
    MusicManager.AudioClipPitchVariance variedClip,
    AudioSource source)
  {
    if (source == null || variedClip == null)
    {
      Debug.LogError("missing clip or audio source, cant play");
    }
    else
    {
      // Pitch is 1 plus a uniform offset within plus or minus pitchRange: a range of 0.1 gives
      // pitches from 0.9 to 1.1, and 0 or less gives exactly 1. The pitch stays on the source
      // until the next call sets it.
      source.pitch = variedClip.pitchRange > 0f ? 1f + UnityEngine.Random.Range(-variedClip.pitchRange, variedClip.pitchRange) : 1f;
      source.PlayOneShot(variedClip.clip);
    }
  }

  public void PlayIsolatedClip(AudioClip clip, float pitch = 1f)
  {
    if (clip == null)
    {
      Debug.LogError("missing clip, cant play");
    }
    else
    {
      // Pitch is set on every call so an earlier caller's pitch never carries over; this path is
      // not gated by SFX_isOn.
      this.FixedPitchSource.pitch = pitch;
      this.FixedPitchSource.PlayOneShot(clip);
    }
  }

  public enum AudioChannels
  {
    Music,
    SFX,
  }

  public enum ButtonTypes
  {
    Paper,
    StartGame,
    Purchase,
    PlayAs,
    Metal,
  }

  public enum HudEffectSounds
  {
    Swoosh,
    InfoBar,
  }

  public enum audioState
  {
    Menu,
    Gameplay,
    EndScreen,
    Gameplay_Powerup,
    Menu_Chill,
    NoMusic,
    Menu_Chill_Low,
  }

  [Serializable]
  public class AudioClipPitchVariance
  {
    public AudioClip clip;
    /// <summary>
    /// Half-width of the random pitch offset, limited to 0 to 1 in the inspector.
    /// </summary>
    [Range(0.0f, 1f)]
    public float pitchRange;
  }
}
