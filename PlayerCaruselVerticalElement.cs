/*
 * Vertical carousel layout: stacks avatars 140 units apart upward by turn order and plays open or
 * close clips for the first and last positions.
 */
using UnityEngine;

public class PlayerCaruselVerticalElement : PlayerCaruselElement {

    private const float delta = 140.0f;
    private Transform cachedTransform;
    private int cnt;

    void Awake() {
        cachedTransform = transform;
    }

    public override void UpdatePositon(bool animate = true) {
        NGUITools.SetActive(gameObject, character.orderIndex >= 0);
        if (character.orderIndex < 0) {
            return;
        }

        // Index 0 animates only when asked; the last index plays the open clip even when animate
        // is false; others get y = 140 × index.
        if ((animate && character.orderIndex == 0) || character.orderIndex == GameStateController.Get.numberOfPlayers - 1) {
            animation.Play(character.orderIndex == 0 ? "V-Mini-Avatar-Close" : "V-Mini-Avatar-Open");
        } else {
            cachedTransform.localPosition = Vector3.up * delta * character.orderIndex;
        }
    }

    protected override bool isFX() {
        return base.isFX() && character.orderIndex == 0;
    }

    private void OnTooltip(bool show) {
        OnTooltip(show, tooltipPosition);
    }
}
