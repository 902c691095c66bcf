/*
 * A Button that shows its flasher object only while in the Normal selection state, pulsing the
 * CanvasGroup alpha each frame between minAlpha and 1.
 */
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
		bool isFlashing = currentSelectionState == SelectionState.Normal;
		if (flasher.activeSelf != isFlashing)
		{ flasher.SetActive(isFlashing); }
		if(isFlashing) flasherCanvas.alpha = Mathf.Clamp(Mathf.PingPong(Time.time * flashSpeed, time), minAlpha, 1);
	}
}
