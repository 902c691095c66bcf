/*
 * Starts the bomb's explosion sequence when a player touches it, by trigger or by collision; each
 * path can be switched off, and by default only the first contact counts.
 */
using UnityEngine;

[RequireComponent(typeof(BombExplosion))]
public class StartDetonationOnCollide : MonoBehaviour {

	BombExplosion bombExplosion;
	bool m_collided;
    public bool checkTrigger = true;
    public bool checkCollision = true;

	public bool onlyCollideOnce = true;
	[Range(0, 10)]
	public float pushBackForce = 5f;

	void Start () => bombExplosion = GetComponent<BombExplosion>();


	void OnTriggerEnter2D(Collider2D other) {
		if (!checkTrigger || m_collided) {
			return;
		}
		PlayerController player = PlayerController.ColliderIsPlayer(other);
		if (player != null) {

            // Pushes the player away from the midpoint between bomb and player, replacing their
            // velocity. Example: bomb at (0,0) and player at (2,0) give a center of (1,0) and a
            // velocity of (5,0) at the default force.
            Vector3 center = transform.position + (other.transform.position - transform.position) / 2;

            Vector2 backForce = (player.transform.position - center).normalized * pushBackForce;
            player.MyRigidbody.velocity = backForce;
			bombExplosion.TriggerExplosionSequence();
            if (onlyCollideOnce) {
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
        // Collisions start the sequence without the push.
        if (PlayerController.ColliderIsPlayer(other.collider) != null)
        {
            bombExplosion.TriggerExplosionSequence();
            if (onlyCollideOnce)
            {
                m_collided = true;
            }
        }
    }
}
