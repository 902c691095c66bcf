/*
 * When the renderer stops being seen by any camera, destroys the root, the parent, or itself,
 * checked in that order and each only if its flag allows.
 */
using UnityEngine;

/// <summary>
/// Destroy game object if it.s not visable.
/// </summary>

public class DestroyOnInvisible : MonoBehaviour {

	public bool AttemptToDestroyRootTransform;
	public bool AttemptToDestroyParent = true;

	void OnBecameInvisible () {
		if( AttemptToDestroyRootTransform && transform.root != null ) {
			Destroy(transform.root.gameObject);
		} else if ( AttemptToDestroyParent && transform.parent != null ) {
			Destroy(transform.parent.gameObject);
		} else {
			Destroy(gameObject);
		}
	}
}
