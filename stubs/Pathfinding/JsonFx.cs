// Stand-in for the A* Pathfinding Project's bundled JsonFx (Pathfinding.Serialization.JsonFx): imported only; this type makes it exist.
namespace Pathfinding.Serialization.JsonFx
{
    public static class JsonReader { }
}
