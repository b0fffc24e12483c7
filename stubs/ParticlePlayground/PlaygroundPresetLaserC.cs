// Stand-in for Particle Playground's laser preset (PlaygroundPresetLaserC): keeps the laser's colour gradient.
using UnityEngine;

public class PlaygroundPresetLaserC : MonoBehaviour
{
    public Gradient laserColor;
}
