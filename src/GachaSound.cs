/*
 * Plays a click sound on each strip index change, cycling through clickSounds and raising the
 * pitch when changes come close together.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaSound : MonoBehaviour
{
    public AudioSource mySource;
    public AudioClip[] clickSounds;
    public bool ignoreFirst = true;
    [Range(0, 0.5f)]
    public float maxGapForFullSound = 0.1f;
    [Range(1, 3)]
    public float fullSpeedPitchAmount = 3;
    [Range(0, 10)]
    public int skipClicks = 3;

    float lastSetTime = 0;
    bool firstIgnored = false;
    bool firstSet = false;
    int lastIndex = 0;
    int numSkips = 0;

    public void setToIndex(int index)
    {
        if (ignoreFirst && firstIgnored == false)
        {
            firstIgnored = true;
            return;
        }

        // The first counted call uses the full gap, which gives pitch 1. A 0.05 s gap with a 0.1 s
        // limit gives 0.5, so the pitch is Lerp(1, 3, 0.5) = 2.
        var timeDif = firstSet ? Time.time - lastSetTime : maxGapForFullSound;
        var pitchNormalised = 1 - Mathf.Clamp01(timeDif / maxGapForFullSound);
        lastSetTime = Time.time;

        firstSet = true;

        // With skipClicks at 3, the counter cycles 0, 1, 2, so one click in three plays, while
        // lastIndex still advances on every call.
        bool skip = false;
        if(skipClicks > 0)
        {
            skip = numSkips == 0 ? false : true;
            numSkips++;
            if(numSkips >= skipClicks)
            {
                numSkips = 0;
            }
        }

        if (!skip)
        {
            mySource.pitch = Mathf.Lerp(1, fullSpeedPitchAmount, pitchNormalised);
            mySource.PlayOneShot(clickSounds[lastIndex]);            
        }

        lastIndex = nextIndex(lastIndex, clickSounds);
    }

    int nextIndex(int curIndex, System.Array array)
    {
        curIndex++;
        if(curIndex >= array.Length)
        {
            curIndex = 0;
        }
        return curIndex;
    }
}
