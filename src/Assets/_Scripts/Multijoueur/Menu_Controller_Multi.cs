using System;
using System.Collections.Generic;
using System.Collections;
using System.Net.Sockets;
using System.Net;
using System.Net.NetworkInformation;
using UnityEngine;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Menu_Controller_Multi : NetworkBehaviour
{

    /// <summary>
    /// Only the server writes this counter, and every client can read it.
    /// </summary>
    public NetworkVariable<int> ConnectedPlayers = new NetworkVariable<int>(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);

    List<string> messages = new List<string>();
    int maxLines = 13;
    public TMP_Text statusText;  // Toutes les infos sur le Host/Client

    [Header("Utilitaire")]
    [SerializeField] private GameObject duo;  // Panel si 2 joueurs
    [SerializeField] private GameObject uno;   // Panel si 3 ou 4 joueurs
    [SerializeField] private GameObject wait;  // Panel Wait
    [SerializeField] private GameObject clavier;  // Panel Clavier
    [SerializeField] private ToggleGroup nbPlayersGroup;  // Checkbox

    [Header("Configuration Réseau")]
    [SerializeField] private TMP_InputField portInputField; // Zone de remplissage du Port Multijoueur
    [SerializeField] private TMP_InputField ipInputField; // Zone de remplissage de l'IP Multijoueur

    private int requiredPlayers; // Nombre de joueurs requis
    List<ulong> connectedClients = new List<ulong>(); // Liste des clients connectés

    private string currentInput = ""; // Utilitaire pour le clavier, c'est ce qui est saisi
    private int focus; // Utilitaire pour le clavier, c'est ce qui détermine où on va saisir
    private string lastDisplayedIP = ""; // Permet d'éviter de mettre à jour l'IP en boucle sur IPField

    void Start()
    {
        ipInputField.text = GetLocalIPAddress();

        portInputField.text = "7777"; // valeur par défaut
    }
    // Lance le scan des IP
    public void DisplayZeroTier()
    {
        string zeroTierIP = GetZeroTierIPAddress();
        string localIP = GetLocalIPAddress();

        // ZeroTier is tried first, and each address is skipped if it is already shown. Repeated
        // presses therefore alternate: ZeroTier, then local, then ZeroTier again. If neither
        // differs, the field is left unchanged.
        if (!string.IsNullOrEmpty(zeroTierIP) && zeroTierIP != lastDisplayedIP)
        {
            ipInputField.text = zeroTierIP;
            lastDisplayedIP = zeroTierIP;
            return;
        }

        if (!string.IsNullOrEmpty(localIP) && localIP != lastDisplayedIP)
        {
            ipInputField.text = localIP;
            lastDisplayedIP = localIP;
            return;
        }

        Debug.Log("Aucune nouvelle IP à afficher.");
    }

    // focus à 0 IP, à 1 Port
    public void Detect_Focus(int tmpFocus)
    {
        focus = tmpFocus;
        // Changing focus clears the buffer. The next key press replaces the field's text with only
        // the new input.
        currentInput = "";
    }

    // Gère toutes les interactions avec le Panel_Text au réseau
    public void Clavier_OnKeyPress(string key)
    {
        // "EFFACE" acts as backspace. On an empty buffer it does nothing.
        if (key == "EFFACE")
        {
            if (currentInput.Length > 0)
            {
                currentInput = currentInput.Substring(0, currentInput.Length - 1);
            }
        }
        else
        {
            currentInput += key;
        }

        // With a focus other than 0 or 1, keys go into the buffer but no field shows them.
        if (focus == 0)
        {
            ipInputField.text = currentInput;
        }
        else if (focus == 1)
        {
            portInputField.text = currentInput;
        }
    }
    // Permet de vérifier si ZeroTier est bien branché ou pas sur le réseau
    string GetZeroTierIPAddress()
    {
        foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
        {
            // The name test is case-insensitive and matches any name containing "zt". The first
            // IPv4 address of the first matching interface that is up wins.
            if (ni.OperationalStatus == OperationalStatus.Up && (ni.Name.ToLower().Contains("zt") || ni.Description.ToLower().Contains("zerotier")))
            {
                foreach (UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses)
                {
                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        return ip.Address.ToString();
                    }
                }
            }
        }

        // Ajout d'un log si aucune interface ZeroTier n'est trouvée
        foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
        {
            Debug.Log($"{ni.Name} - {ni.Description} - Status: {ni.OperationalStatus}");
        }

        return null;
    }
    // Vérifier la saisie du Port et sa validité
    ushort GetValidatedPort()
    {
        // Trim lets " 7777 " parse as 7777.
        if (ushort.TryParse(portInputField.text.Trim(), out ushort port))
        {
            if (port >= 1024 && port <= 65535) // Vérifie que le port est bien dans la plage valide
                return port;
            else
                Debug.LogError("Port invalide (doit être entre 1024 et 65535) : " + port);
        }
        else
        {
            Debug.LogError("Port non numérique ou vide !");
        }

        // 0 is the failure value that callers test for. The upper bound always holds for a ushort.
        // Examples: "80" gives 0, and "70000" fails to parse and gives 0.
        return 0; // retourne 0 si invalide
    }
    // Vérifie si l'IP entrée est bien mon IP
    bool IsLocalIPAddress(string ip)
    {
        try
        {
            string hostName = Dns.GetHostName();
            // A name resolution failure throws here. It is caught and treated as not local, so the
            // typed IP is used as it is.
            IPAddress[] localIPs = Dns.GetHostEntry(hostName).AddressList;

            foreach (IPAddress localIP in localIPs)
            {
                if (localIP.AddressFamily == AddressFamily.InterNetwork && localIP.ToString() == ip)
                {
                    return true;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning("Échec lors de la vérification IP locale : " + ex.Message);
        }

        return false;
    }
    // Vérifie si l'IP format IPv4 valide
    bool IsValidIPAddress(string ip)
    {
        return IPAddress.TryParse(ip, out IPAddress address) && address.AddressFamily == AddressFamily.InterNetwork;
    }
    // Vérifie la connexion avec le wifi
    string GetLocalIPAddress()
    {
        foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
        {
            // Filtrer les interfaces actives, non loopback, non virtuelles et hors VPN
            if (ni.OperationalStatus == OperationalStatus.Up &&
                ni.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                !ni.Description.ToLower().Contains("virtual") &&
                !ni.Description.ToLower().Contains("vpn"))
            {
                foreach (UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses)
                {
                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ip.Address))
                    {
                        return ip.Address.ToString();
                    }
                }
            }
        }
        // This method never returns null, so Start always fills the IP field.
        return "127.0.0.1";  // Retourne l'adresse de loopback si rien n'est trouvé
    }
    // Vérifie que tous les joueurs attendus sont connectés
    void CheckPlayerCount(ulong clientId)
    {
        // ConnectedClientsList includes the host, so with three required players this matches the
        // host plus two clients.
        if (IsHost && NetworkManager.ConnectedClientsList.Count == requiredPlayers)
        {
            GameManager.Instance.G_NbPlayer = requiredPlayers;
        }
    }

    // Lance la connexion du client
    public void StartClient()
    {
        // IsHost is false before any network session starts, so this branch is also taken when
        // nothing is running yet.
        if (!IsHost) // Seuls les non-host peuvent se connecter
        {
            string ipToConnect = ipInputField.text.Trim();

            if (!IsValidIPAddress(ipToConnect))
            {
                Debug.LogError("IP invalide : " + ipToConnect);
                return;
            }

            ushort port = GetValidatedPort();

            if (port == 0)
            {
                return;
            }

            // Si l'IP saisie est une IP locale, on utilise localhost
            if (IsLocalIPAddress(ipToConnect))
            {
                // A client on the same machine as the host connects through loopback. This works
                // because the host listens on every interface.
                ipToConnect = "127.0.0.1";
            }

            NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Address = ipToConnect;
            NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Port = port;

            wait.SetActive(true);
            clavier.SetActive(false);
            // G_language 0 selects French, and any other value selects English.
            if (GameManager.Instance.G_language == 0) UpdateStatusBefore(" Tentative connexion Client : " + ipToConnect);
            else UpdateStatusBefore(" Client login attempt : " + ipToConnect);

            Debug.Log($"Connexion au serveur {ipToConnect}:{port}");

            if (NetworkManager.Singleton.StartClient())
            {
                if (GameManager.Instance.G_language == 0) UpdateStatusBefore(" Client connecté !");
                else UpdateStatusBefore(" Connected Client !");
            }
            else
            {
                if (GameManager.Instance.G_language == 0) UpdateStatusBefore(" Échec de connexion Client !");
                else UpdateStatusBefore(" Client connection failed !");
            }
        }
        else
        {
            if (GameManager.Instance.G_language == 0) UpdateStatusClientRpc(" Vous êtes déjà l'Hôte...");
            else UpdateStatusClientRpc(" You are already the Host...");
        }
    }

    // Vérifie qu'un Toggle est bien choisis avant de lancer le Host
    public void BeforeCheckStartHost()
    {
        if (!CheckIfToggleGroupIsValid())
        {
            if (GameManager.Instance.G_language == 0) UpdateStatusBefore(" Choisir d'abord un nombre de joueurs.");
            else UpdateStatusBefore(" First choose a number of players.");
            return;
        }

        uno.SetActive(false);
        duo.SetActive(true);
        clavier.SetActive(false);
    }

    // Lance la connexion Host
    public void CheckStartHost()
    {
        ushort port = GetValidatedPort();

        if (port == 0)
        {
            UpdateStatusBefore("Port non valide...");
            return;
        }

        string hostIP = NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Address;

        // Force l'Hôte à écouter sur toutes les interfaces
        NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Address = "0.0.0.0";
        NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Port = port;

        wait.SetActive(true);

        if (!NetworkManager.Singleton.StartHost())
        {
            wait.SetActive(false);
            if (GameManager.Instance.G_language == 0) UpdateStatusBefore(" Échec du démarrage de l'Hôte !");
            else UpdateStatusBefore(" Host start failed !");
            return;
        }
        if (GameManager.Instance.G_language == 0) UpdateStatusClientRpc(" Hôte démarré : " + hostIP);
        else UpdateStatusClientRpc(" Host started : " + hostIP);

        // This is subscribed only after StartHost has succeeded, so a failed start never leaves
        // the handler attached. OnDestroy removes it.
        NetworkManager.Singleton.OnClientConnectedCallback += CheckPlayerCount;
    }

    // Utilitaire pour savoir si un Toggle est choisis
    private bool CheckIfToggleGroupIsValid()
    {
        foreach (Toggle toggle in nbPlayersGroup.ActiveToggles())
        {
            if (toggle.isOn)
            {
                return true;
            }
        }
        return false;
    }

    // Mise à jour du Toggle choisis
    public void ChangeRequiredPlayers(int CheckNbPlayer)
    {
        requiredPlayers = CheckNbPlayer;
    }

    /// <summary>
    /// Sent by the server to every client, including the host. Each one appends the line to its own
    /// status log.
    /// </summary>
    [ClientRpc]
    public void UpdateStatusClientRpc(string newMessage)
    {
        UpdateStatusBefore(newMessage);
    }

    // Met à jour l'affichage des infos de connectivité
    public void UpdateStatusBefore(string newMessage)
    {
        messages.Add(newMessage);
        // Only the last 13 lines are kept. Adding a 14th drops the oldest.
        if (messages.Count > maxLines)
        {
            messages.RemoveAt(0);
        }
        statusText.text = string.Join("\n", messages);
    }

    // Partie Host, on check si le joueur est bien connecté et qu'il est Host ou Client
    public override void OnNetworkSpawn()
    {
        if (IsServer)
        {
            // The host counts itself here, so OnClientConnected adds one only for remote clients.
            // With two players required, the first remote client brings the count to 2 and starts
            // the scene.
            ConnectedPlayers.Value = 1; // Initialisation du compteur de joueurs
            NetworkManager.Singleton.OnClientConnectedCallback += OnClientConnected;
            NetworkManager.Singleton.OnClientDisconnectCallback += OnClientDisconnected;
        }
    }
    // Le NetworkManager survit à ce menu : on retire nos abonnements à sa destruction
    public override void OnDestroy()
    {
        // At shutdown the NetworkManager may already be gone. Unsubscribing is skipped then, and
        // removing a handler that was never added has no effect.
        if (NetworkManager.Singleton != null)
        {
            NetworkManager.Singleton.OnClientConnectedCallback -= CheckPlayerCount;
            NetworkManager.Singleton.OnClientConnectedCallback -= OnClientConnected;
            NetworkManager.Singleton.OnClientDisconnectCallback -= OnClientDisconnected;
        }
        base.OnDestroy();
    }
    // On compte les joueurs et on lance la partie le multi si on atteint le nombre de joueur nécessaire
    void OnClientConnected(ulong clientId)
    {
        if (clientId == NetworkManager.Singleton.LocalClientId) // On affiche quand le Host est bien connecté
        {
            if (GameManager.Instance.G_language == 0) UpdateStatusClientRpc($" Joueur Hôte connecté : ID {clientId}");
            else UpdateStatusClientRpc($" Host player connected : ID {clientId}");
            connectedClients.Add(clientId);
        }

        // The host's own connect callback also arrives here. Skipping the local id keeps the count
        // from including the host twice.
        if (clientId != NetworkManager.Singleton.LocalClientId) // On affiche quand un Client est bien connecté
        {
            if (GameManager.Instance.G_language == 0) UpdateStatusClientRpc($" Joueur Client connecté : ID {clientId}");
            else UpdateStatusClientRpc($" Client player connected : ID {clientId}");
            ConnectedPlayers.Value++;
            connectedClients.Add(clientId);
        }

        if (GameManager.Instance.G_language == 0) UpdateStatusClientRpc($" Joueur connecté ! Total joueurs : {ConnectedPlayers.Value}/{requiredPlayers}");
        else UpdateStatusClientRpc($" Player connected! Total players : {ConnectedPlayers.Value}/{requiredPlayers}");

        // This uses equality, so the scene starts only once, when the count reaches
        // requiredPlayers exactly. A later client pushing the count past it does not trigger it
        // again.
        if (ConnectedPlayers.Value == requiredPlayers) // une fois le bon nombre de joueur atteint on lance la scene
        {
            if (GameManager.Instance.G_language == 0) UpdateStatusClientRpc(" Nombre requis atteint, lancement de la scène...");
            else UpdateStatusClientRpc(" Required number reached, scene starts...");
            GameManager.Instance.G_Multi = true;
            StartCoroutine(WaitBeforeSceneChange());
        }
    }
    // Avant de lancer la scene on vérifie quand même avant que tous les joueurs sont prêt
    private IEnumerator WaitBeforeSceneChange()
    {
        // This short delay runs before the clients check and the scene load.
        yield return new WaitForSeconds(0.5f);  // Ajoute un petit délai pour éviter que les clients perdent la connexion

        if (GameManager.Instance.G_language == 0) UpdateStatusClientRpc(" Vérification des Clients avant lancement...");
        else UpdateStatusClientRpc(" Pre-launch clients check...");
        foreach (ulong clientId in NetworkManager.Singleton.ConnectedClients.Keys)
        {
            if (!NetworkManager.Singleton.ConnectedClients.ContainsKey(clientId))
            {
                if (GameManager.Instance.G_language == 0) UpdateStatusClientRpc($" Client {clientId} n'est pas encore prêt, attente...");
                else UpdateStatusClientRpc($" Client {clientId} not yet ready, waiting...");
                yield return new WaitForSeconds(0.5f);
            }
        }

        if (GameManager.Instance.G_language == 0) UpdateStatusClientRpc(" Tous les Clients sont prêts, lancement de la scène !");
        else UpdateStatusClientRpc(" All Clients are ready, the scene starts!");
        GameManager.Instance.G_Multi = true;
        // The network scene manager loads the scene on the server and all connected clients.
        // Single mode unloads this menu, which destroys this object and runs OnDestroy.
        NetworkManager.Singleton.SceneManager.LoadScene("Gogyo_Multi_Plateau", LoadSceneMode.Single);
    }
    // Si un joueur est déconnecté
    void OnClientDisconnected(ulong clientId)
    {
        // Only ids recorded in OnClientConnected decrement the counter. An unknown id leaves it
        // unchanged.
        if (connectedClients.Contains(clientId))
        {
            connectedClients.Remove(clientId);
            ConnectedPlayers.Value--;

            if (GameManager.Instance.G_language == 0) UpdateStatusClientRpc($" Client {clientId} déconnecté. Clients restants : {string.Join(", ", connectedClients)}");
            else UpdateStatusClientRpc($" Client {clientId} disconnected. Remaining clients : {string.Join(", ", connectedClients)}");
        }
    }

    // Lance le mode de jeu choisi
    public void StartMulti(int num)
    {
        // Modes 1 and 2 are mutually exclusive. Any other value leaves both flags unchanged.
        if (num == 1)
        {
            GameManager.Instance.G_Secret = true;
            GameManager.Instance.G_Extrem = false;
        }
        else if (num == 2)
        {
            GameManager.Instance.G_Extrem = true;
            GameManager.Instance.G_Secret = false;
        }
    }
}
