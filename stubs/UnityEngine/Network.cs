// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }
    public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
    public enum NetworkConnectionError
    {
        NoError = 0, RSAPublicKeyMismatch = 21, InvalidPassword = 23, ConnectionFailed = 15, TooManyConnectedPlayers = 18,
        ConnectionBanned = 22, AlreadyConnectedToServer = 16, AlreadyConnectedToAnotherServer = -1, CreateSocketOrThreadFailure = -2,
        IncorrectParameters = -3, EmptyConnectTarget = -4, InternalDirectConnectFailed = -5, NATTargetNotConnected = 69,
        NATTargetConnectionLost = 71, NATPunchthroughFailed = 73
    }
    public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
    public enum NetworkStateSynchronization { Off = 0, ReliableDeltaCompressed = 1, Unreliable = 2 }

    /// <summary>Marks a method a remote peer may call by name.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute { }

    /// <summary>A peer: here always this machine.</summary>
    public struct NetworkPlayer
    {
        internal string m_Ip;
        internal int m_Port;
        public string ipAddress => m_Ip ?? "127.0.0.1";
        public int port => m_Port;
        public string externalIP => ipAddress;
        public int externalPort => m_Port;
        public override string ToString() => "0";
    }

    public struct NetworkViewID
    {
        public static NetworkViewID unassigned => default(NetworkViewID);
    }

    public struct NetworkMessageInfo
    {
        public double timestamp => Time.realtimeSinceStartup;
        public NetworkPlayer sender => Network.player;
        public NetworkView networkView => null;
    }

    /// <summary>No sockets: InitializeServer and Connect change peerType at once and send the engine's
    /// messages to every object; RPCs sent are logged; the host delivers a remote peer's RPC with ReceiveRPC.</summary>
    public static class Network
    {
        static NetworkPeerType s_PeerType;
        static int s_Port;
        static readonly List<NetworkPlayer> s_Connections = new List<NetworkPlayer>();

        public static NetworkPeerType peerType => s_PeerType;
        public static bool isServer => s_PeerType == NetworkPeerType.Server;
        public static bool isClient => s_PeerType == NetworkPeerType.Client;
        public static NetworkPlayer player => new NetworkPlayer { m_Ip = "127.0.0.1", m_Port = s_Port };
        public static NetworkPlayer[] connections => s_Connections.ToArray();
        public static int maxConnections { get; set; }
        public static bool isMessageQueueRunning { get; set; } = true;
        public static float sendRate { get; set; } = 15f;
        public static double time => Time.realtimeSinceStartup;
        public static string incomingPassword { get; set; } = "";

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            if (s_PeerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToServer;
            maxConnections = connections;
            s_Port = listenPort;
            s_PeerType = NetworkPeerType.Server;
            EngineHost.Log("Network.InitializeServer: listening on port " + listenPort);
            SendToAll("OnServerInitialized");
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError InitializeServer(int connections, int listenPort)
            => InitializeServer(connections, listenPort, false);

        public static NetworkConnectionError Connect(string IP, int remotePort)
        {
            if (string.IsNullOrEmpty(IP)) return NetworkConnectionError.EmptyConnectTarget;
            if (s_PeerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToServer;
            s_Port = remotePort;
            s_PeerType = NetworkPeerType.Client;
            EngineHost.Log("Network.Connect: connected to " + IP + ":" + remotePort);
            SendToAll("OnConnectedToServer");
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError Connect(string IP, int remotePort, string password) => Connect(IP, remotePort);

        public static void Disconnect() { Disconnect(200); }
        public static void Disconnect(int timeout)
        {
            if (s_PeerType == NetworkPeerType.Disconnected) return;
            s_PeerType = NetworkPeerType.Disconnected;
            s_Connections.Clear();
            EngineHost.Log("Network.Disconnect");
            SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
        }

        public static void SetSendingEnabled(int group, bool enabled) { }
        public static void RemoveRPCs(NetworkPlayer playerToRemove) { }
        public static void DestroyPlayerObjects(NetworkPlayer playerToDestroy) { }

        /// <summary>For the host and tests: an RPC arriving from the remote peer. Calls the [RPC] method of
        /// that name (any access level) on every script of every active object that has it. Returns the number of calls.</summary>
        public static int ReceiveRPC(string name, params object[] args)
        {
            int calls = 0;
            foreach (MonoBehaviour mb in (MonoBehaviour[])Object.FindObjectsOfType(typeof(MonoBehaviour)))
                if (InvokeRPC(mb, name, args)) calls++;
            return calls;
        }

        internal static bool InvokeRPC(MonoBehaviour target, string name, object[] args)
        {
            if (!target) return false;
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.GetCustomAttribute<RPC>() == null) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    var call = new object[ps.Length];
                    int given = args != null ? args.Length : 0;
                    for (int i = 0; i < ps.Length; i++)
                    {
                        if (i < given) call[i] = ConvertArg(args[i], ps[i].ParameterType);
                        else if (ps[i].ParameterType == typeof(NetworkMessageInfo)) call[i] = new NetworkMessageInfo();
                        else call[i] = ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
                    }
                    try { m.Invoke(target, call); }
                    catch (TargetInvocationException e) { Messages.LogException(e.InnerException ?? e); }
                    return true;
                }
            }
            return false;
        }

        static object ConvertArg(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            try { return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture); }
            catch { return value; }
        }

        static void SendToAll(string message, object arg = null)
        {
            foreach (GameObject go in (GameObject[])Object.FindObjectsOfType(typeof(GameObject)))
            {
                if (arg == null) go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
                else go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        internal static void ResetState()
        {
            s_PeerType = NetworkPeerType.Disconnected;
            s_Port = 0;
            s_Connections.Clear();
            maxConnections = 0;
        }
    }

    /// <summary>Sends RPCs: logged; for All/AllBuffered the local [RPC] method is called too.</summary>
    public class NetworkView : Behaviour
    {
        public NetworkStateSynchronization stateSynchronization = NetworkStateSynchronization.ReliableDeltaCompressed;
        public Component observed;
        public int group;
        public NetworkViewID viewID;
        public bool isMine => true;
        public NetworkPlayer owner => Network.player;

        public void RPC(string name, RPCMode mode, params object[] args)
        {
            EngineHost.Log("NetworkView.RPC " + name + " (" + mode + ")" + (args != null && args.Length > 0 ? ": " + string.Join(", ", Array.ConvertAll(args, a => a == null ? "null" : a.ToString())) : ""));
            if (mode == RPCMode.All || mode == RPCMode.AllBuffered)
                foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
                    Network.InvokeRPC(mb, name, args);
        }

        public void RPC(string name, NetworkPlayer target, params object[] args)
        {
            EngineHost.Log("NetworkView.RPC " + name + " (to player " + target.ipAddress + ")");
        }
    }
}
