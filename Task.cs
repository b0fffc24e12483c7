/// <summary>
/// Wraps a raw definition that CardFactory parses into a command on each getCommand call, followed
/// by the optional next command.
/// </summary>
public class Task {
	private object definition;

	public TaskPanert parent {get; private set;}

	public Task(object definition, TaskPanert parent) {
		this.definition = definition;
		this.parent = parent;
	}

	public Command getCommand(Command next = null) {
		CommandsList commands = new CommandsList();
		commands.Add(CardFactory.Get.parseCommand(this.definition, null));
		if (next != null) {
			commands.Add(next);
		}
		return commands;
	}
}
