/*
 * Fires repeatedly while a collider with triggerTag stays in the trigger. Once that collider has
 * stayed for timeBeforeParticles and reShootDelay has passed since the last shot, it plays warning
 * particles, picks a random side and calls ShootTriggerStay after particleShootDelay. Leaving the
 * trigger, or being disabled, resets the stay timer.
 */
using UnityEngine;

public class ShooterTriggerStay : EnemyShooterBase {

	[Header("Trigger stay controls")]
	[SerializeField] bool factorScrollSpeed;
	[SerializeField, Range(0, 1)] float scrollSpeedMultiplier;

	float _lastShootTime;
	float _timeInTrigger;

	public ParticleSystem PreShootParticles;
	[Range(0, 4)] public float timeBeforeParticles = 2;
	[Range(2, 10)] public float reShootDelay = 5;
	[Range(0, 4)] public float particleShootDelay = 0.50f;

	void OnTriggerExit2D(Collider2D hit) {
		if (ShouldShootOnTrigger(hit)) {
			_timeInTrigger = 0;
		}
	}

	void OnTriggerStay2D(Collider2D hit) {
		if (ShouldShootOnTrigger(hit)) {
			if (!_enabled) {
				_timeInTrigger = 0;
				return; // Don't fire on trigger stays until enabled is set back on
			}
			_timeInTrigger += Time.deltaTime;
			if (_timeInTrigger > ApplyScrollFactor(timeBeforeParticles) &&
				Time.time - _lastShootTime > ApplyScrollFactor(reShootDelay)) {
				if (PreShootParticles != null) {
					PreShootParticles.Play();
				}
				// Random.Range with int bounds excludes 2, so each side has an even chance.
				Direction side = (Random.Range(0, 2) == 0) ? Direction.Left : Direction.Right;
				PointSetter.SetPosition(side);
				_lastShootTime = Time.time;
				Invoke("ShootTriggerStay", ApplyScrollFactor(particleShootDelay));
			}
		}
	}

	void ShootTriggerStay() {
		if (PreShootParticles != null && PreShootParticles.isPlaying) {
			PreShootParticles.Stop();
		}

		// No enemy is spawned once the player is dead, though the particles are still stopped.
		if (!PlayerController.Instance.IsDead) {
			Shoot();
		}
	}

	float ApplyScrollFactor(float value) {
		if (!factorScrollSpeed) {
			return value;
		}
		// Example: a ScrollMultiplier of 2 turns the 5 s reShootDelay into 2.5 s.
		float final = value / ScrollManager.Instance.ScrollMultiplier(scrollSpeedMultiplier);
		return final;
	}
}
