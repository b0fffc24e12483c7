/*
 * Opens the localized form of url on click; an empty url does nothing.
 */
using UnityEngine;

public class OpenUrlOnClick : MonoBehaviour {
    public string url;

    private void OnClick() {
        if (!string.IsNullOrEmpty(url)) {
            Application.OpenURL(DynamicLocalization.Localize(url));
        }
    }
}
