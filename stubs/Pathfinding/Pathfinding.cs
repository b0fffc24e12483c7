// Stand-in for the A* Pathfinding Project: a point graph built in code (AstarPath.AddNode/Connect), A* search, Seeker.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class GraphNode
    {
        public Vector3 position;
        public readonly Dictionary<GraphNode, float> links = new Dictionary<GraphNode, float>();
    }

    public struct NNInfo
    {
        public GraphNode node;
    }

    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        public List<GraphNode> path = new List<GraphNode>();
        public bool error;
    }

    public class ABPath : Path
    {
        public Vector3 startPoint, endPoint;
    }

    public class Seeker : MonoBehaviour
    {
        // As in the library, the result arrives later (next frame), not inside StartPath.
        public ABPath StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            // Each call is delivered on its own, so a second request made before the first arrives
            // gives two callbacks; the library's Seeker cancels a pending path when a new one is
            // started.
            var p = new ABPath { startPoint = start, endPoint = end };
            var graph = AstarPath.active;
            if (graph != null) graph.Search(graph.GetNearest(start).node, graph.GetNearest(end).node, p);
            else p.error = true;
            StartCoroutine(Deliver(p, callback));
            return p;
        }

        static IEnumerator Deliver(Path p, OnPathDelegate callback)
        {
            yield return null;
            if (callback != null) callback(p);
        }
    }
}

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;
    public readonly List<Pathfinding.GraphNode> nodes = new List<Pathfinding.GraphNode>();

    void Awake() { active = this; }

    void OnDestroy() { if (active == this) active = null; }

    public Pathfinding.GraphNode AddNode(Vector3 position)
    {
        var n = new Pathfinding.GraphNode { position = position };
        nodes.Add(n);
        return n;
    }

    // Links both ways; the cost defaults to the distance between the nodes.
    public void Connect(Pathfinding.GraphNode a, Pathfinding.GraphNode b, float cost = -1)
    {
        if (cost < 0) cost = Vector3.Distance(a.position, b.position);
        a.links[b] = cost;
        b.links[a] = cost;
    }

    public Pathfinding.NNInfo GetNearest(Vector3 position)
    {
        Pathfinding.GraphNode best = null;
        float bestD = float.MaxValue;
        foreach (var n in nodes)
        {
            float d = (n.position - position).sqrMagnitude;
            if (d < bestD) { bestD = d; best = n; }
        }
        return new Pathfinding.NNInfo { node = best };
    }

    // A* over the links with the straight-line distance as the estimate. No route: the path holds the start only.
    internal void Search(Pathfinding.GraphNode start, Pathfinding.GraphNode goal, Pathfinding.Path p)
    {
        if (start == null || goal == null) { p.error = true; return; }
        var cost = new Dictionary<Pathfinding.GraphNode, float> { [start] = 0 };
        var from = new Dictionary<Pathfinding.GraphNode, Pathfinding.GraphNode>();
        var open = new PriorityQueue<Pathfinding.GraphNode, float>();
        open.Enqueue(start, 0);
        while (open.Count > 0)
        {
            var n = open.Dequeue();
            if (n == goal) break;
            foreach (var l in n.links)
            {
                float c = cost[n] + l.Value;
                if (cost.TryGetValue(l.Key, out float old) && old <= c) continue;
                cost[l.Key] = c;
                from[l.Key] = n;
                open.Enqueue(l.Key, c + Vector3.Distance(l.Key.position, goal.position));
            }
        }
        p.error = !cost.ContainsKey(goal);
        for (var n = p.error ? start : goal; n != null; n = from.TryGetValue(n, out var prev) ? prev : null)
            p.path.Insert(0, n);
    }
}
