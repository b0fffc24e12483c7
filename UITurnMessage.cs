/*
 * Fills the turn-change and game-state banner: a localized title plus avatar and bottom sprites,
 * each resized to its native size.
 */
using UnityEngine;
using Pathfinding;
using Rule;

/// <summary>
/// Turn change and game state message.
/// </summary>
public class UITurnMessage : MonoBehaviour
{		
    public UISprite avatar;
    public UISprite bottom;
    public UIMessage title;

    /// <summary>
    /// Shows the turn change message of the character.
    /// </summary>
    /// <param name="character">Character.</param>
    public void renderPlayerChange(Character character, string message = "")
    {
        // An empty message defaults to "MsgTurnChange" plus the character name. The avatar sprite
        // is likewise "Turn-Change-Avatar-" plus the name.
        if (string.IsNullOrEmpty(message))
        {
            message = "MsgTurnChange" + character.name;
        }

        title.SetLocalizedMessage(message);

        avatar.spriteName = "Turn-Change-Avatar-" + character.name;
        bottom.spriteName = "Turn-Change-Bottom";
        bottom.MakePixelPerfect();   
        avatar.MakePixelPerfect();   
    }
    
    public void renderGameState(string message = "")
    {
        // The message is passed on as given, even when empty.
        title.SetLocalizedMessage(message);

        avatar.spriteName = "Turn-Game-State-Top";
        bottom.spriteName = "Turn-Change-Bottom";
        bottom.MakePixelPerfect();   
        avatar.MakePixelPerfect();   
    }
}
