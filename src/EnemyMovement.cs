/*
 * Moves an object along a pair of AnimationCurves. The static Fire adds this component and starts
 * Move, which each frame evaluates the curves at the current and previous lifetimes and adds the
 * difference to the position. Because only the per-frame change is applied, the path starts from
 * wherever the object was when fired and combines with any other movement.
 */
using System.Collections;
using UnityEngine;

public class EnemyMovement : MonoBehaviour {
    public static void Fire(GameObject toFire, AnimationCurve xCurve, AnimationCurve yCurve, Direction startSide, float speedMultiplier = 1) {
        var script = toFire.AddComponent<EnemyMovement>();
        script.Fire(xCurve, yCurve, startSide, speedMultiplier);
    }

    void Fire(AnimationCurve xCurve, AnimationCurve yCurve, Direction startSide, float speedMultiplier = 1) {
        StartCoroutine(Move(xCurve, yCurve, startSide, speedMultiplier));
    }

					/// <summary>
					/// Seconds since this component woke; Awake sets the start time when
					/// AddComponent runs inside Fire.
					/// </summary>
					float LifeTime => Time.time - startTime;

    bool _moving = false;
    float startTime;
    void Awake() => startTime = Time.time;

    IEnumerator Move(AnimationCurve xCurve, AnimationCurve yCurve, Direction startSide, float speedMultiplier = 1) {
		_moving = true;
        float lastFrameTime = LifeTime;

		while(_moving) {
			yield return null;				
            // Example: with x(t) = t and speedMultiplier 2, lifetimes of 0.5 and 0.45 give x
            // values of 1.0 and 0.9, a step of 0.1, or -0.1 when starting from the Right.
            Vector3 pointA = PointAtTime(LifeTime * speedMultiplier, startSide, xCurve, yCurve);
            Vector3 pointB = PointAtTime(lastFrameTime * speedMultiplier, startSide, xCurve, yCurve);
            Vector3 movement = pointA - pointB;
            Debug.Log(movement);
            transform.position += movement;
            lastFrameTime = LifeTime;

        }
    }

    #region static functions
    public static Vector3 PointAtTime(float time, Direction startSide, AnimationCurve xPosition, AnimationCurve yPosition) {
        // Curves are written for the Left side; for the Right side, x is mirrored.
        float mult = startSide == Direction.Left ? 1f : -1f;
        return new Vector3(xPosition.Evaluate(time) * mult, yPosition.Evaluate(time), 0);
    }
    public static Vector3 PointAtTime(float time, Vector3 startPoint, Direction startSide, AnimationCurve xPosition, AnimationCurve yPosition) {
        return startPoint + PointAtTime(time, startSide, xPosition, yPosition);
    }
    #endregion
}
