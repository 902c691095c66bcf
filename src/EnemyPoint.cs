/*
 * Spawns enemies from a fire point at the left or right edge while a collider tagged triggerTag
 * stays inside this trigger. OnTriggerStay2D adds up stay time. Once the wait, re-shoot delay and
 * first delay have passed, it plays the warning effects and picks a random side. It then schedules
 * ShootTriggerStay, which checks the player again before Shoot creates the enemy. Shoot hands the
 * enemy to the shooter chosen by shootType. Init must find firePoint and enemyPrefab set, or it
 * destroys the whole object.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class EnemyPoint : MonoBehaviour
{
    public enum ShooterType
    {
        Animation,
        Curve,
        Force
    }

    public enum ShooterCallType
    {
        TriggerEnter,
        TriggterStay
    }

    public enum ShooterRelativity
    {
        ScreenSpace,
        CoralSpace
    }

    #region Inspector Positioning

    /// <summary>
    /// used as a button that can be clicked in the inspector
    /// </summary>
    [InspectorButtonAttribute("Editor_FlipSpawnerSide", ButtonWidth = 300)]
    public bool FlipDirection = false;

    [HeaderSeperatedAttribute("Generic Enemy Shooter Controls")]
    Direction TakeOffSide = Direction.Left;
    /// <summary>
    /// Used as the fire point's x position when the side is neither Left nor Right.
    /// </summary>
    float _middlePos = 0.5f;

    #endregion Inspector Positioning

    [HeaderAttribute("Spawn Info")]
    //what do you wish to spawn ?
    public GameObject enemyPrefab;

    //where do they spawn
    public Transform firePoint;
    public Transform sideWarningParticles;
    public AudioSource audioSource;

    [HeaderAttribute("Trigger Call Info")]
    public ShooterCallType callType;

    public string triggerTag = "TriggerSpawners";

    float firstShootDelay = 0f;
    /// <summary>
    /// Time of the last warning, not of the actual shot; both delays are measured from it.
    /// </summary>
    float _lastShootTime;
    /// <summary>
    /// Seconds the tagged collider has stayed inside. It goes negative while the player cannot be
    /// shot.
    /// </summary>
    public float _timeInTrigger;

    [RangeAttribute(0, 4)]
    public float timeBeforeParticles = 2;

    public ParticleSystem warningParticlesTriggerstay;
    public ParticleSystem warningParticlesShoot;

    [RangeAttribute(0, 4)]
    public float particleShootDelay = 0.5f;

    [RangeAttribute(2, 10)]
    public float reShootDelay = 5;

    [RangeAttribute(0, 1)]
    public float scrollSpeedForceMultiplier;

    [HeaderAttribute("Shoot Controll Stuff")]
    public ShooterType shootType = ShooterType.Force;

    public ShooterRelativity relativeTo = ShooterRelativity.CoralSpace;
    /// <summary>
    /// True only for CoralSpace; this is the value the shooters receive as worldSpace.
    /// </summary>
    private bool IsWorldSpace { get { return relativeTo == ShooterRelativity.CoralSpace; } }
    public Shooter_AnimBased animShooter;
    public Shooter_CurveBased curveShooter;
    public Shooter_ForceBased forceShooter;

    private SpriteRenderer _firePointRenderer;

    private SpriteRenderer MyFireRenderer
    {
        get
        {
            if (_firePointRenderer == null && firePoint != null)
            {
                _firePointRenderer = firePoint.GetComponent<SpriteRenderer>();
            }

            return _firePointRenderer;
        }
    }

    /// <summary>
    /// Unknown shootType values fall back to the force shooter.
    /// </summary>
    public ShooterBase MyCurrentShooter
    {
        get
        {
            switch (shootType)
            {
                case ShooterType.Animation:
                    return animShooter;

                case ShooterType.Curve:
                    return curveShooter;

                case ShooterType.Force:
                    return forceShooter;

                default:
                    return forceShooter;
            }
        }
    }

    [HeaderAttribute("Debug control")]

    public bool showLine = true;

    public bool drawInPlayMode = true;

    [RangeAttribute(0.1f, 2f)]
    public float lineTime = 1;

    [RangeAttribute(3, 20)]
    public int lineAccuracy = 10;

    private bool m_hasFired = false;

    #region unity functions

    /// <summary>
    /// Places the fire point from spawn data; a missing firePoint or enemyPrefab removes the whole
    /// GameObject.
    /// </summary>
    public void Init(EnemySetter info)
    {
        if (CheckSetup())
        {
            TakeOffSide = info.side;
            _middlePos = info.horizontalPos;
            UpdatePosition();
        }
        else
        {
            Debug.LogError("[Enemy Holder] enemy set up incorrectly! Destroying now");
            Destroy(this.gameObject);
            return;
        }
    }

    /// <summary>
    /// Extra wait that holds back only the first warning; it is cleared once that warning fires.
    /// </summary>
    public void SetFirstDelay(float delay)
    {
        firstShootDelay = delay;
    }

    private bool _enabled = true;

    /// <summary>
    /// While inactive, the stay timer is held at zero instead of counting.
    /// </summary>
    public void SetActive(bool active)
    {
        _enabled = active;
    }

    #endregion unity functions

    #region collisions

    /// <summary>
    /// Leaving the trigger restarts the wait, so the warning needs one unbroken stay.
    /// </summary>
    private void OnTriggerExit2D(Collider2D hit)
    {
        if (callType == ShooterCallType.TriggterStay)
        {
            if (hit.tag == triggerTag)
            {
                _timeInTrigger = 0;
            }
        }
    }

    private bool soundPlayed = false;

    private void OnTriggerStay2D(Collider2D hit)
    {
        if (callType == ShooterCallType.TriggterStay)
        {
            if (hit.tag == triggerTag)
            {
                if (_enabled)
                {
                    // Setting -5 means that after the player becomes valid again the stay must
                    // last 5 seconds more. With timeBeforeParticles 2, that is 7 seconds.
                    if (PlayerController.Instance == null || PlayerController.Instance.IsDead || !PlayerController.Instance.IsVisible || (PlayerController.Instance.IsBlowhole == true))
                    {
                        _timeInTrigger = -5;
                        return;
                    }

                    _timeInTrigger += Time.deltaTime;

                    // All three checks must pass. firstShootDelay only matters once, because it is
                    // set to zero right after.
                    if (_timeInTrigger > timeBeforeParticles && Time.time - _lastShootTime > reShootDelay && Time.time - _lastShootTime > firstShootDelay)
                    {
                        firstShootDelay = 0;
                        if (warningParticlesTriggerstay != null)
                        {
                            warningParticlesTriggerstay.Play();
                        }

                        // The sound plays once per warning; Shoot, or a skipped shot, clears the
                        // flag so the next warning can play it again.
                        if (soundPlayed == false)
                        {
                            if (audioSource != null)
                            {
                                audioSource.Play();
                            }
                            soundPlayed = true;
                        }

                        // Random.Range on ints never returns 2, so the cast gets -1 or 1 with
                        // equal odds.
                        TakeOffSide = (Direction)(UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1);
                        UpdatePosition();

                        _lastShootTime = Time.time;
                        // At scroll speed 1.35 the factor is 1 - 0.5 = 0.5, so half the crab
                        // warning delay plus particleShootDelay. At 2.7 only particleShootDelay is
                        // left.
                        float delay = (1 - (ScrollManager.Instance._currentSpeed / 2.7f)) * GameManager.inst.crabWarningDelay + particleShootDelay;

                        // Invoke finds the method by name, so renaming ShootTriggerStay stops the
                        // shot without any compile error.
                        Invoke("ShootTriggerStay", delay);
                        return;
                    }
                }
                else
                {
                    _timeInTrigger = 0;
                }
            }
        }
    }

    /// <summary>
    /// Stops the warning and checks the player again, since its state may have changed during the
    /// delay.
    /// </summary>
    private void ShootTriggerStay()
    {
        if (warningParticlesTriggerstay != null && warningParticlesTriggerstay.isPlaying == true)
        {
            warningParticlesTriggerstay.Stop();
        }

        bool shouldShoot = true;

        if (PlayerController.Instance == null || PlayerController.Instance.IsDead)
        {
            shouldShoot = false;
        }
        else if (PlayerController.Instance.IsBlowhole)
        {
            shouldShoot = false;
        }
        else if (!PlayerController.Instance.IsVisible)
        {
            shouldShoot = false;
        }
        else if (LevelManager.Instance.didKeepAlive)
        {
            shouldShoot = false;
        }

        if (shouldShoot)
        {
            Shoot();
        }
        else
        {
            // A skipped shot still clears the flag, so the next warning plays its sound.
            soundPlayed = false;
        }
    }

    #endregion collisions

    #region positioning

    /// <summary>
    /// Keeps the object's |x| and gives it the sign of the side: x 1.5 becomes -1.5 for Left and
    /// 1.5 for Right. Any other side uses _middlePos as x. The relativeTo value comes back only
    /// when setThis is missing.
    /// </summary>
    private Vector3 SideAdjustedPoint(Transform setThis, Vector3 relativeTo, Direction side)
    {
        if (setThis != null)
        {
            float adjustedXPos = 0;
            switch (side)
            {
                case Direction.Left:
                    adjustedXPos = -Mathf.Abs(setThis.localPosition.x);
                    break;

                case Direction.Right:
                    adjustedXPos = Mathf.Abs(setThis.localPosition.x);
                    break;

                default:
                    adjustedXPos = _middlePos;
                    break;
            }
            return new Vector3(adjustedXPos, setThis.localPosition.y, setThis.localPosition.z);
        }
        else
        {
            Debug.LogWarning("[Enemy Point] no firepoint has been setup!");
            return relativeTo;
        }
    }

    /// <summary>
    /// Gives the same x as SideAdjustedPoint for the fire point, or 0 with a warning if firePoint
    /// is missing.
    /// </summary>
    private float PositionOffset(Direction side)
    {
        if (firePoint != null)
        {
            switch (side)
            {
                case Direction.Left:
                    return -Mathf.Abs(firePoint.localPosition.x);

                case Direction.Right:
                    return Mathf.Abs(firePoint.localPosition.x);

                default:
                    return _middlePos;
            }
        }
        else
        {
            Debug.LogWarning("Set Up Fire Point!");
            return 0;
        }
    }

    #endregion positioning

    #region shooting

    /// <summary>
    /// Fails when either firePoint or enemyPrefab is missing.
    /// </summary>
    private bool CheckSetup()
    {
        // Init and UpdatePosition both stop when this fails.
        if (firePoint == null || enemyPrefab == null)
        {
            Debug.LogError("[Shooter] Enemy Shooter base is not setup correctly");
            return false;
        }
        else
            return true;
    }

    /// <summary>
    /// Moves the fire point, and the side particles if present, to the current side. The sprite is
    /// flipped for every side except Left.
    /// </summary>
    private void UpdatePosition()
    {
        if (!CheckSetup()) return;

        if (TakeOffSide != Direction.None)
        {
            if (MyFireRenderer != null)
            {
                MyFireRenderer.flipX = (TakeOffSide != Direction.Left);
            }

            firePoint.localPosition = SideAdjustedPoint(firePoint, transform.position, TakeOffSide);
            if (sideWarningParticles != null)
            {
                sideWarningParticles.localPosition = SideAdjustedPoint(sideWarningParticles, transform.position, TakeOffSide);
            }
        }
        else
        {
            // x becomes x(2m - 1) with m = _middlePos. With x = 2: m 0.5 gives 0, m 0 gives -2, m
            // 1 gives 2. The result builds on the current x.
            Vector3 pos = firePoint.localPosition;
            pos.x = (-(pos.x) + (2 * pos.x * _middlePos));
            firePoint.localPosition = pos;
        }
    }

    /// <summary>
    /// Creates one enemy at the fire point and passes it to the current shooter. Requires an
    /// Animator on this object for the Fire flag.
    /// </summary>
    public void Shoot()
    {
        if (warningParticlesShoot != null)
        {
            warningParticlesShoot.Play();
        }

        // Plays the sound only if the warning has not played it already.
        if (!soundPlayed && audioSource != null)
        {
            audioSource.Play();
        }

        GameObject enemy = Instantiate(enemyPrefab, firePoint.position, Quaternion.identity);
        MyCurrentShooter.FireEnemy(enemy, TakeOffSide, IsWorldSpace, ScrollManager.Instance.ScrollMultiplier(scrollSpeedForceMultiplier));
        GetComponent<Animator>().SetBool("Fire", true);

        soundPlayed = false;
    }

    #endregion shooting

    public void OnDrawGizmos()
    {
    }
}
