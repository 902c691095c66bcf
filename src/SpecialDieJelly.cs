/*
 * A jelly's death: sets its Animator's Dead flag, frees it from its parent and stops it. It then
 * replaces any constant force with a pull straight down, so it sinks, and destroys the listed
 * objects. Runs after the base death effects.
 */
using UnityEngine;

public class SpecialDieJelly : SpecialDie
{
	public GameObject[] disabeleOnDeath;

	public float DownwardVelocity = 5.0f;

	public override void DieDerived()
	{
		if (GetComponent<Animator>())
		{
			GetComponent<Animator>().SetBool("Dead", true);
		}
		if (this.transform.parent != null)
		{
			this.transform.parent = null;
		}

		Rigidbody2D rb;
		if (GetComponent<Rigidbody2D>())
		{
			rb = GetComponent<Rigidbody2D>();
		}
		else
		{
			rb = this.gameObject.AddComponent<Rigidbody2D>();
		}

		rb.velocity = Vector2.zero;

		ConstantForce2D cforce;
		if (GetComponent<ConstantForce2D>())
		{
			cforce = GetComponent<ConstantForce2D>();
		}
		else
		{
			cforce = this.gameObject.AddComponent<ConstantForce2D>();
		}
		// DownwardVelocity is used as a force, not a speed: 5 gives a constant force of (0, -5),
		// so the object speeds up over time.
		cforce.force = Vector2.down * DownwardVelocity;

		// Death visuals - destroy
		if (disabeleOnDeath != null)
		{
			for (int i = 0; i < disabeleOnDeath.Length; i++)
			{
				if (disabeleOnDeath[i] != null)
				{
					Destroy(disabeleOnDeath[i]);
				}
			}
		}
	}
}
