/*
 * Launches an enemy along the x and y curves through EnemyMovement, and in world space adds an
 * AdjustMovementForSpeed set to the drop multiplier.
 */
using System;
using UnityEngine;

[Serializable]
public class ShootType_Curved : ShootType {
	[Header("Curved Path Info")]
	public AnimationCurve yPosition;
	public AnimationCurve xPosition;

	public override void FireEnemy(GameObject enemy, Direction fromSide, bool worldSpace, float scrollTakeoffMultiplier = 1, float scrollDropMulitplier = 1) {
		EnemyMovement.Fire(enemy, xPosition, yPosition, fromSide, scrollTakeoffMultiplier);
		if (worldSpace) {
			AdjustMovementForSpeed adjust = enemy.AddComponent<AdjustMovementForSpeed>();
			adjust.adjustmentMultiplier = scrollDropMulitplier;
		}
	}
}
