/*
 * Declares a component that requires a Button but defines no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CallButtonOnKeyDown : MonoBehaviour {
}
