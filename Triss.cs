/*
 * Defines the Triss character as a Character subclass with the magic quest type, TRIS dice mode,
 * special command, UI keys and AI component, and the special action is available only while a
 * Triss spell card is held.
 */
using System;
using UnityEngine;

public class Triss : Character
{

	public Triss () {
	}

	public override QuestType[] getAllowedQuestTypes() {
		QuestType[] allowedTypes = {QuestType.MAGIC};
		return allowedTypes;
	}

	public override Character.Type characterType
	{
		get
		{
			return Character.Type.TRISS;
		}
	}

	public override Command getSpecialCommand( Command next = null )
	{
		return new TrissSpecialCommand( next );
	}

	public override DiceController.Mode DiceMode
	{
		get
		{
			return DiceController.Mode.TRIS;
		}
	}

	public override string SpecialActionLabelKey{
		get
		{
			return "ActionButtonTrissSpecial";
		}
	}

	public override string SpecialActionIconName{
		get
		{
			return "Action-Icon-Special-Triss";
		}
	}

	/// <summary>
	/// False when the XP inventory has no model; otherwise true when it holds at least one
	/// XPTrissSpell card.
	/// </summary>
	public override bool isSpecialActionPossible
	{
		get
		{
			if( inventoryXP.GetModel() == null )
				return false;

			return inventoryXP.GetModel().FindAll( item => item.type == Card.Type.XPTrissSpell ).Count > 0;
		}
	}

	public override string avatarNameKey
	{
		get { return "AvatarNameTriss"; }
	}

	public override string avatarIcon
	{
		get { return SpriteUtils.avatarTriss; }
	}

	/// <summary>
	/// Looks up a TrissAI component on the same GameObject.
	/// </summary>
	public override CharacterAI getAI()
	{
		return GetComponent<TrissAI>();
	}

	/// <summary>
	/// A single special side built with Mode.NONE, with matchElementar turned off.
	/// </summary>
	public override DiceSidesSet getCharacterDiceSuccess()
	{
		DiceSidesSet result = new DiceSidesSet ();
		result.diceSet.Add( new SpecialDiceSide(DiceController.Mode.NONE) );

		result.matchElementar = false;

		return result;
	}
}
