using System;

/// <summary>
/// Shows points: this run's from PointsRecorder, the lifetime total and the best run from SaveData.
/// </summary>
public class ScoreDisplayPoints : ScoreDisplayGeneric {

    protected override void addEventListeners(Action<int> gameplayUpdated, Action<int> totalUpdated) {
        PointsRecorder.Instance.PointsUpdated += gameplayUpdated;
        LevelManager.onPointsChanged += totalUpdated;
    }

    /// <summary>
    /// The recorder is gone once the game is shutting down, so it is only unhooked while it exists.
    /// </summary>
    protected override void removeEventListeners(Action<int> gameplayUpdated, Action<int> totalUpdated) {
        if (PointsRecorder.Instance != null) {
            PointsRecorder.Instance.PointsUpdated -= gameplayUpdated;
        }
        LevelManager.onPointsChanged -= totalUpdated;
    }

    protected override int GetScoreTotal() {
        return SaveData.Instance.TotalPoints;
    }

    protected override int GetScoreGameplay() {
        return PointsRecorder.Instance.Points;
    }

    protected override int GetScoreHighScore() {
        return SaveData.Instance.HighScore;
    }
}
