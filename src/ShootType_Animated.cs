/*
 * Launches an enemy by parenting it, at the local origin, to the first child of myAnimator and
 * firing the animator, so the animation carries the enemy along at a speed set by the takeoff
 * multiplier.
 */
using System;
using UnityEngine;

[Serializable]
public class ShootType_Animated : ShootType
{
    [Header("animation Path Info")]
	public Transform childToThis;
	public Animator myAnimator;


	public override void FireEnemy(GameObject enemy, Direction fromSide, bool worldSpace, float scrollTakeoffMultiplier = 1, float scrollDropMulitplier = 1) {
		enemy.transform.SetParent(myAnimator.transform.GetChild(0));
		enemy.transform.localPosition = Vector3.zero;

		// Outside world space, the animator object is detached from its parent so it no longer
		// follows it.
		if (!worldSpace) {
			myAnimator.transform.parent = null;
		}

		myAnimator.SetBool("SideLeft", (fromSide == Direction.Left));
		myAnimator.SetTrigger("Fire");
		myAnimator.speed = scrollTakeoffMultiplier;        
	}
}
