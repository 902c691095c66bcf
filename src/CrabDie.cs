/*
 * On death, sets the Animator's Dead flag if this object has an Animator and, when enabled,
 * switches off every 2D collider on the object and its children.
 */
using UnityEngine;

public class CrabDie : SpecialDie
{
    [SerializeField]
    bool disableCrabColliders = true;

    public override void DieDerived()
    {
        if (GetComponent<Animator>())
        {
            GetComponent<Animator>().SetBool("Dead", true);
        }

        if (disableCrabColliders)
        {
            Collider2D[] cols = GetComponentsInChildren<Collider2D>();
            for (int i = 0; i < cols.Length; i++)
            {
                cols[i].enabled = false;
            }
        }
    }
}
