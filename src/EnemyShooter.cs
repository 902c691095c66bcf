/*
 * Holds the three ways an EnemyPoint can launch a spawned enemy: along animation curves, by
 * parenting it under an animated transform, or with a physics velocity. Each one receives the
 * side, a world-space flag and a scroll multiplier that scales how fast the launch plays.
 */
using System;
using UnityEngine;

/// <summary>
/// Shared contract so EnemyPoint can call any shooter the same way.
/// </summary>
[System.Serializable]
public abstract class ShooterBase
{
    public abstract void FireEnemy(GameObject enemy, Direction fromSide, bool worldSpace, float scrollMultiplier);

    public abstract void KillEnemy();
}

[System.Serializable]
public class Shooter_CurveBased : ShooterBase
{
    [HeaderAttribute("Curved Path Info")]
    public AnimationCurve yPosition;

    public AnimationCurve xPosition;

    /// <summary>
    /// Movement is left to EnemyMovement.Fire. World-space enemies also get AdjustMovementForSpeed.
    /// </summary>
    public override void FireEnemy(GameObject enemy, Direction fromSide, bool worldSpace, float scrollMultiplier = 1)
    {
        EnemyMovement.Fire(enemy, xPosition, yPosition, fromSide, scrollMultiplier);
        if (worldSpace)
        {
            enemy.AddComponent<AdjustMovementForSpeed>();
        }
    }

    public override void KillEnemy()
    {
        return;
    }
}

[System.Serializable]
public class Shooter_AnimBased : ShooterBase
{
    [HeaderAttribute("animation Path Info")]
    public Transform childToThis;

    public Animator myAnimator;

    /// <summary>
    /// Puts the enemy at the origin of the animator's first child and runs the Fire animation with
    /// the matching side. The animation speed is set to the scroll multiplier.
    /// </summary>
    public override void FireEnemy(GameObject enemy, Direction fromSide, bool worldSpace, float scrollMultiplier = 1)
    {
        enemy.transform.SetParent(myAnimator.transform.GetChild(0));
        enemy.transform.localPosition = Vector3.zero;

        // When not in world space, the animated object is detached from its parent so it no longer
        // follows it.
        if (!worldSpace)
        {
            myAnimator.transform.parent = null;
        }

        myAnimator.SetBool("SideLeft", (fromSide == Direction.Left));
        myAnimator.SetTrigger("Fire");
        myAnimator.speed = scrollMultiplier;
    }

    public override void KillEnemy()
    {
        return;
    }
}

[System.Serializable]
public class Shooter_ForceBased : ShooterBase
{
    public Rigidbody2D enemyObject;

    [HeaderAttribute("Force Shoot Variables")]

    [RangeAttribute(0, 20)]
    public float TakeOffVelocity = 13;

    [RangeAttribute(0, 180)]
    public float takeOffAngle = 45;

    [RangeAttribute(0, 1)]
    public float gravityScale = 1;

    public Shooter_ForceBased()
    {
        return;
    }

    /// <summary>
    /// A right side negates the angle, so 45 becomes -45.
    /// </summary>
    private float TakeOffAngle(Direction fromSide)
    {
        return (fromSide == Direction.Right) ? -takeOffAngle : takeOffAngle;
    }

    private Vector3 FireVelocity_SideSpecific(Direction fromSide)
    {
        return ForceHelper.ForceAtAngle_FromUp(TakeOffAngle(fromSide), TakeOffVelocity);
    }

    /// <summary>
    /// Acts only on the last enemy fired: stops it, pushes it down, and destroys it after one
    /// second.
    /// </summary>
    public override void KillEnemy()
    {
        if (enemyObject != null)
        {
            enemyObject.velocity = Vector2.zero;
            enemyObject.AddForce(new Vector2(0, -10), ForceMode2D.Force);
            UnityEngine.Object.Destroy(enemyObject.gameObject, 1);
        }
    }

    public override void FireEnemy(GameObject enemy, Direction fromSide, bool worldSpace, float scrollMultiplier = 1)
    {
        Rigidbody2D rb = enemy.AddComponent<Rigidbody2D>();
        enemyObject = rb;

        rb.angularDrag = 0;

        // Velocity is scaled by k and gravity by k², so the path keeps its shape but is flown k
        // times faster. With k 2, gravity is 4 times gravityScale.
        rb.velocity = FireVelocity_SideSpecific(fromSide) * scrollMultiplier;

        if (worldSpace)
        {
            enemy.AddComponent<AdjustMovementForSpeed>();
        }

        rb.gravityScale = (Mathf.Pow(scrollMultiplier, 2) * gravityScale);
    }
}
