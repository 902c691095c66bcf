/*
 * Launches the player upward out of a blowhole and lays a vertical chain of collectible stars
 * along the path. It is armed either when the player enters the trigger or, by default, when the
 * player collects the carrot star spawned in Start; Triggered then shows startPoint. FixedUpdate
 * works as a state machine: it waits until the player reaches startPoint, runs
 * CaptureReleaseSequence once, holds the player on the distance joint until they rise past
 * breakJointDeltaPositionY, then hands them to the slider while the scroll follows the player.
 * CleanUp ends the override on timer, player death or destruction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A
/// -startPoint
///     -curve
///     -CircleCollider2D
///     
/// B
/// -curve
///     -circleCollider2D
///         -BlowHoleForce.cs
/// 
/// -start point and curve are direct children of the blow hole
/// -make sure blow hole is between the start of the circle collider and the start of the curve!
/// -you can rotate it so that it faces the correct way
/// </summary>
public class BlowHoleForce : StarChainBase
{
    [Header("Joint For Curve")]
    [SerializeField]
    private DistanceJoint2D distanceJoint2D;

    [SerializeField]
    private Transform startPoint;

    [Header("Joint For Sliding Upwards")]
    [SerializeField]
    private SliderJoint2D sliderJoint;

    [SerializeField]
    private GameObject starPrefab;

    [SerializeField]
    private GameObject carrotPoint;

    [SerializeField]
    private CamShake.CamShakeVariables shakeVariables;

    /// <summary>
    /// Half-width, in world units, of the box around startPoint that counts as reaching it; the
    /// same value is used on both axes.
    /// </summary>
    private static float nearEnoughThreshold = 0.2f;
    /// <summary>
    /// Child name searched for in each star when toggling its sparkle effect.
    /// </summary>
    private static string SPARKLE_GAME_OBJECT_NAME = "SparkleAnim";

    [Header("Duration")]
    [SerializeField]
    [Tooltip("this timer is from when the player reaches the start point and has the initial sideways force applied")]
    private float durationInSeconds = 0.9f;

    [SerializeField]
    [Tooltip("Y delta between the blow hole position and the player before we disconnect the player from the joint")]
    private float breakJointDeltaPositionY = 0.5f;

    private Rigidbody2D playerRB;

    private PlayerController player;

    private Coroutine scrollMatchPlayerSpeed;

    private bool triggered;

    bool forceApplied;

    bool startPointHit;

    [Header("Force For Curve")]
    [SerializeField]
    private float angle = 90f;

    [SerializeField]
    private float force = 10f;

    [SerializeField]
    private float upMultiplier = 1;

    [Header("Max Height")]
    [SerializeField]
    [Tooltip("How high can the player get before the scroll manager matches the player's speed")]
    private float maxPlayerPositionY = 1.2f;

    [Header("Star Chain")]
    [SerializeField]
    private int numberOfStars = 6;
    /// <summary>
    /// Read from a parent SpawnSide in Start; every mirrored offset, force sign and rotation below
    /// depends on it.
    /// </summary>
    bool isLeft = true;

    [SerializeField]
    [Tooltip("If this is enabled, the logic in OnTriggerEnter is ignored, and the blow hole is only activated when the player collects the carrot")]
    private bool triggeredOnlyByCarrotCollection = true;
    [SerializeField]
    [Tooltip("If this is enabled, above bool will be ignored as there is no clam to collect")]
    private bool doCarrot = true;
    [SerializeField]
    private float starOffsetY = 0.6f;
    [SerializeField]
    private float startPositionY = 1f;
    /// <summary>
    /// Given to the carrot star so that StarCollected can tell it apart from chain stars, which are
    /// numbered from 0.
    /// </summary>
    int carrotIndex = -1;
    List<GameObject> starsInChain = new List<GameObject>();

    [Header("Cam Shake")]
    [SerializeField]
    bool camShake = true;

    public Animator burstAnim;
    public Animator suckAnim;
    public Animator shootAnim;
    public BlowHoleAudio blowAudio;

    /// <summary>
    /// Never changed here, so the blowhole is armed at most once while triggered stays set.
    /// </summary>
    private bool triggerOnce = true;
    /// <summary>
    /// Starts true so that FixedUpdate does not try to detach before AttachJoint has connected the
    /// player.
    /// </summary>
    private bool playerDetachedFromJoint = true;

    /// <summary>
    /// Applied to burstAnim on the left side in Triggered, which flips it horizontally.
    /// </summary>
    private Vector3 rightScale = new Vector3(-1, 1, 1); // default


    private void Start()
    {
        if (startPoint == null)
        {
            Debug.LogError("Start Point Game Object needs to be assigned!");
        }

        triggered = false;
        forceApplied = false;

        var spawn = GetComponentInParent<SpawnSide>();

        if (spawn != null)
        {
            isLeft = spawn.isLeft;
        }

        // On the right side, the trigger collider's offset is mirrored by negating its y
        // component.
        if (!isLeft)
        {
            Collider2D c = GetComponent<Collider2D>();

            if (c != null)
            {
                c.offset = new Vector2(c.offset.x, -c.offset.y);
            }
        }

        // Spawns the carrot at carrotPoint, mirroring its local x on the right side, and tags it
        // with carrotIndex so that collecting it arms the blowhole through StarCollected.
        if (doCarrot && starPrefab != null && carrotPoint != null)
        {
            Vector3 pos = carrotPoint.transform.localPosition;

            if (!isLeft)
            {
                pos.x = pos.x * -1;
            }

            carrotPoint.transform.localPosition = pos;

            GameObject carrot = Instantiate(starPrefab, carrotPoint.transform.position, Quaternion.identity, transform);
            StarInChain sic = carrot.gameObject.AddComponent<StarInChain>();
            sic.starChain = this;
            sic.index = carrotIndex;
        }

        if (!isLeft)
        {
            SpriteRenderer mysp = transform.parent.GetComponent<SpriteRenderer>();

            if (mysp != null)
            {
                mysp.flipX = true;
            }
        }

        // Reset in case player dies.
        LevelManager.Instance.playerDied.AddListener(CleanUp);

        // A fresh list for SpawnBlowHoleStarChain to fill; the carrot is never added to it.
        starsInChain = new List<GameObject>();
        // The suck animation and sound start at once, before any player arrives.
        suckAnim.SetTrigger("Suck");
        blowAudio.ANIMEVENT_BlowholeSuck();
    }

    private void FixedUpdate()
    {
        if (!triggered)
        {
            return;
        }

        // Until the player is within nearEnoughThreshold of startPoint, only the distance check
        // runs each step.
        if (!startPointHit)
        {
            CheckStartPoint();
            return;
        }

        // captureReleaseSequenceStarted is set inside the coroutine before its first yield, so the
        // sequence starts only once even though this check repeats every step.
        if (!forceApplied && !captureReleaseSequenceStarted)
        {
            StartCoroutine(CaptureReleaseSequence());
        }

        // The player stays on the distance joint until they have climbed breakJointDeltaPositionY
        // above the blowhole; after that, the slider takes over on the following steps.
        if (forceApplied && !playerDetachedFromJoint)
        {
            DetachPlayerFromJoint();
        }

        if (forceApplied && playerDetachedFromJoint)
        {
            AttachToSlider();
        }

        if (forceApplied 
            && playerRB != null)
        {
            // Scroll matching starts on the first step the player's world y reaches
            // maxPlayerPositionY. The stored coroutine is never cleared, so it is not started
            // again.
            if (scrollMatchPlayerSpeed == null
                && playerRB.transform.position.y >= maxPlayerPositionY)
            {
                scrollMatchPlayerSpeed = StartCoroutine(ScrollMatchPlayerSpeed());
            }

            // While the player is still on the distance joint, a near-stalled player with speed
            // under 1 is given the launch velocity again.
            if (!playerDetachedFromJoint &&
                playerRB.velocity.magnitude < 1f)
            {                
                ApplyJointForce();
            }
        }
    }

    bool captureReleaseSequenceStarted = false;
    /// <summary>
    /// The capture and launch timeline, with a death check after each wait that abandons the rest.
    /// It tilts the player 45 degrees (negative on the left) and blocks jumps, waits 0.0965 s,
    /// hides the player and slows scrolling, then waits 0.3 s and stops scrolling. After another
    /// 0.2 s it restarts scrolling and spawns the chain, undoes the tilt, attaches the joint and
    /// pushes. The player reappears 0.11 s later, and CleanUp runs durationInSeconds after that.
    /// </summary>
    IEnumerator CaptureReleaseSequence()
    {

        Vector3 rotate45 = new Vector3(0, 0, 45);
        Vector3 rotateMinus45 = new Vector3(0, 0, -45);
        if (isLeft)
        {
            player.transform.Rotate(rotateMinus45);
        }
        else
        {
            player.transform.Rotate(rotate45);
        }
        player.disableJump = true;
        captureReleaseSequenceStarted = true;
        suckAnim.SetTrigger("Stop");
        yield return new WaitForSeconds(0.0965f);
        if (player.IsDead)
        {
            yield break;
        }
        player.ToggleRenderer(false);
        if(camShake)
        {
            CamShake.ShakeCam(Camera.main, shakeVariables);
        }
        ScrollManager.Instance.SetOverrideSpeed(0.1f, 0.1f);
        blowAudio.ANIMEVENT_BlowholeCharge();
        yield return new WaitForSeconds(0.3f);
        if (player.IsDead)
        {
            yield break;
        }
        ScrollManager.Instance.StopScrolling();
        yield return new WaitForSeconds(0.2f);
        if (player.IsDead)
        {
            yield break;
        }
        ScrollManager.Instance.StartScrolling(false);
        yield return StartCoroutine(SpawnBlowHoleStarChain());
        if (player.IsDead)
        {
            yield break;
        }
        startPoint.gameObject.SetActive(false);
        if (isLeft)
        {
            player.transform.Rotate(rotate45);
        }
        else
        {
            player.transform.Rotate(rotateMinus45);
        }
        burstAnim.SetTrigger("burstPoint");
        shootAnim.SetTrigger("Shoot");
        player.SetBlowHoleActive(durationInSeconds, isLeft);
        AttachJoint();
        ApplyJointForce();
        // forceApplied is set only here, which switches FixedUpdate from the capture stage to
        // joint, slider and scroll handling.
        forceApplied = true;
        yield return new WaitForSeconds(0.11f);
        player.ToggleRenderer(true);
        ScreenshotManager.inst.SetSnapshot_Event(ScreenShotEvents.BlowHole);
        yield return StartCoroutine(StopBlowHole(durationInSeconds));
        yield return null;
    }

    /// <summary>
    /// playerRB stays null until Triggered has run, so no hit can register before then.
    /// </summary>
    private void CheckStartPoint()
    {

        if (playerRB != null)
        {
            Vector3 myPosition = startPoint.transform.position;
            Vector3 playerPosition = playerRB.transform.position;

            bool xNear = nearEnoughToTarget(myPosition.x, playerPosition.x, nearEnoughThreshold);
            bool yNear = nearEnoughToTarget(myPosition.y, playerPosition.y, nearEnoughThreshold);

            if (xNear && yNear)
            {
                startPointHit = true;
            }
        }
    }

    /// <summary>
    /// playerDetachedFromJoint stays true if either reference is missing, and FixedUpdate then goes
    /// straight to the slider.
    /// </summary>
    private void AttachJoint()
    {
        if (distanceJoint2D != null && playerRB != null)
        {
            distanceJoint2D.connectedBody = playerRB;
            playerDetachedFromJoint = false;
        }
    }

    /// <summary>
    /// The velocity is set one fixed step later inside GivePush, so repeated calls queue repeated
    /// pushes.
    /// </summary>
    private void ApplyJointForce()
    {
        StartCoroutine(GivePush(playerRB));
    }

    /// <summary>
    /// Example: with the blowhole at y -3 and a delta of 0.5, the player is released once above y
    /// -2.5. Snapping x to 0 lines them up with the chain stars, which all sit at world x 0.
    /// </summary>
    private void DetachPlayerFromJoint()
    {
        if (playerRB.transform.position.y - transform.position.y > breakJointDeltaPositionY)
        {
            distanceJoint2D.connectedBody = null;
            playerDetachedFromJoint = true;

            // This is to prevent the player from shooting off to the side.
            Vector3 pos = playerRB.transform.position;
            pos.x = 0;
            playerRB.transform.position = pos;
        }
    }

    /// <summary>
    /// Runs every step after detaching: it reassigns the body, enables the motor and switches on
    /// the blowhole's first child.
    /// </summary>
    private void AttachToSlider()
    {
        if (sliderJoint != null
            && playerRB != null)
        {
            sliderJoint.connectedBody = playerRB;

            // Force the player to go upwards while they are attached to the joint.
            sliderJoint.useMotor = true;

            transform.transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    IEnumerator StopBlowHole(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        CleanUp();
    }

    /// <summary>
    /// Stops scroll matching and clears the scroll override after the given delay.
    /// </summary>
    IEnumerator RemoveScroll(float seconds)
    {
        yield return new WaitForSeconds(seconds);

        if (scrollMatchPlayerSpeed != null)
        {
            StopCoroutine(scrollMatchPlayerSpeed);
        }
        ScrollManager.Instance.DisableOverride(0);
    }

    /// <summary>
    /// Overrides the scroll speed every fixed step until it is stopped. The speed is the player's
    /// speed, doubled while above maxPlayerPositionY, and anything under 1 becomes 6. Example:
    /// speed 4 at y 1.5 with the default 1.2 gives 8; speed 0.5 gives 6.
    /// </summary>
    IEnumerator ScrollMatchPlayerSpeed()
    {
        if (player != null)
        {
            float speed = 0;
            // This local is fetched from the player and hides the field of the same name.
            Rigidbody2D playerRB = player.transform.GetComponent<Rigidbody2D>();

            if (playerRB != null)
            {
                while (true)
                {
                    if (playerRB.transform.position.y > maxPlayerPositionY)
                    {
                        speed = playerRB.velocity.magnitude * 2;
                    }
                    else
                    {
                        speed = playerRB.velocity.magnitude;
                    }

                    if (speed < 1)
                    {
                        speed = 6;
                    }

                    ScrollManager.Instance.SetOverrideSpeed(speed, 0);
                    yield return new WaitForFixedUpdate();
                }
            }
        }
    }

    /// <summary>
    /// Ignored when the carrot is enabled and required, or once the blowhole is triggered;
    /// otherwise only a living player arms it.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D col)
    {
        // Early outs.
        if ((doCarrot && triggeredOnlyByCarrotCollection)
            || (triggerOnce && triggered))
        {
            return;
        }

        player = PlayerController.ColliderIsPlayer(col);

        if (player != null && !player.IsDead)
        {
            Triggered();
        }
    }

    /// <summary>
    /// Arms the blowhole for the current player: it sets triggered, caches the rigidbody and shows
    /// startPoint.
    /// </summary>
    void Triggered()
    {
        if (player != null)
        {
            if (triggerOnce && !triggered)
            {
                triggered = true;
                shootAnim.SetTrigger("Swallow");
            }

            playerRB = player.GetComponent<Rigidbody2D>();

            // On the right side, startPoint is mirrored on x; on the left side, the burst
            // animation is flipped with rightScale instead.
            if (!isLeft)
            {
                Vector3 pos = startPoint.localPosition;
                float x = pos.x;
                pos.x = x * -1;
                startPoint.localPosition = pos;
            }
            else
            {
                burstAnim.transform.localScale = rightScale;
            }

            startPoint.gameObject.SetActive(true);
        }
    }

    void DebugPrint()
    {
        Debug.Log("Time.frameCount = " + Time.frameCount);
        Debug.Log("triggerOnce = " + triggerOnce);
        Debug.Log("triggered = " + triggered);
        Debug.Log("forceApplied = " + forceApplied);
        Debug.Log("playerDetachedFromJoint = " + playerDetachedFromJoint);
        Debug.Log("startPointHit = " + startPointHit);
    }
    /// <summary>
    /// The null check allows for a LevelManager instance that no longer exists.
    /// </summary>
    private void OnDestroy()
    {
        CleanUp();
        if (LevelManager.Instance != null)
        {
            LevelManager.Instance.playerDied.RemoveListener(CleanUp);
        }
    }
    /// <summary>
    /// Shared reset for the timer end, player death and destruction. The override and triggered are
    /// cleared only if the blowhole was triggered and ScrollManager is still active; clearing
    /// triggered makes FixedUpdate stop at its first check.
    /// </summary>
    void CleanUp()
    {
        if (scrollMatchPlayerSpeed != null)
        {
            StopCoroutine(scrollMatchPlayerSpeed);
        }

        if (sliderJoint != null)
        {
            sliderJoint.connectedBody = null;
        }

        if (triggered && ScrollManager.Instance != null && ScrollManager.Instance.isActiveAndEnabled)
        {
            ScrollManager.Instance.DisableOverride(0);
            triggered = false;
        }
    }

    /// <summary>
    /// Replaces the player's velocity outright rather than adding to it. The new value comes from
    /// angle, the side-signed force, and upMultiplier times the current scroll speed.
    /// </summary>
    IEnumerator GivePush(Rigidbody2D playerRB)
    {
        //this is so he gets knocked off the surface of the water
        // Wait a frame so that the original force can be added to the player's velocity.
        yield return new WaitForFixedUpdate();

        Vector3 forceStuff = ForceHelper.ForceAtAngle_FromUp(angle, PosNegForce(force), upMultiplier * ScrollManager.Instance.SpeedCurrent);

        playerRB.velocity = forceStuff;
    }

    /// <summary>
    /// The right side gets the negated force, so the push mirrors the left side's push.
    /// </summary>
    private float PosNegForce(float force)
    {
        if (!isLeft)
        {
            return -force;
        }

        return force;
    }

    /// <summary>
    /// The bounds are open: with a tolerance of 0.2 and a target of 0, a position of 0.15 passes
    /// but 0.2 does not.
    /// </summary>
    bool nearEnoughToTarget(float pos, float targetPos, float tolerance)
    {
        return (pos > targetPos - tolerance) && (pos < targetPos + tolerance);
    }

    /// <summary>
    /// Spawns numberOfStars stars, of which only the first is visible and collectible; the rest are
    /// revealed one by one through StarCollected. From index 2 on, the sparkle is turned off, so
    /// only index 1 shows it. A frame passes after every second star, so 6 stars take three extra
    /// frames.
    /// </summary>
    IEnumerator SpawnBlowHoleStarChain()
    {
        yield return new WaitForEndOfFrame();

        int totalIndex = 0;
        for (int i = 0; i < numberOfStars; ++i)
        {

            GameObject clone = Instantiate(starPrefab, transform.position, Quaternion.identity);
            // Parented to the blowhole's parent rather than the blowhole itself, so the blowhole's
            // own rotation and scale do not apply to the chain.
            clone.transform.parent = transform.parent;
            clone.transform.position = getPosition(i);
            Star star = clone.GetComponent<Star>();
            star.index = totalIndex;
            StarInChain sic = clone.AddComponent<StarInChain>();
            sic.starChain = this;
            sic.index = totalIndex;

            clone.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            if (totalIndex > 0)
            {
                SpriteRenderer spriteRenderer = clone.GetComponentInChildren<Star>().clamSprite;
                spriteRenderer.enabled = false;

                Collider2D coll2d = clone.GetComponent<Collider2D>();
                coll2d.enabled = false;
            }

            if (totalIndex > 1)
            {
                foreach (Transform child in clone.transform)
                {
                    if (SPARKLE_GAME_OBJECT_NAME.Equals(child.name))
                    {
                        child.gameObject.SetActive(false);
                        break;
                    }
                }
            }

            starsInChain.Add(clone);

            totalIndex++;
            if (totalIndex % 2 == 0)
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }

    /// <summary>
    /// x and z are 0 in world space, and y = startPositionY + blowhole y + index * starOffsetY.
    /// Example: a blowhole at y -3 with the defaults 1 and 0.6 puts star 0 at -2 and star 2 at
    /// -0.8.
    /// </summary>
    private Vector3 getPosition(int starIndex)
    {
        Vector3 pos = Vector3.zero;
        pos.y = pos.y + startPositionY + transform.position.y + (starIndex * starOffsetY);
        return pos;
    }

    /// <summary>
    /// The carrot index arms the blowhole if it is not yet triggered. Collecting chain star i shows
    /// and enables star i+1 and lights the sparkle on star i+2; near the end of the chain there is
    /// nothing left to reveal.
    /// </summary>
    public override void StarCollected(int index, Collider2D col = null)
    {
        if (index == carrotIndex && !triggered)
        {
            player = PlayerController.ColliderIsPlayer(col);
            Triggered();
        }
        else if (index < starsInChain.Count - 1)
        {
            SpriteRenderer spriteRenderer = starsInChain[index + 1].GetComponentInChildren<Star>().clamSprite;
            spriteRenderer.enabled = true;

            Collider2D coll2d = starsInChain[index + 1].GetComponent<Collider2D>();
            coll2d.enabled = true;

            if (index < starsInChain.Count - 2)
            {
                foreach (Transform child in starsInChain[index + 2].transform)
                {
                    if (SPARKLE_GAME_OBJECT_NAME.Equals(child.name))
                    {
                        child.gameObject.SetActive(true);
                        break;
                    }
                }
            }
        }
    }
}
