using UnityEngine;

/// <summary>
/// Dont destroy sript for game objects.
/// </summary>

public class DontDestroy : MonoBehaviour {
	static DontDestroy dd = null;

	// Use this for initialization
	void Awake(){
		
		// The first instance survives scene loads; any later copy destroys its whole GameObject.
		if(dd == null){
			DontDestroyOnLoad(this);
			dd = this;
		}
		else if(dd != this){
			Destroy(this.gameObject);
		}
	}
}
