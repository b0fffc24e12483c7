/*
 * Drives one character's mini-avatar in the player carousel: it shows victory points, completed
 * quests and support-quest state, plays resource effects and shows a tooltip. OnEnable subscribes
 * to the character's change events and refreshes everything, OnDisable removes the same handlers,
 * and each event handler may play an effect before refreshing labels. Subclasses supply the layout
 * through UpdatePositon and CalculateParentClipRegion and narrow when effects play through isFX.
 */
using System;
using UnityEngine;

public abstract class PlayerCaruselElement : MonoBehaviour {

    public FXHudDispatcher fxDispatcher;
    public UILabel victoryPoints;
    public UILabel completedQuests;
    public UILabel supportQuestLabel;
    public UISprite supportQuestSprite;
    public UISprite supportQuestUsedSprite;
    public GameObject supportQuestLabelParent;
    /// <summary>
    /// Must be assigned before the component is enabled, since OnEnable subscribes to it at once.
    /// </summary>
    public Character character;
    public Vector3 tooltipPosition;

    public abstract void UpdatePositon(bool animate = true);

    private void Start() {
    }

    /// <summary>
    /// Default leaves the parent's clip region unchanged; the horizontal layout overrides it.
    /// </summary>
    public virtual Vector4 CalculateParentClipRegion(Vector4 currentClip) {
        return currentClip;
    }

    protected virtual void OnEnable() {
        character.onCombatEvidenceChanged += OnCombatEvidenceChanged;
        character.onCombatLeadChanged += OnCombatLeadChanged;
        character.onDiplomacyEvidenceChanged += OnDiplomacyEvidenceChanged;
        character.onDiplomacyLeadChanged += OnDiplomacyLeadChanged;
        character.onMagicEvidenceChanged += OnMagicEvidenceChanged;
        character.onMagicLeadChanged += OnMagicLeadChanged;
        character.onGoldChanged += OnGoldChanged;
        character.onVictoryPointsChanged += OnVictoryPointsChanged;
        character.onCompletedQuestChanged += OnCompletedQuestChanged;
        character.onSupportQuestChanged += UpdateSupportQuest;
        // Refresh after subscribing so the labels match the character even if no event follows;
        // placement on enable is not animated.
        UpdateCompletedQuests();
        UpdateVictoryPoints();
        UpdateSupportQuest();
        UpdatePositon(false);
    }

    protected virtual void OnDisable() {
        character.onCombatEvidenceChanged -= OnCombatEvidenceChanged;
        character.onCombatLeadChanged -= OnCombatLeadChanged;
        character.onDiplomacyEvidenceChanged -= OnDiplomacyEvidenceChanged;
        character.onDiplomacyLeadChanged -= OnDiplomacyLeadChanged;
        character.onMagicEvidenceChanged -= OnMagicEvidenceChanged;
        character.onMagicLeadChanged -= OnMagicLeadChanged;
        character.onGoldChanged -= OnGoldChanged;
        character.onVictoryPointsChanged -= OnVictoryPointsChanged;
        character.onCompletedQuestChanged -= OnCompletedQuestChanged;
        // The same set of handlers is removed as was added, so a disabled element stops reacting
        // to the character it still references.
        character.onSupportQuestChanged -= UpdateSupportQuest;
    }

    private void UpdateCompletedQuests() {
        completedQuests.text = string.Format("{0}", character.completedQuests);
    }

    private void UpdateVictoryPoints() {
        victoryPoints.text = string.Format("{0}", character.victoryPoints);
    }

    private void UpdateSupportQuest() {
        // The support quest comes from the top quest of the character's quest inventory; a missing
        // or empty model means no active quest.
        bool hasActiveQuest = (character.inventoryQuset.GetModel() != null) && (character.inventoryQuset.GetModel().GetCount() > 0);
        bool show = false;
        if (hasActiveQuest) {
            Quest quest = character.inventoryQuset.GetModel().GetTop() as Quest;
            show = quest.supportQuest.state == TaskPanert.State.DONE;
            // shortResource must hold at least two space-separated tokens: the first becomes the
            // label, the second the icon; e.g. "2 [Gem]" gives label "2" and sprite "Support-Gem".
            string[] resources = quest.supportQuest.shortResource.Split(' ');
            supportQuestLabel.text = resources[0];
            supportQuestSprite.spriteName = getSupportSriteNameFromResourceEmoteIconText(resources[1]);
            // A done support quest greys the icon out.
            supportQuestSprite.color = show ? NGUIText.ParseColor("545454") : Color.white;
        }

        // Label hidden when there is no quest or it is done; icon shown whenever there is a quest;
        // the used marker only when done.
        SetActive(supportQuestLabelParent, hasActiveQuest && !show);
        SetActive(supportQuestSprite.gameObject, hasActiveQuest);
        SetActive(supportQuestUsedSprite.gameObject, show);
    }

    private void SetActive(GameObject gameObject, bool isActive) {
        if (isActive) {
            NGUITools.SetActive(gameObject, true);
            // Showing activates first so the fade-in is visible; the empty finish callback
            // replaces one left by an earlier fade-out, which would otherwise switch the object
            // off after it reappears.
            var alfaFX = TweenAlpha.Begin(gameObject, 0.2f, 1.0f);
            alfaFX.SetOnFinished(delegate { });
        } else {
            var alfaFX = TweenAlpha.Begin(gameObject, 0.2f, 0.0f);
            // Hiding fades first and deactivates only when the 0.2 second fade finishes.
            alfaFX.SetOnFinished(delegate { NGUITools.SetActive(gameObject, false); });
        }
    }

    private string getSupportSriteNameFromResourceEmoteIconText(string emoteIconText) {
        // Drops the first and last character of the token and prefixes "Support-", so
        // "[GoldCoinColor]" becomes "Support-GoldCoin" after the replace.
        return string.Format("Support-{0}", emoteIconText.Substring(1, emoteIconText.Length - 2)).Replace("GoldCoinColor", "GoldCoin");
    }

    protected void OnTooltip(bool show, Vector3 postion) {
        if (show) {
            string supportTasksString = " - ";
            // Falls back to " - " when there is no active quest; a done quest is prefixed with
            // "[Done]".
            if ((character.inventoryQuset.GetModel() != null) && (character.inventoryQuset.GetModel().GetCount() > 0)) {
                Quest quest = character.inventoryQuset.GetModel().GetTop() as Quest;
                supportTasksString = quest.supportQuest.shortResource;
                if (quest.supportQuest.state == TaskPanert.State.DONE) {
                    supportTasksString = "[Done] " + supportTasksString;
                }
            }
            string completedQuestsString = string.Format(DynamicLocalization.instance.Get("QuestsCompletedLabel"), character.completedQuests);
            string victoryPointsString = string.Format(DynamicLocalization.instance.Get("VictoryPointsLabel"), character.victoryPoints);
            string supportQuestString = string.Format(DynamicLocalization.instance.Get("SupportQuestLabel"), supportTasksString);
            string content = string.Format("{0}\n{1}\n{2}", victoryPointsString, completedQuestsString, supportQuestString);
            // A remote player's name wins over the avatar name when set.
            string title = string.IsNullOrEmpty(character.remoteName) ? character.avatarName : character.remoteName;
            UIFixedTooltip.Show(title, content, postion);
        } else {
            UIFixedTooltip.Hide();
        }
    }

    /// <summary>
    /// Quest and victory point changes also refresh the support-quest display, unlike the evidence,
    /// lead and gold events, which only play effects.
    /// </summary>
    private void OnCompletedQuestChanged(bool isAdd) {
        if (isFX()) {
            fxDispatcher.DispatchQuest(isAdd);
        }
        UpdateCompletedQuests();
        UpdateSupportQuest();
    }

    private void OnVictoryPointsChanged(bool isAdd) {
        if (isFX()) {
            fxDispatcher.DispatchVP(isAdd);
        }
        UpdateVictoryPoints();
        UpdateSupportQuest();
    }

    private void OnCombatEvidenceChanged(bool isAdd) {
        if (isFX()) {
            fxDispatcher.DispatchProofRed(isAdd);
        }
    }

    private void OnMagicEvidenceChanged(bool isAdd) {
        if (isFX()) {
            fxDispatcher.DispatchProofBlue(isAdd);
        }
    }

    private void OnDiplomacyEvidenceChanged(bool isAdd) {
        if (isFX()) {
            fxDispatcher.DispatchProofPurple(isAdd);
        }
    }

    private void OnCombatLeadChanged(bool isAdd) {
        if (isFX()) {
            fxDispatcher.DispatchLedaRed(isAdd);
        }
    }

    private void OnMagicLeadChanged(bool isAdd) {
        if (isFX()) {
            fxDispatcher.DispatchLedaBlue(isAdd);
        }
    }

    private void OnDiplomacyLeadChanged(bool isAdd) {
        if (isFX()) {
            fxDispatcher.DispatchLedaPurple(isAdd);
        }
    }

    private void OnGoldChanged(bool isAdd) {
        if (isFX()) {
            fxDispatcher.DispatchGold(isAdd);
        }
    }

    /// <summary>
    /// Invoked by NGUI's OnClick message; makes this character the one shown in the hand.
    /// </summary>
    private void OnClick() {
        HandController.Get.switchCharcter(character);
    }

    /// <summary>
    /// Effects play only for characters other than the hand character; subclasses add a turn-order
    /// condition.
    /// </summary>
    protected virtual bool isFX() {
        return !this.isHandCharacter();
    }

    protected bool isHandCharacter() {
        return character == HandController.Get.currentCharacter;
    }

    protected bool isCurrentCharacter() {
        return character == GameStateController.Get.currentCharacter;
    }
}
