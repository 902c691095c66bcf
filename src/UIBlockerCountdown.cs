/*
 * Disables a button for a given time while showing an overlay whose image fill drains from full to
 * empty, then re-enables the button and hides the overlay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIBlockerCountdown : MonoBehaviour
{
    public GameObject root;
    public Image countdownImage;

    private void Awake()
    {
        root.SetActive(false);
    }

    /// <summary>
    /// Blocks the button argument with countdown
    /// </summary>
    public void StartBlock(float time, Button _button)
    {
        countdownImage.fillAmount = 1;
        root.SetActive(true);
        _button.interactable = false;
        StartCoroutine(CompleteBlock(time, _button));
    }

    private IEnumerator CompleteBlock(float time, Button _button)
    {
        var t = time;
        while (t > 0)
        {
            t -= Time.deltaTime;
            // Fill is remaining over total time, e.g. 0.5 s into a 2 s block gives 0.75; the clamp
            // keeps the last step's overshoot from going negative.
            countdownImage.fillAmount = Mathf.Clamp(t / time, 0, 1);
            yield return null;
        }

        _button.interactable = true;
        root.SetActive(false);
    }
}
