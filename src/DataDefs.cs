/*
 * Shared tuning constants for rewards, reminder intervals and the rating score threshold, plus the
 * random watched-ad reward.
 */
using UnityEngine;


public class DataDefs
{
    public const int kRewardVal_AdsMin = 8;
    public const int kRewardVal_AdsMax = 16;
    public const int kRewardVal_FreeGiftDefault = 100;

    public const int kGamesPerReminder = 5;
    public const int kGiftsPerReminder = 5;
    public const int kGamesPerGachaReminder = 3;


    public const float kMinHighScorePercent_Rate = 0.7f;

    public static int Reward_WatchedAd()
    {
        // The int overload of Random.Range excludes its max, hence the +1.
        return (Random.Range(kRewardVal_AdsMin, kRewardVal_AdsMax + 1) * 10); // 80 to 160
    }
}
