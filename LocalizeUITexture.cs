/*
 * Swaps a UITexture between the PL and EN textures to match
 * DynamicLocalization.instance.currentLanguage, then resizes it pixel-perfect. It localizes on
 * Start, on each later enable, and in OnLocalize only when the language differs from the last one
 * applied.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Ex/UI/Dynamic Localize Texture")]
[RequireComponent(typeof(UITexture))]
public class LocalizeUITexture : MonoBehaviour
{
    public Texture2D PL;

    public Texture2D EN;

    private UITexture image;

    private bool mStarted;

    private string mLanguage;

    private void OnLocalize(DynamicLocalization loc)
    {
        if (mLanguage != loc.currentLanguage)
        {
            Localize();
        }
    }

    private void OnEnable()
    {
        // The first OnEnable runs before Start has cached image, so mStarted defers that case to
        // Start.
        if (mStarted && DynamicLocalization.instance != null)
        {
            Localize();
        }
    }

    private void Start()
    {
        image = GetComponent<UITexture>();
        mStarted = true;
        if (DynamicLocalization.instance != null)
        {
            Localize();
        }
    }

    public void Localize()
    {
        DynamicLocalization instance = DynamicLocalization.instance;
        mLanguage = instance.currentLanguage;
        bool isPolish = mLanguage == "Polish";
        // Any language other than "Polish" gets the EN texture.
        image.mainTexture = ((!isPolish) ? EN : PL);
        image.MakePixelPerfect();
    }
}
