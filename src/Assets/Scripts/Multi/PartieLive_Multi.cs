/*
 * Runs the networked board and card display of a match on Unity Netcode: pawns moving round five
 * rings of twelve cells, played and discarded cards, chakra tokens taken and returned, the winner,
 * and the session shutdown. Most actions make one round trip: a local method calls a ServerRpc
 * with RequireOwnership false, the server relays a ClientRpc, and the clients then update
 * GestionPositions, GestionCartes, GameManager and their UI. A cell is named by (cercle,
 * caseIndex) or by the flat number cercle * 12 + caseIndex, which also names board anchors and
 * chakra objects. GameManager.Instance.positionOnChakra carries candidate chakra cells from
 * VerifieSiChakra to the collecting methods.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using static PartieChakraKarma_Multi;
using static PartieSecret;
using static GestionCartes;
using static GestionPositions;
using UnityEngine.UI;
using Unity.Netcode;
using static GestionMusicsSounds;

/// <summary>
/// Per-scene singleton. Seat numbers (G_ChoixPlayerTour, G_JoueurActif, playerId) are mapped to
/// character numbers through GameManager.Instance.G_Player before they index the per-character
/// arrays below. An RPC's seat argument is compared with G_ChoixPlayerTour to tell the local client
/// from the others.
/// </summary>
public class PartieLive_Multi : NetworkBehaviour
{
    /// <summary>
    /// Set in Awake to the first copy that wakes; a later copy destroys its own GameObject and
    /// leaves Instance on the first.
    /// </summary>
    public static PartieLive_Multi Instance { get; private set; }

    [Header("Chakra")]
    [SerializeField] GameObject[] chakra;

    [Header("Panel Cards")]
    [SerializeField] Transform trash_main;
    /// <summary>
    /// Repositionne_Main applies the hand fan only when this GameObject is named "Panel_Main".
    /// </summary>
    [SerializeField] Transform panel_main;
    /// <summary>
    /// Shows the card being played; during a double karma it holds both cards, one on the left and
    /// one on the right.
    /// </summary>
    [SerializeField] Transform panel_choix;
    /// <summary>
    /// Discard pile; Repositionne_Main recognises it only by the name "Panel_Defausse".
    /// </summary>
    [SerializeField] Transform panel_defausse;
    /// <summary>
    /// Parent of the chakra tokens on the board. Each child is named by its flat cell number, so
    /// RecupereChakraClientRpc can find it with Find.
    /// </summary>
    [SerializeField] Transform parentchakra;

    [Header("Camera")]
    [SerializeField] GameObject decor;

    [Header("Explain Cards")]
    [SerializeField] TextMeshProUGUI cardDisplay;

    [Header("Total Points")]
    [SerializeField] TextMeshProUGUI totPointsDisplay;
    /// <summary>
    /// Shows "+" followed by the double karma value next to the first card of a double karma.
    /// </summary>
    [SerializeField] TextMeshProUGUI totPointsDoubleKarma;
    /// <summary>
    /// Receives the "On_Off" trigger from TotPointsScale.
    /// </summary>
    [SerializeField] Animator totPointsScale;

    [Header("Question")]
    [SerializeField] GameObject questionMark;
    /// <summary>
    /// Parent of every live marker; Efface_QuestionMark clears all its children at once.
    /// </summary>
    [SerializeField] Transform ref_questionMark;
    /// <summary>
    /// Tint used for chakra-choice markers and for the message shown when no card in the hand can
    /// be played.
    /// </summary>
    [SerializeField] Color newColor;

    [Header("Toggle")]
    [SerializeField] Toggle ToggleExplain;
    /// <summary>
    /// Background of the explanation text, shown while G_ExplainCard is on.
    /// </summary>
    [SerializeField] GameObject ExplainBack;

    [Header("Player")]
    [SerializeField] GameObject[] player;
    [SerializeField] Transform parentplayer;

    [Header("Player Animation")]
    [SerializeField] Animator[] playeranimator;
    [SerializeField] Animator[] playeranimatoroutline;

    [Header("Head Outline")]
    [SerializeField] Image[] head_outline;

    [Header("Positions CaseIndex")]
    [SerializeField] Transform parentPositions;

    [Header("Gogyo Animation")]
    [SerializeField] Animator retourMenu;

    [Header("Question Mark")]
    public QuestionMarkCliquee questionMarkCliquee;

    [Header("Pseudo")]
    [SerializeField] TextMeshPro[] Pseudo_txt;
    [SerializeField] TextMeshPro[] Pseudo_Outline_txt;
    /// <summary>
    /// Gate for AttendreAffichageClient: the redraw of the local hand waits until this becomes
    /// true.
    /// </summary>
    public bool waitandsee = false;
    /// <summary>
    /// Last explanation coroutine started, kept so that DisplayExplain can stop it before starting
    /// a new one.
    /// </summary>
    Coroutine displayExplainCoroutine;
    /// <summary>
    /// Static counter shared by all instances, used only to give each marker a distinct name;
    /// nothing in this class resets it.
    /// </summary>
    private static int instanceCount = 0;
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Fires the "On_Off" trigger on the points counter; the states that trigger moves between are
    /// defined in the Animator.
    /// </summary>
    public void TotPointsScale()
    {
        totPointsScale.SetTrigger("On_Off");
    }

    /// <summary>
    /// Sets the same sortingOrder on the body and outline sprites of character numjoueur, skipping
    /// either one if it has no SpriteRenderer. VictoireClientRpc passes 65 for the winner.
    /// </summary>
    public void ChangeLayer(int layer, int numjoueur)
    {
        // Changer sortingOrder du SpriteRenderer sur l'objet cliqué
        SpriteRenderer spriteRenderer = playeranimator[numjoueur].GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            spriteRenderer.sortingOrder = layer;
        }
        // Changer sortingOrder du SpriteRenderer sur l'objet cliqué
        SpriteRenderer spriteRendererOutline = playeranimatoroutline[numjoueur].GetComponent<SpriteRenderer>();
        if (spriteRendererOutline != null)
        {
            spriteRendererOutline.sortingOrder = layer;
        }
    }

    public void WriteSafe(List<int> list, int index, int value)
    {
        // Grows the list with zeros until index exists, then writes value. For example, an empty
        // list with index 2 and value 29 becomes [0, 0, 29], while an existing slot is simply
        // overwritten.
        while (list.Count <= index)
        {
            list.Add(0); // Ajouter des zéros pour remplir l'index.
        }

        list[index] = value; // Définit la valeur à l'index demandé.
    }

    //FERME NETWORK
    [ServerRpc(RequireOwnership = false)]
    public void RequestEndGameServerRpc()
    {
        // Envoyer une notification à tous les clients
        if (IsServer)
        {
            // Any client can call this because ownership is not required. The server tells every
            // client to leave, then starts its own exit.
            NotifyClientsToEndClientRpc();
            StartCoroutine(DelayedExit());
        }
    }

    [ClientRpc]
    private void NotifyClientsToEndClientRpc()
    {
        // The host also receives this ClientRpc, so the IsServer test keeps it from starting a
        // second DelayedExit.
        if (!IsServer)
        {
            StartCoroutine(DelayedExit());
        }
    }


    /// <summary>
    /// Shuts Netcode down and waits one frame, then 0.2 s. It then destroys the NetworkManager
    /// GameObject, waits 0.3 s more and loads the menu scene. The null tests let it go on if the
    /// manager is already gone.
    /// </summary>
    private IEnumerator DelayedExit()
    {

        // SHUTDOWN NETWORK
        if (NetworkManager.Singleton != null)
        {
            NetworkManager.Singleton.Shutdown();
            yield return null; // attendre un frame pour laisser Netcode fermer
        }

        // Attendre un petit délai avant de continuer
        yield return new WaitForSeconds(0.2f);

        // Puis détruis l'objet si ce n'est pas déjà fait
        if (NetworkManager.Singleton != null)
        {
            Destroy(NetworkManager.Singleton.gameObject);
        }


        // Attendre un délai pour permettre un arrêt propre
        yield return new WaitForSeconds(0.3f);

        // LoadScene finds the scene by name only if it is listed in the build settings.
        SceneManager.LoadScene("Gogyo_Menu");
    }

    //MENU
    public void RetourMenuAnimation(bool inout)
    {
        // true plays "In", which VictoireClientRpc uses; false plays "Out".
        if (inout)
        {
            retourMenu.SetTrigger("In");
        }
        else
        {
            retourMenu.SetTrigger("Out");
        }
    }

    //CHAKRA
    public void RechercherCoordonnees(List<GestionPositions.Position> positions)
    {
        // Matches each position to the anchor named after its flat number by scanning the anchor
        // children; for example, cercle 2 and caseIndex 5 look for "Pos_29". It must run before
        // anything reads Coordonnees, such as PositionneChakra and BougePerso.
        foreach (var position in positions)
        {
            foreach (Transform child in parentPositions)
            {
                if (child.name == $"Pos_{position.Cercle * 12 + position.CaseIndex}")
                {
                    position.Coordonnees = child.gameObject;
                    break;
                }
            }

            if (position.Coordonnees == null)
            {
                Debug.LogError($"Le GameObject pour la position {position.Cercle * 12 + position.CaseIndex} est introuvable !");
            }
        }
    }
    //AJOUTE UN CONTOUR BLANC AU PERSO
    public void ContourWhitePerso(int indicejoueur)
    {
        // indicejoueur is a seat; G_Player turns it into the character whose sprite outline and
        // head ring turn white. VictoireClientRpc uses this for the winner.
        Debug.Log("Color White pour  : " + indicejoueur);
        SpriteRenderer sp = playeranimatoroutline[GameManager.Instance.G_Player[indicejoueur]].gameObject.GetComponent<SpriteRenderer>();
        if (sp != null)
        {
            sp.color = Color.white;
        }
        head_outline[GameManager.Instance.G_Player[indicejoueur]].color = Color.white;
    }
    //AJOUTE UN CONTOUR BLACK AU PERSO
    public void ContourBlackPerso(int indicejoueur)
    {
        // Same seat-to-character mapping as ContourWhitePerso, painting the outline black instead.
        Debug.Log("Color Black pour  : " + indicejoueur);
        SpriteRenderer sp = playeranimatoroutline[GameManager.Instance.G_Player[indicejoueur]].gameObject.GetComponent<SpriteRenderer>();
        if (sp != null)
        {
            sp.color = Color.black;
        }
        head_outline[GameManager.Instance.G_Player[indicejoueur]].color = Color.black;
    }

    //CHOIX DU JOUEUR
    public void FindeTourJoueur(int fin)
    {
        // Clears the turn's temporary state and panels. With fin 0 a normal turn ends: the others
        // are told to clear their choice panels, the local hand is refilled, and the new cards are
        // drawn once waitandsee allows it. Any other fin, such as 1 from VictoireClientRpc, only
        // clears.
        GameManager.Instance.G_DoubleKarma = 0;
        Efface_Panel_Choix();
        Efface_Tmp_CarteMain("", 0);
        Efface_QuestionMark();
        PartieChakraKarma_Multi.Instance.Efface_Kun_Choix_IA();
        PartieChakraKarma_Multi.Instance.Prepa_Double_Karma(false);
        PartieChakraKarma_Multi.Instance.Preparation_Karma_Vol(3);
        PartieChakraKarma_Multi.Instance.Prepa_Preparation_Karma(false, 0);
        if (fin == 0) //fin de tour
        {
            EraseChoiceServerRpc(GameManager.Instance.G_ChoixPlayerTour);
            PartieChakraKarma_Multi.Instance.Prepa_Double_Chakra(false);
            Efface_Panel_Defausse();
            // Hand size before the refill; only cards from this index onward are instantiated
            // later. For example, with 3 cards left and a refill to 5, indexes 3 and 4 are drawn.
            var resteMain = GestionCartes.Instance.joueurs[GameManager.Instance.G_ChoixPlayerTour].Main.Count;
            GestionCartes.Instance.CompleterMainJoueur(GameManager.Instance.G_ChoixPlayerTour);
            // Seat 0 refills only locally and can redraw at once. Any other seat also asks the
            // server to refill, and waits with waitandsee reset to false until the flag is set
            // true again.
            if (GameManager.Instance.G_ChoixPlayerTour != 0)
            {
                Initialise_Game_Multi.Instance.CompleterMainJoueurServerRpc(GameManager.Instance.G_ChoixPlayerTour);
                waitandsee = false;
            }
            else
            {
                waitandsee = true;
            }
            StartCoroutine(AttendreAffichageClient(resteMain));
        }
    }

    /// <summary>
    /// Checks waitandsee every frame, then draws the new cards and confirms to the server through
    /// Initialise_Game_Multi.
    /// </summary>
    private IEnumerator AttendreAffichageClient(int resteMain)
    {
        yield return new WaitUntil(() => waitandsee);
        Debug.Log("Affichage terminé, poursuite de l'exécution...");
        AfficherMainDuJoueur(resteMain, false);
        Initialise_Game_Multi.Instance.ConfirmerActionServerRpc();
    }

    //MAJ ETAT CHAKRA ET JOUEUR
    public void ChangeEtatNetwork(int cercle, int index, int valeur)
    {
        // Broadcasts a cell state change: the server relays it and ChangeEtat runs on every
        // client, including the caller.
        ChangeEtatServerRpc(cercle, index, valeur);
    }

    [ServerRpc(RequireOwnership = false)]
    private void ChangeEtatServerRpc(int cercle, int index, int valeur)
    {
        ChangeEtatClientRpc(cercle, index, valeur);
    }


    [ClientRpc]
    private void ChangeEtatClientRpc(int cercle, int index, int valeur)
    {
        GestionPositions.Instance.ChangeEtat(cercle, index, valeur);
    }

    //EFFACE CHOIX 
    [ServerRpc(RequireOwnership = false)]
    private void EraseChoiceServerRpc(int playerId)
    {
        // Relays to every client; the sender is left out by the seat test in the ClientRpc.
        EraseChoiceClientRpc(playerId);
    }

    [ClientRpc]
    private void EraseChoiceClientRpc(int playerId)
    {
        // The sender already cleared its own panels in FindeTourJoueur, so only the other clients
        // close the double karma panel and clear their choice and discard panels.
        if (GameManager.Instance.G_ChoixPlayerTour != playerId)
        {
            PartieChakraKarma_Multi.Instance.Panel_Double_Karma(false);
            Efface_Panel_Choix();
            Efface_Panel_Defausse();
        }
    }

    /// <summary>
    /// For any name other than "victoryPlayer", it fires that trigger on both the body and outline
    /// animators. For "victoryPlayer" it fires no trigger; it waits until layer 0 of the body
    /// animator leaves "winkPlayer", then turns off PlayerAnim. Both paths end with a one-second
    /// wait, which delays only this coroutine, not its caller.
    /// </summary>
    private IEnumerator PlayAnimationAndWait(int njoueur, string animationName)
    {

        if (animationName != "victoryPlayer")
        {
            var animator = playeranimator[njoueur];
            var animatorOutline = playeranimatoroutline[njoueur];

            // Joue l'animation
            animator.SetTrigger(animationName);
            animatorOutline.SetTrigger(animationName);

        }
        else if (animationName == "victoryPlayer")
        {
            var animator = playeranimator[njoueur];
            // Attend que l'animation soit terminée
            yield return new WaitUntil(() => !animator.GetCurrentAnimatorStateInfo(0).IsName("winkPlayer"));
            playeranimator[njoueur].gameObject.GetComponent<PlayerAnim>().Activate(false);
        }
        yield return new WaitForSeconds(1);//1
    }

    //CHAKRA RECUPERER
    public void RecupereChakra(int numjoueur) //Numéro du Joueur
    {
        // Collects the first candidate in positionOnChakra; when there are two candidates,
        // ChoixRecupereChakra is used instead.
        Efface_QuestionMark();
        RecupereChakraServerRpc(GameManager.Instance.G_ChoixPlayerTour, numjoueur, GameManager.Instance.positionOnChakra[0]);
    }

    //===RECUP CHAKRA NETWORK===
    [ServerRpc(RequireOwnership = false)]
    public void RecupereChakraServerRpc(int playerId, int Nnumjoueur, int Npos)
    {
        //VERIFICATION SERVEUR SERVERRPC
        if (!IsServer) return;
        // Server side: removes a chakra of ring Npos / 12 from the player's record, asking for
        // indice 0. It then sends every client the removed chakra's Indice, or -1 if none came
        // back, and that ring's count after the removal. For example, Npos 29 is ring 2, cell 5.
        GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[playerId];

        // Retirer un chakra en priorité
        GestionCartes.ChakraFixe chakra = joueur.RecupererChakra(Npos / 12, 0);
        int chakraIndex = (chakra != null) ? chakra.Indice : -1;
        int nombreDeChakras = joueur.ObtenirNombreDeChakrasParType(Npos / 12);
        Debug.Log("Nombre de Chakras : " + nombreDeChakras);

        RecupereChakraClientRpc(playerId, Nnumjoueur, Npos, chakraIndex, nombreDeChakras);
    }

    [ClientRpc]
    public void RecupereChakraClientRpc(int playerId, int Nnumjoueur, int Npos, int indiceChakra, int nombreDeChakras)
    {
        // Every client plays the collect animation and flies the token toward the collector's
        // side.
        StartCoroutine(PlayAnimationAndWait(Nnumjoueur, "chakraPlayer"));
        GestionMusicsSounds.Instance.PlaySound(20);// Animation Récupère chakra

        //--- PARABOLE ----
        Vector3 pos;
        // Target point of the token's parabola: z -6.3 when the collecting seat is the local one,
        // 6.3 for anyone else.
        if (GameManager.Instance.G_ChoixPlayerTour == playerId)
        {
            pos = new Vector3(0, 0, -6.3f);
        }
        else
        {
            pos = new Vector3(0, 0, 6.3f);
        }

        // The token is found by the flat-number name that PositionneChakra or RestitutionClientRpc
        // gave it.
        Chakra_Parabole chakraObject = parentchakra.Find(Npos.ToString()).GetComponent<Chakra_Parabole>(); // <- Objet que vous souhaitez déplacer
        if (chakraObject != null)
        {
            chakraObject.Activate(pos); // <- Point de départ et point d'arrivée

        }
        // Sets the cell to state 0 on every client, so it no longer counts as a chakra cell for
        // VerifieSiChakra.
        GestionPositions.Instance.ChangeEtat(Npos / 12, Npos % 12, 0);

        // Puts the collected cell in slot 0 of positionOnChakra, padding the list first if it is
        // empty on this client.
        WriteSafe(GameManager.Instance.positionOnChakra, 0, Npos);

        //--- DELAI DE R2CUPERE ----
        StartCoroutine(Delay_RecupereChakra(Nnumjoueur, playerId, indiceChakra, nombreDeChakras, Npos));
    }

    public IEnumerator Delay_RecupereChakra(int numjoueur, int indicejoueur, int indiceChakra, int nombreDeChakras, int Npos)
    {
        // Waits one second for the flight animation before updating counters and testing for
        // victory.
        yield return new WaitForSeconds(1);//1 seconde

        GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[indicejoueur];
        // Retirer un chakra en priorité
        if (!IsServer)
        {
            // The server already removed this chakra in RecupereChakraServerRpc, so only
            // non-server clients repeat the removal, using the index the server chose.
            GestionCartes.ChakraFixe chakra = joueur.RecupererChakra(Npos / 12, indiceChakra);
            int chakraIndex = (chakra != null) ? chakra.Indice : -1;

            if (chakraIndex != -1)
            {
                Debug.Log($"Chakra récupéré avec succès : indice {chakraIndex}");
            }
            else
            {
                Debug.Log("Impossible de récupérer un chakra de ce type.");
            }
        }

        //Mets à Jour SC_Chakra_KunJoueur  
        if (numjoueur == GameManager.Instance.G_ChoixPlayer)
        {
            // The local character updates its own counter, and anyone else's is updated by
            // character number. Both use the count computed by the server.
            PartieChakraKarma_Multi.Instance.UpdateKunJoueurText(Npos / 12, nombreDeChakras, 0);
        }
        else //adversaire(s)
        {
            PartieChakraKarma_Multi.Instance.UpdateKunText(numjoueur, Npos / 12, nombreDeChakras.ToString());

        }

        // Only the collecting character's own client rolls for a bonus popup. Random.Range(0, 3)
        // on ints returns 0, 1 or 2, so the test passes one time in three. The extrem roll is
        // tried only when the secret branch is not taken.
        if (GameManager.Instance.G_Secret && numjoueur == GameManager.Instance.G_ChoixPlayer) // Cartes secrètes activées
        {

            if (UnityEngine.Random.Range(0, 3) == 1) // Probabilité 1/3
            {
                PartieSecret.Instance.DisplayBouton_SecretAdv(true);
            }
        }
        else if (GameManager.Instance.G_Extrem && numjoueur == GameManager.Instance.G_ChoixPlayer && UnityEngine.Random.Range(0, 3) == 1) // Popup Extrem Actif, probabilité 1/3
        {
            PartieSecret.Instance.DisplayBouton_ExtremAdv(true);
        }

        // Runs on every client, each testing the same seat.
        Test_Victory(indicejoueur);

    }

    public void Test_Victory(int indicejoueur)
    {
        // Starts from UnChakraParType, then switches to the secret or extrem count when one of
        // those modes is on; extrem also refreshes its total first. Only a result of exactly 5
        // declares victory.
        int nbChakrafinvictory = GestionCartes.Instance.joueurs[indicejoueur].UnChakraParType();
        if (GameManager.Instance.G_Secret) // Secret
        {
            nbChakrafinvictory = PartieSecret.Instance.Test_Victory_Secret(indicejoueur);
        }
        else if (GameManager.Instance.G_Extrem) // Extrem
        {
            PartieSecret.Instance.DisplayExtremTotal();
            nbChakrafinvictory = PartieSecret.Instance.Test_Victory_Extrem(indicejoueur);
        }
        // G_Victory keeps this client from sending VictoireServerRpc twice; VictoireClientRpc then
        // sets the flag on every client.
        if (nbChakrafinvictory == 5 && !GameManager.Instance.G_Victory)
        {
            GameManager.Instance.G_Victory = true;
            VictoireServerRpc(indicejoueur);
        }

    }

    //===VICTOIRE NETWORK===
    [ServerRpc(RequireOwnership = false)]
    public void VictoireServerRpc(int playerId)
    {
        //VERIFICATION SERVEUR SERVERRPC
        if (!IsServer) return;
        // Server relay to all clients.
        VictoireClientRpc(playerId);
    }

    [ClientRpc]
    public void VictoireClientRpc(int playerId)
    {
        // playerId is the winning seat, and numjoueur its character number, used for the sprite,
        // the labels and the element name.
        int numjoueur = GameManager.Instance.G_Player[playerId];
        GameManager.Instance.G_Victory = true;

        StartCoroutine(GestionMusicsSounds.Instance.PlayMusicVictory());

        if (playerId == GameManager.Instance.G_ChoixPlayerTour)
        {
            // On the winner's own client, FindeTourJoueur(1) clears the panels and temporary state
            // without the end-of-turn refill.
            FindeTourJoueur(1);
            PartieChakraKarma_Multi.Instance.Efface_Kun_Choix_IA();
        }
        ContourWhitePerso(playerId);
        RetourMenuAnimation(true);

        // Through Tourne_Pseudo, Vector3.one sets the winner's label x scale to -1.
        Tourne_Pseudo(numjoueur, Vector3.one);
        // Hides every other seat's label; G_Player maps each seat to the character whose label is
        // hidden.
        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
        {
            if (i != playerId)
            {
                Cache_Pseudo(GameManager.Instance.G_Player[i]);
            }
        }
        // Moves and enlarges the winner's sprite, and sorting order 65 draws it above the board.
        player[numjoueur].transform.position = new Vector3(0, 2.5f, -5);
        player[numjoueur].transform.localScale = new Vector3(1.7f, 1.7f, 1.7f);
        ChangeLayer(65, numjoueur);
        GameManager.Instance.G_Winner = numjoueur;
        if (GameManager.Instance.G_Sensei < 0)
        {
            PartieChakraKarma_Multi.Instance.Cache_Sensei(false, 1);
        }
        StartCoroutine(PlayAnimationAndWait(numjoueur, "victoryPlayer"));
        StartCoroutine(PartieChakraKarma_Multi.Instance.ActiveVfx(9, 2));

        // Secret and extrem modes each show one popup, a different one on the winner's own client.
        // With neither mode on, the explanation names the winning element and stays 50 s, because
        // G_Victory is already true.
        if (GameManager.Instance.G_Secret && playerId != GameManager.Instance.G_ChoixPlayerTour) // Popup Secret Actif
        {
            PartieSecret.Instance.DisplaySecret(playerId);
        }
        else if (GameManager.Instance.G_Secret && playerId == GameManager.Instance.G_ChoixPlayerTour) // Popup Secret Actif
        {
            PartieSecret.Instance.DisplaySecretJoueur();
        }
        else if (GameManager.Instance.G_Extrem && playerId != GameManager.Instance.G_ChoixPlayerTour) // Popup Extrem Actif
        {
            PartieSecret.Instance.DisplayExtrem(playerId);
        }
        else if (GameManager.Instance.G_Extrem && playerId == GameManager.Instance.G_ChoixPlayerTour) // Popup Extrem Actif
        {
            PartieSecret.Instance.DisplayExtremJoueur();
        }
        else if (!GameManager.Instance.G_Extrem && !GameManager.Instance.G_Secret)
        {
            string elementName = DisplayleBonElementNetwork(numjoueur);
            if (GameManager.Instance.G_language == 0)
            {
                DisplayExplain("Le joueur " + elementName + " gagne la partie !");
            }
            else
            {
                DisplayExplain("The " + elementName + " player wins the game!");
            }
        }
    }

    public string DisplayleBonElementNetwork(int num)
    {
        // Maps a character number from 0 to 4 to its element name, in French when G_language is 0
        // and in English otherwise; any other number returns an empty string.
        string element = "";
        switch (num)
        {
            case 0:
                if (GameManager.Instance.G_language == 0)
                {
                    element = "Bois";
                }
                else { element = "Wood"; }
                break;
            case 1:
                if (GameManager.Instance.G_language == 0)
                {
                    element = "Feu";
                }
                else { element = "Fire"; }
                break;
            case 2:
                if (GameManager.Instance.G_language == 0)
                {
                    element = "Terre";
                }
                else { element = "Earth"; }
                break;
            case 3:
                if (GameManager.Instance.G_language == 0)
                {
                    element = "Métal";
                }
                else { element = "Metal"; }
                break;
            case 4:
                if (GameManager.Instance.G_language == 0)
                {
                    element = "Eau";
                }
                else { element = "Water"; }
                break;
        }
        return element;
    }

    //CHOIX PLUSIEURS ETATS
    public void ChoixRecupereChakra()
    {
        // Places a tinted marker, scaled to 0.7 and raised 0.7 above each candidate cell, and
        // starts it in mode 1. Flat numbers decode with / 12 and % 12; for example, 43 is ring 3,
        // cell 7.
        for (int i = 0; i < GameManager.Instance.positionOnChakra.Count; i++)
        {
            int cercle = GameManager.Instance.positionOnChakra[i] / 12;
            int index = GameManager.Instance.positionOnChakra[i] % 12;
            Vector3 pos = GestionPositions.Instance.ObtenirCoordonnees(cercle, index);

            pos.y = pos.y + 0.7f;
            var questionMarkInstance = Instantiate(questionMark, pos, Quaternion.identity, ref_questionMark);
            questionMarkInstance.transform.localScale *= 0.7f;
            Transform questionMarkSprite = questionMarkInstance.transform.Find("Question_Mark_Sprite");
            if (questionMarkSprite != null)
            {
                SpriteRenderer spriteRenderer = questionMarkSprite.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    spriteRenderer.color = newColor;
                }
            }

            // Each marker gets its own data object, so markers never share the cell they carry.
            QuestionMarkData tmp = ScriptableObject.CreateInstance<QuestionMarkData>();
            tmp.Tmpcercle = GameManager.Instance.positionOnChakra[i] / 12;
            tmp.Tmpcaseindex = GameManager.Instance.positionOnChakra[i] % 12;
            // Appliquer ScriptableObject au QuestionMark pour la lancer l'animation
            QuestionMarkCliquee questionMarkScript = questionMarkInstance.GetComponent<QuestionMarkCliquee>();
            questionMarkScript.questionMarkData = tmp;
            questionMarkScript.Activate(1);


            Debug.Log($"CHOIX {(i + 1)} : " + GameManager.Instance.positionOnChakra[i]);
        }
    }

    //CARTES
    public void AfficherMainDuJoueur(int restemain, bool volCard)
    {
        // StartCoroutine runs the coroutine up to its first yield before returning, so the cards
        // exist and are laid out when this call ends.
        StartCoroutine(AfficherMainDuJoueurCoroutine(restemain, volCard));
    }

    public IEnumerator AfficherMainDuJoueurCoroutine(int restemain, bool volCard)
    {
        GameObject instancecard = null;
        Joueur nmain = GestionCartes.Instance.joueurs[GameManager.Instance.G_ChoixPlayerTour];
        // Instantiates the local seat's cards from restemain to the end of its hand. Passing 0
        // redraws the whole hand; callers pass the old count to add only the new cards.
        for (int i = restemain; i < nmain.Main.Count; i++)
        {
            GestionCartes.Carte carte = nmain.Main[i];
            instancecard = Instantiate(carte.Prefab, panel_main);
        }

        Repositionne_Main(panel_main);

        // With volCard, the last card drawn pulses for 1.5 s: every 0.15 s its scale swaps between
        // 115% and 85% of the original, and the original is restored at the end.
        if (volCard)
        {
            Vector3 scaleCard = instancecard.transform.localScale;

            // === CLIGNOREMENT CARTE ===
            float duration = 1.5f;      // Durée totale en secondes
            float blinkInterval = 0.15f; // Intervalle de clignotement en secondes
            float scaleFactor = 0.15f;   // Pourcentage d'agrandissement/rétrécissement

            float elapsed = 0f;
            bool visible = true;

            while (elapsed < duration)
            {
                visible = !visible;

                // visible starts true and is flipped before use, so the first t is +0.15; a base
                // scale of 1 gives 1.15, then 0.85, and so on.
                float t = visible ? -scaleFactor : scaleFactor;

                instancecard.transform.localScale = scaleCard + scaleCard * t;

                yield return new WaitForSeconds(blinkInterval);
                elapsed += blinkInterval;
            }
            // Assurer que la carte revient à sa taille normale à la fin
            instancecard.transform.localScale = scaleCard;

        }
    }

    /// <summary>
    /// Destroy takes effect only at the end of the frame, so the cards are detached first;
    /// otherwise AfficherMainDuJoueur and Repositionne_Main would still count them as children. The
    /// whole hand is then drawn again from index 0.
    /// </summary>
    public void EffacerMainDuJoueur(int carteVole)
    {
        foreach (Transform child in panel_main)
        {
            Destroy(child.gameObject);
        }
        panel_main.DetachChildren(); // les cartes détruites ne comptent plus dans la main
        StartCoroutine(RepositionnerMainAvecDelai());
        AfficherMainDuJoueur(0, false);
        Repositionne_Main(panel_main);
    }

    /// <summary>
    /// Waits until the end of the frame, when the destroyed cards are gone, then asks the UI layout
    /// to rebuild the hand panel.
    /// </summary>
    private IEnumerator RepositionnerMainAvecDelai()
    {
        // Attendre la fin du frame pour mettre à jour les enfants
        yield return new WaitForEndOfFrame();

        // Marquer le layout pour régénération
        LayoutRebuilder.MarkLayoutForRebuild(panel_main as RectTransform);
    }
    //AfficheCarteDefausse
    public void AfficheCarteDefausse(int numjoueur)
    {
        // Discards the card named G_CarteChoixPlayer from the active seat's hand and updates the
        // points left this turn. It also handles steal cards, shows the card on every client's
        // discard pile, warns the local player when nothing else can be played, and tests for
        // victory.
        bool noMoreThreePoint = true;
        string cardBackName = "Card_";
        int tmpplayerNb = -1;
        bool volcarte = false;

        Debug.Log("Carte JOUE : " + GameManager.Instance.G_CarteChoixPlayer);
        tmpplayerNb = GameManager.Instance.G_JoueurActif;
        GestionCartes.Joueur nmain = GestionCartes.Instance.joueurs[tmpplayerNb];
        for (int i = 0; i < nmain.Main.Count; i++)
        {

            GestionCartes.Carte carte = nmain.Main[i];
            // Cards are matched by Nom, and only the first match is played.
            if (carte.Nom == GameManager.Instance.G_CarteChoixPlayer)
            {
                GestionCartes.Instance.JouerEtAjouterCarteAuDeck(tmpplayerNb, i);
                // For any seat other than 0, the server also plays the card on its own copy, and
                // RemplacerDerniereCarteParNom is called with the card's name.
                if (tmpplayerNb != 0)
                {
                    JouerEtAjouterCarteAuDeckServerRpc(tmpplayerNb, i);
                    GestionCartes.Instance.RemplacerDerniereCarteParNom(GameManager.Instance.G_CarteChoixPlayer);
                }
                // While a double karma is running (G_DoubleKarma of 11 or more), nothing is
                // charged here. Otherwise the card's points come off the turn total; for example,
                // 7 left and a 3-point card leave 4.
                if (GameManager.Instance.G_DoubleKarma < 11)
                {
                    GameManager.Instance.G_PointsparTour = GameManager.Instance.G_PointsparTour - carte.Points;
                    AffichePointsParTour();
                }
                // A card whose name contains "Main" is a steal. On the active seat's own client it
                // plays VFX 8, shows the prompt and starts VolCarteAdversaire.
                if (carte.Nom.Contains("Main"))
                {
                    volcarte = true;
                    if (GameManager.Instance.G_JoueurActif == GameManager.Instance.G_ChoixPlayerTour)
                    {
                        StartCoroutine(PartieChakraKarma_Multi.Instance.ActiveVfx(8, 0));

                        if (GameManager.Instance.G_language == 0)
                        {
                            DisplayExplain("Sélectionner un advesaire pour lui voler une carte.");
                        }
                        else
                        {
                            DisplayExplain("Select an advesary to steal a card.");
                        }
                        PartieChakraKarma_Multi.Instance.VolCarteAdversaire();
                    }
                }
                break;
            }
        }

        if (GestionCartes.Instance != null && GestionCartes.Instance.deck.Count > 0)
        {
            // The last card of the deck is taken as the one just played and rebuilt on the discard
            // pile.
            Carte lastCarte = GestionCartes.Instance.deck[GestionCartes.Instance.deck.Count - 1];
            // Unity appends "(Clone)" to instantiated objects, so a played card named
            // "Karma_Meditation" sits in trash_main as "Card_Karma_Meditation(Clone)".
            cardBackName = cardBackName + lastCarte.Nom + "(Clone)";
            if (tmpplayerNb == GameManager.Instance.G_ChoixPlayerTour)
            {
                foreach (Transform child in trash_main)
                {
                    if (child.name == cardBackName)
                    {
                        // DestroyImmediate removes the parked copy at once, so when BougePerso
                        // later reads trash_main's first child, it finds the second double karma
                        // card instead of this one.
                        DestroyImmediate(child.gameObject);

                        break;
                    }
                }
            }

            GameObject instancecard = Instantiate(lastCarte.Prefab, panel_defausse);
            Repositionne_Main(panel_defausse);
            // Sends the card name, the local seat and the remaining points, so the other clients
            // can show the same discard and total.
            ShowDefausseServerRpc(lastCarte.Nom, GameManager.Instance.G_ChoixPlayerTour, GameManager.Instance.G_PointsparTour);

        }
        // The turn is stuck when no card left in the hand costs at most the remaining points, for
        // example 2 points left with cards of 3 and 4.
        for (int i = 0; i < nmain.Main.Count; i++)
        {
            if (nmain.Main[i].Points <= GameManager.Instance.G_PointsparTour)
            {
                noMoreThreePoint = false;

                break;
            }
        }
        Debug.Log("Fin de Tour : " + noMoreThreePoint);

        // Both this warning and the steal prompt appear only on the active seat's own client.
        if (noMoreThreePoint && tmpplayerNb == GameManager.Instance.G_ChoixPlayerTour)
        {
            if (GameManager.Instance.G_language == 0)
            {
                DisplayExplain("Toutes vos cartes sont trop fortes pour être jouées.");
            }
            else
            {
                DisplayExplain("All your cards are too strong to play.");
            }
            cardDisplay.color = newColor; // Après DisplayExplain, qui pose la couleur du joueur
        }
        else if (volcarte && tmpplayerNb == GameManager.Instance.G_ChoixPlayerTour)
        {
            if (GameManager.Instance.G_language == 0)
            {
                DisplayExplain("Sélectionner un advesaire pour lui voler une carte.");
            }
            else
            {
                DisplayExplain("Select an advesary to steal a card.");
            }
        }
        Test_Victory(GameManager.Instance.G_JoueurActif);
    }

    //refresh defausse
    [ServerRpc(RequireOwnership = false)]
    private void JouerEtAjouterCarteAuDeckServerRpc(int playerId, int carteIndex)
    {
        // Runs on the server: plays the same card on the server's GestionCartes so that its deck
        // matches the caller's.
        Joueur joueur = GestionCartes.Instance.joueurs[playerId];

        // Jouer la carte et l'ajouter au deck
        GestionCartes.Instance.JouerEtAjouterCarteAuDeck(playerId, carteIndex);
    }

    [ServerRpc(RequireOwnership = false)]
    private void ShowDefausseServerRpc(string cardName, int playerId, int point)
    {
        //VERIFICATION SERVEUR SERVERRPC
        if (!IsServer) return;
        // Server relay to all clients.
        ShowDefausseClientRpc(cardName, playerId, point);
    }

    [ClientRpc]
    private void ShowDefausseClientRpc(string cardName, int playerId, int point)
    {
        // A karma card refreshes the extrem total, and the card owner's own client tests for
        // victory again.
        if (cardName.Contains("Karma"))
        {
            if (GameManager.Instance.G_Extrem)
            {
                PartieSecret.Instance.DisplayExtremTotal();
            }
            if (GameManager.Instance.G_ChoixPlayerTour == playerId)
            {
                Test_Victory(playerId);
            }
        }

        // Other clients rebuild the card from its name and attach it to the discard pile keeping
        // its local layout (SetParent with false), then take the sender's points total.
        if (GameManager.Instance.G_ChoixPlayerTour != playerId) // Si joueur actif différend du host
        {
            Efface_Panel_Choix();
            GameObject instancecard = GestionCartes.Instance.AfficheLaBonneCarte(cardName);
            instancecard.transform.SetParent(panel_defausse, false);
            Repositionne_Main(panel_defausse);
            GameManager.Instance.G_PointsparTour = point;
            AffichePointsParTour();
        }
    }

    public void AffichePointsParTour()
    {
        // Shows G_PointsparTour, which AfficheCarteDefausse and ShowDefausseClientRpc change.
        totPointsDisplay.text = GameManager.Instance.G_PointsparTour.ToString();
    }

    public void AfficheCarteChoixDuJoueur(int choix)
    {
        // Shows the chosen card in the choice panel, parks its hand copy in trash_main and tells
        // the other clients. choix 0 is a single card, 1 the first card of a double karma and 2
        // the second; 0 and 1 clear earlier markers and cards, while 2 keeps the first card beside
        // it. A null card name is only logged.
        if (GameManager.Instance.G_CarteChoixPlayer != null)
        {
            GestionMusicsSounds.Instance.PlaySound(21); // Animation effet des cartes
            PartieChakraKarma_Multi.Instance.Prepa_Double_Chakra(false);

            GestionCartes.Joueur nmain = GestionCartes.Instance.joueurs[GameManager.Instance.G_ChoixPlayerTour];
            Vector3 pos = new Vector3(0, 0, 0);
            for (int i = 0; i < nmain.Main.Count; i++)
            {

                GestionCartes.Carte carte = nmain.Main[i];
                if (carte.Nom == GameManager.Instance.G_CarteChoixPlayer)
                {
                    if (choix < 2)
                    {
                        Efface_QuestionMark();
                        Efface_Panel_Choix();
                    }
                    GameObject instancecard = Instantiate(carte.Prefab, panel_choix);
                    PartieChakraKarma_Multi.Instance.Preparation_Karma_Vol(2);
                    Efface_Tmp_CarteMain(carte.Nom, choix);
                    if (choix == 0)
                    {
                        PlayCardServerRpc(carte.Nom, GameManager.Instance.G_ChoixPlayerTour, 0, 0);

                        // A card with a Valeur moves the local character that many empty cells
                        // through ChoixBougePerso, with the sign giving the direction. A karma
                        // card without a Valeur opens its karma handling, unless a double karma is
                        // running.
                        if (carte.Valeur != 0)
                        {
                            ChoixBougePerso(carte.Valeur, GameManager.Instance.G_ChoixPlayer);
                        }

                        else if (carte.Nom.Contains("Karma"))
                        {
                            if (GameManager.Instance.G_DoubleKarma == 0)
                            {
                                PartieChakraKarma_Multi.Instance.DisplayCartesKarma(carte.Nom);
                            }
                        }
                        break;
                    }
                    else if (choix == 1)
                    {
                        PlayCardServerRpc(carte.Nom, GameManager.Instance.G_ChoixPlayerTour, 1, GameManager.Instance.G_DoubleKarma);
                        // Both double karma cards are shrunk to 45%: the first sits at (-40, 14.5)
                        // with its bonus label, the second at (40, 14.5).
                        instancecard.transform.localScale *= 0.45f;
                        pos.x = -40;
                        pos.y = 14.5f;
                        instancecard.transform.localPosition = pos;
                        totPointsDoubleKarma.text = "+" + GameManager.Instance.G_DoubleKarma.ToString();
                        break;
                    }
                    else if (choix == 2)
                    {
                        PlayCardServerRpc(carte.Nom, GameManager.Instance.G_ChoixPlayerTour, 2, 0);
                        instancecard.transform.localScale *= 0.45f;
                        pos.x = 40;
                        pos.y = 14.5f;
                        instancecard.transform.localPosition = pos;
                        // The second card moves by G_DoubleKarma minus 10; for example,
                        // G_DoubleKarma 12 moves two cells.
                        ChoixBougePerso((GameManager.Instance.G_DoubleKarma - 10), GameManager.Instance.G_ChoixPlayer);
                        break;
                    }
                    // Any other choix value shows the card locally without sending it.
                    break;
                }
            }
        }
        else
        {
            Debug.Log("________________________________________WARNING : " + GameManager.Instance.G_CarteChoixPlayer);
        }
    }

    [ServerRpc(RequireOwnership = false)]
    private void PlayCardServerRpc(string cardName, int playerId, int choix, int doublePoint)
    {
        // Server relay to all clients.
        ShowCardClientRpc(cardName, playerId, choix, doublePoint);
    }

    [ClientRpc]
    private void ShowCardClientRpc(string cardName, int playerId, int choix, int doublePoint)
    {
        // The sender built its own layout already, so only the other clients rebuild the card from
        // its name at the same positions. doublePoint carries the sender's G_DoubleKarma for the
        // label.
        if (GameManager.Instance.G_ChoixPlayerTour != playerId)
        {
            Vector3 pos = new Vector3(0, 0, 0);
            if (choix < 2)
            {
                Efface_Panel_Choix();
            }
            GameObject instancecard = GestionCartes.Instance.AfficheLaBonneCarte(cardName);
            instancecard.transform.SetParent(panel_choix, false);
            if (choix == 1)
            {
                PartieChakraKarma_Multi.Instance.Panel_Double_Karma(true);
                instancecard.transform.localScale *= 0.45f;
                pos.x = -40;
                pos.y = 14.5f;
                instancecard.transform.localPosition = pos;
                totPointsDoubleKarma.text = "+" + doublePoint.ToString();

            }
            else if (choix == 2)
            {
                instancecard.transform.localScale *= 0.45f;
                pos.x = 40;
                pos.y = 14.5f;
                instancecard.transform.localPosition = pos;
            }
        }
    }

    public void Efface_Tmp_CarteMain(string name, int choix)
    {
        // Rebuilds the object name Unity gives an instantiated card: the prefab name plus
        // "(Clone)".
        string cardBackName = "Card_" + name + "(Clone)";

        // With choix 0, every parked card first returns to the hand, so a new single choice
        // replaces the previous one. FindeTourJoueur passes an empty name, which matches no card,
        // so only this return happens.
        if (choix == 0)
        {
            while (trash_main.childCount > 0)
            {
                trash_main.GetChild(0).SetParent(panel_main, false);
            }
        }
        // Moves the first hand card with the matching name into trash_main. It stays there until
        // AfficheCarteDefausse destroys it or a later choix 0 brings it back.
        foreach (Transform child in panel_main)
        {
            if (child.name == cardBackName)
            {
                child.gameObject.transform.SetParent(trash_main, false);
                cardBackName = "";
                break;
            }
        }
        Repositionne_Main(panel_main);
    }

    public void Repositionne_Main(Transform panel)
    {
        int numChild;
        // Fans the panel's cards. Each child turns 5 * (count - i - ajoute) - 1 degrees around z,
        // and its "Card_1" child gets a local y offset, so every child needs a RectTransform and a
        // "Card_1" child. ajoute is 2, or 1 and 0 for a hand of two or one card: five cards turn
        // 14, 9, 4, -1 and -6 degrees, and two hand cards turn 4 and -1.
        int ajoute = 2;
        Transform transformParent = panel.transform;
        // Obtenir le nombre d'enfants
        numChild = transformParent.childCount;
        for (int i = 0; i < numChild; i++)
        {
            // Obtenir le GameObject de l'enfant
            Transform child = transformParent.GetChild(i);
            // Obtenir le RectTransform de l'enfant
            RectTransform childRectTransform = child.GetComponent<RectTransform>();

            if (panel.name == "Panel_Main" && numChild == 2)
            {
                ajoute = 1;
            }
            else if (panel.name == "Panel_Main" && numChild == 1)
            {
                ajoute = 0;
            }
            // Modifier la rotation de l'enfant
            childRectTransform.localRotation = Quaternion.Euler(0, 0, 5 * (numChild - i - ajoute) - 1);

            // Récupérer l'objet enfant spécifique
            Transform card = child.Find("Card_1");

            Vector3 cardPosition = card.localPosition;
            // Default lift applied to every card; the choice panel keeps it.
            cardPosition.y = 15;

            // In the discard pile, the first card sits at y 0, and so does the last card when
            // there are several.
            if (panel.name == "Panel_Defausse")
            {

                if (i + 1 == numChild && i != 0)
                {
                    cardPosition.y = 0;
                }
                if (i == 0)
                {
                    cardPosition.y = 0;
                }
            }

            if (panel.name == "Panel_Main")
            {
                // In the hand, the first card sits at -20 - (count - 5) * 5, the last at 0 and,
                // with five cards, the middle one at 25. Five cards give -20, 15, 25, 15, 0 and
                // four give -15, 15, 15, 0; a lone card gets 0 from the first rule.
                if (i == 0)
                {
                    cardPosition.y = -20 - ((numChild - 5) * 5);
                }
                if (i == numChild - 1 && numChild != 1)
                {
                    cardPosition.y = 0;
                }
                if (i == 2 && numChild == 5)
                {
                    cardPosition.y = 25;
                }
            }
            card.localPosition = cardPosition;
        }
    }

    //POSITIONNER LES PERSONNAGES
    public void PositionneJoueurs(int joueur, int cercle, int inxcase, Vector3 pos)
    {
        // Activation du joueur inactif
        if (!player[joueur].activeSelf)
        {
            // Activates the character on its first placement, puts it on the anchor of (cercle,
            // inxcase) and picks its facing. The pos argument is replaced by that anchor's
            // coordinates.
            player[joueur].SetActive(true);
        }

        // Calcul des nouvelles coordonnées
        pos = GestionPositions.Instance.ObtenirCoordonnees(cercle, inxcase);

        // Gestion des changements d'image
        Vector3 scaleperso = player[joueur].transform.localScale;
        // Each ring has a range of cells where the x scale is 1, with -1 elsewhere; rings 2 and 4
        // are the other way round. For example, ring 1 gives 1 on cells 3 to 8 and -1 on cell 10.
        // A ring outside 0 to 4 keeps the current x.
        switch (cercle)
        {
            case 0:
                scaleperso.x = (inxcase > 4 && inxcase < 10) ? 1 : -1;
                break;
            case 1:
                scaleperso.x = (inxcase > 2 && inxcase < 9) ? 1 : -1;
                break;
            case 2:
                scaleperso.x = (inxcase > 4 && inxcase < 10) ? -1 : 1;
                break;
            case 3:
                scaleperso.x = (inxcase > 1 && inxcase < 8) ? 1 : -1;
                break;
            case 4:
                scaleperso.x = (inxcase > 2 && inxcase < 9) ? -1 : 1;
                break;
        }
        // The crossing cells (4, 4) and (0, 9) always face -1, whatever the ring rule gave.
        if ((cercle == 4 && inxcase == 4) || (cercle == 0 && inxcase == 9))
        {
            scaleperso.x = -1;
        }
        player[joueur].transform.localScale = scaleperso;

        // Application de la nouvelle position au joueur
        player[joueur].transform.position = pos;
        // Flips the name labels to match the sprite's new facing.
        Tourne_Pseudo(joueur, scaleperso);
    }

    public void Tourne_Pseudo(int joueur, Vector3 sens)
    {
        // Sets each label's x scale to the opposite of sens.x: a sprite at 1 gets labels at -1,
        // and the reverse.
        Vector3 textscale = Pseudo_txt[joueur].transform.localScale;
        textscale.x = -sens.x;
        Pseudo_txt[joueur].transform.localScale = textscale;
        Vector3 textscaleOutline = Pseudo_Outline_txt[joueur].transform.localScale;
        textscaleOutline.x = -sens.x;
        Pseudo_Outline_txt[joueur].transform.localScale = textscaleOutline;

    }

    public void ChangeEtatSurCaseDouble(int Dcercle, int Dcase, int Detat)
    {
        // Crossing cells come in pairs: (1,4)-(2,9), (2,4)-(3,4), (3,6)-(4,9) and (4,4)-(0,9).
        // Writing one cell of a pair copies the state to its partner, so a pawn or a cleared cell
        // shows on both rings; any other cell changes nothing here.
        if (Dcercle == 1 && Dcase == 4)
        {
            GestionPositions.Instance.ChangeEtat(2, 9, Detat);
        }
        else if (Dcercle == 2 && Dcase == 9)
        {
            GestionPositions.Instance.ChangeEtat(1, 4, Detat);
        }
        else if (Dcercle == 2 && Dcase == 4)
        {
            GestionPositions.Instance.ChangeEtat(3, 4, Detat);
        }
        else if (Dcercle == 3 && Dcase == 4)
        {
            GestionPositions.Instance.ChangeEtat(2, 4, Detat);
        }
        else if (Dcercle == 3 && Dcase == 6)
        {
            GestionPositions.Instance.ChangeEtat(4, 9, Detat);
        }
        else if (Dcercle == 4 && Dcase == 9)
        {
            GestionPositions.Instance.ChangeEtat(3, 6, Detat);
        }
        else if (Dcercle == 4 && Dcase == 4)
        {
            GestionPositions.Instance.ChangeEtat(0, 9, Detat);
        }
        else if (Dcercle == 0 && Dcase == 9)
        {
            GestionPositions.Instance.ChangeEtat(4, 4, Detat);
        }
    }

    public void BougePerso(int joueur, Vector3 pos, string name2)
    {
        // Moves character joueur to the cell whose anchor is at pos for every client and discards
        // the card or cards played. It then collects a chakra or offers a choice, depending on how
        // many candidates are in positionOnChakra.
        var positions = GestionPositions.Instance.GetPositions(); // Récupère la Liste Position
        GestionMusicsSounds.Instance.PlaySound(23);
        //* MODIFIER LA POSITION DU JOUEUR *
        // Efface Ancienne position perso celle activer
        foreach (var position in positions)
        {
            // Cell states are 0 for empty, 1 for a chakra, and character number + 2 for a pawn, so
            // character 3 is found by state 5.
            if (position.Etat == (joueur + 2)) //exclu case avec état 0 et 1
            {
                // Phase 1 clears the old cell on every client; only the first match is used.
                PositionPersoServerRpc(1, joueur, position.Cercle, position.CaseIndex, pos, GameManager.Instance.G_CarteChoixPlayer, GameManager.Instance.G_DoubleKarma);
                break;
            }
        }

        if (joueur == GameManager.Instance.G_ChoixPlayer)
        {
            Efface_QuestionMark();
        }
        // Nouvelle position pour le cercle actuel
        foreach (var position in positions)
        {
            // Unity's Vector3 == compares within a small tolerance, so pos must be an anchor
            // position; the first cell that matches gets phase 2.
            if (position.Coordonnees.transform.position == pos)
            {
                PositionPersoServerRpc(2, joueur, position.Cercle, position.CaseIndex, pos, GameManager.Instance.G_CarteChoixPlayer, GameManager.Instance.G_DoubleKarma);
                break;
            }
        }

        //VERIFIE SI DOUBLE KARMA ET RETIRE DOUBLE CHAKRA
        if (GameManager.Instance.G_DoubleKarma > 10)
        {
            // Above 10 a double karma is in progress and its preparation is switched off;
            // otherwise the single card leaves the choice panel.
            PartieChakraKarma_Multi.Instance.Prepa_Double_Karma(false);
        }
        else
        {
            Efface_Panel_Choix(); //Efface toutes les cartes panel_choix
        }

        AfficheCarteDefausse(joueur); // Efface Carte et Ajoute en Back
                                      //VERIFIE KUN ET POINTS JOUEUR

        if (trash_main.transform.childCount > 0 && GameManager.Instance.G_DoubleKarma > 10 && joueur == GameManager.Instance.G_ChoixPlayer)
        {
            // On the local client during a double karma, the parked second card's object name
            // gives the next card to discard; "Card_Karma_Meditation(Clone)" becomes
            // "Karma_Meditation". G_DoubleKarma is reset to 0 before that discard, so its points
            // are charged. The other clients are then told to close the double karma panel.
            string cleanStr = trash_main.transform.GetChild(0).name.Replace("(Clone)", "").Trim(); // Si HOST - Retire (Clone) et retour à la ligne du nom
            GameManager.Instance.G_CarteChoixPlayer = cleanStr.Replace("Card_", "").Trim(); // Retire Back and space Enlève les 5 premiers caractères (Card_)
            GameManager.Instance.G_DoubleKarma = 0;
            AfficheCarteDefausse(joueur);//Efface 2ème Carte et Ajoute en Back
            EffaceDoubleKarmaBackServerRpc();
        }
        else if (GameManager.Instance.G_DoubleKarma > 10 && joueur != GameManager.Instance.G_ChoixPlayer) // Connexion distance : Double Karma
        {
            // For any other character, the second card's name comes from name2.
            GameManager.Instance.G_CarteChoixPlayer = name2;
            GameManager.Instance.G_DoubleKarma = 0;
            AfficheCarteDefausse(joueur);//Efface 2ème Carte et Ajoute en Back
        }

        //VERIFIE FIN position MULTI CHAKRA ET FIN DE MOUVEMENT + Kun
        if (GameManager.Instance.positionOnChakra.Count == 1)
        {
            // A single candidate is collected at once; two candidates get markers through
            // ChoixRecupereChakra instead.
            RecupereChakra(joueur);
        }
        else if (GameManager.Instance.positionOnChakra.Count == 2)
        {
            ChoixRecupereChakra();
        }

    }
    /// <summary>
    /// Server relay: every client closes the double karma panel.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void EffaceDoubleKarmaBackServerRpc()
    {
        EffaceDoubleKarmaBackClientRpc();
    }
    [ClientRpc]
    public void EffaceDoubleKarmaBackClientRpc()
    {
        Debug.Log("APRES effacement");
        PartieChakraKarma_Multi.Instance.Panel_Double_Karma(false);
    }

    //POSITION NETWORK
    [ServerRpc(RequireOwnership = false)]
    public void PositionPersoServerRpc(int phase, int Nnumjoueur, int Ncercle, int Nindex, Vector3 pos, string NcardName, int NdoubleKarma)
    {
        // Server relay. The phase, card name and double karma value travel with the move so that
        // each client repeats the same effects.
        PositionPersoClientRpc(phase, Nnumjoueur, Ncercle, Nindex, pos, NcardName, NdoubleKarma);
    }
    [ClientRpc]
    public void PositionPersoClientRpc(int phase, int Nnumjoueur, int Ncercle, int Nindex, Vector3 pos, string NcardName, int NdoubleKarma)
    {
        // Phase 1 frees the old cell and, through ChangeEtatSurCaseDouble, its paired crossing
        // cell.
        if (phase == 1) // Phase 1 : Efface Ancien Chakra
        {
            GestionPositions.Instance.ChangeEtat(Ncercle, Nindex, 0);
        }
        else if (phase == 2) // Phase 2 : Positionne Perso
        {
            // Phase 2 marks the new cell and its pair with the pawn, recomputes positionOnChakra
            // on this client and places the sprite.
            GestionPositions.Instance.ChangeEtat(Ncercle, Nindex, Nnumjoueur + 2);
            VerifieSiChakra(Ncercle, Nindex);
        }
        if (phase == 1) // Rétablit PositionOut Double
        {
            ChangeEtatSurCaseDouble(Ncercle, Nindex, 0);    // Efface les sorties des 2 cercles
        }
        else if (phase == 2) // Positionne Perso Double
        {
            ChangeEtatSurCaseDouble(Ncercle, Nindex, Nnumjoueur + 2);
            PositionneJoueurs(Nnumjoueur, Ncercle, Nindex, pos);
        }
        // Position KARMA_MEDITATION
        if (NcardName == "Karma_Meditation" && NdoubleKarma == 0)
        {
            // A single Karma_Meditation shows its effect on both the old and the new cell. The
            // sound plays only on phase 1, so it is heard once per move.
            PartieChakraKarma_Multi.Instance.DisplayMagic(Ncercle, Nindex);
            if (phase == 1)
            {
                GestionMusicsSounds.Instance.PlaySound(10); // Animation effet des cartes
            }
        }
    }

    //EFFACE ET REFRESH 
    public void Efface_Panel_Defausse()
    {

        // Destroy is deferred to the end of the frame, so these children still count until then;
        // unlike EffacerMainDuJoueur, these clearing helpers do not detach them.
        foreach (Transform child in panel_defausse)
        {
            if (child != null)
            {
                Destroy(child.gameObject);
            }
        }
    }

    public void Efface_Panel_Choix()
    {
        // Détruit les enfants du parent
        foreach (Transform child in panel_choix)
        {
            if (child != null)
            {
                Destroy(child.gameObject);
            }
        }
    }

    public void Efface_QuestionMark()
    {
        // Détruit les enfants du parent
        foreach (Transform child in ref_questionMark)
        {
            if (child != null)
            {
                Destroy(child.gameObject);
            }
        }
    }

    //POSITION CHAKRA
    public void ChoixBougePerso(int nbCase, int joueur)
    {
        // Finds every cell character joueur can reach by counting nbCase empty cells, with the
        // sign giving the direction and ring crossings followed. It then recomputes the chakra
        // candidates and places a marker on each end cell. Each array slot is one walker: its
        // ring, its cell and the empty cells it has counted so far.
        int[] arraycercle = new int[7]; // Maximum de cases parcourues : 2 (déplacement normal) * 3 (Max de recalcul de la case d'origine)
        int[] arraycaseindex = new int[7]; // Maximum de cases parcourues : 2 (déplacement normal) * 3 (Max de recalcul de la case d'origine)
        int[] arrayNbcase = new int[7];
        int Etatenextcase = 0;
        List<GestionPositions.Position> positions = GestionPositions.Instance.GetPositions(); // Récupère la Liste Position

        for (int i = 0; i < arraycercle.Length; i++)
            arraycercle[i] = -1;
        for (int i = 0; i < arraycaseindex.Length; i++)
            arraycaseindex[i] = -1;
        for (int i = 0; i < arrayNbcase.Length; i++)
            arrayNbcase[i] = 0;

        // Index of the last walker in use. The loop below reads it on every pass, so walkers added
        // during the walk also run.
        int recursiveCase = 0;

        foreach (var position in positions)
        {
            // Slot 0 starts on the pawn's cell. On a crossing cell, a second walker starts on the
            // paired cell with no steps counted; the pair (0,4)-(1,9) is used only while G_Sensei
            // is above -1.
            if (position.Etat == (joueur + 2)) //exclu case avec état 0 et 1
            {
                arraycercle[0] = position.Cercle;
                arraycaseindex[0] = position.CaseIndex;

                if (position.Cercle == 1 && position.CaseIndex == 4)
                {
                    arraycercle[1] = 2;    // Calcul case recursive du double changement de cercle
                    arraycaseindex[1] = 9; // Calcul case recursive du double changement de cercle
                }
                else if (position.Cercle == 2 && position.CaseIndex == 9)
                {
                    arraycercle[1] = 1;
                    arraycaseindex[1] = 4;
                }
                else if (position.Cercle == 2 && position.CaseIndex == 4)
                {
                    arraycercle[1] = 3;
                    arraycaseindex[1] = 4;
                }
                else if (position.Cercle == 3 && position.CaseIndex == 4)
                {
                    arraycercle[1] = 2;
                    arraycaseindex[1] = 4;
                }
                else if (position.Cercle == 3 && position.CaseIndex == 6)
                {
                    arraycercle[1] = 4;
                    arraycaseindex[1] = 9;
                }
                else if (position.Cercle == 4 && position.CaseIndex == 9)
                {
                    arraycercle[1] = 3;
                    arraycaseindex[1] = 6;
                }
                else if (position.Cercle == 4 && position.CaseIndex == 4)
                {
                    arraycercle[1] = 0;
                    arraycaseindex[1] = 9;
                }
                else if (position.Cercle == 0 && position.CaseIndex == 9)
                {
                    arraycercle[1] = 4;
                    arraycaseindex[1] = 4;
                }
                else if (position.Cercle == 0 && position.CaseIndex == 4 && GameManager.Instance.G_Sensei > -1)
                {
                    arraycercle[1] = 1;
                    arraycaseindex[1] = 9;
                }
                else if (position.Cercle == 1 && position.CaseIndex == 9 && GameManager.Instance.G_Sensei > -1)
                {
                    arraycercle[1] = 0;
                    arraycaseindex[1] = 4;
                }

                if (arraycercle[1] > -1)
                {
                    recursiveCase = 1;
                }
                break;
            }
        }

        for (int ctr = 0; ctr < recursiveCase + 1; ctr++)
        {
            // With the sensei pair active, a walker sitting on (0,4) or (1,9) counts one step at
            // once when that cell is empty, without moving.
            if (arrayNbcase[ctr] != nbCase && GameManager.Instance.G_Sensei > -1) // Deplacement Sensei ( NbCase = 0 )
            {
                if ((arraycaseindex[ctr] == 4 && arraycercle[ctr] == 0) || (arraycaseindex[ctr] == 9 && arraycercle[ctr] == 1))
                {
                    Etatenextcase = GestionPositions.Instance.ObtenirEtat(arraycercle[ctr], arraycaseindex[ctr]); //Etat prochaine case
                    if (nbCase > 0 && Etatenextcase == 0) // Déplace à Droite ( sens Horaire )
                    {
                        arrayNbcase[ctr] = arrayNbcase[ctr] + 1;  // Déplacement Sensei
                    }
                    else if (nbCase < 0 && Etatenextcase == 0)// Déplace à gauche ( sens Anti-Horaire )
                    {
                        arrayNbcase[ctr] = arrayNbcase[ctr] - 1; // Déplacement Sensei
                    }

                }
            }
            // With nbCase 0 there is no walk, so the markers go on the current cell and its pair.
            if (arraycaseindex[ctr] > -1 && arrayNbcase[ctr] != nbCase)
            {
                do
                {
                    // Moves one cell per pass, wrapping 11 to 0 clockwise and 0 to 11
                    // anticlockwise.
                    if (nbCase > 0) // Déplace à Droite ( sens Horaire )
                    {
                        arraycaseindex[ctr] = arraycaseindex[ctr] + 1;  // Déplacement sur l'axe x
                        if (arraycaseindex[ctr] > 11) arraycaseindex[ctr] = 0;
                    }
                    else if (nbCase < 0)// Déplace à gauche ( sens Anti-Horaire )
                    {
                        arraycaseindex[ctr] = arraycaseindex[ctr] - 1; // Déplacement sur l'axe x
                        if (arraycaseindex[ctr] < 0) arraycaseindex[ctr] = 11;
                    }

                    Etatenextcase = GestionPositions.Instance.ObtenirEtat(arraycercle[ctr], arraycaseindex[ctr]); //Etat prochaine case
                    // Only empty cells (state 0) count as steps; cells holding a chakra or a pawn
                    // are passed without counting. For example, nbCase 2 from (2,0), with a chakra
                    // on (2,1) and (2,2) and (2,3) empty, ends on (2,3).
                    if (nbCase > 0 && Etatenextcase == 0) // Déplace à Droite ( sens Horaire )
                    {
                        arrayNbcase[ctr] = arrayNbcase[ctr] + 1;  // Déplacement sur l'axe x
                    }
                    else if (nbCase < 0 && Etatenextcase == 0)// Déplace à gauche ( sens Anti-Horaire )
                    {
                        arrayNbcase[ctr] = arrayNbcase[ctr] - 1; // Déplacement sur l'axe x
                    }

                    // Off ring 3, passing cell 4 before the last step starts a walker on ring + 1
                    // (4 wraps to 0) at cell 9, or at cell 4 when the new ring is 3. Passing cell
                    // 9 starts one on ring - 1 (0 wraps to 4) at cell 4, or at cell 6 on ring 3.
                    // Ring 0 at cell 4 and ring 1 at cell 9 branch only with the sensei active. A
                    // new walker inherits the steps already counted.
                    if (arraycercle[ctr] != 3 && arrayNbcase[ctr] != nbCase) // Si différent de 3 pas de passage de cercle
                    {
                        if (arraycaseindex[ctr] == 4)
                        {
                            if (arraycercle[ctr] != 0 || GameManager.Instance.G_Sensei > -1)
                            {
                                recursiveCase = recursiveCase + 1;
                                arraycercle[recursiveCase] = arraycercle[ctr] + 1;
                                if (arraycercle[recursiveCase] > 4)
                                {
                                    arraycercle[recursiveCase] = 0;
                                }
                                switch (arraycercle[recursiveCase])
                                {
                                    case 0:
                                        arraycaseindex[recursiveCase] = 9;
                                        break;
                                    case 1:
                                        arraycaseindex[recursiveCase] = 9;
                                        break;
                                    case 2:
                                        arraycaseindex[recursiveCase] = 9;
                                        break;
                                    case 3:
                                        arraycaseindex[recursiveCase] = 4;
                                        break;
                                    default:
                                        break;
                                }
                                arrayNbcase[recursiveCase] = arrayNbcase[recursiveCase] + arrayNbcase[ctr]; // Ajoute le nb de case déplacer dans le cercle 2
                            }
                        }
                        else if (arraycaseindex[ctr] == 9)
                        {
                            if (arraycercle[ctr] != 1 || GameManager.Instance.G_Sensei > -1)
                            {
                                recursiveCase = recursiveCase + 1;
                                arraycercle[recursiveCase] = arraycercle[ctr] - 1;
                                if (arraycercle[recursiveCase] < 0)
                                {
                                    arraycercle[recursiveCase] = 4;
                                }
                                switch (arraycercle[recursiveCase])
                                {
                                    case 0:
                                        arraycaseindex[recursiveCase] = 4;
                                        break;
                                    case 1:
                                        arraycaseindex[recursiveCase] = 4;
                                        break;
                                    case 3:
                                        arraycaseindex[recursiveCase] = 6;
                                        break;
                                    case 4:
                                        arraycaseindex[recursiveCase] = 4;
                                        break;
                                    default:
                                        break;
                                }
                                arrayNbcase[recursiveCase] = arrayNbcase[recursiveCase] + arrayNbcase[ctr]; // Ajoute le nb de case déplacer dans le cercle 3
                            }
                        }
                    }

                    // On ring 3, cell 4 leads to (2,4) and cell 6 leads to (4,9), again carrying
                    // the steps already counted.
                    if (arraycercle[ctr] == 3 && arrayNbcase[ctr] != nbCase) // Cercle 3 - Passage par PortalNode
                    {
                        if (arraycaseindex[ctr] == 4)
                        {
                            recursiveCase = recursiveCase + 1;
                            arraycercle[recursiveCase] = 2;
                            arraycaseindex[recursiveCase] = 4;
                            arrayNbcase[recursiveCase] = arrayNbcase[ctr]; // Ajoute le nb de case déplacer dans le cercle 2
                        }
                        else if (arraycaseindex[ctr] == 6)
                        {
                            recursiveCase = recursiveCase + 1;
                            arraycercle[recursiveCase] = 4;
                            arraycaseindex[recursiveCase] = 9;
                            arrayNbcase[recursiveCase] = arrayNbcase[ctr]; // Ajoute le nb de case déplacer dans le cercle 2
                        }
                    }
                }
                while (arrayNbcase[ctr] != nbCase);
            }
        }

        if (joueur == GameManager.Instance.G_ChoixPlayer)
        {
            Efface_QuestionMark();
        }

        //Vérifie si état Chakra sur une position FIN + DISPLAY POINTE INTERROGATION
        for (int i = 0; i < recursiveCase + 1; i++)
        {
            // VerifieSiChakra clears and refills positionOnChakra for each end cell just before
            // its marker is made, so Display_QuestionMark tints each marker according to that
            // cell's own candidates.
            VerifieSiChakra(arraycercle[i], arraycaseindex[i]);
            Display_QuestionMark(arraycercle[i], arraycaseindex[i]);
        }

        if (GameManager.Instance.positionOnChakra.Count == 0)
        {
            GameManager.Instance.positionOnChakra.Clear();
        }
    }

    public void Display_QuestionMark(int cercle, int caseindex)
    {
        // Places one marker on the cell with its own QuestionMarkData. questionOuchoix is set
        // inside the Activate call and stays 0 when no case applies.
        int questionOuchoix = 0;

        QuestionMarkData tmp = ScriptableObject.CreateInstance<QuestionMarkData>();
        tmp.Tmpcercle = cercle;
        tmp.Tmpcaseindex = caseindex;
        Vector3 pos = GestionPositions.Instance.ObtenirCoordonnees(cercle, caseindex);
        GameObject questionMarkInstance = Instantiate(questionMark, pos, Quaternion.identity, ref_questionMark);

        // The static counter gives every marker a distinct name for as long as the class is
        // loaded.
        questionMarkInstance.name = $"Question_Mark_{instanceCount}"; // Nommer l'instance
        instanceCount++; // Incrémenter après avoir nommé l'instance      

        // Appliquer ScriptableObject au QuestionMark pour la lancer l'animation
        QuestionMarkCliquee questionMarkScript = questionMarkInstance.GetComponent<QuestionMarkCliquee>();
        questionMarkScript.questionMarkData = tmp;

        //Réduit faire cible des points d'interregation pour fin de tour
        if (GameManager.Instance.G_CarteChoixPlayer == "Karma_Restitution" && GameManager.Instance.G_DoubleKarma == 0)
        {
            // Karma_Restitution outside a double karma starts marker mode 2, Double_Chakra0 mode 3
            // and Double_Chakra1 mode 4. Any other card leaves the marker unstarted here.
            questionMarkScript.Activate(questionOuchoix = 2);
        }
        else if (GameManager.Instance.G_CarteChoixPlayer == "Double_Chakra0")
        {
            questionMarkScript.Activate(questionOuchoix = 3);
        }
        else if (GameManager.Instance.G_CarteChoixPlayer == "Double_Chakra1")
        {
            questionMarkScript.Activate(questionOuchoix = 4);
        }
        //Colorie Curseur
        if (GameManager.Instance.positionOnChakra.Count > 0)
        {
            // Modifier la couleur du SpriteRenderer de l'enfant
            Transform childTransform = questionMarkInstance.transform.Find("Question_Mark_Sprite");
            if (childTransform != null)
            {
                SpriteRenderer childSpriteRenderer = childTransform.GetComponent<SpriteRenderer>();
                // Only plain markers (questionOuchoix 0) get the newColor tint, and only when
                // their cell has chakra candidates.
                if (childSpriteRenderer != null && questionOuchoix == 0)
                {
                    childSpriteRenderer.color = newColor;
                }
            }
        }
    }

    //POSITIONNER CHAKRA
    public void PositionneChakra()
    {
        // Creates a token from its ring's prefab at the anchor of each cell in state 1, so
        // RechercherCoordonnees must have filled Coordonnees first. The token is named by its flat
        // number, for example "58" for (4, 10), which is how RecupereChakraClientRpc finds it.
        foreach (var position in GestionPositions.Instance.GetPositions())
        {
            if (position.Etat == 1)
            {
                GameObject chakraInstance = Instantiate(
                    chakra[position.Cercle],
                    position.Coordonnees.transform.position,
                    Quaternion.identity,
                    parentchakra
                );
                // Set the name for the instantiated object
                chakraInstance.name = (position.Cercle * 12 + position.CaseIndex).ToString();
            }
        }
    }

    public void RestitueChakra(int numcercle, int numcase)
    {
        // Clears the markers and broadcasts that the local seat returns a chakra to (numcercle,
        // numcase).
        Efface_QuestionMark();
        RestitutionServerRpc(GameManager.Instance.G_ChoixPlayerTour, numcercle, numcase);
    }

    [ServerRpc(RequireOwnership = false)]
    private void RestitutionServerRpc(int playerId, int numcercle, int numcase)
    {
        RestitutionClientRpc(playerId, numcercle, numcase);
    }

    [ClientRpc]
    private void RestitutionClientRpc(int playerId, int numcercle, int numcase)
    {
        // Objet de départ
        float duration = 0.35f; // Durée du déplacement en secondes

        // On every client, a new token of that ring drops from 10 units above the cell onto it in
        // 0.35 s and is named by its flat number. The counter shows the player's chakra count for
        // that ring, read from GestionCartes at this moment.
        int numjoueur = GameManager.Instance.G_Player[playerId];

        Vector3 endPos = GestionPositions.Instance.ObtenirCoordonnees(numcercle, numcase);
        Vector3 startPos = endPos;
        startPos.y = startPos.y + 10;

        GameObject chakraInstance = Instantiate(chakra[numcercle], startPos, Quaternion.identity, parentchakra);
        chakraInstance.name = (numcercle * 12 + numcase).ToString();

        StartCoroutine(MoveObject(chakraInstance, startPos, endPos, duration));

        int Kunchakra = GestionCartes.Instance.joueurs[playerId].ObtenirNombreDeChakrasParType(numcercle);

        // Another seat's counter is updated by character number; the local one goes through
        // UpdateKunJoueurText.
        if (playerId != GameManager.Instance.G_ChoixPlayerTour)
        {
            PartieChakraKarma_Multi.Instance.UpdateKunText(numjoueur, numcercle, Kunchakra.ToString());
        }
        else
        {
            PartieChakraKarma_Multi.Instance.UpdateKunJoueurText(numcercle, Kunchakra, 0);
        }
    }

    // Coroutine pour déplacer un objet
    private IEnumerator MoveObject(GameObject obj, Vector3 startPos, Vector3 endPos, float duration)
    {
        // Moves in a straight line over duration seconds, stepping with Time.deltaTime, then snaps
        // to endPos because the last frame usually stops short. For example, 0.35 s at 60 frames
        // per second takes about 21 frames.
        float elapsedTime = 0f;

        // Position de départ
        obj.transform.position = startPos;

        while (elapsedTime < duration)
        {
            // Interpolation linéaire pour déplacer l'objet
            obj.transform.position = Vector3.Lerp(startPos, endPos, (elapsedTime / duration));
            elapsedTime += Time.deltaTime; // Incrémentez le temps écoulé
            yield return null; // Attendre la prochaine frame
        }

        // Assurez-vous que l'objet est exactement à la position cible à la fin
        obj.transform.position = endPos;
    }

    //VERIFIE SI CHAKRA POUR POINTE INTERROGATION
    public void VerifieSiChakra(int ncercle, int ncaseindex)
    {
        // Rebuilds positionOnChakra with the flat numbers of chakra cells (state 1) that lie one
        // cell clockwise of the given cell, leaving out the ring the sensei blocks.
        int caseTmp;
        int senseiTmp = -1;
        GameManager.Instance.positionOnChakra.Clear(); // Reset chakra liste

        // The sensei rule applies when G_Sensei / 5 equals the active seat's character, and the
        // blocked ring is G_Sensei % 5; for example, 13 gives character 2 and ring 3. With
        // G_Sensei -1, C# integer division gives 0 with remainder -1, so no ring is left out.
        if ((GameManager.Instance.G_Sensei / 5) == GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif])
        {
            senseiTmp = GameManager.Instance.G_Sensei % 5;
        }

        // Next cell clockwise, wrapping 11 to 0.
        caseTmp = ncaseindex + 1;

        if (caseTmp > 11)
        {
            caseTmp = 0;
        }

        // A crossing cell checks the next cell on both rings of its pair, so it can yield two
        // candidates. (1,4)-(2,9) gives 34 = (2,10) and 17 = (1,5); (2,4)-(3,4) gives 41 and 29;
        // (3,6)-(4,9) gives 58 and 43; and (4,4)-(0,9) gives 53 and 10.
        if ((ncaseindex == 4 && ncercle == 1) || (ncaseindex == 9 && ncercle == 2))
        {
            if (GestionPositions.Instance.ObtenirEtat(2, 10) == 1 && senseiTmp != 2)
            {
                GameManager.Instance.positionOnChakra.Add(34);     // Sortie exterieure
            }
            if (GestionPositions.Instance.ObtenirEtat(1, 5) == 1 && senseiTmp != 1)
            {
                GameManager.Instance.positionOnChakra.Add(17);       // Sortie interieure
            }
        }
        else if ((ncaseindex == 4 && ncercle == 2) || (ncaseindex == 4 && ncercle == 3))
        {
            if (GestionPositions.Instance.ObtenirEtat(3, 5) == 1 && senseiTmp != 3)
            {
                GameManager.Instance.positionOnChakra.Add(41);     // Sortie interieure
            }
            if (GestionPositions.Instance.ObtenirEtat(2, 5) == 1 && senseiTmp != 2)
            {
                GameManager.Instance.positionOnChakra.Add(29);     // Sortie exterieure 
            }
        }
        else if ((ncaseindex == 6 && ncercle == 3) || (ncaseindex == 9 && ncercle == 4))
        {
            if (GestionPositions.Instance.ObtenirEtat(4, 10) == 1 && senseiTmp != 4)
            {
                GameManager.Instance.positionOnChakra.Add(58);
            }
            if (GestionPositions.Instance.ObtenirEtat(3, 7) == 1 && senseiTmp != 3)
            {
                GameManager.Instance.positionOnChakra.Add(43);
            }
        }
        else if ((ncaseindex == 4 && ncercle == 4) || (ncaseindex == 9 && ncercle == 0))
        {
            if (GestionPositions.Instance.ObtenirEtat(4, 5) == 1 && senseiTmp != 4)
            {
                GameManager.Instance.positionOnChakra.Add(53);
            }
            if (GestionPositions.Instance.ObtenirEtat(0, 10) == 1 && senseiTmp != 0)
            {
                GameManager.Instance.positionOnChakra.Add(10);
            }
        }
        else if (GestionPositions.Instance.ObtenirEtat(ncercle, caseTmp) == 1 && ncercle != senseiTmp)
        {
            // Any other cell yields at most one candidate; for example, (2,3) with a chakra on
            // (2,4) adds 28.
            GameManager.Instance.positionOnChakra.Add(ncercle * 12 + caseTmp);
        }
    }
    //AFFICHE PSEUDO
    public void AfficheFirst_Pseudo(int num, string name)
    {
        // Writes the same name into the label and its outline for character num.
        Pseudo_txt[num].text = name;
        Pseudo_Outline_txt[num].text = name;
    }
    public void Affiche_Pseudo(int num)
    {
        Pseudo_txt[num].enabled = true;
        Pseudo_Outline_txt[num].enabled = true;

    }

    public void Cache_Pseudo(int num)
    {
        Pseudo_txt[num].enabled = false;
        Pseudo_Outline_txt[num].enabled = false;
    }

    //AFFICHE UN TEXT EXPLIQUANT LA CARTE POSEE
    public void OnToggleDisplayExplainCard()
    {
        // Flips G_ExplainCard. Turning it on shows every character's label; turning it off clears
        // the explanation and hides them. The background follows the flag.
        GameManager.Instance.G_ExplainCard = !GameManager.Instance.G_ExplainCard;
        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
        {
            if (GameManager.Instance.G_ExplainCard)
            {
                Affiche_Pseudo(GameManager.Instance.G_Player[i]);
            }
            else
            {
                cardDisplay.text = "";
                Cache_Pseudo(GameManager.Instance.G_Player[i]);
            }
            ExplainBack.SetActive(GameManager.Instance.G_ExplainCard);
        }
    }

    public void DisplayExplain(string explain)
    {
        // Stopping the previous coroutine keeps its timer from blanking the new text early.
        if (displayExplainCoroutine != null)
        {
            StopCoroutine(displayExplainCoroutine);
        }
        displayExplainCoroutine = StartCoroutine(DisplayExplainAttack(explain));
    }

    public IEnumerator DisplayExplainAttack(string explain)
    {
        // The text stays 8 s, or 50 s once G_Victory is set. The colour follows the active seat's
        // element even when nothing is written, and the text is set only when explanations are on
        // and explain is not null.
        float time = 8;
        if (GameManager.Instance.G_Victory)
        {
            time = 50;
        }
        switch (GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif])
        {
            case 0:
                cardDisplay.color = new Color(0f, 0.3f, 0f, 1f); //Couleur Bois
                break;

            case 1:
                cardDisplay.color = new Color(0.4f, 0f, 0f, 1f); //Couleur Feu
                break;

            case 2:
                cardDisplay.color = new Color(0.5f, 0.4f, 0f, 1f); //Couleur Terre
                break;

            case 3:
                cardDisplay.color = new Color(0.2f, 0.2f, 0.2f, 1f); //Couleur Métal
                break;

            case 4:
                cardDisplay.color = new Color(0f, 0.3f, 0.6f, 1f); //Couleur Eau
                break;
        }
        if (explain != null && GameManager.Instance.G_ExplainCard)
        {
            cardDisplay.text = explain;
            yield return new WaitForSeconds(time);
            cardDisplay.text = "";
        }

    }

    public void MoveCamera(float deg)
    {
        // Turns the decor around y by -3 × deg degrees, comparing y in the range -180 to 180. Only
        // steps of exactly ±2.5 are limited: 2.5 stops once y is below -14, and -2.5 once y is
        // above 14. For example, from 0, steps of 2.5 give -7.5, then -15, then stop.
        Quaternion rotation = decor.transform.rotation;
        Vector3 rotationAngles = rotation.eulerAngles;

        if (rotationAngles.y > 180f)
            rotationAngles.y -= 360f;

        if (rotationAngles.y < -14f && deg == 2.50f)
        {
            return;
        }
        else if (rotationAngles.y > 14 && deg == -2.50f)
        {
            return;
        }
        rotationAngles.y = rotationAngles.y + deg * -3; // Augmente l'angle de rotation sur l'axe Y pour un déplacement visuel
        rotation = Quaternion.Euler(rotationAngles);
        decor.transform.rotation = rotation;
    }

}
