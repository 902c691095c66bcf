using UnityEngine;

/// <summary>
/// Fires once, on the first matching trigger entry while enabled.
/// </summary>
public class ShooterTriggerEnter : EnemyShooterBase {

	bool m_hasFired = false;

	void OnTriggerEnter2D(Collider2D hit) {
		if (!_enabled) {
			return; // Don't fire on trigger enters until enabled is set back on
		}
		if (!m_hasFired && ShouldShootOnTrigger(hit)) {
			m_hasFired = true;
			Shoot();
		}
	}
}
