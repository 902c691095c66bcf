/*
 * Decides once in Awake whether the screen is tall and narrow, from its width-to-height ratio, and
 * adapts the layout. For a tall screen it shows an overlay and sets a static flag. It insets the
 * safe-area rects by the margins and scales the canvas by width. It also moves the game-over
 * widgets, stretches backgrounds past the margins, moves world objects and narrows the camera.
 * Otherwise the canvas scales by height. SetRect gives later code the same insets and depends on
 * Awake having set the flag.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIPhoneXDetector2 : MonoBehaviour {

    public GameObject iPhoneX_Overlay;
	/// <summary>
	/// The static instance and flag are only set in Awake; reads made earlier see null and false.
	/// </summary>
	public static UIPhoneXDetector2 inst = null;
	public static bool isIphoneX;
	public RectTransform[] safeAreaRect;
	public CanvasScaler _scaler;
	public Camera GameCamera;

	public Transform crabzyTransform;
	public Transform killboxTransform;
	public Transform playerBlockTransform;
	public Transform starSpawnerTransform;

	public RectTransform gameOver_TopScore;
	public RectTransform gameOver_MapProgress;
	public RectTransform gameOver_ButtonRow;

	public RectTransform[] backgroundsToStretch;
	public RectTransform[] backgroundsToStretchWidth;

	public float topMargin = 50;
	public float bottomMargin = 30;

	public RectTransform topGradientRect;
	public Transform yellowMenuCoral, orangeMenuCoral;
	public float displayRatio;

	void Awake() {
		inst = this;
		// The float casts matter, since integer division would give 0 for every portrait screen.
		displayRatio = (float)Screen.width/ (float)Screen.height;
		SetIphoneX(IsPhoneXFamilyResolution());
	}
	bool IsPhoneXFamilyResolution() {
		// For example, 1125x2436 gives about 0.462 and takes the tall layout, while 1080x1920
		// gives exactly 0.5625 and does not.
		return (displayRatio < .5625f);
	}
    void SetIphoneX(bool isX)
    {
		// A false argument is raised to true whenever the ratio test passes, but a true argument
		// is never lowered.
		if(isX == false && IsPhoneXFamilyResolution()) {
			isX = true;
		}

        iPhoneX_Overlay.SetActive(isX);
		UIPhoneXDetector2.isIphoneX = isX;
        
		if (isX) {
			for(int i = 0; i < safeAreaRect.Length; i++) {	
				// offsetMin is the lower-left and offsetMax the upper-right inset. With the
				// defaults this leaves 10 units at each side, 30 at the bottom and 50 at the top.
				safeAreaRect[i].offsetMin = new Vector2(10.0f, bottomMargin);
				safeAreaRect[i].offsetMax = new Vector2(-10.0f, -topMargin);
			}
			// 0 scales the canvas by width; the else branch uses 1 to scale by height.
			_scaler.matchWidthOrHeight = 0;

			if(gameOver_MapProgress != null) {
				gameOver_MapProgress.anchoredPosition = new Vector2(0.0f, -100);
				gameOver_MapProgress.localScale = new Vector3(.75f, .75f, .75f);
			}
			if(gameOver_TopScore != null) {
				gameOver_TopScore.anchoredPosition = new Vector2(0.0f, -52);
			}
			if(gameOver_ButtonRow != null) {
				gameOver_ButtonRow.anchoredPosition = new Vector2(0.0f, 110.0f);
			}
			if(topGradientRect != null) {
				topGradientRect.anchoredPosition = new Vector2(0.0f, 0.0f);
			}
			for(int i = 0; i < backgroundsToStretch.Length; i++) {	
				// Opposite signs push backgrounds outward by the same margins so they extend past
				// the safe area. The width-only set below keeps its vertical offsets.
				backgroundsToStretch[i].offsetMin = new Vector2(-10.0f, -bottomMargin);
				backgroundsToStretch[i].offsetMax = new Vector2(10.0f, topMargin);
			}
			for(int i = 0; i < backgroundsToStretchWidth.Length; i++) {	
				backgroundsToStretchWidth[i].offsetMin = new Vector2(-10.0f, backgroundsToStretchWidth[i].offsetMin.y);
				backgroundsToStretchWidth[i].offsetMax = new Vector2(10.0f, backgroundsToStretchWidth[i].offsetMax.y);
			}
			if(crabzyTransform != null) {
				crabzyTransform.position = new Vector3(0.0f, -2.27f, 0);
			}
			if(killboxTransform != null) {
				killboxTransform.position = new Vector3(0.0f, -2.61f, 0.0f);
			}
			if(playerBlockTransform != null) {
				playerBlockTransform.position = new Vector3(0.0f, 1.11f, 0);
			}
			if(starSpawnerTransform != null) {
				starSpawnerTransform.position = new Vector3(0.0f, 2.57f, 0);
			}
			if(yellowMenuCoral != null) {
				// The yellow coral is hidden but still moved, so it is in place if re-enabled.
				yellowMenuCoral.gameObject.SetActive(false);
				yellowMenuCoral.position = new Vector3(-.844f, 1.94f, 0.0f);
			}
			if(orangeMenuCoral != null) {
				orangeMenuCoral.position = new Vector3(.854f, .566f, 0.0f);
			}
			GameCamera.orthographicSize = 2.34f;
		} else {
			_scaler.matchWidthOrHeight = 1;
		}

    }

	/// <summary>
	/// Does nothing unless the flag is set; use it for rects that were not in safeAreaRect when
	/// Awake ran.
	/// </summary>
	public void SetRect(RectTransform r) {
		if(isIphoneX) {
			r.offsetMin = new Vector2(10.0f, bottomMargin);
			r.offsetMax = new Vector2(-10.0f, -topMargin);
		}	
	}
}
