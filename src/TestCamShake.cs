/*
 * Pressing Space shakes this object's camera with the inspector values, using unscaled time and
 * the default priority of -1.
 */
using UnityEngine;

public class TestCamShake : MonoBehaviour {

	public bool randomiseAmplitude;

	[Range(0f, 10f)]
	public float shakeTime = 1.3f;

	[Range(0.1f, 20f)]
	public float frequency = 7f;

	[Range(0f, 1f)]
	public float amplitude = 0.5f;

	[Range(0f, 1f)]
	public float reductionAmount = 1f;

	void Update () {
		if( Input.GetKeyDown( KeyCode.Space ) ) {
			// A running shake of equal priority is stopped and replaced; a higher one blocks this
			// call.
			CamShake.ShakeCam (GetComponent<Camera>(),
				shakeTime,
				frequency,
				amplitude,
				reductionAmount,
				randomiseAmplitude,
				true);
		}	
	}
}
