/*
 * Settings asset holding the prefab references for enemies, coral and decorations. The static
 * Settings property loads it from a Resources asset named by settingsFileName on first use and
 * caches it. If loading yields null, Settings returns null and each later access tries to load
 * again.
 */
using UnityEngine;

public class ObjectPrefabHolder : ScriptableObject
{
    private static ObjectPrefabHolder _settings = null;
    const string settingsFileName = "ObjectPrefabSettings";

    [HeaderSeperatedAttribute("Enemies")]
    public GameObject Crab;
    public GameObject JellyFish;
    public GameObject Eel_Drop;

    [HeaderSeperatedAttribute("Corals")]
    public GameObject CoralPrefab;

    [HeaderSeperatedAttribute("Aesthetics")]
    public GameObject Aesthetic_01;
    public GameObject Aesthetic_02;
    public GameObject Aesthetic_03;

    public static ObjectPrefabHolder Settings
    {
        get
        {
            if (_settings == null) {
                InitAPI();
            }
            return _settings;
        }
        private set
        {
            _settings = value;
        }
    }

    private static void InitAPI()
    {
        try {
            _settings = (ObjectPrefabHolder)Resources.Load(settingsFileName, typeof(ObjectPrefabHolder));
        } catch (System.Exception e) {
            Debug.Log("[Prefab settings] Error getting Settings in InitAPI: " + e.Message);
        }
    }

}
