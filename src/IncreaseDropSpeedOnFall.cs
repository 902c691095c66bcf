/*
 * Increases a falling body's downward pull by rewriting its ConstantForce2D, once, on the first
 * frame it moves down while the scroll is running.
 */
using UnityEngine;

public class IncreaseDropSpeedOnFall : MonoBehaviour {

    [Range(0, 1)] public float effectAmount;
    public float effectMultiplier;

    bool switched;

    Rigidbody2D rb;
    ConstantForce2D constForce;

	// Use this for initialization
	void Start () {
        rb = GetComponent<Rigidbody2D>();
        if (rb == null) { Debug.LogError("Missing Rigidbody2D"); }
        constForce = GetComponent<ConstantForce2D>();
        if (GetComponent<ConstantForce2D>() == null) { Debug.LogError("Missing ConstantForce2D"); }
	}

    void Update()
    {
        if (ScrollManager.Instance.SpeedCurrent > 0 && effectAmount > 0 && !switched)
        {
            if (rb.velocity.y < 0)
            {
                // Example: gravity -10, force 0, SpeedCurrent 2, effectMultiplier 1 and
                // effectAmount 0.5 give Lerp(-10, -20, 0.5) = -15, so the constant force becomes
                // -5 on top of gravity.
                float originalForce = (Physics.gravity.y + constForce.force.y);

                float newV = Mathf.Lerp(originalForce, originalForce * ScrollManager.Instance.SpeedCurrent * effectMultiplier, effectAmount);


                float remainder = newV - Physics.gravity.y;

                constForce.force = Vector3.up * remainder;
                // Prevents any further change after this first one.
                switched = true;
            }
        }
    }

}
