// Stand-in for HOTween (Holoville.HOTween): the game only imports the namespace; this type makes it exist.
namespace Holoville.HOTween
{
    public static class HOTween { }
}
