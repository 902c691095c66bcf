/*
 * Common contract for launching a spawned enemy from a side with scroll-based takeoff and drop
 * multipliers.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class ShootType {
	public abstract void FireEnemy(GameObject enemy, Direction fromSide, bool worldSpace, float scrollTakeoffMultiplier, float scrollDropMulitplier);
}
