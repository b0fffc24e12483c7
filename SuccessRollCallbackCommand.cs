/*
 * First stage of a success roll: it takes the raw dice result from DiceController and hands it to
 * a SuccessResultCallbackCommand, which does the evaluation.
 */
using DarkTonic.MasterAudio;

class SuccessRollCallbackCommand : DiceRollCallbackCommand
	{
	Command fail;
	DiceRollCondition condition;

	public SuccessRollCallbackCommand(DiceRollCondition condition, Command next = null, Command fail = null)
		{
		this.next = next;
		this.fail = fail;
		this.condition = condition;
		}
		
	public override void OnDone(DiceSidesSet rollResult)
		{
		DiceController.Get.onDiceResult -= OnDone;

		SuccessResultCallbackCommand callback = new SuccessResultCallbackCommand(condition, next, fail);

		// Interactive characters see the result screen, and the second stage waits for
		// RollDiceController's onDone. AI characters outside auto mode let their AI call back, and
		// all others resolve at once.
		if(GameStateController.Get.currentCharacter.isInteractiveMode())
			{
			RollDiceController.Get.onDone += callback.OnDone;
			RollDiceController.Get.showSuccessRollResult(rollResult, condition);
			}
		else if(GameStateController.Get.currentCharacter.isAIMode() && !GameStateController.Get.currentCharacter.isAutoMode())
			GameStateController.Get.currentCharacter.getAI().onSuccessRollResult(rollResult, condition, callback.OnDone);
		else
			callback.OnDone(rollResult);

		// This command completes immediately and the chain continues with the second stage, which
		// stays pending until its own OnDone runs.
		next = callback;
		this.isDone = true;
		}
	}
