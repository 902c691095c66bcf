/*
 * Polls the free chest timer every frame, showing its label text and making the button clickable
 * only while a chest is available. Awake disables the object if the text or Button reference is
 * missing.
 */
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
		SetText();
		_myButton.interactable = _enable;
	}
	
	void SetText()
	{
		myText.text = FreeChestManager.FreeChestButtonText();
		_enable = FreeChestManager.FreeChestAvailable();
	}
}
