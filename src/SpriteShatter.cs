/*
 * Splits a sprite into child pieces when a player outside the grace period hits it, giving physics
 * bodies to pieces past a depth and optionally shaking the main camera. The hasShattered guard
 * lets only the first real split happen.
 */
using UnityEngine;
 
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteShatter : MonoBehaviour {

    public SpriteRenderer MyRenderer;
    public Sprite[] explodedSprites;
	public float explosionForce = 100f;
	public float explosionRadius = 2f;
	public float bounce = 20f;
	[Range(0f, 1f)]public float gravityMultiplier;

	public bool hasShattered = false;

	public int rowStayDepth = 3;

	public bool camShake = true;
	public CamShake.CamShakeVariables shakeVariables;

	public void Explode() {

		Vector2 position = transform.position;
		Explode (position, explosionForce, explosionRadius, bounce, gravityMultiplier);
		
	}

	void Explode(Vector2 fromPoint, float withForce, float withRadius, float bounce, float gravity) {

		if (hasShattered)
			return;

        if (MyRenderer == null || explodedSprites == null || explodedSprites.Length == 0) {
            Debug.LogError("Cannot make shatter sprite");
            return;
		}
		// Before shattering, a hidden renderer or extra children count as leftovers: they are
		// destroyed and the sprite is shown again, without splitting.
		if (!MyRenderer.enabled) {
			foreach(Transform child in MyRenderer.transform){
				Destroy(child.gameObject);
			}
			MyRenderer.enabled = true;
			return;
		}
		if (transform.childCount > 1) {
			foreach(Transform child in MyRenderer.transform){
				Destroy(child.gameObject);
			}
			MyRenderer.enabled = true;
			return;
		}
		hasShattered = true;
		if (camShake) {
			CamShake.ShakeCam(Camera.main, shakeVariables);
		}
		MyRenderer.enabled = false;
        for (int i = 0; i < explodedSprites.Length; ++i) {

			if( explodedSprites[i] != null ) {
				float offsetX = explodedSprites[ i ].rect.x - MyRenderer.sprite.rect.x;
				float offsetY = explodedSprites[ i ].rect.y - MyRenderer.sprite.rect.y;

				// Pixel offset from the whole sprite's pivot to the piece's pivot in sheet space,
				// converted to local units; a piece 64 px to the right with equal pivots at 100
				// pixels per unit sits 0.64 units right.
				Vector3 pos = ( -MyRenderer.sprite.pivot + explodedSprites[ i ].pivot + new Vector2( offsetX, offsetY ) ) / MyRenderer.sprite.pixelsPerUnit;

				SpriteRenderer newRenderer = new GameObject( explodedSprites[ i ].name ).AddComponent<SpriteRenderer>();

				newRenderer.sortingOrder = MyRenderer.sortingOrder + 1;
				newRenderer.sprite = explodedSprites[ i ];
				newRenderer.transform.SetParent( MyRenderer.transform );
				newRenderer.transform.localPosition = pos;
				newRenderer.transform.localScale = new Vector3(1f, 1f, 1f);

				// Piece index across the sheet in piece widths; only pieces beyond rowStayDepth,
				// or exactly at it on a coin flip, get a Rigidbody and fly off.
				int row = Mathf.RoundToInt(offsetX / explodedSprites[i].rect.width);
				
				if ((row > rowStayDepth) || (row == rowStayDepth && Random.Range (0, 2) == 0)) {

                    Rigidbody body = newRenderer.gameObject.AddComponent<Rigidbody>();


					if( gravity < 1f ) {
						ConstantForce g = body.gameObject.AddComponent<ConstantForce>();

						// Counters part of gravity: with gravity 0.25 the opposing force is 0.75
						// of it, leaving a quarter at the default mass of 1.
						g.force = -Physics.gravity * (1f-gravity);
					}

					body.AddExplosionForce( withForce, fromPoint, withRadius);

					// Adds an extra push against gravity scaled by bounce.
					body.AddForce (-Physics.gravity * bounce);
				}
			} else {
				Debug.LogWarning("supplied sprite (" + i + ") is null");
			}
			
        }

    }

	public void _OnCollisionEnter2D(Collision2D other){

		PlayerController p = PlayerController.ColliderIsPlayer (other.collider);

		// if null the player collider is not ours.
		if (p != null && !p.IsGracePeriodActive) {
			
			Vector2 position = other.contacts [0].point;
			
			Explode (position, explosionForce, explosionRadius, bounce, gravityMultiplier);
			
		}
	}


	public void _OnTriggerEnter2D(Collider2D other, bool force=false){

		PlayerController p = PlayerController.ColliderIsPlayer (other);

		// if null the player collider is not ours.
		if ((p != null && !p.IsGracePeriodActive) || force) {
			
			// The explosion origin is the midpoint between this object and the other collider's
			// transform.
			Vector2 position = transform.position + ((other.transform.position - transform.position) / 2f);

			Explode (position, explosionForce, explosionRadius, bounce, gravityMultiplier);
			
		}
	}
}
