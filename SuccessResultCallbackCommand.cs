/*
 * Finishes a single-condition dice roll. OnDone unsubscribes from RollDiceController, evaluates
 * the condition, switches next to fail on a miss, plays the win or fail sound and logs the
 * outcome. The chain then runs DiceRollEndCommand first and, for non-interactive characters, a
 * result notification, before the chosen branch.
 */
using DarkTonic.MasterAudio;

class SuccessResultCallbackCommand : DiceRollCallbackCommand
	{
	Command fail;
	DiceRollCondition condition;
	
	public SuccessResultCallbackCommand(DiceRollCondition condition, Command next = null, Command fail = null)
		{
		this.next = next;
		this.fail = fail;
		this.condition = condition;
		}
		
	public override void OnDone(DiceSidesSet rollResult)
		{
		rollResult.ResetMark();

		RollDiceController.Get.onDone -= OnDone;
		
		bool result = false;
			
		if(!condition.evaluate(rollResult))
			{
			next = fail;
			MasterAudio.PlaySound("Dice-Roll-Fail");
			}
		else
			{
			result = true;
			MasterAudio.PlaySound("Dice-Roll-Win");
			}

		ActivityController.Get.SubmitAndBrodcast("Activity-Action-DiceRoll", result ? "ActivityWonIn" : "ActivityFailedIn", result, "MsgRollHeaderSuccess");

		isDone = true;

		
		if(!GameStateController.Get.currentCharacter.isInteractiveMode())
			next = new NotificationCommand(NotificationSystem.MessageFactory.createMsgRollDiceResult(result, rollResult, condition), next);

		next = new DiceRollEndCommand(next);
		}
	}
