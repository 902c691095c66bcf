using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class FreeChestButton : MonoBehaviour
{
	private Button _myButton;
	public Text myText;

	private bool _enable = false;

	private void Awake()
	{
		// Missing references disable the object in Awake, so Update never runs without a button.
		if (myText == null || GetComponent<Button>() == false)
		{
			Debug.LogError("[Free Chest Button] button needs text and button reference");
			gameObject.SetActive(false);
			return;
		}

		_myButton = GetComponent<Button>();
		SetText();
	}

	void Update ()
	{
		// Text is refreshed only while waiting; once a gift is available the button stays on until
		// disabled.
		if (!_enable) { SetText(); }
		_myButton.interactable = _enable;
	}
	
	void SetText()
	{
		myText.text = FreeChestManager.FreeChestButtonText();
		_enable = FreeChestManager.FreeChestAvailable();
	}
}
