using UnityEngine;

/// <summary>
/// Puts the section stages back to the start of a run before the level is cleared. Nothing in the
/// code says more about this class than that call, so it is the least certain one here: it turns
/// the special-mode hold on stage counting off (a death during a special never does) and lets the
/// spawner choose its starting stage again.
/// </summary>
public class Sections_StageManager : MonoBehaviour
{
    public static Sections_StageManager inst;

    void Awake()
    {
        inst = this;
    }

    public void ResetSections()
    {
        Sections_SpawnerBase.Instance.SetForSpecial(false);
        Sections_SpawnerBase.Instance.RestartStages();
    }
}
