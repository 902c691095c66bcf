using System;

/// <summary>
/// Shows clams: this run's from PointsRecorder, the lifetime total from SaveData, and as the best
/// the most clams collected in one run.
/// </summary>
public class ScoreDisplayStars : ScoreDisplayGeneric {

    protected override void addEventListeners(Action<int> gameplayUpdated, Action<int> totalUpdated) {
        PointsRecorder.Instance.StarsUpdated += gameplayUpdated;
        LevelManager.onStarsChanged += totalUpdated;
    }

    /// <summary>
    /// The recorder is gone once the game is shutting down, so it is only unhooked while it exists.
    /// </summary>
    protected override void removeEventListeners(Action<int> gameplayUpdated, Action<int> totalUpdated) {
        if (PointsRecorder.Instance != null) {
            PointsRecorder.Instance.StarsUpdated -= gameplayUpdated;
        }
        LevelManager.onStarsChanged -= totalUpdated;
    }

    protected override int GetScoreTotal() {
        return SaveData.Instance.TotalStars;
    }

    protected override int GetScoreGameplay() {
        return PointsRecorder.Instance.Stars;
    }

    protected override int GetScoreHighScore() {
        return SaveData.Instance.statStars.max;
    }
}
