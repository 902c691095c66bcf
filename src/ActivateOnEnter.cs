/*
 * Turns on objectToActivate when a collider on a layer in layerMask enters this 2D trigger;
 * because triggerOnce is always true, only the first matching entry counts.
 */
using UnityEngine;

public class ActivateOnEnter : MonoBehaviour
{
    [SerializeField]
    private GameObject objectToActivate;

    [SerializeField]
    private LayerMask layerMask;

    private bool triggered;

    private bool triggerOnce = true;

    private void OnTriggerEnter2D(Collider2D col)
    {
        // Early outs.
        if (triggerOnce && triggered)
        {
            return;
        }

        if (LayerMaskHelper.ContainsLayer(layerMask, col.gameObject.layer))
        {
            if (triggerOnce && !triggered)
            {
                triggered = true;
            }

            if (objectToActivate != null)
            {
                objectToActivate.SetActive(true);
            }
        }
    }
}
