/*
 * Enemy choice in which the bronze, silver and gold branches fill the first, second and third
 * slots of SelectCommand.
 */
using static NotificationSystem;

class SelectEnemyCommand : SelectCommand {
    public SelectEnemyCommand(Command bronze = null, Command silver = null, Command gold = null,
        string titleKey = null): base(MessageFactory.createMsgChooseEnemy(titleKey), bronze, silver, gold) { }
}
