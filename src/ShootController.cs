/*
 * Holds settings for three launch styles and forwards FireEnemy to the one that shootType selects,
 * falling back to the force shooter. The chosen shooter gets the side, a world-space flag that is
 * true for CoralSpace, a takeoff multiplier derived from the scroll speed, and
 * coralSpaceMultiplier as its drop multiplier.
 */
using System;
using UnityEngine;

[Serializable]
public class ShootController
{
    public enum ShooterType {
		Animation,
		Curve,
		Force
	}
	public enum ShooterRelativity {
		ScreenSpace,
		CoralSpace
	}

	/// <summary>
	/// Passed to ScrollManager.ScrollMultiplier to get the takeoff multiplier.
	/// </summary>
	[Range(0, 1)] public float scrollSpeedForceMultiplier;

	public ShootType_Animated animShooter;
	public ShootType_Curved curveShooter;
	public ShootType_Force forceShooter;

	public ShooterType shootType = ShooterType.Force;
	public ShooterRelativity relativeTo = ShooterRelativity.CoralSpace;
	[Range(0, 1)]
	public float coralSpaceMultiplier = 1;


	[Header("Debug control")]
	[Range(0.1f, 2)] public float lineTime = 1;
	[Range(3, 20)] public int lineAccuracy = 10;

	bool IsWorldSpace => relativeTo == ShooterRelativity.CoralSpace;

	ShootType MyCurrentShooter {
		get {
			switch (shootType) {
				case ShooterType.Animation: return animShooter;
				case ShooterType.Curve: return curveShooter;
				case ShooterType.Force: return forceShooter;
			}
			return forceShooter;
		}
	}

	public void FireEnemy(GameObject enemy, Direction fromSide) {
		MyCurrentShooter.FireEnemy(enemy, fromSide, IsWorldSpace, ScrollManager.Instance.ScrollMultiplier(scrollSpeedForceMultiplier), coralSpaceMultiplier);
	}

	public void Gizmos_DrawCurrentPath(Vector3 fromWorldPoint, Direction fromSide) {

	}
}
