/*
 * Pulses a UI Text's colour while the object is enabled. OnEnable caches the Text and both end
 * colours and starts a per-frame coroutine, and OnDisable stops that coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using UnityEngine;

[RequireComponent(typeof(Text))]
public class ControlTextAlpha : MonoBehaviour
{
    [SerializeField][Range(0,1)] private float minAlpha;
    [SerializeField][Range(0, 1)] private float maxAlpha = 1;
    [SerializeField] private float duration = 1;

    private Text text;

    private Color transparent;
    private Color startColor;
    private Coroutine pulseCoroutine;

    private void OnEnable()
    {
        // This colour has opaque-white RGB, so the lerp also shifts the text's colour toward
        // white, not only its alpha.
        transparent = new Color(1, 1, 1, minAlpha);
        text = GetComponent<Text>();

        Color c = text.color;

        c.a = maxAlpha;
        startColor = c;

        c.a = minAlpha;
        text.color = c;

        pulseCoroutine = StartCoroutine(PulseAlpha());
    }
    private void Start()
    {
  
    }
    private void OnDisable()
    {
        StopCoroutine(pulseCoroutine);
    }

    IEnumerator PulseAlpha()
    {
        while (true)
        {
            // PingPong runs from 0 to duration and back, and Lerp clamps t at 1. With duration 2,
            // the colour therefore rests at the white min-alpha end for half of each cycle.
            text.color = Color.Lerp(startColor, transparent, Mathf.PingPong(Time.time, duration));
            yield return new WaitForEndOfFrame();
        }
    }

}
