/*
 * Runs a timed shield whose activation moment is stored in SaveData, so it persists across
 * sessions. All time checks use UnbiasedTime rather than the system clock. The shield counts as
 * active for shieldActiveDuration seconds after ActivateShield.
 */
using System;
using UnityEngine;

public class ShieldManager : MonoBehaviour
{
    private static ShieldManager m_Instace = null;

    [SerializeField, Tooltip("Duration in seconds - default 900 seconds - 15 minutes")]
    private int shieldActiveDuration = 900;

    [Tooltip("How many time can the shield be hit before is gets deactivated?")]
    public int hitCount = 1;

    [Tooltip("Once the shield has been removed, how long should we ignore collisions with enemies for? (in seconds)")]
    public float gracePeriodDuration = 2f;

    public static ShieldManager Instance
    {
        get
        {
            if (m_Instace == null)
            {
                m_Instace = FindObjectOfType<ShieldManager>();

                if (m_Instace == null)
                { 
                    Debug.LogError("ERROR: No Shield Manager in scene!");
                }
            }
            return m_Instace; 
        }
    }

    public void ActivateShield()
    {
        SaveData.Instance.ShieldLastActivatedTime = UnbiasedTime.Instance.Now();
    }

    /// <summary>
    /// A never-activated shield stores MinValue, and 900 s after MinValue is long past, so the
    /// result is false.
    /// </summary>
    public bool IsShieldActived()
    {
        DateTime activationTime = SaveData.Instance.ShieldLastActivatedTime;

        // compare the end of the duration with the cancel time
        if (activationTime.AddSeconds(this.shieldActiveDuration) > UnbiasedTime.Instance.Now())
        {
            // shield still active
            return true;
        }
        else
        {
            return false;
        }    
    }
    /// <summary>
    /// Returns 0 when the shield was never activated. Once it expires the result goes negative:
    /// activated 1000 s ago with 900 s duration gives -100. Activated 100 s ago gives 800.
    /// </summary>
    public int SecondsRemaining()
    {
        DateTime activationTime = SaveData.Instance.ShieldLastActivatedTime;
        if (activationTime == DateTime.MinValue)
        {
            return 0;
        }
        
        DateTime endTime = activationTime.AddSeconds(this.shieldActiveDuration);
        return (int)(endTime -  UnbiasedTime.Instance.Now()).TotalSeconds;
    }
}
