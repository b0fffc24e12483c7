/*
 * Drives a second computer-controlled character through the same CharacterAI hooks, built around
 * spell cards and running away. getActionPrioryty lifts move and fast move to the top ranks when
 * shouldRunAway holds. getNextActionCommand blocks development, special and investigation while
 * running away. In rush mode, isRunningAwayChangedByRush reopens development and special when
 * moving cannot reach a safer region. shouldPrepare decides whether spells need charging, using
 * thresholds reset or raised at the start of each new turn, so the turn update must run before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TrissAI : CharacterAI
{
    protected override Character getCharacter()
    {
        return this.GetComponent<Triss>() as Character;
    }
    
    /// <summary>
    /// Development is -1 when the XP deck is empty, when the last battle was won and a battle spell
    /// is held, or in rush mode; otherwise it is 5. Special falls back to 2 rather than -1, and
    /// Investigation gets 6 only for a magic goal that is neither gold type nor resource-matching.
    /// </summary>
    protected override int getActionPrioryty(UIAction action) {
        switch (action.actionTag) {
            case UIAction.ActionTag.Development:
                if (character.XPDeck.GetCount() == 0 ||
                    (!character.lastBattleLost && InvenotoryCards.hasBattleXP(Card.Type.Spell, character) || isRushMode)
                ) return -1;
                return 5;
            case UIAction.ActionTag.Move:
                if (shouldRunAway()) return 9;
                return 4;
            case UIAction.ActionTag.FastMove:
                if (shouldRunAway()) return 8;
                return 3;
            case UIAction.ActionTag.Special:
                    if (shouldPrepare(3) && !isRushMode) return 7;
                    return 2;
            case UIAction.ActionTag.Investigation:
                if (goalDispatcher.isGoalMatching((goal) => (!goal.isGoldType && !goal.matchResources && goal.isMagic))) {
                    return 6;
                }
                return 1;
        }
        return 0;
    }

    protected override Card pickQuest(List<Card> cards) {
        // Victory points come first, then the blue, blue-purple and blue-red flags, with true
        // sorting first. The cards must be Quests and the list non-empty.
        List<Card> sortedCards =
            cards.OrderByDescending(card => ((Quest)card).victoryPoints)
            .ThenByDescending(card => card.aiMeta.isBlue)
            .ThenByDescending(card => card.aiMeta.isBluePurple)
            .ThenByDescending(card => card.aiMeta.isBlueRed)
            .ToList();
        return sortedCards[0];
    }

    protected override Card pickEnemy(List<Card> cards) {
        // Picks the highest card type enum value, and among those the lowest shield.
        List<Card> sortedCards =
            cards.OrderByDescending(card => card.type)
            .ThenBy(card => card.aiMeta.shield)
            .ToList();
        return sortedCards[0];
    }

    /// <summary>
    /// Prefers fate to enemy, the reverse of the other AI.
    /// </summary>
    public override Command selectFateOrEnemy(Command fate, Command enemy) {
        if (fate != null) return fate;
        if (enemy != null) return enemy;
        return null;
    }

    protected override int runAwayRegionLvl {
        get { return 10000; }
    }
    /// <summary>
    /// Both charge thresholds start at 2 and return to 2 on any new turn that does not raise them.
    /// </summary>
    protected override int initMinAttackCharge {
        get { return 2; }
    }
    protected override int initMinDefenseCharge {
        get { return 2; }
    }

    public override Command pickInvestigationDeck(Command magic, Command diplomacy, Command combat) {
        List<Command> commands = new List<Command>();
        bool isRush = isRushMode;
        // Mirrors the other AI with magic as the immediate winner and the fallback. Diplomacy and
        // combat are chosen at random only among the matching ones.
        if (magic != null && goalDispatcher.isGoalMatching((goal) => (!goal.matchResources && goal.isMagic && (!isRush ||
            goal.priority == Goal.Priority.QUEST)))) return magic;
        if (diplomacy != null && goalDispatcher.isGoalMatching((goal) => (!goal.matchResources && goal.isDiplomacy && (!isRush ||
            goal.priority == Goal.Priority.QUEST)))) commands.Add(diplomacy);
        if (combat != null && goalDispatcher.isGoalMatching((goal) => (!goal.matchResources && goal.isCombat && (!isRush ||
            goal.priority == Goal.Priority.QUEST)))) commands.Add(combat);
        if (commands.Count == 0 && magic != null) return magic;
        if (commands.Count == 0) return base.pickInvestigationDeck(magic, diplomacy, combat);
        return commands[UnityEngine.Random.Range(0, commands.Count)];
    }
    
    public override Command getNextActionCommand() {
        if (GameStateController.Get.quitGame) {
            return null;
        }
        else if (character.questGoalComplete) {
            return null;
        }
        return new CommandDelegateCommand((Command commandIn) => {
            CharacterActions characterActions = character.characterActions;
            PossibleActions possibleActions = GetPossibleActions();
            bool isRunningAway = shouldRunAway();
            bool isCurrentGoalReached = !characterActions.isMoveUsed() && isRechableCurrentGoalLocation(goalDispatcher.main);
            if (isNewTurn()) {
                // Thresholds rise only when the character is running away, lost its last battle,
                // and would still run even from the safest reachable region. Example: 2 becomes 3
                // after such a turn, and any other new turn resets it to 2.
                if (isRunningAway && character.lastBattleLost && shouldRunAway(getSafestRechableRegionLvl())) {
                    currentMinDefenseCharge++;
                    currentMinAttackCharge++;
                } else {
                    currentMinDefenseCharge = initMinDefenseCharge;
                    currentMinAttackCharge = initMinAttackCharge;
                }

            }
            goalDispatcher.UpdateCurrentGoal(false);
            if (possibleActions.actionHeal && !isCurrentGoalReached) {
                if (characterActions.getRegularWoundNumber(true) > 1 || characterActions.getSevereWoundNumber(true) > 0) {
                    return executeAction(HandController.Get.healActionSwitch);
                }
            }
            bool isRush = isRushMode;
            // This is true when running away but movement cannot help: either no move is
            // available, or the current region's rank is already at most the safest reachable
            // level.
            bool isRunningAwayChangedByRush = isRunningAway && 
                ((!possibleActions.actionMove || RegionThreat.getRank(character) <= getSafestRechableRegionLvl()));
            // Outside rush mode, development needs a lost battle or no battle spell, and the
            // character must not be running away.
            if (possibleActions.actionDevelopment && !isCurrentGoalReached && !isRush) {
                if ((character.lastBattleLost || !InvenotoryCards.hasBattleXP(Card.Type.Spell, character)) &&
                !isRunningAway) {
                    return executeAction(HandController.Get.developmentActionSwitch);
                }
            } else if (possibleActions.actionDevelopment && isRush && character.lastBattleLost && !InvenotoryCards.hasBattleXP(Card.Type.Spell, character) && isRunningAwayChangedByRush) {
                return executeAction(HandController.Get.developmentActionSwitch);
            }
            if (possibleActions.actionSpecial && !isCurrentGoalReached && shouldPrepare(3)) {
                // Outside rush mode, preparing is allowed unless the character is running away
                // with a move still available. In rush mode it is allowed only when movement
                // cannot help.
                if (!isRush && (!isRunningAway || !possibleActions.actionMove) ||
                    isRush && isRunningAwayChangedByRush) {
                    return executeAction(HandController.Get.specialActionSwitch);
                }
            }

            if (possibleActions.actionInvestigation && !isCurrentGoalReached) {
                // Magic investigation is skipped while running away, leaving movement to handle
                // it.
                if (goalDispatcher.isGoalMatching((goal) => { return (!goal.isGoldType && !goal.matchResources && goal.isMagic); }) && 
                    !isRunningAway) {
                    return executeAction(HandController.Get.investigationActionSwitch);
                }
            }
            if (possibleActions.actionFastMove && ShouldUseFastMove(isRunningAway)) {
                return executeAction(HandController.Get.fastMoveActionSwitch);
            }
            if (possibleActions.actionMove) {
                return executeAction(HandController.Get.moveActionSwitch);
            }

            if (possibleActions.actionInvestigation) {
                return executeAction(HandController.Get.investigationActionSwitch);
            }
            if (possibleActions.actionSpecial) {
                return executeAction(HandController.Get.specialActionSwitch);
            }
            if (possibleActions.actionHeal) {
                return executeAction(HandController.Get.healActionSwitch);
            }
            if (possibleActions.actionDevelopment) {
                return executeAction(HandController.Get.developmentActionSwitch);
            }
            Debug.LogError("Triss AI doesn't know what to do !!!  " + possibleActions + "\n" + goalDispatcher.current);
            CommandDispatcher.Get.SubmitCommand(new EndTurnCommand());
            return null;
        });
    }

    /// <summary>
    /// This extends the same charge test as shouldBrew to spells. It also returns true when either
    /// of the two named cards reports a need to charge with argument 1.
    /// </summary>
    private bool shouldPrepare(int minChargedCards = 3) {
        int charged = InvenotoryCards.countXPCharged(Card.Type.Spell, character);
        return InvenotoryCards.countXP(Card.Type.Spell, character) != charged && charged < minChargedCards ||
            (InvenotoryCards.anyXPDefence(Card.Type.Spell, character) && !InvenotoryCards.hasXPDefenceCharged(Card.Type.Spell, character, currentMinDefenseCharge)) ||
            (InvenotoryCards.anyXPAttack(Card.Type.Spell, character) && !InvenotoryCards.hasXPAttackCharged(Card.Type.Spell, character, currentMinAttackCharge)) ||
            InvenotoryCards.needXPCardToCharge("XPTC_1", character, 1) ||
            InvenotoryCards.needXPCardToCharge("XPTC_2", character, 1);
    }

    /// <summary>
    /// The rejections run first and return false; every other card, spell or not, goes to the base
    /// check.
    /// </summary>
    protected override bool shouldUseTrigeredCard(Card card) {
        if (card.id == "XPTC_9") return false;
        if (card.id == "XPTC_1" && !shouldRunAway()) return false; // not running away
        if (card.id == "XPTC_2" && character.getCharacterActions().getBadFateNumber() < 3) return false; // not enought bad fate on triggers
        if (card.id == "XPTC_15" && !InvenotoryCards.anyXPAttack(Card.Type.Spell, character) && !InvenotoryCards.anyXPDefence(Card.Type.Spell, character)) return false; // no XP attack or def
        return base.shouldUseTrigeredCard(card);
    }

    protected override Command makeDecisionXP(Card card, Command submit, Command cancel) {
        // XPTC_6 is accepted only when the current goal location is reachable, XPTC_13 is always
        // accepted, and every other card is cancelled.
        if (card.id == "XPTC_6" && isRechableCurrentGoalLocation(null)) return submit;
        if (card.id == "XPTC_13") return submit;
        return cancel;
    }
}
