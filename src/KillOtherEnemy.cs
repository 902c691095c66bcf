/*
 * Lets a crab kill a jelly it enters through a trigger, optionally only when the jelly sits far
 * enough inside the camera view. A trigger entry finds the other object's SpecialDie, and
 * AttemptKillEnemy requires both to be alive and the other not to be coral or a bomb.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(SpecialDie))]
public class KillOtherEnemy : MonoBehaviour
{
    public bool checkWithinScreenBounds;

    private Collider2D lastCollider;

    public int kJellyKillCrabAmount = 50;

    public bool checkTrigger = true;

    public bool checkCollision = true;

    public bool onlyCollideOnce = true;

    [Range(0f, 1f)]
    public float screenBoundsSafeZone = 1f;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!checkTrigger)
        {
            return;
        }
        // Repeated entries from the same collider in a row are ignored.
        if (lastCollider == other)
        {
            return;
        }
        // This is set before the SpecialDie check, so non-enemy colliders also replace it.
        lastCollider = other;
        SpecialDie otherDie = other.gameObject.GetComponent<SpecialDie>();
        if (otherDie == null)
        {
            return;
        }
        AttemptKillEnemy(otherDie);
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
    }

    private void AttemptKillEnemy(SpecialDie other)
    {
        SpecialDie ownDie = GetComponent<SpecialDie>();
        if (other.IsDead || ownDie.IsDead)
        {
            return;
        }
        if (other.MyType == SpecialDie.ObstacleType.Coral || other.MyType == SpecialDie.ObstacleType.Bomb)
        {
            return;
        }
        if (ownDie.MyType != SpecialDie.ObstacleType.Crab)
        {
        }
        else if (other.MyType == SpecialDie.ObstacleType.Jelly)
        {
            if (checkWithinScreenBounds && !CheckWithinViewport(other.transform, screenBoundsSafeZone))
            {
                return;
            }
            // kJellyKillCrabAmount is the value given to the jelly's Die.
            other.Die(kJellyKillCrabAmount);
        }
    }

    /// <summary>
    /// Viewport coordinates run from 0 to 1, so safeRange 0.1 accepts points from 0.1 to 0.9 on
    /// both axes.
    /// </summary>
    private static bool CheckWithinViewport(Transform other, float safeRange)
    {
        Vector2 viewportPoint = Camera.main.WorldToViewportPoint(other.position);
        return viewportPoint.x >= safeRange && viewportPoint.x <= 1f - safeRange && viewportPoint.y >= safeRange && viewportPoint.y <= 1f - safeRange;
    }
}
