/*
 * Cycles a Spawnable's myPrefab through pointSetterOptions, wrapping back to the start after the
 * last entry. For example, with three options and the current prefab at index 2, the next is index
 * 0. An empty or missing array leaves the item unchanged.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "New without child option", menuName = "SpawnItems/Options No child")]
public class SpawnOptionWithoutChild : SpawnItemOptions
{
	
	public LocalPointSetter[] pointSetterOptions;

	public override void SetNext(ref Spawnable item) {

		if (pointSetterOptions == null || pointSetterOptions.Length == 0) {
			Debug.LogWarning ("no point options recorded");
			return;
		}

		int nextIndex = GetNextIndex(item.myPrefab);


		item.myPrefab = pointSetterOptions[nextIndex];
	}

	private int GetNextIndex(LocalPointSetter current) {

		int nextIndex = GetIndexOfItem(current);
		nextIndex ++;

		if (nextIndex >= pointSetterOptions.Length) {
			nextIndex = 0;
		}
		return nextIndex;
	}

	private int GetIndexOfItem (LocalPointSetter item) {

		for (int i = 0; i < pointSetterOptions.Length; i ++) {
			// Matching is by reference, so only the exact asset in the array counts.
			if (object.ReferenceEquals(pointSetterOptions[i], item))
				return i;
		}

		// A prefab that is null or not in the list counts as index 0, so the next pick is index 1,
		// or 0 when there is one option.
		return 0;
	}
}
