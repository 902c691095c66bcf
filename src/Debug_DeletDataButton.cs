/*
 * Offers one method that asks SaveData to clear its data.
 */
using UnityEngine;

public class Debug_DeletDataButton : MonoBehaviour
{
    public void DeleteData()
    {
        SaveData.Instance.DEBUG_ClearData();
    }
}
