// Stand-in for the Unity engine: 2D colliders, contacts and cast hits (axis-aligned shapes, no rotation).
using System;

namespace UnityEngine
{
    // A world shape: an axis-aligned box (half extents hx, hy) grown by a radius r.
    // A box has r = 0, a circle hx = hy = 0, a capsule a segment grown by its half width.
    internal struct Shape2D
    {
        public float cx, cy, hx, hy, r;

        public Shape2D(float cx, float cy, float hx, float hy, float r)
        {
            this.cx = cx;
            this.cy = cy;
            this.hx = hx;
            this.hy = hy;
            this.r = r;
        }

        public Vector2 Center { get { return new Vector2(cx, cy); } }

        public Vector2 Closest(float px, float py)
        {
            return new Vector2(Math.Min(Math.Max(px, cx - hx), cx + hx), Math.Min(Math.Max(py, cy - hy), cy + hy));
        }

        public bool Overlaps(Shape2D o)
        {
            float gx = Math.Abs(cx - o.cx) - (hx + o.hx);
            float gy = Math.Abs(cy - o.cy) - (hy + o.hy);
            if (gx < 0f && gy < 0f)
            {
                return true;
            }
            gx = Math.Max(gx, 0f);
            gy = Math.Max(gy, 0f);
            float rr = r + o.r;
            return gx * gx + gy * gy < rr * rr;
        }

        // First distance along the unit direction (dx, dy) at which a circle of radius extra starting at
        // (ox, oy) touches this shape, or -1 if it does not within len.
        public float Cast(float ox, float oy, float dx, float dy, float len, float extra)
        {
            float rr = r + extra;
            float px = ox - cx, py = oy - cy;
            float gx = Math.Max(Math.Abs(px) - hx, 0f), gy = Math.Max(Math.Abs(py) - hy, 0f);
            if (gx * gx + gy * gy <= rr * rr)
            {
                return 0f;
            }
            float best = -1f;
            Keep(ref best, Slab(px, py, dx, dy, hx + rr, hy));
            Keep(ref best, Slab(px, py, dx, dy, hx, hy + rr));
            for (int i = 0; i < 4; i++)
            {
                float kx = (i & 1) == 0 ? -hx : hx, ky = (i & 2) == 0 ? -hy : hy;
                Keep(ref best, Circle(px - kx, py - ky, dx, dy, rr));
            }
            return best <= len ? best : -1f;
        }

        static void Keep(ref float best, float t)
        {
            if (t >= 0f && (best < 0f || t < best))
            {
                best = t;
            }
        }

        static float Slab(float ox, float oy, float dx, float dy, float ex, float ey)
        {
            float tmin = 0f, tmax = float.MaxValue;
            return Axis(ox, dx, ex, ref tmin, ref tmax) && Axis(oy, dy, ey, ref tmin, ref tmax) ? tmin : -1f;
        }

        static bool Axis(float o, float d, float e, ref float tmin, ref float tmax)
        {
            if (Math.Abs(d) < 1e-9f)
            {
                return Math.Abs(o) <= e;
            }
            float t1 = (-e - o) / d, t2 = (e - o) / d;
            tmin = Math.Max(tmin, Math.Min(t1, t2));
            tmax = Math.Min(tmax, Math.Max(t1, t2));
            return tmin <= tmax;
        }

        static float Circle(float fx, float fy, float dx, float dy, float rr)
        {
            float b = fx * dx + fy * dy, c = fx * fx + fy * fy - rr * rr;
            float disc = b * b - c;
            if (disc < 0f)
            {
                return -1f;
            }
            float t = -b - (float)Math.Sqrt(disc);
            return t >= 0f ? t : -1f;
        }
    }

    public class Collider2D : Behaviour
    {
        [NonSerialized] internal int physicsId;

        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        internal Shape2D WorldShape()
        {
            Vector3 p = transform.position;
            Vector3 s = transform.lossyScale;
            Shape2D shape = LocalShape(new Vector2(Math.Abs(s.x), Math.Abs(s.y)));
            shape.cx = p.x + offset.x * s.x;
            shape.cy = p.y + offset.y * s.y;
            return shape;
        }

        internal virtual Shape2D LocalShape(Vector2 scale)
        {
            return new Shape2D(0f, 0f, 0f, 0f, 0f);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override Shape2D LocalShape(Vector2 scale)
        {
            return new Shape2D(0f, 0f, size.x * scale.x / 2f, size.y * scale.y / 2f, 0f);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Shape2D LocalShape(Vector2 scale)
        {
            return new Shape2D(0f, 0f, 0f, 0f, radius * Math.Max(scale.x, scale.y));
        }
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(0.5f, 1f);

        internal override Shape2D LocalShape(Vector2 scale)
        {
            float w = size.x * scale.x / 2f, h = size.y * scale.y / 2f;
            // Here the long axis is picked from size. Unity's capsule takes its axis from its
            // direction property, which this stub lacks.
            return h >= w ? new Shape2D(0f, 0f, 0f, h - w, w) : new Shape2D(0f, 0f, w - h, 0f, h);
        }
    }

    public struct ContactPoint2D
    {
        internal ContactPoint2D(Vector2 point, Vector2 normal)
        {
            this.point = point;
            this.normal = normal;
        }

        public Vector2 point { get; }
        public Vector2 normal { get; }
    }

    // Describes the other side of a contact to the side that receives it.
    public class Collision2D
    {
        internal Collision2D(Collider2D collider, Collider2D otherCollider, ContactPoint2D contact)
        {
            this.collider = collider;
            this.otherCollider = otherCollider;
            // This always holds exactly one contact here. Unity can report several contact points
            // for one collision.
            contacts = new ContactPoint2D[] { contact };
        }

        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public ContactPoint2D[] contacts { get; }
    }

    public struct RaycastHit2D
    {
        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance)
        {
            this.collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }

        public Collider2D collider { get; }
        public Vector2 point { get; }
        public Vector2 normal { get; }
        public float distance { get; }
    }
}
