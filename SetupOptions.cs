/*
 * Drives an options panel. Reset fills the language, resolution, windowed, quality and volume
 * controls from the current platform, localization and audio state. The public On...Change
 * handlers read the control that fired through NGUI's current statics and apply each change. The
 * menu button, an online invite or Escape collapse the panel and raise onMenu, and OnLocalize
 * calls Reset so the controls are rebuilt in the new language.
 */
using UnityEngine;

public class SetupOptions : MonoBehaviour
{
    public event Utils.VoidDelegate onMenu;

    public UIButtonDisabler menuButton;

    public UIPopupList languagePopupList;

    public GameObject graphicsWidget;
    public UIPopupList resolutionPopupList;
    public UIToggle windowedToggle;
    public UIPopupList qualityPopupList;

    public UISlider generalVolumeSlider;
    public UISlider musicVolumeSlider;
    public UISlider sfxVolumeSlider;

    public UILabel versionLabel;

    /// <summary>
    /// Set in Awake, which Unity runs before OnEnable, so the subscriptions made there find both
    /// fields already assigned.
    /// </summary>
    UIEventListener menuButtonListener;
    UIAnimatedToogle toogle;

    void Awake()
    {
        menuButtonListener = menuButton.GetComponent<UIEventListener>();
        toogle = this.GetComponent<UIAnimatedToogle>();
    }

    public void Reset()
    {
        setupLanguage();
        setupGraphics();
        setupSound();
        versionLabel.text = "ver: " + UtilsSingleton.Get.GAME_VERSION;
    }

    void Hide() { toogle.colapse(false); }

    void OnEnable()
    {
        menuButtonListener.onClick += OnMenu;
        OnlineGameController.Get.inviteReceived += OnMenu;
        toogle.onFinished += onFinished;
    }

    void OnDisable()
    {
        menuButtonListener.onClick -= OnMenu;
        OnlineGameController.Get.inviteReceived -= OnMenu;
        toogle.onFinished -= onFinished;
    }

    void onFinished(bool isExpand)
    {
        if (isExpand)
        {
            this.GetComponent<UIWidget>().Invalidate(true);
        }
    }

    void OnMenu(GameObject go)
    {
        OnMenu();
    }
    /// <summary>
    /// Collapses the panel first and then notifies listeners; the GameObject overload lets click
    /// callbacks take the same path.
    /// </summary>
    void OnMenu()
    {
        Hide();

        if (onMenu != null)
        {
            onMenu();
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnMenu();
        }
        // Keeps the windowed toggle in step when fullscreen changes outside the panel; if this
        // assignment triggers OnWindowedChange, its equality check makes that call do nothing.
        if (Screen.fullScreen != !windowedToggle.value)
        {
            windowedToggle.value = !Screen.fullScreen;
        }
    }

    void setupLanguage()
    {
        languagePopupList.Clear();
        // Each item shows the local name and carries the English name as data, which
        // OnLanguageChange stores as the current language.
        languagePopupList.AddItem(LanguageToLocal("English"), "English");
        languagePopupList.AddItem(LanguageToLocal("Polish"), "Polish");
        languagePopupList.value = LanguageToLocal(DynamicLocalization.instance.currentLanguage);
    }

    /// <summary>
    /// Maps an English language name to its own name: "Polish" becomes "Polski", and any other
    /// name, such as "English", is returned unchanged.
    /// </summary>
    string LanguageToLocal(string englishLanguage)
    {
        if (englishLanguage == "Polish") { return "Polski"; }

        return englishLanguage;
    }

    void setupGraphics()
    {
        // Mobile players hide the whole graphics block and leave its controls unfilled.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            NGUITools.SetActive(graphicsWidget, false);
            return;
        }

        resolutionPopupList.Clear();
        Resolution[] resolutions = Screen.resolutions;
        foreach (Resolution res in resolutions)
        {
            resolutionPopupList.AddItem(FormatResolution(res.width, res.height));
        }
        // Selects by the same text the items were built with, so a 1280 by 720 screen selects
        // "1280 x 720".
        resolutionPopupList.value = FormatResolution(Screen.width, Screen.height);

        windowedToggle.value = !Screen.fullScreen;

        qualityPopupList.Clear();

        for (int i = 0; i < QualitySettings.names.Length; i++)
        {
            // Each item carries its quality index as data, so OnQualityChange can apply it without
            // parsing the localized label.
            qualityPopupList.AddItem(DynamicLocalization.Localize("Quality" + QualitySettings.names[i]), i);
        }

        int quality = QualitySettings.GetQualityLevel();
        qualityPopupList.value = DynamicLocalization.Localize("Quality" + QualitySettings.names[quality]);
    }

    void setupSound()
    {
        // The sliders start from the live volumes, not from the values saved in PlayerPrefs.
        generalVolumeSlider.value = AudioListener.volume;
        musicVolumeSlider.value = DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume;
        sfxVolumeSlider.value = DarkTonic.MasterAudio.MasterAudio.MasterVolumeLevel;
    }

    string FormatResolution(int width, int height)
    {
        return string.Format("{0} x {1}", width, height);
    }

    // ===========================
    // Events

    public void OnLanguageChange()
    {
        if (DynamicLocalization.instance != null)
        {
            DynamicLocalization.instance.currentLanguage = (string)UIPopupList.current.data;
        }
    }

    public void OnResolutionChange()
    {
        // Turns the label back into numbers: "1920 x 1080" splits into "1920" and "1080"; text
        // that does not give exactly two parts is ignored.
        string[] parts = UIPopupList.current.value.Split(new string[] { " x " }, System.StringSplitOptions.None);
        if (parts.Length != 2)
        {
            return;
        }
        int width = System.Convert.ToInt32(parts[0]);
        int height = System.Convert.ToInt32(parts[1]);
        if (Screen.width == width && Screen.height == height)
        {
            return;
        }
        Debug.Log(string.Format("Previous screen resolution {0}. Setting screen resolution to {1})", FormatResolution(Screen.width, Screen.height), FormatResolution(width, height)));
        Screen.SetResolution(width, height, Screen.fullScreen);

    }

    public void OnWindowedChange()
    {
        // The toggle means windowed, so fullscreen is its inverse; nothing is written when the two
        // already agree.
        if (Screen.fullScreen == !UIToggle.current.value)
        {
            return;
        }
        Screen.fullScreen = !UIToggle.current.value;
    }

    public void OnQualityChange()
    {
        int quality = (int)UIPopupList.current.data;
        // An index past the last quality level is ignored, and so is the level already in use.
        if (quality >= QualitySettings.names.Length)
        {
            return;
        }
        if (quality == QualitySettings.GetQualityLevel())
        {
            return;
        }
        QualitySettings.SetQualityLevel(quality);
    }

    public void OnGeneralVolumeChange()
    {
        AudioListener.volume = UIProgressBar.current.value;
        // Each volume takes effect at once and is saved under its own PlayerPrefs key.
        PlayerPrefs.SetFloat("GeneralVolume", UIProgressBar.current.value);
    }

    public void OnMusicVolumeChange()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume = UIProgressBar.current.value;
        PlayerPrefs.SetFloat("MusicVolume", UIProgressBar.current.value);
    }

    public void OnSfxVolumeChange()
    {
        DarkTonic.MasterAudio.MasterAudio.MasterVolumeLevel = UIProgressBar.current.value;
        PlayerPrefs.SetFloat("SfxVolume", UIProgressBar.current.value);
    }

    void OnLocalize(DynamicLocalization loc)
    {
        // Rebuilds every control, so item texts such as the localized quality names follow the new
        // language.
        Reset();
    }
}
