/*
 * Fills one standings row from an ICharacterModel: victory points, completed quests, gold, three
 * leads, a first-completion flag and a player-mode icon. Init returns whether the character takes
 * part and hides the row otherwise. setPlacePostion then moves the row horizontally.
 */
using UnityEngine;

/// <summary>
/// Player's standing summary.
/// </summary>
public class UIPlayerPlace : MonoBehaviour
{
    public UILabel victoryPointsLabels;
    public UILabel completedQuestsLabels;
    public UILabel goldLabel;
    public UILabel combatLeadLabel;
    public UILabel magicLeadLabel;
    public UILabel diplomacyLeadLabel;
    public UISprite playerMode;
    public GameObject completAsFirstFlag;

    public int victoryPoints, completedQuests, resources;
    public bool isMarkedAsFirst;
    public Character.Type characterType;

    public bool Init(ICharacterModel character)
    {
        this.characterType = character.getCharacterType();
        this.victoryPoints = character.getVictoryPoints();
        this.completedQuests = character.getCompletedQuests();
        // Sum of all leads plus gold. For example, leads 2, 1 and 3 with 4 gold give 10.
        this.resources = character.getLeads().leadSum() + character.getGold();
        this.isMarkedAsFirst = character.GetIsMarkedAsFirst();

        this.victoryPointsLabels.text = string.Format(DynamicLocalization.instance.Get("VictoryPointsLabel"), victoryPoints);
        this.completedQuestsLabels.text = string.Format(DynamicLocalization.instance.Get("QuestsCompletedLabel"), completedQuests);
        this.goldLabel.text = string.Format("{0}", character.getGold());
        this.combatLeadLabel.text = string.Format("{0}", character.getLeads().combatLead);
        this.magicLeadLabel.text = string.Format("{0}", character.getLeads().magicLead);
        this.diplomacyLeadLabel.text = string.Format("{0}", character.getLeads().diplomacyLead);

        NGUITools.SetActive(this.completAsFirstFlag, isMarkedAsFirst);

        // player mode UI
        bool isSpectator = character.getPlayerMode() != Character.PlayerMode.Disabled && character.getPlayerMode() != Character.PlayerMode.Unknown;
        if (isSpectator && this.playerMode != null)
        {
            // Remote players get no mode icon. AI gets the AI sprite and any other shown mode gets
            // the human sprite.
            bool canPlayerModeUISeen = !(character.getPlayerMode() == Character.PlayerMode.Remote);

            NGUITools.SetActive(this.playerMode.gameObject, canPlayerModeUISeen);
            if (canPlayerModeUISeen)
            {
                playerMode.spriteName = character.getPlayerMode() == Character.PlayerMode.AI ? "Game-Setup-PlayerType-AI-Selected" : "Game-Setup-PlayerType-Human-Selected";
            }
        }

        // Rows for characters not taking part are deactivated, and the same value is returned to
        // the caller.
        NGUITools.SetActive(this.gameObject, isSpectator);

        return isSpectator;
    }

    /// <summary>
    /// Only x is changed; the row's y and z stay as they were.
    /// </summary>
    public void setPlacePostion(Transform placePos)
    {
        setPlacePostion(placePos.localPosition.x);
    }

    public void setPlacePostion(float placePos)
    {
        var localPos = transform.localPosition;
        localPos.x = placePos;
        transform.localPosition = localPos;
    }
}
