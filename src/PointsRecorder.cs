/*
 * Tracks the current round's stars and points, raises events when either changes, and commits them
 * to SaveData at round end. A single persistent instance is found or created on demand, and once
 * any recorder has been destroyed the getter stops creating new ones.
 */
using System;
using UnityEngine;

public class PointsRecorder : MonoBehaviour
{
  private static PointsRecorder _mInstace = null;
  /// <summary>
  /// Once set, Instance returns null instead of creating a holder whenever no instance is cached.
  /// </summary>
  private static bool applicationIsQuitting = false;
  private int _starsThisRound;
  private int _pointsThisRound;
  private bool _newScoreThisRound;

  public static PointsRecorder Instance
  {
    get
    {
      if (PointsRecorder._mInstace == null)
      {
        if (PointsRecorder.applicationIsQuitting)
          return null;
        PointsRecorder._mInstace = UnityEngine.Object.FindObjectOfType<PointsRecorder>();
        if (PointsRecorder._mInstace == null)
          new GameObject("Point Holder").AddComponent<PointsRecorder>().SetAsInstance();
      }
      return PointsRecorder._mInstace;
    }
  }

  private void Awake()
  {
    this.SetAsInstance();
  }

  private void SetAsInstance()
  {
    // Any other object calling this while an instance is stored is destroyed immediately;
    // DontDestroyOnLoad is reached only when the stored object calls a second time.
    if (PointsRecorder._mInstace != null)
    {
      if (PointsRecorder._mInstace == this)
      {
        UnityEngine.Object.DontDestroyOnLoad(this);
      }
      else
      {
        Debug.LogError("[Points Recorder] There should not be multiple instances of this class in scene!");
        UnityEngine.Object.DestroyImmediate(this.gameObject);
      }
    }
    else
      PointsRecorder._mInstace = this;
  }

  public void OnDestroy()
  {
    PointsRecorder.applicationIsQuitting = true;
  }

  /// <summary>
  /// Listeners hear about the zeroed values only when updateUI is true.
  /// </summary>
  public void Reset(bool updateUI = false)
  {
    this._starsThisRound = 0;
    this._pointsThisRound = 0;
    this._newScoreThisRound = false;
    if (!updateUI)
      return;
    if (this.StarsUpdated != null)
      this.StarsUpdated(this._starsThisRound);
    if (this.PointsUpdated == null)
      return;
    this.PointsUpdated(this._pointsThisRound);
  }

  public int Stars
  {
    get
    {
      return this._starsThisRound;
    }
  }

  public int Points
  {
    get
    {
      return this._pointsThisRound;
    }
  }

  public bool NewHighScore
  {
    get
    {
      return this._newScoreThisRound;
    }
  }

  public int HighScore
  {
    get
    {
      return SaveData.Instance.HighScore;
    }
  }

  public event Action<int> StarsUpdated;

  public void AddStar(int num = 1)
  {
    this._starsThisRound += num;
    if (this.StarsUpdated == null)
      return;
    this.StarsUpdated(this._starsThisRound);
  }

  /// <summary>
  /// These stars go straight into the saved total, not the round count, so the event reports the
  /// unchanged round figure.
  /// </summary>
  public void AddStarsSpecial(int num = 1)
  {
    SaveData.Instance.TotalStars += num;
    if (this.StarsUpdated != null)
      this.StarsUpdated(this._starsThisRound);
    SaveData.Instance.SetDirty();
  }

  /// <summary>
  /// Adds the round's totals again on each call, so it belongs once per round; a new high score
  /// needs strictly more points than the stored one.
  /// </summary>
  public void UpdateSaveData()
  {
    SaveData.Instance.TotalStars += this.Stars;
    SaveData.Instance.TotalPoints += this.Points;
    if (this.Points > SaveData.Instance.HighScore)
    {
      SaveData.Instance.HighScore = this.Points;
      this._newScoreThisRound = true;
    }
    SaveData.Instance.statScore.LogStat(this.Points);
    SaveData.Instance.statStars.LogStat(this.Stars);
    Debug.LogWarning(string.Format("Stats: Run {2}, Avg Score {0:0.0}, Avg Stars {1:0.0}", SaveData.Instance.statScore.GetAverage(), SaveData.Instance.statStars.GetAverage(), SaveData.Instance.gamesPlayed));
    SaveData.Instance.AddNewLocalScore(this.Points);
    SaveData.Instance.SetDirty();
  }

  public event Action<int> PointsUpdated;

  public void AddPoints(int points)
  {
    // Zero and negative amounts are ignored and raise no event.
    if (points <= 0)
      return;
    this._pointsThisRound += points;
    if (this.PointsUpdated == null)
      return;
    this.PointsUpdated(this._pointsThisRound);
  }

  /// <summary>
  /// Clears only points; stars and the high-score flag are kept.
  /// </summary>
  public void ClearPoints()
  {
    this._pointsThisRound = 0;
    if (this.PointsUpdated == null)
      return;
    this.PointsUpdated(this._pointsThisRound);
  }
}
