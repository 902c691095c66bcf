/*
 * Moves an object in a slow loop around the local position it has when Start runs. A coroutine
 * computes a point on a circle of radius floatDistance each frame. It can add a smaller bounce
 * circle on top of that point, then eases the transform toward the result. Start randomises the
 * time offset and the spin direction of both circles, so copies of the object move out of phase.
 */
using UnityEngine;
using System.Collections;

public class ClamSpriteMovement : MonoBehaviour {


	private float randomStartTimer = 0;

	[Header ("Float Controls")]

	[Tooltip ("How quickly to move to target while floating")]
	public float floatLerpSpeed = 5;

	[Tooltip ("How wide is the float circle")]
	public float floatDistance = 0.5f;
	
	/// <summary>
	/// Rotate speed.
	/// </summary>
	[Tooltip ("How quickly dioes the float circle spin")]
	public float rotateSpeed = 1;

	/// <summary>
	/// True to bounce.
	/// </summary>
	[Tooltip ("Should the player bounce within the cirlce path")]
	public bool bounce = true;

	[Tooltip ("How fast should the bounce happen - relative to main circle path speed")]
	public float bounceMultiplier = 4;

	[Tooltip ("How far should the bounce travel")]
	public float bounceDistance = 0.25f;
	
	[Tooltip ("Should editor show debug lines for float path")]
	public bool debugShow = true;
	void Start () {
		// The random offset shifts the starting angle; for example, 0.5 with rotateSpeed 1 starts
		// half a radian around the circle.
		randomStartTimer = Random.Range(0f,1f);

		if (Random.value > 0.5f)
			rotateSpeed *= -1;

		if (Random.value > 0.5f)
			bounceMultiplier *= -1;


		StartCoroutine (MoveTarget ());
	}

	IEnumerator MoveTarget () {
		// Where do I end up?
		Vector3 endPoint = transform.localPosition;
	
		float timer = randomStartTimer;
		 
		while (true) {
			Vector3 target = endPoint + new Vector3 (floatDistance * Mathf.Sin (rotateSpeed * timer),
			                                   	 floatDistance * Mathf.Cos (rotateSpeed * timer), 0);	

			if (debugShow)
				Debug.DrawLine (endPoint, target);

			//Bounce should be a bit above circle
			if (bounce) {
				Vector3 bounceStart = target;

				// The bounce circle spins bounceMultiplier times faster than the main one. With
				// the defaults that is 4 turns per main turn, reversed when Start flipped the
				// sign.
				target += new Vector3 (bounceDistance * Mathf.Sin (timer * rotateSpeed * bounceMultiplier),
				                       bounceDistance * Mathf.Cos (timer * rotateSpeed * bounceMultiplier), 0);

				if (debugShow)
					Debug.DrawLine (bounceStart, target);
			}

			// Lerp with a per-frame fraction gives an eased chase rather than an exact path. If
			// floatLerpSpeed * deltaTime reaches 1, the object snaps straight to the target.
			transform.localPosition = Vector3.Lerp (transform.localPosition, target, floatLerpSpeed * Time.deltaTime);

			// The first frame uses the offset alone; after that the angle follows Time.time plus
			// the same offset.
			timer = Time.time + randomStartTimer;
			yield return null;
		}

	}


}
