/*
 * Static queries over a character's XP and fate inventory models, filtering cards by type and by
 * charge state against attack and defence minimums. The AI uses these results to decide when to
 * bribe, which cards to charge, and whether it has battle-ready XP.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

internal class InvenotoryCards
{
    public static bool anyXP(Character character)
    {
        return character.inventoryXP.GetModel().GetCount() > 0;
    }
    public static bool anyFate(Character character)
    {
        return character.inventoryFate.GetModel().GetCount() > 0;
    }
    public static bool anyGoogFate(Character character)
    {
        return character.inventoryFate.GetModel().FindAll(item => item.isType(Card.Type.FateGood)).Any();
    }
    public static bool anyXP(Card.Type cardType, Character character)
    {
        return character.inventoryXP.GetModel().FindAll(item => item.isType(cardType)).Any();
    }

    public static List<Card> getXPNeedToCharge(Card.Type cardType, Character character, int attackMin, int defenceMin)
    {
         // A card qualifies if it is uncharged, or if it has a shield and is charged below
         // defenceMin, or has a sword and is charged below attackMin. For example, a sword card at
         // charge 1 with attackMin 2 qualifies. Results are ordered by chargePriority, highest
         // first.
         return character.inventoryXP.GetModel()
                .FindAll(card => card.isType(cardType) && (!card.IsCharge || (card.aiMeta.shield > 0 && card.ChargeValue < defenceMin) || (card.aiMeta.sword > 0 && card.ChargeValue < attackMin)))
                .OrderByDescending(card => card.aiMeta.chargePriority)
                .ToList();
    }

    public static int countXPCharged(Card.Type cardType, Character character)
    {
        return character.inventoryXP.GetModel().FindAll(card => card.isType(cardType) && card.IsCharge).Count;
    }

    public static int countXP(Card.Type cardType, Character character)
    {
        return character.inventoryXP.GetModel().FindAll(card => card.isType(cardType)).Count;
    }

    public static bool hasXPAttackCharged(Card.Type cardType, Character character, int attackMin)
    {
        return character.inventoryXP.GetModel()
                        .FindAll(card => card.isType(cardType) && card.aiMeta.sword > 0 && !(card.ChargeValue < attackMin))
                        .Any();
    }
    public static bool hasXPDefenceCharged(Card.Type cardType, Character character, int defenceMin)
    {
        return character.inventoryXP.GetModel()
                        .FindAll(card => card.isType(cardType) && card.aiMeta.shield > 0 && !(card.ChargeValue < defenceMin))
                        .Any();
    }
    public static bool anyXPAttack(Card.Type cardType, Character character)
    {
        return character.inventoryXP.GetModel()
                        .FindAll(card => card.isType(cardType) && card.aiMeta.sword > 0)
                        .Any();
    }
    public static bool anyXPDefence(Card.Type cardType, Character character)
    {
        return character.inventoryXP.GetModel()
                        .FindAll(card => card.isType(cardType) && card.aiMeta.shield > 0)
                        .Any();
    }

    public static bool hasBattleXP(Card.Type cardType, Character character)
    {
        // Needs at least one sword card and one shield card of the type; a single card with both
        // satisfies it.
        return anyXPAttack(cardType, character) && anyXPDefence(cardType, character);
    }

    public static bool needXPCardToCharge(string cardId, Character character, int minCharge = 1)
    {
        Card card = character.inventoryXP.GetModel().FindById(cardId);
        // An absent card never needs charging, so this returns false rather than true.
        if (card == null)
            return false;
        return card.ChargeValue < minCharge;
    }
    public static bool hasXPCard(string cardId, Character character)
    {
        return character.inventoryXP.GetModel().FindById(cardId) != null;
    }
}
