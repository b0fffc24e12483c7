/*
 * Drives the online-game menu, where the player picks public or private matchmaking and can
 * customize player count, quest goal and time limit. Click handlers are attached in OnEnable and
 * detached in OnDisable, which also resets the name input and rebuilds all six option lists to
 * their "any" default. Choosing public or private copies the selected values into
 * RemoteController's shared gameParams, collapses the menu and raises the matching event. Private
 * matchmaking also passes the typed game name, and its button is enabled only while that name is
 * non-empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuOnline : MonoBehaviour {
    public UIEventListener publicButtonListener;
    public UIEventListener privateButtonListener;
    public UIButtonDisabler menuButton;
    public UIButtonDisabler privateButton;
    public UIInput GameNameInput;
    public List<DeactivableParticleSystem> deactivableFx;
    public UIAnimatedToogle customizePanelPublicToogle;
    public GameObject customizePanelPublic;
    public UIVariantList playersPublicVariant;
    public UIVariantList questGoalPublicVariant;
    public UIVariantList timeLimitPublicVariant;
    public UIAnimatedToogle customizePanelPrivateToogle;
    public GameObject customizePanelPrivate;
    public UIVariantList playersPrivateVariant;
    public UIVariantList questGoalPrivateVariant;
    public UIVariantList timeLimitPrivateVariant;

    private UIEventListener menuButtonListener;
    private UIAnimatedToogle toogle;
    private string gamename;
    /// <summary>
    /// Raised by Reset while it clears the name input, so OnValidate ignores that change.
    /// </summary>
    private bool skipValidate;

    public event Action onMenu;

    public event Action onMatchmakingPublic;

    public event Action<string> onMatchmakingPrivate;

    /// <summary>
    /// Strips markup symbols from the typed name and enables the private button only if something
    /// remains after stripping.
    /// </summary>
    public void OnValidate() {
        if (skipValidate) {
            return;
        }

        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        gamename = NGUIText.StripSymbols(GameNameInput.value);

        if (string.IsNullOrEmpty(gamename)) {
            privateButton.isEnabled = false;
        } else {
            privateButton.isEnabled = true;
        }
    }

    /// <summary>
    /// Moves controller selection to the private button, so the next confirm press acts on it.
    /// </summary>
    public void OnSubmit() {
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        UICamera.selectedObject = privateButton.gameObject;
    }

    private void Awake() {
        menuButtonListener = menuButton.GetComponent<UIEventListener>();
        toogle = GetComponent<UIAnimatedToogle>();
    }

    /// <summary>
    /// Each list entry pairs a label with data that OnPublic and OnPrivate read back. Index 0
    /// stores 0 (or 0f) for "any" and is selected by default. Time limits are stored in seconds:
    /// the item labelled "3" holds 180f, the one labelled "1" holds 60f, and -1f marks the infinity
    /// entry.
    /// </summary>
    public void Reset() {
        GameNameInput.label.maxLineCount = 1;
        skipValidate = true;
        UICamera.selectedObject = null;
        privateButton.isEnabled = false;
        gamename = string.Empty;
        GameNameInput.value = string.Empty;
        skipValidate = false;
        playersPublicVariant.Clear();
        playersPublicVariant.AddItem(DynamicLocalization.Localize("MenuOnlineNumberOfPlayersAny"), 0);
        playersPublicVariant.AddItem("2", 2);
        playersPublicVariant.AddItem("3", 3);
        playersPublicVariant.AddItem("4", 4);
        playersPublicVariant.SetSelected(0);
        questGoalPublicVariant.Clear();
        questGoalPublicVariant.AddItem(DynamicLocalization.Localize("MenuOnlineQuestGoalAny"), 0);
        questGoalPublicVariant.AddItem("1", 1);
        questGoalPublicVariant.AddItem("3", 3);
        questGoalPublicVariant.AddItem("5", 5);
        questGoalPublicVariant.SetSelected(0);
        timeLimitPublicVariant.Clear();
        timeLimitPublicVariant.AddItem(DynamicLocalization.Localize("MenuOnlineTimeLimitAny"), 0f);
        timeLimitPublicVariant.AddItem("[infinity]", -1f);
        timeLimitPublicVariant.AddItem("3", 180f);
        timeLimitPublicVariant.AddItem("1", 60f);
        timeLimitPublicVariant.SetSelected(0);
        playersPrivateVariant.Clear();
        playersPrivateVariant.AddItem(DynamicLocalization.Localize("MenuOnlineNumberOfPlayersAny"), 0);
        playersPrivateVariant.AddItem("2", 2);
        playersPrivateVariant.AddItem("3", 3);
        playersPrivateVariant.AddItem("4", 4);
        playersPrivateVariant.SetSelected(0);
        questGoalPrivateVariant.Clear();
        questGoalPrivateVariant.AddItem(DynamicLocalization.Localize("MenuOnlineQuestGoalAny"), 0);
        questGoalPrivateVariant.AddItem("1", 1);
        questGoalPrivateVariant.AddItem("3", 3);
        questGoalPrivateVariant.AddItem("5", 5);
        questGoalPrivateVariant.SetSelected(0);
        timeLimitPrivateVariant.Clear();
        timeLimitPrivateVariant.AddItem(DynamicLocalization.Localize("MenuOnlineTimeLimitAny"), 0f);
        timeLimitPrivateVariant.AddItem("[infinity]", -1f);
        timeLimitPrivateVariant.AddItem("3", 180f);
        timeLimitPrivateVariant.AddItem("1", 60f);
        timeLimitPrivateVariant.SetSelected(0);
    }

    private void Hide() {
        foreach (DeactivableParticleSystem deactivableParticleSystem in deactivableFx) {
            deactivableParticleSystem.Deactivate();
        }

        customizePanelPublicToogle.colapse(false);
        customizePanelPrivateToogle.colapse(false);
        toogle.colapse(false);
    }

    /// <summary>
    /// The inviteReceived subscription closes this menu when an invite arrives, just as the menu
    /// button would. Every listed effect is turned on, except the private button's own effect while
    /// that button is disabled.
    /// </summary>
    private void OnEnable() {
        menuButtonListener.onClick += OnMenu;
        publicButtonListener.onClick += OnPublic;
        privateButtonListener.onClick += OnPrivate;
        OnlineGameController.Get.inviteReceived += OnMenu;

        foreach (DeactivableParticleSystem deactivableParticleSystem in deactivableFx) {
            if (!privateButton.isEnabled && privateButton.fx == deactivableParticleSystem) {
            } else {
                deactivableParticleSystem.Activate();
            }
        }
    }

    /// <summary>
    /// Removes exactly what OnEnable added, so repeated enable and disable cycles don't stack
    /// handlers. It then resets the inputs so the menu reopens empty.
    /// </summary>
    private void OnDisable() {
        menuButtonListener.onClick -= OnMenu;
        publicButtonListener.onClick -= OnPublic;
        privateButtonListener.onClick -= OnPrivate;
        OnlineGameController.Get.inviteReceived -= OnMenu;
        Reset();
    }

    /// <summary>
    /// Adapts the click signature to the parameterless overload, which also serves inviteReceived.
    /// </summary>
    private void OnMenu(GameObject go) {
        OnMenu();
    }

    private void OnMenu() {
        Hide();

        if (this.onMenu != null) {
            this.onMenu();
        }
    }

    private void OnPublic(GameObject go) {
        // A null selection falls back to 0 ("any"). The casts rely on the int and float data that
        // Reset stores; for example, choosing "3" in the time list sets timeLimit to 180f.
        Galaxy.RemoteController.Get.gameParams.numberOfPlayers = ((playersPublicVariant.data != null) ? ((int)playersPublicVariant.data) : 0);
        Galaxy.RemoteController.Get.gameParams.questGoal = ((questGoalPublicVariant.data != null) ? ((int)questGoalPublicVariant.data) : 0);
        Galaxy.RemoteController.Get.gameParams.timeLimit = ((timeLimitPublicVariant.data != null) ? ((float)timeLimitPublicVariant.data) : 0f);
        Debug.Log(Galaxy.RemoteController.Get.gameParamsToString());
        Hide();

        if (this.onMatchmakingPublic != null) {
            this.onMatchmakingPublic();
        }
    }

    /// <summary>
    /// Reads the private lists the same way, then passes gamename, the stripped name last set by
    /// OnValidate.
    /// </summary>
    private void OnPrivate(GameObject go) {
        Galaxy.RemoteController.Get.gameParams.numberOfPlayers = ((playersPrivateVariant.data != null) ? ((int)playersPrivateVariant.data) : 0);
        Galaxy.RemoteController.Get.gameParams.questGoal = ((questGoalPrivateVariant.data != null) ? ((int)questGoalPrivateVariant.data) : 0);
        Galaxy.RemoteController.Get.gameParams.timeLimit = ((timeLimitPrivateVariant.data != null) ? ((float)timeLimitPrivateVariant.data) : 0f);
        Debug.Log(Galaxy.RemoteController.Get.gameParamsToString());
        Hide();

        if (this.onMatchmakingPrivate != null) {
            this.onMatchmakingPrivate(gamename);
        }
    }

    /// <summary>
    /// Expands the panel, then after 0.15 s fades its content to full alpha over 0.25 s. Invoke
    /// finds the method by name, so the string must match the method.
    /// </summary>
    public void OnCustomizePublic() {
        customizePanelPublicToogle.expand(true);
        Invoke("ShowCustomizePanelPublic", 0.15f);
    }

    private void ShowCustomizePanelPublic() {
        TweenAlpha.Begin(customizePanelPublic, 0.25f, 1f);
    }

    public void OnCustomizePrivate() {
        customizePanelPrivateToogle.expand(true);
        Invoke("ShowCustomizePanel", 0.15f);
    }

    private void ShowCustomizePanel() {
        TweenAlpha.Begin(customizePanelPrivate, 0.25f, 1f);
    }
}
