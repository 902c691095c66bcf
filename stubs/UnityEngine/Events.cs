// Stand-in for the Unity engine: UnityEvent and UnityAction (runtime listeners and inspector-wired persistent ones).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // A listener as the inspector stores it; Instantiate re-points target and objectArgument to the clones.
        [Serializable]
        internal class PersistentCall
        {
            public Object target;
            public string methodName;
            public int mode;   // 0 the event's own argument, 1 Object, 2 int, 3 float, 4 string, 5 bool
            public Object objectArgument;
            public int intArgument;
            public float floatArgument;
            public string stringArgument;
            public bool boolArgument;

            public object Argument
            {
                get { return mode == 1 ? objectArgument : mode == 2 ? intArgument : mode == 3 ? floatArgument : mode == 4 ? stringArgument : (object)boolArgument; }
            }
        }

        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> m_Runtime = new List<Delegate>();

        private List<PersistentCall> Persistent { get { return m_PersistentCalls ?? (m_PersistentCalls = new List<PersistentCall>()); } }
        private List<Delegate> Runtime { get { return m_Runtime ?? (m_Runtime = new List<Delegate>()); } }

        // Stand-in: wires `methodName` on target as the inspector would; UnityEvent<T0> passes its argument.
        public void AddPersistentListener(Object target, string methodName)
        {
            Persistent.Add(new PersistentCall { target = target, methodName = methodName });
        }

        // Stand-in: wires `methodName` on target with a fixed argument (bool, int, float, string or Object).
        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            var call = new PersistentCall { target = target, methodName = methodName, mode = 1 };
            if (argument is Object o) call.objectArgument = o;
            else if (argument is int i) { call.mode = 2; call.intArgument = i; }
            else if (argument is float f) { call.mode = 3; call.floatArgument = f; }
            else if (argument is string s) { call.mode = 4; call.stringArgument = s; }
            else if (argument is bool b) { call.mode = 5; call.boolArgument = b; }
            else if (argument != null) throw new ArgumentException("Unsupported persistent argument type " + argument.GetType());
            Persistent.Add(call);
        }

        public void RemoveAllListeners() { Runtime.Clear(); }

        protected void AddDelegate(Delegate d) { Runtime.Add(d); }

        protected void RemoveDelegate(Delegate d) { Runtime.Remove(d); }

        protected Delegate[] RuntimeListeners() { return Runtime.ToArray(); }

        // Calls the persistent listeners by name on their targets (any access level); destroyed targets are skipped.
        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (PersistentCall call in Persistent.ToArray())
            {
                if (call.target == null) continue;
                object[] args = call.mode != 0 ? new[] { call.Argument } : eventArgs;
                MethodInfo method = Find(call.target.GetType(), call.methodName, args.Length);
                if (method == null && call.mode == 0 && args.Length > 0)
                {
                    args = new object[0];
                    method = Find(call.target.GetType(), call.methodName, 0);
                }
                if (method == null) throw new MissingMethodException(call.target.GetType().Name, call.methodName);
                method.Invoke(call.target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }

        private static MethodInfo Find(Type type, string name, int parameterCount)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == name && m.GetParameters().Length == parameterCount) return m;
            return null;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }

        public void AddListener(UnityAction call) { AddDelegate(call); }

        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (Delegate d in RuntimeListeners()) ((UnityAction)d)();
        }
    }

    /// <summary>
    /// Unlike Unity's UnityEvent&lt;T0&gt;, this stub has no public AddListener or RemoveListener.
    /// Through its public members, only persistent listeners can be added.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent() { }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (Delegate d in RuntimeListeners()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
