/*
 * A ScriptableObject singleton holding the character list and the gameplay and display prefabs,
 * with a static API over them. The instance is loaded lazily under a fixed name on first access.
 * The current character name and the unlock dictionary live on SaveData, keyed by asset name; the
 * methods read and change those entries and call SetDirty to mark the save for writing.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "NewCharacterManager", menuName = "Characters/Manager")]
public class CharacterManager : ScriptableObject
{
    private const string characterManagerName = "_CharacterManager";
    private static CharacterManager _instance = null;
    /// <summary>
    /// If loading fails, the Get_ properties return null, but IndexOf and the other static methods
    /// read the instance or the list with no such check.
    /// </summary>
    private static CharacterManager Instance
    { get
        {
            if (_instance == null)
                Mirevik.Utilities.ScriptableObjectInstance.InitSOInstance(out _instance, characterManagerName);
            return _instance;
        } }

    [SerializeField]
    CharacterAsset[] characters;
    [SerializeField]
    GameObject _gameplayPrefab;
    [SerializeField]
    GameObject _displayPrefab;
    
    static bool isSorted;

    /// <summary>
    /// These wrappers route every read and write to SaveData, so nothing about the player's choice
    /// is kept on this asset.
    /// </summary>
    static string currentCharacterName
    {
        get { return SaveData.Instance.currentCharacterName; }
        set { SaveData.Instance.currentCharacterName = value; }
    }
    static Dictionary<string, bool> _characterUnlocks
    {
        get { return SaveData.Instance.characterUnlocks; }
        set { SaveData.Instance.characterUnlocks = value; }
    }

    public static GameObject Get_Prefab_Gameplay
    {
        get { return Instance != null ? Instance._gameplayPrefab : null; }
    }
    public static GameObject Get_Prefab_Display
    {
        get { return Instance != null ? Instance._displayPrefab : null; }
    }
    public static CharacterAsset[] Get_AllCharacters
    {
        get { return Instance != null ? Instance.characters : null; }
    }
    
    /// <summary>
    /// Array.IndexOf gives -1 when the asset is not in the list.
    /// </summary>
    public static int IndexOf(CharacterAsset c)
    {
        return System.Array.IndexOf(Instance.characters, c);
    }
    /// <summary>
    /// Matches the saved name one by one; if none matches, the first character becomes current and
    /// is saved as such.
    /// </summary>
    public static CharacterAsset CurrentCharacter()
    {
        CharacterAsset[] chars = Get_AllCharacters;
        if (chars == null)
        {
            return null;
        }

        for (int i = 0; i < chars.Length; i++)
        {
            if (chars[i].name == currentCharacterName)
                return chars[i];
        }
        Debug.LogWarning("character name not in supplied list");
        SetAsCurrent(chars[0]);
        return chars[0];
    }
    /// <summary>
    /// Counts through Unlocked, which can add missing names to the save dictionary as it goes; for
    /// 10 characters with 3 unlocked this gives 3 and 10.
    /// </summary>
    public static void NumberUnlocked(out int numUnlocked, out int numtotal)
    {
        var chars = Get_AllCharacters;
        numtotal = chars.Length;
        numUnlocked = 0;
        for (int i = 0; i < chars.Length; i++)
        {
            if (chars[i].Unlocked)
                numUnlocked++;
        }
    }

    public static bool CharacterIsThisCurrentcharacter(CharacterAsset character)
    {
        return character.name == currentCharacterName;
    }
    /// <summary>
    /// The first query for a name stores Unlocked_Prev without marking the save dirty. Later edits
    /// to howToPurchase do not change names already stored.
    /// </summary>
    public static bool IsUnlocked(CharacterAsset character)
    {
        if (_characterUnlocks.ContainsKey(character.name))
        { return _characterUnlocks[character.name];}

        _characterUnlocks.Add(character.name, character.Unlocked_Prev);
        return character.Unlocked_Prev;
    }
    /// <summary>
    /// Counts true entries in the saved dictionary, so it can include names no longer listed and
    /// miss characters never queried, and may differ from NumberUnlocked.
    /// </summary>
    public static int GetUnlockCount()
    {
        int count = 0;
        foreach (var item in _characterUnlocks.Values)
        {
            if (item) count++;
        }
        return count;
    }
    /// <summary>
    /// Passing false for setDirty lets a caller unlock several characters and mark the save once.
    /// </summary>
    public static void UnlockCharacter(CharacterAsset character, bool setDirty = true)
    {
        if (_characterUnlocks.ContainsKey(character.name))
        {
            _characterUnlocks[character.name] = true;
        }
        else
        {
            _characterUnlocks.Add(character.name, true);
        }

        if (setDirty)
            SaveData.Instance.SetDirty();
    }
    public static void SetAsCurrent(CharacterAsset character)
    {
        currentCharacterName = character.name;
        SaveData.Instance.SetDirty();
    }
    /// <summary>
    /// Unlocks and selects in one step, with at most one dirty mark instead of the two that
    /// separate calls would make.
    /// </summary>
    public static void UnlockAndSetAsCurrent(CharacterAsset character, bool setDirty = true)
    {
        if (_characterUnlocks.ContainsKey(character.name))
        {
            _characterUnlocks[character.name] = true;
        }
        else
        {
            _characterUnlocks.Add(character.name, true);
        }
        currentCharacterName = character.name;
        if (setDirty)
            SaveData.Instance.SetDirty();
    }

    /// <summary>
    /// Returns 0 both for a match at the first slot and for no match, so callers cannot tell them
    /// apart.
    /// </summary>
    public static int CurrentCharacterIndex(CharacterAsset[] assets)
    {
        for (int i = 0; i < assets.Length; i++)
        {
            if (assets[i].name == currentCharacterName)
                return i;
        }
        Debug.LogWarning("character name not in supplied list");        
        return 0;
    }
    /// <summary>
    /// Ignores the saved current name and looks for an asset named Robber.
    /// </summary>
    public static int CurrentRobberIndex(CharacterAsset[] assets)
    {
        for (int i = 0; i < assets.Length; i++)
        {
            if (assets[i].name == "Robber")
                return i;
        }
        Debug.LogWarning("character name not in supplied list");
        return 0;
    }
}
