/*
 * Copies point values from the spawn point's PointsOverride into this coral's Points and CoralDie
 * when it starts. The spawn point comes from LocalPointSetter. A point with no children logs a
 * warning, and a missing override leaves the existing values unchanged.
 */
using UnityEngine;

// Look at the relevant local point, and get the point override data, if present.
[RequireComponent(typeof(LocalPointSetter))]
public class CoralObject : MonoBehaviour
{
    private void Start()
    {
        var localPointSetter = GetComponent<LocalPointSetter>();
        var pointParent = localPointSetter.point;
        if (pointParent.childCount == 0)
        {
            Debug.LogWarning("no coral in point!?");
            return;
        }

        PointsOverride coralParent = pointParent.GetComponentInChildren<PointsOverride>();
        Points points = GetComponentInChildren<Points>();
        CoralDie coralDie = GetComponent<CoralDie>();

        if (coralParent != null)
        {
            if (points != null)
            {
                points.points = coralParent.pointsForCoral;

                // The prefab is replaced only when an override prefab is set, while the point
                // value is always copied.
                if (coralParent.overridePointsPrefab != null)
                {
                    points.pointsPrefab = coralParent.overridePointsPrefab;
                }
            }

            if (coralDie != null)
            {
                coralDie.pointsOverride = coralParent.pointsForCoral;
            }
        }
    }
}
