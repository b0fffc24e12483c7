/*
 * Base for choices between up to three command branches; the constructor counts the branches that
 * are not null.
 */
using static NotificationSystem;

class SelectCommand : ModedCommand {
    protected Command first;
    protected Command secound;
    protected Command third;
    protected int count;
    protected Message message;

    public SelectCommand(
        Message message,
        Command first = null, 
        Command secound = null, 
        Command third = null) {

        this.first = first;
        this.secound = secound;
        this.third = third;
        this.message = message;
        if (first != null) {
            count++;
        }

        if (secound != null) {
            count++;
        }

        if (third != null) {
            count++;
        }
    }

    public override Command executeInteractive() {

        // Two or more branches show the notification message. With exactly one, that branch runs
        // directly, and with none, third is returned, which is null.
        if (count > 1) {
            return new NotificationCommand(message, first, secound, third);
        } else if (first != null) {
            return first;
        } else if (secound != null) {
            return secound;
        }
        return third;
    }

    public override Command executePassive() {
        // For a passive character the AI's pick makes the choice.
        CharacterAI AIController = GameStateController.Get.currentCharacter.getAI();
        return AIController.pick(first, secound, third);
    }
}
