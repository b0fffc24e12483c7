// The start's scene: the online menu, matchmaking and online setup screens.
using UnityEngine;

static partial class Scene
{
    static void Online()
    {
    }
}
