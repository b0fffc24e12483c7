/*
 * Extends the base card view with an image sprite and a charge counter, and keeps both in step
 * with the Card model through its state and charge callbacks. Once the model reports DONE, the
 * body is prefixed and recolored.
 */
using UnityEngine;

public class UICard : UICardBase {

    public UISprite Image;
    public UILabel ChargeLabel;
    public UIWidget Charge;

    /// <summary>
    /// Parsed from a hex string; used for the body text of finished cards.
    /// </summary>
    readonly Color doneColor = NGUIText.ParseColor("d87000", 0);

    public override void Init(Card cardModel)
    {
        base.Init(cardModel);

        CardDesctiption description = cardModel.description;

        Utils.setSprite(Image, description.image);

		// Assignment replaces any handler already on the model, so only the most recently
		// initialised view receives updates.
		cardModel.onStateChanged = (task) => { UpdateState(); };
        UpdateState();

		cardModel.onChargeChanged = (task) => { UpdateCharge(); };
		UpdateCharge();
    }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        Image.MakePixelPerfect();

        ChargeLabel.MakePixelPerfect();
    }

    private void UpdateCharge() {
		if (Charge != null) {
			// The charge widget is visible only for chargeable or charged cards; the label shows
			// ChargeValue.
			NGUITools.SetActive(Charge.gameObject, (cardModel.chargeable || cardModel.IsCharge));
			ChargeLabel.text = string.Format("{0}", cardModel.ChargeValue);
		}
    }

    private void UpdateState() {
        if (cardModel.state == TaskPanert.State.DONE)
        {
            // Detached on the first DONE so the "[Done] " prefix is applied only once.
            cardModel.onStateChanged = null;

            Body.text = "[Done] " + DynamicLocalization.Localize( cardModel.description.body );
            Body.color = doneColor;
        }
    }
}
