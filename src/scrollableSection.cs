using UnityEngine;

/// <summary>
/// A piece of level that the scroll manager moves down the screen. Each new section is placed at
/// the NextPosition of the one before it.
/// </summary>
public class scrollableSection : MonoBehaviour
{
    /// <summary>
    /// The top of this section, where the next one starts. A section with no height starts the
    /// next one at its own position.
    /// </summary>
    public virtual Vector3 NextPosition()
    {
        return transform.position;
    }
}
