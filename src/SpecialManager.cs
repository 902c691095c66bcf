/*
 * Runs a timed special mode. A static entry point builds a single manager object in code. That
 * object switches the player, scroll speed, section spawner and music into special mode, counts
 * the run down in a coroutine, then restores them and destroys itself. The static instance field
 * acts as the lock, so a request made while one is running is ignored. SpecialSetupInfo turns
 * inspector settings into times and a target scroll speed, using runTimeOverride instead of
 * runTime while the level's special override is active.
 */
using UnityEngine;

public class SpecialManager : MonoBehaviour {
    [System.Serializable]
    public class SpecialSetupInfo {
        [Header("Transition time")]
        [Range (0, 5)]
        public float intro = 1f;
        [Range (0, 3)]
        public float exit = 1f;

        [Header("Duration")]
        [Range (1, 15)]
        public float runTime  = 5f;
        [Header("Duration (Special Ad Override)")]
        [Range (1, 15)]
        public float runTimeOverride  = 7f;
        
        [Header("Scroll effect")]
        public ScrollSpeedCalculation scrollSpeedCalculation = ScrollSpeedCalculation.Exact;

        public enum ScrollSpeedCalculation {
            Mutliply,
            Exact
        }
        
		[Range (1, 5)]
        public float scrollSpeedExact = 3.5f;
        [Range (1, 3)]
        public float scrollSpeedMultiply = 3.5f;
        [Range (1, 3)]
        public float clamSpeedMultiply = 1.25f;

        /// <summary>
        /// Exact mode ignores the current speed, while Mutliply scales it: a current speed of 2
        /// with a multiplier of 3.5 gives 7.
        /// </summary>
        public float GetTargetSpeed (float currentSpeed) {
            if (scrollSpeedCalculation == ScrollSpeedCalculation.Exact) {
                return scrollSpeedExact;
            }
            return currentSpeed * scrollSpeedMultiply;
        }
    }

    /// <summary>
    /// Doubles as the running flag. Unity's overloaded null check treats the destroyed manager as
    /// null, so a new special can start once the previous object is gone, including after
    /// AbortSetup.
    /// </summary>
    private static SpecialManager _instance = null;

    public static void DoSpecial(SpecialSetupInfo info) {
        if (info != null) {
            if (LevelManager.Instance.isSpecialOverrideActive) {
                DoSpecial(info.intro, info.exit, info.runTimeOverride, info.GetTargetSpeed(ScrollManager.Instance.SpeedCurrent));
            } else {
                DoSpecial(info.intro, info.exit, info.runTime, info.GetTargetSpeed(ScrollManager.Instance.SpeedCurrent));
            }
        } else {
            Debug.LogWarning("Special info supplied is invalid");
        }
    }

    public static void DoSpecial(float transitionInTime, float transitionOutTime, float specialRunTime, float specialScrollSpeed) {
        if (_instance != null) {
            Debug.Log("Special already started, not starting again");
            return;
        }
        // Awake runs inside AddComponent, but Start runs later, after _instance has been assigned,
        // so this copy passes its own Start check.
        _instance = new GameObject("SpecialManager").AddComponent<SpecialManager>();
        _instance.SetupSpecial(transitionInTime, transitionOutTime, specialRunTime, specialScrollSpeed);
    }

    private void Start() {
        if (_instance != this) {
            Debug.LogWarning ("[SPECIAL MANAGER] this manager should be created in code, not left in scene! Destroying now");
            Destroy (gameObject);
        }
    }

    private PlayerController _playerRef {
        get {
            return PlayerController.Instance;
        }
    }

    private ScrollManager _scrolManagerRef {
        get {
            return ScrollManager.Instance;
        }
    }

    private Sections_SpawnerBase _sectionSpawnRef {
        get {
            return Sections_SpawnerBase.Instance;
        }
    }

    private void SetupSpecial(float transitionInTime, float transitionOutTime, float specialRunTime, float specialScrollSpeed) {
        // Requires the player, scroll manager and section spawner; if any is missing, nothing is
        // changed and the object destroys itself.
        if (!GetSceneReferences ()) {
            AbortSetup ();
            return;
        }
        Debug.Log ("New speed? " + specialScrollSpeed + " curSpeed? " + ScrollManager.Instance.SpeedCurrent);
        _playerRef.SetSpecialActive (true, 0, transitionInTime);
        Debug.Log("Speed Before Special " + _scrolManagerRef._currentSpeed);
        _scrolManagerRef.SetOverrideSpeed (specialScrollSpeed, transitionInTime);
        _sectionSpawnRef.SetForSpecial (true);

        // The countdown covers the intro transition plus the run: an intro of 1 and a run of 5
        // close after 6 seconds. The exit time is passed on for the return transitions.
        StartCoroutine (CloseSpecial (transitionInTime + specialRunTime, transitionOutTime));
        MusicManager.SetSpecialMusic(true, false);
    }

    private System.Collections.IEnumerator CloseSpecial(float timeUntilClose, float returnTransition) {
        float timeToRunSpecial = timeUntilClose;
        // The special sprite is hidden each frame while the player flags a blowhole halt, and
        // shown again otherwise.
        while (timeToRunSpecial > 0) {
            if (_playerRef != null) {
                if (_playerRef.haltSpecialDueToBlowhole) {
                    if (_playerRef.mySpecialSprite.enabled) {
                        _playerRef.mySpecialSprite.enabled = false;
                    }
                } else {
                    if (!_playerRef.mySpecialSprite.enabled) {
                        _playerRef.mySpecialSprite.enabled = true;
                    }
                }
            }

            // Time is taken from unscaled delta, so time-scale changes don't stretch the special.
            // It freezes only while the pause screen root is active.
            if (!UIPauseScreen.inst.root.activeSelf) {
                timeToRunSpecial -= Time.unscaledDeltaTime;
            }
            // Sends the remaining fraction, from near 1 down to 0; the last frame can go slightly
            // negative, which the alive branch resets to 0.
            ScoreDisplayBarWrapper.Instance.UpdateSpecial(timeToRunSpecial / timeUntilClose);
            yield return null;
        }
        // Scroll speed, spawner and player are restored only for a living player. Star spawning
        // and music are told the special ended in either case, and music is also told whether the
        // player died.
        if (_playerRef != null && !_playerRef.IsDead) {
            _scrolManagerRef.DisableOverride(returnTransition);
            _sectionSpawnRef.SetForSpecial(false);
            ScoreDisplayBarWrapper.Instance.UpdateSpecial(0f);
            _playerRef.SetSpecialActive(false, returnTransition, returnTransition);
        }
        StarSpawn.SpecialFinished();

        var isPlayerDead = _playerRef != null && _playerRef.IsDead;
        MusicManager.SetSpecialMusic(false, isPlayerDead);
        Destroy(gameObject);
    }

    private bool GetSceneReferences() {
        return _playerRef != null && _scrolManagerRef != null && _sectionSpawnRef != null;
    }
    private void AbortSetup() {
        Debug.LogWarning("[Special Manager] setup failed: aborting special start");
        Destroy(gameObject);
    }
}
