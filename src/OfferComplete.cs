using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;


/// <summary>
/// To be used as a way to change the Offer panel after a successful action
/// needs to use setup if theprevious setting could skip the complete
/// </summary>
public class OfferComplete : MonoBehaviour
{
	public virtual void Setup()
	{
	}
	
	//Called When ad gets to end
	public virtual void Complete()
	{
	}
}

/// <summary>
/// Shows the countdown to the next free chest while the offer is open, refreshing at most once a
/// second.
/// </summary>
public class OfferComplete_GiftTimer : OfferComplete
{
	public LocalizationLabel_Format labelText;
	public Offer myOffer;

	float lastTick = 0;

	void Update()
	{
		if (myOffer.root.activeSelf && lastTick < Time.time)
		{
			//Every second
			lastTick = Time.time + 1f;
			// While the timer runs, any chained follow-up is cleared.
			if (FreeChestManager.TimeUntillNextFreeChest().TotalSeconds > 0 )
			{
				System.TimeSpan check = FreeChestManager.TimeUntillNextFreeChest();
				string timeString = check.Seconds.ToString();

				if (check.TotalHours >=1)
				{
					timeString = string.Format("{0}<color=#999>:</color>{1:00}<color=#999>:</color>{2:00}", check.Hours, check.Minutes, check.Seconds);						
				}
				else if (check.TotalSeconds > 0)
				{
					timeString = string.Format("{0}<color=#999>:</color>{1:00}", check.Minutes, check.Seconds);									
				}

				labelText.PopulateText("infobar_timed_reward_reminder", new string[] { 
		            timeString
		        });
				//if counting down, this won't be relevant
				if (myOffer.complimentaryOffer != OfferPanelTypes.None)
				{
					myOffer.complimentaryOffer = OfferPanelTypes.None;
				}
			}
			else //if time is up, and can be added and complimantary isn't already set
			if (myOffer.complimentaryOffer != OfferPanelTypes.FreeGift)
			{
				myOffer.complimentaryOffer = OfferPanelTypes.FreeGift;
				myOffer.CloseOffer();
			}
		}
	}
}

/// <summary>
/// Expects at least two button sets: index 0 before the action, index 1 after it.
/// </summary>
public class OfferComplete_SwitchButtons : OfferComplete
{
	public GameObject[] buttonSets;

	public override void Setup()
	{
		base.Setup();
		buttonSets[0].SetActive(true);
		buttonSets[1].SetActive(false);
	}
	
	//Called When ad gets to end
	public override void Complete()
	{
		base.Complete();
		buttonSets[0].SetActive(false);
		buttonSets[1].SetActive(true);
	}
}
