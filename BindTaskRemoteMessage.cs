/*
 * Carries a trigger binding to another machine. The constructor flattens a trigger into plain
 * fields (the parent card's id, the task's index within that card, the character type and the raw
 * condition data). Execute then looks the task up again and binds a rebuilt trigger to the
 * matching character's dispatcher.
 */
using System.Collections;

[SerializeAll]
public class BindTaskRemoteMessage : BasicRemoteMessage {

    public TaskDispatcher.Trigger.Event bindEvent;
    public TaskDispatcher.Mode mode;
    public bool isIndicator;
    public string cardId;
    public int task;
    public Character.Type characterType;
    public Hashtable conditionJson;

    public BindTaskRemoteMessage() {
    }

    public BindTaskRemoteMessage(TaskDispatcher.Trigger trigger, Character character, Hashtable conditionJson, bool boundBySender) {
        bindEvent = trigger.bindEvent;
        mode = trigger.mode;
        isIndicator = trigger.isIndicator;
        cardId = trigger.taskParent.getParentCard().id;
        task = AutoSave.TaskIndex(trigger.taskParent);
        characterType = character.characterType;
        this.conditionJson = conditionJson;
    }

    /// <summary>
    /// Every machine keeps the same bindings for every character; a task already bound there
    /// (an indicator the sender also bound) is left as it is.
    /// </summary>
    public override void Execute() {
        Character ch = GameStateController.Get.GetCharacterByType(characterType);
        TaskPanert taskParent = AutoSave.FindTask(cardId, task);
        // A null from FindTask means no task matches this card id and index, and the message is
        // then dropped without binding anything.
        if (taskParent == null || ch.cardDispatcher.GetAllTriggers().Exists(t => t.taskParent == taskParent)) {
            return;
        }
        ch.cardDispatcher.Bind(new TaskDispatcher.Trigger(taskParent, mode, CurrentCharacterConditionSet.create(conditionJson), bindEvent, isIndicator));
    }
}
