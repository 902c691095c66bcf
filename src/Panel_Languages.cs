using System;
using UnityEngine;

/// <summary>
/// The language list, opened from the options. It sits on the HUD's PanelLanguages object, which
/// the HUD shows and hides, so opening and closing go through HUD_Manager.BUTTON_Languages to keep
/// the HUD's flag in step.
/// </summary>
public class Panel_Languages : MonoBehaviour
{
    public static Panel_Languages inst;

    void Awake()
    {
        inst = this;
    }

    public void Show(bool show)
    {
        if (show != gameObject.activeSelf)
        {
            HUD_Manager.Instance.BUTTON_Languages();
        }
        BackButtonHandler.Instance.State = show ? GameState.Language : GameState.Settings;
    }

    /// <summary>
    /// For the language buttons, each with its code as a fixed argument, e.g. "EN".
    /// </summary>
    public void BUTTON_SetLanguage(string code)
    {
        LocM.inst.SwitchLanguage((LanguageCode)Enum.Parse(typeof(LanguageCode), code, true));
    }
}
