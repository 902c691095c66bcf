// Replacement for the UnbiasedTime library: the members this game calls, written from its callers.
using System;

/// <summary>
/// The clock the game reads for shield and ad timers; on this machine the local time.
/// </summary>
public class UnbiasedTime
{
    static UnbiasedTime instance;

    public static UnbiasedTime Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UnbiasedTime();
            }
            return instance;
        }
    }

    public DateTime Now()
    {
        return DateTime.Now;
    }
}
