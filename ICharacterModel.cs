/// <summary>
/// Getters for a character's type, points, quests, leads, gold, first marker and player mode.
/// </summary>
public interface ICharacterModel
{
    Character.Type getCharacterType();
    int getVictoryPoints();
    int getCompletedQuests();
    LeadModel getLeads();
    int getGold();
    bool GetIsMarkedAsFirst();
    Character.PlayerMode getPlayerMode();
}
