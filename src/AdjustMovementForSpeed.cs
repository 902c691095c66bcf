/*
 * Each physics step, shifts the object down by the scroll speed times one fixed step times
 * adjustmentMultiplier, but only while that speed is positive.
 */
using UnityEngine;

public class AdjustMovementForSpeed : MonoBehaviour
{
    [Range(0, 2)]
    public float adjustmentMultiplier = 1;

    private void FixedUpdate()
    {
        if (ScrollManager.Instance.SpeedCurrent > 0)
        {
            transform.position += Vector3.down * ScrollManager.Instance.SpeedCurrent * Time.deltaTime * adjustmentMultiplier;
        }
    }
}
