using UnityEngine;

/// <summary>
/// Set the text mesh color of the Text Mesh in the object as well as other text mesh objects 
/// in a seperate array if they are assigned in the inspector.
/// </summary>

[RequireComponent (typeof (TextMesh))]
public class SetTextMeshColor : MonoBehaviour {

	public Color textColor = Color.white;
	public TextMesh _meshTextMesh;
	public TextMesh[] _meshTextMeshShadow;

	void Awake () {

		// RequireComponent should ensure the TextMesh is present, so the fallback branch is only a
		// guard.
		if (GetComponent<TextMesh> ()) {
			_meshTextMesh = GetComponent<TextMesh> ();
			_meshTextMesh.color = textColor;

		} else {
			Debug.LogWarning ("No text mesh destroyinh now!");
			Destroy (this);
		}
	}

	void Update () {
		_meshTextMesh.color = textColor;
		// Only the alpha is copied to the shadow meshes, so their own RGB colours are kept.
		for (int i = 0; i < _meshTextMeshShadow.Length; i++) {
			Color col = _meshTextMeshShadow[i].color;
			col.a = textColor.a;

			_meshTextMeshShadow[i].color = col;
		}
	}
}
