// The start's scene: the in-game panels of the activity feed filters, card views and the debug card draw.
using UnityEngine;

static partial class Scene
{
    static void Play()
    {
    }
}
