/*
 * Maps a player's total score to a level, using an inspector list of levels followed by endlessly
 * generated levels of a fixed size. Start turns each listed level's points into running totals,
 * and lookups compare the score against those totals. A score past the list's end yields a newly
 * built Level object on each call. The private test methods log pass or fail for fixed cases
 * through Debug.Log.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProgressManager : MonoBehaviour
{
  private static ProgressManager _mInstace = null;
  [SerializeField]
  [Tooltip("Number of points required when the player has completed all the levels in the list below")]
  private int defaultPointsIncrement;
  [SerializeField]
  [Tooltip("Levels must be in order")]
  private List<Level> levels;
  /// <summary>
  /// Sum of all listed levels' points, set in Start; scores at or above it get generated levels.
  /// </summary>
  private int maxAccumulatedPoints;

  public static ProgressManager Instance
  {
    get
    {
      if (ProgressManager._mInstace == null)
      {
        ProgressManager._mInstace = UnityEngine.Object.FindObjectOfType<ProgressManager>();
        // Unlike PointsRecorder, a created or found manager is not kept across scene loads.
        if (ProgressManager._mInstace == null)
          new GameObject("Progress Manager").AddComponent<ProgressManager>().SetAsInstance();
      }
      return ProgressManager._mInstace;
    }
  }

  private void Awake()
  {
    this.SetAsInstance();
  }

  private void SetAsInstance()
  {
    if (ProgressManager._mInstace != null)
    {
      if (ProgressManager._mInstace == this)
        return;
      Debug.LogError("[Progress Manager] There should not be multiple instances of this class in scene!");
      UnityEngine.Object.DestroyImmediate(this.gameObject);
    }
    else
      ProgressManager._mInstace = this;
  }

  private void Start()
  {
    // Lookups made before Start see every accumulatedPoints and maxAccumulatedPoints as 0, so
    // every score maps to a generated level.
    this.populateAccumulatedPoints();
  }

  private void populateAccumulatedPoints()
  {
    int runningTotal = 0;
    for (int index = 0; index < this.levels.Count; ++index)
    {
      // Example: pointsRequired of 3000 and 5000 give accumulated totals 3000 and 8000, and a
      // maximum of 8000.
      runningTotal += this.levels[index].pointsRequired;
      this.levels[index].accumulatedPoints = runningTotal;
    }
    this.maxAccumulatedPoints = runningTotal;
  }

  public Level getLevel(int totalScore)
  {
    if (totalScore >= this.maxAccumulatedPoints)
      return this.MakeNewlevel(totalScore);
    for (int index = 0; index < this.levels.Count; ++index)
    {
      // accumulatedPoints is an exclusive upper bound: with totals 3000 and 8000, a score of 2999
      // gets the first level and 3000 the second.
      if (totalScore < this.levels[index].accumulatedPoints)
        return this.levels[index];
    }
    return this.levels[this.levels.Count - 1];
  }

  public Level GetLevelFromLevel(int levelIndex, int totalScore)
  {
    // Any index outside the list is ignored and the level is derived from totalScore alone.
    return levelIndex >= 0 && levelIndex < this.levels.Count ? this.levels[levelIndex] : this.MakeNewlevel(totalScore);
  }

  private Level MakeNewlevel(int totalScore)
  {
    // Increments below 4000 are raised to 4000 and written back to the field, so the change lasts
    // for later calls.
    if (this.defaultPointsIncrement < 4000)
      this.defaultPointsIncrement = 4000;
    float incrementsPastEnd = (float) (totalScore - this.maxAccumulatedPoints) / this.defaultPointsIncrement;
    int levelsPastEnd = Mathf.CeilToInt(incrementsPastEnd);
    // An exact multiple moves one level further so the threshold stays strictly above the score.
    // With a maximum of 8000 and an increment of 5000, 12999 gives 0.9998, rounded up to 1,
    // threshold 13000; 13000 gives exactly 1, bumped to 2, threshold 18000.
    if (incrementsPastEnd % 1.0 == 0.0)
      ++levelsPastEnd;
    // Numbering continues from the list's count, so it follows on from the list only when listed
    // levels are numbered 1 to Count.
    int levelNumber = levelsPastEnd + this.levels.Count;
    int threshold = this.maxAccumulatedPoints + levelsPastEnd * this.defaultPointsIncrement;
    return new Level()
    {
      levelNumber = levelNumber,
      pointsRequired = this.defaultPointsIncrement,
      accumulatedPoints = threshold,
      rewardWeight = 1f
    };
  }

  public bool nextLevelAcheived(int totalScore, int scoreThisRound)
  {
    // True whenever adding the round changes the level number: with two listed levels and the
    // example above, 12999 plus 1 goes from level 3 to level 4; a round of 0 is always false.
    return this.getLevel(totalScore).levelNumber != this.getLevel(totalScore + scoreThisRound).levelNumber;
  }

  /// <summary>
  /// Expected results match only one inspector level list and increment; other inspector data gives
  /// different results.
  /// </summary>
  private void TestNextLevel()
  {
    this.TestNextLevel(0, 100, false);
    this.TestNextLevel(0, 2999, false);
    this.TestNextLevel(0, 3000, true);
    this.TestNextLevel(0, 3001, true);
    this.TestNextLevel(2997, 2, false);
    this.TestNextLevel(2998, 2, true);
    this.TestNextLevel(2999, 1, true);
    this.TestNextLevel(3000, 0, false);
    this.TestNextLevel(7997, 2, false);
    this.TestNextLevel(7998, 2, true);
    this.TestNextLevel(7999, 1, true);
    this.TestNextLevel(3000, 5000, true);
    this.TestNextLevel(8000, 1, false);
    this.TestNextLevel(0, 6000, true);
    this.TestNextLevel(297000, this.defaultPointsIncrement, true);
  }

  private void TestNextLevel(int currentTotal, int newPointsThisRound, bool expectedResult)
  {
    // On failure the check is computed again to print the actual value.
    if (expectedResult == this.nextLevelAcheived(currentTotal, newPointsThisRound))
      Debug.Log("<color=green>PASS</color>");
    else
      Debug.Log("<color=red>FAILED expected " + expectedResult + " returned " + this.nextLevelAcheived(currentTotal, newPointsThisRound) + " for values currentTotal=" + currentTotal + " newPointsThisRound=" + newPointsThisRound + "</color>");
  }

  private void TestGetLevel()
  {
    this.TestGetLevel("Test 1", 0, 1);
    this.TestGetLevel("Test 2", 2999, 1);
    this.TestGetLevel("Test 3", 3000, 2);
    this.TestGetLevel("Test 4", 3001, 2);
    this.TestGetLevel("Test 5", 4001, 2);
    this.TestGetLevel("Test 6", 7999, 2);
    this.TestGetLevel("Test 7", 8000, 3);
    this.TestGetLevel("Test 8", 8001, 3);
    this.TestGetLevel("Test 9", 9500, 3);
    this.TestGetLevel("Test 10", 19500, 4);
    this.TestGetLevel("Test 11", 219500, 12);
    this.TestGetLevel("Test 12", 1219500, 32);
    this.TestGetLevel("Test 13", 296999, 13);
    this.TestGetLevel("Test 14", 297000, 14);
    this.TestGetLevel("Test 15", 297001, 14);
    this.TestGetLevel("Test 16", 296999 + this.defaultPointsIncrement, 14);
    this.TestGetLevel("Test 17", 297000 + this.defaultPointsIncrement, 15);
    this.TestGetLevel("Test 18", 297001 + this.defaultPointsIncrement, 15);
  }

  private void TestGetLevel(string testTitle, int totalScore, int expectedLevelNumber)
  {
    if (expectedLevelNumber == this.getLevel(totalScore).levelNumber)
      Debug.Log("<color=green>" + testTitle + " - PASS</color>");
    else
      Debug.Log("<color=red>" + testTitle + " - FAILED expected " + expectedLevelNumber + " returned " + this.getLevel(totalScore).levelNumber + " for values totalScore=" + totalScore + "</color>");
  }

  private void PrintLevelDetails(Level level, string name)
  {
    // Logs every field of a level under the given label.
    Debug.Log(name + " Level Number = " + level.levelNumber + " pointsRequired = " + level.pointsRequired + " accumulatedPoints = " + level.accumulatedPoints + " reward weight = " + level.rewardWeight);
  }
}
