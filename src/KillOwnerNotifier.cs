/*
 * Destroys the assigned owner object when this component is destroyed.
 */
using UnityEngine;

public class KillOwnerNotifier : MonoBehaviour
{
    public GameObject ownerToDestroy;

    public void OnDestroy()
    {
        if (ownerToDestroy != null)
        {
            Destroy(ownerToDestroy);
        }
    }
}
