// Stand-in for Unity Netcode for GameObjects (Unity.Netcode), its transport (Unity.Netcode.Transports.UTP)
// and Unity.Collections' fixed strings. Real play between game processes over TCP on loopback: client ids,
// connect/disconnect callbacks, scene loading on every peer, in-scene NetworkBehaviours spawned alike on
// every peer, NetworkVariable/NetworkList sent host -> clients, and RPCs (the methods are rewritten after
// the build by stubs/RpcWeaver to call NetworkBehaviour.__RpcHere first).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using Unity.Collections;
using Unity.Netcode.Transports.UTP;
using UnityEngine;

namespace Unity.Collections
{
    /// <summary>
    /// Unlike the Unity.Collections type, which has a fixed UTF-8 byte capacity, this stub keeps a
    /// string of any length.
    /// </summary>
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
    /// <summary>
    /// ClientRpcParams is empty here, so a ClientRpc cannot be aimed at chosen clients and always
    /// goes to every connected client.
    /// </summary>
    public struct ClientRpcParams { }

    public enum NetworkVariableReadPermission { Everyone, Owner }
    public enum NetworkVariableWritePermission { Server, Owner }

    /// <summary>Ce qu'ont en commun variables et listes réseau : l'objet qui les porte et leur nom.</summary>
    public abstract class NetworkVariableBase
    {
        internal NetworkBehaviour owner;
        internal string name;
        internal abstract object Boxed { get; }
        internal abstract void Receive(JsonElement v, bool raise);
        // L'hôte envoie chaque écriture aux clients.
        protected void Written() { if (owner != null) NetworkManager.Singleton?.SendVariable(this); }
    }

    public class NetworkVariable<T> : NetworkVariableBase
    {
        public delegate void OnValueChangedDelegate(T previous, T current);
        public OnValueChangedDelegate OnValueChanged;
        T value;
        /// <summary>
        /// The read and write permissions are ignored, unlike in Netcode, which enforces them.
        /// Every peer sees the value and any peer may set it, but only a write on the listening
        /// host is sent on, so a client's write stays local.
        /// </summary>
        public NetworkVariable(T value = default, NetworkVariableReadPermission read = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission write = NetworkVariableWritePermission.Server) { this.value = value; }
        public T Value
        {
            get => value;
            set
            {
                var old = this.value; this.value = value;
                if (EqualityComparer<T>.Default.Equals(old, value)) return;
                OnValueChanged?.Invoke(old, value);
                Written();
            }
        }
        internal override object Boxed => NetworkManager.ToWire(value);
        internal override void Receive(JsonElement v, bool raise)
        {
            var old = value; value = (T)NetworkManager.FromWire(v, typeof(T));
            if (raise && !EqualityComparer<T>.Default.Equals(old, value)) OnValueChanged?.Invoke(old, value);
        }
    }

    public class NetworkList<T> : NetworkVariableBase, IEnumerable<T>
    {
        readonly List<T> items = new List<T>();
        public int Count => items.Count;
        public T this[int i] { get => items[i]; set { items[i] = value; Written(); } }
        public void Add(T v) { items.Add(v); Written(); }
        public void Clear() { items.Clear(); Written(); }
        public bool Contains(T v) => items.Contains(v);
        public bool Remove(T v) { var r = items.Remove(v); Written(); return r; }
        public void RemoveAt(int i) { items.RemoveAt(i); Written(); }
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
        internal override object Boxed => items.Select(x => NetworkManager.ToWire(x)).ToList();
        /// <summary>
        /// raise is unused and NetworkList has no change event in this stub, unlike Netcode's
        /// OnListChanged; a received list replaces the whole content.
        /// </summary>
        internal override void Receive(JsonElement v, bool raise)
        {
            items.Clear();
            foreach (var x in v.EnumerateArray()) items.Add((T)NetworkManager.FromWire(x, typeof(T)));
        }
    }

    /// <summary>
    /// NetworkObject is empty in this stub. Spawning and keys are handled instead by NetworkManager
    /// for each NetworkBehaviour in the active scene.
    /// </summary>
    public class NetworkObject : MonoBehaviour { }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;
        public bool IsClient => NetworkManager != null && NetworkManager.IsClient;
        public bool IsHost => NetworkManager != null && NetworkManager.IsHost;
        /// <summary>
        /// Ownership is fixed here: the server owns every object and OwnerClientId is always 0,
        /// whereas in Netcode the owner can be any client.
        /// </summary>
        public bool IsOwner => IsServer;
        public bool IsSpawned => networkKey != null && NetworkManager != null && NetworkManager.IsListening;
        public ulong OwnerClientId => 0;
        public virtual void OnNetworkSpawn() { }
        public virtual void OnNetworkDespawn() { }
        public virtual void OnDestroy() { }

        internal string networkKey;                 // "scène/Type#n", le même sur chaque pair
        internal List<NetworkVariableBase> variables = new List<NetworkVariableBase>();

        /// <summary>
        /// Appelé par l'étape de build (stubs/RpcWeaver) au début de chaque méthode [ServerRpc]/[ClientRpc],
        /// comme le code qu'ajoute le post-processeur de Netcode : vrai = exécuter ici, faux = envoyé ou ignoré.
        /// </summary>
        public bool __RpcHere(string method, object[] args)
        {
            var nm = NetworkManager;
            if (nm != null && nm.receiving == this) { nm.receiving = null; return true; }
            if (nm == null || !nm.IsListening || networkKey == null) return false;
            bool server = method.EndsWith("ServerRpc");
            if (server)
            {
                // RequireOwnership is not checked in this stub, so a ServerRpc sent by any client
                // runs on the host. Netcode by default rejects a ServerRpc from a client that does
                // not own the object.
                if (nm.IsServer) return true;
                nm.SendRpc(this, method, args, toServer: true);
                return false;
            }
            if (!nm.IsServer) return false;             // un ClientRpc appelé sur un client n'a pas d'effet
            nm.SendRpc(this, method, args, toServer: false);
            return true;
        }
    }

    public class NetworkClient { public ulong ClientId; }

    public class NetworkSceneManager
    {
        internal NetworkManager manager;
        /// <summary>L'hôte charge la scène, puis (une fois ses Start faits) la fait charger à chaque client.</summary>
        public void LoadScene(string name, UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            if (!manager.IsServer) return;
            manager.sceneToSend = name;
            UnityEngine.SceneManagement.SceneManager.LoadScene(name);
        }
    }

    /// <summary>
    /// Netcode sur TCP (boucle locale) : une ligne JSON par message. L'hôte (client 0) accepte les clients
    /// (1, 2… dans l'ordre de connexion) ; les messages reçus sont traités sur le fil principal, entre deux images.
    /// </summary>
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
        public NetworkSceneManager SceneManager { get; }

        internal NetworkBehaviour receiving;       // l'objet dont on exécute un appel reçu
        internal string sceneToSend;
        string waitingScene;                       // client : scène demandée par l'hôte, pas encore chargée
        Dictionary<string, JsonElement> waitingSnapshot;
        readonly List<string> heldForScene = new List<string>();
        readonly Dictionary<string, NetworkBehaviour> spawned = new Dictionary<string, NetworkBehaviour>();
        readonly ConcurrentQueue<(Peer peer, string line)> inbox = new ConcurrentQueue<(Peer, string)>();
        readonly List<Peer> peers = new List<Peer>();
        TcpListener listener;
        ulong nextId = 1;

        internal class Peer
        {
            public TcpClient tcp; public StreamWriter writer; public ulong id;
            public void Send(string line) { try { writer.WriteLine(line); writer.Flush(); } catch (Exception) { } }
        }

        public NetworkManager() { SceneManager = new NetworkSceneManager { manager = this }; }

        void Awake()
        {
            if (Singleton == null) Singleton = this;
            DontDestroyOnLoad(gameObject);
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
        }

        UnityTransport Transport => GetComponent<UnityTransport>();

        public bool StartHost()
        {
            if (IsListening) return false;
            try
            {
                // Le jeu demande d'écouter sur toutes les interfaces : ici, la boucle locale seulement.
                listener = new TcpListener(IPAddress.Loopback, Transport.ConnectionData.Port);
                listener.Start();
            }
            catch (Exception e) { Debug.LogError("Netcode : impossible d'écouter sur le port " + Transport.ConnectionData.Port + " : " + e.Message); listener = null; return false; }
            var l = listener;
            new Thread(() =>
            {
                try { while (true) { var tcp = l.AcceptTcpClient(); var p = NewPeer(tcp); inbox.Enqueue((p, null)); Read(p); } }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            IsServer = IsClient = IsListening = true;
            LocalClientId = 0; nextId = 1;
            ConnectedClients[0] = new NetworkClient { ClientId = 0 };
            Debug.Log("Netcode : hôte à l'écoute sur 127.0.0.1:" + Transport.ConnectionData.Port);
            SpawnScene(null);
            OnClientConnectedCallback?.Invoke(0);
            return true;
        }

        public bool StartClient()
        {
            if (IsListening) return false;
            var address = Transport.ConnectionData.Address;
            if (!IPAddress.TryParse(address, out var ip) || !IPAddress.IsLoopback(ip))
            {
                Debug.LogError("Netcode : seule la boucle locale est joignable ici (" + address + ")");
                return false;
            }
            var tcp = new TcpClient();
            // Here StartClient waits up to 5 seconds for the TCP connection and returns false when
            // no host answers. Netcode's StartClient instead returns true and reports a failed
            // connection later through the disconnect callback.
            try { if (!tcp.ConnectAsync(ip, Transport.ConnectionData.Port).Wait(5000)) throw new TimeoutException(); }
            catch (Exception) { tcp.Dispose(); Debug.LogError("Netcode : pas d'hôte sur " + address + ":" + Transport.ConnectionData.Port); return false; }
            var p = NewPeer(tcp);
            new Thread(() => Read(p)) { IsBackground = true }.Start();
            IsClient = IsListening = true;
            return true;
        }

        public void Shutdown()
        {
            try { listener?.Stop(); } catch (Exception) { }
            listener = null;
            lock (peers) { foreach (var p in peers) p.tcp.Dispose(); peers.Clear(); }
            IsServer = IsClient = IsListening = false;
            ConnectedClients.Clear(); spawned.Clear(); heldForScene.Clear();
            sceneToSend = waitingScene = null;
            while (inbox.TryDequeue(out _)) { }
        }

        void OnDestroy()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
            Shutdown();
        }

        Peer NewPeer(TcpClient tcp)
        {
            tcp.NoDelay = true;
            var p = new Peer { tcp = tcp, writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) };
            lock (peers) peers.Add(p);
            return p;
        }

        void Read(Peer p)
        {
            try
            {
                var reader = new StreamReader(p.tcp.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null) inbox.Enqueue((p, line));
            }
            catch (Exception) { }
            inbox.Enqueue((p, ""));    // fin de la connexion
        }

        // ---------------- Envois
        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, Converters = { new Vector3Json() } };
        class Vector3Json : System.Text.Json.Serialization.JsonConverter<Vector3>
        {
            public override Vector3 Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) { var a = JsonSerializer.Deserialize<float[]>(ref r); return new Vector3(a[0], a[1], a[2]); }
            public override void Write(Utf8JsonWriter w, Vector3 v, JsonSerializerOptions o) => JsonSerializer.Serialize(w, new[] { v.x, v.y, v.z });
        }

        internal static object ToWire(object v) => v is FixedString64Bytes || v is FixedString512Bytes ? v.ToString() : v;
        internal static object FromWire(JsonElement e, Type t) =>
            t == typeof(FixedString64Bytes) ? new FixedString64Bytes(e.GetString()) :
            t == typeof(FixedString512Bytes) ? (object)new FixedString512Bytes(e.GetString()) : e.Deserialize(t, json);

        static string Message(params object[] parts) => JsonSerializer.Serialize(parts, json);

        void ToClients(string line) { lock (peers) foreach (var p in peers) if (p.id != 0) p.Send(line); }

        internal void SendVariable(NetworkVariableBase v)
        {
            if (!IsServer || !IsListening || sceneToSend != null) return;  // l'état complet partira avec la scène
            ToClients(Message("var", v.owner.networkKey, v.name, v.Boxed));
        }

        internal void SendRpc(NetworkBehaviour b, string method, object[] args, bool toServer)
        {
            var line = Message("rpc", b.networkKey, method, args);
            if (toServer) { lock (peers) peers.FirstOrDefault()?.Send(line); }
            else if (sceneToSend != null) heldForScene.Add(line);
            else ToClients(line);
        }

        // ---------------- Objets de la scène
        void SpawnScene(Dictionary<string, JsonElement> values)
        {
            var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            var counts = new Dictionary<string, int>();
            var list = new List<NetworkBehaviour>();
            foreach (var b in Engine.AllObjects().SelectMany(g => g.components.OfType<NetworkBehaviour>()).ToList())
            {
                var type = b.GetType().Name;
                counts[type] = counts.TryGetValue(type, out var n) ? n + 1 : 1;
                b.networkKey = scene + "/" + type + "#" + counts[type];
                b.variables.Clear();
                foreach (var f in Engine.ScriptFields(b.GetType()).Where(f => typeof(NetworkVariableBase).IsAssignableFrom(f.FieldType)))
                {
                    var v = (NetworkVariableBase)f.GetValue(b);
                    v.owner = b; v.name = f.Name;
                    b.variables.Add(v);
                    if (values != null && values.TryGetValue(b.networkKey + "." + f.Name, out var e)) v.Receive(e, false);
                }
                spawned[b.networkKey] = b;
                list.Add(b);
            }
            foreach (var b in list) if (b) b.OnNetworkSpawn();
        }

        Dictionary<string, object> Snapshot() =>
            spawned.Values.Where(b => b).SelectMany(b => b.variables).ToDictionary(v => v.owner.networkKey + "." + v.name, v => v.Boxed);

        void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            if (!IsListening) return;
            spawned.Clear();
            if (IsServer) SpawnScene(null);
            else if (waitingScene == scene.name) { SpawnScene(waitingSnapshot); waitingScene = null; }
        }

        // ---------------- Réception, sur le fil principal
        void Update()
        {
            if (IsServer && sceneToSend != null && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == sceneToSend)
            {
                // Les Start de l'hôte sont faits : chaque client charge la scène avec les valeurs actuelles.
                var scene = Message("scene", sceneToSend, Snapshot());
                sceneToSend = null;
                ToClients(scene);
                foreach (var line in heldForScene) ToClients(line);
                heldForScene.Clear();
            }
            while (IsListening && waitingScene == null && inbox.TryDequeue(out var m))
            {
                if (m.line == null) { Accept(m.peer); continue; }
                if (m.line == "") { Lost(m.peer); continue; }
                try { Handle(m.peer, JsonDocument.Parse(m.line).RootElement); }
                catch (Exception e) { Engine.LogException(e is TargetInvocationException t ? t.InnerException : e); }
            }
        }

        void Accept(Peer p)
        {
            p.id = nextId++;
            ConnectedClients[p.id] = new NetworkClient { ClientId = p.id };
            p.Send(Message("hello", p.id));
            ToClients(Message("clients", ConnectedClientsIds));
            p.Send(Message("scene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, Snapshot()));
            Debug.Log("Netcode : client " + p.id + " connecté");
            OnClientConnectedCallback?.Invoke(p.id);
        }

        void Lost(Peer p)
        {
            lock (peers) peers.Remove(p);
            p.tcp.Dispose();
            if (IsServer)
            {
                if (!ConnectedClients.Remove(p.id)) return;
                ToClients(Message("clients", ConnectedClientsIds));
                Debug.Log("Netcode : client " + p.id + " déconnecté");
                OnClientDisconnectCallback?.Invoke(p.id);
            }
            else
            {
                Debug.Log("Netcode : l'hôte a fermé la connexion");
                var id = LocalClientId;
                Shutdown();
                OnClientDisconnectCallback?.Invoke(id);
            }
        }

        void Handle(Peer p, JsonElement m)
        {
            switch (m[0].GetString())
            {
                case "hello":
                    LocalClientId = m[1].GetUInt64();
                    Debug.Log("Netcode : connecté à l'hôte, client " + LocalClientId);
                    OnClientConnectedCallback?.Invoke(LocalClientId);
                    break;
                case "clients":
                    ConnectedClients.Clear();
                    // Clients get the whole id list in this stub, whereas in Netcode
                    // ConnectedClients may only be read on the server.
                    foreach (var id in m[1].EnumerateArray()) ConnectedClients[id.GetUInt64()] = new NetworkClient { ClientId = id.GetUInt64() };
                    break;
                case "scene":
                    var name = m[1].GetString();
                    var values = m[2].EnumerateObject().ToDictionary(x => x.Name, x => x.Value.Clone());
                    spawned.Clear();
                    if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == name) SpawnScene(values);
                    else { waitingScene = name; waitingSnapshot = values; UnityEngine.SceneManagement.SceneManager.LoadScene(name); }
                    break;
                case "var":
                    if (spawned.TryGetValue(m[1].GetString(), out var b) && b)
                        b.variables.FirstOrDefault(v => v.name == m[2].GetString())?.Receive(m[3], true);
                    break;
                case "rpc":
                    if (!spawned.TryGetValue(m[1].GetString(), out var target) || !target) break;
                    var method = target.GetType().GetMethods(Engine.AnyInstance).First(x => x.Name == m[2].GetString());
                    var ps = method.GetParameters();
                    var args = new object[ps.Length];
                    for (int i = 0; i < ps.Length; i++)
                    {
                        args[i] = FromWire(m[3][i], ps[i].ParameterType);
                        if (args[i] is ServerRpcParams sp) { sp.Receive.SenderClientId = p.id; args[i] = sp; }
                    }
                    receiving = target;
                    try { method.Invoke(target, args); } finally { receiving = null; }
                    break;
            }
        }
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        public struct ConnectionAddressData { public string Address; public ushort Port; public string ServerListenAddress; }
        public ConnectionAddressData ConnectionData = new ConnectionAddressData { Address = "127.0.0.1", Port = 7777 };
        /// <summary>
        /// The listen argument is ignored in this stub, unlike UnityTransport, which uses it as the
        /// server listen address.
        /// </summary>
        public void SetConnectionData(string address, ushort port, string listen = null) { ConnectionData.Address = address; ConnectionData.Port = port; }
    }
}
