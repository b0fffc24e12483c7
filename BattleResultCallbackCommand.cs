/*
 * Resolves a three-part battle dice roll. OnDone evaluates the attack, defense and special
 * conditions against one roll result and copies each evaluation's above, short and match counts
 * into static counters. It then replaces next with a list of the per-condition success or failure
 * commands, followed by the overall win or loss branch. The static counters outlive the command
 * and are read back through GetVariableAmount, which also maps other VariableAmount modes to card,
 * quest, enemy and inventory counts. The final chain runs DiceRollEndCommand cleanup first, then
 * an optional result notification, then the assembled list.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

class BattleResultCallbackCommand : DiceRollCallbackCommand
	{
	DiceRollCondition attackCondition;
	DiceRollCondition defenseCondition;
	DiceRollCondition specialCondition;
	Command fail;
	Command attackSuccess;
	Command defenseSuccess;
	Command specialSuccess;
	Command attackFail;
	Command defenseFail;
	Command specialFail;

	/// <summary>
	/// When true, the whole battle counts as won on a passing attack alone, whatever the defense
	/// and special results are.
	/// </summary>
	bool successInAttackOnly;

	/// <summary>
	/// These counters are static, so every instance shares them. Each group of three holds the last
	/// evaluation's above, short and match counts for one condition, and every new instance zeroes
	/// all nine through Reset.
	/// </summary>
	public static int attackAbove = 0;
	public static int attackShort = 0;
	public static int attack = 0;

	public static int specialAbove = 0;
	public static int specialShort = 0;
	public static int special = 0;

	public static int defenceAbove = 0;
	public static int defenceShort = 0;
	public static int defence = 0;

	public BattleResultCallbackCommand(DiceRollCondition attackCondition,
	                                   DiceRollCondition defenseCondition,
	                                   DiceRollCondition specialCondition,
	                                   bool successInAttackOnly,
	                                   Command next,
	                                   Command fail,
	                                   Command attackSuccess,
	                                   Command defenseSuccess,
	                                   Command specialSuccess,
	                                   Command attackFail,
	                                   Command defenseFail,
	                                   Command specialFail)
		{
		// Clears the shared counters so values from an earlier battle cannot be read through
		// GetVariableAmount while this one waits for its roll.
		Reset();

		this.next = next;
		this.fail = fail;

		this.attackCondition = attackCondition;
		this.defenseCondition = defenseCondition;
		this.specialCondition = specialCondition;

		this.attackSuccess = attackSuccess;
		this.defenseSuccess = defenseSuccess;
		this.specialSuccess = specialSuccess;

		this.attackFail = attackFail;
		this.defenseFail = defenseFail;
		this.specialFail = specialFail;

		this.successInAttackOnly = successInAttackOnly;
		}

	public void Reset()
		{
		attackAbove = 0;
		attackShort = 0;
		attack = 0;

		specialAbove = 0;
		specialShort = 0;
		special = 0;

		defenceAbove = 0;
		defenceShort = 0;
		defence = 0;
		}

	/// <summary>
	/// Returns the current value for a mode. The CARD and QUEST modes require param to be a string,
	/// ENEMY passes param on unchanged, and any unmatched mode yields 0.
	/// </summary>
	public static int GetVariableAmount(VariableAmount mode, object param = null)
		{
		switch (mode)
			{
			case VariableAmount.ATTACK_ABOVE:
				return BattleResultCallbackCommand.attackAbove;
			case VariableAmount.ATTACK_SHORT:
				return BattleResultCallbackCommand.attackShort;
			case VariableAmount.ATTACK:
				return BattleResultCallbackCommand.attack;

			case VariableAmount.SPECIAL_ABOVE:
				return BattleResultCallbackCommand.specialAbove;
			case VariableAmount.SPECIAL_SHORT:
				return BattleResultCallbackCommand.specialShort;
			case VariableAmount.SPECIAL:
				return BattleResultCallbackCommand.special;

			case VariableAmount.DEFENCE_ABOVE:
				return BattleResultCallbackCommand.defenceAbove;
			case VariableAmount.DEFENCE_SHORT:
				return BattleResultCallbackCommand.defenceShort;
			case VariableAmount.DEFENCE:
				return BattleResultCallbackCommand.defence;

			case VariableAmount.DISCARD:
				return SelectInventoryCardCallbackCommand.discardAmount;

			case VariableAmount.CHARGE_REMOVE_SHORT:
				return SelectInventoryCardCallbackCommand.removeChargeShortAmount;
			case VariableAmount.CARD:
				return GameStateController.Get.currentCharacter.GetCardCount((string)param);
			case VariableAmount.QUEST:
				return GameStateController.Get.currentCharacter.GetQuestCount((string)param);
			// One completed side quest gives -3 and two give -2; any other count, including zero
			// or three, gives 0.
			case VariableAmount.SIDE_QUEST_PENALTY:
				switch(GameStateController.Get.currentCharacter.GetQuestCount("COMPLETE_SIDEQUEST"))
					{
					case 1:
						return -3;
					case 2:
						return -2;
					}
				return 0;
			case VariableAmount.ENEMY:
				return GameStateController.Get.GetEnemyCount(param);
			default:
				return 0;
			}
		}

	public override void OnDone(DiceSidesSet rollResult)
		{
		rollResult.ResetMark();

		RollDiceController.Get.onDone -= OnDone;

		// Each evaluate call leaves its counts in DiceSidesSet's static results, so each copy must
		// follow its own evaluate before the next evaluate overwrites them.
		bool attackOk = attackCondition.evaluate(rollResult);
		attackAbove = DiceSidesSet.resultAbove;
		attackShort = DiceSidesSet.resultShort;
		attack = DiceSidesSet.resultMatch;

		bool defenseOk = defenseCondition.evaluate(rollResult);
		defenceAbove = DiceSidesSet.resultAbove;
		defenceShort = DiceSidesSet.resultShort;
		defence = DiceSidesSet.resultMatch;

		bool specialOk = specialCondition.evaluate(rollResult);
		specialAbove = DiceSidesSet.resultAbove;
		specialShort = DiceSidesSet.resultShort;
		special = DiceSidesSet.resultMatch;

		// Attack must pass in every case. For example, attack and special passing with defense
		// failing gives false, unless successInAttackOnly is set, in which case it gives true.
		bool globalOk = attackOk && (defenseOk && specialOk || successInAttackOnly);

		CommandsList commandsList = new CommandsList();

		// Failure commands are queued before success commands, each group in special, attack,
		// defense order, and the overall next or fail branch is appended last.
		if(!specialOk)
			commandsList.Add(specialFail);
		if(!attackOk)
			commandsList.Add(attackFail);
		if(!defenseOk)
			commandsList.Add(defenseFail);

		if(specialOk)
			commandsList.Add(specialSuccess);
		if(attackOk)
			commandsList.Add(attackSuccess);
		if(defenseOk)
			commandsList.Add(defenseSuccess);

		// A condition with no dice is not reported to the activity log, so only the parts of the
		// battle that were actually rolled appear there.
		if(attackCondition.getCondition().diceSet.Count > 0)
			ActivityController.Get.SubmitAndBrodcast("Activity-Action-DiceRoll", attackOk ? "ActivityWonIn" : "ActivityFailedIn", attackOk, "MsgRollHeaderAttack");
		if(defenseCondition.getCondition().diceSet.Count > 0)
			ActivityController.Get.SubmitAndBrodcast("Activity-Action-DiceRoll", defenseOk ? "ActivityWonIn" : "ActivityFailedIn", defenseOk, "MsgRollHeaderDefense");
		if(specialCondition.getCondition().diceSet.Count > 0)
			ActivityController.Get.SubmitAndBrodcast("Activity-Action-DiceRoll", specialOk ? "ActivityWonIn" : "ActivityFailedIn", specialOk, "MsgRollHeaderSpecial");

		if(globalOk)
			{
			commandsList.Add(next);
			MasterAudio.PlaySound("Dice-Roll-Win");
			// Only a won battle adds a BattleWonResource, while the BattleEngadedResource below is
			// applied on every result.
			new BattleWonResource(1).applay();
			}
		else
			{
			commandsList.Add(fail);
			MasterAudio.PlaySound("Dice-Roll-Fail");
			}

		// The original next already sits inside commandsList, so replacing next keeps it in the
		// chain rather than dropping it.
		next = commandsList;
		this.isDone = true;

		new BattleEngadedResource(1).applay();

		if(GameStateController.Get.currentCharacter != null)
			{
			// Records which parts failed and takes the character out of battle. AI characters
			// outside auto mode clear battle use on their AI; all others clear it on
			// RollDiceController.
			GameStateController.Get.currentCharacter.UpdateLastBattleLost(attackOk, defenseOk, specialOk);
			GameStateController.Get.currentCharacter.isInBattle = false;
			if(GameStateController.Get.currentCharacter.isAIMode() && !GameStateController.Get.currentCharacter.isAutoMode())
				GameStateController.Get.currentCharacter.getAI().ClearBattleUse();
			else
				RollDiceController.Get.ClearBattleUse();
			}

		var card = GameStateController.Get.currentlyPlayedTask.CurrentCard();
		// Only a won fight against an enemy card stores that enemy's type; DiceRollEndCommand
		// later resets it to Unknown.
		if(card.isEnemy() && globalOk)
			{
			GameStateController.Get.currentCharacter.lastEnemySlained = card.type;
			}

		// The result notification wraps the list only when the character is not in interactive
		// mode. DiceRollEndCommand then wraps everything, so its cleanup runs before the
		// notification and the queued commands.
		if(!GameStateController.Get.currentCharacter.isInteractiveMode())
			next = new NotificationCommand(NotificationSystem.MessageFactory.createMsgBattleResult(attackOk, defenseOk, specialOk, rollResult, attackCondition, defenseCondition, specialCondition), next);
		next = new DiceRollEndCommand(next);
		}
	}
