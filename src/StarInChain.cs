/*
 * Forwards player trigger contacts to its chain along with this star's stored index.
 */
using UnityEngine;

public class StarInChain : MonoBehaviour 
{
	public int index;
	public StarChainBase starChain;

	void OnTriggerEnter2D(Collider2D col)
	{
		if (PlayerController.ColliderIsPlayer (col))
			starChain.StarCollected(index, col);
	}
}
