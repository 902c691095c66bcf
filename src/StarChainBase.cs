/*
 * The contract StarInChain uses to report a collected star by index.
 */
using UnityEngine;

public abstract class StarChainBase : MonoBehaviour
{
	public abstract void StarCollected(int index, Collider2D col = null);
}
