using System;
using UnityEngine;

/// <summary>
/// The continue offer after a death: watch an ad to keep playing, or decline and end the run. The
/// answer goes to the callback given to Show, once.
/// </summary>
public class Panel_SaveLife : MonoBehaviour
{
    public static Panel_SaveLife inst;

    public GameObject root;

    Action<bool> _callback;

    void Awake()
    {
        inst = this;
    }

    public void Show(bool show, Action<bool> callback)
    {
        _callback = callback;
        root.SetActive(show);
    }

    /// <summary>
    /// The panel passes its own callback: the HUD's default one would grant clams instead.
    /// </summary>
    public void BUTTON_WatchAd()
    {
        HUD_Manager.Instance.BUTTON_WatchAd_SaveLife(Answer);
    }

    public void BUTTON_Decline()
    {
        Answer(false);
    }

    /// <summary>
    /// Hides first, then answers; a second answer (an ad finishing after a decline) is dropped.
    /// </summary>
    void Answer(bool saved)
    {
        Action<bool> callback = _callback;
        Show(false, null);
        if (callback != null)
        {
            callback(saved);
        }
    }
}
