using UnityEngine;

/// <summary>
/// Puts the section stages back to the start of a run before the level is cleared. The stage
/// progress lives in the spawner's runtime state (its stage index and each stage's counts), which
/// only a fresh spawner has, so the spawner is replaced by a copy of its scene settings, as a scene
/// reload would do; its Init then picks the starting stage and its Start makes the first section.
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
        GameObject old = Sections_SpawnerBase.Instance.gameObject;
        GameObject fresh = Instantiate(old, old.transform.parent);
        fresh.name = old.name;
        // The copy keeps the settings only; a special still running must not hold its counting.
        Sections_SpawnerBase.Instance.SetForSpecial(false);
        old.SetActive(false);
        Destroy(old);
    }
}
