// Stand-in for the Unity engine: Object (null semantics, Destroy, Instantiate, FindObjectOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal string objName = "";
        [NonSerialized] internal bool objDestroyed;
        [NonSerialized] internal bool objDying;

        public string name
        {
            get { return this is Component c && (object)c.go != null ? c.go.objName : objName; }
            set
            {
                if (this is Component c && (object)c.go != null) c.go.objName = value;
                else objName = value;
            }
        }

        static bool IsNull(Object o) { return (object)o == null || o.objDestroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        /// <summary>
        /// Compares by reference only, whereas Unity's Equals follows the same null rules as ==, so
        /// a destroyed object equals null there but not here.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj)) EngineHost.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.go;
            if (!IsNull(go)) go.tr.root.go.dontDestroy = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Component c in EngineHost.components)
                if (type.IsInstanceOfType(c) && !c.objDestroyed && c.go.InScene) return c;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Cloner.Clone(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, true, position, rotation);
        }
    }

    // Copies objects by Unity's serialization rules (see the team contract).
    internal static class Cloner
    {
        static readonly Assembly Asm = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool IsEngine(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal); }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool SerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (IsList(t)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.Assembly != Asm || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.ContainsGenericParameters) return false;
            return IsEngine(t) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static FieldInfo[] Fields(Type t)
        {
            FieldInfo[] r;
            if (fieldCache.TryGetValue(t, out r)) return r;
            var list = new List<FieldInfo>();
            for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
                foreach (FieldInfo f in k.GetFields(Declared))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) continue;
                    if (!IsEngine(f.DeclaringType))
                    {
                        if (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
                        if (!SerializableType(f.FieldType)) continue;
                    }
                    list.Add(f);
                }
            r = list.ToArray();
            fieldCache[t] = r;
            return r;
        }

        static object New(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            Object o = v as Object;
            if ((object)o != null)
            {
                Object c;
                return map.TryGetValue(o, out c) ? c : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 10) return v;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (t.IsGenericType && (IsList(t) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                if (v is IList l)
                {
                    var nl = (IList)Activator.CreateInstance(t);
                    foreach (object e in l) nl.Add(CopyValue(e, map, depth + 1));
                    return nl;
                }
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v) nd[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
                return nd;
            }
            if (t.Assembly != Asm || v is Delegate) return v;
            object copy = t.IsValueType ? v : New(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        // Unity never leaves serialized arrays, lists and [Serializable] class fields null.
        internal static void FillNulls(object o, int depth)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                if (IsEngine(f.DeclaringType)) continue;
                object v = f.GetValue(o);
                if (v == null)
                {
                    v = Create(f.FieldType);
                    if (v == null) continue;
                    f.SetValue(o, v);
                }
                if (v is IList l && !(v is Array && ((Array)v).Rank != 1))
                {
                    Type et = f.FieldType.IsArray ? f.FieldType.GetElementType() : IsList(f.FieldType) ? f.FieldType.GetGenericArguments()[0] : null;
                    if (et == null) continue;
                    for (int i = 0; i < l.Count; i++)
                    {
                        if (l[i] == null) { object e = Create(et); if (e != null) l[i] = e; }
                        if (l[i] != null && Deep(l[i].GetType())) FillNulls(l[i], depth + 1);
                    }
                }
                else if (Deep(v.GetType())) FillNulls(v, depth + 1);
            }
        }

        static bool Deep(Type t)
        {
            return !t.IsValueType && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && SerializableType(t);
        }

        static object Create(Type t)
        {
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            return Deep(t) ? New(t) : null;
        }

        static void Build(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.objName, true);
            go.activeSelfField = src.activeSelfField;
            go.layerField = src.layerField;
            go.tagField = src.tagField;
            map[src] = go;
            foreach (Component c in src.comps)
            {
                var n = (Component)New(c.GetType());
                go.Attach(n);
                map[c] = n;
            }
            if ((object)parent != null) go.tr.SetParentRaw(parent);
            foreach (Transform child in src.tr.children.ToArray()) Build(child.go, go.tr, map);
        }

        internal static Object Clone(Object original, Transform parent, bool worldStays, bool hasPose, Vector3 pos, Quaternion rot)
        {
            if ((object)original == null || original.objDestroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            GameObject srcGo = original as GameObject ?? (original as Component)?.go;
            if ((object)srcGo == null)
            {
                var copy = (Object)New(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.objName = original.objName + "(Clone)";
                FillNulls(copy, 0);
                return copy;
            }
            Build(srcGo, null, map);
            var root = (GameObject)map[srcGo];
            root.objName = srcGo.objName + "(Clone)";
            foreach (KeyValuePair<Object, Object> kv in map)
                if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map, 0);
            foreach (KeyValuePair<Object, Object> kv in map)
                if (kv.Value is Component) FillNulls(kv.Value, 0);
            Transform rt = root.tr, st = srcGo.tr;
            if (hasPose)
            {
                rt.SetParentRaw(parent);
                rt.position = pos;
                rt.rotation = rot;
            }
            else if ((object)parent == null || worldStays) rt.SetParentWorld(parent, st.position, st.rotation, st.lossyScale);
            else rt.SetParentRaw(parent);
            EngineHost.Refresh(root);
            return map[original];
        }
    }
}
