/*
 * Static helpers that turn an angle into a force vector and trace a projectile arc as line
 * segments for gizmo or debug drawing.
 */
using UnityEngine;

public class ForceHelper : MonoBehaviour {

    public static Vector3 ForceAtAngle_FromUp(float angle_Degrees, float forceMagnitude) {
        // Rotating up around -forward turns clockwise, so 0 degrees points straight up and 90
        // gives (1, 0, 0).
        Vector3 forceDirection = (Quaternion.AngleAxis(angle_Degrees, -Vector3.forward) * Vector3.up);

        return forceDirection * forceMagnitude;
    }

    public static Vector3 ForceAtAngle_FromUp(float angle_Degrees, float forceMagnitude, float upwordAddition) {
        Vector3 forceDirection = (Quaternion.AngleAxis(angle_Degrees, -Vector3.forward) * Vector3.up);

        forceDirection *= forceMagnitude;
        // The extra lift is added after scaling, so it is not multiplied by forceMagnitude.
        forceDirection.y += upwordAddition;

        return forceDirection;
    }

    public static void OnGizmos_DrawProjectile(Vector3 startPoint, Vector3 takeOffVelocity, int accuracy, float lineTime,float gravityScale = 1f) {

        Vector3 previousDrawPoint = startPoint;

        for(int i = 1; i < accuracy + 1; i++) {

            // Splits lineTime into accuracy equal steps; with accuracy 10 and lineTime 2, t runs
            // 0.2, 0.4 up to 2, and accuracy 0 draws nothing.
            float t = lineTime * ((float)i / (float)accuracy);
            // Standard ballistic position; the z part of takeOffVelocity is ignored.
            Vector3 position = startPoint + Vector3.right * takeOffVelocity.x * t + Vector3.up * takeOffVelocity.y * t + 0.5f * Physics.gravity *  t * t * gravityScale;
            Gizmos.DrawLine(previousDrawPoint, position);

            previousDrawPoint = position;
        }
    }

    public static void Debug_DrawProjectile(Vector3 startPoint, Vector3 takeOffVelocity, int accuracy, float lineTime, Color lineColor, float duration = 2f, float gravityScale = 1f) {

        Vector3 previousDrawPoint = startPoint;

        for(int i = 1; i < accuracy + 1; i++) {

            float t = lineTime * ((float)i / (float)accuracy);
            Vector3 position = startPoint + Vector3.right * takeOffVelocity.x * t + Vector3.up * takeOffVelocity.y * t + 0.5f * Physics.gravity *  t * t * gravityScale;
            Debug.DrawLine(previousDrawPoint, position, lineColor, duration);

            previousDrawPoint = position;
        }
    }
}
