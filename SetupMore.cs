/*
 * Secondary "more" panel. Its three link handlers each open a localized URL when their key is set.
 * The menu button, Escape or an incoming invite hide the panel and raise onMenu. Particle effects
 * are activated on enable and deactivated on hide.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SetupMore : MonoBehaviour {

    public UIButtonDisabler menuButton;
    public string w3MoreUrl;
    public string twbaMoreUrl;
    public string eulaUrl;

    public List<DeactivableParticleSystem> deactivableFx;


    private UIEventListener menuButtonListener;
    private UIAnimatedToogle toogle;

    public event Utils.VoidDelegate onMenu;


    void Awake()
    {
        menuButtonListener = menuButton.GetComponent<UIEventListener>();
        toogle = GetComponent<UIAnimatedToogle>();
    }

    public void Reset()
    {

    }

    private void Hide()
    {
        toogle.colapse(false);
        foreach (DeactivableParticleSystem fx in deactivableFx)
        {
            fx.Deactivate();
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnMenu();
        }
    }

    void OnEnable()
    {
        menuButtonListener.onClick += OnMenu;

        // An incoming invite sends the user back to the menu, the same as the menu button.
        OnlineGameController.Get.inviteReceived += OnMenu;

        foreach (DeactivableParticleSystem fx in deactivableFx)
        {
            fx.Activate();
        }
    }

    void OnDisable()
    {
        menuButtonListener.onClick -= OnMenu;
		OnlineGameController.Get.inviteReceived -= OnMenu;
    }

    void OnMenu(GameObject go)
    {
        OnMenu();
    }

    /// <summary>
    /// Collapses the panel and raises onMenu immediately, without waiting for the collapse to
    /// finish.
    /// </summary>
    void OnMenu()
    {
        Hide();
        if (onMenu != null)
        {
            onMenu();
        }
    }

    /// <summary>
    /// The field holds a localization key, which is localized into the URL before opening; an empty
    /// field does nothing.
    /// </summary>
    public void OnClickW3More()
    {
        if (!String.IsNullOrEmpty(w3MoreUrl))
        {
            Application.OpenURL(DynamicLocalization.Localize(w3MoreUrl));
        }
    }

    public void OnClickTwbaMore()
    {
        if (!String.IsNullOrEmpty(twbaMoreUrl))
        {
            Application.OpenURL(DynamicLocalization.Localize(twbaMoreUrl));
        }
    }

    public void OnClickEula()
    {
        if (!String.IsNullOrEmpty(eulaUrl))
        {
            Application.OpenURL(DynamicLocalization.Localize(eulaUrl));
        }
    }

  


}
