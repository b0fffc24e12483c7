/*
 * Marks a UI action as submitted and runs the trigger dispatches around the rest of the chain.
 * execute sets the hand's submit flag, hides the map info, shows the action as in use, and
 * broadcasts the activity and the character state. It then returns an ActionExecute dispatch.
 * create builds the command from the JSON params' action tag.
 */
using System.Collections;

class ActionSubmitCommand : CallbackCommand {

  UIAction actionSwitch;

  public ActionSubmitCommand(UIAction actionSwitch, Command next = null) {
    this.next = next;
    this.actionSwitch = actionSwitch;
  }

  public override Command execute() {
    HandController.Get.isActionSubmit = true;
    // next is wrapped in the ActionSubmit dispatch first, so the ActionExecute dispatch returned
    // below hands over to it, and it then leads on to the original next.
    next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.ActionSubmit, next, false);
    HUDController.Get.hideMapInfo();
    actionSwitch.makeUse(UIAction.InUseMode.Interactive, true);
    ActivityController.Get.SubmitAndBrodcast(actionSwitch.GetActivityIcon(), "ActivityPerformedAction", false, actionSwitch.GetLabelKey());
    RemoteController.Get.BroadcastMessage(new CharacterStateSyncRemoteMessage(GameStateController.Get.currentCharacter), false);
    return new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.ActionExecute, next, false);
  }

  public static Command create(Hashtable json, Command success, Command fail) {
    Hashtable param = (Hashtable)json["params"];
    UIAction.ActionTag actionTag = UIAction.ActionTag.Unknown;
    actionTag = EnumUtils.Parse<UIAction.ActionTag>((string)param["actionTag"]).Value;
    return new ActionSubmitCommand(ActionsTools.GetUIActionByTag(actionTag), success);
  }
}
