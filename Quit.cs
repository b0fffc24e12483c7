/*
 * Quits the application when the object is clicked.
 */
using Util;
using UnityEngine;

public class Quit : MonoBehaviour {

    private void OnClick() {
        Util.Debug.LogWarning("Quit: OnClick");
        Application.Quit();
    }

}
