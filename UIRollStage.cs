/*
 * Shows or hides all listed mesh renderers together, unless disableVisibilityControle is set, in
 * which case SetVisible does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIRollStage : MonoBehaviour
{
    public List<MeshRenderer> renderers;
    public bool disableVisibilityControle = true;

    public void SetVisible(bool isVisible)
    {
        if (disableVisibilityControle)
            return;

        foreach (MeshRenderer renderer in renderers)
        {
            renderer.enabled = isVisible;
        }
    }
}
