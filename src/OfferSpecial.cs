/*
 * Standalone offer panel that slides in and out like Offer, but hands its outcome to UnityEvents
 * instead of OfferPanels. AcceptOffer fires onAccept before the exit tween, while CancelOffer
 * fires onCancel only after the panel is hidden.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// For Special offers, where we don't want them to
/// </summary>
public class OfferSpecial : MonoBehaviour
{
	public GameObject root;
	public RectTransform rect;
	public Animator anim;
	public AudioClip sfxOffer;
	public AudioClip sfxOfferButton1;
	public AudioClip sfxOfferButton2;
	public AudioSource audioSource;

	public UnityEvent onAccept;
	public UnityEvent onCancel;

    int cachedStars = 0;
    bool goingToCancel = false;

    protected int state_TransitionIn = Animator.StringToHash("TransitionIn");

	public float delayExitTweenAmount = 0.2f;

    //Called by parent manager
    public void ShowOffer(bool state)
    {
    	if (state)
    	{
            rect.anchoredPosition = new Vector2(-(Screen.width * 2), rect.anchoredPosition.y);
    		// Resets the animator to its Ready state, so a reopened panel starts its intro from
    		// the beginning.
    		anim.Play("Ready", -1, 0);
	        root.SetActive(true);

    		// Both slides last a fixed half second; delayExitTweenAmount applies only on the way
    		// out.
    		Go.to( rect, 0.5f, new GoTweenConfig()
				.anchoredPosition( new Vector2(0, rect.anchoredPosition.y))
				.setEaseType( GoEaseType.BackOut )
				.onComplete(AnimateOfferIn)
			);
    	}
    	else
    	{
			Go.to( rect, 0.5f, new GoTweenConfig()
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
    		MusicManager.Instance.PlayIsolatedClip(sfxOffer);
    	}
	}

	void CloseFromTween(AbstractGoTween tween)
	{      	
        root.SetActive(false);

      	// AcceptOffer clears goingToCancel, so onCancel fires only after CancelOffer.
      	if (goingToCancel && onCancel != null)
      	{
      		onCancel.Invoke();
      	}
	}

    //Close
    public void CancelOffer()
    {
    	goingToCancel = true;
		ShowOffer(false);
    }

    //open for more depending on type
    public void AcceptOffer()
    {
    	if (onAccept != null)
    	{
    		onAccept.Invoke();
    	}

    	goingToCancel = false;
    	//Tween down
		ShowOffer(false);
    }

    //Sounds out anim events

    public void ANIMEVENT_PlayButtonSFX_1()
    {
    	if (sfxOfferButton1 != null)
    	{
    		// Plays on the panel's own audio source when one is assigned, otherwise on the shared
    		// OfferPanels source.
    		if (audioSource != null)
    		{
    			audioSource.PlayOneShot(sfxOfferButton1);
    		}
    		else
    		{
    			OfferPanels.inst.audio.PlayOneShot(sfxOfferButton1);
    		}
    	}
    }
    public void ANIMEVENT_PlayButtonSFX_2()
    {
    	if (sfxOfferButton2 != null)
    	{
    		if (audioSource != null)
    		{
    			audioSource.PlayOneShot(sfxOfferButton2);
    		}
    		else
    		{
    			OfferPanels.inst.audio.PlayOneShot(sfxOfferButton2);
    		}
    	}
    }
}
