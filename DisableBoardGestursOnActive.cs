/*
 * Component whose enable and disable hooks both have empty bodies.
 */
using UnityEngine;

public class DisableBoardGestursOnActive : MonoBehaviour
{
    private void OnEnable()
    {

    }

    private void OnDisable()
    {

    }
}
