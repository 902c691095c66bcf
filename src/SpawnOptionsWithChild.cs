/*
 * Cycles a Spawnable's childObject through childOptions, matched by reference. An unknown child
 * counts as index 0. The chosen child decides the prefab: a non-null child sets myPrefab to
 * pointSetterBase, while a null child clears myPrefab. With myPrefab cleared, Spawnable.IsSet
 * fails and Awake spawns nothing. The method returns early if the base setter or the options are
 * missing.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "New with child option", menuName = "SpawnItems/Options with child")]
public class SpawnOptionsWithChild : SpawnItemOptions
{
	/// <summary>
	/// Originally used for ship spawning - need something to place points etc.
	/// </summary>
	public LocalPointSetter pointSetterBase;

	/// <summary>
	/// An entry whose child is null is a valid "nothing here" option in the cycle.
	/// </summary>
	public ChildOptions[] childOptions;

	[System.Serializable]
	public class ChildOptions {
		public GameObject child;
		public Color drawColor;
	}

	public override void SetNext(ref Spawnable item) {
		if (pointSetterBase == null || childOptions == null || childOptions.Length == 0) {
			Debug.LogWarning ("no point options recorded");
			return;
		}

		int nextIndex = GetNextIndex(item.childObject);
		
		item.childObject = childOptions[nextIndex].child;

		if(item.childObject != null) {
			if(!object.ReferenceEquals(pointSetterBase, item.myPrefab)) {
				item.myPrefab = pointSetterBase;
			}
		}
		else {
			// Clearing the prefab is what turns an empty option into no spawn at all.
			item.myPrefab = null;
		}

	}


	private int GetNextIndex(GameObject current) {

		int nextIndex = GetIndexOfItem(current);
		nextIndex ++;

		if (nextIndex >= childOptions.Length) {
			nextIndex = 0;
		}
		return nextIndex;
	}

	private int GetIndexOfItem (GameObject item) {

		for (int i = 0; i < childOptions.Length; i ++) {
			if (object.ReferenceEquals(childOptions[i].child, item))
				return i;
		}

		return 0;
	}


}
