/*
 * Holds the game's tuning values in a single scene-wide instance and runs its platform services:
 * Google Play Games sign-in, leaderboard reporting, Android local notifications and score sharing
 * with an analytics event. Awake must run first, because Start and the rest assume the instance
 * that claimed inst. Sign-in state is shared through the PlayerPrefs key "SocialConnected", which
 * ProcessAuthentication writes and Start reads. Pausing the app cancels every pending notification
 * and schedules a new set, and resuming records how long the pause lasted.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
public class GameManager : MonoBehaviour
{
	public static GameManager inst = null;
	public const string iTunesAppID = "YOUR_ITUNES_APP_ID";
	public bool awake = false;

	public enum LeaderboardType
	{
		Points = 0,
		Clams = 1
	}
	public enum NotificationType
	{
		FREE_GIFT_1 = 0,
		FREE_GIFT_2 = 1,
		FREE_GIFT_3 = 2,
		FREE_GIFT_4 = 3
	}

	/// <summary>
	/// The first instance claims inst. Any later copy sets awake to false so its Start returns at
	/// once; the copy is left in the scene.
	/// </summary>
	void Awake ()
	{
		if (inst == null) {
			inst = this;
			awake = true;
		} else {
			awake = false;
			return;
		}
	}

	#region systems
	[Header("Skip Menu this run")]
	public bool skipMenuThisRun = false;
	private DateTime pauseTime; // time when the game was last paused
	private TimeSpan lastPauseDuration;// amount of time last pause lasted
	private bool awakeFromPause;

	void Start()
	{
		if (!awake)
			return;

		Debug.Log ("PlayGamesClientConfiguration... ");

		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.Build();
		
		//* create the Google Play Games platform
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();

		//* authenticate and register a ProcessAuthentication callback
		int socialConnected = PlayerPrefs.GetInt("SocialConnected", 0);
		print ("~~~ socialConnected " + socialConnected);
		// The key is 0 when never set and 1 after a success, so sign-in starts on its own in those
		// cases. After a failure it holds -1, and only a call to Authenticate tries again.
		if (socialConnected == 0 || socialConnected == 1) {
			Social.localUser.Authenticate (ProcessAuthentication);
		}
	}

	public void Authenticate()
	{
		Social.localUser.Authenticate (ProcessAuthentication);
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// Pending notifications are cancelled on both pause and resume. A resumed game then shows
		// no stale reminders, and each pause schedules one new set instead of adding to an older
		// one.
		CancelAllNotifications ();

		if (pauseStatus == true) {
			if (CanSendNotifications()) {
				SetupNotifications ();
			} else {
				Debug.Log("Notifications are disabled");
			}

			// get current time (when game was paused)
			pauseTime = GetNowTime();

		} else {
			// when game was resumed after pause...
			awakeFromPause = true;

			// calc pause duration
			lastPauseDuration = GetNowTime() - pauseTime;
		}
	}
	
	/// <summary>
	/// Single source of local time for pause timing and notification delays.
	/// </summary>
	DateTime GetNowTime()
	{
		return DateTime.Now; 
	}

	public void ShowAlert(string languageKeyBody, string languageKeyHeader)
	{
		Prime31.EtceteraAndroid.showAlert(Language.Get(languageKeyHeader, false), Language.Get(languageKeyBody, false), Language.Get("okay", true));
	}
	#endregion

	[Header("Offer: Minimum mins playtime before Rate Us")]
	public int offers_MinMinsBeforeRateUs = 30;
	[Header("Offer System: Allow offers after Mystery Chest")]
	public bool offers_AllowAfterMysteryChest = true;
	[Header("Offer System: Runs before Dbl Clams Offer")]
	public int numRunsBeforeDblClamsOffer = 7;
	[Header("Offer System: Clams in run before Dbl Clams Offer")]
	public int minClamsForDblClamsOffer = 10;
	[Header("Offer System: Mins before Robber is available")]
	public int offerMinutesBforeRobberAvailable = 10;
	[Header("Offer System: Run Frequency for Robber inclusion")]
	public int offerRunsRobberAvailable = 4;
	[Header("Offer: Min Points To Show Offer")]
	public int offer_MinPointsToShow = 50;

	[Header("Auto Continue: Max Score threshold")]
	public int ac_MaxScore = 150;
	[Header("Auto Continue: Max Seconds threshold")]
	public int ac_MaxSecs = 30;

	[Header("Paid Continue: Min Score threshold")]
	public int cont_MinScore = 350;
	[Header("Paid Continue: Min Plays")]
	public int cont_MinPlays = 3;
	[Header("Paid Continue: Min Avg Score % (0 is off)")]
	[Range(0f, 1f)]
	public float cont_MinAvgPerc = 0.30f;
	
	[Header("Wheel Spin: Cost per theme in clams")]
	public int costWheelSpin = 250;

	[Header("Wheel Spin: Min Clams For Remimder")]
	public int minClamsforReminder = 150;

	[Header("Try Again: Stop using after run X per session")]
	public float tryAgainMaxPlays = 2;


	[Header("Special Boost: Number of runs Active")]
	public int specialBoostNumRuns = 5;

	[Header("Crabzy: Warning exclamation duration")]
	[Range(0f, 3f)]
	public float crabWarningDelay = 2f;

	[Header("Free Gift: Under this val kicks in dbl offer")]
	public int freeGiftMaxThresholdOffer = 200;

	[Header("Free Gift: Reward Clams ")]
	public int[] freeGiftRewards = new int[]{250};

	[Header("Free Gift: Times by Mins")]
	public int[] freeGiftMinsBreakdown = new int[]{0, 5, 10, 30, 60, 180, 360};
	[Header("Watch Ad: Reward Clams ")]
	public int watchAdRewards = 120;
	
	[Header("GameOver: Coral Kill radius ")]
	[Range(1f,6f)]
	public float coralKillradius =4f;

	[Header("Earn Clams interval")]
	public int earnClamsInterval = 3;
	[Header("Free Gift Reminder interval")]
	public int freeGiftReminderInterval = 4;
	[Header("Upsell World Buy interval")]
	public int upsellWorldBuyInterval = 6;
	[Header("Rate us show interval")]
	public int rateUsInterval = 5;
	#region Game

	private bool firstBoot = true;

	#endregion
	/// <summary>
	/// Looks up the list by chest count and clamps to the last entry once the count runs past the
	/// end. With the default list, a count of 2 gives 10 and a count of 9 gives 360. A negative
	/// count or an empty list throws.
	/// </summary>
	public int MinutesUntillNextChest(int numChestsReceieved)
	{
		if(freeGiftMinsBreakdown.Length>numChestsReceieved)
		{
			return(freeGiftMinsBreakdown[numChestsReceieved]);
		}
		else
		{
			return(freeGiftMinsBreakdown[freeGiftMinsBreakdown.Length-1]);
		}
	}

	/// <summary>
	/// Uses the same clamping as MinutesUntillNextChest. With the default one-element list, every
	/// count returns 250.
	/// </summary>
	public int Reward_FreeGift(int numChestsReceieved)
	{
		if(freeGiftRewards.Length>numChestsReceieved)
		{
			return(freeGiftRewards[numChestsReceieved]);
		}
		else
		{
			return(freeGiftRewards[freeGiftRewards.Length-1]);
		}
	}
	public void DoRateUs()
	{
		// Opens the store listing for this app's bundle identifier.
		Application.OpenURL("https://play.google.com/store/apps/details?id="+Application.identifier);
	}
	#region Social

	private void ProcessAuthentication(bool success)
	{
		Debug.Log("Social Ready? " + success);
		// Stores 1 on success and -1 on failure. Start reads this value to decide whether to sign
		// in without being asked.
		PlayerPrefs.SetInt("SocialConnected", success?1:-1);
	}
	public void OpenLeaderboards()
	{
		print ("~~~ Show leaderboard");
		PlayGamesPlatform.Instance.ShowLeaderboardUI ();
	}

	/// <summary>
	/// Returns without reporting if the player is not signed in, and the score is not kept for
	/// later. The report callback is null, so the result is ignored.
	/// </summary>
	public void ReportLeaderboardScore(LeaderboardType type, int score)
	{
		if(!Social.localUser.authenticated)
		{
			return;
		}
		print ("~~~ReportLeaderboardScore " + Social.localUser.authenticated);
		switch (type) 
		{
			case LeaderboardType.Points:
				Social.Active.ReportScore(score, "YOUR_POINTS_LEADERBOARD_ID", null);
				break;
			case LeaderboardType.Clams:
				Social.Active.ReportScore(score, "YOUR_CLAMS_LEADERBOARD_ID", null);
				break;
		}
	}
	#endregion

	#region notifications

	public void CancelAllNotifications()
	{
		Prime31.EtceteraAndroid.cancelAllNotifications ();
	}

	public bool CanSendNotifications()
	{
		// Returns false while save data has not loaded. Because OnApplicationPause checks this
		// first, SetupNotifications can use SaveData.Instance without a null check.
		if(SaveData.Instance == null)
		{
			return false;
		}

		return SaveData.Instance.notificationsActive;
	}
	
	[ContextMenu("Test Notifications")]
	public void SetupNotifications()
	{
		DateTime now = DateTime.Now;
		string title = "Ink Or Swim";

		// The chest reminder is scheduled only while the gift is not yet claimable and its unlock
		// time is still in the future.
		if (!SaveData.Instance.FreeGiftAvailable) {
			if ((SaveData.Instance.NextFreeChest - now).TotalMinutes > 0) {
			ScheduleLocalNotificationDate (SaveData.Instance.NextFreeChest, title, LocM.inst.GetLocalizedStringRaw ("NOTE_GIFT_1"), string.Empty, string.Empty, (int)NotificationType.FREE_GIFT_1);
			}
		}



		// Built from today's date at 10:00 local time, so each AddDays keeps the hour fixed. At
		// 22:00 on a Monday the three reminders fall at 10:00 on Thursday, Saturday and Monday.
		DateTime dateTarget = new DateTime(now.Year, now.Month, now.Day, 10, 0, 0);

		dateTarget = dateTarget.AddDays (3); // 3 days from today
		ScheduleLocalNotificationDate (dateTarget, title, LocM.inst.GetLocalizedStringRaw("NOTE_GIFT_2"), string.Empty, string.Empty, (int)NotificationType.FREE_GIFT_2);
		dateTarget = dateTarget.AddDays (2); // 5 days from today
		ScheduleLocalNotificationDate (dateTarget, title,  LocM.inst.GetLocalizedStringRaw("NOTE_GIFT_3"), string.Empty, string.Empty, (int)NotificationType.FREE_GIFT_3);
		dateTarget = dateTarget.AddDays (2); // 7 days from today
		ScheduleLocalNotificationDate (dateTarget, title,  LocM.inst.GetLocalizedStringRaw("NOTE_GIFT_4"), string.Empty, string.Empty, (int)NotificationType.FREE_GIFT_4);

	}

	/// <summary>
	/// Returns true if any entry lies strictly closer than maxRange to number. For number 10,
	/// maxRange 3 and entries {7, 20}, the gaps are 3 and 10, so the result is false. An empty list
	/// also gives false.
	/// </summary>
	public bool IsNumberInRangeOfEntry(int number, int maxRange, System.Collections.Generic.List<int> entries)
	{
		for(int i=0;i<entries.Count;i++)
		{
			if( Mathf.Abs(number - entries[i])<maxRange){
				return(true);
			}
		}
		return(false);
	}

	public void ScheduleLocalNotification(int secondsFromNow, string title, string subtitle, string tickerText, string extraData, int id)
	{
		// The absolute time is used only in the log. The plugin receives the relative delay in
		// seconds.
		DateTime scheduledTime = GetNowTime () + new TimeSpan (0, 0, secondsFromNow);
		Debug.Log (string.Format ("Scheduling seconds notification {0} at: {1} {2}s", subtitle, scheduledTime.ToString (), secondsFromNow));

		Prime31.AndroidNotificationConfiguration notification = new Prime31.AndroidNotificationConfiguration(secondsFromNow, title, subtitle, tickerText)
		{
			extraData = extraData,
			requestCode = id,
			smallIcon = "ic_stat_notify_app",
			groupKey = "InkOrSwim_Group",
			color = 0xFA6001
		};
		Prime31.EtceteraAndroid.scheduleNotification( notification );
	}
	
	public void ScheduleLocalNotificationDate(DateTime when, string title, string subtitle, string tickerText, string extraData, int id)
	{
		// The delay is measured once, at scheduling time, and the cast cuts off the fraction, so
		// 90.7 seconds becomes 90. A time in the past gives a negative delay.
		int secondsAway = (int)(when - GetNowTime ()).TotalSeconds;

		Debug.Log (string.Format ("Scheduling notification {0} at: {1} {2}s", subtitle, when.ToString (), secondsAway));

		Prime31.AndroidNotificationConfiguration notification = new Prime31.AndroidNotificationConfiguration(secondsAway, title, subtitle, tickerText)
		{
			extraData = extraData,
			requestCode = id,
			smallIcon = "ic_stat_notify_app",
			groupKey = "InkOrSwim_Group",
			color = 0xFA6001
		};
		Prime31.EtceteraAndroid.scheduleNotification( notification );
	}
	#endregion
	#region share

	public void ShareScreenshot(bool showScore = true)
	{
		// Only this path is passed to the share dialog; nothing in this method writes the image.
		string screenshotSave = string.Format("{0}/happy.jpg", Application.persistentDataPath);

		string msg = string.Empty;
		bool newBest = false;

		newBest = PointsRecorder.Instance.NewHighScore;

		if(newBest)
		{
			//This was the best run ever!
			msg = string.Format(LocM.inst.GetLocalizedStringRaw("SHARE_SCORE_BEST"),  PointsRecorder.Instance.Points.ToString());
		}
		else
		{
			// The format fills {0} with this run's points and {1} with TotalPoints, after LocM has
			// turned the string's number markers into those placeholders.
			msg = string.Format(LocM.inst.GetLocalizedStringRaw("SHARE_SCORE"), PointsRecorder.Instance.Points.ToString(), SaveData.Instance.TotalPoints.ToString());
		}
		
		// The count goes up before the analytics event is built, so the "count" value includes
		// this share.
		SaveData.Instance.shareCount++;

		ShareManager.Instance.ShowShareDialog1(msg, screenshotSave);

		//Analytics
		string methodName = "Share";
		Dictionary<string, object> analyticsMethods = new Dictionary<string, object>();
		analyticsMethods.Add("runs", SaveData.Instance.gamesPlayed);
		analyticsMethods.Add("best_score", SaveData.Instance.TotalPoints);
		analyticsMethods.Add("count", SaveData.Instance.shareCount);
		UnityEngine.Analytics.Analytics.CustomEvent(methodName, analyticsMethods);	
	}

	#endregion
}
