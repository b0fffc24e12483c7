/*
 * Chooses what the Dandelion character does on its own. Overrides rank actions and pick quests,
 * enemies, investigation decks, fate cards and XP card uses. getNextActionCommand returns a
 * deferred command that reads the possible actions when it runs. It first adjusts the minimum
 * charge thresholds at a new turn, then runs a bribe phase that spends gold to charge Friend XP
 * cards. After that it walks a fixed order of action checks. The thresholds currentMinAttackCharge
 * and currentMinDefenseCharge are shared by getNextActionCommand, shouldBribe and BribePhase. The
 * card checks themselves come from InvenotoryCards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DandelionAI : CharacterAI
{
    protected override Character getCharacter()
    {
        return GetComponent<Dandelion>();
    }

    /// <summary>
    /// Fixed priorities per tag, with Investigation 1 and untagged actions 0. Development gets -1
    /// if the XP deck is empty, in rush mode, or if the last battle was won and Friend XP already
    /// holds both attack and defence cards. Move and FastMove rise from 4 and 3 to 8 and 7 while
    /// shouldRunAway(-1) holds. Special rises from 2 to 6 when the character is out of gold and
    /// should bribe outside rush mode, or when a gold-type goal is still not matched by resources.
    /// </summary>
    protected override int getActionPrioryty(UIAction action)
    {
        switch (action.actionTag)
        {
            case UIAction.ActionTag.Development:
                if (character.XPDeck.GetCount() == 0 || (!character.lastBattleLost && InvenotoryCards.hasBattleXP(Card.Type.Friend, character)) || isRushMode)
                    return -1;
                return 5;
            case UIAction.ActionTag.Move:
                if (shouldRunAway(-1))
                    return 8;
                return 4;
            case UIAction.ActionTag.FastMove:
                if (shouldRunAway(-1))
                    return 7;
                return 3;
            case UIAction.ActionTag.Special:
                if ((character.gold == 0 && shouldBribe() && !isRushMode) ||
                    goalDispatcher.isGoalMatching(goal => goal.isGoldType && !goal.matchResources))
                    return 6;
                return 2;
            case UIAction.ActionTag.Investigation:
                return 1;
        }
        return 0;
    }

    protected override Card pickQuest(List<Card> cards)
    {
        // Ordering by a bool descending puts true first, so gold quests come before purple, then
        // blue-purple, then purple-red, and ties go to the higher victoryPoints. The list must not
        // be empty, because quests[0] throws on an empty list.
        List<Card> quests = cards.OrderByDescending(card => card.aiMeta.isGold)
                                 .ThenByDescending(card => card.aiMeta.isPurple)
                                 .ThenByDescending(card => card.aiMeta.isBluePurple)
                                 .ThenByDescending(card => card.aiMeta.isPurpleRed)
                                 .ThenByDescending(card => (card as Quest).victoryPoints)
                                 .ToList();
        return quests[0];
    }

    protected override Card pickEnemy(List<Card> cards)
    {
        // Highest card type value first; among equal types the lowest shield wins.
        var enemies = cards.OrderByDescending(card => card.type)
                                  .ThenBy(card => card.aiMeta.shield)
                                  .ToList();
        return enemies[0];
    }

    public override Command pickInvestigationDeck(Command magic, Command diplomacy, Command combat)
    {
        // The first check returns diplomacy at once. In rush mode a goal only counts when its
        // priority is QUEST.
        var investigationDecksCommands = new List<Command>();
        bool isRush = isRushMode;

        if (diplomacy != null && goalDispatcher.isGoalMatching(goal => !goal.matchResources && goal.isDiplomacy && (!isRush || goal.priority == Goal.Priority.QUEST)))
            return diplomacy;

        if (magic != null && goalDispatcher.isGoalMatching(goal => !goal.matchResources && goal.isMagic && (!isRush || goal.priority == Goal.Priority.QUEST)))
            investigationDecksCommands.Add(magic);
        if (combat != null && goalDispatcher.isGoalMatching(goal => !goal.matchResources && goal.isCombat && (!isRush || goal.priority == Goal.Priority.QUEST)))
            investigationDecksCommands.Add(combat);

        // With no matching magic or combat goal, diplomacy is still preferred if offered, and the
        // base choice is used only when it is absent.
        if (investigationDecksCommands.Count == 0 && diplomacy != null)
            return diplomacy;
        if (investigationDecksCommands.Count == 0)
            return base.pickInvestigationDeck(magic, diplomacy, combat);
        // Random.Range with int arguments excludes the max, so each collected candidate is equally
        // likely, one in two when both match.
        return investigationDecksCommands[Random.Range(0, investigationDecksCommands.Count)];
    }

    /// <summary>
    /// Fate is always preferred over an enemy; the result is null only when neither is offered.
    /// </summary>
    public override Command selectFateOrEnemy(Command fate, Command enemy)
    {
        if (fate != null)
            return fate;
        if (enemy != null)
            return enemy;
        return null;
    }

    protected override int runAwayRegionLvl
    {
        get
        {
            return 10000;
        }
    }

    /// <summary>
    /// Starting attack threshold, restored at each new turn unless the character keeps running away
    /// after a lost battle.
    /// </summary>
    protected override int initMinAttackCharge
    {
        get
        {
            return 2;
        }
    }
    protected override int initMinDefenseCharge
    {
        get
        {
            return 2;
        }
    }

    public override Command getNextActionCommand()
    {
        // Returning null stops producing decisions once the game is quitting or the quest goal is
        // complete.
        if (GameStateController.Get.quitGame)
            return null;
        if (character.questGoalComplete)
            return null;

        // Built as a delegate, so the decision reads actions, wounds and gold when the command
        // executes, not when it is created.
        return new CommandDelegateCommand(
            commandIn =>
            {
                CharacterActions characterActions = character.characterActions;
                PossibleActions actions = GetPossibleActions();
                bool runAway = shouldRunAway();
                // When true, the heal, development, special and investigation branches below are
                // skipped, so the turn falls through to fast move or move.
                bool notHealOnCurrentResionGoal = !characterActions.isMoveUsed() && isRechableCurrentGoalLocation(goalDispatcher.main);

                if (isNewTurn())
                {
                    // Each new turn spent fleeing after a lost battle, while even the safest
                    // reachable region still calls for running, raises both thresholds by one. For
                    // example, two such turns in a row take them from 2 to 4. Any other new turn
                    // resets them to 2.
                    if (runAway && character.lastBattleLost && shouldRunAway(getSafestRechableRegionLvl()))
                    {
                        currentMinDefenseCharge++;
                        currentMinAttackCharge++;
                    }
                    else
                    {
                        currentMinDefenseCharge = initMinDefenseCharge;
                        currentMinAttackCharge = initMinAttackCharge;
                    }
                }

                // Gold spending comes before any action. If it yields a command, that command is
                // this step's whole result, and BribePhase(true) queues a fresh decision after it.
                Command bribeCommand = BribePhase(true);
                if (bribeCommand != null)
                    return bribeCommand;

                goalDispatcher.UpdateCurrentGoal(false);

                // Heals only for more than one regular wound or at least one severe wound.
                if (actions.actionHeal && !notHealOnCurrentResionGoal)
                    if (characterActions.getRegularWoundNumber(true) > 1 || characterActions.getSevereWoundNumber(true) > 0)
                        return executeAction(HandController.Get.healActionSwitch);

                bool isRush = isRushMode;
                // True while running away when either no move is available or the current region's
                // rank is not above the safest reachable level.
                bool moveToSaveRegion = runAway && (!actions.actionMove || !(RegionThreat.getRank(character) > getSafestRechableRegionLvl()));
                // Outside rush mode, develops after a lost battle or while Friend XP lacks an
                // attack or a defence card. In rush mode it develops only after a lost battle
                // without battle XP and with moveToSaveRegion set.
                if ((actions.actionDevelopment && !notHealOnCurrentResionGoal &&
                    (!isRush && (character.lastBattleLost || !InvenotoryCards.hasBattleXP(Card.Type.Friend, character))))
                    || (actions.actionDevelopment && isRush && character.lastBattleLost && !InvenotoryCards.hasBattleXP(Card.Type.Friend, character) && moveToSaveRegion != false))
                        return executeAction(HandController.Get.developmentActionSwitch);

                bool hasGoldGoal = goalDispatcher.isGoalMatching(goal => goal.isGold && !goal.matchResources);
                // Precedence makes the inner test (out of gold and should bribe) or a gold goal.
                // The follow-up BribePhase(false) spends any gold gained without queuing another
                // decision, since the action itself continues the chain.
                if ((actions.actionSpecial && !notHealOnCurrentResionGoal &&
                    ((!isRush && ((character.gold == 0 && shouldBribe() || hasGoldGoal) && (!runAway || moveToSaveRegion))) ||
                    (!actions.actionMove && character.gold < 6)))
                    || (actions.actionSpecial && isRush && moveToSaveRegion != false))
                    return executeAction(HandController.Get.specialActionSwitch, new CommandDelegateCommand(cmd => BribePhase(false)));

                // Investigates only with more than 5 gold, a non-gold goal still unmatched, and no
                // need to run away.
                if (actions.actionInvestigation && !notHealOnCurrentResionGoal && character.gold > 5)
                {
                    bool hasNotGolGoal = goalDispatcher.isGoalMatching(goal => !goal.isGoldType && !goal.matchResources);
                    if (hasNotGolGoal && !runAway)
                        return executeAction(HandController.Get.investigationActionSwitch);
                }

                if (actions.actionFastMove && ShouldUseFastMove(runAway))
                    return executeAction(HandController.Get.fastMoveActionSwitch);
                if (actions.actionMove)
                    return executeAction(HandController.Get.moveActionSwitch);

                // Fallback order once moving is impossible: special when broke, then
                // investigation, heal, development.
                if (actions.actionSpecial && character.gold == 0)
                    return executeAction(HandController.Get.specialActionSwitch, new CommandDelegateCommand(cmd => BribePhase(false)));
                if (actions.actionInvestigation)
                    return executeAction(HandController.Get.investigationActionSwitch);
                if (actions.actionHeal)
                    return executeAction(HandController.Get.healActionSwitch);
                if (actions.actionDevelopment)
                    return executeAction(HandController.Get.developmentActionSwitch);

                // When no action is possible, the turn is ended explicitly and null stops the
                // chain.
                Debug.LogError("Dandelion AI doesn't know what to do !!!  " + actions + "\n" + goalDispatcher.current);
                CommandDispatcher.Get.SubmitCommand(new EndTurnCommand());
                return null;
            });
    }

    /// <summary>
    /// Returns false when a gold-type goal is unmatched and the last battle was won. Otherwise it
    /// returns true when fewer than minChargedCards Friend XP cards are charged, or when no sword
    /// card or no shield card reaches its current threshold.
    /// </summary>
    bool shouldBribe(int minChargedCards = 3)
    {
        if (goalDispatcher.isGoalMatching(goal => goal.isGoldType && !goal.matchResources) && !character.lastBattleLost)
            return false;
        return InvenotoryCards.countXPCharged(Card.Type.Friend, character) < minChargedCards ||
               !InvenotoryCards.hasXPDefenceCharged(Card.Type.Friend, character, currentMinDefenseCharge) ||
               !InvenotoryCards.hasXPAttackCharged(Card.Type.Friend, character, currentMinAttackCharge);
    }

    /// <summary>
    /// The local gold counter tracks spending while cards are charged in chargePriority order. If
    /// the character holds 3 gold and two charges are made, the counter ends at 1 and the returned
    /// ResourceCommand carries -2. The outer check guarantees the counter starts at 1 or more.
    /// </summary>
    Command BribePhase(bool doGetNextAction = false)
    {
        if (character.gold > 0 && InvenotoryCards.anyXP(Card.Type.Friend, character) && shouldBribe())
        {
            int gold = character.gold;
            bool dontChargeForGoal = goalDispatcher.isGoalMatching(goal => goal.isGoldType && !goal.matchResources);
            List<Card> cards2Charge = InvenotoryCards.getXPNeedToCharge(Card.Type.Friend, character, currentMinAttackCharge, currentMinDefenseCharge);
            foreach (Card card in cards2Charge)
            {
                while (true)
                {
                    card.Charge(false, true, false);
                    // A card stops being charged when the gold runs out, when every stat it has
                    // (shield, sword) meets its threshold, or after a single charge while a gold
                    // goal is pending. A card with neither stat therefore gets exactly one charge.
                    if ((--gold <= 0) || ((card.aiMeta.shield <= 0 || card.ChargeValue >= currentMinDefenseCharge) && (card.aiMeta.sword <= 0 || card.ChargeValue >= currentMinAttackCharge)) || dontChargeForGoal)
                        break;
                }
                // A pending gold goal limits the whole phase to one charge on the first card.
                if (gold == 0 || dontChargeForGoal)
                    break;
            }
            int needGetGoldCount = gold - character.gold;
            if (needGetGoldCount < 0)
            {
                Command nextAfterGold = null;
                // The decision resubmitted here runs after the gold is deducted, so the turn
                // continues from the updated state.
                if (doGetNextAction)
                    nextAfterGold = new DelegateCommand(() => CommandDispatcher.Get.SubmitCommand(getNextActionCommand()));
                return new ResourceCommand(new GoldResource(needGetGoldCount), nextAfterGold);
            }
                
        }
        return null;
    }

    protected override bool shouldUseTrigeredCard(Card card)
    {
        // Declines cards with a negative gold value while any gold-type goal exists, and diplomacy
        // evidence or lead cards when no diplomacy goal exists.
        if (card.aiMeta.gold < 0)
            if (goalDispatcher.isGoalMatching(goal => goal.isGoldType))
                return false;
        if (card.aiMeta.evidenceDiplomacy > 0 || card.aiMeta.leadDiplomacy > 0)
            if (!goalDispatcher.isGoalMatching(goal => goal.isDiplomacy))
                return false;
        // This card is used only if another character in the same region has not completed its
        // support quest.
        if (card.id == "XPDC_6")
            if (!GameStateController.Get.GetOtherCharacters(GameStateController.CharacterFilter.IN_REGION).FindAll(ch=>!ch.isSupportQuestCompleted).Any())
                return false;
        return base.shouldUseTrigeredCard(card);
    }
    protected override Command makeDecisionXP(Card card, Command submit, Command cancel)
    {
        // Two card ids are always accepted; a third is accepted only with an unmatched magic goal.
        // Every other card is cancelled.
        if (card.id == "XPDC_2")
            return submit;
        if (card.id == "XPDC_5")
            return submit;
        if (card.id == "XPDC_8")
        {
            if (goalDispatcher.isGoalMatching(goal => !goal.matchResources && goal.isMagic))
                return submit;
        }
        
        return cancel;
    }
}
