/// <summary>
/// Starts a fight with the enemy through EnemyFightCommand. When the static isBigConfirm flag is
/// set and the enemy is big, a confirmation dialog chooses between fighting and skipping to next.
/// </summary>
internal class EnemyCommand : Command{

	private Enemy enemy;
	static bool isBigConfirm = false;

	public EnemyCommand(Enemy monster, Command next)
	{
		this.next = next;
		this.enemy = monster;
	}

	public override Command execute()
	{
		Command fightCommand = new EnemyFightCommand(enemy, next, false);
		if (isBigConfirm && enemy.isBig())
		{
			return new ConfirmationDialogCommand(
				fightCommand,
				next,
				NotificationSystem.MessageFactory.createMsgBodyFightBigEnemyConfirm());
		}

		return fightCommand;
	}

}
