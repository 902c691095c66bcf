/*
 * Runs the free gift chest panel. Collecting credits stars, schedules the next chest time in
 * SaveData, and starts the opening animation, sound and particles on staggered coroutines. A
 * one-time ad offer can credit the same reward again, and a repeating coroutine shows the
 * countdown until the panel closes. The static timer members read shared save data, so the button
 * and every panel instance see the same schedule.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FreeChestManager : MonoBehaviour
{
	public LocalizationLabel_Format newStars, nextGiftTimer;

	public Animator anim;
	public Button openButton01, openButton02, backButton;
	public RectTransform particleRect;
	public PlayUIParticles uiParticles;
	public ParticleSystem uiParticlesObject;
	public GameObject sparkle;
	public float uiParticlesOpenDelay = 0.33f;
	public float closeAfterAdTime = 5f;
	public OfferSpecial offerPickAGain;
	bool pickAgainShown;

	private int _freeStars;
	private bool _adUsed = false;

	private System.Action<FreeChestManager> _onCloseCallback;
	private System.Action<int> _onCloseCallback_Offer;
	public void CloseCallback(System.Action<FreeChestManager> onClose)
	{
		_onCloseCallback = onClose;
	}
	public void CloseCallback(System.Action<int> onClose)
	{
		// sets the offered stars (for better tap UP offer!!!)
		_onCloseCallback_Offer = onClose;
	}

	public GameObject tapFlasher;
	public AudioSource sfx_TapLid, sfx_ClamsPlosion;


	/// <summary>
	/// Hides the score HUD while the panel is shown, and OnDisable restores it, so the two calls
	/// must stay paired.
	/// </summary>
	void OnEnable ()
	{
		ScoreDisplayBarWrapper.SetHudState(ScoreDisplayState.Hidden ,ScoreDisplayState.Total, -1f, 2f, -1f, uiParticlesOpenDelay);
		backButton.gameObject.SetActive(false);
		sparkle.SetActive(false);

		nextGiftTimer.gameObject.SetActive(false);
	}

	void OnDisable ()
	{
		ScoreDisplayBarWrapper.ReturnHudState();
	}

	public void BUTTON_CollectFreeGift()
    {
        // The reward is computed from the chest count before SetNextFreeChestTime increments it,
        // so this order decides which count the reward and the next delay each use.
        _freeStars = GameManager.inst.Reward_FreeGift(SaveData.Instance.NumFreeChests);	// will check for consecutive results
		SetNextFreeChestTime();
		if (SaveData.Instance.HasRobber) { newStars.PopulateText("free_prize_val", string.Format("{0} <color='#f00'>x2</color>", _freeStars)); }
		else { newStars.PopulateText("free_prize_val", _freeStars.ToString()); }

		openButton01.gameObject.SetActive(false);
		openButton02.gameObject.SetActive(false);

		// uptade total stars
		SaveData.Instance.TotalStars += SaveData.Instance.HasRobber ? (_freeStars * 2) : _freeStars;
		// The credit line above doubles the reward when HasRobber is set, matching the x2 label.
		// Saving here persists both the stars and the new chest time.
		SaveData.Instance.AutoSave();

		// particle FX in scene for background
		uiParticles.MakeParticlesDelayed(uiParticlesOpenDelay);

		// boolean value saids to sides open
		anim.SetBool("Open", true);
		sfx_TapLid.Play();
		sparkle.SetActive(true);

		StartCoroutine(PlayClamplosion(uiParticlesOpenDelay));
		StartCoroutine(ShowNextGiftTime(2f));

		// The double-reward offer appears at most once per panel, only for rewards at or below the
		// threshold while an ad is ready. Otherwise the tap prompt and back button appear after
		// 2.5 seconds.
		bool showOffer = _freeStars <= GameManager.inst.freeGiftMaxThresholdOffer;
		// show pick another one offer
		if (!pickAgainShown && showOffer && AdManager.inst.IsAdAvailable) { StartCoroutine(ShowDoublecoins()); }
		else { StartCoroutine(ShowTap(2.5f)); }
	}	

	IEnumerator ShowTap (float delay = 1)
	{
		yield return new WaitForSeconds(delay);
		tapFlasher.SetActive(true);
		backButton.gameObject.SetActive(true);
	}

	IEnumerator PlayClamplosion (float delay = 1)
	{
		yield return new WaitForSeconds(delay);
		sfx_ClamsPlosion.Play();
		Debug.LogWarning("Clamplosion");
	}

	IEnumerator ShowDoublecoins ()
	{
		pickAgainShown = true;
		yield return new WaitForSeconds(4);
		offerPickAGain.ShowOffer(true);
	}

	public void BUTTON_AdForDoubleReward()
	{
		// _adUsed limits the ad to one play per panel instance, even if the button is pressed
		// again before the ad finishes.
		if (_adUsed) { return; }
		_adUsed = true;
		sparkle.SetActive(false);

		AdManager.inst.PlayVideoAd(AdTimerType.DoubleReward, doublePrizeAdComplete);
	}

	/// <summary>
	/// The reward is added again only when the ad reports it finished.
	/// </summary>
	void doublePrizeAdComplete (bool success)
	{
		// The animation reset, sparkle and back button happen whether or not the ad succeeded.
		anim.SetTrigger("Reset");

		// particle FX in scene for background
		uiParticles.MakeParticlesDelayed(uiParticlesOpenDelay);

		sparkle.SetActive(true);

		if (SaveData.Instance.HasRobber) { newStars.PopulateText("free_prize_val", string.Format("{0} <color='#f00'>x2</color>", _freeStars)); }
		else { newStars.PopulateText("free_prize_val", _freeStars.ToString()); }

		backButton.gameObject.SetActive(true);

		// update total stars
		if (success)
		{
			SaveData.Instance.TotalStars += SaveData.Instance.HasRobber ? (_freeStars * 2) : _freeStars;
			SaveData.Instance.AutoSave();
		}
	}

	IEnumerator ShowNextGiftTime (float showDelay)
	{
		yield return new WaitForSeconds(showDelay);
		nextGiftTimer.gameObject.SetActive(true);

		// Repeats once per second until StopAllCoroutines in BUTTON_ClosePanel, or disabling the
		// object, ends it.
		while (true)
		{
			System.TimeSpan ts = TimeUntillNextFreeChest();
			// When no time is left, only the seconds field is shown, at 0.
			string ttime = Mathf.Max(ts.Seconds, 0).ToString();

			// One hour or more shows H:MM:SS, such as 1:05:09. Under an hour but still positive
			// shows M:SS, such as 4:07.
			if (TimeUntillNextFreeChest().TotalHours >= 1)
			{
				ttime = string.Format ("{0}<color=#999>:</color>{1:00}<color=#999>:</color>{2:00}",
					ts.Hours,
					ts.Minutes,
					ts.Seconds
					);
			}
			else if (ts.TotalSeconds > 0)
			{
				ttime = string.Format("{0}<color=#999>:</color>{1:00}",
					ts.Minutes,
					ts.Seconds
					);
			}

			nextGiftTimer.PopulateText("free_prize_nextgift_time", ttime);

			yield return new WaitForSeconds(1f);
		}
	}

	#region ClosePanelFunctions

	public void BUTTON_ClosePanel()
	{
		StopAllCoroutines();
		tapFlasher.SetActive(false);
		if (uiParticles != null) { uiParticles.DestroyParticles(); }

		// Only the offer callback path destroys this object; with just the plain callback the
		// object is left in place.
		if (_onCloseCallback != null) { _onCloseCallback(this); }
		if (_onCloseCallback_Offer != null)
		{
			_onCloseCallback_Offer(_freeStars);
			Destroy(gameObject);
		}
	}
	#endregion

	#region TimerFunctions
	// public time for free chests (static menu to hold variables from start to finish in any instance of this manager)
	static private System.DateTime NextFreeChestTime
	{
		get { return SaveData.Instance.NextFreeChest; }
		set { SaveData.Instance.NextFreeChest = value; }
	}

	public static bool FreechestAvailable ()
	{
		return TimeUntillNextFreeChest().TotalSeconds <= 0;
	}

	public static bool FreeChestAvailable ()
	{
		return TimeUntillNextFreeChest().Ticks <= 0;
	}

	public static System.TimeSpan TimeUntillNextFreeChest()
	{
		return NextFreeChestTime.Subtract(System.DateTime.Now);
	}

	public static string FreeChestButtonText()
	{
		System.TimeSpan ts = TimeUntillNextFreeChest();

		if (ts.Ticks <= 0) { return "FREE GIFT"; }

		// When the Hours component is above zero, this shows hours and minutes, such as 1h:05m.
		// Otherwise it shows minutes and seconds, such as 4m:07s.
		string time = (ts.Hours > 0) ? ts.Hours.ToString() + "h:" + ts.Minutes.ToString("00") + "m" : ts.Minutes.ToString() + "m:" + ts.Seconds.ToString("00") + "s";

		return "NEXT GIFT IN " + time;
	}

	/// <summary>
	/// Sets the next free chest time, returns seconds before callable.
	/// </summary>
	private static int SetNextFreeChestTime()
	{
		// The count is incremented first, so the delay is looked up for the updated count.
		SaveData.Instance.NumFreeChests += 1;
		int mins = GameManager.inst.MinutesUntillNextChest(SaveData.Instance.NumFreeChests);

		// Minutes become seconds: 30 minutes stores a time 1800 seconds from now, which is also
		// the value returned.
		int time = 60 * mins;
		NextFreeChestTime = System.DateTime.Now.Add(System.TimeSpan.FromSeconds(time));
		return time;
	}
	#endregion
}
