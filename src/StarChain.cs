/*
 * Spawns a staggered zigzag of stars over time from a coroutine. Each star gets a shared downward
 * velocity, a sequential index and a StarInChain forwarder that reports pickups back here.
 * starsInChain keeps the stars in index order. When staggeredActive is set, only the first star
 * starts visible and collectable. StarCollected then reveals the next star and turns on the
 * sparkle two places ahead. RemoveStar, called from each Star's OnDestroy, empties slots instead
 * of removing them, and the chain destroys itself when all are empty. The gizmo drawing repeats
 * the spawn layout, so a change to either needs the same change in the other.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StarChain : StarChainBase
{
	[SerializeField]
	private GameObject starPrefab;
	
	[SerializeField]
	private GameObject starPrefabDouble;

	[Header ("Force applied to stars in chain")]
	[SerializeField]
	private float horizontalSpeed;

	[SerializeField]
	private bool startLeft = true;
	
	/// <summary>
	/// starOffsetX and starsPerRow are not serialized, so the inspector cannot change them.
	/// </summary>
	private float starOffsetX = 0.45f;
	[SerializeField]
	private float starOffsetY = 0.4f;
	private int starsPerRow = 2;
	[SerializeField]
	private float rowSpaceY = 2f;
	[SerializeField]
	private int numberOfRows = 3;
	[SerializeField]
	private bool staggeredActive = true;
	[SerializeField]
	private float verticalSpeed = 0.34f;
	[SerializeField]
	private float scrollSpeedEffect = 1;
	[SerializeField]
	private float minVelocity = -1.2f;

	private static string SPARKLE_GAME_OBJECT_NAME = "SparkleAnim";

	private List<GameObject> starsInChain = new List<GameObject>();

	// Use this for initialization
	void Start ()
	{
		// The list is rebuilt before the coroutine fills it in spawn order.
		starsInChain = new List<GameObject>();
		StartCoroutine(SpawnStarChain());
	}

	private IEnumerator SpawnStarChain()
	{
		bool left = startLeft;

		int totalIndex = 0;

		yield return new WaitForSeconds (0.1f);
		
		//Need a check to stop very slow velocity weirdness
		float vSpeed = verticalSpeed - (ScrollManager.Instance.SpeedCurrent * scrollSpeedEffect);
		// This keeps vSpeed at or below minVelocity, never slower. For example, 0.34 - 1 * 1 =
		// -0.66 is above -1.2, so vSpeed becomes -1.2.
		if(minVelocity < vSpeed)
			vSpeed = minVelocity;
		
		int starsThisRow = starsPerRow;

		for (int i = 0; i < numberOfRows; i++)
		{
			// The first row gets one extra star: with the defaults, rows of 3, 2 and 2 give 7
			// stars.
			if(i == 0)
				starsThisRow ++;
			else 
				starsThisRow = starsPerRow;

			for (int j = 0; j < starsThisRow; j++)
			{
				
				GameObject clone = Instantiate(SaveData.Instance.HasRobber ? starPrefabDouble : starPrefab, transform.position, Quaternion.identity);
				clone.transform.position = transform.position + getPosition(i, j, left);

				Star starCode = clone.GetComponent<Star>();
				// totalIndex matches this star's position in starsInChain, because stars are added
				// in the same order. StarCollected relies on that match.
				starCode.index = totalIndex;
				// The star receives the clamped vSpeed with no scroll effect, so it does not
				// subtract the scroll speed a second time.
				starCode.Setup(vSpeed, 0, horizontalSpeed);
				starCode.SetOwner(this);

				StarInChain starInChain = clone.gameObject.AddComponent<StarInChain>();
				starInChain.starChain = this;
				starInChain.index = totalIndex;

				// Every star after the first starts hidden and uncollectable until the star before
				// it is collected.
				if (staggeredActive && totalIndex > 0)
				{
					clone.GetComponentInChildren<Star>().clamSprite.enabled = false;
					clone.GetComponent<Collider2D> ().enabled = false;
				}

				yield return new WaitForEndOfFrame ();

				// Sparkles stay on for indices 0 and 1; later ones are switched on two steps ahead
				// by StarCollected.
				if (staggeredActive && totalIndex > 1) {
					Transform SparkleGameObject = clone.transform.Find(SPARKLE_GAME_OBJECT_NAME);			
					if (SparkleGameObject != null)
						SparkleGameObject.gameObject.SetActive(false);
				}

				starsInChain.Add (clone);
				totalIndex ++;

				yield return new WaitForEndOfFrame ();
			}

			// Rows alternate direction, producing the zigzag.
			left = !left;

			yield return new WaitForSeconds (0.1f);
		}
	}


	// yellow wire for the first row, red wire for the following rows
	void OnDrawGizmosSelected()
	{
		// The loop must stay in step with SpawnStarChain's row counts and getPosition calls for
		// the preview to match.
		Gizmos.color = Color.yellow;

		bool left = startLeft;
		int starsThisRow = starsPerRow;

		for (int i = 0; i < numberOfRows; i++)
		{
			if(i == 0)
				starsThisRow ++;
			else 
				starsThisRow = starsPerRow;

			for (int j = 0; j < starsThisRow; j++)
			{
				Gizmos.DrawWireSphere(transform.position + getPosition(i, j, left), 0.1f);
			}

			left = !left;
			Gizmos.color = Color.red;
		}
	}


	/// <summary>
	/// For example, with the defaults, row 0 star 0 on the left is (-0.45, 0). Row 1 star 0 on the
	/// right becomes index 1 and sits at (0, 2.4).
	/// </summary>
	private Vector3 getPosition(int rowIndex, int starIndex, bool left)
	{
		Vector3 calculatedPosition = Vector3.zero;
		float positionX = 0;
		float positionY = 0;
		float offsetX = 0;
		int index = starIndex;

		// Rows after the first shift one step along their diagonal, so they start beside the row's
		// offset point rather than on it.
		if (rowIndex > 0) 
			index ++;


		if (left)
		{
			offsetX = -starOffsetX;
			positionX = offsetX + (starOffsetX * index);
		}
		else
		{
			offsetX = starOffsetX;
			positionX = offsetX - (starOffsetX * index);
		}

		float rowOffsetY = rowIndex * rowSpaceY;
		// Each step along a row also rises by starOffsetY, making each row a diagonal.
		positionY = rowOffsetY + (starOffsetY * index);


		calculatedPosition.x = positionX;
		calculatedPosition.y = positionY;

		return calculatedPosition;
	}

	/// <summary>
	/// index comes from the StarInChain on the collected star, so it matches that star's slot.
	/// </summary>
	public override void StarCollected(int index, Collider2D col = null)
	{
		 
		if (staggeredActive)
		{
			if (index < starsInChain.Count - 1)
			{
				starsInChain[index + 1].GetComponentInChildren<Star>().clamSprite.enabled = true;
				starsInChain[index + 1].GetComponent<Collider2D> ().enabled = true;

				// The sparkle two ahead is switched on only when that slot exists.
				if (index < starsInChain.Count - 2) {
					Transform SparkleGameObject = starsInChain [index + 2].transform.Find (SPARKLE_GAME_OBJECT_NAME);			
					if (SparkleGameObject != null)
						SparkleGameObject.gameObject.SetActive (true);
				}
			}
		}
	}

	public void RemoveStar(GameObject item) {
		// The slot is kept (emptied), so StarCollected's index still points at the right star.
		int slot = starsInChain.IndexOf(item);
		if (slot >= 0)
			starsInChain[slot] = null;
		
		// The check runs after every removal, so the chain object outlives its stars by at most
		// one removal.
		if(starsInChain.TrueForAll(p => p == null)) {
			Destroy(gameObject);
		}
	}
}
