// Stand-in for Unity Netcode for GameObjects (Unity.Netcode), its transport (Unity.Netcode.Transports.UTP)
// and Unity.Collections' fixed strings. Compile-only for now: nothing is sent over a network yet,
// the peer never listens, so the scripts take their offline paths.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Collections
{
    public struct FixedString64Bytes
    {
        readonly string value;
        public FixedString64Bytes(string s) { value = s ?? ""; }
        public static implicit operator FixedString64Bytes(string s) => new FixedString64Bytes(s);
        public override string ToString() => value ?? "";
        public string Value => ToString();
    }
    public struct FixedString512Bytes
    {
        readonly string value;
        public FixedString512Bytes(string s) { value = s ?? ""; }
        public static implicit operator FixedString512Bytes(string s) => new FixedString512Bytes(s);
        public override string ToString() => value ?? "";
        public string Value => ToString();
    }
}

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute { public bool RequireOwnership = true; }
    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    public struct ServerRpcReceiveParams { public ulong SenderClientId; }
    public struct ServerRpcParams { public ServerRpcReceiveParams Receive; }
    public struct ClientRpcParams { }

    public enum NetworkVariableReadPermission { Everyone, Owner }
    public enum NetworkVariableWritePermission { Server, Owner }

    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previous, T current);
        public OnValueChangedDelegate OnValueChanged;
        T value;
        public NetworkVariable(T value = default, NetworkVariableReadPermission read = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission write = NetworkVariableWritePermission.Server) { this.value = value; }
        public T Value
        {
            get => value;
            set { var old = this.value; this.value = value; if (!EqualityComparer<T>.Default.Equals(old, value)) OnValueChanged?.Invoke(old, value); }
        }
    }

    public class NetworkList<T> : IEnumerable<T>
    {
        readonly List<T> items = new List<T>();
        public int Count => items.Count;
        public T this[int i] { get => items[i]; set => items[i] = value; }
        public void Add(T v) => items.Add(v);
        public void Clear() => items.Clear();
        public bool Contains(T v) => items.Contains(v);
        public bool Remove(T v) => items.Remove(v);
        public void RemoveAt(int i) => items.RemoveAt(i);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class NetworkObject : MonoBehaviour { }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;
        public bool IsClient => NetworkManager != null && NetworkManager.IsClient;
        public bool IsHost => NetworkManager != null && NetworkManager.IsHost;
        public bool IsOwner => IsServer;
        public bool IsSpawned => NetworkManager != null && NetworkManager.IsListening;
        public ulong OwnerClientId => 0;
        public virtual void OnNetworkSpawn() { }
        public virtual void OnNetworkDespawn() { }
    }

    public class NetworkClient { public ulong ClientId; }

    public class NetworkSceneManager
    {
        public void LoadScene(string name, UnityEngine.SceneManagement.LoadSceneMode mode) => UnityEngine.SceneManagement.SceneManager.LoadScene(name);
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }
        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost => IsServer && IsClient;
        public bool IsListening { get; private set; }
        public ulong LocalClientId { get; private set; }
        public readonly Dictionary<ulong, NetworkClient> ConnectedClients = new Dictionary<ulong, NetworkClient>();
        public List<NetworkClient> ConnectedClientsList => ConnectedClients.Values.ToList();
        public List<ulong> ConnectedClientsIds => ConnectedClients.Keys.ToList();
        public event Action<ulong> OnClientConnectedCallback;
        public event Action<ulong> OnClientDisconnectCallback;
        public NetworkSceneManager SceneManager { get; } = new NetworkSceneManager();
        void Awake() { if (Singleton == null) Singleton = this; }
        public bool StartHost() { Debug.Log("Netcode stand-in: network play is not available yet"); return false; }
        public bool StartClient() { Debug.Log("Netcode stand-in: network play is not available yet"); return false; }
        public void Shutdown() { IsServer = IsClient = IsListening = false; ConnectedClients.Clear(); }
        internal void Raise(ulong id, bool connected) { if (connected) OnClientConnectedCallback?.Invoke(id); else OnClientDisconnectCallback?.Invoke(id); }
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        public struct ConnectionAddressData { public string Address; public ushort Port; public string ServerListenAddress; }
        public ConnectionAddressData ConnectionData = new ConnectionAddressData { Address = "127.0.0.1", Port = 7777 };
        public void SetConnectionData(string address, ushort port, string listen = null) { ConnectionData.Address = address; ConnectionData.Port = port; }
    }
}
