// Part of the Unity Serializer stand-in: engine objects are saved by their scene path ("/Root/Child") and found again by it.
using System;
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

        // Active scene objects only; assets saved by name come back as null.
        public static UnityEngine.Object Find(string path, Type type)
        {
            var go = path.StartsWith("/") ? GameObject.Find(path) : null;
            if (go == null) return null;
            return type == typeof(GameObject) ? go : go.GetComponent(type);
        }
    }
}
