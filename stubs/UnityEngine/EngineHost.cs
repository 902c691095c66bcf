// Stand-in for the Unity engine: the player loop the host drives (frames, lifecycle messages, destroy, scenes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        sealed class PendingDestroy
        {
            internal Object obj;
            internal double due;
        }

        sealed class Msg
        {
            internal MethodInfo method;
            internal int args;
        }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
        static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<Type, Dictionary<string, Msg>> msgCache = new Dictionary<Type, Dictionary<string, Msg>>();
        internal static string activeScene = "";
        internal static string pendingScene;
        internal static bool inFrame;
        internal static int phase;
        static bool purge;

        public static string DataPath { get; set; }

        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
            if (string.IsNullOrEmpty(activeScene)) activeScene = name;
        }

        public static void Tap(Vector2 screenPosition)
        {
            Input.taps.Add(new Touch { phase = TouchPhase.Began, position = screenPosition });
        }

        public static void Key(KeyCode key) { Input.keys.Add(key); }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.objDestroyed && mb.lcAwoken && mb.go.InScene) Call(mb, "OnApplicationPause", paused);
        }

        public static GameObject NewPrefab(string name)
        {
            var g = new GameObject(name);
            roots.Remove(g);
            g.isPrefab = true;
            return g;
        }

        public static void AddResource(string path, Object asset) { resources[path] = asset; }

        internal static Object Resource(string path)
        {
            Object o;
            return resources.TryGetValue(path, out o) && o ? o : null;
        }

        public static void Frame(float dt)
        {
            inFrame = true;
            try
            {
                phase = 1;
                Time.Advance(dt);
                phase = 2;
                if (pendingScene != null) LoadPendingScene();
                phase = 3;
                RunStarts();
                // Here FixedUpdate and the physics step run once per frame with that frame's
                // delta. Unity runs them on a fixed timestep, zero or more times per frame.
                if (Time.deltaTime > 0f)
                {
                    RunMessage("FixedUpdate");
                    Hook(() => Physics2D.Simulate(Time.deltaTime));
                    Scheduler.RunReady(Scheduler.Fixed);
                }
                phase = 4;
                RunStarts();
                // No LateUpdate message is ever sent here. Unity calls LateUpdate after Update
                // each frame.
                RunMessage("Update");
                phase = 5;
                Scheduler.RunUpdate();
                phase = 6;
                Hook(Animator.UpdateEvents);
                Hook(Renderer.UpdateVisibility);
                phase = 7;
                Scheduler.RunReady(Scheduler.EndOfFrame);
                RunDestroys();
                phase = 8;
                Input.taps.Clear();
                Input.keys.Clear();
                if (purge)
                {
                    purge = false;
                    components.RemoveAll(c => c.objDestroyed);
                    behaviours.RemoveAll(c => c.objDestroyed);
                    starts.RemoveAll(c => c.objDestroyed);
                }
            }
            finally
            {
                inFrame = false;
                phase = 0;
            }
        }

        static void Hook(Action a)
        {
            try { a(); }
            catch (Exception e) { LogException(e); }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in starts.ToArray())
            {
                if (mb.objDestroyed || !mb.go.IsLive)
                {
                    starts.Remove(mb);
                    continue;
                }
                if (!mb.lcEnabled || mb.lcStarted) continue;
                starts.Remove(mb);
                mb.lcStarted = true;
                Call(mb, "Start", null);
            }
        }

        static void RunMessage(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.lcStarted && mb.lcEnabled && !mb.objDestroyed) Call(mb, message, null);
        }

        static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject r in roots.ToArray())
                if (!r.dontDestroy) DestroyNow(r);
            activeScene = name;
            Action build;
            if (scenes.TryGetValue(name, out build)) build();
            else Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
        }

        static void Collect(GameObject g, List<GameObject> list)
        {
            list.Add(g);
            foreach (Transform t in g.tr.children) Collect(t.go, list);
        }

        // Scene GameObjects in hierarchy order.
        internal static List<GameObject> SceneObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject r in roots) Collect(r, list);
            return list;
        }

        // Live scene components of type T whose GameObject is active in the hierarchy (a snapshot).
        internal static IEnumerable<T> All<T>() where T : Component
        {
            var r = new List<T>();
            foreach (Component c in components)
                if (c is T t && !c.objDestroyed && c.go.InScene) r.Add(t);
            return r;
        }

        // Brings every MonoBehaviour in go's tree up to date: Awake, OnEnable, OnDisable.
        internal static void Refresh(GameObject go)
        {
            var list = new List<GameObject>();
            Collect(go, list);
            foreach (GameObject g in list)
                foreach (Component c in g.comps.ToArray())
                    if (c is MonoBehaviour mb) UpdateState(mb);
        }

        internal static void UpdateState(MonoBehaviour mb)
        {
            GameObject go = mb.go;
            if (mb.objDestroyed || mb.objDying || go.objDying) return;
            if (!go.IsLive)
            {
                mb.lcEnabled = false;
                return;
            }
            bool active = go.activeInHierarchy;
            if (!mb.lcAwoken)
            {
                if (!active) return;
                mb.lcAwoken = true;
                starts.Add(mb);
                Call(mb, "Awake", null);
                if (mb.objDestroyed || mb.objDying) return;
                active = go.activeInHierarchy;
            }
            bool on = active && mb.enabledField;
            if (on != mb.lcEnabled)
            {
                mb.lcEnabled = on;
                Call(mb, on ? "OnEnable" : "OnDisable", null);
            }
            if (!active) Scheduler.StopAll(mb);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            destroys.Add(new PendingDestroy { obj = obj, due = Time.Timer + t });
        }

        static void RunDestroys()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                List<PendingDestroy> due = destroys.FindAll(d => Time.Due(d.due));
                if (due.Count == 0) return;
                destroys.RemoveAll(d => Time.Due(d.due));
                foreach (PendingDestroy d in due) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.objDestroyed || obj.objDying) return;
            if (obj is GameObject g)
            {
                DestroyTree(g);
                return;
            }
            // Destroying a Transform is silently ignored here. Unity also refuses it, but logs an
            // error.
            if (obj is Transform) return;
            var c = obj as Component;
            if ((object)c == null)
            {
                obj.objDestroyed = true;
                return;
            }
            c.objDying = true;
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                if (mb.lcAwoken) Call(mb, "OnDestroy", null);
            }
            c.go.comps.Remove(c);
            Kill(c);
        }

        static void DestroyTree(GameObject g)
        {
            var list = new List<GameObject>();
            Collect(g, list);
            foreach (GameObject x in list)
            {
                x.objDying = true;
                foreach (Component c in x.comps) c.objDying = true;
            }
            foreach (GameObject x in list)
                foreach (Component c in x.comps.ToArray())
                    if (c is MonoBehaviour mb) Disable(mb);
            foreach (GameObject x in list)
                foreach (Component c in x.comps.ToArray())
                    if (c is MonoBehaviour mb && mb.lcAwoken) Call(mb, "OnDestroy", null);
            Transform t = g.tr;
            if ((object)t.parentT != null) t.parentT.children.Remove(t);
            else roots.Remove(g);
            foreach (GameObject x in list)
            {
                foreach (Component c in x.comps) Kill(c);
                x.objDestroyed = true;
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.lcEnabled) return;
            mb.lcEnabled = false;
            Call(mb, "OnDisable", null);
        }

        static void Kill(Component c)
        {
            c.objDestroyed = true;
            purge = true;
            if (c is MonoBehaviour mb)
            {
                Scheduler.StopAll(mb);
                Scheduler.CancelInvoke(mb);
            }
        }

        static Msg Lookup(Type t, string name)
        {
            Dictionary<string, Msg> d;
            if (!msgCache.TryGetValue(t, out d)) msgCache[t] = d = new Dictionary<string, Msg>();
            Msg m;
            if (d.TryGetValue(name, out m)) return m;
            for (Type k = t; k != null && m == null && k != typeof(MonoBehaviour); k = k.BaseType)
                foreach (MethodInfo mi in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    int n = mi.GetParameters().Length;
                    if (n > 1) continue;
                    m = new Msg { method = mi, args = n };
                    break;
                }
            d[name] = m;
            return m;
        }

        static void Call(MonoBehaviour mb, string name, object arg)
        {
            Msg m = Lookup(mb.GetType(), name);
            if (m != null) Run(mb, m, arg);
        }

        static void Run(MonoBehaviour mb, Msg m, object arg)
        {
            try
            {
                object r = m.method.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, m.args == 0 ? null : new[] { arg }, null);
                if (r is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        // Invoke(name, t): a parameterless method by name.
        internal static void CallByName(MonoBehaviour mb, string method)
        {
            Msg m = Lookup(mb.GetType(), method);
            if (m == null || m.args != 0)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            Run(mb, m, null);
        }

        internal static void Send(GameObject go, string message, object arg)
        {
            if ((object)go == null || !go.InScene) return;
            foreach (Component c in go.comps.ToArray())
                if (c is MonoBehaviour mb && !mb.objDestroyed) Call(mb, message, arg);
        }

        /// <summary>
        /// This prints a single line naming the exception, its message and one method it was raised
        /// in. Unity's log also keeps the full stack trace.
        /// </summary>
        public static void LogException(Exception e)
        {
            MethodBase site = null, first = null;
            StackFrame[] frames = new StackTrace(e, false).GetFrames();
            foreach (StackFrame f in frames ?? new StackFrame[0])
            {
                MethodBase m = f.GetMethod();
                if (m == null || m.DeclaringType == null || m.DeclaringType.Assembly != typeof(Object).Assembly) continue;
                if (first == null) first = m;
                if (!Cloner.IsEngine(m.DeclaringType))
                {
                    site = m;
                    break;
                }
            }
            site = site ?? first ?? e.TargetSite;
            string at = "";
            if (site != null && site.DeclaringType != null)
            {
                Type t = site.DeclaringType;
                string n = site.Name;
                while (t.DeclaringType != null && t.Name.StartsWith("<", StringComparison.Ordinal))
                {
                    if (n == "MoveNext") n = t.Name;
                    t = t.DeclaringType;
                }
                int close = n.IndexOf('>');
                if (n.StartsWith("<", StringComparison.Ordinal) && close > 1) n = n.Substring(1, close - 1);
                at = " (at " + t.Name + "." + n + ")";
            }
            Print("EXCEPTION: " + e.GetType().Name + ": " + e.Message + at);
        }

        internal static void Print(string line)
        {
            // Newlines become spaces so each message stays on one output line. Unity keeps
            // multi-line messages as written.
            Console.Out.WriteLine(line.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' '));
            Console.Out.Flush();
        }
    }
}
