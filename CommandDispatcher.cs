/*
 * Holds the game's root CommandsList. Callers queue commands on it, and each Dispatch call
 * advances the queue by one step.
 */
using UnityEngine;

class CommandDispatcher
{
	private CommandsList commands = new CommandsList();
	
	private static readonly CommandDispatcher instance = new CommandDispatcher();

	public static CommandDispatcher Get
	{
		get { return instance; }
	}

	private CommandDispatcher() {}
	
	public void SubmitCommand(Command command)
	{		
		// Nulls and empty lists are dropped, so they never take a turn in the queue.
		if (command == null || (command is CommandsList && ((CommandsList)command).Empty)) {
			return;
		}
		this.commands.Add (command);
	}

    public void InjectCommand(Command command)
    {
		this.commands.Inject (command);
    }

    public void InsertCommand(Command command)
    {
        // The old root is wrapped after the new command, so the new command runs before everything
        // already queued. Clear still empties both, since they are the wrapper's entries.
        CommandsList newList = new CommandsList();
        newList.Add(command);
		newList.Add(this.commands);
		this.commands = newList;
    }

	public void Dispatch()
	{
		this.commands.execute ();
	}
	
	public void Clear()
	{
		this.commands.Clear();
	}
	
	public bool Empty
	{
		get {
			return this.commands.Empty;
		}
	}

	public void DebugPrint()
	{		
		this.commands.DebugPrint();
	}
}
