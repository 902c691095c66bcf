/*
 * Moves and animates the single player body: Update turns new input into a jump, whose velocity
 * comes from the take-off angle, the take-off speed and a jump multiplier scaled by the current
 * scroll speed. Special mode, the shield and the blowhole boost change shared state through
 * coroutines, so a later coroutine can overwrite what an earlier one set. That state includes
 * jumpMultiplier, disableJump, the special flags and animator parameters. Jumps need
 * SetIsControlled(true) first, because Update ignores input until then. Every death path goes
 * through Die(DeathTypes), whose _isDead guard lets sound, animation and LevelManager.Instance.Die
 * run only once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject and leaves
    /// this unchanged.
    /// </summary>
    private static PlayerController _instance = null;
    public static PlayerController Instance { get { return _instance; } }

    #region In-Class Variables

    public bool IsSpecial { get { return _isSpecial; } }
    public bool IsDead { get { return _isDead; } }
    public bool HasShield { get { return _hasShield; } }
    public bool IsGracePeriodActive { get { return _isGracePeriodActive; } }
    /// <summary>
    /// Gives false when no sprite renderer is assigned, instead of throwing.
    /// </summary>
    public bool IsVisible { get { if (mySprite != null) { return mySprite.enabled; } return false; } }
    /// <summary>
    /// Reflects disableJump, which the blowhole coroutine holds true for the length of the boost.
    /// </summary>
    public bool IsBlowhole { get { return disableJump; } }

    [HideInInspector] public bool disableJump = false;

    [Header("Take Off Variables")]
    [Range(1, 20)] public float TakeOffVelocity = 3;
    [Range(0, 180)] public float takeOffAngle = 45;

    /// <summary>
    /// Right uses +takeOffAngle and any other direction uses the negative, so 45 becomes -45 for
    /// Left.
    /// </summary>
    private float TakeOffAngle(Direction dir) { return dir == Direction.Right ? takeOffAngle : -takeOffAngle; }
    /// <summary>
    /// The last argument follows the live scroll speed: jumpMultiplier 0.65 and SpeedCurrent 2 give
    /// 1.3.
    /// </summary>
    private Vector3 FireVelocity(Direction dir) { return ForceHelper.ForceAtAngle_FromUp(TakeOffAngle(dir), TakeOffVelocity, jumpMultiplier * ScrollManager.Instance.SpeedCurrent); }


    [Header("Scroll speed Adjustments")]
    [Range(0, 1)] public float gravityMultiplier_normal = 1;
    [Range(0, 1)] public float JumpMultiplier_normal = 0.65f;
    [Range(0, 1)] public float gravityMultiplier_special = 0.5f;
    [Range(0, 1)] public float JumpMultiplier_special = 1;

    //currentJumpMult
    private float jumpMultiplier = 0.65f;
    

    public enum DeathTypes { Coral, Jelly, Crab, Fall, Bomb };

    /// <summary>
    /// Caches the Rigidbody2D on first use; RequireComponent on the class keeps one on this
    /// GameObject.
    /// </summary>
    public Rigidbody2D MyRigidbody { get { if (_rbComponhent == null) { _rbComponhent = GetComponent<Rigidbody2D>(); } return _rbComponhent; } }

    #endregion

    [Header("Audio")]
    public AudioSource shield_Pop;
    public AudioSource playerDeathSound;
    public AudioClip playerDeath_Coral;
    public AudioClip playerDeath_Jelly;
    public AudioClip playerDeath_Crab;
    public AudioClip playerDeath_Fall;
    public AudioClip playerDeath_Bomb;
    public AudioClip playerWall_Bounce;
    public AudioClip specialEnd;

    [Header("Audio Jump")]
    public AudioSource playerJumpSound;
    [Range(0, 1)] public float playerJumpPitchAdjust;

    [Header("General References")]
    public ParticleSystem jumpParticle;
    public Animator anim;
    public SpriteRenderer mySprite;
    public SpriteRenderer mySpecialSprite;
    public Collider2D myColliderCircle;
    public Collider2D myColliderCapsule;
    public Collider2D myColliderSpecial;
    bool spriteVistalStateCache = true;

    [Header("Death")]
    public GameObject deathFartPrefabDefault;
    [HideInInspector] public GameObject deathFartPrefabOverride;
    public Transform fartPosition;

    [Header("AOE Power Up")]
    [SerializeField] float aoeRadius = 0.8f;
    [SerializeField] LayerMask aoeLayerMask;
    [SerializeField] ParticleSystem specialParticles;

    [Header("Cam Shake")]
    public bool camShake = true;
    public CamShake.CamShakeVariables shakeVariables;

    /// <summary>
    /// When set, Die(DeathTypes) returns at once, but the force-taking overloads still change
    /// velocity before calling it.
    /// </summary>
    [SerializeField] bool cantDie = false;

    [Header("DEBUG - DELETE")]
    [SerializeField] bool godMode = true;
    private float screenshotIdleTimer = 2;
    private int idleScreenshotCount = 5;
    private int currentGameHitCount = 0;

    private bool _isDead = false;
    private bool _isControlled = false;
    private bool _isSpecial = false;
    private bool _hasShield = false;
    private bool _isGracePeriodActive = false;
    private Rigidbody2D _rbComponhent;

    /// <summary>
    /// Set at once by SetSpecialActive, while _isSpecial changes only after its delay.
    /// </summary>
    bool cachedSpecial = false;
    Coroutine blowholeRoutine;
    bool isInBlowhole = false;
    bool wasSpecialWhenIntoBlowhole = false;
    public bool haltSpecialDueToBlowhole;

    public Material sprite_White;


    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Debug.Log("Mutliple Player instances in scene!");
            Destroy(this.gameObject);
            return;
        }

        _instance = this;
        // Shield state is read once at startup; later the shield only turns off through
        // TriggerGracePeriod.
        _hasShield = ShieldManager.Instance.IsShieldActived();
        
        if (_hasShield)
        {
            anim.SetBool("Shield", true);
        }

        if (godMode)
        {
            Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Coral"), true);
            Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Bomb"), true);
            Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Jelly"), true);
            Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Crab"), true);
        }
    }

    private void OnDestroy()
    {
    }

    public void SetupIdleScreenshot()
    { 
        screenshotIdleTimer = Time.time;
        idleScreenshotCount = 10;
        ScreenshotManager.inst.lastPriority = -1;
    }

    /// <summary>
    /// Layer-wide settings: they affect every object on the player's layer against these three
    /// layers, not just this body.
    /// </summary>
    public void IgnoreCollision(bool ignore = true)
    {
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Collectables"), ignore);
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Wall"), ignore);
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("PassCollider"), ignore);
    }

    public void OverrideJumpClip(AudioClip clip)
    {
        playerJumpSound.clip = clip;
    }

    private void Update()
    {
        
        // Jumps only on InputHandler.GetInputStarted, whereas SetIsControlled jumps on held input
        // at the moment control begins.
        if (!_isDead && _isControlled && InputHandler.GetInputStarted() != Direction.None)
        {
            jump(InputHandler.GetInputStarted());
        }
    }

    /// <summary>
    /// Looks up the component on the collider's own object, while the 2D overload compares against
    /// the singleton's three colliders.
    /// </summary>
    public static PlayerController ColliderIsPlayer(Collider col)
    {
        return col.GetComponent<PlayerController>();
    }
    public static PlayerController ColliderIsPlayer(Collider2D col)
    {
        if (_instance != null)
        {
            // Returns the instance only for the circle, capsule or special collider; any other
            // collider, or no instance, gives null.
            if (col == _instance.myColliderCircle || col == _instance.myColliderCapsule || col == _instance.myColliderSpecial)
            {
                return _instance;
            }
        }
        return null;
    }
    /// <summary>
    /// Animation and the speed blend start now, while _isSpecial, the collider and particles follow
    /// setDelay seconds later. Overlapping calls each run their own DelayedSetSpecial, and the one
    /// finishing last decides _isSpecial.
    /// </summary>
    public void SetSpecialActive(bool doSpecial, float setDelay, float adjustmentTime)
    {
        cachedSpecial = doSpecial;

        anim.SetBool("Special", doSpecial);
        SetSpeedAdjustements(doSpecial, adjustmentTime);
        StartCoroutine(DelayedSetSpecial(doSpecial, setDelay));
    }

    public void PlayerHitWithActiveShield()
    {
        currentGameHitCount++;

        // With hitCount 3, the third hit gives 3 - 3 = 0 and starts the grace period; any later
        // hit starts it again.
        if (ShieldManager.Instance.hitCount - currentGameHitCount <= 0)
        {
            StartCoroutine(TriggerGracePeriod());
        }
    }


    IEnumerator TriggerGracePeriod()
    {
        anim.SetBool("Shield", false);

        // The animator flag drops first; the shield flag, pop sound and grace flag wait for the
        // end of the frame.
        yield return new WaitForEndOfFrame();

        _hasShield = false;
        shield_Pop.Play();
        _isGracePeriodActive = true;

        // Overlapping grace periods are not extended, because the earliest run clears the flag at
        // its own timeout.
        yield return new WaitForSeconds(ShieldManager.Instance.gracePeriodDuration);

        _isGracePeriodActive = false;
    }


    public void SetBlowHoleActive(float durationInSeconds, bool fromLeft)
    {
        if (fromLeft)
        {
            anim.SetTrigger("BlowHoleLeft");
        }
        else
        {
            anim.SetTrigger("BlowHoleRight");
        }

        isInBlowhole = true;
        // Snapshot used when the boost ends to tell whether special was switched off during it.
        wasSpecialWhenIntoBlowhole = cachedSpecial;
        blowholeRoutine = StartCoroutine(TempDisableJumpMultiplier(durationInSeconds));

        anim.SetBool("BoostIsLeft", fromLeft);
    }

    public void KillBlowholeSequence()
    {
        // Stopped through the Coroutine kept in SetBlowHoleActive, so the old boost cannot later
        // reset jumpMultiplier, disableJump and isInBlowhole while a new one runs. A player caught
        // before its launch has none yet.
        if (blowholeRoutine != null)
        {
            StopCoroutine(blowholeRoutine);
        }
        Debug.LogError("KILLM BLOWhole");

        // Done by hand because the stopped coroutine will not reach its own reset.
        anim.SetBool("Boost", false);

        disableJump = false;
        isInBlowhole = false;
    }

    IEnumerator TempDisableJumpMultiplier(float durationInSeconds)
    {
        // Takes effect before the first yield, so a jump later in the same frame is already
        // blocked.
        jumpMultiplier = 0;

        disableJump = true;

        yield return null;
        
        anim.SetBool("Boost", true);

        // Counts down by frame time and ends early on death; for example, 1.5 s at 60 fps lasts
        // about 90 frames.
        while (durationInSeconds > 0 && !IsDead)
        {
            yield return null;
            durationInSeconds -= Time.deltaTime;
        }

        anim.SetBool("Boost", false);

        disableJump = false;

        durationInSeconds = 0;


        // After a death the multiplier stays 0 and no Idle trigger fires.
        if (!IsDead)
        {
            jumpMultiplier = IsSpecial ? JumpMultiplier_special : JumpMultiplier_normal;

            anim.SetTrigger("Idle");

            // Special was on when the boost began but cachedSpecial is now false, so EndSpecial
            // fires again on leaving.
            if (wasSpecialWhenIntoBlowhole && !cachedSpecial)
            {
                Debug.LogError("Out of blowhole and special is gone, but was on before!");
                anim.SetTrigger("EndSpecial");
            }
        }

        isInBlowhole = false;
    }


    IEnumerator DelayedSetSpecial(bool doSpecial, float delay)
    {
        // The end-of-special clip plays at once, ahead of the delay.
        if (!doSpecial)
        {
            MusicManager.Instance.PlayIsolatedClip(specialEnd, 1);
        }

        yield return new WaitForSeconds(delay);
        _isSpecial = doSpecial;

        if (doSpecial)
        {
            ScoreDisplayBarWrapper.Instance.ShowSpecial(true);
        }

        myColliderSpecial.enabled = doSpecial;

        // Turning on calls Play, but turning off only disables emission, so particles already
        // emitted live out their lifetime.
        if (doSpecial)
        {
            specialParticles.Play();
        }
        ParticleSystem.EmissionModule emmiter = specialParticles.emission;
        emmiter.enabled = doSpecial;

        if (!doSpecial)
        {
            anim.SetTrigger("EndSpecial");
        }
    }

    private void SetSpeedAdjustements(bool special, float time)
    {
        float newGravity = special ? gravityMultiplier_special : gravityMultiplier_normal;
        float newForce = special ? JumpMultiplier_special : JumpMultiplier_normal;

        // Running blends are not cancelled; whichever ends last leaves its values.
        StartCoroutine(SmoothForceAdjust(newGravity, newForce, time));
    }

    /// <summary>
    /// Blends linearly from the values at the start. With duration 0.5 and counter 0.25, a jump
    /// change from 0.65 to 1 gives 0.825. A duration of 0 or less skips the loop and sets the
    /// targets at once.
    /// </summary>
    IEnumerator SmoothForceAdjust(float newGravity, float newForce, float duration)
    {
        // Needs an AdjustMovementForSpeed on the same GameObject.
        AdjustMovementForSpeed g = GetComponent<AdjustMovementForSpeed>();

        float currentGravity = g.adjustmentMultiplier;
        float currentForce = jumpMultiplier;

        float counter = 0;

        while (counter < duration)
        {
            g.adjustmentMultiplier = Mathf.Lerp(currentGravity, newGravity, counter / duration);
            jumpMultiplier = Mathf.Lerp(currentForce, newForce, counter / duration);
            yield return null;
            counter += Time.deltaTime;
        }
        g.adjustmentMultiplier = newGravity;
        jumpMultiplier = newForce;

    }

    public void SetIsControlled(bool isControlled)
    {
        _isControlled = isControlled;
        // While uncontrolled the body is kinematic with zero gravity, so physics does not move it.
        MyRigidbody.isKinematic = !_isControlled;

        if (_isControlled)
        {
            MyRigidbody.gravityScale = 1;
        }
        else
        {
            MyRigidbody.gravityScale = 0;
        }
        
        // A direction already held when control starts gives an immediate jump.
        if(isControlled == true && InputHandler.GetInput() != Direction.None)
        {
            jump(InputHandler.GetInput());
        }
        // Collectable, wall and pass-collider collisions are off exactly while uncontrolled.
        IgnoreCollision(!_isControlled);
    }

    private void OnDrawGizmos()
    {
        if (Application.isPlaying == false)
        {
            // Previews a right-side jump arc in the editor when not playing.
            ForceHelper.OnGizmos_DrawProjectile(transform.position, FireVelocity(Direction.Right), 10, 1.5f, 1);
        }

    }

    private void jump(Direction side)
    {
        // The blowhole boost blocks jumps here; velocity, animation, particles and sound are all
        // skipped.
        if (disableJump)
        {
            return;
        }

        // Velocity is replaced, not added, so each jump discards the previous motion.
        MyRigidbody.velocity = FireVelocity(side);

        if (side == Direction.Left)
        {
            anim.SetTrigger("JumpLeft");
        }
        else if (side == Direction.Right)
        {
            anim.SetTrigger("JumpRight");
        }
        jumpParticle.Play();
        // With playerJumpPitchAdjust 0.2 the pitch is random between 0.8 and 1.2; at 0 it stays 1.
        playerJumpSound.pitch = playerJumpPitchAdjust > 0 ? 1 + Random.Range(-playerJumpPitchAdjust, playerJumpPitchAdjust): 1;
        playerJumpSound.Play();
    }
    
    public void Die(float currentVelocityMultiplier, DeathTypes type = DeathTypes.Coral)
    {
        if (!_isDead)
        {
            // Keeps the direction of travel but sets the speed to the multiplier; zero velocity
            // stays zero.
            MyRigidbody.velocity = currentVelocityMultiplier * MyRigidbody.velocity.normalized;
            Die(type);
        }
    }
    public void Die(Vector3 force, DeathTypes type = DeathTypes.Coral)
    {
        if (!_isDead)
        {
            MyRigidbody.velocity = force;
            MyRigidbody.drag *= 1.5f;
            Die(type);
        }
    }

    public void ToggleRenderer(bool state)
    {
        anim.enabled = state;
        mySprite.enabled = state;
        // The special sprite and haltSpecialDueToBlowhole change only when cachedSpecial is set;
        // hiding sets the halt flag true.
        if (cachedSpecial)
        {
            haltSpecialDueToBlowhole = !state;
            mySpecialSprite.enabled = state;
        }
    }

    public void Die(DeathTypes type = DeathTypes.Coral)
    {
        if(cantDie)
        {
            return;
        }
        

        if (!_isDead)
        {
            if (camShake)
            {
                CamShake.ShakeCam(Camera.main, shakeVariables);
            }
            
            ScoreDisplayBarWrapper.Instance.UpdateSpecial(0);
            // Set before sound and animation, so repeat calls stop at the guard.
            _isDead = true;

            // Cleared first, so Crab and Fall, which pick no clip, play no death sound.
            playerDeathSound.clip = null;

            switch (type)
            {
                case DeathTypes.Jelly:
                    playerDeathSound.clip = playerDeath_Jelly;
                    break;
                case DeathTypes.Crab:
                    break;
                case DeathTypes.Fall:
                    break;
                case DeathTypes.Bomb:
                    playerDeathSound.clip = playerDeath_Bomb;
                    break;
                case DeathTypes.Coral:
                default:
                    playerDeathSound.clip = playerDeath_Coral;
                    break;
            }

            if (playerDeathSound.clip != null)
            {
                playerDeathSound.Play();
            }

            // Jelly and Bomb have their own triggers; every other type uses Death.
            switch (type)
            {
                case DeathTypes.Jelly:
                    anim.SetTrigger("DeathJelly");
                    break;
                case DeathTypes.Bomb:
                    anim.SetTrigger("DeathBomb");
                    break;

                default:
                    anim.SetTrigger("Death");
                    break;
            }
            

            LevelManager.Instance.Die();

        }
    }

    IEnumerator MakeDeathFart()
    {
        // Uses the override prefab when one is set and spawns it 0.1 s later at fartPosition.
        GameObject prefab = deathFartPrefabOverride != null ? deathFartPrefabOverride : deathFartPrefabDefault;

        yield return new WaitForSeconds(0.1f);
        Instantiate(prefab, fartPosition.transform.position, Quaternion.identity);
    }

    IEnumerator PowerupAOE()
    {
        // Repeats the area kill every 0.2 s and stops at the first check after _isSpecial turns
        // false.
        while (_isSpecial)
        {
            PowerupAOEKiller();
            yield return new WaitForSeconds(0.2f);
        }
    }
    public void BounceOffWall(bool leftWall)
    {
        // Mirrored: a left wall sets BounceRight and a right wall sets BounceLeft.
        if (leftWall)
        {
            anim.SetTrigger("BounceRight");
        }
        else
        {
            anim.SetTrigger("BounceLeft");
        }

        playerJumpSound.PlayOneShot(playerWall_Bounce);
    }

    private void PowerupAOEKiller()
    {
        // Every collider on aoeLayerMask within aoeRadius of the player.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, aoeRadius, aoeLayerMask.value);

        for (int i = 0; i < colliders.Length; i++)
        {
            // Looks up SpecialDie on the collider's object or its parents, then on the collider.
            // Several colliders of one object each call Die(-1).
            SpecialDie specialDie = colliders[i].GetComponentInParent<SpecialDie>();
            if (specialDie == null)
            {
                specialDie = colliders[i].GetComponent<SpecialDie>();
            }

            if (specialDie != null)
            {
                specialDie.Die(-1);
            }
            
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        // Shows the radius used by PowerupAOEKiller while selected.
        Gizmos.DrawWireSphere(transform.position, aoeRadius);
    }
    #region Animation Triggers

    public void ANIMEVENT_Start_Cooldown_Effect()
    {
    }

    public void ANIMEVENT_End_Cooldown_Effect()
    {
    }
    #endregion
}
