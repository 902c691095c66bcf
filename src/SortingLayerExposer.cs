/*
 * Applies an inspector-set sorting layer name and order to this object's MeshRenderer at Awake,
 * and again whenever SetOrder runs.
 */
using UnityEngine;

public class SortingLayerExposer : MonoBehaviour
{
    public string SortingLayerName = "Default";
    public int SortingOrder;

    [InspectorButton("SetOrder")] public bool setOrder;

    // Use this for initialization
    private void Awake()
    {
        SetOrder();
    }

    private void SetOrder()
    {
        gameObject.GetComponent<MeshRenderer>().sortingLayerName = SortingLayerName;
        gameObject.GetComponent<MeshRenderer>().sortingOrder = SortingOrder;
    }
}
