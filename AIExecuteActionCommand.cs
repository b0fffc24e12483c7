/*
 * Shows the stored action on the HUD, puts it into passive use, then returns the command it was
 * given as next so that a command chain keeps going.
 */
using Retransmission;
using Assets.Scripts.Retransmission.Game.AI;

/*
 * Special technical command
 * Setup action and start it
 */
internal class AIExecuteActionCommand : Command
{
    private UIAction actionSwitch;

    public AIExecuteActionCommand(UIAction actionSwitch, Command next = null)
    {
        this.next = next;
        this.actionSwitch = actionSwitch;
    }

    public override Command execute()
    {
        HUDController.Get.showAction(actionSwitch);
        actionSwitch.makeUse(UIAction.InUseMode.Passive, true);
        return next;
    }
}
