/*
 * Holds the player's persistent progress and settings as one lazily loaded object, which
 * SaveManager reads from and writes to a JSON file under a fixed name. The first read of Instance
 * calls Load, and Load falls back to fresh defaults when no file loads or when the stored version
 * is below VERSION. Fields marked Exclude are session-only counters or views over stored fields.
 * Each DateTime is stored as a long from ToBinary, with -1 meaning never set. AutoSave and
 * SetDirty stamp the version and time on Instance before writing it, and several setters notify
 * LevelManager.
 */
using System;
using System.Collections.Generic;
using Mirevik.Utilities;
using TinyJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public class SaveData
{
    /// <summary>
    /// Load discards any file whose lastSaveVersion is below this value and replaces it with
    /// defaults, so raising it wipes existing saves.
    /// </summary>
    public const int VERSION = 4;

    private const string saveFileName = "PlayerDataFile";

    // cached instance
    private static SaveData _instance;

    // persistent game data
    public int gamesPlayed = 0;

    /// <summary>
    /// Excluded from the JSON, so this and the other Session counters start from zero on every
    /// launch.
    /// </summary>
    [Exclude]
    public int gamesPlayedSession = 0;

    public int shareCount = 0;

    public int highestLevel = 0;
    
    [Exclude]
    public int highestLevelSession = 0;  

    public int adsWatched = 0;

    public bool notificationsActive = false;

    public bool notificationsAsked = false;

    public bool hasBeenRated = false;

    public int lastDefaultOffer = 0;

    public int lastSpecialOffer = 0;

    public int lastOffer = 0;

    public bool seenWelcomeOffer = false;

    public bool seenFirstGift = false;

    public int numRateUsOffersDeclined = 0;

    public long gameSecondsPlayed = 0;

    [Exclude]
    public long gameSecondsPlayedSession = 0;

    // purchasable
    public int specialOverrideCount = 0;
    public bool hasBoughtCharacter = false;
    public int NumFreeChests = 0;
    public int HighScore = 0;
    public int wheelDuplicateCount = 0;
    
    /// <summary>
    /// Include makes TinyJSON write this private field; it is reached through TotalStars, and
    /// totalPoints through TotalPoints, whose setters raise change events.
    /// </summary>
    [Include]
    int totalStars = 0;
    
    [Include]
    int totalPoints = 0;

    public bool vipPass = false;

    public int nextEarnClams = 0;

    public int nextfreeGiftReminder = 0;

    public int nextUpsellWorldBuy = 0;

    public int nextRateUs = 0;

    public Dictionary<string, int> characterPlayCounts = new Dictionary<string, int>();
    public List<int> localBestScores = new List<int>();

    public string curCharacterName = string.Empty;

    // character unlocks
    public Dictionary<string, bool> characterUnlocks = new Dictionary<string, bool>();

    /// <summary>
    /// Each of these holds DateTime.ToBinary output, or -1 for never set; the matching property
    /// getters turn -1 into MinValue or Now.
    /// </summary>
    public long serialisedNextFreeChest = -1;
    public long serialisedDoubleClamTime = -1;
    public long serialisedNextRateUs = -1;
    public long serialisedNextRobberUpsell = -1;
    public long serialisedShieldLastActivatedTime = -1;

    [Exclude]
    public Dictionary<int, System.DateTime> adTimers = new Dictionary<int, System.DateTime>();

    public Dictionary<int, long> serialisedAdTimers = new Dictionary<int, long>();

    public long serialisedLastSaveTime = -1;

    public long lastSaveVersion = 1;

    [TypeHint]
    public MinMaxAvgIntContainer statScore = new MinMaxAvgIntContainer();

    [TypeHint]
    public MinMaxAvgIntContainer statStars = new MinMaxAvgIntContainer();

    [TypeHint]
    public MinMaxAvgFloatContainer statPlayTime = new MinMaxAvgFloatContainer();

    /// <summary>
    /// Re-creates the stat containers and collections, then unlocks "Pacific" so a fresh save
    /// always has one playable character.
    /// </summary>
    public SaveData()
    {
        statScore = new MinMaxAvgIntContainer();
        statStars = new MinMaxAvgIntContainer();
        statPlayTime = new MinMaxAvgFloatContainer();

        localBestScores = new List<int>();
        characterPlayCounts = new Dictionary<string, int>();
        characterUnlocks = new Dictionary<string, bool>();

        // setup default data
        characterUnlocks.Add("Pacific", true);

        adsWatched = 0;
    }

    /// <summary>
    /// Loads from disk on first access only; later reads return the cached object until
    /// DEBUG_ClearData clears it.
    /// </summary>
    public static SaveData Instance 
    { 
        get
        { 
            if (_instance == null) 
            {
                Debug.Log("~~~Initial SaveData load");
                _instance = Load(); 
            }
            return _instance;
        } 
    }

    [Exclude]
    public bool HasRobber
    {
        get
        {   
            // A missing "Robber" entry counts as not unlocked.
            if(!this.characterUnlocks.ContainsKey("Robber"))
            {
                return false;
            }
            return this.characterUnlocks["Robber"];
        }
    }

    #region save/load

    // loads previously saved data
    // returns new instance with current version if load failed
    static SaveData Load()
    {
        SaveData data;

        // no save data found, return default data
        if (!SaveManager.TryLoadJSON(saveFileName, out data, "Save"))
        {
            data = new SaveData();
            data.SetSaveVersion();
        }
        else if (data.lastSaveVersion < VERSION)
        {
            Debug.LogError("** Stomping version to due mismiatch - Save? " + data.lastSaveVersion + " actual? " + VERSION);
            data = new SaveData();
            data.SetSaveVersion();
            SaveManager.SaveJSON(data, saveFileName, "Save");
        }
        return data;
    }

    /// <summary>
    /// Keeps the list sorted from highest to lowest and at most five entries long, assuming it held
    /// no more than five before. Example: with [90, 80, 70, 60, 50], adding 65 sorts to [90, 80,
    /// 70, 65, 60, 50], and the trailing 50 is dropped.
    /// </summary>
    public void AddNewLocalScore(int score)
    {
        this.localBestScores.Add(score);
        this.localBestScores.Sort(delegate(int s1, int s2) 
        {
            return s2.CompareTo(s1);
        }
        );

        if (this.localBestScores.Count > 5)
        {
            this.localBestScores.RemoveAt(this.localBestScores.Count  -1);
        }
    }

    public void SetDirty()
    {
        AutoSave();
    }
    #endregion

    /// <summary>
    /// Updates Instance rather than this object. The seconds totals drop the fraction (12.7 adds
    /// 12), while statPlayTime logs the full 12.7.
    /// </summary>
    public void TrackGameTime(float gameDuration)
    {
        Instance.gameSecondsPlayed += (long)gameDuration;
        Instance.gameSecondsPlayedSession += (long)gameDuration;
        Instance.statPlayTime.LogStat(gameDuration);
    }
    
    /// <summary>
    /// Returns true when this call records the character's first play and false on later plays.
    /// With no name given, it counts the current character.
    /// </summary>
    public bool LogCharacterPlay(string charName = null)
    {
        bool first = true;
        if (charName == null)
        {
            charName = Instance.currentCharacterName;
        }


        if (Instance.characterPlayCounts == null)
        {
            Instance.characterPlayCounts = new Dictionary<string, int>();
        }

        if (!this.characterPlayCounts.ContainsKey(charName))
        {           
            characterPlayCounts.Add(charName, 1);
        }
        else
        {
            this.characterPlayCounts[charName]++;
            first = false;
        }

        Debug.Log(string.Format("{0} plays {1}", charName, this.characterPlayCounts[charName]));
        
        return first;
    }

    /// <summary>
    /// True only while the current character's recorded play count is exactly 1; a character never
    /// logged gives false.
    /// </summary>
    public bool IsCharacterFirstRun()
    {
        if (Instance.characterPlayCounts == null)
        {
            Instance.characterPlayCounts = new Dictionary<string, int>();
        }
        
        if(Instance.characterPlayCounts.ContainsKey(Instance.currentCharacterName))
        {
            return characterPlayCounts[Instance.currentCharacterName] == 1;
        }
        return false;
    }

    /// <summary>
    /// Stamps the current version and time on Instance before writing it, which is what lets Load
    /// accept the file later.
    /// </summary>
    public void AutoSave()
    {
        Instance.SetSaveVersion();
        SaveManager.SaveJSON(Instance, saveFileName, "Save");
    }

    /// <summary>
    /// Clears the cached instance, overwrites the file with defaults and reloads the active scene,
    /// so the next Instance read loads those defaults.
    /// </summary>
    public void DEBUG_ClearData()
    {
        _instance = null;

        SaveData data = new SaveData();
        data.SetSaveVersion();
        SaveManager.SaveJSON(data, saveFileName, "Save");


        SceneManager.LoadScene(SceneManager.GetActiveScene().name); 
    }

    public void SetSaveVersion()
    {
        this.lastSaveTime = System.DateTime.Now;
        this.lastSaveVersion = VERSION;
    }

    /// <summary>
    /// Excluded because curCharacterName is the stored field. Every set fires FireCharacterChanged,
    /// even when the name is unchanged.
    /// </summary>
    [Exclude]
    public string currentCharacterName
    { 
        get
        {
            return this.curCharacterName;
        }
        set
        {
            this.curCharacterName = value;
            LevelManager.FireCharacterChanged();
        }
    }
   

    public void SetSpecialOvverideCount(int count)
    {
        this.specialOverrideCount = count;
    }


    /// <summary>
    /// Spends one override and returns true while any remain. At zero or below it returns false and
    /// clamps the count to 0.
    /// </summary>
    public bool UseSpecialOverrideCount()
    {
        if (this.specialOverrideCount > 0)
        {
            this.specialOverrideCount--;
            Debug.Log("Using Special Ovveride - " + this.specialOverrideCount + " plays left!");
            return true;
        }

        this.specialOverrideCount = 0;
        return false;
    }

    /// <summary>
    /// Runs after TinyJSON decodes the file, turning each stored long back into a DateTime and
    /// adding or overwriting entries by key.
    /// </summary>
    [AfterDecode]
    public void OnDeserialized()
    {
        foreach (KeyValuePair<int, long> item in this.serialisedAdTimers)
        {
            if (!this.adTimers.ContainsKey(item.Key))
            {
                this.adTimers.Add(item.Key, DateTime.FromBinary(item.Value));
            }
            else
            {
                this.adTimers[item.Key] = DateTime.FromBinary(item.Value);
            }
        }
    }

    /// <summary>
    /// Copies every ad timer into the stored dictionary by adding or overwriting. Keys that are no
    /// longer in adTimers are not removed.
    /// </summary>
    public void BeforeSerialize()
    {
        foreach (KeyValuePair<int, DateTime> item in this.adTimers)
        {
            if (!this.serialisedAdTimers.ContainsKey(item.Key))
            {
                this.serialisedAdTimers.Add(item.Key, item.Value.ToBinary());
            }
            else
            {
                this.serialisedAdTimers[item.Key] = item.Value.ToBinary();
            }
        }
    }

    /// <summary>
    /// An unset chest time reads as DateTime.MinValue, so FreeGiftAvailable is true until a time is
    /// assigned.
    /// </summary>
    [Exclude]
    public DateTime NextFreeChest
    {
        get
        {
            if (this.serialisedNextFreeChest != -1)
            {
                return DateTime.FromBinary(this.serialisedNextFreeChest);
            }
            return DateTime.MinValue;
        }

        set
        {
            this.serialisedNextFreeChest = value.ToBinary();
        }
    }

    [Exclude]
    public bool FreeGiftAvailable
    {
        get
        {
            return NextFreeChest < DateTime.Now;
        }
    }

    [Exclude]
    public DateTime DoubleClamTime
    {
        get
        {
            if (this.serialisedDoubleClamTime != -1)
            {
                return DateTime.FromBinary(this.serialisedDoubleClamTime);
            }
            return DateTime.MinValue;
        }

        set
        {
            this.serialisedDoubleClamTime = value.ToBinary();
        }
    }

    /// <summary>
    /// Unlike the chest and shield times, an unset value reads as the current time, so a check
    /// against Now sees it as already reached or due right away.
    /// </summary>
    [Exclude]
    public DateTime NextRateUs
    {
        get
        {
            if (this.serialisedNextRateUs != -1)
            {
                return DateTime.FromBinary(this.serialisedNextRateUs);
            }
            return DateTime.Now;
        }

        set
        {
            this.serialisedNextRateUs = value.ToBinary();
        }
    }

    [Exclude]
    public DateTime NextRobberUpsell
    {
        get
        {
            if (this.serialisedNextRobberUpsell != -1)
            {
                return DateTime.FromBinary(this.serialisedNextRobberUpsell);
            }
            return DateTime.Now;
        }

        set
        {
            this.serialisedNextRobberUpsell = value.ToBinary();
        }
    }

    /// <summary>
    /// The event fires only on a real change, so assigning the same total is silent.
    /// </summary>
    [Exclude]
    public int TotalStars
    {
        get
        {
            return this.totalStars;
        }
        set
        {
            if (value != this.totalStars)
            {
                this.totalStars = value;
                LevelManager.FireStarsChanged();
            }
        }
    }

    /// <summary>
    /// An unset time reads as MinValue, which ShieldManager treats as never activated.
    /// </summary>
    [Exclude]
    public DateTime ShieldLastActivatedTime
    {
        get
        {
            if (this.serialisedShieldLastActivatedTime != -1)
            {
                return DateTime.FromBinary(this.serialisedShieldLastActivatedTime);
            }
            return DateTime.MinValue;
        }

        set
        {
            this.serialisedShieldLastActivatedTime = value.ToBinary();
        }
    }

    [Exclude]
    public int TotalPoints
    {
        get
        {
            return this.totalPoints;
        }
        set
        {
            if (value != this.totalPoints)
            {
                this.totalPoints = value;
                LevelManager.FirePointsChanged();
            }
        }
    }

    /// <summary>
    /// Set by SetSaveVersion on every save; it reads MinValue only for data that has never been
    /// stamped.
    /// </summary>
    [Exclude]
    public DateTime lastSaveTime
    {
        get
        {
            if (this.serialisedLastSaveTime != -1)
            {
                return DateTime.FromBinary(this.serialisedLastSaveTime);
            }
            return DateTime.MinValue;
        }

        set
        {
            this.serialisedLastSaveTime = value.ToBinary();
        }
    }
}
