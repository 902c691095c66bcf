/*
 * Base class for enemy shooters, whose subclasses decide when to call Shoot. Shoot spawns
 * enemyPrefab at the LocalPointSetter's point, links, flips and tags the new enemy, optionally
 * parents it, and then hands it to the ShootController to launch from the setter's side. SetActive
 * toggles the _enabled flag that subclasses check before firing. The gizmo methods pass a fire
 * point and side to the controller for drawing in the Scene view.
 */
using UnityEngine;

[RequireComponent(typeof(LocalPointSetter))]
public abstract class EnemyShooterBase : MonoBehaviour, IGizmosDrawable {

	[Header("Spawn Info")]
	public GameObject enemyPrefab;
	public ShootController _shootTypeController;

	[SerializeField]
	private bool parentToPointSetter, ignoreShooter;


	LocalPointSetter _pointSetter;
	/// <summary>
	/// Looked up lazily, so gizmo and shoot calls work whether or not Awake or Start has run.
	/// </summary>
	protected LocalPointSetter PointSetter {
		get {
			if (_pointSetter == null) {
				_pointSetter = GetComponent<LocalPointSetter>();
			}
			return _pointSetter;
		} 
	}
	protected bool _enabled = true;
	Transform firePoint => PointSetter.point;
	Direction TakeOffSide => PointSetter.MySide;

	[SerializeField, TagSelector]
	protected string triggerTag = "TriggerSpawners";

	public void SetActive(bool active) {
		_enabled = active;
	}

	protected bool ShouldShootOnTrigger(Collider2D col) {
		return col.CompareTag(triggerTag);
	}

	protected void Shoot() {
        AudioSource enemySounds = GetComponent<AudioSource>();
        if (enemySounds != null && enemySounds.enabled == true)
        {
            // An enabled AudioSource on the shooter plays its clip 0.2 s after the spawn.
            enemySounds.PlayDelayed(0.2f);
        }

        GameObject enemy = Instantiate(enemyPrefab, firePoint.position, Quaternion.identity);


		// If there's a kill notifier attached, it will self destruct when this owner is destroyed
		var killNot = enemy.GetComponent<KillOwnerNotifier>();
		if (killNot != null) {
			killNot.ownerToDestroy = gameObject;
		}



		// Flip images on right side
		if (PointSetter.howToFlipOnRight == LocalPointSetter.SideFlip.FlipRenderer && PointSetter.MySide == Direction.Right) {
			// Only the FlipRenderer mode on the Right side toggles flipX, so a prefab that is
			// already flipped ends up unflipped.
			SpriteRenderer sprit = enemy.GetComponent<SpriteRenderer>();
			if (sprit) {
				sprit.flipX = !sprit.flipX;
			}
		}

		var spawnScript = enemy.GetComponent<SpawnSide>();
		if (spawnScript != null) {
			// Tells SpawnSide whether the enemy starts on the left.
			spawnScript.isLeft = PointSetter.MySide == Direction.Left;
		}


		if (parentToPointSetter) {
            enemy.transform.parent = this.PointSetter.point.transform;
		}

		// With ignoreShooter set, the enemy is spawned but not launched by the controller.
		if (!ignoreShooter) {
			_shootTypeController.FireEnemy(enemy, TakeOffSide);
		}


        Animator animRef = GetComponent<Animator>();
        if (animRef != null)
        {
            animRef.SetBool("Fire", true);
        }
    }

	// Editor Gizmo showing current values
	public void OnDrawGizmos() {
		Gizmos_DrawCurrentPath(firePoint.position, TakeOffSide);
	}

	void Gizmos_DrawCurrentPath(Vector3 fromWorldPoint, Direction fromSide) {
		_shootTypeController.Gizmos_DrawCurrentPath(fromWorldPoint, fromSide);
	}

	    #region IGizmosDrawable
	public void DrawGizmos(Vector2 position, Direction onSide, float atHorizontal) {
		// Finds the fire point from the given position, side and horizontal value rather than from
		// the setter's current state, so paths can be drawn for other placements.
		Vector2 fromPointWorld = position + PointSetter.GetLocalPosition(onSide, atHorizontal);
		Gizmos_DrawCurrentPath(fromPointWorld, onSide);

	}
	public void DrawGizmos(Vector2 position, Direction onSide, float atHorizontal, Color overrideColor) {
		Vector2 fromPointWorld = position + PointSetter.GetLocalPosition(onSide, atHorizontal);
		Gizmos_DrawCurrentPath(fromPointWorld, onSide);

	}

	#endregion
}
