/*
 * Kills a living player with a fall death when it enters the trigger, and destroys entering
 * objects tagged Coral, GoldStar, Bomb or Jelly; anything else passes untouched.
 */
using UnityEngine;

public class PlayerDeathTrigger : MonoBehaviour {
    private void OnTriggerEnter2D(Collider2D other) {
        PlayerController player = PlayerController.ColliderIsPlayer(other);
        if (player != null) {
            // Skipping already-dead players keeps a later contact from calling Die a second time.
            if(!player.IsDead) {
                player.MyRigidbody.velocity = Vector2.zero;
                player.Die(Vector3.zero, PlayerController.DeathTypes.Fall);
            }
        } else {
            GameObject go = other.gameObject;
            if(go.CompareTag("Coral")) {
                Destroy(go);
            } else if(go.CompareTag("GoldStar")) {
                Destroy(go);
            } else if(go.CompareTag("Bomb")) {
                Destroy(go);
            } else if(go.CompareTag("Jelly")) {
                Destroy(go);
            }
        }
    }
}
