/// <summary>
/// Tidies up after a dice roll. It clears the current character's ignoreBeforeRoll, removes the
/// roll card, idles the dice and leaves action mode. It then returns a chain that dispatches the
/// RollEnd triggers, disables the inventory, clears lastEnemySlained and only after that continues
/// with the given next. A separate delegate that resets preventWound is submitted to
/// CommandDispatcher outside that chain.
/// </summary>
class DiceRollEndCommand : Command
	{
	static System.Action resetCharacterBattleActions = delegate()
		{
		if(GameStateController.Get.currentCharacter != null)
			{
			GameStateController.Get.currentCharacter.lastEnemySlained = Card.Type.Unknown;
			}
		};

	static System.Action disableInventory = delegate()
		{
		HandController.Get.inventory.SetEnable(false, false);
		HandController.Get.SetActionMode(false);
		};

	public DiceRollEndCommand(Command next)
		{
		this.next = next;
		}

	public override Command execute ()
		{
		if(GameStateController.Get.currentCharacter != null)
			{
			GameStateController.Get.currentCharacter.ignoreBeforeRoll = false;
			}
		
		RollDiceController.Get.CleanUpCard();
		DiceController.Get.SetRollDiceMode(DiceController.Mode.IDLE);
		HandController.Get.SetActionMode(false, false);

		next = new DelegateCommand(resetCharacterBattleActions, next);

		next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.RollEnd, new DelegateCommand(disableInventory, next), false);

		CommandDispatcher.Get.SubmitCommand(new DelegateCommand(()=>{if(GameStateController.Get.currentCharacter != null){GameStateController.Get.currentCharacter.preventWound.Reset(false);}}));

		return next;
		}
	}
