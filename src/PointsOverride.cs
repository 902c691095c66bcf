/*
 * Inspector data: a coral points value and a replacement points prefab.
 */
using UnityEngine;

public class PointsOverride : MonoBehaviour
{
	public int pointsForCoral;

	public GameObject overridePointsPrefab;
}
