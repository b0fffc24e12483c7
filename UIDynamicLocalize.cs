/*
 * Fills a widget with a localized value from DynamicLocalization.instance. A label's text, or an
 * owning input's default text, receives the string; a sprite receives it as its sprite name. The
 * key is the key field, otherwise the label's authored text captured on first localization,
 * otherwise the widget name. It re-localizes on enable after Start and in OnLocalize when the
 * language has changed.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Ex/UI/Dynamic Localize")]
[RequireComponent(typeof(UIWidget))]
public class UIDynamicLocalize : MonoBehaviour
{
    public string key;

    private string mLanguage;

    private bool mStarted;

    private void OnLocalize(DynamicLocalization loc)
    {
        if (mLanguage != loc.currentLanguage)
        {
            Localize();
        }
    }

    private void OnEnable()
    {
        if (mStarted && DynamicLocalization.instance != null)
        {
            Localize();
        }
    }

    private void Start()
    {
        mStarted = true;
        if (DynamicLocalization.instance != null)
        {
            Localize();
        }
    }

    public void Localize()
    {
        DynamicLocalization instance = DynamicLocalization.instance;
        UIWidget widget = GetComponent<UIWidget>();
        UILabel uILabel = widget as UILabel;
        UISprite uISprite = widget as UISprite;
        // Only on the first localization, before the label is overwritten, is its authored text
        // taken as the key; later runs would read the translated text.
        if (string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(key) && uILabel != null)
        {
            key = uILabel.text;
        }
        string text = (!string.IsNullOrEmpty(key)) ? instance.Get(key) : instance.Get(widget.name);
        if (uILabel != null)
        {
            UIInput uIInput = NGUITools.FindInParents<UIInput>(uILabel.gameObject);
            // For the input's own label, the localized string becomes the input's default text
            // instead of the label text.
            if (uIInput != null && uIInput.label == uILabel)
            {
                uIInput.defaultText = text;
            }
            else
            {
                uILabel.text = text;
            }
        }
        else if (uISprite != null)
        {
            uISprite.spriteName = text;
            uISprite.MakePixelPerfect();
        }
        // Recorded last so OnLocalize can skip work when the language is unchanged.
        mLanguage = instance.currentLanguage;
    }
}
