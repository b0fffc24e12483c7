/*
 * Sets the status line of a setup slot from a localization key and shows or hides its spinner, or,
 * when the slot is ready, shows the panel with the quest goal and time limit.
 */
using UnityEngine;

public class UISetupChooseStatus : MonoBehaviour
{
    public UILabel statusLabel;
    public UILabel questsLabel;
    public UITweenable ready;
    public UITweenable speener;
    private UISprite spinerSprite;

    /// <summary>
    /// Every status change hides the ready panel, and the spinner is skipped when it is unassigned.
    /// </summary>
    private void Render(string statusLabelKey, bool isSpeener = false)
    {
        NGUITools.SetActive(ready.gameObject, false);
        statusLabel.text = DynamicLocalization.instance.Get(statusLabelKey);

        if (speener != null)
        {
            if (isSpeener)
            {
                speener.expand(false);
            }
            else
            {
                speener.colapse();
            }
        }
    }

    public void SetReady(int questGoal, string timeLimit)
    {
        NGUITools.SetActive(ready.gameObject, true);
        // Two localized format strings fill one label on two lines, so a goal of 3 goes into the
        // {0} of the QuestGoalLabel text. SetReady leaves the status label and spinner as they
        // were.
        questsLabel.text = string.Format("{0}\n{1}",
            string.Format(DynamicLocalization.instance.Get("QuestGoalLabel"), questGoal),
            string.Format(DynamicLocalization.instance.Get("TimeLimitLabel"), timeLimit));
    }

    public void SetWaiting()
    {
        Render("WaitingStatusLabel", true);
    }

    public void SetChoosing()
    {
        Render("ChooseingStatusLabel", true);
    }

    public void SetChooseCharacter()
    {
        Render("ChooseCharacterStatusLabel");
    }

    public void SetAutoAssigned()
    {
        Render("YourCharacterStatusLabel");
    }
}
