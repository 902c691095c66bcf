// Stand-in for the Unity engine: GameObject (components, activation, tags, lookups).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>
        /// The defined tags come from this fixed list, whereas Unity reads them from the project's
        /// tag settings.
        /// </summary>
        internal static readonly string[] Tags = { "Untagged", "MainCamera", "Player", "Coral", "GoldStar", "Bomb", "Jelly", "TriggerSpawners" };
        static readonly HashSet<string> SingleOnly = new HashSet<string>
        {
            "Rigidbody2D", "Rigidbody", "Animator", "Camera", "SpriteRenderer", "MeshRenderer", "ParticleSystem"
        };

        [NonSerialized] internal readonly List<Component> comps = new List<Component>();
        [NonSerialized] internal Transform tr;
        [NonSerialized] internal bool activeSelfField = true;
        [NonSerialized] internal int layerField;
        [NonSerialized] internal string tagField = "Untagged";
        [NonSerialized] internal bool isPrefab;
        [NonSerialized] internal bool dontDestroy;

        public GameObject(string name) : this(name, true)
        {
            Attach(new Transform());
            EngineHost.roots.Add(this);
        }

        internal GameObject(string name, bool bare) { objName = name; }

        internal void Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            if (c is Transform t) tr = t;
            EngineHost.components.Add(c);
            if (c is MonoBehaviour mb) EngineHost.behaviours.Add(mb);
        }

        // Not destroyed and not part of an asset (prefab).
        internal bool IsLive
        {
            get
            {
                if (objDestroyed) return false;
                for (Transform t = tr; (object)t != null; t = t.parentT)
                    if (t.go.isPrefab) return false;
                return true;
            }
        }

        // A live scene object, active in the hierarchy.
        internal bool InScene { get { return activeInHierarchy && IsLive; } }

        public Transform transform { get { return tr; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; (object)t != null; t = t.parentT)
                    if (!t.go.activeSelfField) return false;
                return true;
            }
        }

        public bool active { get { return activeInHierarchy; } }

        /// <summary>
        /// Any int is stored here, while Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer { get { return layerField; } set { layerField = value; } }

        public string tag
        {
            get { return tagField; }
            set
            {
                // An undefined tag throws InvalidOperationException in this stub, whereas Unity
                // throws a UnityException.
                if (Array.IndexOf(Tags, value) < 0) throw new InvalidOperationException("Tag: " + value + " is not defined.");
                tagField = value;
            }
        }

        public bool CompareTag(string tag) { return tagField == tag; }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            activeSelfField = value;
            EngineHost.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (typeof(RectTransform).IsAssignableFrom(type) && !(tr is RectTransform)) ReplaceTransform();
                return tr;
            }
            for (Type k = type; k != null && k != typeof(Component); k = k.BaseType)
                foreach (CustomAttributeData a in k.GetCustomAttributesData())
                    if (a.AttributeType == typeof(RequireComponent))
                        foreach (CustomAttributeTypedArgument arg in a.ConstructorArguments)
                        {
                            Type req = arg.Value as Type;
                            if (req != null && !req.IsAbstract && (object)FindComp(req) == null) AddComponent(req);
                        }
            // Returns null silently when a component of this kind is already present, where Unity
            // also logs that it is already added.
            if (SingleOnly.Contains(type.Name) && (object)FindComp(type) != null) return null;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Cloner.FillNulls(c, 0);
            if (c is MonoBehaviour mb) EngineHost.UpdateState(mb);
            return c;
        }

        void ReplaceTransform()
        {
            Transform old = tr;
            var rt = new RectTransform();
            rt.localPos = old.localPos;
            rt.localRot = old.localRot;
            rt.localScl = old.localScl;
            rt.parentT = old.parentT;
            rt.children = old.children;
            foreach (Transform ch in rt.children) ch.parentT = rt;
            if ((object)old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            rt.go = this;
            tr = rt;
            comps[comps.IndexOf(old)] = rt;
            EngineHost.components[EngineHost.components.IndexOf(old)] = rt;
            old.objDestroyed = true;
        }

        internal Component FindComp(Type type)
        {
            foreach (Component c in comps)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in comps)
                if (c is T t) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            foreach (Component c in comps)
                if (c is T t) r.Add(t);
            return r.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            var r = new List<T>();
            if (activeInHierarchy) Collect(this, r, true);
            return r.Count > 0 ? r[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            var r = new List<T>();
            if (activeInHierarchy) Collect(this, r, false);
            return r.ToArray();
        }

        static void Collect<T>(GameObject g, List<T> r, bool first)
        {
            foreach (Component c in g.comps)
                if (c is T t)
                {
                    r.Add(t);
                    if (first) return;
                }
            foreach (Transform ch in g.tr.children)
            {
                if (ch.go.activeSelfField) Collect(ch.go, r, first);
                if (first && r.Count > 0) return;
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = tr; (object)t != null; t = t.parentT)
                if (t.go.activeInHierarchy)
                    foreach (Component c in t.go.comps)
                        if (c is T found) return found;
            return default(T);
        }

        public static GameObject Find(string name)
        {
            // Matches the exact name only, while Unity also accepts a hierarchy path with '/'
            // separators.
            foreach (GameObject g in EngineHost.SceneObjects())
                if (g.objName == name && g.activeInHierarchy) return g;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // An undefined tag gives null in this stub, unlike Unity, which throws for it.
            foreach (GameObject g in EngineHost.SceneObjects())
                if (g.tagField == tag && g.activeInHierarchy) return g;
            return null;
        }
    }
}
