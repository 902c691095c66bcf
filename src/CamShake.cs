using UnityEngine;
using System.Collections; 

public class CamShake : MonoBehaviour {
	private Vector3 startPos;
	private int currentPriority=-1;
	public float shakeTime;
	public float frequency;
	public float amplitude; //amplitude is per Shake
	private float reduction;
	private int shakesSoFar;
	private bool unscaledtime;

	//--Static function--//
	// Static function to create a shake on a GameObject that currently has a camera attached. It accepts the GameObject you want to shake,
	// the duration of the shake in seconds, the amount shakes will happen per second, and the amplitude of the shake.
	// Optional extra parameters:
	//
	// reduction - lets you gradually reduce the amount of shaking over the course of the shake.
	// 	A value of 1 keeps the amplitude of the shake throughout the shake, 
	// 	while a value of 0 will reduce the amplitude to 0 by the end of the shake.
	//
	// randomise - uses a random direction at the full reduced amplitude for each Shake, rather than a random point inside it.
	//
	// unscaledTime - camera ignores scale time.
	//
	// priority - what prority the Shake has in relation to already exisiting ones. 
	//		Lower priority Shakes wont affect camera shake. 

	public static void ShakeCam (Camera cam, float duration, float frequency, float amplitude, float reduction=1f, bool randomise=false, bool useUnscaledtime=true, int priority = -1) {

		// Negative inputs are floored at zero; a zero duration or frequency gives zero shakes, so
		// the coroutine stops at once.
		if( duration < 0f ) {
			duration = 0f;
		}
		if( frequency < 0f ) {
			frequency = 0f;
		}
		if( amplitude < 0f ) {
			amplitude = 0f;
		}

		// Reduction stays within -1..1; a negative value makes the amplitude grow over the shake
		// instead of fading.
		reduction = Mathf.Clamp( reduction, -1f, 1f );
		bool ignoreStart = false;

		// Any existing shake with a higher priority cancels this request; otherwise every existing
		// shake is stopped and replaced.
		if (cam.gameObject.GetComponent<CamShake> ()) {
			CamShake[] shakes = cam.gameObject.GetComponents<CamShake>();
			foreach(CamShake c in shakes){
				if(c.currentPriority > priority)
					return;
				else
					c.StopShake();

				ignoreStart = true;
			}
		}

		cam.gameObject.AddComponent<CamShake> ()
			.StartShake(duration, frequency, amplitude, reduction, randomise, useUnscaledtime, priority, ignoreStart);
	}

	public static void ShakeCam(Camera cam, CamShakeVariables variables){
		ShakeCam (cam,
			variables.duration,
			variables.frequency,
			variables.amplitude,
			variables.reduction,
			variables.randomise,
			variables.unscaledtime,
			variables.priority);
	}
	//--end of Static function--//

	[System.Serializable]
	public struct CamShakeVariables {
		public float duration;
		public float frequency;
		public float amplitude;
		public float reduction;
		public bool randomise;
		public bool unscaledtime;
		public int priority;
	}

	// Get the number of shakes should occur for the given variables
	private int NumberOfShakes {
		get {
			// Truncated count, e.g. 1.3 s at 7 per second gives 9 shakes, not 9.1.
			return (int)(shakeTime * frequency);
		}
	}

	// Set the camera back to it's origin, and call Destroy.
	private void StopShake() {

		transform.position = startPos;
		Destroy(this);

	}

	// Set the variables for this Shake and start the iterator.
	private void StartShake(float shakeDuration, float shakesPerSecond, float maxAmplitude, float reductionAmount, bool randomise, bool useUnscaledTime,int priority, bool ignoreStart = false) {

		startPos = transform.position;
		shakeTime = shakeDuration;
		frequency = shakesPerSecond;
		amplitude = maxAmplitude;
		reduction = reductionAmount;


		unscaledtime = useUnscaledTime;
		currentPriority = priority;

		StartCoroutine( Shake(randomise) );

	}

	// Main Shake iterator. It continuously moves the camera by a random offset based on the amplitude, 
	// Reducing the amplitude by the given rate
	private IEnumerator Shake(bool randomise) {

		// Each shake cycle is timed from this point and restarted whenever one full sine period
		// has passed.
		float shakeStartTime = unscaledtime ? Time.unscaledTime : Time.time;
		int shake = NumberOfShakes;

		Vector2 randomOffset = randomise ? SingleShake_RandomisedAndReduced : SingleShake_Reduced;

		while(shake > 0) {

			// Calculate the amount we have progressed through this current shake
			float SingleShakeProgress = unscaledtime ? ((Time.unscaledTime - shakeStartTime) * frequency) : ((Time.time - shakeStartTime) * (frequency) );

			Vector3 offset = new Vector2(
				Mathf.Sin( 360f * SingleShakeProgress * Mathf.Deg2Rad ) *  randomOffset.x,
				Mathf.Sin( 360f * SingleShakeProgress * Mathf.Deg2Rad ) *  randomOffset.y
			);

			transform.position = startPos + offset;

			// A new random offset is picked for each cycle, so the direction changes every period.
			if( SingleShakeProgress > 1f ) {
				shakeStartTime = unscaledtime ? Time.unscaledTime : Time.time;
				randomOffset = randomise ? SingleShake_RandomisedAndReduced : SingleShake_Reduced;
				shake -= 1;
			}

			yield return true;
		}

		//set the value back to origin, and call destroy
		StopShake();

	}

	// Return randomised position for given point.
	public Vector2 SingleShake_RandomisedAndReduced {
		get{
			// Normalising puts the offset on the circle's edge, so every shake uses the full
			// reduced amplitude.
			Vector2 neueAmplitude = Random.insideUnitCircle.normalized * amplitude_Reduced;
			shakesSoFar += 1;

			return neueAmplitude;
		}
	}

	// Random offset within the reduced amplitude.
	public Vector2 SingleShake_Reduced {
		get{
			Vector2 neueAmplitude = Random.insideUnitCircle * amplitude_Reduced;
			shakesSoFar += 1;

			return neueAmplitude;
		}
	}

	// Random axis offset within the reduced amplitude.
	private float offsetAxis_RandomisedAndReduced {
		get{
			float neueAmplitude = Random.Range( -amplitude_Reduced, amplitude_Reduced );
			return Random.Range( -neueAmplitude, neueAmplitude );
		}
	}

	// Calculate the amplitude for this shake, based on how far in the shake we are.
	private float amplitude_Reduced {

		get {
			//shakeProgress 0-1
			float shakeProgress = (float)shakesSoFar / (float)NumberOfShakes;
			// Example: amplitude 0.5, reduction 1, shake 5 of 10 gives 0.25.
			float neueAmplitude = amplitude - amplitude * reduction * shakeProgress;

			return neueAmplitude;
		}
	}



}
