// The start's scene: the achievements and leaderboards screens.
using UnityEngine;

static partial class Scene
{
    static void Achievements()
    {
    }
}
