/*
 * A collectible star that falls either by moving its transform with the scroll speed or, when
 * isSpecial, through its Rigidbody2D velocity. Update does nothing until Setup is called. On
 * player contact, it adds one star, or two when the save has the robber flag, and adds points with
 * a floating label. It then reports the pickup to StarSpawn and destroys itself. Level events stop
 * its physics when the player dies and destroy it on reset. OnDestroy frees its slot in the owning
 * StarChain and unsubscribes those listeners.
 */
using UnityEngine;

public class Star : MonoBehaviour {

	public GameObject pointsPrefab;
	public GameObject destroyPrefab;
	public SpriteRenderer clamSprite;
	public Rigidbody2D rb;

	public int index;

	public bool isSpecial;

	public int points = 5;

	public bool stopFallingOnPlayerdied = true;
	public float dampenMovementSpeed = 1;

	private float horizontalSpeed;
	private float verticalSpeed = 0.6f;
	private float vSpeed = 0;
	private float scrollSpeedEffect = 1;
	private bool isSpeedSpecial = false;


	private bool ready = false;

	private StarChain owner;
	
	void Start() {
		// These listeners must be removed in OnDestroy, which mirrors this condition.
		if(stopFallingOnPlayerdied)
			LevelManager.Instance.playerDied.AddListener(StopFalling);
		
		LevelManager.Instance.resetLevel.AddListener(ResetItem);
	}

	public void Setup(float startVel, float scrollEff, float horizVel)
	{
		if (isSpecial) {
			verticalSpeed = startVel;
			scrollSpeedEffect = scrollEff;
			horizontalSpeed = horizVel;
			// For example, startVel -1.2 with scrollEff 0 gives -1.2 directly. With scrollEff 1
			// and a scroll speed of 2, startVel 0.6 gives 0.6 - 2 = -1.4.
			vSpeed = verticalSpeed - (ScrollManager.Instance.SpeedCurrent * scrollSpeedEffect);
			rb.velocity = new Vector2(horizontalSpeed, vSpeed);
		}
		
		ready = true;
	}

	public void SetOwner(StarChain chain) {
		owner = chain;
	}

	// Update is called once per frame
	void Update () {
		if(!ready)
			return;

		// Special stars are driven by the rigidbody velocity from Setup, so moving the transform
		// here would double their motion.
		if(!isSpecial)
			transform.position -= new Vector3(0,ScrollManager.Instance.SpeedCurrent * Time.deltaTime * dampenMovementSpeed, 0);
	}
	
	void OnTriggerEnter2D(Collider2D col) {
		// A dead player collects nothing.
		if (PlayerController.ColliderIsPlayer(col) && !PlayerController.Instance.IsDead) {
			PointsRecorder.Instance.AddStar(1);
			if (SaveData.Instance.HasRobber)
				PointsRecorder.Instance.AddStar(1);

			if (points > 0) {
				PointsRecorder.Instance.AddPoints (points);

				GameObject p = Instantiate(pointsPrefab, transform.position, Quaternion.identity);
				// The label is expected on the first child of the points prefab.
				p.transform.GetChild (0).GetComponent<TextMesh> ().text = points.ToString();
			}

			if(destroyPrefab != null)
				Instantiate(destroyPrefab, transform.position, Quaternion.identity);

			StarSpawn.StarCollected(index, isSpecial);
			Destroy (gameObject);
		}
	}

	private void StopFalling(){
		if (rb == null)
		{
			Debug.LogError("Who did I miss? " + gameObject.name, this);
			rb = GetComponent<Rigidbody2D>();
		}
		// Turning off simulation freezes the star where it is, without destroying it.
		rb.simulated = false;
	}
	
	private void ResetItem() {
		Destroy(gameObject);
	}

	void OnDestroy() {
		// The chain empties this star's slot and destroys itself once every slot is empty.
		if(owner != null)
			owner.RemoveStar(gameObject);

		// The check stops OnDestroy from throwing when LevelManager.Instance is null.
		if(LevelManager.Instance != null) {
			if(stopFallingOnPlayerdied)
				LevelManager.Instance.playerDied.RemoveListener(StopFalling);

			LevelManager.Instance.resetLevel.RemoveListener(ResetItem);
		}
	}
}
