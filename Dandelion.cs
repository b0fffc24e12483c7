/*
 * Defines the Dandelion character as a Character subclass whose overrides set the diplomacy quest
 * type, dice mode, special command, UI keys and AI component, and it reports battle losses from
 * the defence result alone.
 */
using System;
using UnityEngine;


public class Dandelion : Character
{
	public Dandelion () {
	}

	public override QuestType[] getAllowedQuestTypes() {
		QuestType[] allowedTypes = {QuestType.DIPLOMACY};
		return allowedTypes;
	}

	public override Character.Type characterType
	{
		get
		{
			return Character.Type.DANDELION;
		}
	}

	/// <summary>
	/// Marks that a battle took place this turn. The attack and special results are ignored, so the
	/// battle counts as lost exactly when the defence was lost.
	/// </summary>
	public override void UpdateLastBattleLost( bool isAttackWin, bool isDefenseWin, bool isSpecialWin )
	{
		battelInCurrentTurn = true;

		lastBattleLost = !isDefenseWin;
	}

	public override Command getSpecialCommand( Command next )
	{
		return new DandelionSpecialCommand( next );
	}

	public override DiceController.Mode DiceMode
	{
		get
		{
			return DiceController.Mode.DANDELION;
		}
	}

	public override string SpecialActionLabelKey{
		get
		{
			return "ActionButtonDandelionSpecial";
		}
	}

	public override string SpecialActionIconName{
		get
		{
			return "Action-Icon-Special-Dandelion";
		}
	}

	/// <summary>
	/// Always true, so isAnyActionActive counts the special slot whenever that slot is active.
	/// </summary>
	public override bool isSpecialActionPossible
	{
		get
		{
			return true;
		}
	}

	public override string avatarNameKey
	{
		get { return "AvatarNameDandelion"; }
	}

	public override string avatarIcon
	{
		get { return SpriteUtils.avatarDandelion; }
	}

	/// <summary>
	/// Looks up a DandelionAI component on the same GameObject.
	/// </summary>
	public override CharacterAI getAI()
	{
		return GetComponent<DandelionAI>();
	}

	/// <summary>
	/// A single dodge side built with Mode.NONE, with matchElementar turned off.
	/// </summary>
	public override DiceSidesSet getCharacterDiceSuccess()
	{
		DiceSidesSet result = new DiceSidesSet ();
		result.diceSet.Add( new DodgeDiceSide(DiceController.Mode.NONE) );

		result.matchElementar = false;

		return result;
	}
}
