/*
 * Passes when the current character's last slain enemy matches any card type in a set parsed at
 * construction. The generic Enemy type stands for any of the small, medium or big enemy types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Logic;

[SerializeAll]
class EnemySlainCondition : CurrentCharacterCondition
{
    private List<Card.Type> conditionSet;

    public EnemySlainCondition() { }

    public EnemySlainCondition(Hashtable json)
    {
        Card.Type cond = Card.Type.Unknown;
        // The "EnemySlain" entry may be a list of type names or a single name; null list items are
        // skipped.
        ArrayList jsonSet = (json["EnemySlain"] as ArrayList);

        conditionSet = new List<Card.Type>();

        if (jsonSet != null)
        {
            foreach (string enemySlain in jsonSet)
            {
                if (enemySlain != null)
                {
                    cond = CardFactory.cardTypeParser(enemySlain);
                    conditionSet.Add(cond);
                }
            }
        }
        else {
            // A non-list value is cast to string and added as the set's single entry.
            cond = CardFactory.cardTypeParser((string)json["EnemySlain"]);
            conditionSet.Add(cond);
        }
    }

    public override bool evaluate()
    {
        bool result = false;

        // Stops at the first match; an empty set yields false.
        foreach (Card.Type cond in conditionSet)
        {
            if (cond == Card.Type.Enemy)//kind of card generic
            {
                if (GameStateController.Get.currentCharacter.lastEnemySlained == Card.Type.EnemySmall ||
                    GameStateController.Get.currentCharacter.lastEnemySlained == Card.Type.EnemyMedium ||
                    GameStateController.Get.currentCharacter.lastEnemySlained == Card.Type.EnemyBig)
                {
                    result = true;
                    break;
                }
            }
            else if (cond == GameStateController.Get.currentCharacter.lastEnemySlained)
            {
                result = true;
                break;
            }

        }

        return result;
    }
}
