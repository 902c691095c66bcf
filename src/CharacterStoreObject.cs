/*
 * Moves one character model between its row holder and a shared target transform. Initialise
 * stores both transforms and parents the model to the row holder. ReturnToMainPos and SetToTempPos
 * stop any running move and start SetTopTarget. That coroutine unparents the model, interpolates
 * toward the target over the given time, snaps it into place as a child, and then raises the
 * static updateBackground event with the character.
 */
using System.Collections;
using UnityEngine;

// A script for a character char the store harness this helps centralise character displays in the character store
public class CharacterStoreObject : MonoBehaviour
{
    public CharacterAsset myCharacter;

    public bool Init
    {
        get { return _init; }
    }
    /// <summary>
    /// Set only when Initialise gets all three arguments non-null. Before that, both move methods
    /// remove this component instead of moving.
    /// </summary>
    private bool _init = false;

    private Transform _standardPosition;
    private Transform _targetedPosition;
    private Coroutine movingRoutine;

    public void Initialise(Transform standardParent, Transform targetedParent, CharacterAsset thisCharacter)
    {
        if (standardParent == null || targetedParent == null || thisCharacter == null)
        {
            DestroyScript("This script requires both transforms to be supplied!?");
            return;
        }

        myCharacter = thisCharacter;

        _targetedPosition = targetedParent;
        _standardPosition = standardParent;

        transform.SetParent(standardParent, false);
        _init = true;
    }

    public void ReturnToMainPos(float moveTime = 0.5f)
    {
        if (!_init)
        {
            DestroyScript("This script needs to be initialised before it can be used!?");
            return;
        }

        if (movingRoutine != null)
        { StopCoroutine(movingRoutine); }
        movingRoutine = StartCoroutine(SetTopTarget(_standardPosition, moveTime));
    }

    public void SetToTempPos(float moveTime = 0.2f)
    {
        if (!_init)
        {
            DestroyScript("This script needs to be initialised before it can be used!?");
            return;
        }

        if (movingRoutine != null)
        { StopCoroutine(movingRoutine); }
        movingRoutine = StartCoroutine(SetTopTarget(_targetedPosition, moveTime));
    }

    /// <summary>
    /// Linearly interpolates world position, Euler angles and scale from their starting values
    /// toward the target's current values. For example, moveToTime 0.5 at 0.1 s per frame takes
    /// about five steps. If the target disappears mid-move, the model's GameObject is destroyed
    /// instead of being parented.
    /// </summary>
    IEnumerator SetTopTarget(Transform newTarget, float moveToTime)
    {
        transform.parent = null;
        var startPos = transform.position;
        var startEulers = transform.localEulerAngles;
        var startScale = transform.localScale;
        // These are the positions before the newTarget is found
        var counter = 0f;
        while (counter < moveToTime && transform != null && newTarget != null)
        {
            transform.position = Vector3.Lerp(startPos, newTarget.position, counter / moveToTime);
            transform.localEulerAngles = Vector3.Lerp(startEulers, newTarget.rotation.eulerAngles, counter / moveToTime);
            transform.localScale = Vector3.Lerp(startScale, newTarget.lossyScale, counter / moveToTime);
            yield return null;
            counter += Time.deltaTime;
        }

        if(transform != null && newTarget != null)
        {
            transform.SetParent(newTarget, false);
            transform.localPosition = Vector3.zero;
            transform.localEulerAngles = Vector3.zero;
            transform.localScale = new Vector3(1f, 1f, 1f);
            if (updateBackground != null)
			{
                updateBackground.Invoke(myCharacter);
            }
            else
            {
				Debug.Log("updateBackground == null");
            }
        } else
        {
            Destroy(transform.gameObject);
        }
    }

    /// <summary>
    /// Logs the reason and removes only this component; the model's GameObject stays.
    /// </summary>
    private void DestroyScript(string reason)
    {
        Debug.LogError("[StoreDisplayObject] " + reason);
        Destroy(this); 
    }

    /// <summary>
    /// Static, so it is shared by every instance; its listeners receive the character whenever any
    /// move finishes.
    /// </summary>
    public static UpdateBackgroundEvent updateBackground = new UpdateBackgroundEvent();
}

[System.Serializable]
public class UpdateBackgroundEvent : UnityEngine.Events.UnityEvent<CharacterAsset> { }
