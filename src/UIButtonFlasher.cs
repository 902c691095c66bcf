/*
 * Pulses a CanvasGroup's alpha every frame, bouncing between minAlpha and 1 at flashSpeed.
 */
using UnityEngine;

public class UIButtonFlasher : MonoBehaviour
{
    public CanvasGroup flasher;
    private float time = 1;
    public float flashSpeed = 2;
    public float minAlpha = .2f;

    private void Update()
    {
        flasher.alpha = Mathf.Clamp(Mathf.PingPong(Time.time * flashSpeed, time), minAlpha, 1);
    }
}
