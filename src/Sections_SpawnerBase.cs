using UnityEngine;

/// <summary>
/// Spawns sections at its own position and keeps them stacked: each new one starts at the top of
/// the last, and a new one is made once that top has scrolled below the spawner. Subclasses pick
/// the prefabs and keep the stage count.
/// </summary>
public abstract class Sections_SpawnerBase : MonoBehaviour
{
    public static Sections_SpawnerBase Instance;

    /// <summary>
    /// The newest section, the top of the stack; null after a reset until the next spawn.
    /// </summary>
    scrollableSection current;

    protected abstract void Init();
    protected abstract scrollableSection NextSectionPrefab();
    protected abstract int _StagesReached();
    public abstract void SetForSpecial(bool specialActive);

    void Awake()
    {
        Instance = this;
        Init();
    }

    /// <summary>
    /// The first section is made in Start rather than Awake, since its content looks up other
    /// scene singletons as it wakes.
    /// </summary>
    void Start()
    {
        SpawnSection(false);
    }

    void Update()
    {
        if (current != null && current.NextPosition().y < transform.position.y)
        {
            SpawnSection(true);
        }
    }

    /// <summary>
    /// Without afterCurrent the section starts the stack at the spawner; this is skipped while a
    /// stack already exists, so two clears in one frame still leave a single first section.
    /// </summary>
    public void SpawnSection(bool afterCurrent)
    {
        if (!afterCurrent && current != null)
        {
            return;
        }

        scrollableSection prefab = NextSectionPrefab();
        if (prefab == null)
        {
            return;
        }

        Vector3 position = afterCurrent && current != null ? current.NextPosition() : transform.position;
        scrollableSection section = Instantiate(prefab, position, Quaternion.identity);
        ScrollManager.Instance.HoldSection(section.transform);
        DebugHelper.SectionRecording_RecordSection(prefab.name);
        current = section;
    }

    /// <summary>
    /// Removes every held section, at the end of this frame, so the next SpawnSection(false) starts
    /// a fresh stack.
    /// </summary>
    public void ClearCurrentSectionForReset()
    {
        foreach (Transform section in ScrollManager.Instance.SectionsHolderTransform)
        {
            Destroy(section.gameObject);
        }
        current = null;
    }

    public int StagesReached()
    {
        return _StagesReached();
    }
}
