// Stand-in for the dice package (Dice): "NdM" rolls with UnityEngine.Random; dice roll for a while in simulated time, then settle.
using System.Collections.Generic;
using UnityEngine;

public class Dice : MonoBehaviour
{
    class Die { public string type, material; public int value; public float settles; }

    static readonly List<Die> all = new List<Die>();
    static readonly Dictionary<string, Material> materials = new Dictionary<string, Material>();

    // A harder throw rolls longer: 1 s plus 1 s per 40 units of force.
    public static void Roll(string spec, string material, Vector3 spawnPoint, Vector3 force, Transform parent)
    {
        int d = spec.IndexOf('d');
        int count = d > 0 ? int.Parse(spec.Substring(0, d)) : 1, sides = int.Parse(spec.Substring(d + 1));
        for (int i = 0; i < count; i++)
            all.Add(new Die { type = "d" + sides, material = material, value = Random.Range(1, sides + 1), settles = Time.time + 1 + force.magnitude / 40 });
    }

    public static void Clear() { all.Clear(); }

    public static bool rolling => all.Exists(d => Time.time < d.settles);

    static bool Match(Die d, string filter) => filter.Length == 0 || d.type == filter || d.material == filter;

    public static int Value(string filter)
    {
        int sum = 0;
        foreach (var d in all) if (Match(d, filter)) sum += d.value;
        return sum;
    }

    // Each settled die: its material name and the face that came up.
    public static List<KeyValuePair<string, int>> ValueList(string filter)
    {
        var list = new List<KeyValuePair<string, int>>();
        foreach (var d in all) if (Match(d, filter)) list.Add(new KeyValuePair<string, int>(d.material, d.value));
        return list;
    }

    public static Material material(string name)
    {
        if (!materials.TryGetValue(name, out var m)) materials[name] = m = new Material(Shader.Find("Diffuse")) { name = name };
        return m;
    }
}
