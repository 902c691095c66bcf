/*
 * Launches an enemy as a physics body. It gets a Rigidbody2D whose velocity is TakeOffVelocity at
 * the side's angle, scaled by the takeoff multiplier. In world space it also gets an
 * AdjustMovementForSpeed, and its gravity can be reduced.
 */
using System;
using UnityEngine;


[Serializable]
public class ShootType_Force : ShootType {
    [Header("Force Shoot Variables")]
	[Range(0, 20)]
	public float TakeOffVelocity = 13;
	[Range(0, 180)]
	public float takeOffAngle = 45;
	[Range(0, 1)]
	public float gravityScale = 1;


	float TakeOffAngle(Direction fromSide) {
		// The angle is negated for the Right side, so both sides launch at the same angle with
		// opposite signs.
		return fromSide == Direction.Right ? -takeOffAngle : takeOffAngle;
	}

	Vector3 FireVelocity_SideSpecific(Direction fromSide) {
		return ForceHelper.ForceAtAngle_FromUp(TakeOffAngle(fromSide), TakeOffVelocity);
	}

	public override void FireEnemy(GameObject enemy, Direction fromSide, bool worldSpace, float scrollTakeoffMultiplier = 1, float scrollDropMulitplier = 1) {
		Rigidbody2D rgd = enemy.AddComponent<Rigidbody2D>();
		rgd.velocity = FireVelocity_SideSpecific(fromSide) * scrollTakeoffMultiplier;
		if (worldSpace) {
			AdjustMovementForSpeed adjust = enemy.AddComponent<AdjustMovementForSpeed>();
			adjust.adjustmentMultiplier = scrollDropMulitplier;
		}

		rgd.gravityScale = gravityScale;
		// Scales 0 and 1 need no extra force; in between the body keeps full gravity and a
		// constant force takes away the rest.
		if (gravityScale < 1 && gravityScale > 0) {
			rgd.gravityScale = 1;
			ConstantForce2D gravityForce = enemy.AddComponent<ConstantForce2D>();
			// Example: gravityScale 0.25 with gravity (0, -10) adds a force of (0, 7.5), leaving a
			// net pull of -2.5.
			gravityForce.force = -Physics.gravity * (1f - gravityScale);
		}
	}
}
