// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2 }
    public enum NetworkConnectionError
    {
        NoError = 0, AlreadyConnectedToServer = 16, EmptyConnectTarget = -4
    }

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
        public override string ToString() => "0";
    }

    public struct NetworkMessageInfo
    {
    }

    /// <summary>No sockets: InitializeServer and Connect change peerType at once and send the engine's
    /// messages to every object; RPCs sent are logged; the host delivers a remote peer's RPC with ReceiveRPC.</summary>
    public static class Network
    {
        static NetworkPeerType s_PeerType;
        static int s_Port;
        static readonly List<NetworkPlayer> s_Connections = new List<NetworkPlayer>();

        public static NetworkPeerType peerType => s_PeerType;
        public static NetworkPlayer player => new NetworkPlayer { m_Ip = "127.0.0.1", m_Port = s_Port };
        public static int maxConnections { get; set; }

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

    /// <summary>An empty component: the level's NetworkManager carries one.</summary>
    public class NetworkView : Behaviour
    {
    }
}
