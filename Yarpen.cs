/*
 * Supplies Yarpen's fixed character data through overrides and adds inventoryTeam, a deck for team
 * cards. GetDeck routes team card types to that deck. Reset passes it to ResetDeck before the base
 * reset runs. The special action is offered only while the deck holds a usable card.
 */
using System;
using UnityEngine;

public class Yarpen : Character
{
    public UIDeck inventoryTeam;

    public override QuestType[] getAllowedQuestTypes() {
        // A new array is made on each call, so changing it affects no later call.
        QuestType[] allowedTypes = {QuestType.DIPLOMACY, QuestType.COMBAT};
        return allowedTypes;
    }

    public override Character.Type characterType
    {
        get { return Character.Type.YARPEN; }
    }

    public override Command getSpecialCommand( Command next = null )
    {
        return new YarpenSpecialCommand( next );
    }

    public override DiceController.Mode DiceMode
    {
        get { return DiceController.Mode.YARPEN; }
    }

    public override string SpecialActionLabelKey
    {
        get { return "ActionButtonYarpenSpecial"; }
    }

    public override string SpecialActionIconName
    {
        get { return "Action-Icon-Special-Yarpen"; }
    }

    public override bool isSpecialActionPossible
    {
        get
        {
            if( inventoryTeam.GetModel() == null )
                return false;

            // A card counts as usable if it is not triggerable, or if it is triggerable and
            // active; one such card is enough.
            return inventoryTeam.GetModel().FindAll( item => !item.triggerable || item.IsActive ).Count > 0;
        }
    }

    public override string avatarNameKey
    {
        get { return "AvatarNameYarpen"; }
    }

    public override string avatarIcon
    {
        get { return SpriteUtils.avatarYarpen; }
    }

    public override CharacterAI getAI()
    {
        return GetComponent<YarpenAI>();
    }

    public override UIDeck GetDeck( Card.Type type )
    {
        // Card types that Card.isYarpenTeam accepts go to inventoryTeam; any other type falls back
        // to the base class's choice.
        return Card.isYarpenTeam( type ) ? inventoryTeam : base.GetDeck( type );
    }

    public override void Reset()
    {
        ResetDeck(inventoryTeam);
        base.Reset();
    }

    public override DiceSidesSet getCharacterDiceSuccess()
    {
        DiceSidesSet result = new DiceSidesSet ();
        result.diceSet.Add( new DoubleShieldDiceSide(DiceController.Mode.NONE) );
        result.diceSet.Add( new DoubleShieldDodgeDiceSide(DiceController.Mode.NONE) );

        result.and = false;
        result.matchElementar = false;

        return result;
    }
}
