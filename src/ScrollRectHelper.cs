/*
 * Turns a horizontal ScrollRect into discrete pages. InitialiseSize stores the page count and
 * sizes the content. The private index property converts between a page and the normalized
 * position, and SetToPosition and CycleIndex move through it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectHelper : MonoBehaviour
{
	public float ScrollItemSize = 50;

	bool _initialised = false;
	int _size = 0;
	float _scrollItemSizeUsed = 0;
	ScrollRect _scrollRect = null;
	public ScrollRect MyScrollRect
	{
		get
		{
			if (_scrollRect == null)
			{
				_scrollRect = GetComponent<ScrollRect>();
			}
			return _scrollRect;
		}
	}

	public int CurrentPage()
	{
		return index;
	}

	public void InitialiseSize(int groupSize)
    {
        CheckReferences();

        _scrollItemSizeUsed = ScrollItemSize;

        _size = groupSize;
		// The content width is the item size times the count, so 8 pages of 50 give 400.
		MyScrollRect.content.sizeDelta = new Vector3(_scrollItemSizeUsed * _size, MyScrollRect.content.sizeDelta.y);
    }

	int index
	{
		get
		{
			// Rounds the normalized position to the nearest page. For example, 5 pages at 0.6 give
			// 2.4, which rounds to 2, clamped into 0..size-1.
			int result = Mathf.RoundToInt(NormalizedPosition * (_size - 1));
			return Mathf.Clamp(result,0,_size-1);
		}
		set
		{
			value = Mathf.Clamp(value, 0, _size - 1);
			// A single page sits at 0.
			NormalizedPosition = _size > 1 ? (float)value / (float)(_size - 1) : 0f;
		}
	}

    public float NormalizedPosition
	{
		// Reads _scrollRect directly, which is only filled through MyScrollRect, so InitialiseSize
		// or SetToPosition has to run first.
		get { return _scrollRect.horizontalNormalizedPosition; }
		set { _scrollRect.horizontalNormalizedPosition = value; }
	}

    public void SetToPosition(int setToIndex)
    {
        CheckReferences();

		index = setToIndex;
    }

    /// <summary>
    /// Clamps the step to the page range and plays the sound only when the page changes. At either
    /// end it returns the unchanged index.
    /// </summary>
    public int CycleIndex(int dir)
    {
        int currentIndex = index;
        int nextIndex = Mathf.Clamp(currentIndex + dir,0,_size-1);
        if (nextIndex != currentIndex)
		{
			SetToPosition( nextIndex );
			MusicManager.Instance.PlayIsolatedClip(MusicManager.Instance.sfx_CycleCharacter );
		}
        return nextIndex;
    }

    /// <summary>
    /// Runs once, on the first InitialiseSize or SetToPosition call. Reading MyScrollRect here
    /// caches the ScrollRect.
    /// </summary>
    private void CheckReferences()
    {
        if (_initialised)
        { return; }
        if (MyScrollRect == null)
        {
            Debug.LogWarning("[ScrollInfoAccess] Not set up correctltly");
            Destroy(gameObject);
        }
        _initialised = true;
    }
}
