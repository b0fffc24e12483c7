// Part of the Unity Serializer stand-in: engine objects are saved by their scene path ("/Root/Child") and found again by it.
using System;
using System.Linq;
using UnityEngine;

namespace Serialization
{
    static class ObjectPaths
    {
        public static string PathOf(UnityEngine.Object o)
        {
            Transform t = o is GameObject g ? g.transform : o is Component c ? c.transform : null;
            if (t == null) return o.name;
            string p = "";
            for (; t != null; t = t.parent) p = "/" + t.name + p;
            return p;
        }

        // Scene objects, active or not (a save may name one its load activates later); assets saved by name come back as null.
        public static UnityEngine.Object Find(string path, Type type)
        {
            if (!path.StartsWith("/")) return null;
            var names = path.Substring(1).Split('/', 2);
            var go = UnityEngine.Engine.roots.Select(r => r.name != names[0] ? null : names.Length > 1 ? r.transform.Find(names[1]) : r.transform)
                .FirstOrDefault(t => t != null)?.gameObject;
            if (go == null) return null;
            return type == typeof(GameObject) ? go : go.GetComponent(type);
        }
    }
}
