/*
 * Registers a trigger that ties the task on top of the played-task stack to a game event, either
 * for one named character or for each other character. create reads mode, event and character from
 * JSON params, defaulting to EXECUTE and All. execute builds one trigger per target and informs
 * remote peers through BindTaskRemoteMessage. With a "delay" param, the binding is submitted as
 * its own chain and create returns success at once.
 */
using System.Collections;
using System.Collections.Generic;

internal class BindTaskCommand: Command {

    private TaskDispatcher.Trigger.Event bindEvent;
    private TaskDispatcher.Mode mode;
    private CurrentCharacterConditionSet condition;
    private Hashtable conditionJson;
    private string characterName;
    private bool isIndicator;

    public BindTaskCommand(string characterName, TaskDispatcher.Mode mode, Hashtable conditionJson, TaskDispatcher.Trigger.Event bindEvent, bool isIndicator, Command next) {
        this.next = next;
        this.conditionJson = conditionJson;
        this.mode = mode;
        this.characterName = characterName;
        this.bindEvent = bindEvent;
        // The condition set is parsed once here, while the raw JSON is kept so it can be sent to
        // peers.
        this.condition = CurrentCharacterConditionSet.create(conditionJson);
        this.isIndicator = isIndicator;
        
    }


    private static readonly string OTHERS = "OTHERS";

    private void Bind(Character ch) {

        TaskPanert task = GameStateController.Get.currentlyPlayedTask.Peek();
        TaskDispatcher.Trigger trigger = new TaskDispatcher.Trigger(task, mode, condition, bindEvent, isIndicator);

        // A remote-mode character's binding is announced but, unless it is an indicator, not
        // stored locally; team cards are skipped entirely. A local binding is broadcast only when
        // the dispatcher accepts it.
        if (ch.isRemoteMode()) {
            if (!task.getParentCard().isYarpenTeam()) {
                RemoteController.Get.BroadcastMessage(new BindTaskRemoteMessage(trigger, ch, conditionJson, false));
                if (trigger.isIndicator) {
                    ch.cardDispatcher.Bind(trigger);
                }
            }
        } else {
            if (ch.cardDispatcher.Bind(trigger)) {
                RemoteController.Get.BroadcastMessage(new BindTaskRemoteMessage(trigger, ch, conditionJson, true));
            }
        }
    }

    public override Command execute() {
        // The literal OTHERS binds to every character from GetOtherCharacters instead of one named
        // character.
        if (characterName == OTHERS) {
            List<Character> characters = GameStateController.Get.GetOtherCharacters();
            foreach (Character ch in characters) {
                Bind(ch);
            }
        } else {
            Bind(GameStateController.Get.GetCharacter(characterName));
        }
        return next;
    }
    
    public static Command create(Hashtable json, Command success, Command fail) {
        Hashtable parameters = (Hashtable)json["params"];
        TaskDispatcher.Mode? mode = null;
        if (parameters["mode"] != null) {
            mode = EnumUtils.Parse<TaskDispatcher.Mode>((string)parameters["mode"]);
        }

        if (!mode.HasValue) {
            mode = TaskDispatcher.Mode.EXECUTE;
        }

        TaskDispatcher.Trigger.Event? bindEvent = null;
        if (parameters["event"] != null) {
            bindEvent = EnumUtils.Parse<TaskDispatcher.Trigger.Event>((string)parameters["event"]);
        }

        if (!bindEvent.HasValue) {
            bindEvent = TaskDispatcher.Trigger.Event.All;
        }

        string character = null;
        if (parameters["character"] != null) {
            character = (string)parameters["character"];
        }
        
        Command nextCommand = success;
        // A delayed bind ends in a TerminateCommand rather than continuing to success, since
        // success is returned to the caller directly below.
        if (parameters["delay"] != null) {
            nextCommand = new TerminateCommand();
        }

        nextCommand = new BindTaskCommand(character, mode.Value,
                            (Hashtable)parameters["condition"], bindEvent.Value, false, nextCommand);

        if (parameters["delay"] != null) {
            // The current card is captured now and pushed back when the separate chain runs, so
            // Bind's Peek sees this task at that point.
            Card card = GameStateController.Get.currentlyPlayedTask.CurrentCard();
            
            nextCommand = new DelegateCommand(() => { GameStateController.Get.currentlyPlayedTask.Push(card); }, nextCommand);
            CommandDispatcher.Get.SubmitCommand(nextCommand);
            return success;
        }

        return nextCommand;
    }

}
