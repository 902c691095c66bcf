/*
 * A ScriptableObject for one playable character, holding its visual hookups, colours, localisation
 * keys, per-platform store IDs and purchase rules. The asset does not store its own unlock state:
 * Unlocked and Unlock go through CharacterManager, which keys saved data by the asset's name.
 * SetupPlayerObject and MakePlayerAnimate apply the character's look to a gameplay or interface
 * object, and UpdateIAP rebuilds the store IDs from the asset name.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewCharacter", menuName = "Characters/New Character")]
public class CharacterAsset : ScriptableObject
{
    /// <summary>
    /// Tells Unlock how the character was paid for; only Money sets the saved bought flag.
    /// </summary>
    public enum PurchaseCurrency
    {
        None,
        Money,
        InGameCurrencyType
    }
    /// <summary>
    /// PreUnlocked is the only value that Unlocked_Prev treats as unlocked.
    /// </summary>
    public enum PurchaseType
    {
        PreUnlocked,
        None,
        Money,
        InGameCurrency,
        MoneyAndInGameCurrency,
        GachaOnly
    }
    
    public bool inShortlist;
    public bool isOcean;

    [Header("Hookups")]
    public UpdateSceneForPlayer.SceneObjects sceneObjects;
    public UpdateSceneForPlayer.CoralSpriteObjects coralObjects;
    public UpdateSceneForPlayer.EnemyObjects enemyObjects;
    public RuntimeAnimatorController skinAnimator;
    public Sprite idleSprite;
    public GameObject fartPrefabOverride;
    public AudioClip jumpOverrideSFX;


    public int internalSortOrder = -1;
    public float minGameVersion = 1f;
    public Color cameraColor = Color.black;
    public Color beamColor = Color.black;
    
    public string storeInfoLocalisationID = string.Empty;
    public string storeInfoLocalisationID2 = string.Empty;

    [Header("IAP")]
    public string storePurchaseID = "Example";
    public string storePurchaseID_iOS = "com.TallaTo.OceansOdyssey.example";
    public string storePurchaseID_Google = "example";

    [Header("Rules")]
    public PurchaseType howToPurchase = PurchaseType.Money;
    public bool canShowGacha = true;
    public bool canShowStore = true;

    /// <summary>
    /// Looks the asset's name up in saved unlocks, so renaming an asset loses its saved state; on
    /// first lookup the manager stores Unlocked_Prev for it.
    /// </summary>
    public bool Unlocked
    {
        get { return CharacterManager.IsUnlocked(this); }
    }

    //being legacy set to prev unlocks will always count as unlocked.
    public bool Unlocked_Prev
    {
        get { return howToPurchase == PurchaseType.PreUnlocked; }
    }

    /// <summary>
    /// Always returns true; with Money it sets the bought flag first, then the manager records the
    /// unlock and marks the save dirty.
    /// </summary>
    public bool Unlock(PurchaseCurrency currencyUsed)
    {
        if (currencyUsed == PurchaseCurrency.Money)
        {
            SaveData.Instance.hasBoughtCharacter = true;
        }
        CharacterManager.UnlockCharacter(this);

        return true;
    }

    /// <summary>
    /// The gameplay path swaps the animator controller and jump clip when each is set. The
    /// interface path needs idleSprite: it sets it on the first SpriteRenderer in children, with
    /// the colour material when unlocked and greyscale otherwise.
    /// </summary>
    public void SetupPlayerObject(GameObject p, bool isUserInterface,bool isUnlocked = true)
    {
        if (!isUserInterface)
        {
            if (skinAnimator)
            {
                Animator a = p.GetComponent<Animator>();
                a.runtimeAnimatorController = skinAnimator;
            }
            PlayerController pc = p.GetComponent<PlayerController>();
            if (pc != null && jumpOverrideSFX != null)
                pc.OverrideJumpClip(jumpOverrideSFX);
        }
        else if (isUserInterface && idleSprite != null)
        {
            SpriteRenderer sr = p.GetComponentInChildren<SpriteRenderer>();
            if (sr != null)
            {
                sr.sprite = idleSprite;
                sr.material = isUnlocked ? UpdateSceneForPlayer.Instance.sprite_Material_Color : UpdateSceneForPlayer.Instance.sprite_Material_GreyScale;
            }
            else
            {
                Debug.LogWarning("Could not find the 'Sprite01' child object");
            }
        }
        else
        {
            Debug.LogWarning("Character does not have an idle sprite set.");
        }
    }

    /// <summary>
    /// Does nothing without skinAnimator; otherwise adds a new Animator, gives it the skin and
    /// fires the JumpLeft trigger at once.
    /// </summary>
    public void MakePlayerAnimate(GameObject p)
    {
        if (skinAnimator)
        {
            Animator a = p.AddComponent<Animator>();
            a.runtimeAnimatorController = skinAnimator;
            a.SetTrigger("JumpLeft");
        }
    }

    [ContextMenu("UpdateIAP")]
    public void UpdateIAP()
    {
        // For an asset named Shark this yields Shark, the fixed prefix plus Shark for iOS, and
        // shark for Google.
        storePurchaseID = name;
        storePurchaseID_iOS = $"com.TallaTo.OceansOdyssey.{name}";
        storePurchaseID_Google = name.ToLower();
    }
}
