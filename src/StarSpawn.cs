/*
 * Drives timed spawning of collectible stars and the feedback when one is collected. A single
 * instance registers in _instance, and the static StarCollected and SpecialFinished entry points
 * route to it. Spawning is a chain of Invoke calls: each Spawn schedules the next one. A collected
 * special star cancels the chain and starts a special, and SpecialFinished re-enables the enemy
 * and restarts the chain. Delays come from the editor, special-override or normal ranges, in that
 * priority.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(AudioSource))]
public class StarSpawn : MonoBehaviour
{
	private AudioSource _audio;
	AudioSource MyAudio { get { if (_audio == null) { _audio = GetComponent<AudioSource>(); } return _audio; } }

	[Header("Editor override values")]
	[SerializeField] bool useOverrideValues = false;

	[Header("Gameplay values")]
	[SerializeField] bool doSpawn = false;
	public GameObject starPrefab;

    void Awake()
    {
		// Any later spawner destroys its own GameObject, so the first one to wake stays as
		// _instance.
		if (_instance != null)
		{
			Debug.LogWarning("Mulitiple star spawners in scene");
			Destroy(gameObject); return;
		}
        else _instance = this;
    }

	static public StarSpawn _instance = null;
	public SpecialManager.SpecialSetupInfo specialDetails;
	public EnemyPoint disableEnemyOnSpecial;
	public StarSpawnInfo defaultSpawnInfo;
	public AudioClip collectSoundSpecial, collectSoundClam;

	float _lastClamCollectTime;
	int _lastClamCollectNumber;
	static public void StarCollected (int index, bool isSpecial)
	{
		if (_instance == null) { Debug.LogWarning("No star spawner in scene!"); return; }

		// The special sound resets pitch to 1, because clam collects leave the shared AudioSource
		// at a changed pitch.
		if (isSpecial) { _instance.CollectedSpecialStar(); _instance.MyAudio.pitch = 1f; _instance.MyAudio.PlayOneShot(_instance.collectSoundSpecial); }
		else { _instance.ClamCollectSound(); }
	}

	[Header("Incrimental clam collect sound")]
	[Range(0, 3)] public float clamCollectPitchFirst = 0.8f;
	[Range(0, 3)] public float clamCollectPitchLast = 1.2f;
	[Range(1,10)] public int clamPitchIncriments = 3;
	[Range(0, 2)] public float clamCollectPitchMaxTime = 0.3f;

	/// <summary>
	/// Collects within clamCollectPitchMaxTime of the previous one climb in pitch, and a longer gap
	/// restarts the count at 1. With pitches 0.8 to 1.2 and 3 increments, the first collect plays
	/// at 0.933, the second at 1.067, and the third and later at 1.2.
	/// </summary>
	void ClamCollectSound ()
	{
		//reset time since last collect sizzle
		if (Time.time - _lastClamCollectTime > clamCollectPitchMaxTime) { _lastClamCollectNumber = 1; }
		else { _lastClamCollectNumber++; }
		_lastClamCollectTime = Time.time;

		float progress = Mathf.Clamp01((float)_lastClamCollectNumber / (float)clamPitchIncriments);
		MyAudio.pitch = Mathf.Lerp(clamCollectPitchFirst, clamCollectPitchLast, progress);

		// Play on the assigned clip restarts it, so rapid collects cut off the previous clam sound
		// instead of overlapping as PlayOneShot does.
		MyAudio.clip = _instance.collectSoundClam;
		MyAudio.Play();
	}

	static public void SpecialFinished()
	{
		if (_instance == null) { Debug.LogWarning("No star spawner in scene!"); return; }
		_instance.CompleteSpecial();
	}

	void CollectedSpecialStar ()
	{
		StopSpawning();
		disableEnemyOnSpecial.SetActive(false);
		SpecialManager.DoSpecial(specialDetails);
	}

	void CompleteSpecial ()
	{
		disableEnemyOnSpecial.SetActive(true);
		SetNextSpawner ();
	}

	public MinMaxFloatRange spawnTime_First_Editor = new MinMaxFloatRange(25f, 40f);
	public MinMaxFloatRange spawnTime_Consecutive_Editor = new MinMaxFloatRange(25f, 40f);

	[Header("Special Ad Override values")]
	public MinMaxFloatRange spawnTime_First_Override = new MinMaxFloatRange(25f, 40f);
	public MinMaxFloatRange spawnTime_Consecutive_Override = new MinMaxFloatRange(25f, 40f);

	public MinMaxFloatRange spawnTime_First = new MinMaxFloatRange(25f, 40f);
	public MinMaxFloatRange spawnTime_Consecutive = new MinMaxFloatRange(25f, 40f);

	public void InitiateSpawner ()
	{
		if (useOverrideValues)
		{
			SetNextSpawner(spawnTime_First_Editor.GetRandom);
		}
		else if (LevelManager.Instance.isSpecialOverrideActive)
		{
			SetNextSpawner(spawnTime_First_Override.GetRandom);
		}
		else
		{
			SetNextSpawner(spawnTime_First.GetRandom);
		}
	}

	void SetNextSpawner (float spawnTime = -1)
	{
		// With doSpawn off nothing is scheduled, so the spawner stays idle even after
		// InitiateSpawner.
		if (!doSpawn) return;

		// A non-positive delay, including the default -1, selects a consecutive range, using the
		// same priority as InitiateSpawner.
		if (spawnTime <= 0)
		{
			if (useOverrideValues)
			{
				spawnTime = spawnTime_Consecutive_Editor.GetRandom;
			}
			else if (LevelManager.Instance.isSpecialOverrideActive)
			{
				spawnTime = spawnTime_Consecutive_Override.GetRandom;
			}
			else
			{
				spawnTime = spawnTime_Consecutive.GetRandom;
			}
		}
		// Invoke finds the method by its name, so Spawn must keep that name for the chain to
		// continue.
		Invoke("Spawn", spawnTime);
	}
	/// <summary>
	/// CancelInvoke with no argument cancels every pending Invoke on this component, not only
	/// Spawn.
	/// </summary>
	public void StopSpawning () { CancelInvoke(); }

	public void RestartSpawning ()
	{
		SetNextSpawner();
	}

	void Spawn()
	{
		defaultSpawnInfo.SpawnStar(starPrefab);

		SetNextSpawner();
	}

	[System.Serializable]
	public class StarSpawnInfo
	{
		[Tooltip("Where can the star be spawned")]
		public MultiMinMaxTranformRange SpawnBetweenThese;

		[Range(-2, 2)]
		public float horizontalSpeed = 0f;

		[Range(-2, 2)]
		public float verticalSpeed = 0.6f;
		[Range(0, 1)]
		public float scrollSpeedEffect = 1f;

		public void SpawnStar(GameObject prefab)
		{
			float speed = verticalSpeed - (ScrollManager.Instance.SpeedCurrent * scrollSpeedEffect);

			// The position comes from a randomly chosen transform pair. The Star component, if
			// present, receives the speeds and scroll effect.
			Vector3 _spawnPos = SpawnBetweenThese.GetRandom;

			GameObject spawn = Instantiate(prefab, _spawnPos, Quaternion.identity);
			Star star = spawn.GetComponent<Star>();
			if (star != null) { star.Setup(verticalSpeed, scrollSpeedEffect, horizontalSpeed); }
		}
	}

	[System.Serializable]
	public class MinMaxFloatRange
	{
		[SerializeField] float minimum;
		[SerializeField] float maximum;

		public MinMaxFloatRange (float totalMin, float totalMax)
		{
			_totalMin = totalMin;
			_totalMax = totalMax;
		}
		private float _totalMin, _totalMax;
		/// <summary>
		/// The setters clamp only against the bounds given to the constructor: Min cannot drop
		/// below the total minimum, and Max cannot exceed the total maximum.
		/// </summary>
		public float Min { get { return minimum; } set { if (value < _totalMin) { minimum = _totalMin; } else { minimum = value; } } }
		public float Max { get { return maximum; } set { if (value > _totalMax) { maximum = _totalMax; } else { maximum = value; } } }
		public void UpdateRange (float newMin, float newMax) { Min = newMin; Max = newMax; }
		public float GetRandom { get { return Random.Range(minimum, maximum); } }
	}

	[System.Serializable]
	public class MultiMinMaxV3Range
	{
		public MinMaxV3Range[] ranges;
		/// <summary>
		/// Picks one range uniformly. The integer Random.Range excludes its upper bound, so ranges
		/// must hold at least one entry.
		/// </summary>
		public Vector3 GetRandom { get { return ranges[Random.Range(0, ranges.Length)].GetRandom; } }
	}
	[System.Serializable]
	public class MinMaxV3Range
	{
		public Vector3 minimum;
		public Vector3 maximum;

		public MinMaxV3Range (Vector3 totalMin, Vector3 totalMax)
		{
			minimum = totalMin;
			maximum = totalMax;
		}
		public void UpdateRange (Vector3 newMin, Vector3 newMax) { minimum = newMin; maximum = newMax; }
		/// <summary>
		/// A single random factor scales all three axes, so the point lies on the straight segment
		/// between minimum and maximum, not anywhere in the box they span.
		/// </summary>
		public Vector3 GetRandom { get { return minimum + Random.Range(0f, 1f) * (maximum - minimum); } }
	}

	[System.Serializable]
	public class MultiMinMaxTranformRange
	{
		public MinMaxTransformRange[] ranges;
		public Vector3 GetRandom { get { return ranges[Random.Range(0, ranges.Length)].GetRandom; } }
	}
	[System.Serializable]
	public class MinMaxTransformRange
	{
		public Transform minimum;
		public Transform maximum;

		public MinMaxTransformRange (Transform totalMin, Transform totalMax)
		{
			minimum = totalMin;
			maximum = totalMax;
		}
		public void UpdateRange (Transform newMin, Transform newMax) { minimum = newMin; maximum = newMax; }
		public Vector3 GetRandom
		{ get {
			// Missing transforms give Vector3.zero after a warning rather than an exception.
			if (minimum == null || maximum == null) { Debug.LogWarning("Transform based min max needs transfors to be referenced. Not set up correctly!"); return Vector3.zero; }
			return minimum.position + Random.Range(0f, 1f) * (maximum.position - minimum.position); }
		}
	}
}
