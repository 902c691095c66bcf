using UnityEngine;

/// <summary>
/// So we can pop confetti off of certin anim events!
/// </summary>
public class Hud_ConfettieAnimEvent : MonoBehaviour
{
	//Default
	public void ANIMEVENT_HUDConfetti()
	{
		if (HUD_Manager.Instance != null)
		{
			HUD_Manager.Instance.DoConfetti(CongratsType.HighScore);
		}
	}

	public void ANIMEVENT_HUDConfetti_FreeGift()
	{
		if (HUD_Manager.Instance != null)
		{
			HUD_Manager.Instance.DoConfetti(CongratsType.OpenFreeGift);
		}
	}

	public void ANIMEVENT_HUDConfetti_OpenChest()
	{
		if (HUD_Manager.Instance != null)
		{
			HUD_Manager.Instance.DoConfetti(CongratsType.OpenChest);
		}
	}
}
