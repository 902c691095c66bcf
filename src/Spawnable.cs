/*
 * On Awake, spawns myPrefab under this transform at its local origin using the configured side and
 * horizontal position. The child overload is used when childObject is set. The component then
 * disables itself. Without a prefab, it does nothing.
 */
using UnityEngine;

public class Spawnable : MonoBehaviour {

	[Header ("Spawn Variables")]
	public Direction side;

	[Range(-1,1)]
	public float horizontalPos = 0.0f;

	public LocalPointSetter myPrefab;
	public GameObject childObject;
	
	public void Awake () {
		if (!IsSet())
			return;
		if (childObject == null)
			myPrefab.Spawn (transform, Vector3.zero, side, horizontalPos);
		else
			myPrefab.Spawn (transform, Vector3.zero, side, horizontalPos, childObject);

		enabled = false;
	}

	public bool IsSet () {

		if (myPrefab == null) {
			return false;
		}
		return true;
	}
}
