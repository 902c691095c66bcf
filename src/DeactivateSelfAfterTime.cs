/*
 * Disables its GameObject once more than timeInSeconds have passed since Awake, checking every
 * frame.
 */
using UnityEngine;

public class DeactivateSelfAfterTime : MonoBehaviour
{
    [SerializeField]
    private float timeInSeconds;

    private float timeOnAwake;

    private void Awake()
    {
        timeOnAwake = Time.time;
    }

    private void Update()
    {
        if (Time.time > timeOnAwake + timeInSeconds)
        {
            gameObject.SetActive(false);
        }
    }
}
