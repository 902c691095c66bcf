/*
 * An asset type creatable from the SpawnItems menu; it holds nothing.
 */
using UnityEngine;


[CreateAssetMenu (fileName = "New Handles", menuName = "SpawnItems/Editor Handles")]
public class SpawnableEditorControls : ScriptableObject
{
}
