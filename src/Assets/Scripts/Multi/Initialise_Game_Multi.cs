/*
 * Sets up and runs one networked match: the server randomly picks the players' characters, lays
 * out the board, deals the hands and publishes all of it through network variables and lists. Each
 * client reads that published state in Start to build the same board and its own hand. Both sides
 * then run the same turn loop, GameCycle. The active player's confirmation sets a shared flag, the
 * server gathers acknowledgements from every connected client, and then the server moves the turn
 * on. Further RPC pairs carry usernames, secret objectives, refilled hands and opponents' card
 * counts between the server and the one client that needs them.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System.Linq;

/// <summary>
/// A NetworkBehaviour kept as a scene singleton through Instance; other scripts reach the shared
/// turn state and RPCs through that instance.
/// </summary>
public class Initialise_Game_Multi : NetworkBehaviour
{
    #region Bloc
    [Header("Bloc IA")]
    [SerializeField] private GameObject bigkunIA;
    [SerializeField] private GameObject littlekunIA;
    #endregion

    [Header("Texte")]
    [SerializeField] private GameObject[] Virgule_Left;
    [SerializeField] private GameObject[] Virgule_Right;
    [SerializeField] private TextMeshProUGUI adv_Text;

    [Header("Nb_Cards")]
    [SerializeField] private TextMeshProUGUI[] nb_cards_txt;
    [SerializeField] private GameObject[] nb_cards;
    /// <summary>
    /// Toggled by Display_NbCards so the same button both shows and hides the opponents' card
    /// counts.
    /// </summary>
    [SerializeField] private bool isActive_cards = false;
    /// <summary>
    /// Holds the running auto-hide coroutine so a new display can stop the previous timer before
    /// starting its own.
    /// </summary>
    private Coroutine showNbCardsCoroutine;

    #region VFX
    [Header("VFX")]
    [SerializeField] private GameObject Vfx_nbcards;
    #endregion

    #region Apparition des Cercles
    [Header("Cercles")]
    [SerializeField] private Animator cercleWoods;
    [SerializeField] private Animator cercleWoods_Sh;
    [SerializeField] private Animator cercleFire;
    [SerializeField] private Animator cercleFire_Sh;
    [SerializeField] private Animator cercleEarth;
    [SerializeField] private Animator cercleEarth_Sh;
    [SerializeField] private Animator cercleWaterEcume;
    [SerializeField] private GameObject WaterMousse;
    [Header("Fin de Tour")]
    [SerializeField] private TextMeshProUGUI FindeTour_txt;
    #endregion

    public static Initialise_Game_Multi Instance { get; private set; }

    #region Variables Multijoueurs
    [Header("Multi")]
    public NetworkVariable<int> N_JoueurActif = new NetworkVariable<int>(0);
    /// <summary>
    /// Set to true by the server once the active player has acted. GameCycle waits on it, and the
    /// server clears it before the next turn.
    /// </summary>
    public NetworkVariable<bool> N_ActionEffectuee = new NetworkVariable<bool>(false);
    /// <summary>
    /// Game mode as read by clients: 0 is normal, 1 is secret, 2 is extreme. The server sets it
    /// from its own GameManager flags.
    /// </summary>
    public NetworkVariable<int> Gmode = new NetworkVariable<int>();
    /// <summary>
    /// Sorted character numbers chosen by the server, one per player index, copied into G_Player on
    /// each client.
    /// </summary>
    public NetworkList<int> Gplayer = new NetworkList<int>();
    /// <summary>
    /// The Etat of every board position in the same order as GetPositions, so clients can copy the
    /// server's layout one index at a time.
    /// </summary>
    public NetworkList<int> Gpos = new NetworkList<int>();
    /// <summary>
    /// Card names joined with '|'. At start it holds the five-card hands of players 1 onward. After
    /// CompleterMainJoueurServerRpc it holds only the refilled hand.
    /// </summary>
    public NetworkVariable<FixedString512Bytes> Gcard = new NetworkVariable<FixedString512Bytes>();
    public NetworkVariable<FixedString64Bytes> username0 = new NetworkVariable<FixedString64Bytes>(new FixedString64Bytes(""));
    public NetworkVariable<FixedString64Bytes> username1 = new NetworkVariable<FixedString64Bytes>(new FixedString64Bytes(""));
    public NetworkVariable<FixedString64Bytes> username2 = new NetworkVariable<FixedString64Bytes>(new FixedString64Bytes(""));
    public NetworkVariable<FixedString64Bytes> username3 = new NetworkVariable<FixedString64Bytes>(new FixedString64Bytes(""));
    public NetworkVariable<FixedString64Bytes> username4 = new NetworkVariable<FixedString64Bytes>(new FixedString64Bytes(""));
    /// <summary>
    /// Client ids that have acknowledged the current turn; TousOntConfirme compares its size with
    /// the connected client count.
    /// </summary>
    private HashSet<ulong> confirmations = new HashSet<ulong>();    
    /// <summary>
    /// Set at the end of Start. The server's turn loop waits on it so it never runs before the
    /// board is built.
    /// </summary>
    private bool PlateauPret = false;
    #endregion

    #region INITIALISE
    private void Awake()
    {
        // Only the first instance registers itself and defines the board positions; a later
        // duplicate destroys its whole GameObject.
        if (Instance == null)
        {
            Instance = this;
            GestionPositions.Instance.DefiniePositions();
        }
        else
        {
            Destroy(gameObject);
        }
    }
    void Start()
    {
        Application.targetFrameRate = 60;
        GameManager.Instance.G_Victory = false;
        GameManager.Instance.G_JoueurActif = 0;
        GameManager.Instance.G_Sensei = -5;
        GameManager.Instance.G_PointsparTour = 5;
        GameManager.Instance.G_DoubleKarma = 0;
        GameManager.Instance.G_CarteChoixPlayer = "";
        // The local network client id doubles as this player's index into G_Player and into the
        // username slots.
        GameManager.Instance.G_ChoixPlayerTour = (int)NetworkManager.Singleton.LocalClientId;
        GameManager.Instance.G_NbPlayer = NetworkManager.Singleton.ConnectedClientsList.Count;
        GestionPositions.Instance.ResetPositions();   
        if (IsServer)
        {
            // Secret is checked before extreme, so when both flags are set the published mode is
            // 1. When neither is set, Gmode keeps its default of 0.
            if (GameManager.Instance.G_Secret)
            {
                Gmode.Value = 1;
            }
            else if (GameManager.Instance.G_Extrem)
            {
                Gmode.Value = 2;
            }
        }
        else if (!IsServer)
        {
            // Clients overwrite their local mode flags with the server's choice so both sides run
            // the same rules.
            if (Gmode.Value == 0)
            {
                GameManager.Instance.G_Secret = false;
                GameManager.Instance.G_Extrem = false;
            }
            else if (Gmode.Value == 1)
            {
                GameManager.Instance.G_Secret = true;
                GameManager.Instance.G_Extrem = false;
            }
            else if (Gmode.Value == 2)
            {
                GameManager.Instance.G_Secret = false;
                GameManager.Instance.G_Extrem = true;
            }
        }
        // Each peer, the host included, sends its own pseudo to the server under its client index.
        SetUsernameServerRpc(GameManager.Instance.G_ChoixPlayerTour, GameManager.Instance.BDD_pseudo);
        if (NetworkManager.Singleton.IsServer)
        {
            InitializeGameSettings();
        }
        else
        {
            Debug.Log($"ClientID : {GameManager.Instance.G_ChoixPlayerTour} - Nb Joueurs : {GameManager.Instance.G_NbPlayer}");
            // Clients copy the server's character list and board states instead of generating
            // their own, which keeps every board identical.
            GameManager.Instance.G_Player = new int[Gplayer.Count];
            for (int i = 0; i < Gplayer.Count; i++)
            {
                GameManager.Instance.G_Player[i] = Gplayer[i];
            }
            Debug.Log($"Joueur : {GameManager.Instance.G_Player[GameManager.Instance.G_ChoixPlayerTour]}");
            GestionPositions.Instance.AssignePlaceChakra();
            var positions = GestionPositions.Instance.GetPositions();
            for (int i = 0; i < positions.Count; i++)
            {
                positions[i].Etat = Gpos[i];
            }
            GestionCartes.Instance.InitialiseCartes();
            List<string> receivedCards = Gcard.Value.ToString().Split('|').ToList();
            List<List<string>> playerCards = new List<List<string>>();
            Debug.Log("Nombre de Cartes : " + receivedCards.Count);
            // Splits the flat name list into groups of five, one group per player starting at
            // player 1. With three players, Gcard holds ten names: group 0 belongs to client 1 and
            // group 1 to client 2, hence the playerId - 1 below.
            for (int i = 0; i < receivedCards.Count; i += 5)
            {
                playerCards.Add(receivedCards.Skip(i).Take(5).ToList());
            }            
            int playerId = GameManager.Instance.G_ChoixPlayerTour;
            Debug.Log($"Groupe {playerId}: " + string.Join(", ", playerCards[playerId - 1]));
            GestionCartes.Instance.CreerMainJoueur(playerId, playerCards[playerId - 1]);
        }
        // Maps this peer's player index to its character number; for example, with G_Player
        // [0,3,4], client 1 plays character 3.
        GameManager.Instance.G_ChoixPlayer = GameManager.Instance.G_Player[GameManager.Instance.G_ChoixPlayerTour];
        CerclesAnime();
        foreach (var pos in GestionPositions.Instance.GetPositions())
        {
            // States of 2 and above mark a player on the board. Etat - 2 recovers the character
            // number written by AssignePlaceJoueurs.
            if(pos.Etat > 1)
            {
                PartieLive_Multi.Instance.PositionneJoueurs(pos.Etat - 2, pos.Cercle, pos.CaseIndex, pos.Coordonnees.transform.position);
            }
        }
        PartieSecret.Instance.DisplayActiveBouton();
        DisplayKunBack();
        Display_AdvText();
        PartieChakraKarma_Multi.Instance.Display_Kun_Joueur_A();
        PartieChakraKarma_Multi.Instance.Display_Kun_Joueur_B();
        PartieLive_Multi.Instance.PositionneChakra();
        // The player's own counts go to their personal panel; every other player's counts go to
        // the display for that player's character number.
        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
        {
            var joueur = GestionCartes.Instance.joueurs[i];
            for (int j = 0; j < 5; j++)
            {
                int nombre = joueur.ObtenirNombreDeChakrasParType(j);
                if (i != GameManager.Instance.G_ChoixPlayerTour)
                {
                    PartieChakraKarma_Multi.Instance.UpdateKunText(GameManager.Instance.G_Player[i], j, nombre.ToString());
                }
                else if (i == GameManager.Instance.G_ChoixPlayerTour)
                {
                    PartieChakraKarma_Multi.Instance.UpdateKunJoueurText(j, nombre, 0);
                }
            }
        }
        PartieChakraKarma_Multi.Instance.panel_joueur_off_appli(false);
        PartieChakraKarma_Multi.Instance.Preparation_Karma_Vol(3);
        PartieLive_Multi.Instance.AfficherMainDuJoueur(0, false);
        PartieLive_Multi.Instance.AffichePointsParTour(); 
        // In secret mode every peer asks the server to send out the objectives; the client side of
        // that RPC skips the host.
        if (GameManager.Instance.G_Secret)
        {
            ObjectifSecretServerRpc();
        }
        PlateauPret = true;
        // Clients start their turn loop here. The server's loop is started from OnNetworkSpawn
        // once PlateauPret becomes true.
        if(!IsServer)
        {
            PartieChakraKarma_Multi.Instance.Preparation_Karma_Vol(3);
            StartCoroutine(GameCycle());
        }
    }
    [ServerRpc(RequireOwnership = false)]
    public void SetUsernameServerRpc(int index, string username)
    {
        // Indices 0 to 4 map to the five username variables; any other index is only logged.
        switch (index)
        {
            case 0:
                username0.Value = username;
                break;
            case 1:
                username1.Value = username;
                break;
            case 2:
                username2.Value = username;
                break;
            case 3:
                username3.Value = username;
                break;
            case 4:
                username4.Value = username;
                break;
            default:
                Debug.Log("Invalid character index: " + index);
                break;
        }
    }
    /// <summary>
    /// Any single username change rebuilds the labels for all players. Each pseudo is shown in the
    /// slot of that player's character number, not the player index.
    /// </summary>
    private void OnUsernameChanged(FixedString64Bytes previousValue, FixedString64Bytes newValue)
    {
        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
        {
            string pseudo = "";
            switch (i)
            {
                case 0:
                    pseudo = username0.Value.ToString();
                    break;
                case 1:
                    pseudo = username1.Value.ToString();
                    break;
                case 2:
                    pseudo = username2.Value.ToString();
                    break;
                case 3:
                    pseudo = username3.Value.ToString();
                    break;
                case 4:
                    pseudo = username4.Value.ToString();
                    break;
            }
            PartieLive_Multi.Instance.AfficheFirst_Pseudo(GameManager.Instance.G_Player[i], pseudo);
            Debug.Log($"NUM : {GameManager.Instance.G_Player[i]} - PSEUDO : {pseudo}");
        }
    }
    [ServerRpc(RequireOwnership = false)]
    public void ObjectifSecretServerRpc()
    {
        if (!IsServer) return;
        // Each player's objective dictionary is flattened into parallel key and value arrays so it
        // can travel as RPC parameters.
        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
        {
            Dictionary<int, int> objectifs = GestionMusicsSounds.Instance.GetObjectifSecret(i);
            int[] keys = objectifs.Keys.ToArray();
            int[] values = objectifs.Values.ToArray();
            ObjectifSecretClientRpc(i, keys, values);
        }
    }
    [ClientRpc]
    public void ObjectifSecretClientRpc(int playerId, int[] keys, int[] values)
    {
        // The host already holds the objectives it assigned, so only remote clients rebuild and
        // store them.
        if (IsServer) return;

        Dictionary<int, int> objectifs = new Dictionary<int, int>();
        // Keys and values line up by index because both arrays came from the same dictionary's
        // Keys and Values.
        for (int i = 0; i < keys.Length; i++)
        {
            objectifs[keys[i]] = values[i];
        }
        GestionMusicsSounds.Instance.PutObjectifSecret(playerId, objectifs);
    }
    /// <summary>
    /// Server-side setup: the character draw, the chakra placement and the deal, each published
    /// through Gplayer, Gpos and Gcard before clients read them in Start.
    /// </summary>
    private void InitializeGameSettings()
    {
        AssignePlaceJoueurs();
        GestionPositions.Instance.AssignePlaceChakra();
        List<GestionPositions.Position> position = GestionPositions.Instance.GetPositions();
        Gpos.Clear();
        foreach (var pos in position)
        {
            Gpos.Add(pos.Etat);
        }
        GestionCartes.Instance.InitialiseCartes();
        string bufferMulti = "";
        // Starts at player 1, so the host's own hand is not published; each other player
        // contributes exactly five names in player order.
        for (int i = 1; i < GameManager.Instance.G_NbPlayer; i++)
        {
            GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[i];
            for (int j = 0; j < 5; j++)
            {
                if (!string.IsNullOrEmpty(bufferMulti))
                    bufferMulti += "|";
                bufferMulti += joueur.Main[j].Nom;
            }
        }
        Gcard.Value = bufferMulti;
        if (GameManager.Instance.G_Secret)
        {
            GestionMusicsSounds.Instance.AssigneObjectifSecret();
        }
    }
    /// <summary>
    /// G_Circle enables or disables the circle animators and the water foam together; language 0
    /// gives French text and language 1 gives English.
    /// </summary>
    private void CerclesAnime()
    {
        cercleWoods.GetComponent<Animator>().enabled = GameManager.Instance.G_Circle;
        cercleWoods_Sh.GetComponent<Animator>().enabled = GameManager.Instance.G_Circle;
        cercleFire.GetComponent<Animator>().enabled = GameManager.Instance.G_Circle;
        cercleFire_Sh.GetComponent<Animator>().enabled = GameManager.Instance.G_Circle;
        cercleEarth.GetComponent<Animator>().enabled = GameManager.Instance.G_Circle;
        cercleEarth_Sh.GetComponent<Animator>().enabled = GameManager.Instance.G_Circle;
        cercleWaterEcume.GetComponent<Animator>().enabled = GameManager.Instance.G_Circle;
        WaterMousse.SetActive(GameManager.Instance.G_Circle);
        if (GameManager.Instance.G_language == 0)
        {
            FindeTour_txt.text = "fin de tour";
        }
        else if (GameManager.Instance.G_language == 1)
        {
            FindeTour_txt.text = "end of turn";
        }
    }
    public override void OnNetworkSpawn()
    {
        // Only the server waits for the board before starting the turn loop. Every peer subscribes
        // to all five username variables.
        if (IsServer)
        {
            StartCoroutine(AttenteDebutPartie());
        }        
        username0.OnValueChanged += OnUsernameChanged;
        username1.OnValueChanged += OnUsernameChanged;
        username2.OnValueChanged += OnUsernameChanged;
        username3.OnValueChanged += OnUsernameChanged;
        username4.OnValueChanged += OnUsernameChanged;
    }
    IEnumerator AttenteDebutPartie()
    {
        yield return new WaitUntil(() => PlateauPret);
        StartCoroutine(GameCycle());
    }
    /// <summary>
    /// Runs on every peer until G_Victory. Each pass reads the active index, resets the turn points
    /// to 5, highlights that player, and unlocks the local controls only on the active player's
    /// peer.
    /// </summary>
    IEnumerator GameCycle()
    {
        while (!GameManager.Instance.G_Victory)
        {
            int joueurActif = N_JoueurActif.Value;
            GameManager.Instance.G_JoueurActif = joueurActif;
            Debug.Log($"[SERVER] Début du tour du joueur {joueurActif}");
            GameManager.Instance.G_PointsparTour = 5;
            PartieLive_Multi.Instance.AffichePointsParTour();
            PartieLive_Multi.Instance.ContourWhitePerso(joueurActif);
            if (joueurActif == GameManager.Instance.G_ChoixPlayerTour)
            {
                PartieChakraKarma_Multi.Instance.Display_Kun_Joueur_Color(1);
                PartieChakraKarma_Multi.Instance.Preparation_Karma_Vol(0);
                PartieLive_Multi.Instance.RetourMenuAnimation(true);
                PartieLive_Multi.Instance.Test_Victory(GameManager.Instance.G_ChoixPlayerTour);
            }
            // Blocks until the server sets the shared flag through ConfirmerActionServerRpc.
            yield return new WaitUntil(() => N_ActionEffectuee.Value); // Attente
            Debug.Log($"[SERVER] Fin du tour du joueur {joueurActif}");
            if (joueurActif == GameManager.Instance.G_ChoixPlayerTour)
            {
                PartieLive_Multi.Instance.RetourMenuAnimation(false);
                PartieChakraKarma_Multi.Instance.Display_Kun_Joueur_Color(0);
            }
            PartieLive_Multi.Instance.ContourBlackPerso(joueurActif);
            // The server waits until every connected client has acknowledged the turn. Clients
            // instead wait until the server clears the flag, which marks the end of that wait.
            if (IsServer)
            {
                yield return new WaitUntil(TousOntConfirme);
            }
            else
            {
                yield return new WaitUntil(() => !N_ActionEffectuee.Value); // Attente que le serveur ait remis le drapeau avant le tour suivant
            }
            Debug.Log("[CYCLE] Tous les clients ont confirmé !");
            ResetConfirmations();
            if (IsServer)
            {
                N_ActionEffectuee.Value = false;
                // Wraps the turn around: with three players, index 2 is followed by 0.
                N_JoueurActif.Value = (N_JoueurActif.Value + 1) % GameManager.Instance.G_NbPlayer; // Passer au joueur suivant
                Debug.Log($"[CYCLE] Nouveau joueur actif : {N_JoueurActif.Value}");
            }
            if (joueurActif == GameManager.Instance.G_ChoixPlayerTour)
            {
                PartieChakraKarma_Multi.Instance.Preparation_Karma_Vol(3);
            }
            yield return new WaitForSecondsRealtime(0.2f);
        }
        Debug.Log("[SERVER] Fin de la partie !");
    }
    /// <summary>
    /// Accepts the end of a turn only while the flag is still false, so repeated calls within one
    /// turn have no further effect. It records the server's own client id and asks the remote
    /// clients to acknowledge.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void ConfirmerActionServerRpc()
    {
        if (!IsServer)
        {
            Debug.LogWarning("Tentative d'appel ConfirmerActionServerRpc depuis un client !");
            return;
        }
        Debug.Log($"[SERVER] Confirmation reçue de Client {NetworkManager.Singleton.LocalClientId}");
        if (!N_ActionEffectuee.Value) // Vérifier si l'action a bien été validée
        {
            N_ActionEffectuee.Value = true;
            confirmations.Add(NetworkManager.Singleton.LocalClientId);
            ConfirmerActionClientRpc();
        }
    }
    [ClientRpc]
    public void ConfirmerActionClientRpc()
    {
        // The host skips this because its own id was already added in ConfirmerActionServerRpc.
        if (!IsClient || IsServer) return;
        StartCoroutine(AttenteEtConfirmation());
    }
    IEnumerator AttenteEtConfirmation()
    {
        // Waits until the flag change has reached this client before acknowledging, so the server
        // counts only clients that see the finished turn.
        yield return new WaitUntil(() => N_ActionEffectuee.Value);
        ConfirmerReceptionServerRpc();
    }
    [ServerRpc(RequireOwnership = false)]
    public void ConfirmerReceptionServerRpc(ServerRpcParams rpcParams = default)
    {
        if (!IsServer) return;
        // The sender id comes from the RPC metadata. Because a HashSet is used, duplicate
        // acknowledgements from one client count once.
        confirmations.Add(rpcParams.Receive.SenderClientId);
        Debug.Log($"[SYNC] Client {rpcParams.Receive.SenderClientId} a confirmé !");
    }
    public void ResetConfirmations()
    {
        confirmations.Clear();
    }
    /// <summary>
    /// True only on the server, and only when the number of acknowledgements equals the number of
    /// connected clients, the host included.
    /// </summary>
    public bool TousOntConfirme()
    {
        if (!IsServer) return false;
        Debug.Log($"[SYNC] Confirmations reçues : {confirmations.Count} / {NetworkManager.Singleton.ConnectedClientsIds.Count}");
        return confirmations.Count == NetworkManager.Singleton.ConnectedClientsIds.Count;
    }
    /// <summary>
    /// Refills the given player's hand on the server and publishes its five card names in Gcard,
    /// replacing the initial deal string.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void CompleterMainJoueurServerRpc(int playerId)
    {
        if (!IsServer) return;
        GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[playerId];
        GestionCartes.Instance.CompleterMainJoueur(playerId);
        string bufferMulti = "";
        Gcard.Value = "";
        for (int i = 0; i < 5; i++)
        {
            if (!string.IsNullOrEmpty(bufferMulti))
                bufferMulti += "|";
            bufferMulti += joueur.Main[i].Nom;
        }
        Gcard.Value = bufferMulti;
        Debug.Log("Avant assignation Gcard.Value : " + Gcard.Value.ToString());
        StartCoroutine(VerifierMiseAJour(playerId, bufferMulti));
    }
    /// <summary>
    /// Waits until Gcard reads back the expected string, adds a short real-time pause, then tells
    /// clients to rebuild the hand.
    /// </summary>
    IEnumerator VerifierMiseAJour(int playerId, string attendu)
    {
        yield return new WaitUntil(() => Gcard.Value.ToString() == attendu);
        yield return new WaitForSecondsRealtime(0.1f);
        Debug.Log("Mise à jour confirmée, envoi au client...");
        AfficherMainJoueurClientRpc(playerId);
    }
    IEnumerator PauseMode(float pause)
    {
        yield return new WaitForSecondsRealtime(pause);
        Debug.Log("Pause de mise en place client...");
    }
    [ClientRpc]
    public void AfficherMainJoueurClientRpc(int playerId)
    {
        // Every client receives the call, but only the peer whose index matches rebuilds its hand
        // from Gcard and sets waitandsee.
        if (GameManager.Instance.G_ChoixPlayerTour == playerId)
        {
            List<string> receivedMain = Gcard.Value.ToString().Split('|').ToList();
            Debug.Log("Après assignation de Gcard.Value : " + string.Join(", ", receivedMain));
            GestionCartes.Instance.CreerMainJoueur(playerId, receivedMain);
            PartieLive_Multi.Instance.waitandsee = true;
        }
    }
    public void DisplayKunBack()
    {
        // Fewer than four players shows the small opponent figure; four or more shows the large
        // one.
        if (GameManager.Instance.G_NbPlayer < 4)
        {
            littlekunIA.SetActive(true);
        }
        else
        {
            bigkunIA.SetActive(true);
        }
    }
    public void Display_AdvText()
    {
        // Uses the plural label when there are more than two players. Virgule_Left and
        // Virgule_Right are indexed by language, so G_language must be a valid index into both.
        if (GameManager.Instance.G_NbPlayer > 2)
        {
            if (GameManager.Instance.G_language == 0)
            {
                adv_Text.text = "adversaires";
            }
            else if (GameManager.Instance.G_language == 1)
            {
                adv_Text.text = "adversaries";
            }
        }
        else
        {
            if (GameManager.Instance.G_language == 0)
            {
                adv_Text.text = "adversaire";
            }
            else if (GameManager.Instance.G_language == 1)
            {
                adv_Text.text = "adversary";
            }
        }
        Virgule_Left[GameManager.Instance.G_language].SetActive(true);
        Virgule_Right[GameManager.Instance.G_language].SetActive(true);
    }
    /// <summary>
    /// Draws distinct character numbers from 0 to 4 and sorts them. For example, drawing 3, 0 and 4
    /// gives [0,3,4], which sets positions 0, 3 and 4 on circle 0 to states 2, 5 and 6.
    /// </summary>
    public void AssignePlaceJoueurs()
    {
        System.Random rnd = new System.Random();
        HashSet<int> selectedPlayers = new HashSet<int>();

        GameManager.Instance.G_Player = new int[GameManager.Instance.G_NbPlayer];

        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
        {
            int playerNumber;
            do
            {
                playerNumber = rnd.Next(0, 5);
            } while (selectedPlayers.Contains(playerNumber));

            GameManager.Instance.G_Player[i] = playerNumber;
            selectedPlayers.Add(playerNumber);
        }

        System.Array.Sort(GameManager.Instance.G_Player);

        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
        {
            GestionPositions.Instance.ChangeEtat(GameManager.Instance.G_Player[i], 0, GameManager.Instance.G_Player[i] + 2);
        }
        GameManager.Instance.G_ChoixPlayer = GameManager.Instance.G_Player[0];
        Gplayer.Clear();
        foreach (var numjoueur in GameManager.Instance.G_Player)
        {
            Gplayer.Add(numjoueur);
        }
    }
    /// <summary>
    /// Each call flips the display. Showing it restarts the five-second auto-hide, and hiding it
    /// clears the counters at once.
    /// </summary>
    public void Display_NbCards()
    {
        isActive_cards = !isActive_cards;
        if (isActive_cards)
        {
            if (showNbCardsCoroutine != null)
            {
                StopCoroutine(showNbCardsCoroutine);
            }
            Vfx_nbcards.SetActive(isActive_cards);            
            showNbCardsCoroutine = StartCoroutine(Show_NbCards());
        }
        else
        {
            Cache_NbCards();
        }
    }
    /// <summary>
    /// Hides every opponent's counter by character number and turns off the effect; the local
    /// player's own slot is left untouched.
    /// </summary>
    public void Cache_NbCards()
    {
        isActive_cards = false;
        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
        {
            if (i != GameManager.Instance.G_ChoixPlayerTour)
            {
                nb_cards[GameManager.Instance.G_Player[i]].SetActive(false);
            }
        }
        Vfx_nbcards.SetActive(isActive_cards);
    }
    /// <summary>
    /// Plays a sound, asks the server for live hand sizes, then hides the counters after five
    /// seconds.
    /// </summary>
    private IEnumerator Show_NbCards()
    {
        GestionMusicsSounds.Instance.PlaySound(16);
        Show_NbCardsServerRpc(GameManager.Instance.G_ChoixPlayerTour);
        yield return new WaitForSeconds(5f);
        Cache_NbCards();
    }
    [ServerRpc(RequireOwnership = false)]
    private void Show_NbCardsServerRpc(int playerId)
    {
        if (!IsServer) return;
        // Hand sizes are read on the server, where every player's hand is kept, and sent as one
        // array indexed by player.
        int[] gnbcard = new int[GameManager.Instance.G_NbPlayer];
        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
        {
            GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[i];           
            gnbcard[i] = joueur.Main.Count;
            Debug.Log("Nb Card (Server) : " + gnbcard[i]);
        }
        Show_NbCardsClientRpc(playerId, gnbcard);
    }
    [ClientRpc]
    private void Show_NbCardsClientRpc(int playerId, int[] gnbCardArray)
    {
        // The ClientRpc goes to every client; only the requesting player shows the counts.
        if (GameManager.Instance.G_ChoixPlayerTour != playerId)
        {
            return;
        }
        for (int i = 0; i < gnbCardArray.Length; i++)
        {
            if (i != GameManager.Instance.G_ChoixPlayerTour)
            {
                int index = GameManager.Instance.G_Player[i];
                // Skips any character number outside the counter arrays.
                if (index >= 0 && index < nb_cards.Length && index < nb_cards_txt.Length)
                {
                    nb_cards[index].SetActive(true);
                    nb_cards_txt[index].text = gnbCardArray[i].ToString();
                }
            }
        }
    }
    #endregion   
    /// <summary>
    /// Groups a board position's circle, cell index and state into a single value.
    /// </summary>
    public struct PositionData
    {
        public int Cercle;
        public int CaseIndex;
        public int Etat;

        public PositionData(int cercle, int caseIndex, int etat)
        {
            Cercle = cercle;
            CaseIndex = caseIndex;
            Etat = etat;
        }
    }
}
