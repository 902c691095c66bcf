/*
 * Turns the transform about z so that position 1 equals rotationPerFullCycle full turns. Each move
 * is forced in the chosen direction: SetToPosition eases part of the way on each frame, while
 * SetToPositionNoLerp jumps straight there.
 */
using UnityEngine;

/// <summary>
/// Rotates the attatched transform through a given number of 360 degree rotations.
/// At 1 the transform should be rotated 360 degrees
/// </summary>
public class GachaWheel : MonoBehaviour
{
    public bool clockwise;
    public float rotationPerFullCycle = 3;
    public float lerpSpeed = 1;

    public void SetToPosition(float pos)
    {
        // For example, 0.5 with 3 turns gives 540 % 360 = 180. If clockwise and the current angle
        // is 90, the target becomes -180, so the wheel moves downward.
        Vector3 newEuler = new Vector3(0, 0, (pos * 360 * rotationPerFullCycle) % 360);
        Vector3 currentEuler = transform.localEulerAngles;
        if (clockwise && newEuler.z > currentEuler.z)
        {
            newEuler.z -= 360;
        }
        else if(clockwise == false && newEuler.z < currentEuler.z)
        {
            newEuler.z += 360;
        }

        // Moves deltaTime times lerpSpeed of the remaining angle on each call, so it must be
        // called every frame to settle.
        transform.localEulerAngles = Vector3.Lerp(currentEuler, newEuler, Time.deltaTime * lerpSpeed);
    }

    public void SetToPositionNoLerp(float pos)
    {
        Vector3 newEuler = new Vector3(0, 0, (pos * 360 * rotationPerFullCycle) % 360);
        Vector3 currentEuler = transform.localEulerAngles;
        if (clockwise && newEuler.z > currentEuler.z)
        {
            newEuler.z -= 360;
        }
        else if (clockwise == false && newEuler.z < currentEuler.z)
        {
            newEuler.z += 360;
        }

        transform.localEulerAngles = newEuler;
    }
}
