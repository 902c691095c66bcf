/*
 * Sets off the attached BombExplosion when a player who is not IsSpecial touches the bomb, either
 * by trigger overlap or by solid collision, and each path can be switched off by its flag. With
 * onlyCollideOnce, whichever path fires first blocks the other.
 */
using UnityEngine;

// Sets off the BombExplosion component when player collides.
[RequireComponent(typeof(BombExplosion))]
public class BombExplodeOnCollide : MonoBehaviour
{
    public BombExplosion bombExplosion;
    /// <summary>
    /// Shared by both handlers. It stays false when onlyCollideOnce is off, which allows repeated
    /// explosions.
    /// </summary>
    private bool m_collided;

    public bool checkTrigger = true;
    public bool checkCollision = true;
    public bool onlyCollideOnce = true;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!checkTrigger || m_collided)
        {
            return;
        }

        PlayerController player = PlayerController.ColliderIsPlayer(other);

        if (player != null && !player.IsSpecial)
        {
            bombExplosion.TriggerExplosion();

            if (onlyCollideOnce)
            {
                m_collided = true;
            }
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (!checkCollision || m_collided)
        {
            return;
        }

        PlayerController player = PlayerController.ColliderIsPlayer(other.collider);
        
        if (player != null && !player.IsSpecial)
        {
            bombExplosion.TriggerExplosion();

            if (onlyCollideOnce)
            {
                m_collided = true;
            }
        }
    }
}
