/*
 * Decision logic for the Yarpen character, built on CharacterAI hooks. getNextActionCommand
 * returns a deferred command that, when run, tries actions in a fixed order: heal, development,
 * team special, fast move, move, then investigation, special, heal and development as fallbacks,
 * and ends the turn itself if none applies. shouldUseTeam both returns its decision and stores
 * flags that getOrderedTeamUseSelection reads later, so it has to run before that ordering. The
 * other overrides score actions, choose decks, quests and enemies, and accept or cancel XP cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = System.Object;

public class YarpenAI : CharacterAI
{
    /// <summary>
    /// Written together on every shouldUseTeam call and read when ordering team cards.
    /// </summary>
    bool teamCharge;
    bool teamTradeResources;
    bool teamGold;
    bool teamObstacles;

    protected override Character getCharacter()
    {
        return GetComponent<Yarpen>();
    }

    /// <summary>
    /// Scores each action tag from -1 to 9; when running away, Move (9) and FastMove (8) outrank
    /// every other tag.
    /// </summary>
    protected override int getActionPrioryty(UIAction action)
    {
        switch (action.actionTag)
        {
            case UIAction.ActionTag.Development:
                // && binds tighter than ||, so this means: the XP deck is empty, or (the last
                // battle was won and battle XP is held), or rush mode is on.
                if (character.XPDeck.GetCount() == 0 || (!character.lastBattleLost && InvenotoryCards.hasBattleXP(Card.Type.XPYarpen, character) || isRushMode))
                {
                    return 2;
                }
                return 5;
            case UIAction.ActionTag.Move:
                if (shouldRunAway())
                {
                    return 9;
                }
                return 4;
            case UIAction.ActionTag.FastMove:
                if (shouldRunAway())
                {
                    return 8;
                }
                return 3;
            case UIAction.ActionTag.Special:
                if (shouldUseTeam() && !isRushMode)
                {
                    return 7;
                }
                // Special is ranked -1 unless team use is warranted and rush mode is off.
                return -1;
            case UIAction.ActionTag.Investigation:
                // Investigation scores 6 while some goal is neither gold-type nor about matching
                // resources.
                if (goalDispatcher.isGoalMatching(goal => !goal.isGoldType && !goal.matchResources))
                {
                    return 6;
                }
                return 1;
            default:
                return 0;
        }
    }

    public override Command pickQuestDeck(Command magic, Command diplomacy, Command combat)
    {
        // Diplomacy is preferred while Geralt is not disabled, then combat, then the base choice.
        if (diplomacy != null && !GameStateController.Get.GetCharacterByType(Character.Type.GERALT).isDisabledMode())
        {
            return diplomacy;
        }
        if (combat != null)
        {
            return combat;
        }
        return base.pickQuestDeck(magic, diplomacy, combat);
    }

    override protected Card pickQuest(List<Card> cards)
    {
        // Ordering by a bool puts false first, so non-gold quests lead, then the highest victory
        // points. Assumes cards is non-empty and holds Quest instances.
        List<Card> l = cards.OrderBy(card => card.aiMeta.isGold).ThenByDescending(card => ((Quest) card).victoryPoints).ToList();
        return l[0];
    }

    override protected Card pickEnemy(List<Card> cards)
    {
        // Highest AI victory points first; ties are broken by ascending card type.
        return cards.OrderByDescending(card => card.aiMeta.victoryPoints).ThenBy(card => card.type).ToList()[0];
    }

    protected override bool isRushQuests
    {
        get { return true; }
    }

    protected override int runAwayRegionLvl
    {
        get
        {
            if (GameStateController.Get.questGoal == 1)
            {
                return 10000;
            }
            else
            {
                return 1000000;
            }
        }
    }

    protected override int initMinAttackCharge
    {
        get { return 2; }
    }

    protected override int initMinDefenseCharge
    {
        get { return 1; }
    }

    public override Command selectFateOrEnemy(Command fate, Command enemy)
    {
        // Enemy is preferred over fate; returns null when both are null.
        if (enemy != null) {
            return enemy;
        } else if (fate != null) {
            return fate;
        } else {
            return null;
        }
    }

    public override Command pickInvestigationDeck(Command magic, Command diplomacy, Command combat)
    {
        var selection = new List<Command>();
        bool isRush = isRushMode;
        // Collects each offered deck that matches a goal not about resources; in rush mode only
        // QUEST-priority goals count. One of the collected decks is picked uniformly at random.
        if(magic != null && goalDispatcher.isGoalMatching(goal => !goal.matchResources && goal.isMagic && (!isRush || (goal.priority == Goal.Priority.QUEST))))
        {
            selection.Add(magic);
        }
        if (diplomacy != null && goalDispatcher.isGoalMatching(goal => !goal.matchResources && goal.isDiplomacy && (!isRush || (goal.priority == Goal.Priority.QUEST))))
        {
            selection.Add(diplomacy);
        }
        if (combat != null && goalDispatcher.isGoalMatching(goal => !goal.matchResources && goal.isCombat && (!isRush || (goal.priority == Goal.Priority.QUEST))))
        {
            selection.Add(combat);
        }
        if (selection.Count == 0)
        {
            return base.pickInvestigationDeck(magic, diplomacy, combat);
        }
        else
        {
            return selection[UnityEngine.Random.Range(0, selection.Count)];
        }
    }

    public override Command getNextActionCommand()
    {
        // No command is produced once the game is quitting or the quest goal is complete.
        if (GameStateController.Get.quitGame) return null;
        if (character.questGoalComplete)
        {
            return null;
        }
        // The checks run inside the command, so they read state at execution time rather than now.
        return new CommandDelegateCommand(commandIn =>
        {
            var characterActions = character.characterActions;
            PossibleActions possibleActions = GetPossibleActions();
            bool runAway = shouldRunAway();
            // True only while the move is still unused and the main goal's location can be
            // reached.
            bool atCurrentGoalLocation = !characterActions.isMoveUsed() && isRechableCurrentGoalLocation(goalDispatcher.main);
            if (isNewTurn())
            {
                // After a lost battle, if running away is still indicated even for the safest
                // reachable region, both minimum charge thresholds rise by one each new turn and
                // keep rising. Otherwise they reset to 1 defence and 2 attack. shouldCharge reads
                // these thresholds.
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
            
            goalDispatcher.UpdateCurrentGoal();
            // |||||||||||||||||||||||| HEAL LOGIC |||||||||||||||||||||||||||||

            if (possibleActions.actionHeal && !atCurrentGoalLocation)
            {
                // Heals on two or more regular wounds or any severe wound; e.g. one regular wound
                // alone does not trigger it.
                if (characterActions.getRegularWoundNumber() > 1 || characterActions.getSevereWoundNumber() > 0)
                {
                    return executeAction(HandController.Get.healActionSwitch);
                }
            }

            // |||||||||||||||||||||||| DEVELOPMENT LOGIC |||||||||||||||||||||||||||||

            var rushMode = isRushMode;
            // True when running away and either moving is unavailable or the character's threat
            // rank is not above the safest reachable level.
            bool runAwayMove = runAway && (!possibleActions.actionMove || !(RegionThreat.getRank(character) > getSafestRechableRegionLvl()));
            // Two cases. Outside rush mode: not at the goal, not running away, and either the last
            // battle was lost or no battle XP is held. In rush mode: the last battle was lost, no
            // battle XP is held, and runAwayMove is true.
            if (possibleActions.actionDevelopment && !atCurrentGoalLocation && !rushMode
                && ((character.lastBattleLost || !InvenotoryCards.hasBattleXP(Card.Type.XPYarpen, character)) && !runAway)
                || possibleActions.actionDevelopment && rushMode && character.lastBattleLost && !InvenotoryCards.hasBattleXP(Card.Type.XPYarpen, character) && runAwayMove != false)
            {
                return executeAction(HandController.Get.developmentActionSwitch);
            }

            // |||||||||||||||||||||||| TEAM LOGIC |||||||||||||||||||||||||||||

            if (possibleActions.actionSpecial && !atCurrentGoalLocation)
            {
                if (shouldUseTeam())
                {
                    // Outside rush mode the team is used unless the character is running away with
                    // a move available; in rush mode it is used only when runAwayMove is true.
                    if(!rushMode && (!runAway || !possibleActions.actionMove))
                    {
                        return executeAction(HandController.Get.specialActionSwitch);
                    }
                    else if(rushMode)
                    {
                        if(runAwayMove != false)
                        {
                            return executeAction(HandController.Get.specialActionSwitch);
                        }
                    }
                }
            }

            // DEFAULT TO FAST TRAVEL
            if (possibleActions.actionFastMove && ShouldUseFastMove(runAway))
            {
                return executeAction(HandController.Get.fastMoveActionSwitch);
            }
            if (possibleActions.actionMove)
            {
                return executeAction(HandController.Get.moveActionSwitch);
            }


            // Fallbacks run in a fixed order without regard to goal location.
            if (possibleActions.actionInvestigation)
            {
                return executeAction(HandController.Get.investigationActionSwitch);
            }

            if (possibleActions.actionSpecial)
            {
                return executeAction(HandController.Get.specialActionSwitch);
            }
            if (possibleActions.actionHeal)
            {
                return executeAction(HandController.Get.healActionSwitch);
            }
            if(possibleActions.actionDevelopment)
            {
                return executeAction(HandController.Get.developmentActionSwitch);
            }
            Debug.LogError("Yarpen AI doesn't know what to do !!!  " + possibleActions + "\n" + goalDispatcher.current);
            // Ends the turn itself and returns null, so the caller receives no action.
            CommandDispatcher.Get.SubmitCommand(new EndTurnCommand());
            return null;
        });
    }

    bool shouldCharge(int minChargedCards = 3)
    {
        int allCardsCount = InvenotoryCards.countXP(Card.Type.XPYarpen, character);
        int chargedCardsCount = InvenotoryCards.countXPCharged(Card.Type.XPYarpen, character);
        // True unless all three conditions hold: every XP card is charged or at least
        // minChargedCards are; defence cards are absent or charged to currentMinDefenseCharge;
        // attack cards are absent or charged to currentMinAttackCharge. Example: 5 cards with 2
        // charged and a minimum of 3 fails the first condition, so this returns true.
        return !((allCardsCount == chargedCardsCount || chargedCardsCount >= minChargedCards)
            && (!InvenotoryCards.anyXPDefence(Card.Type.XPYarpen, character) || InvenotoryCards.hasXPDefenceCharged(Card.Type.XPYarpen, character, currentMinDefenseCharge))
            && (!InvenotoryCards.anyXPAttack(Card.Type.XPYarpen, character) || InvenotoryCards.hasXPAttackCharged(Card.Type.XPYarpen, character, currentMinAttackCharge)));
    }

    bool shouldUseTeam(int minChargedCards = 3)
    {
        // All four flags are overwritten on each call, but only charge and gold decide the result.
        teamCharge = shouldCharge(minChargedCards);
        teamGold = needGold();
        teamTradeResources = shouldTradeResources();
        teamObstacles = areObsticlesInRegion();
        return teamCharge || teamGold;
    }

    protected override List<Card> getOrderedTeamUseSelection(List<Card> cards)
    {
        if (teamTradeResources && !teamCharge)
        {
            // OrderByDescending on a bool puts the matching id first, and the stable sort keeps
            // input order among ties. The second key's id is chosen by teamGold.
            return cards.OrderByDescending(card => card.id == "XPYTC_1").ThenByDescending(card => card.id == (teamGold ? "XPYTC_2" : "XPYTC_4")).ToList();
        }
        if (teamGold && !teamCharge)
        {
            return cards.OrderByDescending(card => card.id == "XPYTC_2").ThenByDescending(card => card.id == "XPYTC_4").ToList();
        }
        return cards.OrderByDescending(card => card.id == "XPYTC_3").ThenByDescending(card => card.id == (teamTradeResources ? "XPYTC_1" : (teamGold ? "XPYTC_2" : "XPYTC_4"))).ToList();
    }

    protected override bool shouldUseTrigeredCard(Card card)
    {
        // This card is never used when triggered; all other cards follow the base rule.
        if (card.id == "XPYC_14")
        {
            return false;
        }
        return base.shouldUseTrigeredCard(card);
    }

    protected override Command makeDecisionXP(Card card, Command submit, Command cancel)
    {

        // These three ids are always submitted. The next two are submitted only when selectSword
        // is set, and the last only when the target card has no severe wound; everything else is
        // cancelled.
        if (card.id == "XPYC_11" || card.id == "XPYC_12" || card.id == "XPYC_13")
        {
            return submit;
        }
        if (card.id == "XPDC_4" || card.id == "XPDC_7")
        {
            if (selectSword)
            {
                return submit;
            }
        }
        if (card.id == "XPDC_3" && RollDiceController.Get.targetCard.GetModel().aiMeta.severeWound == 0)
        {
            return submit;
        }
        return cancel;
    }
}
