/*
 * AdsAvailable always returns true, and ShowAd passes true to the callback at once, if one is
 * given, without showing anything.
 */
using UnityEngine;


public class AdManagerOld
{
    public static bool AdsAvailable()
    {
        return true;
    }

    public static void ShowAd(System.Action<bool> completedCallback)
    {
        System.Action<bool> onFinished = delegate (bool complete)
        {
            if (completedCallback != null)
            {
                completedCallback(complete);
            }
        };

        onFinished(true);
    }
}
