// Stand-in for the Unity 4 engine's legacy networking and master server (UnityEngine), all in this process:
// other players exist only as the host plays them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Everything stays in this process: RPCs and network instantiations are only recorded in
    /// Engine.sent, and server, connection and host-list callbacks are queued on Engine.later
    /// rather than arriving from a network.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute
    {
    }

    public enum RPCMode { Server, Others, All, OthersBuffered, AllBuffered }

    public struct NetworkPlayer
    {
        readonly int _index;
        public NetworkPlayer(int index) { _index = index; }
        public override string ToString() { return _index.ToString(); }
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a._index == b._index; }
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a._index != b._index; }
        public override bool Equals(object o) { return o is NetworkPlayer && (NetworkPlayer)o == this; }
        public override int GetHashCode() { return _index; }
    }

    public class NetworkView : Behaviour
    {
        public NetworkPlayer owner;
        public bool isMine { get { return owner == Network.player; } }

        /// <summary>Runs here for All and AllBuffered; every call is recorded as sent to the other players.</summary>
        public void RPC(string name, RPCMode mode, params object[] args)
        {
            Engine.sent.Add(name + "(" + string.Join(", ", args) + ") " + mode);
            if (mode == RPCMode.All || mode == RPCMode.AllBuffered) Engine.Receive(this, name, args);
        }
    }

    public static class Network
    {
        public static NetworkPlayer player { get; private set; }
        public static bool isServer { get; private set; }

        /// <summary>
        /// connections, listenPort and useNat are ignored and nothing listens, unlike Unity, which
        /// opens a server socket.
        /// </summary>
        public static void InitializeServer(int connections, int listenPort, bool useNat)
        {
            isServer = true;
            player = new NetworkPlayer(0);
            Engine.later.Add(() => Engine.Broadcast("OnServerInitialized"));
        }

        /// <summary>The players already in the room hold the numbers below ours.</summary>
        public static void Connect(HostData host)
        {
            player = new NetworkPlayer(host.connectedPlayers);
            Engine.later.Add(() => Engine.Broadcast("OnConnectedToServer"));
        }

        /// <summary>
        /// Only isServer is cleared: player keeps its number and no disconnect message is
        /// broadcast, unlike Unity.
        /// </summary>
        public static void Disconnect() { isServer = false; }

        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            Object copy = Object.Instantiate(prefab, position, rotation);
            ((NetworkView)((GameObject)copy).GetComponent(typeof(NetworkView))).owner = player;
            Engine.sent.Add("Instantiate(" + prefab.name + ", " + position + ")");
            return copy;
        }

        internal static void Reset()
        {
            isServer = false;
            player = new NetworkPlayer(0);
        }
    }

    public class HostData
    {
        public string gameName;
        public int connectedPlayers;
    }

    public enum MasterServerEvent { HostListReceived }

    /// <summary>The rooms registered in this process and those the host adds for other players; one game only.</summary>
    public static class MasterServer
    {
        public static readonly List<HostData> hosts = new List<HostData>();
        static HostData _registered;

        public static void RegisterHost(string gameTypeName, string gameName)
        {
            _registered = new HostData { gameName = gameName, connectedPlayers = 1 };
            hosts.Add(_registered);
        }

        public static void UnregisterHost() { hosts.Remove(_registered); }
        public static void RequestHostList(string gameTypeName) { Engine.later.Add(() => Engine.Broadcast("OnMasterServerEvent", MasterServerEvent.HostListReceived)); }
        public static HostData[] PollHostList() { return hosts.ToArray(); }
    }
}
