/*
 * Hides its object on enable whenever the configured PlayerPrefs key has been stored.
 */
using UnityEngine;

public class PlayerPrefsControlledDisabler : MonoBehaviour {
    public string key;

    private void OnEnable() {
        if (!string.IsNullOrEmpty(key) && PlayerPrefs.HasKey(key)) {
            NGUITools.SetActive(gameObject, false);
        }
    }
}
