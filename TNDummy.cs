/*
 * Sets up the TNet connection as a scene singleton. When isServer is set it first starts a server,
 * and then it connects as a client. A successful connect starts UDP, joins channel 1, sends a
 * greeting, and on clients may start a repeating ping. Connect and join callbacks also add
 * entries, built from player names, to OnlineGameController's player list. Byte packets go to the
 * other players through an RFC and are handed to RemoteController when they arrive. Nothing
 * connects until StartTNet is called.
 */
using TNet;
using UnityEngine;

public class TNDummy : TNBehaviour
{
    public bool isServer;

    private static TNDummy instance;

    public static TNDummy Get { get { return instance; } }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning(string.Format("Duplicated singleton: {0} on: {1}", instance, this));
            Destroy(gameObject);
            return;
        }
    }

    /// <summary>
    /// Host used by TNManager.Connect. serverTcpPort is also the listening port when this instance
    /// hosts the server.
    /// </summary>
    public string serverAddress = "203.0.113.10";
    public int serverTcpPort = 5127;

    public string playerName = "Guest";

    public bool eloBasher = true;

    public void StartTNet()
    {
        TNManager.playerName = playerName;
        if (isServer)
        {
            Debug.Log("**** TNServerInstance.Start: Begin");
            // Unity's integer Random.Range excludes the upper bound, so this picks a port from
            // 10000 to 39999.
            int udpLobbyPort = Random.Range(10000, 40000);
            TNUdpLobbyClient udpLobbyClient = GetComponent<TNUdpLobbyClient>();

            // 0 when no TNUdpLobbyClient component is attached.
            int udpMasterPort = udpLobbyClient == null ? 0 : udpLobbyClient.remotePort;

            // The server is started before the connect attempt below within the same call.
            TNServerInstance.Start(serverTcpPort, udpLobbyPort, null, udpMasterPort);
            Debug.Log("**** TNServerInstance.Start: End");
        }

        Debug.Log("**** TNManager.Connect: Begin");
        TNManager.Connect(serverAddress);
        Debug.Log("**** TNManager.Connect: End");
    }

    void Update()
    {
    }

    /// <summary>
    /// Network callback functions. All TNBehavior-derived classes can implement some but you don't need to have all of them.
    /// </summary>
    void OnNetworkError(string error)
    {
        Debug.LogError("**** OnNetworkError: " + error);
    }

    void OnNetworkDisconnect()
    {
        Debug.Log("**** OnNetworkError");
    }

    void OnNetworkConnect(bool success, string message)
    {
        if (success)
        {
            // The UDP port is random, from 10000 to 49999.
            TNManager.StartUDP(Random.Range(10000, 50000));
            TNManager.JoinChannel(1, null);
            
            // Target.All means the sender also receives its own greeting through OnChat.
            SendChat("Elo from " + (isServer ? "server" : "client"), TNet.Target.All);

            // Only clients with eloBasher set send "Ping", first after 2 s and then every 2 s.
            if (!isServer && eloBasher)
                InvokeRepeating("SendElo", 2, 2);
        }
        else
        {
            Debug.LogError(message);
        }

        Debug.Log("**** OnNetworkConnect : " + success + ", " + message);

        // Runs after both successful and failed connects. It replaces the whole player list with a
        // single entry for the local playerName, marked as a friend.
        OnlineGameController.Get.players = new System.Collections.Generic.List<OnlinePlayer>(); 
        var values = new System.Collections.Generic.Dictionary<string, object>();
        values["playerId"] = playerName;
        values["alias"] = playerName;
        values["displayName"] = playerName;
        values["isFriend"] = true;
        OnlineGameController.Get.players.Add(new OnlinePlayer(values));        
    }

    void OnNetworkPlayerJoin(Player p)
    {
        Debug.Log("**** OnNetworkPlayerJoin: " + p.name + " has joined the channel.");

        // Players are matched by name, and the name fills id, alias and display name. A name
        // already in the list is not added again.
        var palyer = OnlineGameController.Get.players.Find(elem => elem.playerId == p.name);
        if(palyer  == null)
        {
            var values = new System.Collections.Generic.Dictionary<string, object>();
            values["playerId"] = p.name;
            values["alias"] = p.name;
            values["displayName"] = p.name;
            values["isFriend"] = true;
            OnlineGameController.Get.players.Add(new OnlinePlayer(values));
        }        
    }

    void OnNetworkPlayerLeave(Player p)
    {
        Debug.Log("**** OnNetworkPlayerLeave: " + p.name + " has left the channel.");
    }

    void OnNetworkPlayerRenamed(Player p, string previous)
    {
        Debug.Log("**** OnNetworkPlayerRenamed: " + previous + " is now known as " + p.name);
    }

    void OnNetworkJoinChannel(bool success, string error)
    {
        // Runs the same way whether or not the join succeeded.
        string val = "Players here: ";

        for (int i = 0; i < TNManager.players.size; ++i)
        {
            if (i > 0) val += ", ";
            val += TNManager.players[i].name;
            if (TNManager.players[i].id == TNManager.playerID) val += " (you)";

            // Adds every channel player not yet listed, keyed by name, as a friend.
            var palyer = OnlineGameController.Get.players.Find(elem => elem.playerId == TNManager.players[i].name);
            if (palyer == null)
            {
                var values = new System.Collections.Generic.Dictionary<string, object>();
                values["playerId"] = TNManager.players[i].name;
                values["alias"] = TNManager.players[i].name;
                values["displayName"] = TNManager.players[i].name;
                values["isFriend"] = true;
                OnlineGameController.Get.players.Add(new OnlinePlayer(values));
            }
        }

        Debug.Log("**** OnNetworkJoinChannel: " + val);
    }

    /// <summary>
    /// Called remotely by name through tno.Send. An unknown playerID is logged as Guest.
    /// </summary>
    [RFC]
    void OnChat(int playerID, string text)
    {
        Player p = TNManager.GetPlayer(playerID);

        Debug.Log("**** [" + ((p != null) ? p.name : "Guest") + "]: " + text);
    }

    void SendChat(string input, Target target = Target.Others)
    {
        // Null or empty text is not sent. The default target is Others, so the sender does not
        // receive it.
        if (!string.IsNullOrEmpty(input))
        {
            tno.Send("OnChat", target, TNManager.playerID, input);
        }
    }

    void SendElo()
    {
        Debug.Log("Sending Ping");
        SendChat("Ping");
    }

    public void SendPacket(byte[] packet)
    {
        // Null or empty packets are dropped. Target.Others keeps the sender from receiving its own
        // packet.
        if(packet != null && packet.Length > 0)
        {
            Debug.Log("SendPacket: "+packet.Length + " bytes");
            tno.Send("OnPacketReceived", Target.Others, TNManager.playerID, packet);
        }
    }

    [RFC]
    void OnPacketReceived(int playerID, byte[] packet)
    {
        // Any exception thrown while handling the packet is logged and not passed on to the
        // caller.
        try
        {
            Debug.Log("OnPacketReceived: " + packet.Length + " bytes");
            RemoteController.Get.ReceivedMessage(packet);
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }     
    }
}
