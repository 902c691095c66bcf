using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel offering a shield for a watched ad, with a countdown while a shield is on.
/// </summary>
public class ShieldButtonPanel : MonoBehaviour {
    public Button panelButton;
    public GameObject panel;
    public LocalizationLabel_Format currentShieldTimer;

    private void Awake() {
        panel.SetActive(false);
        SetAvailable(ShieldManager.Instance.IsShieldActived());
    }

    public void BUTTON_OpenPanel() {
        panel.SetActive(true);
    }

    public void BUTTON_AdForShield() { 
		AdManager.inst.PlayVideoAd(AdTimerType.ActivateShield, OnAdComplete);
    }

	/// <summary>
	/// The shield is activated only for an ad that was watched; the panel closes either way.
	/// </summary>
	void OnAdComplete(bool sucess){
		if (sucess) ShieldManager.Instance.ActivateShield();
		BUTTON_Close();
	}

	// Interprets events to close panel - Called by button	
	public void BUTTON_Close(){
		panel.SetActive(false);
        SetAvailable(ShieldManager.Instance.IsShieldActived());
	}

    private void SetAvailable(bool currentlyActive) {
        if (currentlyActive) {
            panelButton.interactable = false;
            currentShieldTimer.gameObject.SetActive(true);
        } else {
            panelButton.interactable = true;
            currentShieldTimer.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The timer's active state marks the shield as on; it is hidden once seconds run out.
    /// </summary>
    private void Update() {
        //Adjust shield timer if visible
        if (currentShieldTimer.gameObject.activeSelf) {
            bool stillActive = SetTimer_StillActive();
            if (!stillActive) {
                SetAvailable(false);
            }
        }
    }

    private bool SetTimer_StillActive() {
        int secondsRemaining = ShieldManager.Instance.SecondsRemaining();
        // Text is refilled every frame with the raw seconds left.
        currentShieldTimer.PopulateText("bubble_shield_panel_timer", new string[] { secondsRemaining.ToString() });
        return (secondsRemaining > 0);
    }
}
