using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// button that deletes all saved data
/// </summary>
public class DebugButton : MonoBehaviour
{
    /// <summary>
    /// clear data
    /// </summary>
    public void BUTTON_DeleteData()
    {
        SaveData.Instance.DEBUG_ClearData();
    }

    /// <summary>
    /// Debug button that grants 100 stars.
    /// </summary>
    public void BUTTON_AddStars()
    {
        SaveData.Instance.TotalStars += 100;
    }
}
