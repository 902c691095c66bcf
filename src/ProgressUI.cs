using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The end screen's map progress: fills from the lifetime points before this run to the points
/// after it, over ProgressManager's levels. Crossing a level goal stops the fill for the goal
/// chest; DoOnEnable then fills the rest from the new level. The end of the fill hands over to the
/// end-of-run offers.
/// </summary>
public class ProgressUI : MonoBehaviour
{
    public Image fill;
    public Text levelLabel;
    public float fillDuration = 1.5f;

    /// <summary>
    /// Set when the fill stopped at a level goal and still has to finish (points beyond the goal,
    /// and the hand-over to the offers); the HUD then calls DoOnEnable once the chest closes.
    /// </summary>
    public bool needsToRunAgain;

    int _shownTotal;
    int _targetTotal;

    /// <summary>
    /// The run's points are already in TotalPoints (PointsRecorder.UpdateSaveData), so the fill
    /// starts at the total without them.
    /// </summary>
    public void Setup()
    {
        StopAllCoroutines();
        needsToRunAgain = false;
        _targetTotal = SaveData.Instance.TotalPoints;
        _shownTotal = _targetTotal - PointsRecorder.Instance.Points;
        Show(ProgressManager.Instance.getLevel(_shownTotal), _shownTotal);
    }

    public void StartProgress()
    {
        StopAllCoroutines();
        StartCoroutine(Fill());
    }

    public void DoOnEnable()
    {
        needsToRunAgain = false;
        StartProgress();
    }

    /// <summary>
    /// Fills within the level the shown total is in, on unscaled time. At the level's goal it
    /// flags the map goal and opens the chest panel instead of finishing.
    /// </summary>
    IEnumerator Fill()
    {
        Level level = ProgressManager.Instance.getLevel(_shownTotal);
        Show(level, _shownTotal);
        int from = _shownTotal;
        int to = Mathf.Min(_targetTotal, level.accumulatedPoints);
        float time = 0;
        while (time < fillDuration)
        {
            yield return null;
            time += Time.unscaledDeltaTime;
            Show(level, Mathf.RoundToInt(Mathf.Lerp(from, to, time / fillDuration)));
        }
        _shownTotal = to;

        if (to >= level.accumulatedPoints)
        {
            OfferPanels.inst.mapGoalReached = true;
            needsToRunAgain = true;
            HUD_Manager.Instance.ShowPickChestPanel();
        }
        else
        {
            HUD_Manager.Instance.ProgressUIMapFillComplete();
        }
    }

    void Show(Level level, int total)
    {
        fill.fillAmount = (float)(total - (level.accumulatedPoints - level.pointsRequired)) / level.pointsRequired;
        levelLabel.text = level.levelNumber.ToString();
    }
}
