// Stand-in for the Unity engine: 3D physics value holders (no 3D simulation).

namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity { get { return new Vector3(0f, -9.81f, 0f); } }
    }

    public class Rigidbody : Component
    {
        const float FixedStep = 0.02f;

        public Vector3 velocity { get; set; }

        public void AddForce(Vector3 force)
        {
            velocity += force * FixedStep;
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 offset = transform.position - explosionPosition;
            float distance = offset.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce(offset.normalized * explosionForce * scale);
        }
    }

    public class ConstantForce : Behaviour
    {
        public Vector3 force { get; set; }
    }

    public class Collider : Component
    {
        /// <summary>
        /// Gives the object's position whatever point is asked about, unlike Unity, which returns
        /// the closest point on the collider's bounding box.
        /// </summary>
        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            return transform.position;
        }
    }
}
