// Stand-in for SuperSplines' Spline: a Catmull-Rom curve through its node transforms (the child objects, in order).
using System.Collections.Generic;
using UnityEngine;

namespace SuperSplines
{
    public class Spline : MonoBehaviour
    {
        public List<Transform> splineNodes = new List<Transform>();
        Vector3[] p = new Vector3[0];

        public void UpdateSpline()
        {
            if (splineNodes.Count == 0) foreach (Transform child in transform) splineNodes.Add(child);
            p = splineNodes.ConvertAll(n => n.position).ToArray();
        }

        // param 0..1 over the whole curve, each segment an equal share.
        public Vector3 GetPositionOnSpline(float param)
        {
            if (p.Length < 2) return p.Length == 1 ? p[0] : transform.position;
            float f = Mathf.Clamp01(param) * (p.Length - 1);
            int i = Mathf.Min((int)f, p.Length - 2);
            float t = f - i;
            Vector3 a = p[Mathf.Max(i - 1, 0)], b = p[i], c = p[i + 1], d = p[Mathf.Min(i + 2, p.Length - 1)];
            return 0.5f * (2 * b + (c - a) * t + (2 * a - 5 * b + 4 * c - d) * (t * t) + (3 * b - a - 3 * c + d) * (t * t * t));
        }
    }
}
