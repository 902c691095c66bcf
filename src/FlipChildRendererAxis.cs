/*
 * Copies the flipX and flipY of a reference SpriteRenderer onto other renderers, once at Start and
 * again whenever the cached flags stop matching the reference.
 */
using UnityEngine;
 
public class FlipChildRendererAxis : MonoBehaviour {
    public SpriteRenderer referenceRenderer;
    public SpriteRenderer[] updateRenderers;
  
	private	bool _flipX;
	private	bool _flipY;
  
	void Start (){
		UpdateAxis();
	}
	 
	void Update (){
		if(_flipX != referenceRenderer.flipX || _flipY != referenceRenderer.flipY){
			UpdateAxis();
		}
	}
	
	void UpdateAxis(){
		_flipX = referenceRenderer.flipX;
		_flipY = referenceRenderer.flipY;
 
		// Null entries in the array are skipped.
		foreach (SpriteRenderer s in updateRenderers){
            if (s != null){
                s.flipX = _flipX;
                s.flipY = _flipY;
            }
		}
	}
}
