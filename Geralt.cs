/*
 * Defines the Geralt character as a Character subclass with the combat quest type, Geralt dice
 * mode, special command, its own battle dice block command and AI component, and the special
 * action is available only while a Geralt potion card is held.
 */
using System;
using UnityEngine;

public class Geralt : Character
{

	public Geralt () {
	}

	public override QuestType[] getAllowedQuestTypes() {
		QuestType[] allowedTypes = {QuestType.COMBAT};
		return allowedTypes;
	}

	public override Character.Type characterType
	{
		get
		{
			return global::Character.Type.GERALT;
		}
	}

	public override Command getSpecialCommand( Command next = null )
	{
		return new GeraltSpecialCommand( next );
	}

	public override DiceController.Mode DiceMode
	{
		get
		{
			return DiceController.Mode.GERALT;
		}
	}

	public override string SpecialActionLabelKey{
		get
		{
			return "ActionButtonGeraltSpecial";
		}
	}

	public override string SpecialActionIconName{
		get
		{
			return "Action-Icon-Special-Geralt";
		}
	}

	/// <summary>
	/// False when the XP inventory has no model; otherwise true when the model holds at least one
	/// XPGeraltPotion card.
	/// </summary>
	public override bool isSpecialActionPossible
	{
		get
		{
			if( inventoryXP.GetModel() == null )
				return false;

			return inventoryXP.GetModel().FindAll( item => item.type == Card.Type.XPGeraltPotion ).Count > 0;
		}
	}
		
	public override string avatarNameKey
	{
		get { return "AvatarNameGeralt"; }
	}

	public override string avatarIcon
	{
		get { return SpriteUtils.avatarGeralt; }
	}

	public override CharacterAI getAI()
	{
		return GetComponent<GeraltAI>();
	}

	/// <summary>
	/// Passes this character into SelectGeraltDiceCommand, with next chained after it.
	/// </summary>
	public override Command getBattleDiceBlockCommand( Command next = null )
	{
		return new SelectGeraltDiceCommand( this, next );
	}

	/// <summary>
	/// A single sign side built with Mode.NONE, with matchElementar turned off.
	/// </summary>
	public override DiceSidesSet getCharacterDiceSuccess()
	{
		DiceSidesSet result = new DiceSidesSet ();
		result.diceSet.Add( new SignDiceSide(DiceController.Mode.NONE) );

		result.matchElementar = false;

		return result;
	}
}
