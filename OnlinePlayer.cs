/*
 * An online player's id and display name, given directly or read from a dictionary. Both keys must
 * exist in it and hold strings.
 */
using System.Collections.Generic;

public class OnlinePlayer
{
    public string playerId;
    public string displayName;

    public OnlinePlayer(string playerId, string displayName)
    {
        this.playerId = playerId;
        this.displayName = displayName;
    }

    public OnlinePlayer(Dictionary<string, object> values)
    {
        playerId = (string)values["playerId"];
        displayName = (string)values["displayName"];
    }
}
