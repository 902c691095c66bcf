/*
 * Holds a reference to a Spawnable prefab; no behaviour here.
 */
using UnityEngine;

public class SpawnableCollection : MonoBehaviour {

	public Spawnable spawnablePrefab;
}
