using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD bar: the points and clams displays and the special-mode meter. A screen sets the pair
/// of display states it needs and returns to the pair before it when it closes; only one pair is
/// remembered.
/// </summary>
public class ScoreDisplayBarWrapper : MonoBehaviour
{
    public static ScoreDisplayBarWrapper Instance;

    public ScoreDisplayGeneric pointsDisplay;
    public ScoreDisplayGeneric clamsDisplay;
    public Image specialMeter;

    ScoreDisplayState _lastPoints = ScoreDisplayState.None;
    ScoreDisplayState _lastClams = ScoreDisplayState.None;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// None leaves that display as it is. A duration or delay of -1 shows the value at once.
    /// </summary>
    public static void SetHudState(ScoreDisplayState points, ScoreDisplayState clams = ScoreDisplayState.None,
        float durPoints = -1, float durClams = -1, float delayPoints = -1, float delayClams = -1)
    {
        Instance._lastPoints = Instance.pointsDisplay._curDisplayState;
        Instance._lastClams = Instance.clamsDisplay._curDisplayState;
        SetState(Instance.pointsDisplay, points, durPoints, delayPoints);
        SetState(Instance.clamsDisplay, clams, durClams, delayClams);
    }

    public static void ReturnHudState()
    {
        SetState(Instance.pointsDisplay, Instance._lastPoints, -1, -1);
        SetState(Instance.clamsDisplay, Instance._lastClams, -1, -1);
    }

    static void SetState(ScoreDisplayGeneric display, ScoreDisplayState state, float duration, float delay)
    {
        if (state != ScoreDisplayState.None)
        {
            display.SetState(state, duration, delay);
        }
    }

    /// <summary>
    /// The fraction of the special left, from 1 down to 0; at 0 the special is over and the meter
    /// hides.
    /// </summary>
    public void UpdateSpecial(float remaining)
    {
        specialMeter.fillAmount = remaining;
        if (remaining <= 0)
        {
            ShowSpecial(false);
        }
    }

    public void ShowSpecial(bool show)
    {
        specialMeter.gameObject.SetActive(show);
    }
}
