using UnityEngine;

// This commands is called just before fight card is hide.
// DrawCard commands and other command may be triggered 
// when the card is revealed.
internal class EnemyFightCallbackCommand : CallbackCommand {
	private Enemy enemy;

	public EnemyFightCallbackCommand(Enemy enemy, Command next = null)
	{
		this.next = next;
		this.enemy = enemy;
	}

	/// <summary>
	/// The returned chain runs the draw first (if any) and then the use effect, then the given
	/// command. The draw is skipped when the current character ignores before-roll effects.
	/// </summary>
	private Command GetCommand(Command command)
	{
		command = enemy.createUseCommand(command);
		if (enemy.drawTask != null && !GameStateController.Get.currentCharacter.ignoreBeforeRoll)
		{
			command = enemy.createDrawCommand(command);
		}

		return command;
	}
	
	public void OnDone() {
		
		// Removes the handler added for passive mode, so a single hide does not call this twice;
		// removing an absent handler does nothing.
		CardViewController.Get.onHide -= OnDone;

		if (enemy.isBeforeAction()) 
		{
			// Enemies that act before the fight first hide the view and dispatch the EnemyFight
			// triggers; only after that are their use and draw commands built.
			next = new HideCardViewCommand(new CommandDelegateCommand(new CommandDelegate((Command command2) => {
				return new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.EnemyFight, 
					new CommandDelegateCommand(new CommandDelegate((Command command) => {
						return GetCommand(command);	
					}), command2)
					, false);
			}), next));


		} 
		else 
		{
			next = GetCommand(next);

		}

		// Lets the dispatcher move past this callback onto the rebuilt next.
		isDone = true;
	}
}
