/*
 * Drives one player's slot on the character setup screen by combining the player label, character
 * selector, avatar and status line. Each Set method moves all of these into one visible state:
 * waiting, choosing, picking from allowed characters, auto-assigned or ready. While the slot is
 * enabled, a pick made in the selector is passed on through this slot's onSelect.
 */
using System;
using UnityEngine;

public class UISetupCharacterSlot : MonoBehaviour
{
    public UISetupAvatar avatar;
    public UISetupChooseStatus status;
    public UISetupCharterSelector selector;
    public UISetupPlayer player;

    public int order;

    public event Action<Character.Type> onSelect;

    public void Init(string playerName, bool isMySlot)
    {
        player.Render(order, playerName);
    }

    private void OnEnable()
    {
        selector.onSelect += OnSelect;
        // The toggle animation stays off while setup runs, and SetReady turns it back on.
        player.GetComponent<UIAnimatedToogle>().enabled = false;
        player.GetComponent<UIAnimatedToogle>().Reset(true);
    }

    private void OnDisable()
    {
        selector.onSelect -= OnSelect;
    }

    private void OnSelect(Character.Type characterType)
    {
        if (onSelect != null)
            onSelect(characterType);
    }

    public void SetReady(Character.Type characterType, int questGoal, string timeLimit)
    {
        // Ready and waiting slots show the default color, while the other states highlight the
        // player.
        player.SetActiveColor(false);
        player.GetComponent<UIAnimatedToogle>().enabled = true;
        selector.GetComponent<UITweenable>().colapse();
        avatar.Set(characterType);
        avatar.GetComponent<UIAnimatedToogle>().expand(false);
        status.SetReady(questGoal, timeLimit);
    }

    public void SetWaiting()
    {
        player.SetActiveColor(false);
        // Waiting hides the selector object outright, whereas the other states only collapse or
        // expand it.
        NGUITools.SetActive(selector.gameObject, false);
        avatar.Reset();
        NGUITools.SetActive(avatar.gameObject, false);
        status.SetWaiting();
    }

    public void SetChoosing()
    {
        player.SetActiveColor(true);
        selector.GetComponent<UITweenable>().colapse();
        avatar.Reset();
        NGUITools.SetActive(avatar.gameObject, false);
        status.SetChoosing();
    }

    public void SetChooseCharacter(Character.Type characterType)
    {
        player.SetActiveColor(true);
        // The selector treats characterType as a set of flags, so one call can offer several
        // characters.
        selector.Render(characterType);
        selector.GetComponent<UITweenable>().expand(false);
        NGUITools.SetActive(avatar.gameObject, false);
        status.SetChooseCharacter();
    }

    public void SetAutoAssigned(Character.Type characterType)
    {
        player.SetActiveColor(true);
        selector.GetComponent<UITweenable>().colapse();
        avatar.Set(characterType);
        avatar.GetComponent<UIAnimatedToogle>().expand(false);
        status.SetAutoAssigned();
    }
}
