/*
 * Drives one computer-controlled character by overriding the CharacterAI hooks for action ranking,
 * quest and enemy choice, investigation deck choice, and step-by-step action selection.
 * getNextActionCommand wraps its decision in a deferred command. When that command runs, it first
 * adjusts the minimum potion charge thresholds on a new turn and refreshes the current goal. It
 * then walks a fixed chain: heal, development, special, investigation, fast move, move, then
 * unconditional fallbacks. shouldBrew reads those thresholds, so they must be updated before the
 * chain runs. The trigger and dice-result hooks inspect the dice target card to decide how potions
 * are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GeraltAI : CharacterAI
{
    protected override Character getCharacter()
    {
        return this.GetComponent<Geralt>() as Character;
    }

    /// <summary>
    /// Returns a fixed rank for each action tag and 0 for any other tag. Special gets -1 unless
    /// brewing is needed outside rush mode, and Investigation gets 6 only after at least one
    /// completed quest when a non-gold, non-resource goal matches, otherwise 1.
    /// </summary>
    protected override int getActionPrioryty(UIAction action) {
        switch (action.actionTag) {
            case UIAction.ActionTag.Development:
                // && binds tighter than ||, so this reads as: XP deck empty, or (last battle won
                // and some Geralt XP card held), or rush mode. Any of these drops Development from
                // 5 to 2.
                if (character.XPDeck.GetCount() == 0 ||
                  (!character.lastBattleLost && InvenotoryCards.anyXP(Card.Type.XPGeralt, character) || isRushMode)
                ) return 2;
                return 5;
            case UIAction.ActionTag.Move:
                return 4;
            case UIAction.ActionTag.FastMove:
                return 3;
            case UIAction.ActionTag.Special:
                    if (shouldBrew(3) && !isRushMode) return 7;
                    return -1;
            case UIAction.ActionTag.Investigation:
                if (character.completedQuests > 0) {
                    if (goalDispatcher.isGoalMatching((goal) => (!goal.isGoldType && !goal.matchResources))) {
                        return 6;
                    }
                }
                return 1;
        }
        return 0;
    }

    protected override Card pickQuest(List<Card> cards) {
        // Descending order on booleans puts true first, so red quests win, then blue-red, then
        // purple-red, then higher victory points. Every card is cast to Quest, and the list must
        // be non-empty or indexing [0] throws.
        List<Card> sortedCards =
            cards.OrderByDescending(card => card.aiMeta.isRed)
            .ThenByDescending(card => card.aiMeta.isBlueRed)
            .ThenByDescending(card => card.aiMeta.isPurpleRed)
            .ThenByDescending(card => ((Quest)card).victoryPoints)
            .ToList();
        return sortedCards[0];
    }

    protected override Card pickEnemy(List<Card> cards) {
        // Takes the enemy with the most AI victory points, and breaks ties by the lowest card type
        // enum value.
        List<Card> sortedCards =
            cards.OrderByDescending(card => card.aiMeta.victoryPoints)
            .ThenBy(card => card.type)
            .ToList();
        return sortedCards[0];
    }

    /// <summary>
    /// Prefers the enemy command to the fate command, and returns null only when both are null.
    /// </summary>
    public override Command selectFateOrEnemy(Command fate, Command enemy) {
        if (enemy != null) return enemy;
        if (fate != null) return fate;
        return null;
    }
    public override Command pickInvestigationDeck(Command magic, Command diplomacy, Command combat) {
        List<Command> commands = new List<Command>();
        // Read once so all three goal predicates below use the same rush flag.
        bool isRush = isRushMode;
        // In rush mode only QUEST-priority goals count, and the goal type must always match.
        if (combat != null && goalDispatcher.isGoalMatching((goal) => (!goal.matchResources && goal.isCombat && (!isRush ||
            goal.priority == Goal.Priority.QUEST)))) return combat;
        // Magic and diplomacy matches are collected instead of returned, so combat takes
        // precedence over both. If neither matches, an offered combat deck is still returned
        // before falling back to the base choice.
        if (magic != null && goalDispatcher.isGoalMatching((goal) => (!goal.matchResources && goal.isMagic && (!isRush ||
            goal.priority == Goal.Priority.QUEST)))) commands.Add(magic);
        if (diplomacy != null && goalDispatcher.isGoalMatching((goal) => (!goal.matchResources && goal.isDiplomacy && (!isRush ||
            goal.priority == Goal.Priority.QUEST)))) commands.Add(diplomacy);
        if (commands.Count == 0 && combat != null) return combat;
        if (commands.Count == 0) return base.pickInvestigationDeck(magic, diplomacy, combat);
        // Unity's integer Random.Range excludes its upper bound, so with magic and diplomacy both
        // collected, each is picked with probability 1/2.
        return commands[UnityEngine.Random.Range(0, commands.Count)];
    }

    protected override int runAwayRegionLvl {
        get { 
            // The region level is 10000 when the quest goal equals 1, and 10000000 otherwise.
            if (GameStateController.Get.questGoal == 1) return 10000;
            return 10000000;
        }
    } 



    /// <summary>
    /// Returns no command when the game is quitting or the quest goal is complete. Otherwise the
    /// decision is deferred into the delegate and evaluated when the command executes.
    /// </summary>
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
            // The goal counts as reached only while the move action is still unused. In that case
            // the early heal, development, special and investigation checks are skipped, so the
            // chain falls through to movement.
            bool isCurrentGoalReached = !characterActions.isMoveUsed() && isRechableCurrentGoalLocation(goalDispatcher.main);
            if (isNewTurn()) {
                // Each new turn that sees a lost last battle raises both thresholds by one, which
                // makes shouldBrew demand more charge. Any other new turn resets them to their
                // initial values.
                if (character.lastBattleLost) {
                    currentMinDefenseCharge++;
                    currentMinAttackCharge++;
                }
                else {
                    currentMinDefenseCharge = initMinDefenseCharge;
                    currentMinAttackCharge = initMinAttackCharge;
                }
             }
            // The goal is refreshed before any check below queries goalDispatcher.
            goalDispatcher.UpdateCurrentGoal(false);
            if (possibleActions.actionHeal && !isCurrentGoalReached) {
                // Heals with more than one regular wound or any severe wound. For example, one
                // regular wound and no severe wound does not trigger healing here.
                if (characterActions.getRegularWoundNumber(true) > 1 || characterActions.getSevereWoundNumber(true) > 0) {
                    return executeAction(HandController.Get.healActionSwitch);
                }
            }
            bool isRush = isRushMode;
            if (possibleActions.actionDevelopment && !isCurrentGoalReached && !isRush) {
                // Develops after a lost battle, or when no Geralt XP card is held.
                if ((character.lastBattleLost || !InvenotoryCards.anyXP(Card.Type.XPGeralt, character))) {
                    return executeAction(HandController.Get.developmentActionSwitch);
                }
            }
            if (possibleActions.actionSpecial && !isCurrentGoalReached && shouldBrew(3)) {
                if (!isRush) {
                    return executeAction(HandController.Get.specialActionSwitch);
                }
            }

            if (possibleActions.actionInvestigation && !isCurrentGoalReached) {
                if (character.completedQuests > 0) {
                    if (goalDispatcher.isGoalMatching((goal) => { return (!goal.isGoldType && !goal.matchResources); })) {
                        return executeAction(HandController.Get.investigationActionSwitch);
                    }
                }
            }
            // The running-away flag is used only here, to decide on fast movement.
            if (possibleActions.actionFastMove && ShouldUseFastMove(isRunningAway)) {
                return executeAction(HandController.Get.fastMoveActionSwitch);
            }
            if (possibleActions.actionMove) {
                return executeAction(HandController.Get.moveActionSwitch);
            }

            // Fallbacks take any still-available action in this order, without the goal or rush
            // conditions.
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
            // With no action available, the AI logs an error, ends the turn itself and returns
            // null.
            Debug.LogError("Geralt AI doesn't know what to do !!!  " + possibleActions + "\n" + goalDispatcher.current);
            CommandDispatcher.Get.SubmitCommand(new EndTurnCommand());
            return null;
        });
    }

    /// <summary>
    /// Returns true when some potions are uncharged and fewer than minChargedCards are charged, or
    /// when a defence or attack potion is below its current minimum charge. Example: with 4 potions
    /// and 2 charged, 4 != 2 and 2 &lt; 3, so it is true; with 3 charged it depends only on the
    /// threshold clauses.
    /// </summary>
    private bool shouldBrew(int minChargedCards = 3) {
        int charged = InvenotoryCards.countXPCharged(Card.Type.Potion, character);
        return InvenotoryCards.countXP(Card.Type.Potion, character) != charged && charged < minChargedCards ||
            (InvenotoryCards.anyXPDefence(Card.Type.Potion, character) && !InvenotoryCards.hasXPDefenceCharged(Card.Type.Potion, character, currentMinDefenseCharge)) ||
            (InvenotoryCards.anyXPAttack(Card.Type.Potion, character) && !InvenotoryCards.hasXPAttackCharged(Card.Type.Potion, character, currentMinAttackCharge));
    }

    protected override bool shouldUseTrigeredCard(Card card) {
        // Non-potion cards are always used and never reach the base check.
        if (!card.isType(Card.Type.Potion)) return true;
        // The dice target card is the one every potion rule below is measured against.
        Card oilFlask = RollDiceController.Get.targetCard.GetModel();
        if ((card.id == "XPGC_9" && InvenotoryCards.countXP(Card.Type.Sign, character) < 2) ||
            (oilFlask.aiMeta.sword < 4 && oilFlask.aiMeta.shield < 3)) return false;
        // These three potions are withheld against small enemies.
        if (card.id == "XPGC_8" || card.id == "XPGC_10" || card.id == "XPGC_13")
            if (oilFlask.isType(Card.Type.EnemySmall)) return false;
        // Cards flagged to ignore the pre-roll phase are used only if the target acts before the
        // roll.
        if (card.aiMeta.ignoreBeforeRoll && !oilFlask.aiMeta.beforeRoll) return false;
        if (card.id == "XPGC_11" && oilFlask.aiMeta.special < 1) return false;
        // Example: a target dealing 2 regular wounds and 1 severe wound is not worth this card.
        if (card.id == "XPGC_12" && oilFlask.aiMeta.regularWound <= 2 && oilFlask.aiMeta.severeWound <= 1) return false;
        return base.shouldUseTrigeredCard(card);
    }

    public override Command pickResult(Command sword = null, Command shield = null, Command other = null) {
        // Uses the card dispatcher's current card, or the currently played task's card when there
        // is none.
        Card card = character.cardDispatcher.currentCard != null ? character.cardDispatcher.currentCard : GameStateController.Get.currentlyPlayedTask.CurrentCard();
        if (card != null && card.id == "XPGC_10") {
            // With more than one Sign card, the other option wins if it is offered.
            if (InvenotoryCards.countXP(Card.Type.Sign, character) > 1 && other != null) return other;
            AiMeta meta = RollDiceController.Get.targetCard.GetModel().aiMeta;
            // Picks sword when the target's sword exceeds its shield, so ties go to shield. If the
            // chosen option is null, the base choice decides.
            if (meta.sword > meta.shield) {
                if (sword != null) return sword;
            } else {
                if (shield != null) return shield;
            }
        }
        return base.pickResult(sword, shield, other);
    }
}
