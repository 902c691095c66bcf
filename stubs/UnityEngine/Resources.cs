// Stand-in for the Unity engine: Resources (assets registered by EngineHost.AddResource) and ScriptableObject.
using System;

namespace UnityEngine
{
    public class Resources
    {
        public static Object Load(string path) { return EngineHost.Resource(path); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o = EngineHost.Resource(path);
            return systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var s = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloner.FillNulls(s, 0);
            return s;
        }
    }
}
