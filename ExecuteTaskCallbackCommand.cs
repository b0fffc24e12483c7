/// <summary>
/// On its callback, chains the task's use command ahead of next and marks itself done.
/// </summary>
internal class ExecuteTaskCallbackCommand : CallbackCommand {

    private TaskPanert taskParent;

    public ExecuteTaskCallbackCommand(TaskPanert taskParent, Command next = null) {
        this.next = next;
        this.taskParent = taskParent;
    }

    public void OnDone() {
        next = taskParent.createUseCommand(next);
        isDone = true;
    }
}
