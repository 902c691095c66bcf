/*
 * Declares the game's shared enums for app state, store purchases, ads, movement, level content,
 * score display and language, along with one screenshot command struct and one gizmo-drawing
 * interface. None of these types holds behaviour.
 */
using UnityEngine;

public enum FirebaseState
{
	None,
	Error,
	Connecting,
	Done
}

public enum CongratsType
{
	FilledMap,
	HighScore,
	OpenChest,
	OpenFreeGift,
	WinCharacter,
	PurchaseCharacter,
	ClamFall
}
public enum GameState
{
	None,
	MainMenu,
	GameOver,
	Language,
	Titles,
	Settings,
	CharacterDialog
}

/// <summary>
/// Values are explicit and not in sequence, so members must be stored and cast by these numbers,
/// not by position. A member added without an explicit value would take RU's value plus one.
/// </summary>
public enum SprocketLanguageCode
{
	EN = 44,
	FR = 82,
	DE = 37,
	IT = 105,
	ES = 57,
	PT = 147,
	JA = 109,
	KO = 117,
	ZH_CN = 202,
	ZH_TW = 200,
	RU = 154,
}

public enum IAPResults
{
	SUCCESS,
	FAILED,
	DEFERRED,
	RESTORED,
	BLOCKED,
	CANCELLED,
	UNAVAILABLE
}

public enum IAPAvailableState
{
	Available,
	AlreadyOwned,
	IAPSystemReportedUnavailable
}

public enum IAPItem
{
	RemoveAds,
	CoinPackSmall,
	CoinPackMedum,
	CoinPackLarge,
	/// <summary>
	/// None is pinned at 99 so it stays apart from the four store items numbered 0 to 3. Items
	/// appended after CoinPackLarge take 4, 5 and so on.
	/// </summary>
	None = 99
}


public enum Axis
{
	Vertical,
	Horizontal
}

public enum Direction
{
	/// <summary>
	/// Explicit signed values mean casting to int gives -1, 1 or 0.
	/// </summary>
	Left = -1,
	Right = 1,
	None = 0
}

/// <summary>
/// Unlike Direction, these members are numbered by order (None 0, Left 1, Right 2), so casting
/// between the two enums by value mismatches Left and Right.
/// </summary>
public enum MoveDirection
{
	None,
	Left,
	Right
}

public enum CoralType
{
	Orange,
	Purple,
	Yellow,
	Red,
	None
}

public enum AestheticType
{
	Seaweed_01,
	Seaweed_02,
	Seaweed_03
}

public enum EnemyType
{
    Enemy_Crab,
    Enemy_JellyFish,
    Enemy_Eel_Drop,
    Enemy_Bomb
}

public enum enemyPlacement
{
    Side,
    Middle
}

public enum SectionDifficulty
{
	Easy,
	Medium,
	Hard,
	VeryHard,
	Impossible
}
public enum AdTimerType
{
	Interstitial,
	General,
	GetClams,
	SpinWheel,
	DoubleReward,
	ActivateShield,
	PickAgain,
	Continue
}

/// <summary>
/// As a struct it is copied on assignment, but configs is an array reference, so copies share the
/// same array.
/// </summary>
public struct ScreenshotCommand
{
	public ScreenyConfig[] configs;
	public string path;
	public string screenName;
	public bool processLanguages;
	public int superSample;
}
public enum ScreenShotEvents
{
	Generic,
	PlayerKillsEnemy,
	EnemyKillsEnemy,
	EnemyKillsPlayer,
	BlowHole,
	JellyKilledPlayer
}

/// <summary>
/// Implementers must provide both overloads; they differ only by the override colour.
/// </summary>
public interface IGizmosDrawable
{
	void DrawGizmos(Vector2 position, Direction onSide, float atHorizontal);
	void DrawGizmos(Vector2 position, Direction onSide, float atHorizontal, Color overrideColor);
}

public enum ScoreDisplayState {
	None,
	Gameplay,
	Total,
	Highscore,
	Hidden,
	TotalGame
}

public enum IronSourceBannerSize
{
	BANNER = 1,
	LARGE_BANNER = 2,
	RECTANGLE_BANNER = 3,
	TABLET_BANNER = 4
}

public enum IronSourceBannerPosition
{
	TOP = 1,
	BOTTOM = 2,
}
