/*
 * A button switch for either music or sound effects. The IsOn property ties it to the matching
 * MusicManager flag, and a localized label mirrors that flag. Awake sets the label from the
 * current flag, and each press flips the flag and rewrites the label.
 */
using UnityEngine;


public class AudioOnToggle : MonoBehaviour
{
    public enum ToggleAudioType { sfx, music, };
    public ToggleAudioType AudioType;

    /// <summary>
    /// Reads and writes go straight to MusicManager.Instance, so the toggle holds no state of its
    /// own. The default branches run only for an AudioType value outside the two named ones, and
    /// they destroy the whole GameObject.
    /// </summary>
    private bool IsOn
    {
        get
        {
            switch (AudioType)
            {
                case ToggleAudioType.music: return MusicManager.Instance.Music_isOn;
                case ToggleAudioType.sfx: return MusicManager.Instance.SFX_isOn;
                default:
                    Debug.LogError("[Audio Toggle] Undefined Toggle type. destroying now!");
                    DestroyImmediate(this.gameObject);
                    return false;
            }
        }
        set
        {
            switch (AudioType)
            {
                case ToggleAudioType.music: MusicManager.Instance.Music_isOn = value; break;
                case ToggleAudioType.sfx: MusicManager.Instance.SFX_isOn = value; break;
                default:
                    Debug.LogError("[Audio Toggle] Undefined Toggle type. destroying now!");
                    DestroyImmediate(this.gameObject);
                    return;
            }
        }
    }

    public LocalizationLabel_Format myText;

    void Awake()
    {
        // IsOn needs a MusicManager, so without one the object is removed before the label is set.
        if (MusicManager.Instance == null) { Debug.LogError("[Audio Toggle] Toggle ius useless without music manager, destroying now"); DestroyImmediate(this.gameObject); return; }

        myText.PopulateText(IsOn ? "options_toggle_on" : "options_toggle_off");
    }


    public void BUTTON_ToggleValue()
    {
        IsOn = !IsOn;
        myText.PopulateText(IsOn ? "options_toggle_on" : "options_toggle_off");
    }

}
