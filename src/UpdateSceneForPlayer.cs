/*
 * Re-skins the level for a character. It swaps the background prefab, scrolling textures, camera
 * colour and light-beam colours. It also resolves coral sprites, coral explosion assets and enemy
 * animators, each falling back to an inspector default when the character leaves it empty. Corals
 * and enemies register in sets, are told to refresh after each change, and then read the resolved
 * assets through the getters. The world is set at Start and again whenever the level manager's
 * character-changed event fires; locked characters are shown greyscale with white beams.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpdateSceneForPlayer : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so the most recently awakened instance wins; SetWorldToCharacter does nothing
    /// while it is null.
    /// </summary>
    public static UpdateSceneForPlayer Instance = null;

    [System.Serializable]
    public class SceneObjects {
        public GameObject background;
        public Sprite scroller01;
        public Sprite scroller02;
        public Texture2D borderMaterial;
    }

    [System.Serializable]
    public class CoralSpriteObjects {
        public Sprite red;
        public Sprite[] redExplode;
        public GameObject redExplodeParticle;

        public Sprite orange;
        public Sprite[] orangeExplode;
        public GameObject orangeExplodeParticle;

        public Sprite purple;
        public Sprite[] purpleExplode;
        public GameObject purpleExplodeParticle;

        public Sprite yellow;
        public Sprite[] yellowExplode;
        public GameObject yellowExplodeParticle;
    }

    [System.Serializable]
    public class EnemyObjects {
        public RuntimeAnimatorController jellyAnimatorOverride;
        public RuntimeAnimatorController crabAnimatorOverride;
        public RuntimeAnimatorController bombAnimatorOverride;
    }

    public ScrollingImage scrollImage_Border;
    public ScrollingImage scrollImage_background01;
    public ScrollingImage scrollImage_background02;

    public GameObject backgroundObject;
    private Renderer backGroundRenderer;
    
    public ParticleSystem lightBeams;
    public Material sprite_Material_Color;
    public Material sprite_Material_GreyScale;
    public Shader scroller_Shader_Color;
    public Shader scroller_Shader_GreyScale;

    public SceneObjects DefaultSceneObjects;
    public CoralSpriteObjects DefaultCoralObjects;
    public EnemyObjects DefaultEnemyAnimators;

    private bool _firstSet = false;

    /// <summary>
    /// Resolved per-character assets, filled field by field from the character or the defaults; the
    /// coral and enemy getters read only these.
    /// </summary>
    private CoralSpriteObjects _currentCoralObjects = new CoralSpriteObjects();
    private EnemyObjects _currentEnemyAnimators = new EnemyObjects();

    /// <summary>
    /// Filled by coral and enemy components through the register methods; objects that deregister
    /// are no longer faded or refreshed.
    /// </summary>
    private HashSet<CoralSpriteOverride> activeCoral = new HashSet<CoralSpriteOverride>();
    private HashSet<EnemyAnimatorOverride> activeEnemies = new HashSet<EnemyAnimatorOverride>();
    public float coralFadeTime = .5f;

    /// <summary>
    /// Fades only corals whose GameObject is active, over coralFadeTime seconds.
    /// </summary>
    public void setAllCoralsVisible(bool visible) {
        foreach (CoralSpriteOverride obj in activeCoral)
        {
            if(obj.gameObject.active) obj.Fadedisplay(visible, coralFadeTime);
        }
    }

    public void CoralRegister(CoralSpriteOverride obj) {
        if (!activeCoral.Contains(obj)) {
            activeCoral.Add(obj);
        }
    }
    public void CoralDeRegister (CoralSpriteOverride obj) {
        if (activeCoral.Contains(obj)) {
            activeCoral.Remove(obj);
        }
    }
    private void UpdateAllCorals () {
        foreach (CoralSpriteOverride coral in activeCoral) {
            // Inactive corals are skipped but stay in the set, so they are refreshed again on
            // later updates once active.
            if (coral.gameObject.activeSelf) {
                coral.UpdateDisplay();
            }
        }
    }
    /// <summary>
    /// Returns the resolved sprite for the colour. An unmatched enum value logs a warning and
    /// returns null, so callers must handle null; the two getters below behave the same way.
    /// </summary>
    public Sprite GetCoralSprite(CoralType coralType) {
        switch (coralType) {
            case CoralType.Red:
                return _currentCoralObjects.red;
            case CoralType.Orange:
                return _currentCoralObjects.orange;
            case CoralType.Purple:
                return _currentCoralObjects.purple;
            case CoralType.Yellow:
                return _currentCoralObjects.yellow;
            default:
                Debug.LogWarning("Couldn't find a matching coral type to return the updated sprite renderer");
                break;
        }
        return null;
    }
    public Sprite[] GetCoralExplodeSprites(CoralType coralType) {
        switch (coralType) {
            case CoralType.Red:
                return _currentCoralObjects.redExplode;
            case CoralType.Orange:
                return _currentCoralObjects.orangeExplode;
            case CoralType.Purple:
                return _currentCoralObjects.purpleExplode;
            case CoralType.Yellow:
                return _currentCoralObjects.yellowExplode;
            default:
                Debug.LogWarning("Couldn't find a matching coral type to return the array of exploding sprites");
                break;
        }
        return null;
    }
    public GameObject GetCoralExplodeParticle(CoralType coralType) {
        switch (coralType) {
            case CoralType.Red:
                return _currentCoralObjects.redExplodeParticle;
            case CoralType.Orange:
                return _currentCoralObjects.orangeExplodeParticle;
            case CoralType.Purple:
                return _currentCoralObjects.purpleExplodeParticle;
            case CoralType.Yellow:
                return _currentCoralObjects.yellowExplodeParticle;
            default:
                Debug.LogWarning("Couldn't find a matching coral type to return the Particle game object of exploding sprites");
                break;
        }
        return null;
    }

    public void EnemyRegister (EnemyAnimatorOverride obj) {
        if (!activeEnemies.Contains(obj)) {
            activeEnemies.Add(obj);
        }
    }
    public void EnemyDeRegister (EnemyAnimatorOverride obj) {
        if (activeEnemies.Contains(obj)) {
            activeEnemies.Remove(obj);
        }
    }
    private void UpdateAllEnemies () {
        // Unlike corals, every registered enemy is refreshed regardless of its active state.
        foreach (EnemyAnimatorOverride enemy in activeEnemies) {
            enemy.UpdateDisplay();
        }
    }
    /// <summary>
    /// Unmatched enemy types return null after a warning.
    /// </summary>
    public RuntimeAnimatorController GetEnemyAnimator(EnemyType enemyType) {
        switch (enemyType) {
            case EnemyType.Enemy_JellyFish:
                return _currentEnemyAnimators.jellyAnimatorOverride;
            case EnemyType.Enemy_Crab:
                return _currentEnemyAnimators.crabAnimatorOverride;
            case EnemyType.Enemy_Bomb:
                return _currentEnemyAnimators.bombAnimatorOverride;
            default:
                Debug.LogWarning("Couldn't find a matching enemy type to return the updated animator");
                break;
		}
		return null;
	}

    void Awake () {
        // Subscribing here and unsubscribing in OnDestroy ties the listener to this object's
        // lifetime, so a destroyed instance isn't called on character change.
        Instance = this;
        LevelManager.onCharacterChanged.AddListener(setworldToCurrentCharacter);
    }
    void Start () {
        // Applies the current character once at startup, so the world matches it before any change
        // event arrives.
        setworldToCurrentCharacter();
    }

    void OnDestroy()
    {
        LevelManager.onCharacterChanged.RemoveListener(setworldToCurrentCharacter);
    }

    /// <summary>
    /// A null asset means the current character, and the call is dropped when no instance exists.
    /// </summary>
    public static void SetWorldToCharacter (CharacterAsset asset = null) {
        if (Instance != null) {
            if (asset == null) {
                asset = CharacterManager.CurrentCharacter();
            }
            Instance.UpdateWorld(asset);
        }
    }

    private void setworldToCurrentCharacter()
    {
        UpdateWorld(CharacterManager.CurrentCharacter());
    }

    /// <summary>
    /// The scene is updated first, then corals and enemies, each of which pushes its resolved
    /// assets to the registered objects.
    /// </summary>
    private void UpdateWorld (CharacterAsset asset) {
        UpdateSceneObjects(asset);
        UpdateCoralObjects(asset);
        UpdateEnemyObjects(asset);
    }

    /// <summary>
    /// The flag passed to SetShader mirrors isGrey. The background material is swapped only when
    /// the current background has a Renderer.
    /// </summary>
    public void SetGrey (bool isGrey) {
        if (isGrey) {
            scrollImage_Border.SetShader(scroller_Shader_GreyScale, true);
            scrollImage_background01.SetShader(scroller_Shader_GreyScale, true);
            scrollImage_background02.SetShader(scroller_Shader_GreyScale, true);
            if(backGroundRenderer != null){backGroundRenderer.material = sprite_Material_GreyScale;}
        } else {
            scrollImage_Border.SetShader(scroller_Shader_Color, false);
            scrollImage_background01.SetShader(scroller_Shader_Color, false);
            scrollImage_background02.SetShader(scroller_Shader_Color, false);
            if(backGroundRenderer != null){backGroundRenderer.material = sprite_Material_Color;}
        }
    }

    /// <summary>
    /// Changes only the scene look; coral and enemy assets stay as resolved by the last full
    /// update.
    /// </summary>
    public void UpdateSceneForTempPlayer(CharacterAsset character) {
        UpdateSceneObjects(character);
    }


    private void UpdateSceneObjects(CharacterAsset character) {
        SceneObjects toSet = character.sceneObjects;
        
        Camera.main.backgroundColor = character.cameraColor;
        // Locked characters get white beams here and greyscale shaders at the end through SetGrey.
        bool isLocked = !CharacterManager.IsUnlocked(character);
        // The beam system is stopped before its start colour and gradient are changed, and played
        // again afterwards.
        lightBeams.Stop ();
        lightBeams.startColor = (isLocked) ? Color.white : character.beamColor;
        var col = lightBeams.colorOverLifetime;
        col.enabled = true;
        Gradient grad = new Gradient();
        // Both colour keys use the same colour, so only alpha varies. It fades in from 0 to 0.3 by
        // 13% of the particle's lifetime, rises to 0.5 at 36%, then fades to 0 at the end.
        grad.SetKeys(new GradientColorKey[] { new GradientColorKey((isLocked) ? Color.white : character.beamColor, 0.0f), new GradientColorKey((isLocked) ? Color.white : character.beamColor, 1.0f) }
            , new GradientAlphaKey[] { 
                new GradientAlphaKey(0.0f, 0.0f),
                new GradientAlphaKey(0.3f, 0.13f),
                new GradientAlphaKey(0.5f, 0.36f),
                new GradientAlphaKey(0.0f, 1.0f)
            });
        col.color = new ParticleSystem.MinMaxGradient(grad);
        lightBeams.Play ();

        // Each asset falls back to the default independently, so a character can override the
        // background but keep the default scrollers.
        GameObject toSetBackgroundPrefab = (toSet.background != null) ? toSet.background : DefaultSceneObjects.background;
        Sprite toSetScroll01 = (toSet.scroller01 != null) ? toSet.scroller01 : DefaultSceneObjects.scroller01;
        Sprite toSetScroll02 = (toSet.scroller02 != null) ? toSet.scroller02 : DefaultSceneObjects.scroller02;
        Texture2D toSetBorder = (toSet.borderMaterial != null) ? toSet.borderMaterial : DefaultSceneObjects.borderMaterial;

        // If a scroller sprite is still missing after the fallback, a null texture is passed on.
        Texture2D tex01 = (toSetScroll01 != null) ? toSetScroll01.texture : null;
        Texture2D tex02 = (toSetScroll02 != null) ? toSetScroll02.texture : null;

        // The old background is destroyed and a new one is created at its position. The field is
        // reassigned, so the next update destroys this new instance.
        Vector3 posToSetNewBG = backgroundObject.transform.position;
        Destroy (backgroundObject);
        backgroundObject = Instantiate (toSetBackgroundPrefab, posToSetNewBG, Quaternion.identity);
        // If the new object has no Renderer, backGroundRenderer becomes null and SetGrey skips the
        // material swap.
        if(backgroundObject != null){
        backGroundRenderer = backgroundObject.GetComponent<Renderer>();
        }
       

        scrollImage_Border.UpdateTexture (toSetBorder);
        scrollImage_background01.UpdateTexture (tex01);
        scrollImage_background02.UpdateTexture (tex02);

        // The border texture also goes to the scroll manager for its border materials.
        ScrollManager.Instance.UpdateBorderMaterials (toSetBorder);

        SetGrey(isLocked);
    }


    private void UpdateCoralObjects (CharacterAsset character) {
        CoralSpriteObjects toSet = character.coralObjects;
        _currentCoralObjects.red = (toSet.red != null) ? toSet.red : DefaultCoralObjects.red;
        _currentCoralObjects.redExplodeParticle = (toSet.redExplodeParticle != null) ? toSet.redExplodeParticle : DefaultCoralObjects.redExplodeParticle;
        // Explosion arrays fall back when null or empty, so a zero-length array uses the default
        // frames. Single sprites and particles fall back only on null.
        _currentCoralObjects.redExplode = (toSet.redExplode != null && toSet.redExplode.Length > 0) ? toSet.redExplode : DefaultCoralObjects.redExplode;

        _currentCoralObjects.orange = (toSet.orange != null) ? toSet.orange : DefaultCoralObjects.orange;
        _currentCoralObjects.orangeExplodeParticle = (toSet.orangeExplodeParticle != null) ? toSet.orangeExplodeParticle : DefaultCoralObjects.orangeExplodeParticle;
        _currentCoralObjects.orangeExplode = (toSet.orangeExplode != null && toSet.orangeExplode.Length > 0) ? toSet.orangeExplode : DefaultCoralObjects.orangeExplode;

        _currentCoralObjects.purple = (toSet.purple != null) ? toSet.purple : DefaultCoralObjects.purple;
        _currentCoralObjects.purpleExplodeParticle = (toSet.purpleExplodeParticle != null) ? toSet.purpleExplodeParticle : DefaultCoralObjects.purpleExplodeParticle;
        _currentCoralObjects.purpleExplode = (toSet.purpleExplode != null && toSet.purpleExplode.Length > 0) ? toSet.purpleExplode : DefaultCoralObjects.purpleExplode;

        _currentCoralObjects.yellow = (toSet.yellow != null) ? toSet.yellow : DefaultCoralObjects.yellow;
        _currentCoralObjects.yellowExplodeParticle = (toSet.yellowExplodeParticle != null) ? toSet.yellowExplodeParticle : DefaultCoralObjects.yellowExplodeParticle;
        _currentCoralObjects.yellowExplode = (toSet.yellowExplode != null && toSet.yellowExplode.Length > 0) ? toSet.yellowExplode : DefaultCoralObjects.yellowExplode;

        // Registered corals refresh only after all four colours are resolved, so each reads a
        // complete new set.
        UpdateAllCorals();
    }

    private void UpdateEnemyObjects (CharacterAsset character) {
        // Each enemy animator falls back to its default independently, before every registered
        // enemy refreshes.
        _currentEnemyAnimators.jellyAnimatorOverride = (character.enemyObjects.jellyAnimatorOverride != null) ? character.enemyObjects.jellyAnimatorOverride : DefaultEnemyAnimators.jellyAnimatorOverride;
        _currentEnemyAnimators.crabAnimatorOverride = (character.enemyObjects.crabAnimatorOverride != null) ? character.enemyObjects.crabAnimatorOverride : DefaultEnemyAnimators.crabAnimatorOverride;
        _currentEnemyAnimators.bombAnimatorOverride = (character.enemyObjects.bombAnimatorOverride != null) ? character.enemyObjects.bombAnimatorOverride : DefaultEnemyAnimators.bombAnimatorOverride;
        UpdateAllEnemies();
    }
}
