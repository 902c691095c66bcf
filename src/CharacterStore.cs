/*
 * Builds a character store that shows each character as a 3D model, rendered by a separate camera
 * into a RawImage and browsed through a horizontal ScrollRectHelper. MakeStore loads and checks
 * the prefab, instantiates it and calls SetUpStore. SetUpStore sorts the characters, spawns the
 * camera, lays out one CharacterStoreObject per character along x and moves the scroll to the
 * starting character. While the store is open, the UpdateNumbers coroutine reads the scroll page
 * every frame, calls NewTargetDisplayed when the page changes and slides the models to match the
 * scroll. Swipes from ProcessTouch and the arrow buttons both go through
 * BUTTON_CycleCurrentCharacter, and closing ends in ANIMEVENT_CloseComplete, which tears
 * everything down.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CharacterStore : MonoBehaviour {
    /// <summary>
    /// Name of the prefab that Resources.Load looks up in the Prefab getter.
    /// </summary>
    private const string resourceName = "StorePrefab_Characters";
    public const string storeLayer = "CharacterStore";

    public RectTransform backdrop;

    [Tooltip("How far apart groups are diasplayed in store")]
    public float groupTransformDistance = 1f;
    [Tooltip("How far apart character are diasplayed in their group")]
    public float CharacterTransformDistance = 1f;

    [Tooltip("Store Camera Prefab, should be in the same folder as the store prefab")]
    public Camera camPrefab;
    [Tooltip("The RawImage that will be used to display what the stopre camera sees in UI")]
    public RawImage camImageFromRT;
    public RectTransform characterRect;

    [Tooltip("This Display object is a child of the store and controls all functionality for displaying the currently viewed character")]
    public StoreButtonController CurrentCharacterDisplay;
    [Tooltip("Scroll Snap is an extended Scroll Rect used to snap the displayed characters into position")]
    public ScrollRectHelper ScrollSnapper;
    [Tooltip("Used to show how far through list the user is")]
    public LocalizationLabel_Format indexDisplay;

	public LocalizationLabel_Format generalInfo;
	public LocalizationLabel_Format generalInfo2;

    public GameObject[] backgroundBlockers;

    public Button shareButton;

	public Button[] arrowButtons;
	/// <summary>
	/// Index into displayGroups of the character now shown. It stays -1 until SetUpStore sets it,
	/// and UpdateNumbers compares the scroll page against it to detect a change.
	/// </summary>
	private int _currentDisplayIndex = -1;

    private Camera _cam;
    private Transform allcharactersHolder;
    private Transform displayedObjectParent;
    /// <summary>
    /// One entry per sorted character, in the same order as the count given to ScrollSnapper, so a
    /// page index maps straight to an entry.
    /// </summary>
    private CharacterStoreObject[] displayGroups = null;
    private OnClose _closeStoreCallback = null;
    private OnViewCharacter _viewedCharacterCallback = null;

    /// <summary>
    /// Set in OnEnable, so it refers to whichever store was enabled most recently.
    /// </summary>
    public static CharacterStore CurrentStore;

    public delegate void OnClose();
    public delegate void OnViewCharacter(CharacterAsset asset);

    #region For Swipe Controls
    private MoveDirection lastTouchInput;
    private Vector2 currentTouchInput = Vector2.zero;
    private bool forceTouchRelease = false;
    /// <summary>
    /// True while the mouse button or a touch is held; the press frame records joystickStartPos and
    /// the release frame evaluates the swipe.
    /// </summary>
    private bool joystickActive = false;
    private bool hasTurnedThisTouch = false;
    private Vector3 joystickStartPos = Vector3.zero;
    private Vector3 currentJoystickPosition = Vector3.zero;
    /// <summary>
    /// Offset of the pointer from joystickStartPos while held; it is zeroed on release.
    /// </summary>
    private Vector3 currentJoystickDiff = Vector3.zero;
    private bool hasMovedThisTouch = false;
    private float unscaledTouchStartTime;
    /// <summary>
    /// ProcessTouch ignores all input while Time.unscaledTime is below this value.
    /// </summary>
    private float unscaledBlockMoveUntil;
    #endregion

	public bool autoMove;
	public bool stoppedThisTap;

    /// <summary>
    /// Horizontal nudge applied to characterRect while dragging, clamped to ±15 and eased back to 0
    /// each frame.
    /// </summary>
    public float offsetX;

    /// <summary>
    /// Makes the first NewTargetDisplayed call, made from SetUpStore, skip the cycle sound.
    /// </summary>
    private bool firstClick = true;

    #region Which character is being displayed
    /// <summary>
    /// Derives the index from the holder's x. For example, x = -3 with distance 1 gives 3. The
    /// group argument does not affect the result.
    /// </summary>
    private int ViewedCharacter(int group)
    {
        if (allcharactersHolder != null)
        {
            return Mathf.RoundToInt(Mathf.Abs(allcharactersHolder.localPosition.x / CharacterTransformDistance));
        }
        return 0;
    }
    #endregion

    #region MakeShop
    private static CharacterStore _storePrefab = null;
    /// <summary>
    /// Loads the prefab once and caches it. A missing prefab or component logs a warning and
    /// returns null without caching, so the next access tries again.
    /// </summary>
    private static CharacterStore Prefab
    {
        get
        {
            if (_storePrefab == null)
            {
                GameObject prefab = Resources.Load(resourceName) as GameObject;
                if (prefab == null || prefab.GetComponent<CharacterStore>() == null)
                {
                    Debug.LogWarning("No character store object in resources");
                    return null;
                }
                else
                    _storePrefab = prefab.GetComponent<CharacterStore>();
            }
            return _storePrefab;
        }
    }

    private bool AllReferencesSet
    {
        get
        {
            return (
                camPrefab != null
                && camImageFromRT != null
                && CurrentCharacterDisplay != null
                && ScrollSnapper != null);
        }
    }

    /// <summary>
    /// Returns false without instantiating anything when the prefab is missing or incomplete.
    /// Otherwise it hides the score HUD and returns the result of SetUpStore on the new instance.
    /// </summary>
    public static bool MakeStore(RectTransform parent, OnClose closeStoreCallback, OnViewCharacter onCharacterViewed, bool fromGacha = false)
    {
        if (Prefab == null || !Prefab.AllReferencesSet)
        {
            Debug.LogWarning("[Character Store] Store prefab is not set up! All script property references must be set in inspector");
            return false;
        }

        ScoreDisplayBarWrapper.SetHudState(ScoreDisplayState.Hidden, ScoreDisplayState.Total);
        return Instantiate(Prefab, parent, false).GetComponent<CharacterStore>().SetUpStore(closeStoreCallback, onCharacterViewed, fromGacha);
    }

    /// <summary>
    /// The order matters. displayGroups must be filled before the index is chosen and before
    /// NewTargetDisplayed, which indexes it. ScrollSnapper must be sized before SetToPosition,
    /// because its index setter clamps to the size.
    /// </summary>
    private bool SetUpStore(OnClose closeStoreCallback, OnViewCharacter onCharacterViewed, bool fromGacha = false)
    {
        UIPhoneXDetector2.inst.SetRect(backdrop);
        UIPhoneXDetector2.inst.SetRect(characterRect);

        // Coming from the gacha, the store plays the shorter opening animation.
        if (fromGacha)
        {
            GetComponent<Animator>().Play("OpenQuick");
        }
        else
        {
            GetComponent<Animator>().Play("Open");
        }

        firstClick = true;
        ScrollSnapper.gameObject.SetActive(false);
        shareButton.interactable = false;

        _closeStoreCallback = closeStoreCallback;
        _viewedCharacterCallback = onCharacterViewed;

		// Ordering by !Unlocked puts unlocked characters first, because false sorts before true,
		// and then orders by internalSortOrder. For example, locked A(1), unlocked B(5) and
		// unlocked C(2) become C, B, A.
		var allCharacters = (from e in CharacterManager.Get_AllCharacters.ToList()
		                    orderby !e.Unlocked, e.internalSortOrder
		                    select e).ToList();

        CharacterAsset[] characters = allCharacters.ToArray();

        // Check List
        if (characters == null || characters.Length < 1)
        {
            Debug.LogWarning("No charcaters available to store");
            return false;
        }

        // The store owns this camera instance. ANIMEVENT_CloseComplete destroys it together with
        // its render texture.
        _cam = Instantiate(camPrefab);

        // The camera prefab must have these two children. Without them the camera is destroyed
        // again and setup fails.
        displayedObjectParent = _cam.transform.Find("TargetObject");
        allcharactersHolder = _cam.transform.Find("AllGroupsHolder");
        if (displayedObjectParent == null || allcharactersHolder == null)
        {
            Debug.LogWarning("[Character Store] Store Camera requires two sub transforms called 'TargetObject' and 'AllGroupsHolder'");
            Destroy(_cam.gameObject);
            return false;
        }
        // A screen-sized texture with a 32-bit depth buffer and point filtering; the RawImage then
        // shows what the camera renders.
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 32);

        rt.filterMode = FilterMode.Point;
        _cam.targetTexture = rt;
        camImageFromRT.texture = _cam.targetTexture;

        // Check Prefab Broken
        displayGroups = FillThisGroup(characters);
        
		// The flag is reset here, so only this opening starts on the robber's index.
		if (HUD_Manager.Instance.storeSetsRobber)
		{
			HUD_Manager.Instance.storeSetsRobber = false;
			_currentDisplayIndex = CharacterManager.CurrentRobberIndex(characters);
		}
		else
		{
			_currentDisplayIndex = CharacterManager.CurrentCharacterIndex(characters);
		}
		// Initial offset before UpdateScrollPositions takes over, at the same place it computes; e.g.
		// index 2, distance 1 gives x = -2.
		allcharactersHolder.localPosition = new Vector3(-_currentDisplayIndex * CharacterTransformDistance, allcharactersHolder.localPosition.y, allcharactersHolder.localPosition.z);

        SetUnlockedDisplay();

        // Sets the page count to the number of characters, which matches displayGroups.
        ScrollSnapper.InitialiseSize(characters.Length);
        ScrollSnapper.SetToPosition(_currentDisplayIndex);

        // Called directly so the display and the callback reflect the starting character at once;
        // UpdateNumbers waits 0.2 s before its first check.
        NewTargetDisplayed(_currentDisplayIndex);

        StartCoroutine(UpdateNumbers());

		SetArrowButtons(this._currentDisplayIndex);

        MusicManager.SetCurrentState(MusicManager.audioState.Menu_Chill);
        return true;
    }

    /// <summary>
    /// Resets the holder scale, then creates one display per character at x = index ×
    /// CharacterTransformDistance. For example, index 3 with distance 1 sits at x = 3.
    /// </summary>
    private CharacterStoreObject[] FillThisGroup(CharacterAsset[] characters)
    {
        // Set Scales
        Transform holder = allcharactersHolder;
        holder.localScale = new Vector3(1f, 1f, 1f);

        // Check List
        if (characters.Length == 0)
        {
            Debug.LogWarning("[Character Store] Cannot fill this group display!?");
            return null;
        }

        CharacterStoreObject[] storeObj_arr = new CharacterStoreObject[characters.Length];
        for (int i = 0; i < characters.Length; i++)
        {
            storeObj_arr[i] = FillThisCharacter(holder, characters[i], i);
        }
        return storeObj_arr;
    }

        /// <summary>
        /// Wraps the model in a new "&lt;name&gt;Holder" object that carries the row position, with
        /// the model at its origin. This lets CharacterStoreObject move the model away and later
        /// snap it back. A null holder or character leaves a null entry.
        /// </summary>
        private CharacterStoreObject FillThisCharacter(Transform holder, CharacterAsset character, int groupIndex)
    {
        if (holder == null || character == null)
        {
            Debug.LogWarning("Unable to set this character");
            return null;
        }
        GameObject displayObject = Instantiate(CharacterManager.Get_Prefab_Display);
        character.SetupPlayerObject(displayObject, true, CharacterManager.IsUnlocked(character));
        displayObject.name = character.name;
        LayerMove.ChangeLayers(displayObject, storeLayer);

        Transform targetHolder = new GameObject(displayObject.name + "Holder").transform;
        displayObject.transform.SetParent(targetHolder, false);
        displayObject.transform.localPosition = Vector3.zero;
        targetHolder.transform.SetParent(holder, false);
        targetHolder.transform.localPosition = new Vector3(groupIndex * CharacterTransformDistance, 0f, 0f);

        var display = displayObject.AddComponent<CharacterStoreObject>();
        display.Initialise(targetHolder, displayedObjectParent, character);

        return display;
    }

    /// <summary>
    /// Runs on every enable: it registers this store as CurrentStore and puts the back button
    /// handling into the character dialog state.
    /// </summary>
    private void OnEnable()
    {
        BackButtonHandler.Instance.State = GameState.CharacterDialog;
        CurrentStore = this;
    }

    #endregion

    #region UserInput
    private void Update()
    {
        ProcessTouch();
    }

	/// <summary>
	/// dir is -1 or 1. ScrollSnapper moves the scroll, and UpdateNumbers notices the new page on a
	/// later frame and calls NewTargetDisplayed. The arrows are set from the clamped index that is
	/// returned.
	/// </summary>
	public void BUTTON_CycleCurrentCharacter(int dir)
	{
	    int result = ScrollSnapper.CycleIndex(dir);

		SetArrowButtons(result);
    }

	/// <summary>
	/// Button 0 steps back and button 1 steps forward. For example, with 5 characters at index 4,
	/// button 0 is enabled and button 1 is disabled. Needs displayGroups filled and two buttons
	/// assigned.
	/// </summary>
	private void SetArrowButtons(int index)
	{
		this.arrowButtons[0].interactable = (index > 0);
		this.arrowButtons[1].interactable = (index < this.displayGroups.Length-1);
	}
    #endregion

    /// <summary>
    /// Fills the label with the unlocked count and the total count; it does nothing when
    /// indexDisplay is not assigned.
    /// </summary>
    public void SetUnlockedDisplay()
	{
		if (indexDisplay != null)
		{
			int unlocked;
			int total;
			CharacterManager.NumberUnlocked(out unlocked, out total);

			indexDisplay.PopulateText("store_index_display", new string[2] { unlocked.ToString(), total.ToString() } );
		}
    }

    #region React to buttons
    public void ANIMEVENT_KillGacha()
    {
        Destroy(GachaMachine.inst.gameObject);
    }

    /// <summary>
    /// Animation event fired when the close animation finishes. The callback runs before the camera,
    /// its render texture and the store are destroyed.
    /// </summary>
    public void ANIMEVENT_CloseComplete()
    {
        if (_closeStoreCallback != null)
            _closeStoreCallback();
        Destroy(_cam.targetTexture);
        Destroy(_cam.gameObject);
        Destroy(gameObject);
    }

    /// <summary>
    /// Only starts the close animation through the "Close" bool; the teardown happens later in
    /// ANIMEVENT_CloseComplete. It returns either to the game-over screen or to the main menu.
    /// </summary>
    public void BUTTON_CloseStore()
    {
        UpdateSceneForPlayer.Instance.setAllCoralsVisible(true);
        GetComponent<Animator>().SetBool("Close", true);
        if (HUD_Manager.Instance.storeFromGameOver)
        {
            HUD_Manager.Instance.BUTTON_RestoreEndScreen();
            BackButtonHandler.Instance.State = GameState.GameOver;
        }
        else
        {
            // Browsing may have changed the world through NewTargetDisplayed, so the world is
            // reset to the current character.
            UpdateSceneForPlayer.SetWorldToCharacter(CharacterManager.CurrentCharacter());
            HUD_Manager.Instance.StraightToMenu();
            BackButtonHandler.Instance.State = GameState.MainMenu;
        }
    }

    public void BUTTON_Share()
    {
        Debug.LogError("No Share functionality Set Up");
    }
    #endregion

    #region Minor Updates
    /// <summary>
    /// Waits 0.2 s, then runs once per frame for as long as the store exists. Destroying the
    /// store's GameObject stops the coroutine.
    /// </summary>
    IEnumerator UpdateNumbers()
    {
        yield return new WaitForSeconds(0.2f);
        while (true)
        {
            if (allcharactersHolder != null && displayGroups != null && displayGroups.Length > 0)
            {
                if (ScrollSnapper.CurrentPage() != _currentDisplayIndex)
                {
                    NewTargetDisplayed(ScrollSnapper.CurrentPage());
                }
                UpdateScrollPositions();
            }
            else
            {
                Debug.Log("Dont run");
            }
            yield return null;
        }
    }

    /// <summary>
    /// Maps the normalized scroll position onto the holder's x. For example, 5 characters, distance
    /// 1 and position 0.5 give x = -1 × 4 × 0.5 = -2, which centers index 2.
    /// </summary>
    private void UpdateScrollPositions()
    {
        if (allcharactersHolder != null)
        {
            Vector3 newPos = allcharactersHolder.localPosition;
            ScrollRect scrollRect = ScrollSnapper.MyScrollRect;
            //              -CharTransDist     *    (Groups                   )   * ^scroll
            newPos.x = -CharacterTransformDistance * (displayGroups.Length-1) * scrollRect.horizontalNormalizedPosition;
            allcharactersHolder.localPosition = newPos;
        }
    }

    /// <summary>
    /// Makes newTarget the current character. It updates the display, notifies the callback or the
    /// world, plays the cycle sound after the first call, and sets both hint labels.
    /// </summary>
    private void NewTargetDisplayed(int newTarget)
    {
		if (newTarget < 0 || newTarget > displayGroups.Length)
		{
			Debug.Log("issue");
		}

        _currentDisplayIndex = newTarget;

        CurrentCharacterDisplay.SetToCharacter(displayGroups[newTarget]);
        // When a view callback was given, it receives the character instead of the world being
        // switched to it.
        if (_viewedCharacterCallback != null)
        {
            _viewedCharacterCallback(displayGroups[newTarget].myCharacter);
        }
        else
        {
            UpdateSceneForPlayer.SetWorldToCharacter(displayGroups[newTarget].myCharacter);
        }

        if (firstClick)
        {
            firstClick = false;
        }
        else
        {
            MusicManager.Instance.PlayIsolatedClip(MusicManager.Instance.sfx_CycleCharacter);
        }

		// The first hint is shown only for a locked character while nothing has been bought yet.
		// The second hint is shown for any locked character.
		var showHint = !SaveData.Instance.hasBoughtCharacter && !CharacterManager.IsUnlocked(displayGroups[newTarget].myCharacter);
		var showHint2 = !CharacterManager.IsUnlocked(displayGroups[newTarget].myCharacter);

		// FillThisCharacter names each model after its character, so this matches the character
		// named "Robber". Until the robber is owned, that character always gets the first hint.
		if (!SaveData.Instance.HasRobber)
		{
			if (displayGroups[newTarget].gameObject.name == "Robber")
			{
				showHint = true;
			}
		}

		string storeInfoID = displayGroups[newTarget].myCharacter.storeInfoLocalisationID;

		// A missing or empty ID clears the label instead of looking up text.
		if (showHint && !string.IsNullOrEmpty(storeInfoID))
		{
			generalInfo.PopulateText(storeInfoID);
		}
		else
		{
			generalInfo.PopulateRawText(string.Empty);
		}

		string storeInfoID2 = displayGroups[newTarget].myCharacter.storeInfoLocalisationID2;
		if (showHint2 && !string.IsNullOrEmpty(storeInfoID2))
		{
			this.generalInfo2.PopulateText(storeInfoID2);
		}
		else
		{
			this.generalInfo2.PopulateRawText(string.Empty);
		}
    }
    #endregion

    #region TouchControlLogic
    /// <summary>
    /// Treats the mouse or a touch as a joystick. A press records the start point, holding updates
    /// the offset and nudges characterRect, and a release beyond the threshold counts as a
    /// horizontal swipe.
    /// </summary>
    void ProcessTouch()
    {
        if (Time.unscaledTime < unscaledBlockMoveUntil) { return; }

        float dragThreshold;
        // The threshold is 0.6 inch in pixels when dpi is known (for example, 326 dpi gives 195.6
        // px). Otherwise it is 15% of the screen width (for example, 1080 px gives 162 px).
        if (Screen.dpi == 0) dragThreshold = Screen.width * 0.15f;
        else dragThreshold = Screen.dpi * 0.6f;

        MoveDirection result = MoveDirection.None;

        // Makes touches drive GetMouseButton and mousePosition, so one code path serves both.
        Input.simulateMouseWithTouches = true;
        var pressed = Input.GetMouseButton(0);

        if (!joystickActive && pressed)
        {
            unscaledTouchStartTime = Time.unscaledTime;
            joystickActive = true;
            joystickStartPos = Input.mousePosition;
        }
        else if (joystickActive && !pressed)
        {
            joystickActive = false;
            if (currentJoystickDiff.magnitude > dragThreshold && !hasMovedThisTouch)
            {
                // Picks the dominant axis; only horizontal swipes give a direction. For example, a
                // diff of (-250, 40) gives a maximum of 250 = -x, which is Left. A mostly vertical
                // swipe stays None.
                float maxFinger = Mathf.Max(currentJoystickDiff.x, -currentJoystickDiff.x, currentJoystickDiff.y, -currentJoystickDiff.y);
                if (maxFinger == currentJoystickDiff.x)
                {
                    result = MoveDirection.Right;
                }
                else if (maxFinger == -currentJoystickDiff.x)
                {
                    result = MoveDirection.Left;
                }
                currentJoystickDiff = Vector3.zero;
            }

            hasTurnedThisTouch = false;
            hasMovedThisTouch = false;
            currentJoystickDiff = Vector3.zero;
        }
        else
        {
            // Runs while held and while idle. It follows 20% of the drag, clamped, so a diff.x of
            // 50 gives 10.
            offsetX = Mathf.Clamp(currentJoystickDiff.x * .2f, -15, 15);
        }

        if (joystickActive)
        {
            currentJoystickPosition = Input.mousePosition;
            currentJoystickDiff = currentJoystickPosition - joystickStartPos;
        }

        // With forceTouchRelease set, the rest of this frame's handling is skipped until the
        // pointer is released.
        if (joystickActive && forceTouchRelease)
        {
            return;
        }
        if (!joystickActive && forceTouchRelease)
        {
            forceTouchRelease = false;
        }

        // Swiping right goes to the previous character and swiping left goes to the next, as when
        // dragging the content itself.
        if (result == MoveDirection.Right)
        {
            BUTTON_CycleCurrentCharacter(-1);
        }
        else if (result == MoveDirection.Left)
        {
            BUTTON_CycleCurrentCharacter(1);
        }

        currentTouchInput = currentJoystickDiff;

        // offsetX eases toward 0, and characterRect slides toward that offset at a rate scaled by
        // frame time.
        offsetX = Mathf.Lerp(offsetX, 0, Time.deltaTime * 3);

        characterRect.anchoredPosition = Vector2.Lerp(characterRect.anchoredPosition, new Vector2(offsetX, characterRect.anchoredPosition.y), Time.deltaTime * 10);
    }
	#endregion
}
