using System.Collections.Generic;

// The tasks being played: TaskPanert.createCommand pushes, TerminateCommand pops.
public class TaskParentStack : Stack<TaskPanert>
{
    public Card CurrentCard()
    {
        return Count == 0 ? null : Peek().getParentCard();
    }
}
