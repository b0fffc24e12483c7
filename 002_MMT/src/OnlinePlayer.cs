using System.Collections.Generic;

public class OnlinePlayer
{
    public string playerId;
    public string displayName;
    public string alias;
    public bool isFriend;

    public OnlinePlayer(string playerId, string displayName)
    {
        this.playerId = playerId;
        this.displayName = displayName;
        this.alias = displayName;
    }

    public OnlinePlayer(Dictionary<string, object> values)
    {
        playerId = (string)values["playerId"];
        alias = (string)values["alias"];
        displayName = (string)values["displayName"];
        isFriend = (bool)values["isFriend"];
    }
}
