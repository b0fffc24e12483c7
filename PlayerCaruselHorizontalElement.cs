/*
 * Horizontal carousel layout: places each avatar 140 units apart by turn order, sizes the parent
 * clip region to the player count, and toggles a highlight particle when the character's support
 * becomes active.
 */
using UnityEngine;

public class PlayerCaruselHorizontalElement : PlayerCaruselElement {

    private const float delta = 140.0f;
    private const float baseWidth = 14;
    public DeactivableParticleSystem highlite;

    private Transform cachedTransform;
    private UIWidget cachedWidget;

    private void Awake() {
        cachedTransform = transform;
        cachedWidget = GetComponent<UIWidget>();
        // Assignment, not subscription, so this replaces any earlier handler on the character.
        character.onSupportActiveChange = RenderHiglite;
    }

    protected override void OnEnable() {
        base.OnEnable();
        HandController.Get.onHandCharacterSwitch += OnHandCharacterSwitch;
    }

    protected override void OnDisable() {
        base.OnDisable();
        HandController.Get.onHandCharacterSwitch -= OnHandCharacterSwitch;
    }

    protected override bool isFX() {
        // Effects also skip the character whose turn it is (order index 0).
        return base.isFX() && character.orderIndex > 0;
    }

    private void OnHandCharacterSwitch() {
        RenderHiglite(character.isSupportActive());
    }

    public override void UpdatePositon(bool animate = true) {
        RenderHiglite(false);
        NGUITools.SetActive(gameObject, character.orderIndex >= 0);
        if (character.orderIndex < 0) {
            return;
        }

        if (animate) {
            // Clip names count from 1, e.g. order index 1 plays "02-H-Mini-Avatar"; the widget is
            // invalidated when it ends.
            StartCoroutine(AnimationExtensions.PlayWithOptions(animation, string.Format("0{0}-H-Mini-Avatar", character.orderIndex + 1), delegate {
                cachedWidget.Invalidate(true);
            }));
        } else {
            // Order index 1 sits at x 0, index 0 at -140 and index 2 at 140.
            cachedTransform.localPosition = Vector3.right * delta * (character.orderIndex - 1);
        }
    }

    public override Vector4 CalculateParentClipRegion(Vector4 clipRegion) {
        // With 4 players the width is 14 + 3 × 140 = 434, centred at x 217.
        float width = baseWidth + (GameStateController.Get.numberOfPlayers - 1) * delta;
        clipRegion.x = width / 2;
        clipRegion.z = width;
        return clipRegion;
    }

    private void OnTooltip(bool show) {
        OnTooltip(show, tooltipPosition + cachedTransform.localPosition);
    }

    private void RenderHiglite(bool isEnabled = true) {
        // Never highlights the current-turn or the hand character.
        if (isEnabled && !isCurrentCharacter() && !this.isHandCharacter()) {
            NGUITools.SetActive(highlite.gameObject, true);
        } else {
            highlite.Deactivate();
        }
    }

}
