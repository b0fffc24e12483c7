/*
 * On Start, swaps the renderer's material once the parsed date has passed; an unparsable date or a
 * missing material leaves it unchanged.
 */
using UnityEngine;
using System;

public class ChangeMaterialOnDate : MonoBehaviour
{
    public string dateOfChange;
    public Material materialToChange;

    void Start()
    {
        DateTime dtm;
        if (DateTime.TryParse(dateOfChange, out dtm) && dtm <= DateTime.Now && materialToChange) {
            gameObject.renderer.material = materialToChange;
        }
    }
}
