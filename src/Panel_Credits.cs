using UnityEngine;

/// <summary>
/// The credits, opened from the options; the back button closes them back to the options.
/// </summary>
public class Panel_Credits : MonoBehaviour
{
    public static Panel_Credits inst;

    public GameObject root;

    void Awake()
    {
        inst = this;
    }

    public void Show(bool show)
    {
        root.SetActive(show);
        BackButtonHandler.Instance.State = show ? GameState.Titles : GameState.Settings;
    }
}
