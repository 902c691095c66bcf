/*
 * Awards a score to the shared points recorder when a player collider enters this trigger, or when
 * other code reports that the object was destroyed. Afterwards it spawns a floating score label
 * and plays a sound. Both paths go through RecordPoints, which sets a counted flag. With
 * onlyRecordPointsOnce set, later triggers and non-forced calls are ignored. Subclasses can
 * override the enter and exit hooks, which are reached only while passing points are enabled and
 * scoring is still allowed.
 */
using UnityEngine;

public class Points : MonoBehaviour {

	public int points = 1;
	public GameObject pointsPrefab;
	public Transform pointsSpawnPoint;
	public bool childToThis = true;
	[HideInInspector]
	public bool disableColliderOnEntry = true;
	public string addBeforeNumber = "+";

	[SerializeField]
	private bool pointsForPassing = true;
	[SerializeField]
	private bool pointsForDestruction = true;
	[SerializeField]
	private bool onlyRecordPointsOnce = true;
	private bool m_counted;

	private Collider2D passCollider;

	void Start () {
		passCollider = GetComponent<Collider2D>();
		// Turning the collider off when passing isn't rewarded stops the trigger callbacks from
		// arriving at all.
		if (passCollider != null && !pointsForPassing) {
			passCollider.enabled = false;
		}
	}

	void OnTriggerEnter2D (Collider2D other) {
		if (!pointsForPassing || (m_counted && onlyRecordPointsOnce)) {
			return;
		}
		
		EnteredTrigger(other);
	}

	void OnTriggerExit2D(Collider2D other) {
		if (!pointsForPassing || (m_counted && onlyRecordPointsOnce)) {
			return;
		}

		ExitedTrigger(other);
	}

	/// <summary>
	/// Scores only for player colliders, and can switch the trigger off so a single entry counts
	/// the pass.
	/// </summary>
	protected virtual void EnteredTrigger(Collider2D other) {
		if (PlayerController.ColliderIsPlayer(other)) {
			if (disableColliderOnEntry) {
				passCollider.enabled = false;
			}
			RecordPoints();
		}
	}

	protected virtual void ExitedTrigger(Collider2D other) {
	}

	private bool ColliderIsPlayer (Collider2D col) {
		var controller = col.GetComponent<PlayerController> ();
		return controller != null;
	}

	/// <summary>
	/// A non-negative override permanently replaces the stored points, so the label text uses it
	/// too; the default -1 keeps the inspector value.
	/// </summary>
	public void RecordPointsForDestruction(int overridePointsScore = -1)
	{
		if (pointsForDestruction) {
			if (overridePointsScore >= 0) {
				points = overridePointsScore;
			}
			RecordPoints ();
		}
	}

	/// <summary>
	/// forcePoints bypasses the once-only guard. The score is sent before the prefab check, so a
	/// missing prefab still counts the points but skips the label and sound.
	/// </summary>
	protected void RecordPoints(bool forcePoints = false) {
		if (m_counted && onlyRecordPointsOnce && !forcePoints) {
			Debug.LogWarning ("Skipping points cause... " + m_counted);
			return;
		}
		PointsRecorder.Instance.AddPoints (points);
		m_counted = true;

		if (pointsPrefab != null) {
			var spawnTransform = pointsSpawnPoint == null ? this.transform : pointsSpawnPoint;
			var pointsFx = Instantiate (pointsPrefab, spawnTransform.position, Quaternion.identity);
			var pointsText = pointsFx.GetComponent<PointsTextMesh> ();
			if (pointsText != null) {
				pointsText.SetValue (string.Format ("{0}{1}", this.addBeforeNumber, this.points));
			}
			if (this.childToThis) {
				pointsFx.transform.SetParent (transform);
			}
			
			if (GetComponent<AudioSource>()) {
				GetComponent<AudioSource>().Play();
			} else {
				Debug.LogWarning ("No audio source on this points script!?");
			}
		} else {
			Debug.LogError("This object (" + gameObject.name + ") requires Points Prefab!");
			DebugHelper.ShowPointExplosion(this.transform.position, Color.yellow, 10, 3f, 1f);
		}
	}
}
