/*
 * Deactivates its GameObject on Awake when HasPlayed reports the user played.
 */
using UnityEngine;

public class RunOnce : MonoBehaviour {
    private void Awake() {
		gameObject.SetActive(!HasPlayed.Instance.HasUserPlayed());
    }
}
