// The start's scene: the options, more, credits, rule book, card gallery and video tutorial screens.
using UnityEngine;

static partial class Scene
{
    static void Screens()
    {
    }
}
