/*
 * An asset type whose SetNext advances a Spawnable's settings to the next option in place.
 */
using UnityEngine;

public abstract class SpawnItemOptions : ScriptableObject
{
	public abstract void SetNext(ref Spawnable item);
}
