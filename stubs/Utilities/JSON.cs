// Stand-in for the small JSON utility class (JSON.JsonDecode): objects -> Hashtable, arrays -> ArrayList, whole numbers -> int.
using System.Collections;
using System.Text.Json;

public static class JSON
{
    public static object JsonDecode(string json)
    {
        try
        {
            using var doc = JsonDocument.Parse(json);
            return Convert(doc.RootElement);
        }
        catch (JsonException) { return null; }
    }

    static object Convert(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                var h = new Hashtable();
                foreach (var p in e.EnumerateObject()) h[p.Name] = Convert(p.Value);
                return h;
            case JsonValueKind.Array:
                var a = new ArrayList();
                foreach (var v in e.EnumerateArray()) a.Add(Convert(v));
                return a;
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number: return e.TryGetInt32(out int i) ? (object)i : e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }
}
