/*
 * Runs an order roll. OrderRollCommand subscribes a callback to the dice order result, switches
 * the dice to ORDER mode and returns the callback, so the chain waits. The callback unsubscribes,
 * queues a result notification followed by DiceRollEndCommand, and stores a vote number.
 */
using DarkTonic.MasterAudio;

class OrderRollCommand : Command
	{
	public OrderRollCommand(Command next)
		{
		this.next = next;
		}

	public override Command execute ()
		{
		OrderRollCallbackCommand callback = new OrderRollCallbackCommand(next);
		DiceController.Get.onDiceOrderResult += callback.OnDone;
		DiceController.Get.SetRollDiceMode(DiceController.Mode.ORDER);
		return callback;
		}
	}

class OrderRollCallbackCommand : CallbackCommand
	{
	public OrderRollCallbackCommand(Command next = null)
		{
		this.next = next;
		}
		
	public void OnDone(int value)
		{
		DiceController.Get.onDiceOrderResult -= OnDone;

		next = new NotificationCommand(NotificationSystem.MessageFactory.createMsgRollDiceOrderResult(value), new DiceRollEndCommand(next));

		// Adds a random fraction from 0 to 1 to the roll, so a roll of 4 gives a number from 4 to
		// 5 and the integer roll stays in the whole part.
		SyncGameStateCommand.myVoteNumber = (float)value + UnityEngine.Random.value;
		this.isDone = true;
		}
	}
