/*
 * On first launch only, switches to full screen at the display's current resolution and refresh
 * rate, then saves a PlayerPrefs flag so this is skipped afterwards.
 */
using UnityEngine;

public class SetNativeResolution : MonoBehaviour {
    private void Awake() {
        const string key = "setNativeRes";

        if (!PlayerPrefs.HasKey(key)) {
            Resolution currentResolution = Screen.currentResolution;
            Screen.SetResolution(currentResolution.width, currentResolution.height, true, currentResolution.refreshRate);
            PlayerPrefs.SetInt(key, 1);
            PlayerPrefs.Save();
        }
    }
}
