/*
 * Tests at Awake for one exact screen size, 1125 by 2436, and publishes the result in a static
 * flag. On a match it shows an overlay, insets safe-area rects by fixed margins, pushes
 * backgrounds outward, moves game-over elements, makes the canvas scaler match width and sets the
 * camera's orthographic size; otherwise the scaler matches height. SetRect applies the same inset
 * to other rects.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPhoneXDetector : MonoBehaviour
{
    public static UIPhoneXDetector inst = null;

    public GameObject iPhoneX_Overlay;
    /// <summary>
    /// Static so other code can read it without a reference; it holds the value set by the most
    /// recent Awake.
    /// </summary>
    public static bool isIphoneX = false;
    public RectTransform[] safeAreaRect;
    public CanvasScaler _scaler;
    public Camera GameCamera;

    public RectTransform gameOver_TopScore;
    public RectTransform gameOver_MapProgress;
    public RectTransform gameOver_ButtonRow;

    public RectTransform[] backgroundsToStretch;
    public RectTransform[] backgroundsToStretchWidth;

    public float topMargin = 50;
    public float bottomMargin = 30;

    private void Awake()
    {
        inst = this;
        SetIphoneX(Screen.height == 2436 && Screen.width == 1125);
    }

    private void SetIphoneX(bool isX)
    {
        //fail safe
        if (!isX && Screen.height == 2436 && Screen.width == 1125) isX = true;

        iPhoneX_Overlay.SetActive(isX);
        isIphoneX = isX;

        if (isX)
        {
            for (var i = 0; i < safeAreaRect.Length; ++i)
            {
                safeAreaRect[i].offsetMin = new Vector2(10, bottomMargin);
                safeAreaRect[i].offsetMax = new Vector2(-10, -topMargin);
            }

            _scaler.matchWidthOrHeight = 0;

            if (gameOver_MapProgress != null) gameOver_MapProgress.anchoredPosition = new Vector2(0, -100);

            if (gameOver_TopScore != null) gameOver_TopScore.anchoredPosition = new Vector2(0, -52);

            if (gameOver_ButtonRow != null) gameOver_ButtonRow.anchoredPosition = new Vector2(0, 110);

            for (var i = 0; i < backgroundsToStretch.Length; i++)
            {
                // Opposite signs to the safe-area inset: with bottomMargin 30 the safe area's
                // bottom edge moves up 30 while these backgrounds' bottom edge moves down 30.
                backgroundsToStretch[i].offsetMin = new Vector2(-10, -bottomMargin);
                backgroundsToStretch[i].offsetMax = new Vector2(10, topMargin);
            }

            for (var i = 0; i < backgroundsToStretchWidth.Length; i++)
            {
                // Only horizontal offsets change; the existing vertical offsets are kept.
                backgroundsToStretchWidth[i].offsetMin = new Vector2(-10, backgroundsToStretchWidth[i].offsetMin.y);
                backgroundsToStretchWidth[i].offsetMax = new Vector2(10, backgroundsToStretchWidth[i].offsetMax.y);
            }

            GameCamera.orthographicSize = 2.34f;
        }
        else
        {
            _scaler.matchWidthOrHeight = 1;
        }
    }

    public void SetRect(RectTransform r)
    {
        if (isIphoneX)
        {
            r.offsetMin = new Vector2(10, bottomMargin);
            r.offsetMax = new Vector2(-10, -topMargin);
        }
    }
}
