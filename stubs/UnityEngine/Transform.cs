// Stand-in for the engine's (UnityEngine) Transform: the object tree with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform p;
        internal readonly List<Transform> kids = new List<Transform>();
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;
        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 position { get => p != null ? p.TransformPoint(lp) : lp; set => lp = p != null ? p.InverseTransformPoint(value) : value; }
        public Quaternion rotation { get => p != null ? p.rotation * lr : lr; set => lr = p != null ? Quaternion.Inverse(p.rotation) * value : value; }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => p != null ? Vector3.Scale(p.lossyScale, ls) : ls;
        public Vector3 forward => rotation * Vector3.forward;
        public Matrix4x4 localToWorldMatrix => p != null ? p.localToWorldMatrix * Matrix4x4.TRS(lp, lr, ls) : Matrix4x4.TRS(lp, lr, ls);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
        public Vector3 TransformPoint(Vector3 v) => localToWorldMatrix.MultiplyPoint3x4(v);
        public Vector3 InverseTransformPoint(Vector3 v) => worldToLocalMatrix.MultiplyPoint3x4(v);
        public void LookAt(Vector3 target, Vector3 worldUp) { var d = target - position; if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, worldUp); }
        public Transform parent { get => p; set => SetParent(value, true); }
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == p) return;
            var g = gameObject;
            bool before = g.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            if (p != null) p.kids.Remove(this); else Engine.roots.Remove(g);
            p = parent;
            if (p != null) p.kids.Add(this); else Engine.roots.Add(g);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var s = p != null ? p.lossyScale : Vector3.one;
                ls = new Vector3(D(ws.x, s.x), D(ws.y, s.y), D(ws.z, s.z));
            }
            if (before != g.activeInHierarchy) Engine.Propagate(g, !before);
        }
        static float D(float a, float b) => b == 0 ? a : a / b;
        public Transform root { get { var t = this; while (t.p != null) t = t.p; return t; } }
        public int childCount => kids.Count;
        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list here, unlike
        /// Unity, which throws a UnityException.
        /// </summary>
        public Transform GetChild(int i) => kids[i];
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                Transform n = null;
                foreach (var k in t.kids) if (k.gameObject.name == part && !k.dead) { n = k; break; }
                if (n == null) return null;
                t = n;
            }
            return t;
        }
        public Transform FindChild(string path) => Find(path);
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();
        internal void CopyLocal(Transform s) { lp = s.lp; lr = s.lr; ls = s.ls; }
    }
}
