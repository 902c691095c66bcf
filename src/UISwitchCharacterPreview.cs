/*
 * When enabled, shows the current character's idle sprite, or the default when there is none.
 * Pointer enter nudges the preview down 2 units and forwards the event to buttonToFix so its hover
 * state plays. Exit undoes the nudge and forwards the event too.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UISwitchCharacterPreview : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public RectTransform imageRect;
	public Image characterImage;
	public Sprite defaultSprite;

	[Header("ButtonFix")]
	public Sprite buttonSprite;
	public Button buttonToFix;

	void OnEnable()
	{
		if (CharacterManager.CurrentCharacter() != null)
			characterImage.sprite = CharacterManager.CurrentCharacter().idleSprite;
		else
			characterImage.sprite = defaultSprite;

		if (buttonToFix != null)
		{
			buttonToFix.image.sprite = buttonSprite;
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		imageRect.anchoredPosition = new Vector2(0.0f, -2.0f);
		if (buttonToFix != null)
		{
			buttonToFix.OnPointerEnter(eventData);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		imageRect.anchoredPosition = Vector3.zero;
		if (buttonToFix != null)
		{
			// The button's sprite is restored before forwarding the exit event.
			buttonToFix.image.sprite = buttonSprite;
			buttonToFix.OnPointerExit(eventData);
		}
	}
}
