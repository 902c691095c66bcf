/*
 * SelectionBase makes a scene-view click on a child select this object.
 */
using UnityEngine;

[SelectionBase]
public class PositionChildren : MonoBehaviour {
}
