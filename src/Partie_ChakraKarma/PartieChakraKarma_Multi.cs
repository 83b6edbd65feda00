/*
 * Runs the karma-card actions of a networked match. A card name sets the pending action in
 * karma_Choix, a click on an opponent kun in Display_Choix_KunIA picks the target, and a click on
 * an element completes it: Karma_Capture handles the target's kun and Karma_Echange the local kun.
 * Every change to shared game data goes through a ServerRpc that only relays to a ClientRpc, so
 * each client applies it to its own GestionCartes, GameManager and board data and then redraws the
 * chakra counters. karma_Choix, karma_joueur, elementcible and doublechakra carry the choice
 * between clicks, and Preparation_Karma_Vol(2) resets them. Coroutines wait on waitTransfert,
 * which the ClientRpc handlers set once a swap is applied.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Unity.Netcode;

public class PartieChakraKarma_Multi : NetworkBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; any later copy destroys its own GameObject, so other
    /// scripts reach this component only through Instance.
    /// </summary>
    public static PartieChakraKarma_Multi Instance { get; private set; }

    [Header("Sensei")]
    [SerializeField] private GameObject sensei;
    [SerializeField] GameObject senseiback;
    [SerializeField] GameObject senseichoixback;


    [Header("Kuns IA")]
    [SerializeField] private GameObject kunParent;
    /// <summary>
    /// Opponent kun objects indexed by character number (the values stored in G_Player), switched
    /// on by Display_Kun_Joueur_A.
    /// </summary>
    [SerializeField] GameObject[] kunIA;
    /// <summary>
    /// Five element counters of the kun-choice panel, refilled by UpdateKunIAText for whichever
    /// opponent was clicked; Karma_Capture writes a preview count here during an exchange.
    /// </summary>
    [SerializeField] TextMeshProUGUI[] ChakraIA;
    /// <summary>
    /// ChakraIA_0 to ChakraIA_4 hold the permanent counters of each character's kun, indexed by
    /// element; UpdateKunText and DisplaySenseiIA pick the array from the character number.
    /// </summary>
    [SerializeField] TextMeshProUGUI[] ChakraIA_0;
    [SerializeField] TextMeshProUGUI[] ChakraIA_1;
    [SerializeField] TextMeshProUGUI[] ChakraIA_2;
    [SerializeField] TextMeshProUGUI[] ChakraIA_3;
    [SerializeField] TextMeshProUGUI[] ChakraIA_4;


    [Header("Kun Choix IA")]
    [SerializeField] GameObject kun_Choix_IA;
    [SerializeField] Image IA_perso_heads;
    [SerializeField] Image IA_kun;

    [Header("Images Head")]
    [SerializeField] Sprite[] images_head;
    [Header("Images Element")]
    [SerializeField] Sprite[] images_kun;

    [Header("Kun Joueur")]
    [SerializeField] Image perso_heads;
    [SerializeField] Image perso_heads_outline;
    [SerializeField] Image kun;
    /// <summary>
    /// Local player's counters indexed by element; the grandparent of each counter is where
    /// UpdateKunJoueurSensei anchors the sensei marker.
    /// </summary>
    [SerializeField] TextMeshProUGUI[] ChakraJoueur;

    [Header("Panel OFF")]
    [SerializeField] Transform panel_ia_off;
    [SerializeField] Transform panel_main_off;
    [SerializeField] Transform panel_choixjoueur_off;
    [SerializeField] Transform panel_joueur_off;
    [SerializeField] Transform panel_choix_IA_off;
    [SerializeField] Transform panel_double_karma;
    [SerializeField] Transform panel_double_chakra;
    [SerializeField] Transform panel_kun_joueur_off;

    [Header("Text Adv")]
    [SerializeField] Animator adv_Text;

    [Header("VFX")]
    [SerializeField] GameObject[] Vfx;
    /// <summary>
    /// Entries 0 to 3 are driven by the board-cell tags of DisplayMagic(int, int); entries 4 and 5
    /// belong to the two sensei cells and are also resized by DisplayMagic(bool).
    /// </summary>
    [SerializeField] ParticleSystem[] magicsystem;

    /// <summary>
    /// Pending karma action: -1 none, 0 card steal, 1 capture, 2 transfert, 3 exchange, 4 sensei
    /// placement, 5 restitution, 6 inversion, 7 double chakra, 8 secret. The values come from
    /// DisplayCartesKarma and the Double_Chakra, VolCarteAdversaire and DisplayAdvSecret entry
    /// points.
    /// </summary>
    private int karma_Choix = -1;
    /// <summary>
    /// Character number, not player slot, of the opponent kun chosen in Display_Choix_KunIA; later
    /// steps scan G_Player to turn it back into a slot for GestionCartes.joueurs.
    /// </summary>
    private int karma_joueur = -1;
    /// <summary>
    /// Element picked on the target kun during an exchange (mode 3), sent as elementCible once the
    /// local element is chosen; -1 after each reset.
    /// </summary>
    private int elementcible = -1;
    private Dictionary<string, Dictionary<string, TextMeshProUGUI>> kunTextComponents;
    /// <summary>
    /// Double-chakra progress: 0 before the first of the two restitutions, 1 after it.
    /// Karma_Partie_Restitution also appends it to G_CarteChoixPlayer.
    /// </summary>
    private int doublechakra = 0;
    /// <summary>
    /// Cleared just before a transfert or exchange RPC is sent and set by the matching client
    /// handler. AttendreFinTransfert and AttendreFinEchange resume only once it is true.
    /// </summary>
    bool waitTransfert = false;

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
    /// Maps a karma card name to a pending action. Transfert and Meditation start at once. Exchange
    /// is accepted only if the local player holds the sensei or owns at least one chakra; otherwise
    /// karma_Choix keeps its previous value.
    /// </summary>
    public void DisplayCartesKarma(string name)
    {
        if (name == "Karma_Transfert")
        {
            Prepa_Preparation_Karma(true, 0);
            karma_Choix = 2;

        }
        else if (name == "Karma_Meditation")
        {
            Prepa_Karma_Meditation();

        }
        else if (name == "Karma_Capture")
        {
            karma_Choix = 1;
        }
        else if (name == "Karma_Echange")
        {
            // GestionCartes.joueurs is indexed by player slot (G_ChoixPlayerTour for the local
            // one). G_Sensei / 5 yields a character number that is compared to G_ChoixPlayer; for
            // example, G_Sensei 13 means character 2 holds the sensei on element 3.
            int nbr_chakra = GestionCartes.Instance.joueurs[GameManager.Instance.G_ChoixPlayerTour].NombreTotalDeChakras();
            if (((GameManager.Instance.G_Sensei / 5) == GameManager.Instance.G_ChoixPlayer) || nbr_chakra > 0)
            {
                karma_Choix = 3;
            }
        }
        else if (name == "Karma_Sensei")
        {
            karma_Choix = 4;
        }
        else if (name == "Karma_Restitution")
        {
            karma_Choix = 5;
        }
        else if (name == "Karma_Inversion")
        {
            karma_Choix = 6;
        }

        // Targeting modes light up the opponent kuns. Sensei placement (4) and restitution (5)
        // also enable the local kun's buttons, because those actions may apply to the player's own
        // kun.
        if (karma_Choix == 1 || karma_Choix == 3 || karma_Choix == 4 || karma_Choix == 5 || karma_Choix == 6)
        {
            Prepa_Preparation_Karma(true, 0);
            if (karma_Choix == 4 || karma_Choix == 5)
            {
                panel_joueur_off_appli(true);
            }
        }
    }

    public void DisplayAdvSecret()
    {
        // Highlights the opponents; mode 8 makes the next kun click open that opponent's secret or
        // extreme display instead of a chakra action.
        Prepa_Preparation_Karma(true, 0);
        karma_Choix = 8;
    }

    public void Double_Chakra()
    {
        // Clears the board prompts and closes the target panels first, then offers the action only
        // to a sensei holder with at least two chakras and more than 2 points this turn. The
        // second branch of Karma_Echange deducts the 3-point cost.
        int nbr_chakra = 0;

        PartieLive_Multi.Instance.Efface_Panel_Choix();
        PartieLive_Multi.Instance.Efface_Tmp_CarteMain("",0);
        PartieLive_Multi.Instance.Efface_QuestionMark();

        // Preparation_Karma_Vol(2) resets karma_Choix to -1, so mode 7 has to be set after it; a
        // player who fails the check is left with no pending action.
        Preparation_Karma_Vol(2);
        if (GameManager.Instance.G_language == 0)
        {
            PartieLive_Multi.Instance.DisplayExplain("Restituer 2 chakras pour pouvoir replacer le sensei sur sa base (3 points).");

        }
        else
        {
            PartieLive_Multi.Instance.DisplayExplain("Restitute 2 chakras to place the sensei back on its base (3 points).");


        }

        nbr_chakra = GestionCartes.Instance.joueurs[GameManager.Instance.G_ChoixPlayerTour].NombreTotalDeChakras();

        if (((GameManager.Instance.G_Sensei / 5) == GameManager.Instance.G_ChoixPlayer) && nbr_chakra > 1 && GameManager.Instance.G_PointsparTour > 2)
        {
            panel_joueur_off_appli(true);
            Prepa_Double_Chakra(true);
            karma_Choix = 7;
        }
    }

    public void Prepa_Double_Chakra(bool etat)
    {
        panel_double_chakra.gameObject.SetActive(etat);
    }
    public void Double_Karma()
    {
        // Closes the kun-choice panel. The panel then opens only if VerifierCartesKarma reports a
        // usable pair for the local slot, in which case G_DoubleKarma is set to 1.
        Efface_Kun_Choix_IA();

        PartieLive_Multi.Instance.Efface_Tmp_CarteMain("",0);

        bool doublekarma = GestionCartes.Instance.VerifierCartesKarma(GameManager.Instance.G_ChoixPlayerTour);

        if (GameManager.Instance.G_language == 0)
        {
            PartieLive_Multi.Instance.DisplayExplain("Défausser 2 cartes Karma de même valeur pour vous déplacer de la valeur indiquée.");

        }
        else
        {
            PartieLive_Multi.Instance.DisplayExplain("Discard 2 Karma cards of the same value to move by the value indicated.");

        }

        if (doublekarma == true)
        {
            GameManager.Instance.G_DoubleKarma = 1;
            Prepa_Double_Karma(true);
        }
    }

    public void Prepa_Double_Karma(bool etat)
    {
        PartieLive_Multi.Instance.Efface_QuestionMark();
        PartieLive_Multi.Instance.Efface_Panel_Choix();

        // The temporary hand cards are cleared only while G_DoubleKarma is below 10 and the active
        // player is the local one. The panel is toggled in every case.
        if (GameManager.Instance.G_DoubleKarma < 10 && GameManager.Instance.G_JoueurActif == GameManager.Instance.G_ChoixPlayerTour)
        {
            PartieLive_Multi.Instance.Efface_Tmp_CarteMain("",0);
        }
        Panel_Double_Karma(etat);
    }

    public void Panel_Double_Karma(bool etat)
    {
        panel_double_karma.gameObject.SetActive(etat);
    }
    public void VolCarteAdversaire()
    {
        // Opens the opponent panels (any value other than 0, 2 or 3 opens them). karma_Choix is
        // set to 0 afterwards because Preparation_Karma_Vol always resets it to -1.
        Preparation_Karma_Vol(1);
        karma_Choix = 0;
    }

    /// <summary>
    /// Common opening and closing step for the target panels. choix 0 or 2 closes them and slides
    /// the player-choice panel to x 162, while other values open them at x 412. choix 2 also hides
    /// the kun-choice panel, and choix 3 leaves the highlight untouched. Every call locks the local
    /// kun buttons and clears karma_Choix and elementcible, so callers must set a new mode after
    /// calling it.
    /// </summary>
    public void Preparation_Karma_Vol(int choix)
    {
        int positionmove = 412;
        bool panelvalue = true;

        if (choix == 0 || choix == 2)
        {
            panelvalue = false;
        }

        if (panelvalue == false)
        {
            positionmove = 162;
        }

        panel_main_off.gameObject.SetActive(panelvalue);
        panel_choix_IA_off.gameObject.SetActive(panelvalue);

        if (choix == 2)
        {
            kun_Choix_IA.SetActive(panelvalue);
        }
        Bouge_Panel_Choix_Joueur(positionmove);
        if (choix != 3)
        {
            Prepa_Preparation_Karma(panelvalue, 0);
        }

        panel_joueur_off_appli(false);

        karma_Choix = -1;
        elementcible = -1;
    }

    /// <summary>
    /// open shows the opponent highlight (animator flag and Vfx[10]). Level 0 also hides
    /// panel_ia_off while open and shows it when closed, while level 1 leaves that panel as it is.
    /// </summary>
    public void Prepa_Preparation_Karma(bool open, int level)
    {
        if (level == 0)
        {
            panel_ia_off.gameObject.SetActive(!open);
        }
        adv_Text.SetBool("Adv_Color", open);
        Vfx[10].SetActive(open);
    }
    public void Efface_Kun_Choix_IA()
    {
        kun_Choix_IA.SetActive(false);
    }

    /// <summary>
    /// Only the anchored x changes and y is kept; nothing happens if the panel has no
    /// RectTransform.
    /// </summary>
    public void Bouge_Panel_Choix_Joueur(int move)
    {
        RectTransform rectTransform = panel_choixjoueur_off.GetComponent<RectTransform>();
        if (rectTransform != null)
        {
            Vector2 anchoredPosition = rectTransform.anchoredPosition;
            anchoredPosition.x = move;
            rectTransform.anchoredPosition = anchoredPosition;
        }
    }

    /// <summary>
    /// Runs on the server for any client, since ownership is not required. The steal is applied to
    /// the server's own card data here, and clients are told the outcome.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    void VolCarteServerRpc(int playerId, int playerCible)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        // Logique serveur
        GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[playerId];
        // Hand size before the steal, used as the slot where the stolen card is read back on the
        // thief's hand and sent as nbCartes. For example, a thief holding 3 cards reads Main[3].
        int id_carte_vol = joueur.Main.Count;
        int res = GestionCartes.Instance.VoldeCarte(playerCible, playerId, -1);
        if (res < 0)
        {
            return; // Aucune carte volée (main vide ou pleine) : rien à transmettre
        }
        string nomCarte = joueur.Main[id_carte_vol].Nom;
        Debug.Log("Nom de la carte RECU : " + nomCarte);
        VolCarteClientRpc(playerId, playerCible, res, id_carte_vol, nomCarte); // Informer tous les clients
    }

    /// <summary>
    /// The server already changed its card data in the ServerRpc, so the !IsServer guards keep a
    /// host from applying the steal twice. The victim's client removes card index carteVole, the
    /// thief's client rebuilds the card from its name, and other clients change nothing.
    /// </summary>
    [ClientRpc]
    void VolCarteClientRpc(int playerId, int playerCible, int carteVole, int nbCartes, string nomCarte)
    {

        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        if (playerCible == GameManager.Instance.G_ChoixPlayerTour)
        {
            StartCoroutine(ActiveVfx(8, 3));
            if (playerCible == GameManager.Instance.G_ChoixPlayerTour)
            {// Logique client locale
                StartCoroutine(ActiveVfx(8, 0));
            }
            else
            {
                StartCoroutine(ActiveVfx(8, 3 + playerId));
            }

            // Retirer la carte du joueur
            if (!IsServer)
            {
                GestionCartes.Instance.joueurs[playerCible].JouerCarte(carteVole);
            }
            PartieLive_Multi.Instance.EffacerMainDuJoueur(carteVole);
        }
        else if (playerId == GameManager.Instance.G_ChoixPlayerTour)
        {
            StartCoroutine(ActiveVfx(8, 0));
            if (!IsServer)
            {
                GestionCartes.Carte carteATransmettre = GestionCartes.Instance.AjouterCarteParNom(nomCarte);
                GestionCartes.Instance.joueurs[playerId].AjouterCarteALaMain(carteATransmettre);
            }
            PartieLive_Multi.Instance.AfficherMainDuJoueur(nbCartes, true);
        }

    }

    /// <summary>
    /// choix is the character number of the clicked kun; each mode turns it into a player slot by
    /// scanning G_Player. Every call ends by removing the highlight with level 1, which leaves
    /// panel_ia_off as it is.
    /// </summary>
    public void Display_Choix_KunIA(int choix)
    {
        if (karma_Choix == 0)
        {// CARTES //karma_choix == 2 IS TRANSFERT
            // In steal mode the slot defaults to 0 if no player has that character.
            int karma_playerCible = 0;
            for (int j = 0; j < GameManager.Instance.G_NbPlayer; j++)
            {
                if (GameManager.Instance.G_Player[j] == choix)
                {
                    karma_playerCible = j;
                }
            }

            VolCarteServerRpc(GameManager.Instance.G_ChoixPlayerTour, karma_playerCible);
            Preparation_Karma_Vol(0);
        }
        else if (karma_Choix == 1 || karma_Choix == 3 || karma_Choix == 4 || karma_Choix == 5)
        {// ELEMENT INVERSION KARMA CHAKRA //karma_choix == 6 IS INVERSION
            int karma_playerCible = -1;
            for (int j = 0; j < GameManager.Instance.G_NbPlayer; j++)
            {
                if (GameManager.Instance.G_Player[j] == choix)
                {
                    karma_playerCible = j;
                }
            }


            // The kun-choice panel opens only for a target that owns chakras, except in sensei
            // mode, where the sensei may go on an empty element.
            if (GestionCartes.Instance.joueurs[karma_playerCible].NombreTotalDeChakras() > 0 || karma_Choix == 4)
            {

                if (IA_perso_heads != null && images_head[choix] != null)
                {
                    IA_perso_heads.sprite = images_head[choix];
                }
                if (IA_kun != null && images_kun[choix] != null)
                {
                    IA_kun.sprite = images_kun[choix];
                }

                UpdateKunIAText(choix);
                panel_choix_IA_off.gameObject.SetActive(false);
                kun_Choix_IA.SetActive(true);
                // Kept for Karma_Capture and Karma_Echange, which act on this kun once an element
                // is clicked.
                karma_joueur = choix;
            }
        }
        else if (karma_Choix == 2)
        {// TRANSFERT
            // Cleared before the RPC so the coroutine waits for this transfert and not a value
            // left over from an earlier one.
            waitTransfert = false;
            TransfertServerRpc(GameManager.Instance.G_ChoixPlayerTour, choix);
            StartCoroutine(AttendreFinTransfert());


        }
        else if (karma_Choix == 6)
        {// INVERSION
         //Trouve le joueur cible
            int karma_playerCible = -1;

            for (int j = 0; j < GameManager.Instance.G_NbPlayer; j++)
            {
                if (GameManager.Instance.G_Player[j] == choix)
                {
                    karma_playerCible = j;
                    break; // Sortir de la boucle une fois le client trouvé
                }
            }

            InversionKunServerRpc(GameManager.Instance.G_ChoixPlayerTour, karma_playerCible);
        }

        else if (karma_Choix == 8)
        {// ADV SECRET
            int karma_playerCible = -1;

            for (int j = 0; j < GameManager.Instance.G_NbPlayer; j++)
            {
                if (GameManager.Instance.G_Player[j] == choix)
                {
                    karma_playerCible = j;
                    break; // Sortir de la boucle une fois le client trouvé
                }
            }

            if (GameManager.Instance.G_Secret == true)
            {
                PartieSecret.Instance.DisplaySecret(karma_playerCible);
            }
            else if (GameManager.Instance.G_Extrem == true)
            {
                PartieSecret.Instance.DisplayExtrem(karma_playerCible);
            }
            Preparation_Karma_Vol(2);
        }

        Prepa_Preparation_Karma(false, 1);
    }

    /// <summary>
    /// Resumes once Karma_Transfert has swapped the pawns on the active player's client. It finds
    /// the local pawn (state G_ChoixPlayer + 2) and lets VerifieSiChakra fill positionOnChakra. One
    /// entry is collected directly, two entries ask the player to choose, and zero collects
    /// nothing.
    /// </summary>
    private IEnumerator AttendreFinTransfert()
    {
        yield return new WaitUntil(() => waitTransfert); // Attendre que waitTransfert soit true
                                                         // Code à exécuter après le transfert
        Debug.Log("Transfert terminé, poursuite de l'exécution : " + waitTransfert);


        List<GestionPositions.Position> positions = GestionPositions.Instance.GetPositions();

        foreach (var position in positions)
        {
            if (position.Etat == (GameManager.Instance.G_ChoixPlayer + 2))
            {
                PartieLive_Multi.Instance.VerifieSiChakra(position.Cercle, position.CaseIndex);
                Debug.Log($"POSITION : CERCLE - {position.Cercle} - CASE - {position.CaseIndex}");
                break;
            }
        }

        if (GameManager.Instance.positionOnChakra.Count == 1)
        {

            PartieLive_Multi.Instance.RecupereChakra(GameManager.Instance.G_ChoixPlayer);
        }
        else if (GameManager.Instance.positionOnChakra.Count == 2)
        {

            PartieLive_Multi.Instance.ChoixRecupereChakra();
        }

        Prepa_Preparation_Karma(false, 0);
        PartieLive_Multi.Instance.Efface_Panel_Choix();
        PartieLive_Multi.Instance.AfficheCarteDefausse(GameManager.Instance.G_ChoixPlayer);

    }

    /// <summary>
    /// Relays the inversion unchanged; each client performs the swap itself in
    /// InversionKunClientRpc.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    void InversionKunServerRpc(int playerId, int playerIdCible)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        // Exécute la logique côté serveur
        InversionKunClientRpc(playerId, playerIdCible);
    }

    /// <summary>
    /// Each client calls InversionKun on its own copies of both players. When it succeeds, the
    /// sensei follows the kun it sat on: its owner in G_Sensei is replaced and the element is kept.
    /// For example, G_Sensei 7 (owner 1, element 2) becomes 17 when character 1 inverts with
    /// character 3.
    /// </summary>
    [ClientRpc]
    void InversionKunClientRpc(int playerId, int playerIdCible)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }
        GestionCartes.Joueur joueurActif = GestionCartes.Instance.joueurs[playerId];
        GestionCartes.Joueur joueurCible = GestionCartes.Instance.joueurs[playerIdCible];

        int playerCible = GameManager.Instance.G_Player[playerIdCible];
        int player = GameManager.Instance.G_Player[playerId];

        bool verifInversion = joueurActif.InversionKun(joueurCible, player, playerCible);
        if (verifInversion)
        { // Si l'inversion a été effectuée
            if (playerId == GameManager.Instance.G_ChoixPlayerTour)
            {
                StartCoroutine(ActiveVfx(9, 1));
            }
            else
            {
                StartCoroutine(ActiveVfx(9, 5 + playerId));
            }

            // Met à jour l'affichage du Sensei si besoin
            if (player == (GameManager.Instance.G_Sensei / 5) && GameManager.Instance.G_Sensei > -1)
            {
                GameManager.Instance.G_Sensei = (playerCible * 5) + (GameManager.Instance.G_Sensei % 5);
                if (playerIdCible == GameManager.Instance.G_ChoixPlayerTour)
                {
                    UpdateKunJoueurSensei(GameManager.Instance.G_Sensei % 5);
                }
                else
                {
                    DisplaySenseiIA(playerCible, GameManager.Instance.G_Sensei % 5);
                }

            }
            else if (playerCible == (GameManager.Instance.G_Sensei / 5) && GameManager.Instance.G_Sensei > -1)
            {
                GameManager.Instance.G_Sensei = (player * 5) + (GameManager.Instance.G_Sensei % 5);
                if (playerId == GameManager.Instance.G_ChoixPlayerTour)
                {
                    UpdateKunJoueurSensei(GameManager.Instance.G_Sensei % 5);
                }
                else
                {
                    DisplaySenseiIA(player, GameManager.Instance.G_Sensei % 5);
                }
            }

            // Redraws all five counters of both kuns, because an inversion can change every
            // element; the local kun uses ChakraJoueur and the others use the per-character
            // arrays.
            for (int i = 0; i < 5; i++)
            {
                int nbchakra = joueurCible.ObtenirNombreDeChakrasParType(i);

                if (playerIdCible == GameManager.Instance.G_ChoixPlayerTour)
                {
                    UpdateKunJoueurText(i, nbchakra, 6);

                }
                else
                {
                    UpdateKunText(playerCible, i, nbchakra.ToString());
                }

                nbchakra = joueurActif.ObtenirNombreDeChakrasParType(i);

                if (playerId == GameManager.Instance.G_ChoixPlayerTour)
                {
                    UpdateKunJoueurText(i, nbchakra, 6);
                }
                else
                {
                    UpdateKunText(player, i, nbchakra.ToString());
                }

            }

            // Only the initiating client closes its panels and shows the discard.
            if (playerId == GameManager.Instance.G_ChoixPlayerTour)
            {
                PartieLive_Multi.Instance.Efface_Panel_Choix();
                PartieLive_Multi.Instance.AfficheCarteDefausse(GameManager.Instance.G_ChoixPlayer);
                Preparation_Karma_Vol(2);
            }
        }
    }

    /// <summary>
    /// Turns a board cell into a magic effect tag. Cells (0,4) and (1,9) override the earlier match
    /// with tags 4 and 5 only while the sensei is placed. For example, (1,9) gives tag 1 when
    /// G_Sensei is negative and tag 5 otherwise. Cells outside the list send no RPC.
    /// </summary>
    public void DisplayMagic(int cercle, int indcase)
    {
        int tag = -1;
        if ((cercle == 1 && indcase == 4) || (cercle == 2 && indcase == 9))
        {
            tag = 1;
        }
        else if ((cercle == 2 && indcase == 4) || (cercle == 3 && indcase == 4))
        {
            tag = 2;
        }
        else if ((cercle == 3 && indcase == 6) || (cercle == 4 && indcase == 9))
        {
            tag = 3;
        }
        else if ((cercle == 4 && indcase == 4) || (cercle == 0 && indcase == 9))
        {
            tag = 0;
        }

        //Sensei
        if (GameManager.Instance.G_Sensei >= 0)
        {
            if (cercle == 0 && indcase == 4)
            {
                tag = 4;
            }
            else if (cercle == 1 && indcase == 9)
            {
                tag = 5;
            }
        }

        if (tag > -1)
        {
            DisplayMagicServerRpc(tag);
        }
    }

    [ServerRpc(RequireOwnership = false)]
    void DisplayMagicServerRpc(int Nmagic)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        // Émet le RPC client
        DisplayMagicClientRpc(Nmagic);
    }

    [ClientRpc]
    void DisplayMagicClientRpc(int Nmagic)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        // Animation d'apparition côté client
        StartCoroutine(AnimateSize(Nmagic));
    }


    /// <summary>
    /// Sets the particle start size to 1 and then shrinks it toward 0.115 over 0.4 s. Mathf.Lerp
    /// clamps t at 1, so the last frame lands exactly on 0.115, the size DisplayMagic(true) uses.
    /// </summary>
    IEnumerator AnimateSize(int magic)
    {
        float duration = 0.4f;
        float originalSize = 0.115f;
        float targetSize = 1f;


        ParticleSystem.MainModule mainModule = magicsystem[magic].main;

        // Réduire la taille progressivement
        float elapsedTime = 0f;
        mainModule.startSize = targetSize;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / duration;
            mainModule.startSize = Mathf.Lerp(targetSize, originalSize, t);
            yield return null;
        }
    }

    /// <summary>
    /// elementchoix is the element clicked on the target kun. Capture (1) and restitution (5) take
    /// one chakra from it, exchange (3) records it and waits for the local element, and sensei (4)
    /// places the sensei when the element is empty.
    /// </summary>
    public void Karma_Capture(int elementchoix)
    {   // en mode capture c'est le nombre du Kun sélectionné et de son choix d'élément et en mode ECHANGE le nombre du Kun sélectionné et de l'élément qui sera décrémenté
        int karma_playerCible = -1;
        int Senseikun = -1;
        // Senseikun is set only when the local player holds the sensei. Capture on that element is
        // then refused by treating its count as zero.
        if (GameManager.Instance.G_Sensei / 5 == GameManager.Instance.G_ChoixPlayer)
        {
            Senseikun = GameManager.Instance.G_Sensei % 5;
        }

        for (int j = 0; j < GameManager.Instance.G_NbPlayer; j++)
        {
            if (GameManager.Instance.G_Player[j] == karma_joueur)
            {
                karma_playerCible = j;
            }
        }
        int nbelement = GestionCartes.Instance.joueurs[karma_playerCible].ObtenirNombreDeChakrasParType(elementchoix);

        if (karma_Choix == 1 && Senseikun == elementchoix)
        {
            nbelement = 0;
        }

        if (nbelement > 0)
        {
            // The decremented count is a preview of the target after the action; the ClientRpcs
            // change the actual data.
            nbelement--;
            if (karma_Choix == 1 || karma_Choix == 5)
            {
                UpdateKunText(karma_joueur, elementchoix, nbelement.ToString());
                if (karma_Choix == 1)
                {
                    CaptureServerRpc(GameManager.Instance.G_ChoixPlayerTour, karma_playerCible, elementchoix, karma_Choix);
                }
                else if (karma_Choix == 5)
                {
                    RestitutionAdvServerRpc(karma_playerCible, elementchoix);

                    // Marks free cells of the circle matching the returned element, skipping the
                    // two cells per circle that DisplayMagic reacts to: (3,4) and (3,6) on circle
                    // 3, and cells 4 and 9 on the others.
                    foreach (var position in GestionPositions.Instance.GetPositions())
                    {
                        if (position.Cercle == elementchoix && position.Etat == 0)
                        {
                            if (elementchoix != 3 && position.CaseIndex != 4 && position.CaseIndex != 9)
                            {
                                PartieLive_Multi.Instance.Display_QuestionMark(position.Cercle, position.CaseIndex);
                            }
                            else if (elementchoix == 3 && position.CaseIndex != 4 && position.CaseIndex != 6)
                            {
                                PartieLive_Multi.Instance.Display_QuestionMark(position.Cercle, position.CaseIndex);
                            }
                        }
                    }
                }

                UpdateKunText(karma_joueur, elementchoix, nbelement.ToString());

                PartieLive_Multi.Instance.Efface_Panel_Choix();
                if (karma_Choix != 5)
                {
                    PartieLive_Multi.Instance.AfficheCarteDefausse(GameManager.Instance.G_ChoixPlayer);
                }

                // After a victory the panels are not reset.
                if (!GameManager.Instance.G_Victory)
                {
                    if (karma_Choix != 5)
                    {
                        Preparation_Karma_Vol(2);
                    }
                    else
                    {
                        Preparation_Karma_Vol(2);
                        PartieLive_Multi.Instance.RetourMenuAnimation(false);
                        BlocUI_Joueur();
                    }
                }
            }
            else if (karma_Choix == 3)
            {
                // Exchange first step: shows the target's previewed count, stores the element for
                // EchangeServerRpc and unlocks the local kun so Karma_Echange can receive the
                // player's own element.
                ChakraIA[elementchoix].text = nbelement.ToString();
                elementcible = elementchoix;
                panel_choix_IA_off.gameObject.SetActive(true);
                panel_joueur_off_appli(true);

            }
        }
        else if (nbelement == 0 && karma_Choix == 4)
        {

            // karma_joueur is a character number, and the RPCs put it straight into G_Sensei as
            // owner * 5 + element.
            SenseiAdvServerRpc(karma_joueur, elementchoix);
            PartieLive_Multi.Instance.Efface_Panel_Choix();
            PartieLive_Multi.Instance.AfficheCarteDefausse(GameManager.Instance.G_ChoixPlayer);
            if (!GameManager.Instance.G_Victory)
            {
                Preparation_Karma_Vol(2);
            }
        }

    }

    /// <summary>
    /// Sets G_Sensei on the server and then on every client; the owner argument is a character
    /// number, not a slot.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    void SenseiAdvServerRpc(int karma_playerCible, int Nelement)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        // Exécute la logique côté serveur
        GameManager.Instance.G_Sensei = (karma_playerCible * 5) + Nelement;
        SenseiAdvClientRpc(karma_playerCible, Nelement);
    }

    [ClientRpc]
    void SenseiAdvClientRpc(int karma_playerCible, int Nelement)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        if (karma_playerCible != GameManager.Instance.G_ChoixPlayer)
        {
            StartCoroutine(ActiveVfx(7, 0));
        }
        else
        {
            // The effect goes to the opponent position of the local slot, 5 + G_ChoixPlayerTour.
            StartCoroutine(ActiveVfx(7, 5 + GameManager.Instance.G_ChoixPlayerTour));
        }

        // Hides the free-standing sensei and raises the magic at both sensei cells now that the
        // sensei sits on a kun.
        sensei.SetActive(false);
        DisplayMagic(true);

        GameManager.Instance.G_Sensei = (karma_playerCible * 5) + Nelement;

        if (karma_playerCible != GameManager.Instance.G_ChoixPlayer)
        {
            DisplaySenseiIA(karma_playerCible, Nelement);
        }
        else
        {
            // karma_choix 4 makes UpdateKunJoueurText move the sensei marker onto the local kun
            // instead of writing a count.
            UpdateKunJoueurText(Nelement, 0, 4);
        }
        senseichoixback.SetActive(false);
    }

    [ServerRpc(RequireOwnership = false)]
    void RestitutionAdvServerRpc(int playerCible, int Nelement)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        RestitutionAdvClientRpc(playerCible, Nelement);
    }

    /// <summary>
    /// playerCible is a slot here; it is turned into a character number only to choose the counter
    /// array in UpdateKunText.
    /// </summary>
    [ClientRpc]
    void RestitutionAdvClientRpc(int playerCible, int Nelement)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        int karma_playerCible = GameManager.Instance.G_Player[playerCible];
        GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[playerCible];

        // Logique locale côté client
        joueur.RestituerChakra(Nelement);
        int nbelement = joueur.ObtenirNombreDeChakrasParType(Nelement);

        if (playerCible != GameManager.Instance.G_ChoixPlayerTour)
        {
            Instance.UpdateKunText(karma_playerCible, Nelement, nbelement.ToString());
        }
        else
        {
            Instance.UpdateKunJoueurText(Nelement, nbelement, 0);
        }



    }

    [ServerRpc(RequireOwnership = false)]
    void CaptureServerRpc(int playerId, int karma_playerCible, int Nelement, int Karma_choix)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        // Exécute la logique côté serveur
        CaptureClientRpc(playerId, karma_playerCible, Nelement, Karma_choix);
    }


    /// <summary>
    /// Shows the target's count minus one and the active player's count plus one before
    /// EnleverChakra runs, so the display matches the state after the move. For example, a target
    /// with 2 fire and an active player with 0 both show 1.
    /// </summary>
    [ClientRpc]
    void CaptureClientRpc(int playerId, int playerCible, int Nelement, int Karma_choix)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        // Utilisation des indices pour obtenir les valeurs après la synchronisation
        int karma_playerCible = GameManager.Instance.G_Player[playerCible];
        int karma_playerActif = GameManager.Instance.G_Player[playerId];
        if (playerId == GameManager.Instance.G_ChoixPlayerTour)
        {
            StartCoroutine(ActiveVfx(5, 0));
        }
        else
        {
            StartCoroutine(ActiveVfx(5, 5 + playerId));
        }
        GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[playerCible];
        int nbelement = joueur.ObtenirNombreDeChakrasParType(Nelement);
        nbelement--;

        // Mise à jour de l'interface utilisateur
        if (playerCible != GameManager.Instance.G_ChoixPlayerTour)
        {
            UpdateKunText(karma_playerCible, Nelement, nbelement.ToString());
        }
        else
        {
            // Karma_choix is 1 in capture, so this writes the count and does not take the sensei
            // path reserved for value 4.
            UpdateKunJoueurText(Nelement, nbelement, Karma_choix);
        }


        GestionCartes.Joueur joueuractif = GestionCartes.Instance.joueurs[playerId];
        nbelement = joueuractif.ObtenirNombreDeChakrasParType(Nelement);
        nbelement++;

        // Mise à jour de l'interface utilisateur
        if (playerId != GameManager.Instance.G_ChoixPlayerTour)
        {
            UpdateKunText(karma_playerActif, Nelement, nbelement.ToString());
        }
        else
        {
            UpdateKunJoueurText(Nelement, nbelement, Karma_choix);
        }

        // Logique locale côté client
        joueuractif.EnleverChakra(Nelement, joueur);

    }

    /// <summary>
    /// Returns the panels to their locked layout: choice panel at x 412, hand and opponent overlays
    /// shown, local kun overlay hidden.
    /// </summary>
    public void BlocUI_Joueur()
    {
        Bouge_Panel_Choix_Joueur(412);
        panel_main_off.gameObject.SetActive(true);
        panel_ia_off.gameObject.SetActive(true);
        panel_kun_joueur_off.gameObject.SetActive(false);
    }
    /// <summary>
    /// elementjoueur is the element clicked on the local kun. The branches are tested in order, so
    /// the first match decides: exchange, sensei on an empty own element, own restitution, sensei
    /// return, then the two double-chakra steps.
    /// </summary>
    public void Karma_Echange(int elementjoueur)
    {
        int karma_playerCible = -1;
        int Senseikun = -1;
        bool autorisation_senseigo = false;

        if (GameManager.Instance.G_Sensei / 5 == GameManager.Instance.G_ChoixPlayer)
        {
            Senseikun = GameManager.Instance.G_Sensei % 5;
        }

        int nbelement = GestionCartes.Instance.joueurs[GameManager.Instance.G_ChoixPlayerTour].ObtenirNombreDeChakrasParType(elementjoueur);

        // In exchange mode, picking the element that holds one's own sensei is allowed even with
        // no chakra there; the sensei then moves after the exchange.
        if (karma_Choix == 3 && Senseikun == elementjoueur)
        {
            autorisation_senseigo = true;
        }

        // If the target holds the sensei on this same element, the count is forced to zero outside
        // sensei and restitution modes, which blocks the exchange.
        if ((GameManager.Instance.G_Sensei / 5 == karma_joueur && (GameManager.Instance.G_Sensei % 5 == elementjoueur && (karma_Choix != 5 && karma_Choix != 4))))
        {
            nbelement = 0;
        }

        // Evaluated as (nbelement > 0 && karma_Choix < 4) || autorisation_senseigo.
        if (nbelement > 0 && karma_Choix < 4 || autorisation_senseigo)
        {

            // Turns the stored character number back into the target's slot for the RPC.
            for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
            {
                if (GameManager.Instance.G_Player[i] == karma_joueur)
                {
                    karma_playerCible = i;
                }
            }

            waitTransfert = false;
            EchangeServerRpc(GameManager.Instance.G_ChoixPlayerTour, karma_playerCible, elementjoueur, elementcible, karma_Choix, Senseikun);
            StartCoroutine(AttendreFinEchange(Senseikun, elementjoueur));

        }
        else if (nbelement == 0 && karma_Choix == 4)
        {
            SenseiMeServerRpc(GameManager.Instance.G_ChoixPlayerTour, elementjoueur);

            PartieLive_Multi.Instance.Efface_Panel_Choix();
            PartieLive_Multi.Instance.AfficheCarteDefausse(GameManager.Instance.G_ChoixPlayer);
            Preparation_Karma_Vol(2);
        }
        else if (nbelement > 0 && karma_Choix == 5)
        {
            Karma_Partie_Restitution(elementjoueur);
            PartieLive_Multi.Instance.Efface_Panel_Choix();
            Preparation_Karma_Vol(2);
            BlocUI_Joueur();
            PartieLive_Multi.Instance.RetourMenuAnimation(false);
        }
        else if (Senseikun == elementjoueur && karma_Choix == 5)
        {
            RestitutionSenseiServerRpc(GameManager.Instance.G_ChoixPlayerTour);
            PartieLive_Multi.Instance.Efface_Panel_Choix();
            PartieLive_Multi.Instance.AfficheCarteDefausse(GameManager.Instance.G_ChoixPlayer);
            Preparation_Karma_Vol(2);
        }
        else if (nbelement > 0 && doublechakra == 0 && karma_Choix == 7)
        {
            Karma_Partie_Restitution(elementjoueur);

            BlocUI_Joueur();
            PartieLive_Multi.Instance.RetourMenuAnimation(false);
            doublechakra = 1;
            // Costs the 3 points that Double_Chakra required; for example, 5 points become 2
            // before the prompt for the second chakra.
            GameManager.Instance.G_PointsparTour = GameManager.Instance.G_PointsparTour - 3;
            PartieLive_Multi.Instance.AffichePointsParTour();
            if (GameManager.Instance.G_language == 0)
            {
                PartieLive_Multi.Instance.DisplayExplain("Restituer encore 1 chakra.");

            }
            else
            {
                PartieLive_Multi.Instance.DisplayExplain("Restitute 1 more chakra.");

            }
        }
        else if (nbelement > 0 && doublechakra == 1 && karma_Choix == 7)
        {
            // The second restitution closes the double-chakra panel and clears both mode and
            // counter, so the action can start over from zero.
            Karma_Partie_Restitution(elementjoueur);
            BlocUI_Joueur();
            Prepa_Double_Chakra(false);

            karma_Choix = -1;
            doublechakra = 0;

        }
    }


    /// <summary>
    /// Waits for EchangeClientRpc. A normal exchange ends the action. When the exchanged element
    /// carried the local sensei, the code switches to sensei mode and reopens the same target kun
    /// so the sensei can be placed on one of its empty elements.
    /// </summary>
    private IEnumerator AttendreFinEchange(int sensei, int element)
    {
        Debug.Log("En attente de ECHANGE 1");
        yield return new WaitUntil(() => waitTransfert);
        Debug.Log("Redemarre après ECHANGE 2");

        if (sensei != element)
        {
            PartieLive_Multi.Instance.Efface_Panel_Choix();
            PartieLive_Multi.Instance.AfficheCarteDefausse(GameManager.Instance.G_ChoixPlayer);
            Preparation_Karma_Vol(2);
        }

        if (sensei == element)
        {
            karma_Choix = 4;
            senseiback.SetActive(false);
            DisplayMessageSensei();
            BlocUI_Joueur();
            Display_Choix_KunIA(karma_joueur);
        }
    }

    [ServerRpc(RequireOwnership = false)]
    void RestitutionSenseiServerRpc(int playerId)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }
        // Émet le RPC client
        RestitutionSenseiClientRpc(playerId);
    }

    /// <summary>
    /// The effect at position 11 is drawn at (0, 3.5); G_Sensei goes back to -5 and the sensei
    /// returns to the board.
    /// </summary>
    [ClientRpc]
    void RestitutionSenseiClientRpc(int playerId)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        StartCoroutine(ActiveVfx(7, 11));
        Display_Back_Sensei(0);
    }

    [ServerRpc(RequireOwnership = false)]
    void SenseiMeServerRpc(int playerId, int Nelement)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }
        // Émet le RPC client
        SenseiMeClientRpc(playerId, Nelement);
    }

    /// <summary>
    /// playerId is a slot here and is converted to a character number before G_Sensei is written.
    /// </summary>
    [ClientRpc]
    void SenseiMeClientRpc(int playerId, int Nelement)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        // Utilisation d'index pour garantir que les variables sont accessibles
        int karma_playerCible = GameManager.Instance.G_Player[playerId];


        if (playerId == GameManager.Instance.G_ChoixPlayerTour)
        {
            StartCoroutine(ActiveVfx(7, 1));
        }
        else
        {
            StartCoroutine(ActiveVfx(7, 5 + GameManager.Instance.G_ChoixPlayerTour));
        }

        DisplayMagic(true);
        sensei.SetActive(false);
        GameManager.Instance.G_Sensei = (karma_playerCible * 5) + Nelement;

        if (playerId != GameManager.Instance.G_ChoixPlayerTour)
        {
            DisplaySenseiIA(karma_playerCible, Nelement);
        }
        else
        {
            // Transmettre l'index au lieu du nom textuel
            UpdateKunJoueurText(Nelement, 0, 4);
        }
    }

    [ServerRpc(RequireOwnership = false)]
    void EchangeServerRpc(int playerId, int playerCible, int elementId, int elementCible, int Karma_choix, int BlocSensei)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        // Exécute la logique côté serveur
        EchangeClientRpc(playerId, playerCible, elementId, elementCible, Karma_choix, BlocSensei);
    }

    /// <summary>
    /// Normal exchange swaps one chakra each way. When the active element holds the active player's
    /// sensei, the active player gives nothing and only takes the target's element, and the sensei
    /// prompt is shown. All ten counters are then redrawn.
    /// </summary>
    [ClientRpc]
    void EchangeClientRpc(int playerId, int playerCible, int elementId, int elementCible, int Karma_choix, int BlocSensei)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        // Utilisation des indices pour obtenir les valeurs après la synchronisation
        int karma_playerCible = GameManager.Instance.G_Player[playerCible];
        int karma_playerActif = GameManager.Instance.G_Player[playerId];

        if (playerId == GameManager.Instance.G_ChoixPlayerTour)
        {
            StartCoroutine(ActiveVfx(6, 0));
        }
        else
        {
            StartCoroutine(ActiveVfx(6, 5 + GameManager.Instance.G_ChoixPlayerTour));
        }


        // Logique locale côté client
        GestionCartes.Joueur joueuractif = GestionCartes.Instance.joueurs[playerId];
        int nbchakraActif = joueuractif.ObtenirNombreDeChakrasParType(elementId);

        GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[playerCible];
        int nbchakra = joueur.ObtenirNombreDeChakrasParType(elementCible);

        if (BlocSensei != elementId)
        {
            joueuractif.EchangerChakras(elementId, joueur, elementCible);
        }
        else if (BlocSensei == elementId)
        {
            joueuractif.EnleverChakra(elementCible, joueur);
            DisplayMessageSensei();
        }

        // Mettre à jour l'interface utilisateur sans toucher au réseau
        for (int j = 0; j < 5; j++)
        {
            nbchakra = joueur.ObtenirNombreDeChakrasParType(j);
            if (playerCible != GameManager.Instance.G_ChoixPlayerTour)
            {
                UpdateKunText(karma_playerCible, j, nbchakra.ToString());
            }
            else
            {
                UpdateKunJoueurText(j, nbchakra, 3);
            }

            nbchakraActif = joueuractif.ObtenirNombreDeChakrasParType(j);
            if (playerId != GameManager.Instance.G_ChoixPlayerTour)
            {
                UpdateKunText(karma_playerActif, j, nbchakraActif.ToString());
            }
            else
            {
                UpdateKunJoueurText(j, nbchakraActif, 3);
            }
        }

        // Rendre le résultat disponible après l'échange
        waitTransfert = true;
    }

    /// <summary>
    /// Removes the sensei from every kun: G_Sensei -5 reads as owner -1 and fails every &gt;= 0
    /// test. The magic shrinks, the free sensei shows again, and only the owner's client unlocks
    /// its kun buttons.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void BackSenseiServerRpc(int playerId)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }
        BackSenseiClientRpc(playerId);
    }

    [ClientRpc]
    public void BackSenseiClientRpc(int playerId)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        StartCoroutine(ActiveVfx(7, 11));
        GameManager.Instance.G_Sensei = -5;
        DisplayMagic(false);
        Cache_Sensei(true, 0);
        if (playerId == GameManager.Instance.G_ChoixPlayerTour)
        {
            panel_joueur_off_appli(true);
        }
    }

    public void DisplayMessageSensei()
    {
        if (GameManager.Instance.G_language == 0)
        {
            PartieLive_Multi.Instance.DisplayExplain("Placer le Sensei sur un élément n'ayant aucun Chakra !");

        }
        else
        {
            PartieLive_Multi.Instance.DisplayExplain("Place the Sensei on an element with no Chakra!");

        }
    }

    /// <summary>
    /// Local version of the sensei return; panel 1 also unlocks the local kun buttons.
    /// </summary>
    public void Display_Back_Sensei(int panel)
    {
        GameManager.Instance.G_Sensei = -5;
        DisplayMagic(false);
        Cache_Sensei(true, 0);
        if (panel == 1)
        {
            panel_joueur_off_appli(true);
        }
    }

    /// <summary>
    /// fin other than 0 toggles only the free sensei and leaves the kun marker senseiback as it is.
    /// </summary>
    public void Cache_Sensei(bool etat, int fin)
    {
        sensei.SetActive(etat);
        if (fin == 0)
        {
            senseiback.SetActive(!etat);
        }
    }

    public void Karma_Partie_Restitution(int elementjoueur)
    {
        // Outside restitution mode, this records which double-chakra step (Double_Chakra0 or
        // Double_Chakra1) was taken.
        if (karma_Choix != 5)
        {
            GameManager.Instance.G_CarteChoixPlayer = "Double_Chakra" + doublechakra;
        }
        RestitutionMeServerRpc(GameManager.Instance.G_ChoixPlayerTour, elementjoueur);

        foreach (var position in GestionPositions.Instance.GetPositions())
        {
            if (position.Cercle == elementjoueur && position.Etat == 0)
            {
                if (elementjoueur != 3 && position.CaseIndex != 4 && position.CaseIndex != 9)
                {
                    PartieLive_Multi.Instance.Display_QuestionMark(position.Cercle, position.CaseIndex);
                }
                else if (elementjoueur == 3 && position.CaseIndex != 4 && position.CaseIndex != 6)
                {
                    PartieLive_Multi.Instance.Display_QuestionMark(position.Cercle, position.CaseIndex);
                }
            }
        }
    }

    [ServerRpc(RequireOwnership = false)]
    void RestitutionMeServerRpc(int playerId, int Nelement)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        RestitutionMeClientRpc(playerId, Nelement);
    }

    /// <summary>
    /// Each client returns the chakra from its own copy of the player and redraws the counter.
    /// Karma_choix 0 keeps UpdateKunJoueurText on the count path.
    /// </summary>
    [ClientRpc]
    void RestitutionMeClientRpc(int playerId, int Nelement)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        // Utilisation des indices pour obtenir les valeurs après la synchronisation
        int playerCible = GameManager.Instance.G_Player[playerId];

        // Logique locale côté client
        GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[playerId];
        joueur.RestituerChakra(Nelement);
        int nbelement = joueur.ObtenirNombreDeChakrasParType(Nelement);

        if (playerId != GameManager.Instance.G_ChoixPlayerTour)
        {
            UpdateKunText(playerCible, Nelement, nbelement.ToString());
        }
        else
        {
            UpdateKunJoueurText(Nelement, nbelement, 0);
        }

    }



    // ************** MEDITATION **************
    public void Prepa_Karma_Meditation()
    {
        List<GestionPositions.Position> positions = GestionPositions.Instance.GetPositions();
        foreach (var position in positions)
        {
            if (position.Etat == (GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif] + 2))
            {
                PartieLive_Multi.Instance.ChangeEtatSurCaseDouble(position.Cercle, position.CaseIndex, 10);
                if (position.Cercle == 0 && position.CaseIndex == 4 && GameManager.Instance.G_Sensei >= 0)
                {
                    GestionPositions.Instance.ChangeEtat(position.Cercle, position.CaseIndex, 10);
                    break;
                }
                else if (position.Cercle == 1 && position.CaseIndex == 9 && GameManager.Instance.G_Sensei >= 0)
                {
                    GestionPositions.Instance.ChangeEtat(position.Cercle, position.CaseIndex, 10);
                    break;
                }
                break;
            }
        }

        foreach (var position in positions)
        {
            if (position.Etat > 9)
            {
                GestionPositions.Instance.ChangeEtat(position.Cercle, position.CaseIndex, (GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif] + 2));
                PartieLive_Multi.Instance.ChangeEtatSurCaseDouble(position.Cercle, position.CaseIndex, (GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif] + 2));
                if (GameManager.Instance.G_JoueurActif == GameManager.Instance.G_ChoixPlayerTour)
                {
                    Karma_Meditation();
                }
                break;
            }
        }

    }


    /// <summary>
    /// Collects the free special cells: (0,9), (1,4), (2,4) and (4,9) always, plus (0,4) and (1,9)
    /// while the sensei is placed, so at most 6 of the 7 slots are used. For example, with the
    /// sensei placed and all six free, nbAlea reaches 6. Each cell is checked for chakra and marked
    /// with a question mark.
    /// </summary>
    public void Karma_Meditation()
    {
        int[] cercle = new int[7];
        int[] indcase = new int[7];
        int nbAlea = 0;
        List<GestionPositions.Position> positions = GestionPositions.Instance.GetPositions();

        // Initialiser les tableaux
        System.Array.Fill(cercle, -1);
        System.Array.Fill(indcase, -1);

        // Parcourir les positions et assigner les cases libres aux tableaux
        foreach (GestionPositions.Position position in positions)
        {
            if (position.Cercle == 0 && position.CaseIndex == 9 && position.Etat == 0)
            {
                cercle[nbAlea] = position.Cercle;
                indcase[nbAlea] = position.CaseIndex;
                nbAlea++;

            }
            if (position.Cercle == 1 && position.CaseIndex == 4 && position.Etat == 0)
            {
                cercle[nbAlea] = position.Cercle;
                indcase[nbAlea] = position.CaseIndex;
                nbAlea++;

            }
            if (position.Cercle == 2 && position.CaseIndex == 4 && position.Etat == 0)
            {
                cercle[nbAlea] = position.Cercle;
                indcase[nbAlea] = position.CaseIndex;
                nbAlea++;

            }
            if (position.Cercle == 4 && position.CaseIndex == 9 && position.Etat == 0)
            {
                cercle[nbAlea] = position.Cercle;
                indcase[nbAlea] = position.CaseIndex;
                nbAlea++;

            }
            if (GameManager.Instance.G_Sensei >= 0)
            {
                if (position.Cercle == 0 && position.CaseIndex == 4 && position.Etat == 0)
                {
                    cercle[nbAlea] = position.Cercle;
                    indcase[nbAlea] = position.CaseIndex;
                    nbAlea++;
                }

                if (position.Cercle == 1 && position.CaseIndex == 9 && position.Etat == 0)
                {
                    cercle[nbAlea] = position.Cercle;
                    indcase[nbAlea] = position.CaseIndex;
                    nbAlea++;
                }
            }

        }


        for (int i = 0; i < nbAlea; i++)
        {

            PartieLive_Multi.Instance.VerifieSiChakra(cercle[i], indcase[i]);
            PartieLive_Multi.Instance.Display_QuestionMark(cercle[i], indcase[i]);
        }
    }

    // ************** TRANSFERT **************
    public void Karma_Transfert(int playerId, int choix)
    {
        int cerclejoueur = -1;
        int cerclechoix = -1;
        int casejoueur = -1;
        int casechoix = -1;
        Vector3 posjoueur = Vector3.zero;
        Vector3 poschoix = Vector3.zero;


        int karma_playerCible = GameManager.Instance.G_Player[playerId];

        List<GestionPositions.Position> positions = GestionPositions.Instance.GetPositions();
        foreach (var position in positions)
        {
            if (position.Etat == (choix + 2))
            {
                cerclechoix = position.Cercle;
                casechoix = position.CaseIndex;
                poschoix = position.Coordonnees.transform.position;
                break;
            }
        }

        foreach (var position in positions)
        {
            if (position.Etat == (karma_playerCible + 2))
            {
                cerclejoueur = position.Cercle;
                casejoueur = position.CaseIndex;
                posjoueur = position.Coordonnees.transform.position;
                break;
            }
        }

        GestionPositions.Instance.ChangeEtat(cerclejoueur, casejoueur, (choix + 2));
        PartieLive_Multi.Instance.ChangeEtatSurCaseDouble(cerclejoueur, casejoueur, (choix + 2));

        GestionPositions.Instance.ChangeEtat(cerclechoix, casechoix, (karma_playerCible + 2));
        PartieLive_Multi.Instance.ChangeEtatSurCaseDouble(cerclechoix, casechoix, (karma_playerCible + 2));

        PartieLive_Multi.Instance.PositionneJoueurs(choix, cerclejoueur, casejoueur, posjoueur);

        StartCoroutine(ActiveVfx(choix, 0));

        PartieLive_Multi.Instance.PositionneJoueurs(karma_playerCible, cerclechoix, casechoix, poschoix);
        StartCoroutine(ActiveVfx(karma_playerCible, 0));

        // Only the client whose slot matches the networked active player releases
        // AttendreFinTransfert.
        if (Initialise_Game_Multi.Instance.N_JoueurActif.Value == GameManager.Instance.G_ChoixPlayerTour)
        {
            waitTransfert = true;
        }

    }

    [ServerRpc(RequireOwnership = false)]
    void TransfertServerRpc(int playerId, int Nchoix)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }
        // Émet le RPC client
        TransfertClientRpc(playerId, Nchoix);
    }

    [ClientRpc]
    void TransfertClientRpc(int playerId, int Nchoix)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }

        Karma_Transfert(playerId, Nchoix);
    }



    // ************** ***********************
    public IEnumerator ActiveVfx(int num, int numpos)
    {
        Vector3 originepos = Vfx[num].transform.position;
        Vector3 temp = originepos;

        // Appel de la fonction PlaySound en spécifiant le tag du son
        if (num != 10)
        {//NOT ADV TEXT
            GestionMusicsSounds.Instance.PlaySound(num);
        }

        if (numpos == 1)
        {
            temp.y = -8;
            temp.x = 0;
        }
        else if (numpos == 2)
        {// LOOP
            ParticleSystem ps = Vfx[num].GetComponent<ParticleSystem>();

            if (ps != null)
            {
                var mainModule = ps.main; // Obtenir le module principal
                mainModule.loop = true;           // Définir la boucle
            }

            temp.y = 0;
            temp.x = 0;
        }
        else if (numpos == 3)
        {// Bandeau
            temp.x = 25;
            temp.y = -20;
            numpos = 0;
        }
        else if (numpos > 4 && numpos < 11) //5 6 7 8 9 10 MAIN
        {
            // luj becomes the target's rank among the other players. For example, with 4 players,
            // local slot 1 and numpos 7 (slot 2), slot 0 counts as rank 0 and slot 2 as rank 1.
            int nbadv = 0;
            int luj = -1;
            for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
            {
                if (i != GameManager.Instance.G_ChoixPlayerTour)
                {
                    if (numpos - 5 == i)
                    {
                        //LUJ//Sert pour la position
                        luj = nbadv;
                    }
                    nbadv++;
                }
            }

            // The layout branch uses the total player count. In the example above, 4 players with
            // rank 1 give (-13, -1.2).
            nbadv = GameManager.Instance.G_NbPlayer;
            Debug.Log($"VFX : Cible : {luj} - Nb Adv : {nbadv}");

            if (nbadv == 2)
            {

                temp.x = -13f;
                temp.y = -1.2f;
            }
            else if (nbadv == 3)
            {
                switch (luj)
                {
                    case 0:
                        temp.x = -12.5f;
                        temp.y = 0.6f;
                        break;
                    case 1:
                        temp.x = -13.5f;
                        temp.y = -3;
                        break;
                }
            }
            else if (nbadv == 4)
            {
                switch (luj)
                {
                    case 0:
                        temp.x = -11.8f;
                        temp.y = 2.7f;
                        break;
                    case 1:
                        temp.x = -13f;
                        temp.y = -1.2f;
                        break;
                    case 2:
                        temp.x = -14.2f;
                        temp.y = -5.1f;
                        break;
                }
            }
            else if (nbadv == 5)
            {
                switch (luj)
                {
                    case 0:
                        temp.x = -11.3f;
                        temp.y = 3.6f;
                        break;
                    case 1:
                        temp.x = -12.6f;
                        temp.y = 0.2f;
                        break;
                    case 2:
                        temp.x = -13.7f;
                        temp.y = -3.4f;
                        break;
                    case 3:
                        temp.x = -15.2f;
                        temp.y = -8.5f;
                        break;
                }
            }
        }
        else if (numpos == 11)
        {
            temp.x = 0;
            temp.y = 3.5f;
            numpos = 0;
        }

        if (Vfx[num] != null)
        {
            // Positionner la particule et l'activer
            Vfx[num].transform.position = temp;

            if (numpos == 2)
            {

                Vfx[num].transform.localScale = new(160, 160, 160);

            }
            Vfx[num].SetActive(true);

            // Attendre avant de remettre la particule à sa position initiale
            yield return new WaitForSeconds(3);
            if (numpos != 2)
            {
                Vfx[num].SetActive(false);
                Vfx[num].transform.position = originepos;
            }
        }
        else
        {
            Debug.LogError("Vfx[" + num + "] est null !");
        }
    }

    // EFFET SUR UI SENSEI




    public void DisplayMagic(bool etat)
    {
        float sizesettings = 0.115f;
        if (etat == false)
        {
            sizesettings = 0.01f;
        }
        for (int i = 4; i < 6; i++)
        {
            ParticleSystem.MainModule mainModule = magicsystem[i].main;
            mainModule.startSize = sizesettings;
        }
    }

    /// <summary>
    /// true shows the local kun overlay and makes every child button clickable with its scale
    /// effect; false does the opposite.
    /// </summary>
    public void panel_joueur_off_appli(bool state)
    {
        panel_kun_joueur_off.gameObject.SetActive(state);
        var buttons = panel_joueur_off.GetComponentsInChildren<Button>();

        foreach (var button in buttons)
        {
            // Change l'état d'interactivité
            button.interactable = state;

            // Vérifie si un script Bouton_Scale est attaché
            Bouton_Scale boutonScale = button.GetComponent<Bouton_Scale>();
            if (boutonScale != null)
            {
                // Active ou désactive le script
                boutonScale.enabled = state;
            }
        }
    }

    public void Panel_ChoixJoueur_Off(bool open)
    {
        panel_choixjoueur_off.gameObject.SetActive(open);
        Debug.Log("Panel : " + open);
    }

    ///// SYSTEME DE PORTRAIT DU KUN SUIVANT LE PERSO DU JOUEUR ////
    public void Display_Kun_Joueur_A()
    {


        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
        {
            if (GameManager.Instance.G_Player[i] != GameManager.Instance.G_ChoixPlayer)
            {
                kunIA[GameManager.Instance.G_Player[i]].SetActive(true);

                if (GameManager.Instance.G_Extrem == true)
                {
                    Debug.Log("TEST 1 : " + GameManager.Instance.G_Player[i]);
                    PartieSecret.Instance.DisplayExtremUI(GameManager.Instance.G_Player[i]);
                }
            }
        }
        if (GameManager.Instance.G_Extrem == true)
        {
            PartieSecret.Instance.DisplayExtremTotal();
        }

    }

    /// <summary>
    /// Uses the local character number to set the portrait, its outline and the element kun.
    /// </summary>
    public void Display_Kun_Joueur_B()
    {

        if (perso_heads != null && images_head[GameManager.Instance.G_ChoixPlayer] != null)
        {

            perso_heads.sprite = images_head[GameManager.Instance.G_ChoixPlayer];
            perso_heads_outline.sprite = images_head[GameManager.Instance.G_ChoixPlayer];
        }

        if (kun != null && images_kun[GameManager.Instance.G_ChoixPlayer] != null)
        {
            kun.sprite = images_kun[GameManager.Instance.G_ChoixPlayer];

        }

    }


    /// <summary>
    /// 0 gives a black outline; any other value gives white.
    /// </summary>
    public void Display_Kun_Joueur_Color(int headcolor)
    {
        if (headcolor == 0)
        {
            perso_heads_outline.color = Color.black;
        }
        else
        {
            perso_heads_outline.color = Color.white;
        }
    }

    /// <summary>
    /// kunNum is a character number; values outside 0 to 4 change nothing.
    /// </summary>
    public void UpdateKunText(int kunNum, int element, string newText)
    {
        switch (kunNum)
        {
            case 0:
                ChakraIA_0[element].text = newText;
                break;
            case 1:
                ChakraIA_1[element].text = newText;
                break;
            case 2:
                ChakraIA_2[element].text = newText;
                break;
            case 3:
                ChakraIA_3[element].text = newText;
                break;
            case 4:
                ChakraIA_4[element].text = newText;
                break;
            default:
                return;
        }


    }

    /// <summary>
    /// karma_choix 4 moves the sensei marker to the element. Otherwise a negative element or count
    /// is ignored.
    /// </summary>
    public void UpdateKunJoueurText(int element, int nbchakra, int karma_choix)
    {


        if (element > -1 && nbchakra > -1 && karma_choix != 4)
        {

            ChakraJoueur[element].text = nbchakra.ToString();
        }
        else if (karma_choix == 4)
        {
            UpdateKunJoueurSensei(element);
        }

    }

    /// <summary>
    /// Reparents the sensei marker to the element slot at scale 0.9 and writes G_Sensei as local
    /// character * 5 + element; a negative element is ignored.
    /// </summary>
    public void UpdateKunJoueurSensei(int element)
    {
        if (element >= 0)
        {

            sensei.SetActive(false);
            Transform parentTransform = ChakraJoueur[element].transform.parent.parent;
            if (parentTransform != null)
            {

                GameObject kunjoueur = kun.gameObject;
                senseiback.transform.SetParent(parentTransform);
                Vector3 pos = parentTransform.position;
                senseiback.transform.position = pos;
                senseiback.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                senseiback.SetActive(true);
                GameManager.Instance.G_Sensei = (GameManager.Instance.G_ChoixPlayer * 5) + element;
            }
        }
    }

    /// <summary>
    /// Fills the choice panel with the clicked kun's counts. It places senseichoixback at the
    /// great-grandparent of the counter holding the sensei, and hides it when the sensei is on
    /// another kun.
    /// </summary>
    public void UpdateKunIAText(int numjoueur)
    {
        int playerIDCible = -1;
        if (GameManager.Instance.G_Sensei / 5 != numjoueur && senseichoixback.activeSelf)
        {
            senseichoixback.SetActive(false);
        }

        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
        {
            if (GameManager.Instance.G_Player[i] == numjoueur)
            {
                playerIDCible = i;
            }
        }

        GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[playerIDCible];

        for (int j = 0; j < 5; j++)
        {
            int nbchakra = joueur.ObtenirNombreDeChakrasParType(j);
            ChakraIA[j].text = nbchakra.ToString();
            if (GameManager.Instance.G_Sensei / 5 == numjoueur && GameManager.Instance.G_Sensei % 5 == j)
            {
                // Récupérer le parent du parent du parent
                Transform parentTransform = ChakraIA[j].transform.parent.parent.parent;
                if (parentTransform != null)
                {
                    senseichoixback.transform.localPosition = parentTransform.localPosition;
                    senseichoixback.SetActive(true);
                    Debug.Log("Le parent du parent du parent est : " + parentTransform.gameObject.name);
                }
            }
        }
    }

    /// <summary>
    /// Parents the sensei marker to kunNum's counter for the element, with zero local offset and
    /// scale 1.6; the array slot matching kunNum holds the chosen object.
    /// </summary>
    public void DisplaySenseiIA(int kunNum, int element)
    {
        GameObject[] txtGameObject = new GameObject[5];

        switch (kunNum)
        {
            case 0:
                txtGameObject[0] = ChakraIA_0[element].gameObject;

                break;
            case 1:
                txtGameObject[1] = ChakraIA_1[element].gameObject;

                break;
            case 2:
                txtGameObject[2] = ChakraIA_2[element].gameObject;

                break;
            case 3:
                txtGameObject[3] = ChakraIA_3[element].gameObject;

                break;
            case 4:
                txtGameObject[4] = ChakraIA_4[element].gameObject;

                break;
        }

        if (txtGameObject[kunNum] != null)
        {
            senseiback.transform.SetParent(txtGameObject[kunNum].transform);
        }
        else
        {
            Debug.LogError($"txtGameObject[{kunNum}] est nul. Vérifiez ChakraIA_{kunNum} ou l'indice element.");
        }

        senseiback.transform.localPosition = Vector3.zero;
        senseiback.transform.localScale = new Vector3(1.6f, 1.6f, 1.6f);
        senseiback.SetActive(true);

    }


}
