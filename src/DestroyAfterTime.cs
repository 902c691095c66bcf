/*
 * Destroys its GameObject once lifeTime seconds of scaled time have passed since Awake.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour {

	public float lifeTime = 5f;
	float mStartTime;

	// Use this for initialization
	void Awake () {
	
		mStartTime = Time.time;
	
	}

	void Update () {

		if(Time.time - mStartTime >= lifeTime)
			Destroy(gameObject);

	}
}
