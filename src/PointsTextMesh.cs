using UnityEngine;

/// <summary>
/// The points popup's text. The popup may carry a shadow copy of the text, so every TextMesh
/// under it is set.
/// </summary>
public class PointsTextMesh : MonoBehaviour
{
    public void SetValue(string value)
    {
        foreach (TextMesh textMesh in GetComponentsInChildren<TextMesh>())
        {
            textMesh.text = value;
        }
    }
}
