/*
 * Scrolls the level by moving every child of SectionsHolderTransform down each frame at
 * _currentSpeed, and moves the background images by the same distance. The speed comes from
 * TimerType: a linear ramp from startSpeed to finalSpeed, or a series of TimeStage entries that
 * each ease from the speed at their start to their own final speed, either holding on the last
 * stage or wrapping to the first. StartScrolling, StopScrolling and the override calls drive
 * _isRunning and _disabled. While a SetSpeedTo coroutine runs, the per-frame speed following in
 * Update is paused. Stages read ScrollManager.Instance for their start speed, so this manager must
 * exist as the scene's single instance.
 */
using System.Collections;

using UnityEngine;

public class ScrollManager : MonoBehaviour
{
    private static ScrollManager mInstace = null;

    /// <summary>
    /// Found lazily with FindObjectOfType; when the scene has none, it logs an error and returns
    /// null.
    /// </summary>
    public static ScrollManager Instance
    {
        get
        {
            if (mInstace == null)
            {
                mInstace = FindObjectOfType<ScrollManager>();

                if (mInstace == null)
                {
                    Debug.LogError("[Section Holder] No Section Holder in scene!");
                }
            }
            return mInstace;
        }
    }

    #region SceneVars

    public ScrolltimerType TimerType;
    /// <summary>
    /// Reads or writes the index of whichever stage list TimerType selects. In LinearStaged an
    /// out-of-range value is ignored, so the index holds on the last stage; in LoopedStaged it
    /// wraps to 0 (with three loop stages, 2 + 1 becomes 0). In LinearIncriment it logs a warning
    /// and reads 0.
    /// </summary>
    private int CurrentStageIndex { get { switch (TimerType)
                                            {
                                                case ScrolltimerType.LinearStaged :
                                                return _curIncimentStage;
                                                case ScrolltimerType.LoopedStaged:
                                                return _curLoopStage;
                                                default:
                                                Debug.LogWarning("Should acess stages when not in stage mode");
                                                return 0;
                                            }} 
                                    set { switch (TimerType)
                                            {
                                                case ScrolltimerType.LinearStaged :
                                                if (value >= 0 && IncrimentStages.Length > value)
                                                    {
                                                        _curIncimentStage = value;
                                                    }
                                                break;
                                                case ScrolltimerType.LoopedStaged:
                                                if (value >= 0 && LoopStages.Length > value)
                                                {
                                                    _curLoopStage = value;
                                                }
                                                else
                                                {
                                                    _curLoopStage = 0;
                                                }
                                                
                                                break;
                                                default:
                                                Debug.LogWarning("Should acess stages when not in stage mode");
                                                break;
                                            }}
                                }

    /// <summary>
    /// Returns null in LinearIncriment mode.
    /// </summary>
    private TimeStage[] CurrentStageGroup()
    {
        switch (TimerType)
        {
            case ScrolltimerType.LinearStaged :
            return IncrimentStages;
            case ScrolltimerType.LoopedStaged:
            return LoopStages;
            default:
            Debug.LogWarning("Should acess stages when not in stage mode");
            return null;
        }
    }

    /// <summary>
    /// An index past the end falls back to the last stage. An empty or null group gets a new
    /// default TimeStage, built fresh on each call.
    /// </summary>
    private TimeStage CurrentStageTimer()
    {
        TimeStage[] stageGroup = CurrentStageGroup();
        int stageIndex = CurrentStageIndex;

        if ( stageGroup != null && stageGroup.Length > 0)
        {
            if (stageGroup.Length > stageIndex)
            {
                return stageGroup[stageIndex];
            }
            else
            {
                Debug.LogWarning("Stage index is invalid");

                return stageGroup[stageGroup.Length - 1];
            }    
        }

        return TimeStage.BackupTimeStage();
    }

    /// <summary>
    /// Creates one default stage on first use and keeps it in _backUp.
    /// </summary>
    private TimeStage Backup
    {
        get
        {
            if (_backUp == null)
            {
                _backUp = TimeStage.BackupTimeStage();
            }
            return _backUp;
        }
    }


    //The transform that contains all of the section objects in the scene
        public Transform SectionsHolderTransform;
    #endregion

    #region MemberVariables
        /// <summary>
        /// Seconds spent running since the last Start; only the linear mode reads it.
        /// </summary>
        float totalTimer = 0;
        public float awakeSpeed = 0;

        /// <summary>
        /// Non-null only while a SetSpeedTo transition runs; SetCurrentSpeed stands aside until it
        /// clears.
        /// </summary>
        IEnumerator settingSpeedRoutine;

        /// <summary>
        /// World units per second that sections move, and the base for the background texture
        /// scroll.
        /// </summary>
        public float _currentSpeed;

        public float SpeedCurrent
        {
            get { return _currentSpeed;}
        }
    #endregion
    #region MonobehaviourCalls

        // scrolling background stages
        public ScrollingImage[] scrollingBackgrounds;

        #region BackgroundScroller
        /// <summary>
        /// Builds a vertical stack of copies of one renderer and recycles each piece that falls off
        /// the bottom, for an endless scroll.
        /// </summary>
        [System.Serializable]
        public class BackgroundScroller
        {
            public Renderer baseRenderer;

            [Range(1,10)]
            public int numberOfPieces = 2;
            [Range(0f,2f)]
            public float speedMultiplier = 0.3f;
            [Range(0,0.5f)]
            public float horizontalOffsetRange;

            private Renderer[] _scrollingBackgrounds;
            private bool _init = false;

            /// <summary>
            /// The base renderer becomes piece 0, and each copy sits one renderer height above the
            /// previous one. Example: with 2 pieces of height 10 and the base at y 0, the copy goes
            /// to y 10.
            /// </summary>
            public void MakeScrollingBackground()
            {
                if (baseRenderer == null)
                {
                    Debug.LogWarning("[Scroll Manager] scrolling background not referenced!");
                    return;
                }

                // create the pieces
                _scrollingBackgrounds = new Renderer[numberOfPieces];

                // first piece is from the manager
                _scrollingBackgrounds[0] = baseRenderer;

                // Instantiate pieces on top of each other
                for (int i = 1; i < numberOfPieces; i++ )
                {
                    // create the initial pos
                    Vector3 position = _scrollingBackgrounds[i - 1].transform.position + 
                                       Vector3.up * _scrollingBackgrounds[i - 1].bounds.size.y;

                    _scrollingBackgrounds[i] = GameObject.Instantiate(baseRenderer, position, Quaternion.identity);
                }

                _init = true;
            }

            /// <summary>
            /// Moves each piece down at speedMultiplier times the given speed. A piece whose world
            /// y drops below minus its own height is sent to the top.
            /// </summary>
            public void ScrollBackground(float baseSpeed)
            {
                if (!Initialised)
                {
                    return;
                }

                float localSpeed = baseSpeed * speedMultiplier;

                for (int i = 0; i < _scrollingBackgrounds.Length; i++)
                {
                    // move image down
                    _scrollingBackgrounds[i].transform.localPosition -= 
                            _scrollingBackgrounds[i].transform.up * 
                            localSpeed * 
                            Time.deltaTime;

                    // if the image is off of the screen move it to top of the pile
                    if(_scrollingBackgrounds[i].transform.position.y < -_scrollingBackgrounds[i].bounds.size.y)
                    {
                        MoveBackgroundToTop(i);
                    }
                }
            }

            public void MoveBackgroundToTop(int index)
            {
                if (!Initialised)
                {
                    return;
                }

                // check for array bounds
                if (_scrollingBackgrounds == null || _scrollingBackgrounds.Length <= index)
                {
                    Debug.LogWarning("[Scroll  Manager] invalid scroll background index");
                    return;
                }

                // calculate the new pos
                Vector3 newPos = _scrollingBackgrounds[index].transform.localPosition;
                // The piece rises by its height times the piece count, which puts it above the
                // rest of the stack: with 2 pieces of height 10, a piece at -10.5 moves to 9.5.
                // Its x is then randomised within plus or minus the range scaled by its own x
                // scale.
                newPos += Vector3.up * _scrollingBackgrounds[index].bounds.size.y * _scrollingBackgrounds.Length;
                float hRange = horizontalOffsetRange *  _scrollingBackgrounds[index].transform.localScale.x;
                newPos.x = Random.Range(-hRange, hRange);

                // update pos
                _scrollingBackgrounds[index].transform.localPosition= newPos;   

            }

            private bool Initialised { get { return _init; } }
        }

        [Header("Scrolling Background")]
        public BackgroundScroller scrollingBackground01;
        public BackgroundScroller scrollingBackground02;

        #region curves
        [Header("Speed Control")]
        public float startSpeed = 1;

        // the speed increases from difficulty level at the max value // from the start of the game
        public AnimationCurve difficultySpeedCurve = new AnimationCurve();
        #endregion

        #region TypeVariables
        /// <summary>
        /// Tracks time spent in one stage. On the first Init it takes the manager's current speed
        /// as its start speed, then eases from there to stageFinalSpeed over stageLength seconds.
        /// </summary>
        [System.Serializable]
        public class TimeStage
        {
            [Range(1,60)]
            public float stageLength = 10;
            [Range(0,5)]
            public float stageFinalSpeed;

            private bool _init = false;
            private float runTime;
            private float _startSpeed;

            public bool Started { get { return _init;}}
            public void ResetRuntime()
            {
                runTime = 0;
                _init = false;
            }
            public static TimeStage BackupTimeStage()
            {
                TimeStage backup = new TimeStage();
                return backup;
            }
            /// <summary>
            /// Takes its start speed from the manager at this moment, which is why ScrollManager
            /// re-initialises a stage when handing over to it.
            /// </summary>
            public void Init()
            {
                _startSpeed = ScrollManager.Instance.SpeedCurrent;
                _init = true;
            }

            public float CurrentSpeed()
            {
                if (!_init)
                {
                    Init();
                }

                // Mathf.Lerp clamps its t, so the speed stays at the final value once runTime
                // passes stageLength. Example: start 1, final 2, length 10 and 5 s elapsed give
                // 1.5.
                float current = Mathf.Lerp(_startSpeed, stageFinalSpeed, runTime / stageLength);
                return current;
            }

            /// <summary>
            /// The first call only initialises the stage and reports false.
            /// </summary>
            public bool IsComplete()
            {
                if (_init)
                {
                    return runTime > stageLength;
                }
                else
                {
                    Init();
                    return false;
                }       
            }

            public void AddTime(float time)
            {
                if (!_init)
                {
                    Init();
                }
                runTime += time;    
            }
        }

        public enum ScrolltimerType
        {
            LinearIncriment,
            LinearStaged,
            LoopedStaged,
        }
        #endregion

       
        #region GradualIncriment
            [Header("Speed Controle - Linear Incriment")]
            public float finalSpeed = 3;
            public float timeToReachFinal = 40;
        #endregion
        #region StagedIncriment
            // how long each stage takes, and to what speed
            [Header("Speed Controle - Staged Incriment")]
            public TimeStage[] IncrimentStages;
            int _curIncimentStage = 0;
        #endregion
        #region StatedLooped
            // how long each stage takes, and to what speed
            [Header("Speed Controle - Staged loop")]
            public TimeStage[] LoopStages;
            int _curLoopStage = 0;
            TimeStage _backUp;
        #endregion

        #endregion


        [Header("General Control Variables")]
        public bool debug_RunSpeedChange = true;

       

        /// <summary>
        /// A second manager removes only this component and returns; the first one found keeps
        /// serving Instance.
        /// </summary>
        void Awake()
        {
            #region INSTANCE_MANAGEMENT
                if ( Instance != this)
                {
                    Debug.LogError("[Section Holder] Multiple instances in scene! Destroying now");
                    Destroy(this);
                    return;
                }
            #endregion
        }

        // Use this for initialization
        public void Start()
        {
            totalTimer = 0;
            awakeSpeed = 0;
            startSpeed = 1;

            _currentSpeed = awakeSpeed;

            // reset all iterators
            _curIncimentStage = 0;
            _curLoopStage = 0;

            // A cleared stage takes a new start speed the next time it is used.
            for (int i = 0; i < IncrimentStages.Length; i ++ )
            {
                if (IncrimentStages[i] != null)
                {
                    IncrimentStages[i].ResetRuntime();
                }
            }

            for (int i = 0; i < LoopStages.Length; i++)
            {
                if (LoopStages[i] != null)
                {
                    LoopStages[i].ResetRuntime();
                }
            }
        }

        /// <summary>
        /// Maps the average past score, taken as a fraction of the best score, through the curve.
        /// Example: an average of 50 and a maximum of 200 give 0.25, so the result is the curve at
        /// 0.25. With no history the fraction is 0, and 0 is returned without evaluating the curve.
        /// </summary>
        public float GetDifficultySpeed()
        {
            float difficultyFinalSpeed = 0;
            float fScoreFactor = SaveData.Instance.statScore.NormalisedAverage();

            if (fScoreFactor > 0)
            {
                difficultyFinalSpeed = difficultySpeedCurve.Evaluate(fScoreFactor);
            }
                

            return difficultyFinalSpeed;
        }

        bool _isRunning = false;
        bool _disabled = true;

        /// <summary>
        /// Eases to startSpeed over half a second. When that transition ends, Update's
        /// SetCurrentSpeed begins following the mode speed. Passing true first resets everything
        /// through Start.
        /// </summary>
        public void StartScrolling(bool resetTimes = false)
        {
            if (resetTimes)
            {
                Start();
            }

            SetTargetSpeed(startSpeed, 0.5f);

            // reset continue
            LevelManager.Instance.wasContinue = false;
            
            // get additional speed from past performance
            // at the start
            GetDifficultySpeed();

            _isRunning = true;
            _disabled = false;
        }

        /// <summary>
        /// Drops the speed to zero at once and cancels any transition. Setting _disabled makes the
        /// override calls ignore requests until scrolling starts again.
        /// </summary>
        public void StopScrolling()
        {
            SetTargetSpeedInstant(0);
            _isRunning = false;
            _disabled = true;
        }

		/// <summary>
		/// The sections and images move on every frame, even when stopped, using whatever
		/// _currentSpeed holds (0 after StopScrolling). Only the timer and speed following depend
		/// on _isRunning.
		/// </summary>
		protected void Update()
		{
            #region Control
                if (_isRunning)
                {
                    totalTimer += Time.deltaTime;
                    SetCurrentSpeed();
                }        
            #endregion

            ScrollSections();
            ScrollImages();          
		}

        #region SpeedControl
        /// <summary>
        /// Pauses the timer and speed following, then eases to the given speed. Nothing happens
        /// while scrolling is stopped.
        /// </summary>
        public void SetOverrideSpeed(float overrideSpeed, float transitionTime)
        {
            if (_disabled)
            {
                return;
            }

            _isRunning = false;
            SetTargetSpeed(overrideSpeed, transitionTime);
        }
        /// <summary>
        /// Eases back to the mode speed as it stands now and resumes following. In staged modes,
        /// reading that speed also adds one frame's time to the current stage.
        /// </summary>
        public void DisableOverride(float transitionTime)
        {
            if (_disabled)
            {
                return;
            }

            _isRunning = true;
            SetTargetSpeed(GetCurrentSpeed(), transitionTime);
        }

        /// <summary>
        /// Skipped while a transition coroutine runs or when the debug flag is off. The factor
        /// deltaTime × 20 closes about a third of the gap per frame at 60 fps, so the speed trails
        /// the target smoothly.
        /// </summary>
        private void SetCurrentSpeed()
        {
            if (!debug_RunSpeedChange)
            {
                return;
            }

            if (settingSpeedRoutine != null)
            {
                return;
            }

            _currentSpeed = Mathf.Lerp(_currentSpeed, GetCurrentSpeed(), Time.deltaTime * 20);
            
        }

        
        /// <summary>
        /// In staged modes each call advances the current stage by deltaTime, so it must run once
        /// per frame to keep stage timing right.
        /// </summary>
        private float GetCurrentSpeed()
        {

            switch (TimerType)
            {
                // Example: start 1, final 3 and 40 s. At 20 s the speed is 1 + 2 × 0.5 = 2, and
                // after 40 s it stays at 3.
                case ScrolltimerType.LinearIncriment:
                    // Example: start 1, final 3, 40 s. At 20 s the speed is 1 + 2 × 0.5 = 2, and
                    // after 40 s it stays at 3.
                    return startSpeed + 
                                    (finalSpeed - startSpeed)
                                    * (Mathf.Clamp(totalTimer, 0 , timeToReachFinal) / timeToReachFinal);

                default:
                    CurrentStageTimer().AddTime(Time.deltaTime);
                    if (CurrentStageTimer().IsComplete())
                    {
                        CurrentStageIndex++;
                        // The next stage starts its time again and takes its start speed now, at
                        // the moment of the handover.
                        CurrentStageTimer().ResetRuntime();
                        CurrentStageTimer().Init();
                    }
                    return CurrentStageTimer().CurrentSpeed();

            }
        }

        /// <summary>
        /// Returns a relative speed between 1 and SpeedCurrent/startSpeed. Example: startSpeed 1,
        /// SpeedCurrent 3 and factor 0.5 give Lerp(1, 3, 0.5) = 2, so 2.
        /// </summary>
        public float ScrollMultiplier (float scrollSpeedFactor)
        {
            return Mathf.Lerp(startSpeed, SpeedCurrent, scrollSpeedFactor) / startSpeed;
        }

        #endregion

        #region Holders
        /// <summary>
        /// Each child moves along this manager's up axis by speed times frame time, so sections
        /// parented through HoldSection scroll together.
        /// </summary>
        void ScrollSections()
        {
            int sectionCount = SectionsHolderTransform.childCount;
            for (int i = 0; i < sectionCount; i++)
            {
                SectionsHolderTransform.GetChild(i).localPosition -= transform.up * _currentSpeed * Time.deltaTime;
            }
        }

        /// <summary>
        /// Each image gets this frame's distance and applies its own multiplier and pixel scale.
        /// </summary>
        void ScrollImages()
        {
            for (int i = 0; i < scrollingBackgrounds.Length; i++)
            {
                scrollingBackgrounds[i].ScrollTextureDifference(_currentSpeed * Time.deltaTime);
            }
        }

        /// <summary>
        /// The new texture is assigned through the first section that has an OldSectionController.
        /// Every such section then recalculates its border size. Children without that component
        /// are logged and skipped.
        /// </summary>
        public void UpdateBorderMaterials(Texture2D texture)
        {
            bool done = false;
            foreach (Transform child in SectionsHolderTransform)
            {
                OldSectionController section = child.gameObject.GetComponent<OldSectionController>();
                if (section != null)
                {
                    if (!done)
                    {
                        section.MyBorder.baseMaterial.mainTexture = texture; 
                        done = true;
                    }
                    section.MyBorder.SetMaterialToSize();
                }
                else
                {
                    Debug.Log("non standard section. cannot update border");
                }

                
            }
        }

        /// <summary>
        /// Parenting to the holder is what makes ScrollSections move the section.
        /// </summary>
        public void HoldSection(Transform section)
        {
            if (section != null)
            {
                section.transform.SetParent(SectionsHolderTransform);
            }
        }
        #endregion
        #endregion

        #region SpeedForBackgrounds
        /// <summary>
        /// Stops any running transition first, so only one coroutine ever owns the speed.
        /// </summary>
        void SetTargetSpeed(float targetSpeed, float transitionTime = 0.5f)
        {
            StopSettingSpeed();

            settingSpeedRoutine = SetSpeedTo(targetSpeed, transitionTime);
            StartCoroutine(settingSpeedRoutine);
        }
        void SetTargetSpeedInstant(float targetSpeed)
        {
            StopSettingSpeed();
            _currentSpeed = targetSpeed;

        }

        void StopSettingSpeed()
        {
            if (settingSpeedRoutine != null)
            {
                StopCoroutine(settingSpeedRoutine);
            }
            settingSpeedRoutine = null;
        }

        /// <summary>
        /// Waits one frame before the first step, then lerps from the starting speed. Example: 0 to
        /// 1 over 0.5 s gives 0.5 after 0.25 s, and the last step lands exactly on the target. With
        /// overTime 0 the speed is set at once, without yielding.
        /// </summary>
        IEnumerator SetSpeedTo(float target, float overTime)
        {
            float counter = 0;
            float initialSpeed = _currentSpeed;

            if (overTime == 0)
            {
                _currentSpeed = target;
            }
            else
            {
                while (counter < overTime)
                {
                    yield return null;
                    counter += Time.deltaTime;
                    if (counter < overTime)
                    {
                        _currentSpeed = Mathf.Lerp(initialSpeed, target, counter / overTime);
                    }
                    else
                    {
                        _currentSpeed = target;
                    }
                }   
            }

            // Clearing the handle lets SetCurrentSpeed resume following the mode speed.
            settingSpeedRoutine = null;
        }
        #endregion
}
