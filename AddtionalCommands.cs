/*
 * Implements game-effect commands as links in a chain: each execute changes shared singleton state
 * (GameStateController, HandController, HUDController and others) and returns the command to run
 * next. Many execute methods add steps by repeatedly wrapping next, so the step wrapped last runs
 * first. For example, CompleteSideQuestCommand runs its notification first, then the activity log,
 * victory points, flag set, trigger dispatch and flag clear. The static create factories read an
 * optional "params" Hashtable and chain the new command to success; none of them uses fail.
 * DispatchTriggersCommand either runs triggered card commands inline or submits them to
 * CommandDispatcher as a separate chain.
 */
using UnityEngine;

using System;
using System.Collections;

/// <summary>
/// Grants extra actions for the current turn and can also make already used actions available
/// again.
/// </summary>
class AddtionalActionCommand : Command
{
    /// <summary>
    /// Added to actionsInThisTurn as soon as execute runs; create defaults it to 1.
    /// </summary>
    int amount;
    /// <summary>
    /// When true, the character's use flags and the hand's actions are reset before the HUD
    /// redraws.
    /// </summary>
    bool resetUsed;

    public AddtionalActionCommand(int amount, bool resetUsed, Command next)
    {
        this.next = next;

        this.amount = amount;
        this.resetUsed = resetUsed;
    }

    public override Command execute()
    {
        GameStateController.Get.actionsInThisTurn += this.amount;
        if (resetUsed == true)
        {
            // Use flags are cleared on the character first, then the hand's actions are reset,
            // then all of them are disabled, in that order.
            GameStateController.Get.currentCharacter.characterActions.resetUseFlag();
            HandController.Get.ResetActions();
            HandController.Get.disableAllActions();
        }
        // The redraw comes after the counter and resets change, so the HUD shows the new action
        // count.
        HUDController.Get.renderDefault();

        // Wrapped before the notification, so it runs after it. In interactive mode the order is
        // notification, activity log, original next; otherwise the log runs first.
        next = new DelegateCommand(() => {
                ActivityController.Get.SubmitAndBrodcast("Activity-Add-Action", "ActivityGainedAction", false, amount);
            }, next);

        if (GameStateController.Get.currentCharacter.isInteractiveMode() == true)
        {
            NotificationSystem.Message msg = NotificationSystem.MessageFactory.createMsgAdditionalAction();

            next = new NotificationCommand(msg, next);
        }
        return next;
    }

    /// <summary>
    /// Unboxing casts need the exact stored type: "amount" must be a boxed int and "reset_used" a
    /// boxed bool, or an InvalidCastException is thrown. For example, params {amount: 2} give two
    /// extra actions with no reset.
    /// </summary>
    public static Command create(Hashtable json, Command success, Command fail)
    {
        int amount = 1;
        bool resetUsed = false;

        if (json["params"] != null)
        {
            Hashtable activity_params = (Hashtable)json["params"];
            if (activity_params["amount"] != null)
            {
                amount = (int)(activity_params["amount"]);
            }
            if (activity_params["reset_used"] != null)
            {
                resetUsed = (bool)(activity_params["reset_used"]);
            }
        }
        return new AddtionalActionCommand(amount, resetUsed, success);
    }
}

/// <summary>
/// Marks the current character delayed and takes one action away, at most once while the delayed
/// state lasts.
/// </summary>
class DelayActionCommand : Command
{

    public DelayActionCommand(Command next)
    {
        this.next = next;
    }

    public override Command execute()
    {
        // An already delayed character loses no further action, so repeating the command does
        // nothing.
        if (GameStateController.Get.currentCharacter.isDelayed)
        {
            return next;
        }
        GameStateController.Get.currentCharacter.isDelayed = true;

        // Wrapped before the log step, so Resource triggers come after it; with the default
        // delayed dispatch they are submitted to CommandDispatcher, not run inline.
        next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.Resource, next);

        GameStateController.Get.actionsInThisTurn--;
        HandController.Get.delayedInfo.setDelay(true);
        HUDController.Get.renderDefaultDelayed();
        // Runs first in the returned chain: it logs the delay and, in interactive mode, counts the
        // achievement, then continues to the trigger dispatch.
        next = new DelegateCommand(
            () =>
            {
                ActivityController.Get.SubmitAndBrodcast("Activity-Loose-Action", "ActivityWasDelayed"); 
                if (GameStateController.Get.currentCharacter.isInteractiveMode() == true)
                {
                    AchievementManager.Get.AddValue(AllGamesCounter.Delayed);
                }
            }
            , next);

        return next;
    }

    public static Command create(Hashtable json, Command success, Command fail)
    {
        return new DelayActionCommand(success);
    }
}

/// <summary>
/// Reverses DelayActionCommand: it gives back one action and clears the delayed state on character,
/// hand and HUD.
/// </summary>
class PreventDelayActionCommand : Command
{

    public PreventDelayActionCommand(Command next)
    {
        this.next = next;
    }

    public override Command execute()
    {
        // With no delay to undo, the action count stays as it is, so the extra action can't be
        // granted twice.
        if (GameStateController.Get.currentCharacter.isDelayed == false)
        {
            return next;
        }
        GameStateController.Get.actionsInThisTurn++;
        GameStateController.Get.currentCharacter.isDelayed = false;
        HandController.Get.delayedInfo.setDelay(false);
        HUDController.Get.renderDefault();

        next = new DelegateCommand(
            () =>
            {
                ActivityController.Get.SubmitAndBrodcast("Activity-Add-Action", "ActivityPreventedDelayed");
            }
            , next);

        // Wrapped last, so the interactive notification shows before the activity log step.
        if (GameStateController.Get.currentCharacter.isInteractiveMode() == true)
        {
            NotificationSystem.Message msg = NotificationSystem.MessageFactory.createMsgPreventedDelayAction();

            next = new NotificationCommand(msg, next);
        }
        return next;
    }

    public static Command create(Hashtable json, Command success, Command fail)
    {
        return new PreventDelayActionCommand(success);
    }
}

/// <summary>
/// Applies one Resource, optionally tells remote peers, then queues Resource triggers.
/// </summary>
class ResourceCommand : Command
{
    Resource resource;
    /// <summary>
    /// When false, no ResourceRemoteMessage is sent; the quest-completion commands pass false and
    /// send their own completion message instead.
    /// </summary>
    bool brodcast;

    public ResourceCommand(Resource resource, Command next = null, bool brodcast = true)
    {
        this.resource = resource;
        this.next = next;
        this.brodcast = brodcast;
    }

    public override Command execute()
    {
        resource.applay();

        if (this.brodcast == true)
        {
            RemoteController.Get.BroadcastMessage(new ResourceRemoteMessage(resource));
        }
        // Returns a trigger dispatch in front of next, not next itself, so Resource triggers are
        // submitted before the chain goes on.
        return new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.Resource, next);
    }

    /// <summary>
    /// ResourceSet.create runs inside the callback, so the resources are built from the captured
    /// json when the command executes, not when the factory is called.
    /// </summary>
    public static Command create(Hashtable json, Command success, Command fail)
    {
        return new CommandDelegateCommand(
        (Command command) =>
        {
            return new ResourceCommand(ResourceSet.create((Hashtable)json["params"]), command);
        }, success);
    }
}

class ChargeCommand : Command
{
    bool showFx;
    bool removeCharge;
    int amount;

    public ChargeCommand(int amount = 1, Command next = null, bool removeCharge = false, bool showFx = false)
    {
        this.amount = amount;
        this.next = next;
        this.removeCharge = removeCharge;
        this.showFx = showFx;
    }

    public override Command execute()
    {

        // Overrides the card's chargeAmount only for the Charge call and then restores it. For
        // example, a card with chargeAmount 1 and amount 3 is charged with 3 and keeps 1
        // afterwards.
        Card card = GameStateController.Get.currentlyPlayedTask.CurrentCard();
        int initial = card.chargeAmount;
        card.chargeAmount = amount;
        card.Charge(removeCharge, showFx);
        card.chargeAmount = initial;
        return next;
    }

    /// <summary>
    /// All params are optional; the defaults are amount 1, no charge removal and no effect.
    /// </summary>
    public static Command create(Hashtable json, Command success, Command fail)
    {
        Hashtable con = (Hashtable)json["params"];
        bool showFx = false;
        bool removeCharge = false;
        int amount = 1;

        if (con != null)
        {
            if (con["showFx"] != null)
            {
                showFx = (bool)con["showFx"];
            }
            if (con["amount"] != null)
            {
                amount = (int)con["amount"];
            }
            if (con["removeCharge"] != null)
            {
                removeCharge = (bool)con["removeCharge"];
            }
        }
        return new ChargeCommand(amount, success, removeCharge, showFx);
    }
}

/// <summary>
/// Completes the side quest that is on top of the played-task stack, scores it and fires the
/// SideQuestComplete triggers.
/// </summary>
class CompleteSideQuestCommand : Command
{
    public CompleteSideQuestCommand(Command next = null)
    {
        this.next = next;
    }

    public override Command execute()
    {
        Character character = GameStateController.Get.currentCharacter;
        // The top of currentlyPlayedTask must be a SideQuest; with any other card the cast gives
        // null and the member accesses below throw NullReferenceException.
        SideQuest card = GameStateController.Get.currentlyPlayedTask.Peek() as SideQuest;
        // Unbound from the character's card dispatcher before being marked DONE and inactive.
        character.cardDispatcher.UnBind(card);
        card.state = TaskPanert.State.DONE; 
        card.IsActive = false;
        Quest quest = card.getParentCard() as Quest;
        // The parent quest rebroadcasts its change after the side quest's state is set.
        quest.broadcastChange();

        RemoteController.Get.BroadcastMessage(new CompleteSideQuestRemoteMessage(card));

        DarkTonic.MasterAudio.MasterAudio.PlaySound("SideQuest-Completed");

        // These three steps keep isSideQuestCompleted true only while the SideQuestComplete
        // triggers run inline (delayed false), so the flag is back to false before the chain goes
        // on.
        next = new DelegateCommand(() => { GameStateController.Get.currentCharacter.isSideQuestCompleted = false; }, next);

        next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.SideQuestComplete, next, false);

        next = new DelegateCommand(() => { GameStateController.Get.currentCharacter.isSideQuestCompleted = true; }, next);

        // Runs before the flag is set. Broadcast is off because peers were already told through
        // CompleteSideQuestRemoteMessage.
        next = new ResourceCommand(new VictoryPointsResource(card.victoryPoints), next, false);

        next = new DelegateCommand(
            () =>
            {
                ActivityController.Get.SubmitCard(quest.id, "Activity-Add-Quest", string.Format(DynamicLocalization.Localize("ActivityCompletedSideQuest"), DynamicLocalization.Localize(card.shortBody), DynamicLocalization.Localize(card.shortResource)));
                if (GameStateController.Get.currentCharacter.isInteractiveMode() == true)
                {
                    AchievementManager.Get.AddValue(AllGamesCounter.CompletedSideQuest);
                }
            }
            , next);

        // The notification is the outermost step, so it comes before the log, points, flag and
        // triggers built above.
        NotificationSystem.Message msg = NotificationSystem.MessageFactory.createMsgSideQuestComplet();

        return new NotificationCommand(msg, next);
    }

    public static Command create(Hashtable json, Command success, Command fail)
    {
        return new CompleteSideQuestCommand(success);
    }
}

/// <summary>
/// Completes the support quest on top of the played-task stack and awards points both to the
/// current side and to the owner of the deck the quest belongs to.
/// </summary>
class CompleteSupportQuestCommand : Command
{
    public CompleteSupportQuestCommand(Command next = null)
    {
        this.next = next;
    }

    public override Command execute()
    {
        Character character = GameStateController.Get.currentCharacter;
        // The top of currentlyPlayedTask must be a SupportQuest; otherwise the cast gives null and
        // the next call throws.
        SupportQuest card = GameStateController.Get.currentlyPlayedTask.Peek() as SupportQuest;
        character.UnBindSupport(card);

        card.state = TaskPanert.State.DONE;
        card.IsActive = false;
        Quest quest = card.getParentCard() as Quest;
        quest.broadcastChange();

        RemoteController.Get.BroadcastMessage(new CompleteSupportQuestRemoteMessage(card));

        DarkTonic.MasterAudio.MasterAudio.PlaySound("SupportQuest-Completed");


        // isSupportQuestCompleted is true only while the SupportQuestComplete triggers run inline
        // between these steps.
        next = new DelegateCommand(() => { GameStateController.Get.currentCharacter.isSupportQuestCompleted = false; }, next);

        next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.SupportQuestComplete, next, false);

        next = new DelegateCommand(() => { GameStateController.Get.currentCharacter.isSupportQuestCompleted = true; }, next);

        // Taken from the view of the quest's parent deck; it receives card.victoryPoints.
        Character supportOwner = quest.parentDeck.getView().owner;

        next = new ResourceCommand(new VictoryPointsResource(card.victoryPoints, supportOwner), next, false);
        // Wrapped last, so supporterVictoryPoints (no explicit owner) are applied first, then
        // victoryPoints for supportOwner, then the flag and trigger steps.
        next = new ResourceCommand(new VictoryPointsResource(card.supporterVictoryPoints), next, false);

        next = new DelegateCommand(
            () =>
            {
                ActivityController.Get.SubmitCard(quest.id, "Activity-Add-Quest", string.Format(DynamicLocalization.Localize("ActivityCompletedSupportQuest"), DynamicLocalization.Localize(card.shortBody), DynamicLocalization.Localize(card.shortResource)));
                if (GameStateController.Get.currentCharacter.isInteractiveMode() == true)
                {
                    AchievementManager.Get.AddValue(AllGamesCounter.CompletedSupportQuest);
                }
            }
            , next);


        NotificationSystem.Message msg = NotificationSystem.MessageFactory.createMsgSupportQuestComplet();

        return new NotificationCommand(msg, next);
    }

    public static Command create(Hashtable json, Command success, Command fail)
    {
        return new CompleteSupportQuestCommand(success);
    }
}

/// <summary>
/// Finishes the parent quest of the current task: it awards its points and counters, removes its
/// card and then starts the next quest or ends the game turn.
/// </summary>
class KillQuestCommand : Command
{

    public KillQuestCommand(Command next)
    {
        this.next = next;
    }

    public override Command execute()
    {


        Character ch = GameStateController.Get.currentCharacter;

        // The quest is the parent card of the task on top of the played-task stack.
        Quest quest = GameStateController.Get.currentlyPlayedTask.Peek().getParentCard() as Quest;
        quest.IsActive = false;

        // The four resources go into one set so that a single ResourceCommand applies and
        // broadcasts them together: current points, one completed quest, and two zero-amount
        // battle resources for the character.
        ResourceSet vpcontainer = new ResourceSet();

        vpcontainer.Add(new VictoryPointsResource(quest.currentVictoryPoints));
        vpcontainer.Add(new CompletedQuestsResource(1));
        vpcontainer.Add(new BattleWonResource(0, ch, true));
        vpcontainer.Add(new BattleEngadedResource(0, ch, true));

        // Destroyed before the chain runs; the lambdas below still read quest.id and
        // quest.description.title from the captured reference.
        quest.Destroy();

        // Runs after KillCardCommand. If the character's quest goal is complete, a notification
        // followed by EndTurnCommand is submitted; otherwise QuestDraw triggers run inline and
        // then DrawQuestCommand. Either chain is submitted to CommandDispatcher, not returned.
        next = new DelegateCommand(() =>
            {

                Command c;
                if (ch.questGoalComplete)
                {
                    c = new NotificationCommand(NotificationSystem.MessageFactory.createMsgGameGoleAchived(), new EndTurnCommand());
                }
                else
                {
                    c = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.QuestDraw, new DrawQuestCommand(), false);
                }

                CommandDispatcher.Get.SubmitCommand(c);
            }, next);

        // Removes the card from the deck that matches the quest's type.
        next = new KillCardCommand(GameStateController.Get.GetDeck(quest.type), next);

        next = new DelegateCommand(
            () =>
            {
                ActivityController.Get.SubmitCardAndBrodcast(quest.id, "Activity-Add-Quest", "ActivityCompletedQuest", true, quest.description.title);
                if (GameStateController.Get.currentCharacter.isInteractiveMode() == true)
                {
                    AchievementManager.Get.AddValue(AllGamesCounter.CompletedQuest);
                }
            }
            , next);
        // Outermost step: the resource set is applied and broadcast first, then logging, card
        // removal and the follow-up.
        next = new ResourceCommand(vpcontainer, next);
        return next;
    }

    public static Command create(Hashtable json, Command success, Command fail)
    {
        return new KillQuestCommand(success);
    }
}

/// <summary>
/// Marks the parent card of the current task DONE and tells remote peers; the chain goes on
/// unchanged.
/// </summary>
class CompleteTaskCommand : Command
{

    public CompleteTaskCommand(Command next)
    {
        this.next = next;
    }

    public override Command execute()
    {

        Card card = GameStateController.Get.currentlyPlayedTask.Peek().getParentCard();

        card.state = TaskPanert.State.DONE;
		
		RemoteController.Get.BroadcastMessage(new CompleteTaskRemoteMessage(card));
		
        return next;
    }

    public static Command create(Hashtable json, Command success, Command fail)
    {
        return new CompleteTaskCommand(success);
    }
}

/// <summary>
/// Finishes the main quest: it settles the state of each side quest, then runs the quest's own task
/// between the BeforeQuestComplete and QuestComplete trigger phases.
/// </summary>
class CompleteQuestCommand : Command
{

    public CompleteQuestCommand(Command next)
    {
        this.next = next;
    }

    public override Command execute()
    {
        Quest quest = GameStateController.Get.currentlyPlayedTask.Peek().getParentCard() as Quest;

        // IDLE side quests fail. For INPROGRESS ones, those with no use limit or with all uses
        // spent are DONE. For example, maxUseCount 3 and useCount 1 gives FAILED; maxUseCount 0 or
        // maxUseCount 2 with useCount 2 gives DONE. Other states are left as they are.
        foreach (SideQuest card in quest.sideQuests)
        {
            if (card.state == TaskPanert.State.IDLE)
            {
                card.state = TaskPanert.State.FAILED;
            }
            else if (card.state == TaskPanert.State.INPROGRESS)
            {
                //an in-progress side quest with a use limit that still has uses left is failed
                if (card.maxUseCount > 0 && card.maxUseCount > card.useCount)
                {
                    card.state = TaskPanert.State.FAILED;

                }
                else
                {
                    card.state = TaskPanert.State.DONE;
                }
            }
        }

        quest.IsCompleted = true;
        quest.broadcastChange();
        DarkTonic.MasterAudio.MasterAudio.PlaySound("Quest-Completed");
        
        // Built from the end: notification, before-flag on, BeforeQuestComplete triggers inline,
        // before-flag off, ExecuteTaskCommand for the quest, main flag on, QuestComplete triggers
        // inline, main flag off, then the original next.
        next = new DelegateCommand(() => { GameStateController.Get.currentCharacter.isMainQuestCompleted = false; }, next);

        next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.QuestComplete, next, false);

        next = new DelegateCommand(() => { GameStateController.Get.currentCharacter.isMainQuestCompleted = true; }, next);

        next = new ExecuteTaskCommand(quest, next, false);

        next = new DelegateCommand(() => { GameStateController.Get.currentCharacter.isBeforeMainQuestCompleted = false; }, next);

        next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.BeforeQuestComplete, next, false);

        next = new DelegateCommand(() => { GameStateController.Get.currentCharacter.isBeforeMainQuestCompleted = true; }, next);

        NotificationSystem.Message msg = NotificationSystem.MessageFactory.createMsgMainQuestComplet();

        return new NotificationCommand(msg, next);
    }

    public static Command create(Hashtable json, Command success, Command fail)
    {
        return new CompleteQuestCommand(success);
    }
}

/// <summary>
/// Copies the recognized keys from params onto a named character. Boolean keys overwrite the
/// current value and integer keys add to it.
/// </summary>
class SetCharacterPropertyCommand : Command
{
    /// <summary>
    /// The whole params table, including its "character" key; keys that are not checked below are
    /// ignored.
    /// </summary>
    Hashtable properties;
    string characterName;

    public SetCharacterPropertyCommand(string characterName, Hashtable properties, Command next)
    {
        this.characterName = characterName;
        this.properties = properties;
        this.next = next;
    }

    public override Command execute()
    {

        // characterName is null when params had no "character" entry.
        Character target = GameStateController.Get.GetCharacter(characterName);
        if (properties["SupportMatchByRegion"] != null)
        {
            target.isSupportMatchByRegion = (bool)properties["SupportMatchByRegion"];
        }

        if (properties["drawAdditionalQuest"] != null)
        {
            // Adds to the current value, so applying drawAdditionalQuest 1 twice raises it by 2.
            target.drawAdditionalQuest += (int)properties["drawAdditionalQuest"];
        }

        if (properties["drawAdditionalInvestigation"] != null)
        {
            target.drawAdditionalInvestigation += (int)properties["drawAdditionalInvestigation"];
        }

        if (properties["additionalCharge"] != null)
        {
            target.additionalCharge += (int)properties["additionalCharge"];
        }

        if (properties["ignoreBeforeRoll"] != null)
        {
            target.ignoreBeforeRoll = (bool)properties["ignoreBeforeRoll"];
        }

        if (properties["resolveAllDrawn"] != null)
        {
            target.resolveAllDrawn = (bool)properties["resolveAllDrawn"];
        }

        if (properties["discardAllSetbaks"] != null)
        {
            target.discardAllSetbaks = (bool)properties["discardAllSetbaks"];
        }

        if (properties["drawInvestigationForEachDiscardedSetback"] != null)
        {
            target.drawInvestigationForEachDiscardedSetback = (bool)properties["drawInvestigationForEachDiscardedSetback"];
        }

        if (properties["monitorSetbaks"] != null)
        {
            target.monitorSetbaks = (bool)properties["monitorSetbaks"];
        }

        if (properties["BreakSpecialAction"] != null)
        {
            target.isBreakSpecialAction = (bool)properties["BreakSpecialAction"];
        }

		if (properties["BreakRestAction"] != null)		
		{			
			target.isBreakRestAction = (bool)properties["BreakRestAction"];		
		}
		
		// After the changes, Resource triggers are submitted with the default delayed dispatch,
		// then the chain continues.
		return new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.Resource, next);
    }

    public static Command create(Hashtable json, Command success, Command fail)
    {
        // Here params must be present: indexing a missing table throws NullReferenceException.
        Hashtable conditions = (Hashtable)json["params"];

        string cahracter = null;
        if (conditions["character"] != null)
        {
            cahracter = (string)conditions["character"];
        }

        return new SetCharacterPropertyCommand(cahracter, conditions, success);
    }
}

/// <summary>
/// Pops the top played task, so later Peek calls see the task below it.
/// </summary>
class TerminateCommand : Command
{

    public TerminateCommand(Command next = null)
    {
        this.next = next;
    }

    public override Command execute()
    {
        GameStateController.Get.currentlyPlayedTask.Pop();
        return next;

    }
}
 
/// <summary>
/// Runs the current character's triggered card commands for one event, either as a separate queued
/// chain or inline before next.
/// </summary>
class DispatchTriggersCommand : Command
{
    TaskDispatcher.Trigger.Event triggerEvent;
    /// <summary>
    /// True submits the triggered commands to CommandDispatcher and continues at once; false runs
    /// them before next.
    /// </summary>
    bool delayed = true;
    public DispatchTriggersCommand(TaskDispatcher.Trigger.Event triggerEvent, Command next = null, bool delayed = true)
    {
        this.next = next;
        this.delayed = delayed;
        this.triggerEvent = triggerEvent;
    }

    public override Command execute()
    {
        // With no current character, no triggers fire and the chain just goes on.
        if (GameStateController.Get.currentCharacter == null)
        {
            return next;
        }

        if (this.delayed == true)
        {
            // getCommand gets a null continuation, so the queued trigger chain ends by itself
            // while this chain continues.
            CommandDispatcher.Get.SubmitCommand(GameStateController.Get.currentCharacter.cardDispatcher.getCommand(triggerEvent, null));
            return next;
        }
        else
        {
            // Passing next as the continuation puts the triggered commands between this step and
            // next.
            return GameStateController.Get.currentCharacter.cardDispatcher.getCommand(triggerEvent, next);
        }
    }
}


/// <summary>
/// Ends the turn only once no other commands are pending, except in interactive auto mode, which
/// clears the queue and ends the turn at once.
/// </summary>
class EndTurnCommand : Command
{

    public EndTurnCommand(Command next = null)
    {
        this.next = next;
    }

    public override Command execute()
    {
        if (GameStateController.Get.currentCharacter.isInteractiveMode() == true && GameStateController.Get.currentCharacter.isAutoMode() == true)
        {
            //need to clean commands in auto mode to prevent cycle
            CommandDispatcher.Get.Clear();
            GameStateController.Get.currentCharacter.cardDispatcher.resetExecuting();
        }
        else
        {
            // If commands are pending, this step is deferred: a copy carrying next goes to the
            // dispatcher and this chain stops.
            if (CommandDispatcher.Get.Empty == false)
            {
                if (CommandsList.LastAdded is EndTurnCommand)
                {
                    // Only a debug dump of the dispatcher happens, and this instance is dropped by
                    // the null return below.
                    CommandDispatcher.Get.DebugPrint();
                }
                else
                {
                    //if last in dispatcher was end turn comand don't post this one
                    CommandDispatcher.Get.SubmitCommand(new EndTurnCommand(next));
                }
                // Null ends this chain; any continuation now travels with the queued copy.
                return null;
            }
        }
        // Reached only with an empty dispatcher or after the auto-mode clear.
        GameStateController.Get.endCurrentTurn();

        return next;
    }
}

/// <summary>
/// Calls GameOver on the game state controller, then continues with next.
/// </summary>
class GameOverCommand : Command
{

    public GameOverCommand(Command next = null)
    {
        this.next = next;
    }

    public override Command execute()
    {
        GameStateController.Get.GameOver();
        return next;
    }
}

/// <summary>
/// The callback receives next and returns the command to continue with, so a step can be built at
/// execution time; a null callback passes straight to next.
/// </summary>
class CommandDelegateCommand : Command
{
    CommandDelegate callback;

    public CommandDelegateCommand(CommandDelegate callback, Command next = null)
    {
        this.next = next;
        this.callback = callback;
    }

    public override Command execute()
    {
        if (callback != null)
            return callback(next);
        return next;
    }
}


/// <summary>
/// Runs a side-effect action and continues with next; it is the building block for the log and flag
/// steps throughout.
/// </summary>
class DelegateCommand : Command
{
    Action callback;

    public DelegateCommand(Action callback, Command next = null)
    {
        this.next = next;
        this.callback = callback;
    }

    public override Command execute()
    {
        if (callback != null)
            callback();

        return next;
    }
}

/// <summary>
/// Resolves a foul fate mark on an action slot, unless a one-shot ignore flag is set.
/// </summary>
class BadFateActionCommand : Command
{
    UIAction actionSwitch;
    ActionSlot actionSlot;

    public BadFateActionCommand(UIAction actionSwitch, ActionSlot actionSlot, Command next = null)
    {
        this.next = next;
        this.actionSwitch = actionSwitch;
        this.actionSlot = actionSlot;
    }

    public override Command execute()
    {
        // The ignore flag is used up here: it is cleared, the action switch is reset for the slot,
        // and no bad fate is drawn.
        if (GameStateController.Get.currentCharacter.ignoreBadFateOnAction == true)
        {
            GameStateController.Get.currentCharacter.ignoreBadFateOnAction = false;
            actionSwitch.Reset(actionSlot);
            return next;
        }
        // Only slots that carry the BadFate bit do anything; any other slot returns next
        // unchanged.
        if ((actionSlot & ActionSlot.BadFate) == ActionSlot.BadFate)
        {
            next = new DelegateCommand(
                () =>
                {
                    // Clears only the BadFate bit in the stored slot for this tag; for example,
                    // stored BadFate plus other bits keeps the other bits.
                    ActionSlot slot = ActionsTools.GetActionSlotByTag(actionSwitch.actionTag);
                    slot &= ~ActionSlot.BadFate;
                    ActionsTools.SetActionSlotByTag(actionSwitch.actionTag, slot);
                    ActivityController.Get.SubmitAndBrodcast("Activity-Fate-Foul", "ActivityRemovedFoulFateFromCharacterSheet", false, 1);
					if( GameStateController.Get.currentCharacter.isInteractiveMode() == true)
					{
						AchievementManager.Get.AddValue(AllGamesCounter.RemovedFoulFate);
					}
                    RemoteController.Get.BroadcastMessage(new BadFateExecuteRemoteMessage(false, actionSwitch.actionTag));
                }
                , new BadFateCommand(next));
            if (GameStateController.Get.currentCharacter.isInteractiveMode() == true)
            {
                NotificationSystem.Message msg = NotificationSystem.MessageFactory.createMsgActonDrawBadFateCard();

                next = new NotificationCommand(msg, next);
            }
        }

        return next;
    }

}

/// <summary>
/// Sets the one-shot flag that the next BadFateActionCommand uses up instead of drawing bad fate.
/// </summary>
class IgnoreBadFateActionCommand : Command
{

    public IgnoreBadFateActionCommand(Command next = null)
    {
        this.next = next;
    }

    public override Command  execute()
    {
        GameStateController.Get.currentCharacter.ignoreBadFateOnAction = true;
        return next;
    }

    public static Command create(Hashtable json, Command success, Command fail)
    {
        return new IgnoreBadFateActionCommand(success);
    }
}

class DelegateCallbackCommand : CallbackCommand
{
    Action callback;

    public DelegateCallbackCommand(Action callback, Command next = null)
    {
        this.next = next;
        this.callback = callback;
    }

    /// <summary>
    /// Completion comes through this call: the callback runs first, then isDone is set.
    /// </summary>
    public void OnDone()
    {
        if (callback != null)
            callback();
        isDone = true;
    }
}

/// <summary>
/// Runs the current character's battle dice-block command, then removes the character's blocked
/// dice from the dice mode.
/// </summary>
class BattleCharacterDiceBlockCommand : Command
{

    public BattleCharacterDiceBlockCommand(Command next = null)
    {
        this.next = next;
    }

    public override Command execute()
    {


        next = new DelegateCommand(
            () =>
            {
                // In the idle mode nothing is masked. Otherwise the blocked bits are cleared from
                // the mode: for example, a mode with dice A and B and blocked dice B leaves A.
                if (DiceController.Get.IsRollDiceMode(DiceController.Mode.IDLE) == false)
                {
                    DiceController.Get.SetRollDiceMode(DiceController.Get.mode & ~GameStateController.Get.currentCharacter.blockedDice);
                }
            }
            , next);

        // The character's block command gets the mode update as its continuation, so it runs
        // first.
        return GameStateController.Get.currentCharacter.getBattleDiceBlockCommand(next);

    }

    public static Command create(Hashtable json, Command success, Command fail)
    {
        return new BattleCharacterDiceBlockCommand(success);
    }
}
