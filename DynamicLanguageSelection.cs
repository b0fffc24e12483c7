/*
 * Keeps child toggles named "PL" and "EN" in step with
 * DynamicLocalization.instance.currentLanguage. Start wires each toggle's onChange to a handler
 * and then marks the toggle for the current language. Switching a toggle on writes "Polish" or
 * "English" back to the localization instance.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Ex/Interaction/Dynamic Language Selection")]
public class DynamicLanguageSelection : MonoBehaviour
{
    private UIToggle PL;

    private UIToggle EN;

    private void Start()
    {
        // Passing true also collects toggles on inactive children; the check below skips a toggle
        // on this same component.
        UIToggle[] componentsInChildren = GetComponentsInChildren<UIToggle>(true);
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            UIToggle uIToggle = componentsInChildren[i];
            if (!(uIToggle == this))
            {
                if (uIToggle.name == "PL")
                {
                    PL = uIToggle;
                    EventDelegate.Set(PL.onChange, OnPL);
                }
                else if (uIToggle.name == "EN")
                {
                    EN = uIToggle;
                    EventDelegate.Set(EN.onChange, OnEN);
                }
                else
                {
                    Debug.LogWarning("Unknown Language: " + uIToggle.name);
                }
            }
        }
        SetSelection();
    }

    private void OnPL()
    {
        // UIToggle.current is the toggle raising the event, so only a toggle being switched on
        // changes the language, not one being switched off.
        if (UIToggle.current.value)
        {
            OnLanguageSelection("Polish");
        }
    }

    private void OnEN()
    {
        if (UIToggle.current.value)
        {
            OnLanguageSelection("English");
        }
    }

    private void SetSelection()
    {
        if (DynamicLocalization.instance != null && DynamicLocalization.instance.languages != null)
        {
            // Any language other than "Polish", including an unset one, selects the EN toggle.
            if (DynamicLocalization.instance.currentLanguage == "Polish")
            {
                PL.value = true;
            }
            else
            {
                EN.value = true;
            }
        }
    }

    private void OnLanguageSelection(string language)
    {
        if (DynamicLocalization.instance != null)
        {
            DynamicLocalization.instance.currentLanguage = language;
        }
    }
}
