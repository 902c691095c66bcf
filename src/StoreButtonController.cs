/*
 * Drives the store's action buttons for the character currently on display. SetToCharacter tweens
 * the previous character back, moves the new one to its temporary position and shows one button
 * layout, picked by whether the character is unlocked, marked ocean, or already equipped. Purchase
 * goes through Purchaser with PurchaseComplete as callback, and a successful unlock re-runs
 * SetToCharacter to refresh the buttons. The button handlers read m_currentlyDisplayed without a
 * null check, so a character must be set before they are clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class StoreButtonController : MonoBehaviour 
{
	public CharacterStore store;
	public LocalizationLabel_Format characterName;

	//Buttons
	public Button PurchaseButton;
	public Text purachseLabelPrice;
	public Button PlayAsButton;
	public GameObject PlayDisabledButton;
	public Button PlayAsButton_AlreadyUnlockled;

	//Button event unlocked player
	public UnityEvent CloseStoreEvent;
	public UnityEvent characterUnlockedEvent;
	public GameObject pleaseWait;

	//control
	CharacterStoreObject m_currentlyDisplayed = null;
	/// <summary>
	/// Set only by BUTTON_PlayAs and cleared by every SetToCharacter; CloseNow passes it to
	/// HUD_Manager.SetMainMenu.
	/// </summary>
	bool skipMenu = false;

	public void Awake()
	{
		// Destroying the component leaves every button without listeners.
		if(PurchaseButton == null || PlayAsButton_AlreadyUnlockled == null || PlayAsButton == null || characterName == null)
		{
			Debug.LogError("[CharacterStoreButtonControl] needs to have buttons listed for each type otherwise it will not work");
			Destroy(this);
			return;
		}

		//wire buttons
		PurchaseButton.onClick.AddListener (() => BUTTON_Purchase ());
		PlayAsButton_AlreadyUnlockled.onClick.AddListener (() => BUTTON_PlayAs ());
		PlayAsButton.onClick.AddListener (() => BUTTON_PlayAs ());

	}

	///
	/// Set an item to on when selected
	///
	public void SetToCharacter(CharacterStoreObject newDisplay)
	{
		// Reset so that only a fresh Play As makes Close call CloseNow.
		skipMenu = false;
		if(newDisplay == null || !newDisplay.Init)
		{
			Debug.LogError("[CharacterStoreButtonControl] Invalid Display Object supplied");
			// Bad input clears the previous character and hides every button and the name label.
			TurnOffCurrentDisplay();
			return;
		}

		//turn off current character if needed
		if(m_currentlyDisplayed != null && m_currentlyDisplayed.Init)
		{
			// The old character goes back (0.5) before the new one moves to its temporary spot
			// (0.2).
			m_currentlyDisplayed.ReturnToMainPos(0.5f);
			m_currentlyDisplayed = null;
		}

		//set new character
		m_currentlyDisplayed = newDisplay;
		m_currentlyDisplayed.SetToTempPos(0.2f);
		CharacterAsset charAsset = m_currentlyDisplayed.myCharacter;

		//is not unlocked
		if(!charAsset.Unlocked)
		{
			// A locked ocean character cannot be bought here, so only the disabled play
			// placeholder shows and the price label is left as it was.
			if (charAsset.isOcean) {
				PlayDisabledButton.SetActive (true);
				PurchaseButton.gameObject.SetActive (false);
				PlayAsButton.gameObject.SetActive (false);
				PlayAsButton_AlreadyUnlockled.gameObject.SetActive (false);
			}

			if (!charAsset.isOcean) {
				//set price
				purachseLabelPrice.text = Purchaser.inst.GetPriceString_ProductID (charAsset.storePurchaseID);
				PurchaseButton.gameObject.SetActive (true);
				PlayAsButton.gameObject.SetActive (false);
				PlayDisabledButton.SetActive (false);
				PlayAsButton_AlreadyUnlockled.gameObject.SetActive (false);
			}
		}
		//is unlocked
		else
		{
			PurchaseButton.gameObject.SetActive(false);
			PlayDisabledButton.SetActive(false);
			// Both play buttons call BUTTON_PlayAs; the already-unlocked variant shows when this
			// character is the current one.
			bool isEquiped = CharacterManager.CharacterIsThisCurrentcharacter (m_currentlyDisplayed.myCharacter);

			PlayAsButton.gameObject.SetActive(!isEquiped);
			PlayAsButton_AlreadyUnlockled.gameObject.SetActive(isEquiped);
		}

		characterName.gameObject.SetActive(true);
		characterName.PopulateText(charAsset.name);
	}

	///
	/// Turn off current character which is on
	///
	public void TurnOffCurrentDisplay()
	{
		//turn off current character if needed
		if(m_currentlyDisplayed != null && m_currentlyDisplayed.Init)
		{
			m_currentlyDisplayed.ReturnToMainPos(0.5f);
			m_currentlyDisplayed = null;
		}

		//turn off buttons
		m_currentlyDisplayed = null;
		PurchaseButton.gameObject.SetActive(false);
		PlayAsButton_AlreadyUnlockled.gameObject.SetActive(false);
		PlayAsButton.gameObject.SetActive(false);
		PlayDisabledButton.SetActive(false);
		characterName.gameObject.SetActive(false);
	}

	//
	// BUTTONS
	//

	void BUTTON_PlayAs()
	{
		// Relies on a character having been set by SetToCharacter.
		CharacterManager.SetAsCurrent(m_currentlyDisplayed.myCharacter);
		skipMenu = true;
		Close ();
	}

	void BUTTON_Purchase()
	{
		// Stays visible until Purchaser calls PurchaseComplete.
		pleaseWait.SetActive (true);
		Purchaser.inst.BuyProduct(m_currentlyDisplayed.myCharacter.storePurchaseID, PurchaseComplete);
	}

	void PurchaseComplete(IAPResults results, string itemID)
	{
		pleaseWait.SetActive (false);

		Debug.LogError (string.Format ("Purchase Result {0} for item {1} ", results.ToString (), itemID));

		if (results == IAPResults.SUCCESS) {
			// If Unlock returns false, none of the success feedback runs.
			if (m_currentlyDisplayed.myCharacter.Unlock (CharacterAsset.PurchaseCurrency.Money)) {
				//Notify they got a new character
				HUD_Manager.Instance.DoConfetti (CongratsType.PurchaseCharacter);
				FlashPurchase ();

				store.generalInfo.PopulateRawText(string.Empty);
				store.generalInfo2.PopulateRawText(string.Empty);

				//event for other stuff
				if (characterUnlockedEvent != null) {
					characterUnlockedEvent.Invoke ();
				}
				// Re-running SetToCharacter switches to the unlocked layout, but also resets
				// skipMenu and moves the character to its temporary position again.
				SetToCharacter (m_currentlyDisplayed);
				UpdateSceneForPlayer.Instance.UpdateSceneForTempPlayer (m_currentlyDisplayed.myCharacter);
				m_currentlyDisplayed.myCharacter.SetupPlayerObject (m_currentlyDisplayed.gameObject,true,true);
			}
		} else {
			// CANCELLED shows no alert; the other failures show a details key under a heading key.
			if (results == IAPResults.DEFERRED) {
				GameManager.inst.ShowAlert ("IAP_DEFERRED_DETAILS", "IAP_DEFERRED_HEADING");
			} else if (results == IAPResults.CANCELLED) {
			} else if (results == IAPResults.BLOCKED) {
				GameManager.inst.ShowAlert ("BILLING RESTRICTED", "IAP_FAILED_HEADING");
			} else if (results == IAPResults.UNAVAILABLE) {
				GameManager.inst.ShowAlert ("IAP_NOTAVAILABLE", "IAP_FAILED_HEADING");
			} else if (results == IAPResults.FAILED) {
				GameManager.inst.ShowAlert ("IAP_FAILED_DETAILS", "IAP_FAILED_HEADING");
			}
		}
	}

	void BUTTON_UnlockInGamecurrency()
	{
		// Unlocking with in-game currency follows the success path without confetti, flash or
		// scene update; on failure nothing changes.
		if (!m_currentlyDisplayed.myCharacter.Unlock (CharacterAsset.PurchaseCurrency.InGameCurrencyType)) {
			return;
		}

		//event for other stuff
		if (characterUnlockedEvent != null) {
			characterUnlockedEvent.Invoke ();
		}

		SetToCharacter (m_currentlyDisplayed);
	}

	void Close()
	{
		// CloseStoreEvent fires every time; CloseNow runs here only after Play As.
		if (CloseStoreEvent != null) {
			CloseStoreEvent.Invoke ();
		}

		if (skipMenu) {
			CloseNow ();
		}
	}
	
	public void CloseNow()
	{
		HUD_Manager.Instance.SetMainMenu (skipMenu);
	}

	public void FlashPurchase()
	{
		Debug.Log ("Flash");
		// Scale jumps to 1.5 on all axes, then Go tweens it back to one over 0.6 with bounce-out
		// easing.
		float scaleX = 1.5f;
		m_currentlyDisplayed.transform.localScale = new Vector3 (scaleX, scaleX, scaleX);
		Go.to (m_currentlyDisplayed.transform, 0.6f, new GoTweenConfig ().scale (Vector3.one).setEaseType (GoEaseType.BounceOut));
	}
}
