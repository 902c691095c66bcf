/*
 * Runs one-time death effects for an obstacle: camera shake, points, detaching, the death event,
 * spawned objects, forces, destroyed objects, an animator flag and disabled components. Subclasses
 * add their own behavior in DieDerived, which runs last. IsDead guards against running twice.
 */
using UnityEngine;
using UnityEngine.Events;

public class SpecialDie : MonoBehaviour
{
	public enum ObstacleType
	{
		Jelly,
		Crab,
		Coral,
		Bomb
	}

	/// <summary>
	/// Exposed read-only through MyType.
	/// </summary>
	[SerializeField] private ObstacleType _myType;

	[HeaderAttribute("Overriding points supply")]

	[SerializeField]
	Points points;

	[Tooltip("if this value is set above zero, it will override the points scripts current points and use this value instead")]
	public int pointsOverride;

	[HeaderAttribute("Destroy these")]

	[SerializeField]
	GameObject[] destroyOnDeath;

	[HeaderAttribute("Apply Force on death")]

	[SerializeField]
	bool doConstantforce = false;

	[SerializeField]
	Vector3 constantForce;

	[SerializeField]
	bool doInitialForce = false;

	[SerializeField]
	Vector3 initialForce;

	[HeaderAttribute("disable Components")]

	[SerializeField]
	bool disableColliders;

	[SerializeField]
	bool disableCollidersChildren;

	[SerializeField]
	bool disableRigidbody = false;

	[SerializeField]
	bool disableRigidbodyChildren = false;

	[HeaderAttribute("General Death actions")]

	[SerializeField]
	bool detachFromParent = false;

	public UnityEvent onDieEvent;

	public string setAnimBool;

	/// <summary>
	/// One object to spawn on death, with an optional position and parent.
	/// </summary>
	[System.Serializable]
	public class CreateOnDie
	{
		public GameObject createThis;
		public Transform atThisPoint;
		public Transform attachToThis;

		/// <summary>
		/// Spawns at atThisPoint when it is set, otherwise at defaultPosition. A null attachToThis
		/// leaves the copy without a parent.
		/// </summary>
		public void Create(Transform defaultPosition)
		{
			if (createThis != null)
			{
				Vector3 pos = (atThisPoint != null) ? atThisPoint.position : defaultPosition.position;
				GameObject.Instantiate(createThis, pos, Quaternion.identity, attachToThis);
			}
			else
			{
				Debug.LogWarning("No object to create!");
			}
		}
	}

	[HeaderAttribute("Create these on die")]
	public CreateOnDie[] createOnDie;

	/// <summary>
	/// returns the type of obstacle
	/// </summary>
	public ObstacleType MyType
	{
		get
		{
			return _myType;
		}
	}

	public CamShake.CamShakeVariables shakeVariables;

	[HeaderAttribute("Cam Shake")]
	public bool camShake = true;

	/// <summary>
	/// Reset in Awake and set once by DoDie; there is no way to revive.
	/// </summary>
	public bool IsDead { get; private set; }

	void Awake()
	{
		IsDead = false;
	}

	/// <summary>
	/// A negative argument falls back to pointsOverride, or to the points script's own amount when
	/// pointsOverride is not above zero; 0 awards no points.
	/// </summary>
	public void Die(int overridePointsAmount = -1)
	{
		if (overridePointsAmount >= 0)
		{
			DoDie(overridePointsAmount);
		}
		else
		{
			DoDie(pointsOverride > 0 ? pointsOverride : -1);
		}
	}

	/// <summary>
	/// The IsDead check makes every later call do nothing, so points are recorded only once.
	/// </summary>
	private void DoDie(int deathPoints)
	{
		if (IsDead)
		{
			return;
		}

		IsDead = true;

		if (camShake)
		{
			CamShake.ShakeCam(Camera.main, shakeVariables);
		}

		// Zero skips points. A value of -1 is passed on unchanged to the points script.
		if (points != null && deathPoints != 0)
		{
			points.RecordPointsForDestruction(deathPoints);
		}

		if (detachFromParent)
		{
			if (this.transform.parent != null)
			{
				this.transform.SetParent(null);
			}
		}

		// Invoke Special Die Event
		if (onDieEvent != null)
		{
			// The event runs before objects are created or destroyed, so its listeners still see
			// them.
			onDieEvent.Invoke();
		}

		CreateObjectsOnDie();
		DoConstantForce();
		DestroyObjects();
		SetAnimator();
		DisableComponents();

		// Subclass behavior runs after all base effects.
		DieDerived();
	}

	/// <summary>
	/// Hook for subclasses; does nothing here.
	/// </summary>
	public virtual void DieDerived()
	{
		return;
	}

	private void CreateObjectsOnDie()
	{
		if (createOnDie != null && createOnDie.Length > 0)
		{
			for (int i = 0; i < createOnDie.Length; i++)
			{
				if (createOnDie[i] != null)
				{
					createOnDie[i].Create(this.transform);
				}
			}
		}
	}

	/// <summary>
	/// GetComponentInChildren also searches this object. An empty name skips the step.
	/// </summary>
	private void SetAnimator()
	{
		if (string.IsNullOrEmpty(setAnimBool))
		{
			return;
		}

		Animator animator = GetComponentInChildren<Animator>();

		if (animator)
		{
			animator.SetBool(setAnimBool, true);
		}

		else
		{
			Debug.LogError("No animator to set bool in");
		}
	}

	private void DestroyObjects()
	{
		if (destroyOnDeath != null)
		{
			for (int i = 0; i < destroyOnDeath.Length; i++)
			{
				if (destroyOnDeath[i] != null)
				{
					Destroy(destroyOnDeath[i]);
				}
			}
		}
	}

	/// <summary>
	/// Adds a Rigidbody2D if missing and clears its velocity before applying the forces. The z part
	/// of constantForce and initialForce is dropped when converted to 2D.
	/// </summary>
	private void DoConstantForce()
	{
		if (!doConstantforce && !doInitialForce)
		{
			return;
		}

		Rigidbody2D rb;
		if (GetComponent<Rigidbody2D>())
		{
			rb = GetComponent<Rigidbody2D>();
		}
		else
		{
			rb = this.gameObject.AddComponent<Rigidbody2D>();
		}

		rb.velocity = Vector2.zero;

		if (doConstantforce)
		{
			ConstantForce2D cforce;
			if (GetComponent<ConstantForce2D>())
			{
				cforce = GetComponent<ConstantForce2D>();
			}
			else
			{
				cforce = this.gameObject.AddComponent<ConstantForce2D>();
			}
			cforce.force = constantForce;
		}
		if (doInitialForce)
		{
			rb.AddForce(initialForce, ForceMode2D.Impulse);
		}
	}

	/// <summary>
	/// The children searches also include this object. Rigidbodies are destroyed, not disabled.
	/// </summary>
	private void DisableComponents()
	{
		if (disableColliders)
		{
			Collider2D[] cols = this.GetComponents<Collider2D>();
			for (int i = 0; i < cols.Length; i++)
			{
				cols[i].enabled = false;
			}
		}
		if (disableCollidersChildren)
		{
			Collider2D[] cols = this.GetComponentsInChildren<Collider2D>();
			for (int i = 0; i < cols.Length; i++)
			{
				cols[i].enabled = false;
			}
		}

		if (disableRigidbody)
		{
			Rigidbody2D[] rbs = this.GetComponents<Rigidbody2D>();
			for (int i = 0; i < rbs.Length; i++)
			{
				Destroy(rbs[i]);
			}
		}

		if (disableRigidbodyChildren)
		{
			Rigidbody2D[] rbs = this.GetComponentsInChildren<Rigidbody2D>();
			for (int i = 0; i < rbs.Length; i++)
			{
				Destroy(rbs[i]);
			}
		}
	}
}
