using Firebase.Database;
using UnityEngine;

/// <summary>
/// The cloud copy of the save, kept per device. It is read once as the manager wakes, and Instance
/// makes the manager on first use, since the first save load can come from any Awake.
/// </summary>
public class FirebaseManager : MonoBehaviour
{
    static FirebaseManager _instance;

    public static FirebaseManager Instance
    {
        get
        {
            if (_instance == null)
            {
                new GameObject("FirebaseManager").AddComponent<FirebaseManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The save JSON read from the cloud at start; null when there is none.
    /// </summary>
    public string LoadedData;

    DatabaseReference UserData
    {
        get
        {
            return FirebaseDatabase.DefaultInstance.RootReference.Child("users")
                .Child(SystemInfo.deviceUniqueIdentifier);
        }
    }

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
        LoadedData = UserData.GetValueAsync().Result.GetRawJsonValue();
    }

    public void SaveData(string json)
    {
        UserData.SetRawJsonValueAsync(json);
    }
}
