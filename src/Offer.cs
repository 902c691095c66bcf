/*
 * Drives one offer panel through its life: OfferPanels calls ShowOffer(true), which fills the
 * labels for the panel's OfferPanelTypes, slides the panel in and starts any button blockers.
 * AcceptOffer or CancelOffer either acts at once or waits on a HUD callback (ReturnFromAd,
 * ReturnFromFreeGift) before closing. Closing slides the panel out, and CloseFromTween hands the
 * result to OfferPanels.ClosingOffer, which may open the panel named by complimentaryOffer next.
 * The goingToCancel flag, set just before the exit tween starts, decides whether that chain and
 * any bonus run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;

public class Offer : MonoBehaviour
{
	public GameObject root;
	public RectTransform rect;
	public Animator anim;
	public AudioClip sfxOffer;
	public AudioClip sfxOfferButton1;
	public AudioClip sfxOfferButton2;
	/// <summary>
	/// Optional hook: Setup runs each time the panel opens, and Complete runs after a successful
	/// ad, gift or wheel return.
	/// </summary>
	public OfferComplete complete;

	public OfferPanelTypes offertype = OfferPanelTypes.EarnClams;
	/// <summary>
	/// The panel OfferPanels opens after this one closes without a cancel; None means no follow-up.
	/// ReturnFromAd and ReturnFromFreeGift set it to SpinWheel once the player can afford a spin.
	/// </summary>
	public OfferPanelTypes complimentaryOffer;

    /// <summary>
    /// When OfferPanels sorts competing special offers, the lower value wins.
    /// </summary>
    public int priority = 1;

    [Header("UI Hoockups")]
    public LocalizationLabel_Format labelOffer;
    public LocalizationLabel_Format labelOffer2;
    public LocalizationLabel_Format labelOffer3;
    public ButtonStatus[] buttons;

    /// <summary>
    /// Stars from the finished run, captured when a DoubleClams panel opens so that the reward
    /// matches the amount the panel promised.
    /// </summary>
    int cachedStars = 0;
    /// <summary>
    /// Read by CloseFromTween once the exit tween ends; CancelOffer sets it, while CloseOffer and
    /// the spin-wheel accept clear it.
    /// </summary>
    bool goingToCancel = false;

    protected int state_TransitionIn = Animator.StringToHash("TransitionIn");
    protected int state_TransitionOut = Animator.StringToHash("TransitionOut");

	public float delayExitTweenAmount = 0.2f;
	public float transitionSpeed = 0.3f;

    //Called by parent manager
    public void ShowOffer(bool state)
    {
    	if (state)
    	{
	        if (complete != null)
    		{
    			complete.Setup();
    		}
    		SetupPanel();
            // Starts two screen widths to the left so the BackOut tween slides the panel in from
            // off-screen; root is switched on only after the position is set.
            rect.anchoredPosition = new Vector2(-(Screen.width * 2), rect.anchoredPosition.y);
            root.SetActive(true);

    		// The animator transition and the offer sound wait for the slide to finish
    		// (AnimateOfferIn).
    		Go.to( rect, transitionSpeed, new GoTweenConfig()
				.anchoredPosition( new Vector2(0, rect.anchoredPosition.y))
				.setEaseType( GoEaseType.BackOut )
				.onComplete(AnimateOfferIn)
			);
			if (buttons != null)
			{
				for (int i = 0; i < buttons.Length; i++)
				{
					// Entries without a blocker are skipped; a blocker holds its button for
					// blockTime seconds.
					if (buttons[i]!=null && buttons[i].HasBlocker)
					{
						buttons[i].StartBlocker();
					}			
				}
			}
    	}
    	else
    	{

			// Slides two screen widths to the right after delayExitTweenAmount; root is hidden and
			// OfferPanels is told only when this tween completes.
			Go.to( rect, transitionSpeed, new GoTweenConfig()
				.anchoredPosition( new Vector2((Screen.width * 2), rect.anchoredPosition.y))
				.setEaseType( GoEaseType.BackIn )
                .setDelay(delayExitTweenAmount)
				.onComplete(CloseFromTween)
			);
    	}
    }

	void AnimateOfferIn(AbstractGoTween tween)
	{
		anim.Play(state_TransitionIn, -1, 0);
    	if (sfxOffer != null)
    	{
    		OfferPanels.inst.audio.PlayOneShot(sfxOffer);
    	}
	}

	void CloseFromTween(AbstractGoTween tween)
	{
      	bool hasBonus = false;

      	if (!goingToCancel)
      	{
      		// A spin-wheel close goes straight to the wheel. hasBonus reaches ClosingOffer as
      		// blockComplete, so the offer flow is not finished while the wheel or store is on
      		// screen.
      		if (offertype == OfferPanelTypes.SpinWheel || offertype == OfferPanelTypes.SpinWheelSpecial)
      		{
				HUD_Manager.Instance.uiAnimator.Play("ShowingThemeWheel");
                HUD_Manager.Instance.BUTTON_UnlockPrize();
                hasBonus = true;
      		}
      		else if (offertype == OfferPanelTypes.UpsellWorldBuy || offertype == OfferPanelTypes.UpsellRobberBuy  )
      		{
      			hasBonus = true;
      		}
      	}
        
        root.SetActive(false);
	    OfferPanels.inst.ClosingOffer(this, goingToCancel, hasBonus);
	}

    //Close
    public void CancelOffer()
    {
    	if (offertype == OfferPanelTypes.RateUs)
    	{
    		// Declines of the rate prompt are counted in save data.
    		SaveData.Instance.numRateUsOffersDeclined += 1;
    	}

    	Debug.Log("Cancel Offer");
    	goingToCancel = true;
		ShowOffer(false);
    }

    //Sets up text to present based on the card type
    void SetupPanel()
    {
	    switch (offertype)
	    {
	    	case OfferPanelTypes.SpinWheelReminder:
				// Shows how many clams are still missing: costWheelSpin 100 and TotalStars 85 give
				// "15".
				labelOffer.PopulateText("offer_worldspinreminder_1", new string[] { 
					(GameManager.inst.costWheelSpin - SaveData.Instance.TotalStars).ToString()
					} );
	    		break;
			case OfferPanelTypes.AskNotifications:
				// Marked as asked as soon as it is shown, so CanComplimentry in OfferPanels will
				// not chain this prompt again.
				SaveData.Instance.notificationsAsked = true;
				break;
			case OfferPanelTypes.EarnClams:
				// With the robber, the label keeps the base number and adds a red "x2" tag;
				// ReturnFromAd doubles the amount actually given.
				if (SaveData.Instance.HasRobber)
				{
					labelOffer.PopulateText("offer_earnclams", new string[] {
						string.Format("{0} <color='#f00'>x2</color>", GameManager.inst.watchAdRewards)
					} );
				}
				else
				{
					labelOffer.PopulateText("offer_earnclams", new string[] {
						GameManager.inst.watchAdRewards.ToString() } );
				}
				break;
			case OfferPanelTypes.AdForSpecialOverride:
				labelOffer.PopulateText("offer_specialoverride", new string[] {
					GameManager.inst.specialBoostNumRuns.ToString()
				});
				break;
			case OfferPanelTypes.DoubleClams:
				// Example: a run of 15 stars shows 15 on the second label and 30, the doubled
				// total, on the third.
				cachedStars = PointsRecorder.Instance.Stars;
				labelOffer2.PopulateText("offer_doubleclams_1", new string[] { 
					PointsRecorder.Instance.Stars.ToString() } );

				if (SaveData.Instance.HasRobber)
				{
					labelOffer3.PopulateText("offer_doubleclams_2", new string[] { 
						string.Format("{0} <color='#f00'>x2</color>", cachedStars * 2)
					});							
				}
				else
				{
					labelOffer3.PopulateText("offer_doubleclams_2", new string[] { 
						(cachedStars * 2).ToString()
					} );					
				}

				break;
			default:
				break;
	    }
    }

    //open for more depending on type
    public void AcceptOffer()
    {
    	Debug.Log("Accept Offer");

      	// Cleared first, so a follow-up appears only if the ad callback sets one.
      	if (offertype == OfferPanelTypes.EarnClams || offertype == OfferPanelTypes.DoubleClams)
    	{
            complimentaryOffer = OfferPanelTypes.None;
    	}

        switch (offertype)
        {
	    	case OfferPanelTypes.EarnClams:
	    	case OfferPanelTypes.SpinWheelReminder:
	    	case OfferPanelTypes.AdForSpecialOverride:
                // Ad offers stay open; ReturnFromAd later decides whether to show the reward or
                // close.
                HUD_Manager.Instance.BUTTON_WatchAd( ReturnFromAd );
	    		break;
	    	case OfferPanelTypes.FreeGift:
	    	case OfferPanelTypes.FreeGiftFirst:
                // This slide has no onComplete, so root stays active and OfferPanels is not told
                // until ReturnFromFreeGift calls CloseOffer.
                HUD_Manager.Instance.BUTTON_FreeChestFromOffer(ReturnFromFreeGift);
                //hide stuff
                Go.to( rect, transitionSpeed, new GoTweenConfig()
					.anchoredPosition( new Vector2((Screen.width * 2), rect.anchoredPosition.y))
					.setEaseType( GoEaseType.BackIn )
				);
	    		break;
	    	case OfferPanelTypes.Welcome:
	    		CloseOffer();
	    		break;
	    	case OfferPanelTypes.AskNotifications:
				SaveData.Instance.notificationsActive = true;
	    		CloseOffer();
	    		break;
	    	case OfferPanelTypes.RateUs:
				HUD_Manager.Instance.BUTTON_RateUs();
	    		CloseOffer();
	    		break;
	    	case OfferPanelTypes.DoubleClams:
				HUD_Manager.Instance.BUTTON_WatchAd( ReturnFromAd );
	    		break;
	    	case OfferPanelTypes.SpinWheel:
	    	case OfferPanelTypes.SpinWheelSpecial:
	    		//Tween down
	    		goingToCancel = false;
	    		// Closing without the cancel flag lets CloseFromTween open the wheel and report
	    		// hasBonus.
	    		ShowOffer(false);
	    		break;
	    	case OfferPanelTypes.UpsellWorldBuy:
	    		HUD_Manager.Instance.BUTTON_StoreEndScreen_FromOffer();
	    		CloseOffer();
	    		break;
	    	case OfferPanelTypes.UpsellRobberBuy:
	    		HUD_Manager.Instance.storeSetsRobber = true;
	    		HUD_Manager.Instance.BUTTON_StoreEndScreen_FromOffer();
	    		CloseOffer();
	    		break;
    		default:
    		CloseOffer();
    			break;

    	}
    }

    IEnumerator DelayedSwitch()
    {
    	// Waits half a second before the OfferComplete hook switches the panel.
    	yield return new WaitForSeconds(0.5f);
    	if (complete!=null)
    	{
    		complete.Complete();
    	}
    }

    public void ReturnFromAd(bool success)
    {
		if (success)
        {

            // Example with watchAdRewards 20: without the robber the label shows 20 and 20 clams
            // are added; with it the label shows "20 x2" and 40 are added.
            if (offertype == OfferPanelTypes.EarnClams || offertype == OfferPanelTypes.SpinWheelReminder)
            {

            	int giveClams = GameManager.inst.watchAdRewards;

				if (SaveData.Instance.HasRobber)
				{
					labelOffer.PopulateText("Offer_FreeGift_Step2", new string[] {
						string.Format("{0} <color='#f00'>x2</color>", giveClams)				
					});								
				}
				else
				{
					labelOffer.PopulateText("Offer_FreeGift_Step2", new string[] {
						giveClams.ToString()
	            	});
				}

				if (SaveData.Instance.HasRobber)
				{
					giveClams = giveClams * 2;
				}

	            PointsRecorder.Instance.AddStarsSpecial(giveClams);

	            if (offertype == OfferPanelTypes.EarnClams)
	            {
	            	HUD_Manager.Instance.DoConfetti_Clams();

	            	// If the award makes a spin affordable, the wheel becomes the next panel.
	            	if (SaveData.Instance.TotalStars >= GameManager.inst.costWheelSpin)
	            	{
	            		complimentaryOffer = OfferPanelTypes.SpinWheel;
	            	}
	            }
			}
			else if (offertype == OfferPanelTypes.DoubleClams)
			{
				HUD_Manager.Instance.DoConfetti_Clams();

				if (SaveData.Instance.HasRobber)
				{
		            labelOffer2.PopulateText("Offer_FreeGift_Step2", new string[] {
		            	string.Format("{0} <color='#f00'>x2</color>", cachedStars)	
		            });	
		            // With the robber the label shows cachedStars tagged "x2" and twice that
		            // amount is added.
		            PointsRecorder.Instance.AddStarsSpecial(cachedStars * 2);	            
				}
				else
				{
		            labelOffer2.PopulateText("Offer_FreeGift_Step2", new string[] {
		            	cachedStars.ToString()
		            });
		            PointsRecorder.Instance.AddStarsSpecial(cachedStars);
				}

				// Clears the third label, which held the promised doubled amount.
				labelOffer3.PopulateRawText(string.Empty);

            	if (SaveData.Instance.TotalStars >= GameManager.inst.costWheelSpin)
            	{
            		complimentaryOffer = OfferPanelTypes.SpinWheel;
            	}
            	// Reset so that a later DoubleClams panel captures fresh stars.
            	cachedStars = 0;
			}
			else if (offertype == OfferPanelTypes.AdForSpecialOverride)
			{
				// Grants specialBoostNumRuns runs of the special boost and saves at once.
				SaveData.Instance.SetSpecialOvverideCount(GameManager.inst.specialBoostNumRuns);

				labelOffer.PopulateText("offer_specialoverride2", new string[] {
					GameManager.inst.specialBoostNumRuns.ToString()
				});
				SaveData.Instance.AutoSave();
			}

			if (complete!=null)
			{
				complete.Complete();
			}
		}
		else
		{
			// A failed ad closes the panel with no reward, and the cancel flag stays clear.
			CloseOffer();
		}
    }

    //BUTTON_FreeChestFromOffer
    public void ReturnFromFreeGift(int amount)
    {
        // The follow-up is set before CloseOffer, so the closing chain can open the wheel.
        if (SaveData.Instance.TotalStars >= GameManager.inst.costWheelSpin)
        {
        	complimentaryOffer = OfferPanelTypes.SpinWheel;
        }

		if (complete!=null)
		{
			complete.Complete();
		}

    	// Lifts the end screen's black overlay once the gift has been handled.
    	HUD_Manager.Instance.SetAnimatorBool("EndScreenHideBlack", false);

		CloseOffer();
    }

    public void ReturnFromSpinWheel(int amount)
    {
		if (complete!=null)
		{
			complete.Complete();
		}

		//Pop up text for clams and clear screen over
		labelOffer.PopulateText("Offer_FreeGift_Step2", new string[] {
			amount.ToString()
		});

    	// Shows the amount won on the wheel, then lifts the end screen's black overlay.
    	HUD_Manager.Instance.SetAnimatorBool("EndScreenHideBlack", false);
    }

    //Close
    public void CloseOffer()
    {
    	Debug.Log("Close Offer");
    	// Clearing the flag makes this close count as finished rather than declined, so the bonus
    	// and complimentaryOffer chaining can apply.
    	goingToCancel = false;
		ShowOffer(false);
    }

    //Sounds out anim events

    public void ANIMEVENT_PlayButtonSFX_1()
    {
    	if (sfxOfferButton1 != null)
    	{
    		OfferPanels.inst.audio.PlayOneShot(sfxOfferButton1);
    	}
    }
    public void ANIMEVENT_PlayButtonSFX_2()
    {
    	if (sfxOfferButton2 != null)
    	{
    		OfferPanels.inst.audio.PlayOneShot(sfxOfferButton2);
    	}
    }
}

[System.Serializable]
public class ButtonStatus
{
	public Button _button;
	public float blockTime = 0;
	public UIBlockerCountdown blocker;

	public bool HasBlocker { get {return blocker != null; } }

	public void StartBlocker()
	{
		// Needs both a blocker and a positive blockTime; with the default of 0 the button is never
		// blocked.
		if (HasBlocker && blockTime > 0)
		{
			blocker.StartBlock(blockTime, _button);			
		}
	}
}
