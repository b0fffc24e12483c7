// Stand-in for TNet (Tasharen Network): a server, connection and channel inside this process; RFCs reach this process's objects.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace TNet
{
    /// <summary>
    /// Connection and channel events reach every TNBehaviour in the scene by reflection on the
    /// method name, and Send runs [RFC]-marked methods only on components of the same game object,
    /// all inside this process.
    /// </summary>
    public enum Target { All, Others }

    [AttributeUsage(AttributeTargets.Method)]
    public class RFC : Attribute { }

    public class Player
    {
        public string name;
        public int id;
    }

    public class List<T>
    {
        readonly System.Collections.Generic.List<T> items = new System.Collections.Generic.List<T>();
        public int size => items.Count;
        public T this[int i] => items[i];
        public void Add(T item) { items.Add(item); }
        public void Clear() { items.Clear(); }
    }

    public static class TNServerInstance
    {
        internal static int tcpPort = -1;

        /// <summary>
        /// Only the TCP port is recorded, so that Connect can succeed; unlike TNet, no server
        /// starts and the UDP port, file name and lobby port are ignored.
        /// </summary>
        public static void Start(int tcpPort, int udpPort, string fileName, int lobbyPort) { TNServerInstance.tcpPort = tcpPort; }
    }

    public static class TNManager
    {
        static readonly Player me = new Player { name = "Guest", id = 1 };
        static bool connected;

        public static string playerName { get { return me.name; } set { me.name = value; } }
        public static int playerID => me.id;
        public static List<Player> players { get; } = new List<Player>();

        public static Player GetPlayer(int id) => id == me.id ? me : null;

        // Only a server started in this process can be reached.
        public static void Connect(string address)
        {
            connected = TNServerInstance.tcpPort >= 0;
            Notify("OnNetworkConnect", connected, connected ? "" : "Unable to connect to " + address);
        }

        public static void StartUDP(int port) { }

        public static void JoinChannel(int channelID, string levelName)
        {
            players.Clear();
            if (connected) players.Add(me);
            Notify("OnNetworkJoinChannel", connected, connected ? null : "Not connected");
        }

        internal static void Notify(string method, params object[] args)
        {
            foreach (var b in UnityEngine.Object.FindObjectsOfType<TNBehaviour>()) Call(b, method, args, false);
        }

        internal static void Call(MonoBehaviour b, string method, object[] args, bool rfcOnly)
        {
            foreach (var m in b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (m.Name == method && m.GetParameters().Length == args.Length && (!rfcOnly || m.IsDefined(typeof(RFC), true)))
                {
                    m.Invoke(b, args);
                    return;
                }
        }
    }

    public class TNObject : MonoBehaviour
    {
        // All players in the channel; with one player per process, Target.Others reaches no one here.
        public void Send(string rfcName, Target target, params object[] objs)
        {
            if (target != Target.All) return;
            foreach (var b in GetComponents<MonoBehaviour>()) TNManager.Call(b, rfcName, objs, true);
        }
    }

    public class TNUdpLobbyClient : MonoBehaviour
    {
        public int remotePort;
    }

    public class TNBehaviour : MonoBehaviour
    {
        public TNObject tno
        {
            get
            {
                var o = GetComponent<TNObject>();
                return o != null ? o : gameObject.AddComponent<TNObject>();
            }
        }
    }
}
