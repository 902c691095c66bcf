/*
 * Chooses the next section prefab for a spawner. Regular sections come from an ordered list of
 * stages, each used for a set number of picks before moving on. Special and transition sections
 * come from their own stages. A Stage avoids picking the same section twice in a row.
 * SetCurrentSectionType selects the pool, and SetForSpecial pauses stage progress.
 */
using UnityEngine;
using System;

public class SectionsCreator : Sections_SpawnerBase
{
    public enum SectionType
    {
        Regular,
        Transition,
        Special
    }
    SectionType curSectionType = SectionType.Regular;

    [Serializable]
    public class Stage
    {
        public scrollableSection[] Sections;
        public int NumberOfSectionsForStage = 1;

        int mSectionsUsed = 0;
        int mLastSectionUsed = -1;

        public bool SectionComplete
        {
            get {
                return mSectionsUsed >= NumberOfSectionsForStage;
            }
        }

        /// <summary>
        /// Rolls a random index and steps it on by one when it matches the last pick, wrapping to
        /// 0: with 3 sections, last pick 2 and a roll of 2, the result is 0. With a single section
        /// the same one repeats.
        /// </summary>
        int RandomSectionIndex
        {
            get {
                int currentIndex = UnityEngine.Random.Range(0, Sections.Length);
                if (currentIndex == mLastSectionUsed) {
                    currentIndex++;
                }

                if (currentIndex >= Sections.Length) {
                    currentIndex = 0;
                }

                mLastSectionUsed = currentIndex;

                return currentIndex;
            }
        }

        public scrollableSection GrabRandomSection
        {
            get {
                if ( Sections.Length <= 0 ) {
                    Debug.LogError("[Section Stage] This stage has no sections to grab");
                    return null;
                }
                // Counts the pick before choosing, so SectionComplete becomes true right after the
                // NumberOfSectionsForStage-th pick.
                mSectionsUsed++;
                return Sections[RandomSectionIndex];
            }
        }

        /// <summary>
        /// Does not count toward stage completion, but still updates the last-pick record used to
        /// avoid repeats.
        /// </summary>
        public scrollableSection GrabRandomSection_DontIncriment
        {
            get {
                if (Sections.Length <= 0) {
                    Debug.LogError("[Section Stage] This stage has no sections to grab");
                    return null;
                }

                return Sections[RandomSectionIndex];
            }
        }
    }
    public Stage[] Stages;

    public Stage specialStage;
    public Stage transitionSection;

    protected int _mCurrentStage = 0;
    public bool DoIncriment = true;

    Stage CurStage
    {
        get {
            return Stages[mCurrentStage];
        }
    }

    int mCurrentStage
    {
        get {
            return _mCurrentStage;
        }
        set {
            // Out-of-range values are refused with a warning, so the index stops at the last
            // stage. There SectionComplete stays true, and each later regular pick logs the
            // warning again.
            if( value >= 0 && Stages.Length > value ) {
                _mCurrentStage = value;
            } else {
                Debug.LogWarning("Reached Max stages");
            }
        }
    }

    // ~~~~~~~~~~~~  Interface ~~~~~~~~~~~~~~~//
    public void SetCurrentSectionType( SectionType type )
    {
        curSectionType = type;
    }
    // ~~~~~~~~~~~~  Class controlls ~~~~~~~~~//
    protected override void Init()
    {
        // With no stages the component removes itself, since CurStage would index an empty array.
        if (Stages == null || Stages.Length == 0) {
            Debug.LogError("[SectionCreator] Prefabs set up, destroying now");
            GameObject.DestroyImmediate(this);
        }
    }

    protected override scrollableSection NextSectionPrefab()
    {
        switch (curSectionType) {
        case SectionType.Special:
            return specialStage.GrabRandomSection;

        case SectionType.Transition:
            return transitionSection.GrabRandomSection;

        case SectionType.Regular:
        default:
            // Example: with NumberOfSectionsForStage 3, picks one to three come from stage 0 and
            // the fourth moves to stage 1. While DoIncriment is false the stage neither advances
            // nor counts picks.
            if (DoIncriment) {
                if (CurStage.SectionComplete) {
                    mCurrentStage++;
                }
                return CurStage.GrabRandomSection;
            } else {
                return CurStage.GrabRandomSection_DontIncriment;
            }
        }
    }

    protected override int _StagesReached()
    {
        return _mCurrentStage;
    }

    public override void SetForSpecial( bool specialActive )
    {
        DoIncriment = !specialActive;
    }
}
