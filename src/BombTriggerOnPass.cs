/*
 * Starts the explosion sequence of the BombExplosion on this object or a parent the first time a
 * player collider enters this trigger; later entries are ignored, even when no BombExplosion was
 * found.
 */
using UnityEngine;

public class BombTriggerOnPass : MonoBehaviour
{
    private bool m_counted;
    private BombExplosion bombExplosion;

    void Start()
    {
        bombExplosion = GetComponentInParent<BombExplosion>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (m_counted)
        {
            return;
        }

        if (PlayerController.ColliderIsPlayer(other) != null)
        {
            m_counted = true;
            if (bombExplosion != null)
            {
                bombExplosion.TriggerExplosionSequence();
            }
        }
    }
}
