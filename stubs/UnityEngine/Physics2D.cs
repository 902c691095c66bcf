// Stand-in for the Unity engine: 2D bodies, forces, joints, contact messages and queries (no collision response).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        [NonSerialized] private Vector2 m_Force;

        [field: NonSerialized] public Vector2 velocity { get; set; }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool simulated { get; set; } = true;

        internal bool IsDynamic { get { return simulated && !isKinematic; } }

        public void AddForce(Vector2 force)
        {
            AddForce(force, ForceMode2D.Force);
        }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (isKinematic)
            {
                return;
            }
            // Impulses and forces act as on a body of mass 1; Unity divides both by the body's
            // mass.
            if (mode == ForceMode2D.Impulse)
            {
                velocity = velocity + force;
            }
            else
            {
                m_Force = m_Force + force;
            }
        }

        internal void Accelerate(float dt)
        {
            if (!isKinematic)
            {
                velocity = (velocity + (Physics2D.gravity * gravityScale + m_Force) * dt) * (1f / (1f + drag * dt));
            }
            m_Force = new Vector2(0f, 0f);
        }

        internal void Move(float dt)
        {
            Vector3 p = transform.position;
            transform.position = new Vector3(p.x + velocity.x * dt, p.y + velocity.y * dt, p.z);
        }
    }

    public class ConstantForce2D : Behaviour
    {
        public Vector2 force { get; set; }
    }

    public struct JointMotor2D
    {
        public float motorSpeed { get; set; }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }

        // The body the joint moves (the connected body if dynamic, else its own) and the point it is held to.
        internal Rigidbody2D Driven(out Vector3 anchor)
        {
            anchor = transform.position;
            Rigidbody2D own = GetComponent<Rigidbody2D>(), other = connectedBody;
            if (other == null || other.IsDynamic)
            {
                return other;
            }
            anchor = other.transform.position;
            return own != null && own.IsDynamic ? own : null;
        }
    }

    // Keeps the moved body at most `distance` from the other end (taken on connecting when autoConfigureDistance).
    public class DistanceJoint2D : Joint2D
    {
        [NonSerialized] private Rigidbody2D m_Configured;

        public float distance { get; set; } = 1f;
        public bool autoConfigureDistance { get; set; } = true;

        internal void Hold()
        {
            Vector3 anchor;
            Rigidbody2D rb = Driven(out anchor);
            if (rb == null)
            {
                m_Configured = null;
                return;
            }
            Vector3 p = rb.transform.position;
            float dx = p.x - anchor.x, dy = p.y - anchor.y;
            float len = (float)Math.Sqrt(dx * dx + dy * dy);
            if (autoConfigureDistance && !ReferenceEquals(m_Configured, connectedBody))
            {
                m_Configured = connectedBody;
                distance = len;
                return;
            }
            // Only stretching past distance is corrected; Unity's DistanceJoint2D, with
            // maxDistanceOnly at its default of false, also keeps the bodies from coming closer.
            if (len <= distance || len < 1e-6f)
            {
                return;
            }
            Vector2 n = new Vector2(dx / len, dy / len);
            rb.transform.position = new Vector3(anchor.x + n.x * distance, anchor.y + n.y * distance, p.z);
            Vector2 v = rb.velocity;
            float outward = v.x * n.x + v.y * n.y;
            if (outward > 0f)
            {
                rb.velocity = v - n * outward;
            }
        }
    }

    // With useMotor, the moved body travels straight up at motor.motorSpeed.
    public class SliderJoint2D : Joint2D
    {
        public bool useMotor { get; set; }
        public JointMotor2D motor { get; set; }

        /// <summary>
        /// Unity's slider motor moves the body along the joint's angle within maxMotorTorque; here
        /// the velocity is simply set to (0, motorSpeed) each step.
        /// </summary>
        internal void Drive()
        {
            Vector3 anchor;
            Rigidbody2D rb = useMotor ? Driven(out anchor) : null;
            if (rb != null)
            {
                rb.velocity = new Vector2(0f, motor.motorSpeed);
            }
        }
    }

    public static class Physics2D
    {
        private class Pair
        {
            public Collider2D a, b;
            public bool trigger;
            public int step;
        }

        private struct Live
        {
            public Collider2D c;
            public Rigidbody2D rb;
            public Shape2D s;
            public int layer;
        }

        private static readonly int[] s_Ignore = new int[32];
        private static readonly Dictionary<long, Pair> s_Pairs = new Dictionary<long, Pair>();
        private static int s_Step;
        private static int s_NextId;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        private static void CheckLayers(int layer1, int layer2)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
            {
                throw new ArgumentOutOfRangeException("layer1", "Layer numbers must be between 0 and 31.");
            }
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            CheckLayers(layer1, layer2);
            if (ignore)
            {
                s_Ignore[layer1] |= 1 << layer2;
                s_Ignore[layer2] |= 1 << layer1;
            }
            else
            {
                s_Ignore[layer1] &= ~(1 << layer2);
                s_Ignore[layer2] &= ~(1 << layer1);
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            CheckLayers(layer1, layer2);
            return (s_Ignore[layer1] & (1 << layer2)) != 0;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            Shape2D query = new Shape2D(point.x, point.y, 0f, 0f, radius);
            List<Collider2D> result = new List<Collider2D>();
            foreach (Live l in Gather())
            {
                if ((layerMask & (1 << l.layer)) != 0 && l.s.Overlaps(query))
                {
                    result.Add(l.c);
                }
            }
            return result.ToArray();
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            float len = Math.Max(0f, Math.Min(distance, 100000f));
            float dl = direction.magnitude;
            Vector2 d = dl > 1e-6f ? direction / dl : new Vector2(0f, 0f);
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Live l in Gather())
            {
                if ((layerMask & (1 << l.layer)) == 0)
                {
                    continue;
                }
                float t = l.s.Cast(origin.x, origin.y, d.x, d.y, len, radius);
                if (t < 0f)
                {
                    continue;
                }
                Vector2 centre = origin + d * t;
                Vector2 closest = l.s.Closest(centre.x, centre.y);
                Vector2 n = centre - closest;
                n = n.magnitude > 1e-6f ? n / n.magnitude : -d;
                hits.Add(new RaycastHit2D(l.c, closest + n * l.s.r, n, t));
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        private static List<Live> Gather()
        {
            List<Live> list = new List<Live>();
            foreach (Collider2D c in EngineHost.All<Collider2D>())
            {
                if (!c.enabled)
                {
                    continue;
                }
                Rigidbody2D rb = c.attachedRigidbody;
                if (rb != null && !rb.simulated)
                {
                    continue;
                }
                list.Add(new Live { c = c, rb = rb, s = c.WorldShape(), layer = c.gameObject.layer });
            }
            return list;
        }

        internal static void Simulate(float dt)
        {
            s_Step++;
            foreach (ConstantForce2D cf in EngineHost.All<ConstantForce2D>())
            {
                Rigidbody2D rb = cf.enabled ? cf.GetComponent<Rigidbody2D>() : null;
                if (rb != null)
                {
                    rb.AddForce(cf.force);
                }
            }
            List<Rigidbody2D> bodies = new List<Rigidbody2D>();
            foreach (Rigidbody2D rb in EngineHost.All<Rigidbody2D>())
            {
                if (rb.simulated)
                {
                    bodies.Add(rb);
                    rb.Accelerate(dt);
                }
            }
            foreach (SliderJoint2D joint in EngineHost.All<SliderJoint2D>())
            {
                if (joint.enabled)
                {
                    joint.Drive();
                }
            }
            foreach (Rigidbody2D rb in bodies)
            {
                rb.Move(dt);
            }
            foreach (DistanceJoint2D joint in EngineHost.All<DistanceJoint2D>())
            {
                if (joint.enabled)
                {
                    joint.Hold();
                }
            }
            Contacts();
        }

        private static void Contacts()
        {
            List<Live> live = Gather();
            List<(Collider2D, string, object)> sends = new List<(Collider2D, string, object)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Live a = live[i], b = live[j];
                    if ((a.rb == null && b.rb == null) || (a.rb != null && ReferenceEquals(a.rb, b.rb)))
                    {
                        continue;
                    }
                    bool trigger = a.c.isTrigger || b.c.isTrigger;
                    if ((!trigger && !(a.rb != null && a.rb.IsDynamic) && !(b.rb != null && b.rb.IsDynamic))
                        || GetIgnoreLayerCollision(a.layer, b.layer) || !a.s.Overlaps(b.s))
                    {
                        continue;
                    }
                    long key = Key(a.c, b.c, trigger);
                    Pair p;
                    if (s_Pairs.TryGetValue(key, out p))
                    {
                        p.step = s_Step;
                        if (trigger)
                        {
                            Both(sends, "OnTriggerStay2D", p);
                        }
                        // A collision pair only ever gets OnCollisionEnter2D here, while Unity
                        // also sends OnCollisionStay2D on each step that it persists and
                        // OnCollisionExit2D when the colliders part.
                        continue;
                    }
                    p = new Pair { a = a.c, b = b.c, trigger = trigger, step = s_Step };
                    s_Pairs[key] = p;
                    if (trigger)
                    {
                        Both(sends, "OnTriggerEnter2D", p);
                    }
                    else
                    {
                        Collision2D[] c = Describe(a, b);
                        sends.Add((a.c, "OnCollisionEnter2D", c[0]));
                        sends.Add((b.c, "OnCollisionEnter2D", c[1]));
                    }
                }
            }
            List<long> gone = new List<long>();
            foreach (KeyValuePair<long, Pair> kv in s_Pairs)
            {
                if (kv.Value.step == s_Step)
                {
                    continue;
                }
                gone.Add(kv.Key);
                if (kv.Value.trigger && Alive(kv.Value.a) && Alive(kv.Value.b))
                {
                    Both(sends, "OnTriggerExit2D", kv.Value);
                }
            }
            foreach (long key in gone)
            {
                s_Pairs.Remove(key);
            }
            foreach ((Collider2D self, string message, object arg) in sends)
            {
                Deliver(self, message, arg);
            }
        }

        private static void Both(List<(Collider2D, string, object)> sends, string message, Pair p)
        {
            sends.Add((p.a, message, p.b));
            sends.Add((p.b, message, p.a));
        }

        // [0] is what a receives (describing b), [1] what b receives; the contact is midway in the overlap.
        private static Collision2D[] Describe(Live a, Live b)
        {
            Shape2D s = a.s, o = b.s;
            float x0 = Math.Max(s.cx - s.hx - s.r, o.cx - o.hx - o.r), x1 = Math.Min(s.cx + s.hx + s.r, o.cx + o.hx + o.r);
            float y0 = Math.Max(s.cy - s.hy - s.r, o.cy - o.hy - o.r), y1 = Math.Min(s.cy + s.hy + s.r, o.cy + o.hy + o.r);
            Vector2 point = new Vector2((x0 + x1) / 2f, (y0 + y1) / 2f);
            Vector2 n = s.Center - o.Center;
            n = n.magnitude > 1e-6f ? n / n.magnitude : new Vector2(0f, 1f);
            return new Collision2D[]
            {
                new Collision2D(b.c, a.c, new ContactPoint2D(point, n)),
                new Collision2D(a.c, b.c, new ContactPoint2D(point, -n))
            };
        }

        private static long Key(Collider2D a, Collider2D b, bool trigger)
        {
            if (a.physicsId == 0)
            {
                a.physicsId = ++s_NextId;
            }
            if (b.physicsId == 0)
            {
                b.physicsId = ++s_NextId;
            }
            long lo = Math.Min(a.physicsId, b.physicsId), hi = Math.Max(a.physicsId, b.physicsId);
            return ((lo << 31) | hi) * 2 + (trigger ? 1 : 0);
        }

        private static bool Alive(Collider2D c)
        {
            return c != null && c.gameObject.activeInHierarchy;
        }

        // Sends to the collider's object and, if different, to its body's object.
        private static void Deliver(Collider2D self, string message, object arg)
        {
            if (self == null)
            {
                return;
            }
            GameObject go = self.gameObject;
            EngineHost.Send(go, message, arg);
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != go)
            {
                EngineHost.Send(rb.gameObject, message, arg);
            }
        }
    }
}
