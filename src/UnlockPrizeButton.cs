/*
 * Shows GachaMachine's prize button text and lets the Button be clicked only while GachaMachine
 * reports the prize affordable, rechecking every frame. Without a text reference or a Button, it
 * logs an error and deactivates its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UnlockPrizeButton : MonoBehaviour {
    public Text myText;
    Button _myButton;
    bool _enable;

    #region setup
    void Awake() {
        if(myText == null || !GetComponent<Button>()) {
            Debug.LogError("[Unlock Prize Button] button needs text and button reference");
            gameObject.SetActive(false);
            return;
        }
        _myButton = GetComponent<Button>();
        SetText();
    }
    #endregion

    void Update() {
        SetText();
        // Uses the affordability that SetText fetched just before.
        _myButton.interactable = _enable;
    }

    void SetText() {
        myText.text = GachaMachine.PrizeButtonText();
        _enable = GachaMachine.CanAffordPrize();
    }
}
