/*
 * Looks a card up by the stored id on every evaluation and passes when it exists with a charge of
 * at least the stored amount.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = System.Object;

[SerializeAll]
class OtherCardChargeCondition : CurrentCharacterCondition
{



    private string cardId;
    private int amount;

    public OtherCardChargeCondition() { }

    public OtherCardChargeCondition(Hashtable parameters)
    {
        amount = (int) parameters["amount"];
        cardId = (string) parameters["cardId"];
    }

    public override bool evaluate()
    {
        Card card = GameStateController.Get.FindCardById(cardId);

        // An id that finds no card fails, even when the amount is 0.
        if (card == null)
        {
            return false;
        }

        if (amount > card.ChargeValue)
        {
            return false;
        }

        return true;
    }
}
