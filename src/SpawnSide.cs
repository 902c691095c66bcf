/*
 * Holds just a left-side flag, hidden in the inspector.
 */
using UnityEngine;

public class SpawnSide : MonoBehaviour {

	[HideInInspector] public bool isLeft;

}
