using UnityEngine;
using UnityEngine.UI;

public class UISharePanel : MonoBehaviour
{
	public static UISharePanel inst = null;
	public GameObject root;
	public RectTransform rect;
	public AudioClip sfxOpen;
	public RawImage image;
	public GameObject shareButtonGO;
	public float transitionDelay = .3f;
	public float transitionSpeed = .3f;
	public float idealHeight = 170.0f; // ideal share panel height in pixels, WITHOUT buffer
	public float bufferWidth = 20.0f; // expand width by this value, used for masking

	void Awake()
	{
		inst = this;
	}

	public void Show(bool state)
	{
		// opening share panel
		if (state)
		{
			// Opens only when lastPriority is above -1. Otherwise the call does nothing and the
			// panel stays hidden.
			if (ScreenshotManager.inst.lastPriority > -1)
			{
				// calculate scale factor from reference screenshot height to current screen height
				float scaleFactor = idealHeight / Screen.height; // compare them against heights, which coincide with the screen and the screenshot

				// calculate final pixel dimensions of the share panel
				float panelHeight = idealHeight;
				// Keeps the screen's aspect at idealHeight, then adds the buffer. For 1080x1920
				// the scale is 170/1920 ≈ 0.0885, so the width is about 95.6 + 20 = 115.6.
				float panelWidth = Screen.width * scaleFactor + bufferWidth; // scale width

				rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, panelHeight); // set new pixel height
				rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, panelWidth); // set new pixel width

				// Twice the screen width puts the start fully offscreen whatever the panel's
				// width.
				rect.anchoredPosition = new Vector2(-Screen.width * 2, rect.anchoredPosition.y); // initial offscreen position for tween, to the left

				// display
				image.texture = ScreenshotManager.inst.GetScreenshot();
				root.SetActive(true);

				// The open sound plays only after the slide-in finishes.
				Go.to(rect, transitionSpeed, new GoTweenConfig()
					.anchoredPosition(new Vector2(0.0f, rect.anchoredPosition.y), false)
					.setEaseType(GoEaseType.QuadOut)
					.setDelay(transitionDelay)
					.onComplete(AnimateOfferIn));
			}
		}
		// closing share panel
		else
		{
			// slide off
			Go.to(rect, transitionSpeed, new GoTweenConfig()
				.anchoredPosition(new Vector2(Screen.width * 2, rect.anchoredPosition.y), false) // offscreen to the right
				.setEaseType(GoEaseType.QuadIn)
				.onComplete(CloseFromTween));
		}
	}

	private void AnimateOfferIn(AbstractGoTween tween)
	{
		if (sfxOpen != null)
		{
			MusicManager.Instance.PlayIsolatedClip(sfxOpen, 1.0f);
		}
	}

	/// <summary>
	/// Root stays active until the slide-off tween completes, so the panel is visible while
	/// leaving.
	/// </summary>
	void CloseFromTween(AbstractGoTween tween)
	{
		root.SetActive(false);
	}

	public void BUTTON_Share()
	{
		GameManager.inst.ShareScreenshot(true);
	}
}
