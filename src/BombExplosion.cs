/*
 * Runs a bomb from its fall to its detonation as a chain of coroutines. Start picks the fall time
 * and launches ExplosionSequenceStart, which waits and then runs ExplosionSequenceEnd to arm,
 * flash and wait. That in turn runs Explosion, which animates, shakes the camera, kills everything
 * in range and destroys the object. TriggerExplosionSequence skips the fall, and TriggerExplosion
 * skips the warning as well, each stopping the routines it replaces. The _exploded flag, shared by
 * SetWarningMode and Explosion, lets only the first detonation run. While the bomb hovers, Update
 * keeps lowering its AdjustMovementForSpeed multiplier.
 */
using System.Collections;
using UnityEngine;

public class BombExplosion : MonoBehaviour {

	/// <summary>
	/// Optional; when it is absent the hover slowdown does nothing.
	/// </summary>
	AdjustMovementForSpeed adjustMovementForSpeed;
	Animator animatorComponent;
	/// <summary>
	/// Set once warning mode starts; from then on, Update lowers the movement multiplier every
	/// frame.
	/// </summary>
	bool hover = false;
	/// <summary>
	/// Stops a second Explosion from running, and stops SetWarningMode from re-arming a bomb that
	/// has already gone off.
	/// </summary>
	bool _exploded = false;
	/// <summary>
	/// Kept so that TriggerExplosionSequence and TriggerExplosion can stop the routines they
	/// replace.
	/// </summary>
	Coroutine fallRoutine, warningRoutine;
	public CamShake.CamShakeVariables shakeVariables;

	[SerializeField]
	Points pointsForKillEnemies;

	[SerializeField]
	int pointsForKillOneEnemy = 50;

	[SerializeField]
	int pointsForKillMultipleEnemy = 100;

	[SerializeField]
	bool factorScrollSpeed = true;
	[SerializeField, Range(0, 1)]
	float scrollSpeedMultiplier = 0.5f;

	[SerializeField, Tooltip("How long the bomb will fall for before it starts to hover. This value will be ignored if useRandomRangeForFall is true"), Range(0.5f, 4)]
	float fallDuration = 2;
	[SerializeField]
	float slowDownAdjustmentStep = 0.005f;
	[SerializeField, Tooltip("Will set a random value between minSecondsForFall and maxSecondsForFall for the bomb to fall for before it starts to hover")]
	bool useRandomRangeForFall = false;
	[SerializeField]
	float minSecondsForFall = 2;
	[SerializeField]
	float maxSecondsForFall = 4;

	[SerializeField, Tooltip("Once the bomb has fallen it will start to hover, use this value for the flash duration."), Range(0, 5)]
	float flashDuration = 1;
	[SerializeField, Tooltip("The final warning is when the bomb turns red"), Range(0, 5)]
	float finalWarningDuration = 1;
    [SerializeField, Tooltip("short amount of time between the blast particle starting and the collider check to kill everything (value should not be greater than explosion duration)"), Range(0,1)]
	float timeAfterWarning = 0.2f;
    [SerializeField, Tooltip("how long is the explosion effect?"), Range(0, 1)]
    float explosionDuration = 0.4f;
	[SerializeField, Range(0, 2)]
	float blastRadius = 0.65f;
	[SerializeField, Tooltip("Which layers should the explosion try and kill?")]
	LayerMask layerMask;

	[SerializeField]
	GameObject AOEParticle, explosionSound;
    [SerializeField]
    ParticleSystem explosionParticle;
    [SerializeField]
    AudioSource thisAudio;
    [SerializeField]
	public AudioClip flashSound, armedSound, idleSound;

    public Collider2D myCollider;

    [Header("Cam Shake")]
	public bool camShake = true;


	void Start () {
		adjustMovementForSpeed = GetComponent<AdjustMovementForSpeed>();
		animatorComponent = GetComponent<Animator>();
        thisAudio = GetComponent<AudioSource>();
        // The random fall time is chosen once, here, and replaces the Inspector value before any
        // scroll scaling is applied.
        if (useRandomRangeForFall) {
			fallDuration = Random.Range(minSecondsForFall, maxSecondsForFall);
		}
		fallRoutine = StartCoroutine(ExplosionSequenceStart());

	}
	void Update() {
		if (hover) {
			setHoverAdjustment();
		}
	}

	IEnumerator ExplosionSequenceStart() {
		
		// Waits the fall time as scaled by ApplyScrollFactor, then starts the warning stage and
		// stores its routine so TriggerExplosion can stop it.
		yield return new WaitForSeconds(ApplyScrollFactor(fallDuration));
		yield return warningRoutine = StartCoroutine(ExplosionSequenceEnd());
	}

	void SetWarningMode(float warningTime) { // bomb is waiting to explode, setup flash-animation and stuff	
		if (_exploded) {
			return;
		}
		hover = true;
		animatorComponent.SetTrigger("Armed");
		// Falls back to 1 second if the controller has no clip named anim-bombArmed.
		float clipTime = 1;				

		var clips = animatorComponent.runtimeAnimatorController.animationClips;
		foreach (var clip in clips)	{				
			if (clip.name == "anim-bombArmed") {				
				clipTime = clip.length;
				break;
			}		
		}			
		// Example: a 1.5 s armed clip and a 3 s warning give a speed of 0.5, so the clip plays
		// once across the whole warning.
		animatorComponent.SetFloat("Speed", clipTime / warningTime); // basically sets the duration of the explosion to be synced with the time to explode


		// Particles appear
		if (AOEParticle != null) {
			AOEParticle.SetActive(true);
		}
	}

	// externally called
	public void TriggerExplosionSequence() { // call explosion		
		// Skips any remaining fall so the warning starts now; calling this again starts another
		// warning routine, but Explosion still runs only once.
		if (fallRoutine != null) {
			StopCoroutine(fallRoutine);
		}
		warningRoutine = StartCoroutine(ExplosionSequenceEnd());
	}

	/// <summary>
	/// Detonates at once, stopping the fall and warning routines so that their pending waits end
	/// here.
	/// </summary>
	public void TriggerExplosion() {
		if (fallRoutine != null) {
			StopCoroutine(fallRoutine);
		}
		if (warningRoutine != null) {
			StopCoroutine(warningRoutine);
		}
		StartCoroutine(Explosion());
	}

	IEnumerator ExplosionSequenceEnd() { // when the bomb explodes
		// The whole warning is the flash plus the final red stage, e.g. 1 + 1 = 2 s before scroll
		// scaling, and the same delay sets the armed animation's speed.
		float delay = ApplyScrollFactor(flashDuration + finalWarningDuration);
		SetWarningMode(delay);
		yield return new WaitForSeconds(delay);
		StartCoroutine(Explosion());
	}

	IEnumerator Explosion() {
		// A second call, for example from the timer and a direct trigger together, ends here.
		if (_exploded) {
			yield break;
		}
		_exploded = true;
		animatorComponent.SetTrigger("Explode");
		yield return new WaitForSeconds(timeAfterWarning);

        if (camShake) {
			CamShake.ShakeCam(Camera.main, shakeVariables);
		}
		explode();
		// With the defaults, the kill happens 0.2 s after the Explode trigger and the object is
		// destroyed 0.2 s later, so the whole explosion lasts 0.4 s.
		yield return new WaitForSeconds(explosionDuration - timeAfterWarning);
        // destroys the entire bomb
		Destroy(gameObject);
	}

	// when the bomb starts to hover
	void setHoverAdjustment() {
		if (adjustMovementForSpeed != null) {
			// Once the multiplier has gone below zero, it is set to 0 on the next frame. Example:
			// a 0.005 step times a scroll factor of 2 takes a multiplier of 1 below zero in about
			// 100 frames.
			if (adjustMovementForSpeed.adjustmentMultiplier < 0) {
				adjustMovementForSpeed.adjustmentMultiplier = 0;
			} else {
				adjustMovementForSpeed.adjustmentMultiplier -= MultiplyScrollFactor(slowDownAdjustmentStep);
			}
		}
	}

	// Kill all within radius
	void explode() {
		// Collects every collider on the chosen layers inside blastRadius around the bomb.
		Collider2D[] hits = Physics2D.OverlapCircleAll(transform.position, blastRadius, layerMask);
		
		bool hitPlayer = false;
		PlayerController player;
		for (int i = 0; i < hits.Length; i++) {
			player = PlayerController.ColliderIsPlayer(hits[i]);
			// Only the first player collider found is acted on, and only when the player's grace
			// period is not active; the kill goes through this bomb's own KillPlayerOnCollide.
			if (player != null && !hitPlayer) {
				hitPlayer = true;
				if (!player.IsGracePeriodActive) {
					KillPlayerOnCollide playerKiller = GetComponent<KillPlayerOnCollide>();
					if (playerKiller != null) { // forces the kill onto the player
						playerKiller.AttemptKillPlayer(transform.position, player);
					}
				}				
			} else if (!hits[i].gameObject.CompareTag("Bomb")) {
				// Other bombs are skipped; any other hit that has a KillPlayerOnCollide gets its
				// trigger handler called with this bomb's collider, which is how enemies are
				// killed.
				KillPlayerOnCollide killable = hits[i].gameObject.GetComponent<KillPlayerOnCollide>();
				if (killable != null) { // kills the enemies
					killable.OnTriggerEnter2D(myCollider);
				}
			}
		}
	}
	// Assists in adjusting movement and delays
	float ApplyScrollFactor(float value) {
		// Gets the effect scroll has on the value provided
		if (!factorScrollSpeed) {
			return value;
		}
		// The factor is the scaled scroll speed relative to startSpeed, e.g. 6 / 3 = 2, so a 2 s
		// fall becomes 1 s.
		float scrollMulitplier = ScrollManager.Instance.ScrollMultiplier(scrollSpeedMultiplier) / ScrollManager.Instance.startSpeed;
		// Standard forumla for the time factored delay given, i.e.
		// 0.5s delay for a 2 x speed, is a 0.25s delay
		float final = value / scrollMulitplier;
		return final;
	}

	// NOTE: there is no reverse change from this multiplication
	float MultiplyScrollFactor(float value) {
		// Gets the effect scroll has on the movment provided
		float scrollMulitplier = ScrollManager.Instance.ScrollMultiplier(scrollSpeedMultiplier) / ScrollManager.Instance.startSpeed;
		// Uses the same factor as ApplyScrollFactor, but a factor of 2 doubles the movement step
		// here instead of halving a delay.
		return value * scrollMulitplier;
	}

	void OnDrawGizmosSelected() {
		Gizmos.color = Color.red;
		// Shows blastRadius in the Scene view while the bomb is selected.
		Gizmos.DrawWireSphere(transform.position, blastRadius);
	}

    /// <summary>
    /// Each ANIMEVENT_ method checks its asset for null first. The explosion ones spawn separate
    /// objects at the bomb's position, while the others play through this bomb's AudioSource.
    /// </summary>
    public void ANIMEVENT_ExplodeParticles()
    {
        if (explosionParticle != null)
        {
            Instantiate(explosionParticle, transform.position, Quaternion.Euler(-90f, 0, 0));
        }
    }
    public void ANIMEVENT_ExplodeSound()
    {
        if (explosionSound != null)
        {
            Instantiate(explosionSound, transform.position, Quaternion.identity);
        }
    }

    public void ANIMEVENT_ArmedSound()
    {
        if (armedSound != null)
        {
            thisAudio.PlayOneShot(armedSound);
        }
    }
    public void ANIMEVENT_FlashSound()
    {
        if (flashSound != null)
        {
            thisAudio.PlayOneShot(flashSound);
        }
    }
    public void ANIMEVENT_IdleSound()
    {
        if (idleSound != null)
        {
            thisAudio.PlayOneShot(idleSound);
        }
    }
}
