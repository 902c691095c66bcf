/*
 * Keeps a Button non-interactable until ShieldManager reports no seconds remaining, polling in a
 * coroutine that OnEnable or Refresh starts. The coroutine checks every 30 seconds while at least
 * an hour remains and every second below that. It stops once the button is made interactable.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ShieldButton : MonoBehaviour {
    private static string SHIELD_ACTIVE = "Shield";
    private static String HOURS_FORMAT = "{0}h {1}m";
    private static String MINUTES_FORMAT = "{0}m {1}s";

    private static float INTERVAL_FOR_HOURS = 30f;
    private static float INTERVAL_FOR_MINUTES = 1f;

    private Button button;
    private float timerUpdateIntervalSeconds = 30f;
    private bool timerUpdating = true;

    private void Awake() {
        this.button = GetComponent<Button>();
    }

    private void OnEnable(){
        Refresh();
    }

    public void Refresh() {
        // Ends an earlier loop, so only one polls the button at a time.
        StopAllCoroutines();

        timerUpdating = true;
        if (isActiveAndEnabled) {
            StartCoroutine(UpdateShieldButton());
        }
    }

    private IEnumerator UpdateShieldButton() {
        while (timerUpdating) {
            int secondsUntilShieldButtonActive = ShieldManager.Instance.SecondsRemaining();

            if (secondsUntilShieldButtonActive <= 0) {
                button.interactable = true;
                timerUpdating = false;
            } else {
                button.interactable = false;

                // TimeSpan.Hours is the hour component only. For example, 3600 s gives 1, which
                // selects the 30 s interval, and 3599 s gives 0, which selects the 1 s interval.
                if (TimeSpan.FromSeconds(secondsUntilShieldButtonActive).Hours > 0) {
                    timerUpdateIntervalSeconds = INTERVAL_FOR_HOURS;
                } else {
                    timerUpdateIntervalSeconds = INTERVAL_FOR_MINUTES;
                }
            }

            // WaitForSeconds uses scaled time.
            yield return new WaitForSeconds(timerUpdateIntervalSeconds);
        }

        yield return null;
    }
}
