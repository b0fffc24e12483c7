/*
 * Commands form a chain of steps. execute performs one step and returns the command to run next:
 * itself to be polled again, or null when nothing follows. ModedCommand chooses its behaviour from
 * the current character's mode. CallbackCommand waits until a callback sets isDone. CommandsList
 * runs a queue of such chains, one step per execute call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.BoardDisplay.BoardPlace;

public abstract class Command
{
	/// <summary>
	/// The successor that most commands return when they finish. Subclasses may replace it before
	/// returning.
	/// </summary>
	public Command next;

	public abstract Command execute();
}

public abstract class ModedCommand : Command
{
	public abstract Command executePassive();

	public abstract Command executeInteractive();
	
	public override Command execute()
	{
		if (GameStateController.Get.currentCharacter.isInteractiveMode())
		{
			return this.executeInteractive();
		}
		return this.executePassive();
	}
}

public abstract class CallbackCommand : Command
{
	protected bool isDone = false;

	protected CallbackCommand()
	{}

	/// <summary>
	/// Returns itself until a callback sets isDone, so the owning list keeps polling it on each
	/// execute.
	/// </summary>
	public override Command execute()
	{
		if (isDone)
		{
			return next;
		}

		return this;
	}
}

[SerializeAll]
public class CommandsList : Command
{
	/// <summary>
	/// These fields are static, so they are shared by every CommandsList, nested ones included.
	/// </summary>
	static Command lastCommand;
	static Command lastAddedCommand;

	static Command lastDoneCommand;

	List<Command> commands = new List<Command>();

	public CommandsList() { 
	}

	public void Add(Command command)
	{		
		if (command == null) {
			return;
		}
		lastAddedCommand = command;
		commands.Add (command);
	}
	
	/// <summary>
	/// For a nested list at the head, injection recurses into that list. For a plain command, the
	/// new one is spliced into the head's next link, so it runs only when the head returns its next
	/// field.
	/// </summary>
	public void Inject(Command command)
	{		
		if (command == null) {
			return;
		}

		if( commands.Count > 0 )
		{
			Command step = commands[0];
			if (step is CommandsList)
			{
				CommandsList stepList = (CommandsList)step;
				stepList.Inject(command);
			} else {
				command.next = step.next;
				step.next = command;
			}
		} else {
			this.Add(command);
		}
	}

	public override Command execute()
	{
		if (commands.Count > 0) {
			// The head is removed and stepped once, and whatever it returns is put back at the
			// front. A null result or an empty list ends that chain, and the next queued command
			// runs on the following call.
			Command command = commands[0];
			commands.RemoveAt(0);
			if (lastCommand != command && !(command is CommandsList)) {
				lastCommand = command;
			}
			command = command.execute();
			if( command is CommandsList ) {
				CommandsList list = (CommandsList)command;
				if( list.commands.Count == 0 ) {
					command = null;
				}
			}
			if (command != null) {
				commands.Insert(0, command);
			}
		}

		if (commands.Count > 0) {			
			return this;
		}

        if (lastCommand != null && lastCommand != lastDoneCommand)
        {
			lastDoneCommand = lastCommand;
		}
		
		return null;
	}

	public void Clear()
	{
		commands.Clear();
	}

	public bool Empty
	{
		get {
			return commands.Count == 0;
		}
	}

	public static Command LastAdded
	{
		get {
			return lastAddedCommand;
		}
	}

	protected void DebugPrint(List<string> logs)
	{    
		foreach (Command command in commands)
		{
			if (command is CommandsList && ((CommandsList)command).commands.Count > 0)
			{				
				((CommandsList)command).DebugPrint(logs);
			} else {
				logs.Add(command.ToString());
			}
		}
	}

	public void DebugPrint()
	{		
		List<string> logs = new List<string>();
		logs.Add("##########################################################");
		this.DebugPrint(logs);
		Debug.Log(String.Join("\n\t - ", logs.ToArray()));
	}
}
