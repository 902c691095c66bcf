// Stand-in for the Unity engine: Transform hierarchy and RectTransform (plain, no rendering).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        internal Transform() { }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == (object)parentT) return;
            for (Transform t = p; (object)t != null; t = t.parentT)
                if ((object)t == this) return;
            if (worldPositionStays) SetParentWorld(p, position, rotation, lossyScale);
            else SetParentRaw(p);
            EngineHost.Refresh(go);
        }

        // Parents under p, then takes the world pose wp, wr, ws.
        internal void SetParentWorld(Transform p, Vector3 wp, Quaternion wr, Vector3 ws)
        {
            SetParentRaw(p);
            position = wp;
            rotation = wr;
            Vector3 ps = (object)p == null ? Vector3.one : p.lossyScale;
            localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
        }

        internal void SetParentRaw(Transform p)
        {
            if ((object)parentT != null) parentT.children.Remove(this);
            else EngineHost.roots.Remove(go);
            parentT = p;
            if ((object)p != null) p.children.Add(this);
            else if (!go.isPrefab) EngineHost.roots.Add(go);
        }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }

        public Vector3 localScale { get { return localScl; } set { localScl = value; } }

        public Vector3 localEulerAngles
        {
            get { return localRot.eulerAngles; }
            set { localRot = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 position
        {
            get { return (object)parentT == null ? localPos : parentT.TransformPoint(localPos); }
            set { localPos = (object)parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)parentT == null ? localRot : parentT.rotation * localRot; }
            set { localRot = (object)parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return (object)parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl); }
        }

        public Vector3 up { get { return rotation * Vector3.up; } }

        public void Rotate(Vector3 eulers) { localRot = localRot * Quaternion.Euler(eulers.x, eulers.y, eulers.z); }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPos + localRot * Vector3.Scale(localScl, p);
            return (object)parentT == null ? v : parentT.TransformPoint(v);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            if ((object)parentT != null) p = parentT.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRot) * (p - localPos);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while ((object)t.parentT != null) t = t.parentT;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.children)
                    if (c.go.objName == part) { found = c; break; }
                if ((object)found == null) return null;
                t = found;
            }
            return t;
        }

        public void SetAsFirstSibling()
        {
            List<Transform> list = (object)parentT != null ? parentT.children : null;
            if (list != null)
            {
                list.Remove(this);
                list.Insert(0, this);
            }
            else if (EngineHost.roots.Remove(go)) EngineHost.roots.Insert(0, go);
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        internal Vector2 sizeDeltaField;
        internal Vector2 pivotField = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPos.x, localPos.y); }
            set { localPos = new Vector3(value.x, value.y, localPos.z); }
        }

        public Vector2 sizeDelta { get { return sizeDeltaField; } set { sizeDeltaField = value; } }

        public Vector2 pivot { get { return pivotField; } set { pivotField = value; } }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - new Vector2(sizeDeltaField.x * pivotField.x, sizeDeltaField.y * pivotField.y); }
            set
            {
                Vector2 d = value - offsetMin;
                sizeDeltaField -= d;
                anchoredPosition += new Vector2(d.x * (1f - pivotField.x), d.y * (1f - pivotField.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + new Vector2(sizeDeltaField.x * (1f - pivotField.x), sizeDeltaField.y * (1f - pivotField.y)); }
            set
            {
                Vector2 d = value - offsetMax;
                sizeDeltaField += d;
                anchoredPosition += new Vector2(d.x * pivotField.x, d.y * pivotField.y);
            }
        }

        public Rect rect
        {
            get { return new Rect(-pivotField.x * sizeDeltaField.x, -pivotField.y * sizeDeltaField.y, sizeDeltaField.x, sizeDeltaField.y); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDeltaField.x = size;
            else sizeDeltaField.y = size;
        }
    }
}
