using UnityEngine;

/// <summary>
/// Reference containing constants for all of the ids generated for the game
/// inside the game console. The values all come from the games services information
/// that is generated, and is listed on the configuration screen of the services.
///
/// This is generated automagically, do not edit or modify the contents of this file.
/// </summary>
public static class GPGSIds {

public const string leaderboard_ink_or_swim_clams = "YOUR_CLAMS_LEADERBOARD_ID"; // <h2>Ink or Swim Clams</h2>
public const string leaderboard_ink_or_swim_points = "YOUR_POINTS_LEADERBOARD_ID"; // <h2>Ink or Swim Points</h2>
}// end of GPGSIds
