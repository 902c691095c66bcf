/*
 * Places a coloured coral inside a spawned coral object. Init maps the setter's colour to one of
 * four prefab slots and replaces any children of myCoral with a new instance. It then copies the
 * instance's points overrides onto the Points component below and mirrors the coral and its points
 * spawn to the requested side. Static helpers give the display colours and step through the colour
 * cycle. An object with no child under myCoral at Awake, or given a colour with no prefab,
 * destroys itself.
 */
using System;
using UnityEngine;

[Serializable]
public class CoralTypes
{
    public GameObject prefab;

    public bool IsSetUp
    {
        get {
            return prefab != null;
        }
    }
}

public class oldCoralController : MonoBehaviour {

    public CoralTypes Orange;
    public CoralTypes Purple;
    public CoralTypes Yellow;
    public CoralTypes Red;

    public Transform myCoral;
    public Transform pointsSpawnPoint;

    Direction curDir = Direction.Left;

    // ~~~~~~~~~~~~~~~~~~~~ Interface ~~~~~~~~~~~~~~~~~~~~ //

    CoralTypes GetCoralType(CoralType type)
    {
        switch (type) {
        case CoralType.Orange:
            return Orange;
        case CoralType.Purple:
            return Purple;
        case CoralType.Yellow:
            return Yellow;
        case CoralType.Red:
            return Red;
        case CoralType.None:
        default:
            return null;
        }
    }

    /// <summary>
    /// Dividing a Color by 255 scales each component, so (255, 0, 255, 255) becomes (1, 0, 1, 1).
    /// None and unknown types get mid grey.
    /// </summary>
    public static Color GetCoralColor( CoralType type )
    {
        switch (type) {
        case CoralType.Orange:
            return new Color(1f, 0.5f, 0f, 1f);
        case CoralType.Purple:
            return new Color(255, 000, 255, 255) / 255;
        case CoralType.Yellow:
            return new Color(255, 255, 000, 255) / 255;
        case CoralType.Red:
            return new Color(255, 000, 000, 255) / 255;
        case CoralType.None:
        default:
            return new Color(0.5f, 0.5f, 0.5f, 1f);
        }
    }

    /// <summary>
    /// Backward walks None, Orange, Purple, Yellow, Red and back to None; forward walks the same
    /// cycle in reverse.
    /// </summary>
    public static CoralType GetNextCoral(CoralType type, bool forward)
    {
        switch (type) {
        case CoralType.Orange:
            return !forward ? CoralType.Purple : CoralType.None;
        case CoralType.Purple:
            return !forward ? CoralType.Yellow : CoralType.Orange;
        case CoralType.Yellow:
            return !forward ? CoralType.Red : CoralType.Purple;
        case CoralType.Red:
            return !forward ? CoralType.None : CoralType.Yellow;
        case CoralType.None:
        default:
            return !forward ? CoralType.Orange : CoralType.Red;
        }
    }

    /// <summary>
    /// None destroys the object without an error; any other colour lacking a prefab also logs one.
    /// </summary>
    public void Init(CoralSetter info)
    {
        curDir = info.side;
        CoralTypes coralType = GetCoralType(info.type);
        GameObject coralPrefab = coralType != null ? coralType.prefab : null;
        if (coralPrefab != null) {
            SetUp(coralPrefab, info.side);
        } else {
            if (info.type != CoralType.None) {// fail silently.
                Debug.LogError("[Coral Controller] coral type set up incorrectly!");
            }
            GameObject.DestroyImmediate(gameObject);
        }
    }

    void Awake()
    {
        // Needs at least one existing child under myCoral; otherwise the whole coral object is
        // removed.
        if (myCoral == null || myCoral.childCount == 0) {
            Debug.LogError("[Coral Controller] Crab enemy set up incorrectly!");
            GameObject.DestroyImmediate(gameObject);
        }
    }

    void SetUp(GameObject prefab, Direction side)
    {
        // delete old ones first, last child first so an immediate destroy skips none.
        for (int i = myCoral.childCount - 1; i >= 0; i--) {
            Transform child = myCoral.GetChild(i);
            // Destroy is not allowed outside play mode, so DestroyImmediate is used there.
            if (!Application.isPlaying) {
                DestroyImmediate(child.gameObject);
            } else {
                Destroy(child.gameObject);
            }
        }

        Transform childCoral = (GameObject.Instantiate(prefab)).transform;
        childCoral.SetParent(myCoral, false);
        childCoral.localPosition = Vector3.zero;

        // Points are copied only when the new coral has a PointsOverride and a Points component
        // exists below this object. The points prefab is replaced only if the override sets one.
        if (childCoral.GetComponent<PointsOverride>() && GetComponentInChildren<Points>()) {
            GetComponentInChildren<Points>().points = childCoral.GetComponent<PointsOverride>().pointsForCoral;
            if (childCoral.GetComponent<PointsOverride>().overridePointsPrefab != null) {
                GetComponentInChildren<Points>().pointsPrefab = childCoral.GetComponent<PointsOverride>().overridePointsPrefab;
            }
        }

        SetDirection(side, childCoral);
    }

    public void SetDirection( Direction direction, Transform childCoral )
    {
        curDir = direction;

        // set coral to side.
        myCoral.localPosition = SetVectorSide(myCoral.localPosition, curDir);

        if (childCoral != null) {
            childCoral.position = myCoral.position;
            // Inverted, so the coral's x scale takes the opposite sign to its position: Right
            // gives a negative x scale.
            childCoral.localScale = SetVectorSide(childCoral.localScale, curDir, true);
        }

        if (pointsSpawnPoint != null) {
            pointsSpawnPoint.localPosition = SetVectorSide(pointsSpawnPoint.localPosition, curDir);
        } else {
            Debug.LogError("[Coral] Shouldnt flip coral before setting up child coral object");
        }
    }

    /// <summary>
    /// Forces x to |x| for Right and to -|x| for Left or None, then flips the sign when invert is
    /// set; y and z are unchanged.
    /// </summary>
    Vector3 SetVectorSide( Vector3 vector, Direction side, bool invert = false )
    {
        float xVal = Mathf.Abs(vector.x);
        vector.x = (side == Direction.Right) ? xVal : -xVal;
        if (invert) {
            vector.x = -vector.x;
        }
        return vector;
    }


}
