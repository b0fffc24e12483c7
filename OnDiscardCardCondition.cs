/*
 * Passes when the current character's last discarded card type equals a type parsed once, at
 * construction, by CardFactory.cardTypeParser.
 */
using System;
using Logic;

class OnDiscardCardCondition : CurrentCharacterCondition
{
    private Card.Type condition;

    public OnDiscardCardCondition() { }

    public OnDiscardCardCondition(string condition)
    {
        this.condition = CardFactory.cardTypeParser(condition);
    }

    public override bool evaluate()
    {
        return GameStateController.Get.currentCharacter.lastDiscardedCardType == condition;
    }
}
