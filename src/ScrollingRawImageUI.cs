/*
 * Tiles a RawImage's texture and scrolls it diagonally. SetBackdropImage sizes the uvRect from the
 * parent CanvasScaler, pixelsPerUnitScale and scaleMultiplier, then starts an endless coroutine
 * that moves the uvRect offset with time. Update reruns the setup, restarting the scroll, whenever
 * scaleMultiplier differs from the value last applied.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollingRawImageUI : MonoBehaviour {
    [SerializeField]
    bool pixelPerfectScroll = false;
    Coroutine scrollRoutine;
    [SerializeField]
    float backdropAnimSpeed = 1f;
    [SerializeField]
    int pixelsPerUnitScale = 50;
    [SerializeField]
    [Range(0,5)]
    float scaleMultiplier = 1f;
    float _prevScaleMultiplier = 1f;
    
    void OnEnable() {
        SetBackdropImage();
        // Set after SetBackdropImage, so the next Update sees a mismatch and runs the setup again.
        _prevScaleMultiplier = -1;
    }
    void Awake() {
        _prevScaleMultiplier = -1;
    }

    void SetBackdropImage() {
        _prevScaleMultiplier = scaleMultiplier;
        var backdrop = GetComponent<RawImage>();
        var backdropScaler = GetComponentInParent<CanvasScaler>();
        if (backdrop != null && backdropScaler != null) {
            Rect oldRect = backdrop.uvRect;
            float pixelPerUnit = (float)pixelsPerUnitScale / backdropScaler.referencePixelsPerUnit;
            // Example: pixelsPerUnitScale 50 against a reference of 100 gives 0.5. A 400-unit-high
            // rect with a 64-pixel texture and multiplier 1 then gives a UV height of 0.5 * 400 /
            // 64 = 3.125. A larger multiplier shrinks the UV size.
            oldRect.height =  pixelPerUnit * backdrop.rectTransform.rect.height / backdrop.texture.height / scaleMultiplier;
            oldRect.width = pixelPerUnit * backdrop.rectTransform.rect.width / backdrop.texture.width / scaleMultiplier;
            backdrop.uvRect = oldRect;
            scrollRoutine = StartCoroutine(AnimateBackdrop(backdrop));
        }
    }

    void Update() {
        if (_prevScaleMultiplier != scaleMultiplier) {
            if (scrollRoutine != null) {
                StopCoroutine(scrollRoutine);
            }
            SetBackdropImage();
        }
    }
    IEnumerator AnimateBackdrop(RawImage backdrop) {
        Rect backdropRect = backdrop.uvRect;
        while (true) {
            // The fraction of the current cycle. At speed 1 the offset sweeps from 0 to 1 once per
            // second, and x and y share the value, so the movement is diagonal.
            float animAmount = (Time.time * backdropAnimSpeed) % 1;
            if (pixelPerfectScroll) {
                // Rounds the offset to whole texels. For example, a fraction of 0.3 on a 64-pixel
                // width gives 19.2, which rounds to 19/64.
                backdropRect.x = (float)Mathf.RoundToInt(animAmount * backdrop.texture.width) / (float)backdrop.texture.width;
                backdropRect.y = (float)Mathf.RoundToInt(animAmount * backdrop.texture.height) / (float)backdrop.texture.height;
            }
            else {
                backdropRect.x = animAmount;
                backdropRect.y = animAmount;
            }
            backdrop.uvRect = backdropRect;
            yield return null;
        }
    }
}
