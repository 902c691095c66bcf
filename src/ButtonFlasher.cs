using UnityEngine;
using UnityEngine.UI;

public class ButtonFlasher : Button
{
	[Header("Flasher Properties")]
	public GameObject flasher;
	public CanvasGroup flasherCanvas;
	public float flashSpeed = 1f;
	public float minAlpha = 0.2f;
	float time = 1f;
	
	void Update ()
	{
		// Flashing runs only in the Normal state, so hovering, pressing or selecting hides the
		// flasher.
		bool _isHighlighted = currentSelectionState == SelectionState.Normal;
		if (flasher.activeSelf != _isHighlighted)
		{ flasher.SetActive(_isHighlighted); }
		// PingPong swings 0 to 1 and back; values below minAlpha are held at minAlpha.
		if(_isHighlighted) flasherCanvas.alpha = Mathf.Clamp(Mathf.PingPong(Time.time * flashSpeed, time), minAlpha, 1);
	}
}
