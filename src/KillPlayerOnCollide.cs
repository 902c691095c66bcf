/*
 * Makes a hazard that either kills the player on trigger or collision contact, is absorbed by a
 * shield, or dies itself against a special player, and that also dies on contact with a bomb. Both
 * contact handlers skip players in the grace period, pass player hits to AttemptKillPlayer, make
 * their own SpecialDie die on bomb contact, then forward the contact to an optional SpriteShatter
 * and switch off an optional pass collider. When onlyCollideOnce is on, m_collided ignores every
 * later contact. Bomb and jelly hazards register with LevelManager to be destroyed on continue and
 * unregister when destroyed.
 */
using System;
using UnityEngine;

public class KillPlayerOnCollide : MonoBehaviour
{
    private bool m_collided;

    public GameObject onHitParticles;

    public PlayerController.DeathTypes deathType;

    public AudioClip playOnKillthis;

    public AudioSource audioSource;

    public SpecialDie specialDie;

    public SpriteShatter shatter;

    public Collider2D passCollider;

    public bool checkTrigger = true;

    public bool checkCollision = true;

    public bool onlyCollideOnce = true;

    /// <summary>
    /// Used when killForce is zero.
    /// </summary>
    [Range(0f, 10f)]
    public float killForce = 5f;

    [Range(0f, 10f)]
    [Tooltip("Only used if killforce is 0. will multiply players current velocity instead")]
    public float killForceMultiplier = 5f;

    private void Start()
    {
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }
        if (specialDie == null)
        {
            specialDie = GetComponent<SpecialDie>();
        }
        // Bomb and jelly hazards are registered so LevelManager can destroy them on continue;
        // OnDestroy removes the entry.
        if (deathType == PlayerController.DeathTypes.Bomb || deathType == PlayerController.DeathTypes.Jelly)
        {
            LevelManager.Instance.AddToDestroyOnContinue(base.gameObject);
        }
    }

    private void OnDestroy()
    {
        if (deathType == PlayerController.DeathTypes.Bomb || deathType == PlayerController.DeathTypes.Jelly)
        {
            // LevelManager may already be gone during teardown, hence the null check.
            if (LevelManager.Instance != null)
            {
                LevelManager.Instance.RemoveToDestroyOnContinue(base.gameObject);
            }
        }
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        if (!checkTrigger)
        {
            return;
        }
        if (m_collided)
        {
            return;
        }
        bool hitBomb = false;
        bool hitPlayer = false;
        PlayerController playerController = PlayerController.ColliderIsPlayer(other);
        if (playerController != null)
        {
            hitPlayer = true;
            if (playerController.IsGracePeriodActive)
            {
                // Returning before m_collided is set lets the same hazard still hit the player
                // after the grace period ends.
                return;
            }
            if (deathType == PlayerController.DeathTypes.Jelly && !playerController.IsDead && !playerController.IsSpecial)
            {
                ScreenshotManager.inst.SetSnapshot_Event(ScreenShotEvents.JellyKilledPlayer);
            }
            // The hit point is halfway between the two centres: hazard (0,0) and player (2,2) give
            // (1,1).
            Vector3 hitPoint = base.transform.position + (other.transform.position - base.transform.position) / 2f;
            AttemptKillPlayer(hitPoint, playerController);
            if (onlyCollideOnce)
            {
                m_collided = true;
            }
        }
        else if (other.gameObject.CompareTag("Bomb"))
        {
            if (onlyCollideOnce)
            {
                m_collided = true;
            }
            hitBomb = true;
            if (specialDie != null)
            {
                // Bomb contact passes -1 to Die, as AttemptKillPlayer does.
                specialDie.Die(-1);
                ScreenshotManager.inst.SetSnapshot_Event(ScreenShotEvents.EnemyKillsEnemy);
            }
            if (onHitParticles != null)
            {
                Vector3 position = base.transform.position + (other.transform.position - base.transform.position) / 2f;
                UnityEngine.Object.Instantiate(onHitParticles, position, Quaternion.identity);
            }
        }
        // A crab touching anything but the player raises the enemy-kills-enemy event, even for
        // contacts that matched nothing above.
        if (deathType == PlayerController.DeathTypes.Crab && !hitPlayer)
        {
            ScreenshotManager.inst.SetSnapshot_Event(ScreenShotEvents.EnemyKillsEnemy);
        }
        // Jelly hazards stop after their first trigger of any kind, not only after player or bomb
        // contact.
        if (deathType == PlayerController.DeathTypes.Jelly)
        {
            if (onlyCollideOnce)
            {
                m_collided = true;
            }
        }
        if (shatter != null)
        {
            shatter._OnTriggerEnter2D(other, hitBomb);
        }
        if (passCollider != null)
        {
            // The pass collider is switched off after any trigger entry that reaches this point,
            // whatever it hit.
            passCollider.enabled = false;
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (!checkCollision)
        {
            return;
        }
        if (m_collided)
        {
            return;
        }
        PlayerController playerController = PlayerController.ColliderIsPlayer(other.collider);
        if (playerController != null)
        {
            if (playerController.IsGracePeriodActive)
            {
                return;
            }
            // Collisions use the first contact point as the hit point instead of the midpoint.
            Vector2 point = other.contacts[0].point;
            AttemptKillPlayer(point, playerController);
            if (onlyCollideOnce)
            {
                m_collided = true;
            }
        }
        else if (other.gameObject.CompareTag("Bomb"))
        {
            Debug.Log("Bomb Collider hit " + base.name);
            if (onlyCollideOnce)
            {
                m_collided = true;
            }
            if (specialDie != null)
            {
                specialDie.Die(-1);
            }
            if (onHitParticles != null)
            {
                Vector3 position = base.transform.position + (other.transform.position - base.transform.position) / 2f;
                UnityEngine.Object.Instantiate(onHitParticles, position, Quaternion.identity);
            }
        }
        else if (deathType != PlayerController.DeathTypes.Crab && onHitParticles != null)
        {
            UnityEngine.Object.Instantiate(onHitParticles, other.contacts[0].point, Quaternion.identity);
        }
        if (deathType == PlayerController.DeathTypes.Jelly)
        {
            if (onlyCollideOnce)
            {
                m_collided = true;
            }
        }
        if (shatter != null)
        {
            shatter._OnCollisionEnter2D(other);
        }
        if (passCollider != null)
        {
            passCollider.enabled = false;
        }
    }

    public void AttemptKillPlayer(Vector2 hitPoint, PlayerController player)
    {
        bool killed = false;
        Vector2 playerPosition = player.transform.position;
        // A shield absorbs the hit with no particles. The contact handlers return early on a grace
        // period, so from them the second branch is reached only by a special player, who kills
        // the hazard.
        if (player.HasShield)
        {
            player.PlayerHitWithActiveShield();
        }
        else if (player.IsSpecial || player.IsGracePeriodActive)
        {
            if (playOnKillthis != null && audioSource != null)
            {
                audioSource.clip = playOnKillthis;
                audioSource.Play();
            }
            if (specialDie == null)
            {
                specialDie = GetComponentInParent<SpecialDie>();
            }
            if (specialDie != null)
            {
                specialDie.Die(-1);
            }
            killed = true;
            if (player.IsSpecial && deathType != PlayerController.DeathTypes.Jelly)
            {
                ScreenshotManager.inst.SetSnapshot_Event(ScreenShotEvents.PlayerKillsEnemy);
            }
        }
        else
        {
            if (deathType == PlayerController.DeathTypes.Crab && player.IsBlowhole)
            {
                player.KillBlowholeSequence();
            }
            // A positive killForce gives a velocity pointing away from the hit point: player
            // (2,0), hit (0,0) and force 5 give (5,0).
            if (killForce > 0f)
            {
                Vector2 killVelocity = (playerPosition - hitPoint).normalized * killForce;
                player.Die(killVelocity, deathType);
            }
            else
            {
                player.Die(killForceMultiplier, deathType);
            }
            killed = true;
        }
        if (killed && onHitParticles != null)
        {
            if (deathType == PlayerController.DeathTypes.Crab)
            {
                // Crab particles sit halfway again: hit (0,0) and player (2,0) give (1,0).
                hitPoint = (hitPoint + playerPosition) * 0.5f;
            }
            GameObject particles = UnityEngine.Object.Instantiate(onHitParticles, hitPoint, Quaternion.identity);
            if (deathType == PlayerController.DeathTypes.Jelly)
            {
                // Jelly particles follow the hazard, and passing true keeps their world position.
                particles.transform.SetParent(base.transform, true);
            }
        }
    }
}
