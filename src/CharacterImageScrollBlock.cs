/*
 * Builds a scrolling strip of character images under a UI parent and converts between a character
 * index and a normalised 0–1 scroll position. The constructor creates one main RectTransform
 * holding three identical image grids laid end to end, so the strip still shows neighbouring
 * images when a position is near either end. Setting NormalizedPosition or index moves the strip's
 * anchoredPosition and fires the callbacks. The rotation helpers return forward-only travel
 * amounts for a caller to animate.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterImageScrollBlock
{
	public delegate void OnIndexchanged (int index);
	private OnIndexchanged _onChanged;

	public delegate void OnPositionset (float normalisedPosition);
	private OnPositionset _onPositionSet;

	private RectTransform _myRect;
	private int _numCharacters;
	private float _imageSize = 20;
	private float _spacing = 5;

	private Axis myDir;

	/// <summary>
	/// One slot along the scroll axis is an image plus its spacing, and the full extension is the
	/// main rect's length: 4 characters at size 50 and spacing 15 give 260.
	/// </summary>
	float positions_Gaps { get { return _imageSize + _spacing; } }
	float positions_HalfImage { get { return _imageSize / 2; } }
	float positions_FullExtension { get { if (myDir == Axis.Vertical) return _myRect.sizeDelta.y; else return _myRect.sizeDelta.x; } }

	/// <summary>
	/// characters must be non-empty, because setting index to startPos calls NormalForIndex, whose
	/// modulo by zero throws. Assigning index last also fires the index callback once during
	/// construction, since lastIndex starts at -1.
	/// </summary>
	public CharacterImageScrollBlock
	(	CharacterAsset[]	characters,
		RectTransform		parent,
		int					startPos = 0,
		float				imageSize = 50,
		float				spacing = 15,
		Axis				axisDirection = Axis.Vertical,
		OnIndexchanged		indexChangedCallback = null,
		OnPositionset		positrionSetCallback = null
	)
	{
		_onChanged = indexChangedCallback;
		_onPositionSet = positrionSetCallback;

		_imageSize = imageSize;
		_spacing = spacing;

		_numCharacters = characters.Length;
		myDir = axisDirection;

		_myRect = MakeBlock(characters);
		_myRect.SetParent(parent);				// add to UI object
		_myRect.localScale = new Vector3 (1f, 1f, 1f);	// set scale to 1 (by default it seems to scale down, bug?)
		index = startPos;
	}

	public int index
	{
		// Rounds to the nearest slot and wraps, so with 4 characters a position of 0.9 gives
		// RoundToInt(3.6) = 4, which wraps to index 0.
		get { return Mathf.RoundToInt(NormalizedPosition * (_numCharacters)) % (_numCharacters); }
		set { NormalizedPosition = NormalForIndex(value); }
	}

	public float NormalizedPosition
	{
		get
		{
			float pos = myDir == Axis.Vertical ? 
				 (_myRect.anchoredPosition.y + positions_HalfImage) / positions_FullExtension
				:  (_myRect.anchoredPosition.x + positions_HalfImage) / -positions_FullExtension;
			return Mathf.Repeat(pos, 1);
		}
		set
		{
			// Wrapping first accepts totals above one lap or negative values: NormalForIndex(-1)
			// with 4 characters gives -0.25, which becomes 0.75 here.
			value = Mathf.Repeat(value, 1);

			// Vertical moves up by the fraction of the full length less half an image, so a length
			// of 260 and a value of 0.25 give y = 65 - 25 = 40. Horizontal moves left by the
			// mirrored amount.
			float pos = myDir == Axis.Vertical ?
				 positions_FullExtension * value - positions_HalfImage
				: -(positions_FullExtension * value + positions_HalfImage);
			_myRect.anchoredPosition = myDir == Axis.Vertical ? new Vector2(0f, pos) : new Vector2(pos, 0f);

			PositionSetCallbacks(value);
		}
	}

	/// <summary>
	/// The position callback runs on every set, but the index callback runs only when the rounded
	/// index differs from the last one reported.
	/// </summary>
	private void PositionSetCallbacks (float normalisedPosition)
	{
		if (_onPositionSet != null)
		{
			_onPositionSet(normalisedPosition);
		}

		if (_onChanged != null)
		{
			int _index = index;
			if (_index != lastIndex)
			{
				lastIndex = _index;
				_onChanged(_index);
			}
		}
	}
	int lastIndex = -1;

	public float NormalForIndex(int index)
	{
		int _index = index % _numCharacters;
		return _index / (float)_numCharacters;
	}

	/// <summary>
	/// Returns forward-only travel in laps. A target ahead of the current position gives the plain
	/// difference, and otherwise the travel wraps through 1, so 0.75 to 0.25 is 0.5. An equal
	/// target costs a full lap of 1.
	/// </summary>
	public float NormalRotationsFromTo(int toIndex, int minumumRotations = 0)
	{
		float newPos = NormalForIndex(toIndex);

		// if new pos is greater then current pos, this is what
		float moveAmount = newPos > NormalizedPosition
			? (newPos - NormalizedPosition)
			: (newPos + (1 - NormalizedPosition));

		// add on minimum rotations
		moveAmount += minumumRotations;

		return moveAmount;
	}

	/// <summary>
	/// Returns the final scroll position from A to B (for Slots machine duration times)
	/// </summary>
	public float NormalRotationsFromToFinal(int toIndex, int minumumRotations = 0)
	{
		// This is the same travel as NormalRotationsFromTo plus the current position, giving an
		// absolute end value: 0.75 to 0.25 with one minimum rotation returns 0.5 + 1 + 0.75 =
		// 2.25.
		float newPos = NormalForIndex(toIndex);

		// if new pos is greater then current pos, this is what
		float moveAmount = newPos > NormalizedPosition
			? (newPos - NormalizedPosition)
			: (newPos + (1 - NormalizedPosition));

		// add on minimum rotations
		moveAmount += minumumRotations;

		// add current to final amount
		moveAmount += NormalizedPosition;

		return moveAmount;
	}

	private RectTransform MakeBlock (CharacterAsset[] characters)
	{
        Vector2 pivot = (myDir == Axis.Vertical) ? new Vector2(0.5f, 1f) : new Vector2(0f, 0.5f);

        RectTransform rect = RectForCharacters(characters.Length, pivot, "ScrollBlockMain");
		if (myDir == Axis.Vertical)
		{
			// The copies sit one full length before and after the centre grid, so images are
			// visible past either end while the strip wraps.
			SubRectForCharacters(characters, rect, new Vector2(0f, -rect.sizeDelta.y), "SubBlock<");
			SubRectForCharacters(characters, rect, new Vector2(0f, 0f), "SubBlock0");
			SubRectForCharacters(characters, rect, new Vector2(0, rect.sizeDelta.y), "SubBlock>");
		}
		else
		{
			SubRectForCharacters(characters, rect, new Vector2(-rect.sizeDelta.x, 0f), "SubBlock<");
			SubRectForCharacters(characters, rect, new Vector2(0f, 0f), "SubBlock0");
			SubRectForCharacters(characters, rect, new Vector2(rect.sizeDelta.x, 0f), "SubBlock>");
		}
		return rect;
	}

	private RectTransform RectForCharacters (int numCharacters, Vector2 pivot,string name = "Scroll Block")
	{	
		// create obj and make rectable
		GameObject objectForRect = new GameObject(name);
		RectTransform rect = objectForRect.AddComponent<RectTransform>();

		// set size and pivot of rect accordingly
		rect.sizeDelta = myDir == Axis.Vertical
			? new Vector2 (_imageSize, numCharacters * (_imageSize + _spacing))
			: new Vector2 (numCharacters * (_imageSize + _spacing), _imageSize);

		// set pivot so we can move above and below by normalised amounts
		rect.pivot = pivot;

		return rect;
	}

	private RectTransform SubRectForCharacters
	(
		CharacterAsset[] characters,
		RectTransform parentTransform,
		Vector2 anchoredPosition,
		string name = "Scroll Block"
	)
	{
		// make block
		RectTransform rect = RectForCharacters(characters.Length, new Vector2(0.5f, 0.5f), name);
		rect.SetParent(parentTransform, false);
		rect.anchoredPosition = anchoredPosition;

		// add grid layout group (this handles the image positions)
		GridLayoutGroup group = rect.gameObject.AddComponent<GridLayoutGroup>();
		group.cellSize = new Vector2(_imageSize, _imageSize);
		group.spacing = new Vector2(_spacing, _spacing);
		group.childAlignment = (myDir == Axis.Vertical) ? TextAnchor.UpperCenter : TextAnchor.MiddleLeft;

		// add images as children
		Image[] images = MakeCharacterImagesAll(characters);
		for (int i = 0; i < images.Length; i++)
		{
			images[i].rectTransform.SetParent(rect);
		}
		return rect;
	}
	
	private Image[] MakeCharacterImagesAll (CharacterAsset[] characters)
	{
		Image[] images = new Image[characters.Length];

		for (int j = 0  ;   j < characters.Length;   j++) { images[j] = MakeCharacterImage(characters[j], ":" + j); }
		return images;
	}

	private Image MakeCharacterImage (CharacterAsset character, string nameAddition = "")
	{
		// A null entry still yields an image, named as an error and with no sprite, and it gets
		// the greyscale material because it cannot count as unlocked.
		string charName = character != null ? character.name : "ERROR: No character";
		Sprite sprite = character != null ? character.idleSprite : null;

		GameObject objectForImage = new GameObject(charName);
		Image image = objectForImage.AddComponent<Image>();
		image.raycastTarget = false;
		image.preserveAspect = true;
		image.sprite = sprite;

		bool isUnlocked = character != null && CharacterManager.IsUnlocked(character);
		image.material = !isUnlocked ? UpdateSceneForPlayer.Instance.sprite_Material_GreyScale : UpdateSceneForPlayer.Instance.sprite_Material_Color;

		return image;
	}


}
