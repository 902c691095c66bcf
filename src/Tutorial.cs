/*
 * Plays a tutorial hand animation that waits for the player's first directional input. After a
 * delay it reports completion through an optional callback and may hide itself. A second, optional
 * coroutine drops a target object along a curve, then keeps it circling the end point until the
 * tutorial ends and stops it. A static flag remembers that a tutorial finished, so later drops use
 * the shorter drop time. Animation events either hide the object at once or defer hiding until the
 * finger sequence ends.
 */
using UnityEngine;

[RequireComponent (typeof (Animator))]
public class Tutorial : MonoBehaviour {
    public Animator MyAnim;
    private System.Collections.IEnumerator movementRotuine;
    
    public AnimationCurve dropCurve;
    public AudioClip thumbTap;

    private AudioSource thisAudio;

    private bool _deleteCalled = false;
    private bool _tutorialInProgress = false;
    private static bool _tutorialComplete = false;
	private System.Action _tutorialOverCallback;

    public float minTimebeforeStart = 1f;

    [Header("Drop controls")]
    public float dropTime = 1f;
    public float dropTimeFirst = 3f;

    [Header("float controls")]
    [Range(1f, 10f)]
    public float floatLerpSpeed = 5f;
    [Range(0.1f, 1f)]
    public float floatDistance = 0.5f;
    [Range(0.5f, 4f)]
    public float rotateSpeed = 1f;

    public bool bounce = true;
    [Range(0.5f, 10f)]
    public float bounceMultiplier = 4f;
    [Range(0.1f, 2f)]
    public float bounceDistance = 0.25f;
    public bool debugShow = true;

    private void Start() {
        thisAudio = GetComponent<AudioSource>();
    }

    public void DoTutorial(float callbackDelay) {
        StartCoroutine(DoTutorialFingerAnimation(callbackDelay));
    }

	public void DoTutorial(System.Action tutorialCompletedCallback, float callbackDelay, Transform moveObj, Vector3 startPoint, Vector3 endPoint) {
        _tutorialOverCallback = tutorialCompletedCallback;
        // The enumerator is kept so TutorialOver can stop this exact coroutine, which otherwise
        // never ends.
        movementRotuine = MoveTarget(moveObj, startPoint, endPoint, false);
        DoTutorial(callbackDelay);
        StartCoroutine(movementRotuine);
	}

	private System.Collections.IEnumerator DoTutorialFingerAnimation(float delay) {
        _tutorialInProgress = true;

        MyAnim.SetBool("Complete", false);
        MyAnim.SetBool("Begin", true);
        MyAnim.enabled = true;
        
        // Input before minTimebeforeStart elapses is ignored; after that, the first direction
        // other than None ends the wait.
        yield return new WaitForSeconds(minTimebeforeStart);
        while (InputHandler.GetInput() == Direction.None) {
            yield return null;
        }

        MyAnim.SetBool("Complete", true);
        MyAnim.SetBool("Begin", false);

        yield return new WaitForSeconds(delay);
        // If the completion animation event fired while this sequence ran, the hide it asked for
        // was deferred to here.
        if (_deleteCalled) {
            TutorialOver(true);
        } else {
            TutorialOver(false);
        }
        _tutorialInProgress = false;
    }

    private void TutorialOver (bool doDestroy) {
        _tutorialComplete = true;
        if (movementRotuine != null) {
            StopCoroutine(movementRotuine);
        }
		if (_tutorialOverCallback != null) {
			_tutorialOverCallback.Invoke();
		}
        if (doDestroy) {
            DeleteObject();
        }
    }

    private void DeleteObject() {
        gameObject.SetActive(false);
    }

    private System.Collections.IEnumerator MoveTarget(Transform moveObj, Vector3 startPoint, Vector3 endPoint, bool skipTutorial) {
        float counter = 0;
        // With the defaults, the first drop takes 3 seconds, and any drop after a tutorial has
        // completed takes 1 second.
        float dropCounter = _tutorialComplete ? dropTime : dropTimeFirst;
        while (counter < dropCounter) {
            moveObj.position = Vector3.Lerp(startPoint, endPoint, dropCurve.Evaluate(counter / dropCounter));
            yield return null;
            counter += Time.deltaTime;
        }
        if (!skipTutorial) {
            // Loops until TutorialOver stops it. The target circles endPoint at radius
            // floatDistance, with an optional faster circle of radius bounceDistance on top. The
            // object eases toward the target by floatLerpSpeed times the frame time.
            while (true) {
                Vector3 target = endPoint + new Vector3(floatDistance * Mathf.Sin(rotateSpeed * Time.time), floatDistance * Mathf.Cos(rotateSpeed * Time.time), 0f);
                if (debugShow) {
                    Debug.DrawLine(endPoint, target);
                }
                if (bounce) {
                    var overTarget = target;
                    target += new Vector3(bounceDistance * Mathf.Sin(Time.time * rotateSpeed * bounceMultiplier), bounceDistance * Mathf.Cos(Time.time * rotateSpeed * bounceMultiplier), 0f);
                    if (debugShow) {
                        Debug.DrawLine(overTarget, target);
                    }
                }
                moveObj.position = Vector3.Lerp(moveObj.position, target, floatLerpSpeed * Time.deltaTime);
                yield return null;
            }
        } else {
            TutorialOver(true);
        }
    }

    // called via anim event 
    public void EVENT_TutorialAnimCompleted () {
        // Hides immediately when no finger sequence is running; otherwise it only records the
        // request, so the coroutine hides after invoking the callback.
        if (!_tutorialInProgress) {
            DeleteObject();
        } else {
            _deleteCalled = true;
        }
    }

    // called via anim event
    public void ANIMEVENT_ThumbTap () {
        // thisAudio is fetched in Start, so this assumes an AudioSource sits on the same object.
        if (thumbTap != null) {
            thisAudio.PlayOneShot(thumbTap);
        }
    }
}
