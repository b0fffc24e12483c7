/*
 * Passes when the current character holds at least the required amount of cards of a named type,
 * both read from the parameter table's "amount" and "type" entries.
 */
using System.Collections;

[SerializeAll]
class InventoryCardTypeCondition : CurrentCharacterCondition
{
    private string card_type = null;
    private int count;

    public InventoryCardTypeCondition() { }

    public InventoryCardTypeCondition(Hashtable InventoryCardType)
    {
        count =  (int) InventoryCardType["amount"];
        card_type = (string) InventoryCardType["type"];
    }

    public override bool evaluate()
    {
        return count <= GameStateController.Get.currentCharacter.GetCardCount(card_type);
    }
}
