/*
 * Launches a living player off this wall when it touches the collider. The player's velocity is
 * replaced, not added to, by an angled launch whose third argument grows with the current scroll
 * speed, and the player is then told which wall it hit.
 */
using UnityEngine;

public class BouncePlayer : MonoBehaviour
{
    Rigidbody2D playerRB;

    [SerializeField]
    bool isLeftWall = true;

    /// <summary>
    /// Overall multiplier
    /// </summary>
    [Tooltip("Overall multiplier")]
    [SerializeField]
    float bounciness = 1;

    [SerializeField]
    float angle = 50;

    [SerializeField]
    float force = 3f;

    [SerializeField]
    float upMultiplier = 0.65f;

    private void Start()
    {
        // For a right wall, force changes sign and the angle turns by 90 degrees (50 becomes 140).
        if (isLeftWall == false)
        {
            force = -force;
            angle += 90;
        }
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        PlayerController playerController = PlayerController.ColliderIsPlayer(col.collider);
        if (playerController != null && playerController.IsDead == false)
        {
            playerController.MyRigidbody.velocity = bounciness * ForceHelper.ForceAtAngle_FromUp(angle, force, upMultiplier * ScrollManager.Instance.SpeedCurrent);
            playerController.BounceOffWall(isLeftWall);
        }
    }
}
