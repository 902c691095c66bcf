/*
 * Sets the layer of a GameObject and, recursively, of every descendant; the string overload
 * resolves the layer name first.
 */
using UnityEngine;

public class LayerMove {

	public static void ChangeLayers(GameObject go, string name ) {
		ChangeLayers (go, LayerMask.NameToLayer (name));
	}

	public static void ChangeLayers(GameObject go, int layer ) {
		go.layer = layer;

		foreach (Transform child in go.transform) {
			ChangeLayers (child.gameObject, layer);
		}
	}

}
