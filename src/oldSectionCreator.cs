/*
 * Picks the next section prefab for a spawner from SectionsStage pools. Regular picks come from
 * the current stage, which advances after enough picks and may mix in special sections. Special
 * and transition pools are drawn from directly, with specials turned off. A static counter makes
 * every run after the first in the same process start at stage 1. The chosen GameObject is
 * returned as its scrollableSection component.
 */
using UnityEngine;
using System;

public class oldSectionCreator : Sections_SpawnerBase {

    public enum SectionType
    {
        Regular,
        Transition,
        Special
    }
    SectionType curSectionType = SectionType.Regular;

    public SectionsStage[] Stages;
    public SectionsStage specialStage;
    public SectionsStage transitionSection;

    protected int _mCurrentStage = 0;
    public bool DoIncriment = true;

    /// <summary>
    /// Static, so it persists across instances and scene loads for the life of the process.
    /// </summary>
    static int numGames = 0;

    SectionsStage CurStage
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
            if (value >= 0 && Stages.Length > value) {
                _mCurrentStage = value;
            } else {
                Debug.LogWarning("Reached Max stages");
            }
        }
    }

    protected override int _StagesReached()
    {
        return _mCurrentStage;
    }

    // ~~~~~~~~~~~~  Interface ~~~~~~~~~~~~~~~//
    public void SetCurrentSectionType( SectionType type )
    {
        curSectionType = type;
    }

    // ~~~~~~~~~~~~  Class controlls ~~~~~~~~~//
    protected override void Init()
    {
        if (Stages == null || Stages.Length == 0) {
            Debug.LogError("[SectionCreator] Prefabs set up, destroying now");
            GameObject.DestroyImmediate(this);
        }

        // From the second Init on, play starts at stage 1; with only one stage the setter refuses
        // this and stage 0 is kept.
        if(numGames >= 1)
        {
            mCurrentStage = 1;
        }

        numGames++;
    }

    protected override scrollableSection NextSectionPrefab()
    {
        GameObject prefab;

        switch (curSectionType) {
        case SectionType.Special:
            // Special and transition pools always count the pick and never offer specials.
            prefab = specialStage.GrabRandomSection(true, false);
            break;
        case SectionType.Transition:
            prefab = transitionSection.GrabRandomSection(true, false);
            break;
        case SectionType.Regular:
        default:
            if (DoIncriment && CurStage.SectionComplete) {
                mCurrentStage++;
            }
            // Regular picks count only while DoIncriment is true, so a paused stage neither
            // advances nor moves closer to its first special.
            prefab = CurStage.GrabRandomSection(DoIncriment, true);
            break;
        }

        // A prefab without a scrollableSection component yields null.
        return prefab != null ? prefab.GetComponent<scrollableSection>() : null;
    }

    public override void SetForSpecial( bool specialActive )
    {
        DoIncriment = !specialActive;
    }
}

[System.Serializable]
public class SectionsStage
{
    [Header("Regular sections")]
    public GameObject[] Sections;

    [Header("Special sections")]
    public GameObject[] SpecialSections;

    [Range(0, 1)]
    public float chanceOfSpecial;
    public int minSpawnsBeforespecials;

    /// <summary>
    /// Regular picks since the last special; compared with minSpawnsBetweenSpecials once a first
    /// special has happened.
    /// </summary>
    int sectionsSinceSpecial = 0;
    bool firstSpecial = false;
    bool lastSectionWasSpecial = false;

    [Header("General Control")]
    public float SectionSpeed = 1;
    public int NumberOfSectionsForStage = 1;
    int mSectionsUsed = 0;
    int lastNormalSectionIndex = -1;

    public int minSpawnsBetweenSpecials = 3;

    private int lastSpecialSectionIndex = -1;

    public bool SectionComplete
    {
        get {
            return mSectionsUsed >= NumberOfSectionsForStage;
        }
    }

    // set index to be anouther pool if the index is the same as the last index.
    int RandomSectionIndex( GameObject[] array )
    {
        // When the roll equals the last regular index it steps on by one and wraps: with 4
        // entries, last index 3 and a roll of 3, the result is 0.
        int currentIndex = UnityEngine.Random.Range(0, array.Length);
        if (currentIndex == lastNormalSectionIndex) {
            currentIndex++;
        }

        if (currentIndex >= array.Length) {
            currentIndex = 0;
        }

        return currentIndex;
    }

    public GameObject GrabRandomSection(bool doIncriment = true, bool allowSpecials = false)
    {
        if (Sections.Length <= 0) {
            Debug.LogError("[Section Stage] This stage has no sections to grab");
            return null;
        }

        GameObject returnSection = GetRandomSection(allowSpecials);

        // Counted after the choice, so the special checks see the count from before this pick.
        if (doIncriment) {
            mSectionsUsed++;
        }

        return returnSection;
    }

    GameObject GetRandomSection(bool allowSpecials)
    {
        // return special section if appropriate, else find normal
        if (allowSpecials && SpecialSections.Length > 0) {
            // The first special needs at least minSpawnsBeforespecials counted picks before this
            // one; later specials need at least minSpawnsBetweenSpecials regular picks since the
            // last. Only then is chanceOfSpecial rolled. Example: with minSpawnsBetweenSpecials 3,
            // a special resets the count to 0, and the roll becomes possible again after three
            // regular picks.
            bool canSpawnFirstSpecial = !firstSpecial && !(mSectionsUsed < minSpawnsBeforespecials);
            bool canSpanwnAfterFirstSpecial = firstSpecial && !(sectionsSinceSpecial < minSpawnsBetweenSpecials);
            bool doSpecial = (canSpawnFirstSpecial || canSpanwnAfterFirstSpecial) && UnityEngine.Random.Range(0f, 1f) < chanceOfSpecial;

            if (doSpecial) {

                firstSpecial = true;
                sectionsSinceSpecial = 0; // DONT INCRIMENT THIS FOR SPECIAL SECTIONS.
                lastSectionWasSpecial = true;

                lastSpecialSectionIndex = RandomSectionIndex(SpecialSections);
                return SpecialSections[lastSpecialSectionIndex];
            }

        }

        // Every regular pick increments this, including picks from pools where specials are turned
        // off.
        sectionsSinceSpecial++;
        lastSectionWasSpecial = false;
        lastNormalSectionIndex = RandomSectionIndex(Sections);
        return Sections[lastNormalSectionIndex];
    }
}
