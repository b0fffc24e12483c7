using UnityEngine;

// Label whose text is a localized key, used as a format string for the given arguments.
public class UIMessage : MonoBehaviour
{
    public UILabel label;

    public void SetLocalizedMessage(string key, params object[] args)
    {
        label.text = string.Format(DynamicLocalization.instance.Get(key), args);
    }
}
