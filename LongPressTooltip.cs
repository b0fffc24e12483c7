/*
 * Shows tooltips on long presses by listening to UICamera.onPress while enabled. A press starts a
 * named coroutine that waits delay seconds, then sends OnTooltip true to the object and records
 * it. Any later press or release cancels the wait and sends OnTooltip false to every recorded
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LongPressTooltip : MonoBehaviour
{
    public float delay = 1f;

    private List<GameObject> tooltips = new List<GameObject>();

    private void OnEnable()
    {
        UICamera.onPress += OnPress;
    }

    private void OnDisable()
    {
        UICamera.onPress -= OnPress;
    }

    private void Hide(GameObject obj)
    {
        tooltips.Remove(obj);
        UICamera.Notify(obj, "OnTooltip", false);
    }

    private void OnPress(GameObject obj, bool pressed)
    {
        // Stopping by name works because the coroutine is also started by name.
        StopCoroutine("OnLongPres");
        // Iterates a copy because Hide removes items from tooltips.
        foreach (GameObject item in new List<GameObject>(tooltips))
        {
            Hide(item);
        }
        if (pressed)
        {
            // Starting a coroutine by name takes a single argument, so the object and delay are
            // packed into an array.
            StartCoroutine("OnLongPres", new object[2] { obj, delay });
        }
    }

    private IEnumerator OnLongPres(object[] parms)
    {
        GameObject obj = (GameObject)parms[0];
        float waitTime = (float)parms[1];
        yield return new WaitForSeconds(waitTime);
        UICamera.Notify(obj, "OnTooltip", true);
        tooltips.Add(obj);
    }
}
