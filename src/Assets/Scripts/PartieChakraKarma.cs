/*
 * Routes karma card plays to panel setups and then, once the player picks an opponent kun and an
 * element, applies the card's effect to chakra counts, board positions and the sensei.
 * DisplayCartesKarma, DisplayAdvSecret, VolCarteAdversaire and Double_Chakra store an effect code
 * in karma_Choix. Display_Choix_KunIA branches on that code when an opponent is picked,
 * Karma_Capture then acts on an element of the opponent held in karma_joueur, and Karma_Echange
 * acts on an element of the current player's kun. karma_Choix, karma_joueur, elementcible and
 * doublechakra carry state between these calls, so a pick only does something after an entry point
 * has set the code. The sensei's place is kept in GameManager.G_Sensei as owner*5+element and
 * decoded with /5 and %5. Preparation_Karma_Vol ends most flows by restoring the panels and
 * setting karma_Choix and elementcible back to -1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

/// <summary>
/// Scene singleton that owns the karma-card UI and the sensei marker; other scripts reach it
/// through Instance.
/// </summary>
public class PartieChakraKarma : MonoBehaviour
{
    [Header("Sensei")]
    [SerializeField] private GameObject sensei;
    /// <summary>
    /// senseiback is the sensei marker that gets reparented under a chakra slot, either on the
    /// player's own kun (UpdateKunJoueurSensei) or on an opponent's kun text (DisplaySenseiIA).
    /// </summary>
    [SerializeField] private GameObject senseiback;
    /// <summary>
    /// senseichoixback marks the sensei's element on the opponent-choice panel; UpdateKunIAText
    /// moves it over the matching ChakraIA slot or hides it.
    /// </summary>
    [SerializeField] private GameObject senseichoixback;

    [Header("Kuns IA")]
    [SerializeField] private GameObject kunParent;
    /// <summary>
    /// Indexed by character id (the values stored in G_Player), not by seat, as
    /// Display_Kun_Joueur_A shows.
    /// </summary>
    [SerializeField] private GameObject[] kunIA;
    /// <summary>
    /// The five element counts shown on the opponent-choice panel, indexed by element 0 to 4 and
    /// refilled by UpdateKunIAText for whichever opponent was picked.
    /// </summary>
    [SerializeField] private TextMeshProUGUI[] ChakraIA;
    /// <summary>
    /// ChakraIA_0 to ChakraIA_4 hold one array per character id, each indexed by element;
    /// UpdateKunText and DisplaySenseiIA pick the array with a switch on that id.
    /// </summary>
    [SerializeField] private TextMeshProUGUI[] ChakraIA_0;
    [SerializeField] private TextMeshProUGUI[] ChakraIA_1;
    [SerializeField] private TextMeshProUGUI[] ChakraIA_2;
    [SerializeField] private TextMeshProUGUI[] ChakraIA_3;
    [SerializeField] private TextMeshProUGUI[] ChakraIA_4;

    [Header("Kun Choix IA")]
    [SerializeField] private GameObject kun_Choix_IA;
    [SerializeField] private Image IA_perso_heads;
    [SerializeField] private Image IA_kun;

    /// <summary>
    /// Both sprite arrays are indexed by character id, for opponents (choix) and for the player
    /// (G_ChoixPlayer) alike.
    /// </summary>
    [Header("Images Head")]
    [SerializeField] private Sprite[] images_head;

    [Header("Images Element")]
    [SerializeField] private Sprite[] images_kun;

    [Header("Kun Joueur")]
    [SerializeField] private Image perso_heads;
    [SerializeField] private Image perso_heads_outline;
    [SerializeField] private Image kun;
    /// <summary>
    /// Per-element chakra counts of the player's own kun; UpdateKunJoueurSensei also uses each
    /// text's grandparent transform as the anchor for the sensei marker.
    /// </summary>
    [SerializeField] private TextMeshProUGUI[] ChakraJoueur;

    [Header("Panel OFF")]
    [SerializeField] private Transform panel_ia_off;
    [SerializeField] private Transform panel_main_off;
    [SerializeField] private Transform panel_choixjoueur_off;
    [SerializeField] private Transform panel_joueur_off;
    [SerializeField] private Transform panel_choix_IA_off;
    [SerializeField] private Transform panel_double_karma;
    [SerializeField] private Transform panel_double_chakra;
    [SerializeField] private Transform panel_kun_joueur_off;

    /// <summary>
    /// Its "Adv_Color" bool is switched together with Vfx[10] by Prepa_Preparation_Karma.
    /// </summary>
    [Header("Text Adv")]
    [SerializeField] private Animator adv_Text;   

    [Header("VFX")]    
    [SerializeField] private GameObject[] Vfx;
    /// <summary>
    /// Indices 0 to 3 are pulsed by DisplayMagic(int,int); 4 and 5 are the cells that only count
    /// while the sensei sits on a kun, and DisplayMagic(bool) sets their size.
    /// </summary>
    [SerializeField] private ParticleSystem[] magicsystem;

    private Dictionary<string, Dictionary<string, TextMeshProUGUI>> kunTextComponents;

    /// <summary>
    /// Set in Awake by the first instance only.
    /// </summary>
    public static PartieChakraKarma Instance { get; private set; }
    /// <summary>
    /// The first instance claims Instance; any later copy destroys its own GameObject, so Instance
    /// keeps pointing at the first.
    /// </summary>
    private void Awake()
    {
        // Vérification pour s'assurer qu'il n'y a qu'une seule instance
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject); // Supprime les doublons
        }

    }

    /// <summary>
    /// Effect code read by the pick handlers: -1 none, 0 steal a card, 1 capture, 2 transfer, 3
    /// exchange, 4 sensei, 5 restitution, 6 inversion, 7 double chakra, 8 secret view.
    /// Preparation_Karma_Vol resets it to -1.
    /// </summary>
    private int karma_Choix = -1;
    /// <summary>
    /// Character id of the opponent picked in Display_Choix_KunIA for codes 1, 3, 4 and 5;
    /// Karma_Capture and Karma_Echange look up that opponent's seat from it.
    /// </summary>
    private int karma_joueur = -1;
    /// <summary>
    /// Element chosen on the opponent's kun during an exchange (set by Karma_Capture under code 3)
    /// and handed to EchangerChakras or EnleverChakra in Karma_Echange.
    /// </summary>
    private int elementcible = -1;


    /// <summary>
    /// Maps a card name to an effect code and opens the opponent highlight. Meditation acts at once
    /// and leaves karma_Choix as it was, and so does an unknown name.
    /// </summary>
    public void DisplayCartesKarma(string name)
    {
        // appel fonctions corresp aux cartes karma
        if (name == "Karma_Transfert")
        {
            // Transfer opens the highlight here directly, since code 2 is not among those handled
            // by the shared check below.
            Prepa_Preparation_Karma(true, 0);
            karma_Choix = 2;
        }
        else if (name == "Karma_Meditation") {
            Prepa_Karma_Meditation();
        }
        else if (name == "Karma_Capture")
        {
            karma_Choix = 1;
        }
        else if (name == "Karma_Echange")
        {
            // Exchange is only armed when the player holds the sensei or owns at least one chakra;
            // otherwise karma_Choix keeps whatever value it had.
            int nbchakra = GestionCartes.Instance.joueurs[GameManager.Instance.G_ChoixPlayerTour].NombreTotalDeChakras();
            if (GameManager.Instance.G_Sensei / 5 == GameManager.Instance.G_ChoixPlayer || nbchakra > 0) {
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
        else if (name == "Karma_Inversion") {
            karma_Choix = 6;
        }
   
        // Codes 1, 3, 4, 5 and 6 open the opponent highlight; codes 4 and 5 also enable the
        // player's own kun buttons, because those effects can also finish on one of the player's
        // own elements in Karma_Echange.
        if (karma_Choix == 1 || karma_Choix == 3 || karma_Choix == 4 || karma_Choix == 5 || karma_Choix == 6)
        {
            Prepa_Preparation_Karma(true, 0);
            if (karma_Choix == 4 || karma_Choix == 5)
            {
                panel_joueur_off_appli(true);
            }
        }

    }
    /// <summary>
    /// Code 8 makes the next opponent pick show that opponent's secret or extreme details instead
    /// of changing the game state.
    /// </summary>
    public void DisplayAdvSecret() { 
    
        Prepa_Preparation_Karma(true, 0);
        karma_Choix = 8;
    
    }



    /// <summary>
    /// Starts the two-step restitution that pays 2 chakras and 3 points to put the sensei back on
    /// its base. The flow is armed only if the player holds the sensei, owns at least 2 chakras and
    /// has at least 3 points left this turn.
    /// </summary>
    public void Double_Chakra() {

        int nbchakra = 0;

        PartieLive.Instance.Efface_Panel_Choix();
        PartieLive.Instance.Efface_Tmp_CarteMain("", 0);
        PartieLive.Instance.Efface_QuestionMark();
        // Closes any earlier choice first; this also sets karma_Choix to -1, so code 7 has to be
        // assigned after this call.
        Preparation_Karma_Vol(2);

        if (GameManager.Instance.G_language == 0){
            PartieLive.Instance.DisplayExplain("Restituer 2 chakras pour pouvoir replacer le sensei sur sa base (3 points).");
        }
        else{
            PartieLive.Instance.DisplayExplain("Restitute 2 chakras to place the sensei back on its base (3 points).");
        }

        nbchakra = GestionCartes.Instance.joueurs[GameManager.Instance.G_ChoixPlayerTour].NombreTotalDeChakras();

        // Example: G_Sensei 12 and G_ChoixPlayer 2 give 12/5 = 2, so the player holds the sensei;
        // with 2 or more chakras and 3 or more points the panel opens. The 3 points are only
        // deducted after the first restitution in Karma_Echange.
        if (GameManager.Instance.G_Sensei / 5 == GameManager.Instance.G_ChoixPlayer && nbchakra > 1 && GameManager.Instance.G_PointsparTour > 2)
        {
            panel_joueur_off_appli(true);
            Prepa_Double_Chakra(true);
            karma_Choix = 7;
        }
   
    }

    public void Prepa_Double_Chakra(bool etat) {

        panel_double_chakra.gameObject.SetActive(etat);

    }


    /// <summary>
    /// Offers the double karma move only when VerifierCartesKarma finds a pair for the turn's
    /// player; G_DoubleKarma is then set to 1 before the panel opens.
    /// </summary>
    public void Double_Karma() {

        Efface_Kun_Choix_IA();
        PartieLive.Instance.Efface_Tmp_CarteMain("", 0);
        
        bool paircartes = GestionCartes.Instance.VerifierCartesKarma(GameManager.Instance.G_ChoixPlayerTour);

        if (GameManager.Instance.G_language == 0){
            PartieLive.Instance.DisplayExplain("Défausser 2 cartes Karma de même valeur pour vous déplacer de la valeur indiquée.");
        }
        else{
            PartieLive.Instance.DisplayExplain("Discard 2 Karma cards of the same value to move by the value indicated.");
        }

        if (paircartes) {
            GameManager.Instance.G_DoubleKarma = 1;
            Prepa_Double_Karma(true);
        }

    }
    
    /// <summary>
    /// Clears the question marks and the choice panel, then shows or hides the double karma panel.
    /// </summary>
    public void Prepa_Double_Karma(bool etat)
    {
        PartieLive.Instance.Efface_QuestionMark();
        PartieLive.Instance.Efface_Panel_Choix();

        // The temporary hand card is only cleared while G_DoubleKarma is below 10 and the active
        // player is also the turn's player.
        if (GameManager.Instance.G_DoubleKarma<10 &&  GameManager.Instance.G_JoueurActif == GameManager.Instance.G_ChoixPlayerTour)
        {
            PartieLive.Instance.Efface_Tmp_CarteMain("",0);
        }

        Panel_Double_Karma(etat);

    }

    public void Panel_Double_Karma(bool etat) { 
    
        panel_double_karma.gameObject.SetActive(etat);
    
    }


    /// <summary>
    /// Opens the opponent panels and then sets code 0. The order matters because
    /// Preparation_Karma_Vol resets karma_Choix to -1.
    /// </summary>
    public void VolCarteAdversaire() {

        Preparation_Karma_Vol(1);
        karma_Choix = 0;

    }

    /// <summary>
    /// Shows or closes the opponent-choice panels. choix 0 and 2 close them and slide the player
    /// choice panel to x 162; any other value opens them with x 412. choix 2 also hides the kun
    /// choice panel, and choix 3 leaves the highlight unchanged. Each call ends by disabling the
    /// player's kun buttons and clearing karma_Choix and elementcible.
    /// </summary>
    public void Preparation_Karma_Vol(int choix) { 

        int move=412;
        bool bOpen = true;

        if (choix == 0 || choix == 2)
        {
            bOpen = false;
        }

        if (!bOpen) {
            move = 162;
        }

        //display choix IA
        panel_main_off.gameObject.SetActive(bOpen);
        panel_choix_IA_off.gameObject.SetActive(bOpen);
        // Only choix 2 touches kun_Choix_IA, and because bOpen is false for choix 2 this always
        // hides it.
        if (choix == 2)
        {
            kun_Choix_IA.SetActive(bOpen);
        }
        Bouge_Panel_Choix_Joueur(move);
        
        if (choix != 3)
        {
          Prepa_Preparation_Karma(bOpen, 0);
        }

        panel_joueur_off_appli(false);
       
        // This reset is what ends a card flow; callers that still need a code set it after this
        // call.
        karma_Choix = -1;
        elementcible = -1;

    }

    /// <summary>
    /// With level 0 the blocking overlay panel_ia_off is the inverse of open, so opening hides the
    /// overlay and lets the opponents be picked. Level 1 only switches the text animation and the
    /// highlight.
    /// </summary>
    public void Prepa_Preparation_Karma(bool open, int level) { 
    
        if (level == 0)
        {
            panel_ia_off.gameObject.SetActive(!open);
        }

        adv_Text.SetBool("Adv_Color", open); 
        Vfx[10].SetActive(open);

    }

    public void Efface_Kun_Choix_IA() { 
    
        kun_Choix_IA.SetActive(false);
    
    }

    /// <summary>
    /// Changes only the x of the anchored position; 412 and 162 are the two values this class uses.
    /// Nothing happens if the panel has no RectTransform.
    /// </summary>
    public void Bouge_Panel_Choix_Joueur(int move) {

        // Récupération de RectTransform associé à ce GameObject
        RectTransform rt = panel_choixjoueur_off.GetComponent<RectTransform>();

        if (rt != null)
        {
            // Récupérez la position ancrée actuelle
            Vector2 anchoredPos = rt.anchoredPosition;

            // Modifiez uniquement la composante X
            anchoredPos.x = move; 
            rt.anchoredPosition = anchoredPos;
        }

    }

    /// <summary>
    /// Handles the pick of an opponent, given by character id, according to karma_Choix. Most
    /// branches first look up that id's seat in G_Player, because GestionCartes.joueurs is indexed
    /// by seat. After any branch, Prepa_Preparation_Karma(false, 1) switches off the highlight
    /// without touching the overlay.
    /// </summary>
    public void Display_Choix_KunIA(int choix) {

        if (karma_Choix == 0) { //KarmaVol

            //Récupère la valeur de la main du joueur adverse
            int nbcarte = GestionCartes.Instance.joueurs[GameManager.Instance.G_ChoixPlayerTour].Main.Count;

            //Choix de l'adverse
            for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++) {
                // Steals one card from the picked seat for the turn's player; nbcarte was read
                // before the steal, so it is the hand size before the new card.
                if (GameManager.Instance.G_Player[i] == choix)
                {
                    GestionCartes.Instance.VoldeCarte(i, GameManager.Instance.G_ChoixPlayerTour, -1);
                    break;
                }
            }

            //Display sa main
            PartieLive.Instance.AfficherMainDuJoueur(nbcarte, true);

            Preparation_Karma_Vol(0);
            }

        else if(karma_Choix == 1 || karma_Choix == 3 || karma_Choix == 4 || karma_Choix == 5)
        { //KarmaCapture
         
            // This loop has no break, so if several seats matched, the last one would be used.
            int ikun = -1;
            for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
            {
                if (GameManager.Instance.G_Player[i] == choix)
                {
                    ikun = i;
                }
            }

            // Capture, exchange and restitution need the target to own at least one chakra; the
            // sensei effect (code 4) opens the panel even on an empty kun.
            if (GestionCartes.Instance.joueurs[ikun].NombreTotalDeChakras() > 0 || karma_Choix == 4) {
                // Met à jour l'image "heads"
                if (IA_perso_heads != null && images_head[choix] != null)
                {
                    IA_perso_heads.sprite = images_head[choix];
                }

                // Met à jour l'image "kun"
                if (IA_kun != null && images_kun[choix] != null)
                {
                    IA_kun.sprite = images_kun[choix];
                }

                UpdateKunIAText(choix);

                // désactive panel principal et affiche panel choix
                panel_choix_IA_off.gameObject.SetActive(false);
                kun_Choix_IA.SetActive(true);
                // Remembered so that the element pick in Karma_Capture or Karma_Echange knows
                // which opponent to act on.
                karma_joueur = choix;
            }
        }
        else if (karma_Choix == 2)
        { //KarmaTransfert
            // Transfer needs no element pick: the pawns swap at once and the flow closes here.
            Karma_Transfert(choix);
            Prepa_Preparation_Karma(false, 0);
            PartieLive.Instance.Efface_Panel_Choix();
            PartieLive.Instance.AfficheCarteDefausse(GameManager.Instance.G_ChoixPlayer);
        }
        else if (karma_Choix == 6)
        { //KarmaInversion

            int paddjoueur = -1;

            GestionCartes.Joueur joueur1 = GestionCartes.Instance.joueurs[GameManager.Instance.G_ChoixPlayerTour];

            for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
            {
                if (GameManager.Instance.G_Player[i] == choix)
                {
                    paddjoueur = i;
                    break;
                }
            }

            GestionCartes.Joueur joueur2 = GestionCartes.Instance.joueurs[paddjoueur];

            // On a successful swap of kuns, the sensei follows its kun. Example: G_Sensei 7 (owner
            // 1, element 2), G_ChoixPlayer 1, choix 3 gives 3*5+2 = 17. If the opponent held it
            // instead, it moves to the player with the same element.
            if (joueur1.InversionKun(joueur2, GameManager.Instance.G_ChoixPlayer, choix)) {
                //sensei ? 
                StartCoroutine(ActiveVfx(9,1));
                if (GameManager.Instance.G_ChoixPlayer == (GameManager.Instance.G_Sensei/5) && GameManager.Instance.G_Sensei > -1) {
                    GameManager.Instance.G_Sensei = (choix * 5) + (GameManager.Instance.G_Sensei % 5);
                    DisplaySenseiIA(choix, GameManager.Instance.G_Sensei % 5);
                }
                else if(choix == (GameManager.Instance.G_Sensei / 5) && GameManager.Instance.G_Sensei > -1){
                    // UpdateKunJoueurSensei also writes G_Sensei, using the same value computed
                    // here.
                    GameManager.Instance.G_Sensei = (GameManager.Instance.G_ChoixPlayer * 5) + (GameManager.Instance.G_Sensei % 5);
                    UpdateKunJoueurSensei(GameManager.Instance.G_Sensei % 5);
                }

                //update ui joueur et ia
                for (int element = 0; element < 5; element++) {
                    // Refreshes all five elements of both kuns; karma_Choix is 6 here, so
                    // UpdateKunJoueurText writes the counts and does not move the sensei.
                    int nbchakra = joueur2.ObtenirNombreDeChakrasParType(element);
                    UpdateKunText(choix, element, nbchakra.ToString());
                    nbchakra = joueur1.ObtenirNombreDeChakrasParType(element);
                    UpdateKunJoueurText(element, nbchakra, karma_Choix);
                }

                PartieLive.Instance.Efface_Panel_Choix();
                PartieLive.Instance.AfficheCarteDefausse(GameManager.Instance.G_ChoixPlayer);
                Preparation_Karma_Vol(2);

            }

        }
        else if (karma_Choix == 8) //ADV SECRET
        { 

            // Seat index of the picked opponent; PartieSecret shows the secret view or, failing
            // that, the extreme view, and neither view changes the game state.
            int iplayer = -1;
            for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
            {
                if (GameManager.Instance.G_Player[i] == choix)
                {
                    iplayer = i;
                    break;
                }
            }

            //affichage détail
            if (GameManager.Instance.G_Secret)
            {
                PartieSecret.Instance.DisplaySecret(iplayer);
            }
            else if (GameManager.Instance.G_Extrem)
            {
                PartieSecret.Instance.DisplayExtrem(iplayer);
            }

            Preparation_Karma_Vol(2);
        }

        //off UI carte selectionnée
        Prepa_Preparation_Karma(false, 1);

    }

    /// <summary>
    /// Pulses the effect tied to a board cell. Pairs map to effects: (1,4) and (2,9) to 1, (2,4)
    /// and (3,4) to 2, (3,6) and (4,9) to 3, (4,4) and (0,9) to 0. While the sensei sits on a kun
    /// (G_Sensei &gt;= 0), (0,4) gives 4 and (1,9) gives 5. Any other cell does nothing.
    /// </summary>
    public void DisplayMagic(int cercle, int indcase) {

        int magic = -1;
        //display magic num based cercle, indcase
        if ((cercle==1 && indcase==4) || (cercle == 2 && indcase == 9)) {
            magic = 1;
        }
        else if ((cercle == 2 && indcase == 4) || (cercle == 3 && indcase == 4))
        {
            magic=2;
        }
        else if ((cercle == 3 && indcase == 6) || (cercle == 4 && indcase == 9)) {
            magic=3;
        }
        else if ((cercle == 4 && indcase == 4) || (cercle == 0 && indcase == 9)) {
            magic=0;
        }

        if (GameManager.Instance.G_Sensei >= 0) {
            if (cercle == 0 && indcase == 4){
                magic = 4;
            }
            else if (cercle == 1 && indcase == 9) {
                magic = 5;
            }    
        }

        if (magic > -1) {
            StartCoroutine(AnimateSize(magic));
        }

    }
    /// <summary>
    /// Jumps the particle start size to 1, then shrinks it back to its rest size 0.115 over 0.4
    /// seconds. Example: after 0.1 s, t is 0.25 and the size is 1 + (0.115 - 1) * 0.25 = 0.77875.
    /// Mathf.Lerp clamps t, so the last frame ends exactly at 0.115.
    /// </summary>
    IEnumerator AnimateSize(int magic)
    {
        //0.115f  -> 1
        float duration = 0.4f;
        float originalSize = 0.115f;
        float targetSize = 1f;

        var mainModule = magicsystem[magic].main;

        float elapsedTime = 0f;

        mainModule.startSize = targetSize;   // Définit la nouvelle taille
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / duration;
            mainModule.startSize = Mathf.Lerp(targetSize, originalSize, t);
            yield return null;
        }

    }

    /// <summary>
    /// Applies an element pick on the opponent held in karma_joueur. Codes 1 and 5 take one chakra
    /// away from that element, code 3 records the element for the exchange, and code 4 places the
    /// sensei there only if the element is empty. Any other code, or a count of zero outside code
    /// 4, does nothing.
    /// </summary>
    public void Karma_Capture(int elementchoix) {

        int ichoix = -1;
        int elementsensei = -1;

        // elementsensei is only set when the current player owns the sensei; otherwise it stays -1
        // and matches no element.
        if (GameManager.Instance.G_Sensei / 5 == GameManager.Instance.G_ChoixPlayer)
        { 
            elementsensei = GameManager.Instance.G_Sensei % 5;
        }

        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
        {
            if (GameManager.Instance.G_Player[i] == karma_joueur)
            {
                ichoix = i;
            }
        }

        GestionCartes.Joueur kuncible = GestionCartes.Instance.joueurs[ichoix];
      
        int valuechakra = kuncible.ObtenirNombreDeChakrasParType(elementchoix);

        //pas de chakra dans la capture. 
        if (karma_Choix == 1 && elementsensei == elementchoix)
        {
            // Under capture, the element number where the player's own sensei sits counts as
            // empty, so nothing is taken from it.
            valuechakra = 0;
        }

        if (valuechakra > 0) {
            //kun cible
            valuechakra-=1;

            // valuechakra was already lowered by one so the target's text can show the new count
            // at once. The model is changed afterwards and its count is written again below.
            if (karma_Choix == 1 || karma_Choix == 5) {
                UpdateKunText(karma_joueur, elementchoix, valuechakra.ToString());

                //effacer chakra de kun cible et update
                if (karma_Choix == 1) {

                    //vfx
                    StartCoroutine(ActiveVfx(5, 0));

                    // The player's new count is its current count plus one, shown before
                    // EnleverChakra moves the chakra in the model.
                    GestionCartes.Joueur joueur1 = GestionCartes.Instance.joueurs[GameManager.Instance.G_ChoixPlayerTour];
                    valuechakra = joueur1.ObtenirNombreDeChakrasParType(elementchoix);
                    valuechakra++;
                 
                    UpdateKunJoueurText(elementchoix, valuechakra, karma_Choix);

                    //enleve chakra kun cible et l'ajoute a joueur karma
                    joueur1.EnleverChakra(elementchoix, kuncible);
                    // Re-reads the target's real count after the move, so the text written below
                    // matches the model.
                    valuechakra = kuncible.ObtenirNombreDeChakrasParType(elementchoix);
                    
                }
                else if (karma_Choix == 5)
                {

                    // Restitution returns the chakra to the board; element numbers equal circle
                    // numbers.
                    kuncible.RestituerChakra(elementchoix);

                    // Marks each empty cell on that element's circle except its two magic cells, 4
                    // and 9, or 4 and 6 on circle 3, which are the cells DisplayMagic uses.
                    foreach (var pos in GestionPositions.Instance.GetPositions())
                    {
                        if (pos.Cercle == elementchoix && pos.Etat == 0)
                        {
                            if (elementchoix != 3)
                            {
                                if (pos.CaseIndex != 4 && pos.CaseIndex != 9)
                                {
                                    PartieLive.Instance.Display_QuestionMark(pos.Cercle, pos.CaseIndex);
                                }
                            }
                            else
                            {
                                if (pos.CaseIndex != 4 && pos.CaseIndex != 6)
                                {
                                    PartieLive.Instance.Display_QuestionMark(pos.Cercle, pos.CaseIndex);
                                }
                            }
                        }
                    }

                }
                
                UpdateKunText(karma_joueur, elementchoix, valuechakra.ToString());
                PartieLive.Instance.Efface_Panel_Choix();

                if (karma_Choix != 5)
                {
                    PartieLive.Instance.AfficheCarteDefausse(GameManager.Instance.G_ChoixPlayer);
                }

                // When the move produced a victory the panels are left as they are; otherwise both
                // branches close the flow, and restitution also returns the menu and blocks the
                // player's kun.
                if (!GameManager.Instance.G_Victory)
                {
                    if (karma_Choix != 5)
                    {
                        Preparation_Karma_Vol(2);
                    }
                    else { 
                        Preparation_Karma_Vol(2);
                        PartieLive.Instance.RetourMenuAnimation(false);
                        BlocUI_Joueur();
                    }    

                }
                
            } else if (karma_Choix == 3)
            { //echange entre joueurs
              // deplace panelkuncible
                ChakraIA[elementchoix].text = valuechakra.ToString();
                // Exchange is two-step: the opponent's element is kept here, and the player's own
                // buttons are enabled so the next pick goes to Karma_Echange. The count shown is
                // already one lower.
                elementcible = elementchoix;
                panel_choix_IA_off.gameObject.SetActive(true);
                panel_joueur_off_appli(true);
            }
        }
        else if (valuechakra == 0)
        {
            //capture sensei
            if (karma_Choix == 4) { 
                // Places the sensei on an empty opponent element. Example: karma_joueur 2 and
                // element 3 give G_Sensei 13. DisplayMagic(true) restores the size of the two
                // sensei-only cells.
                StartCoroutine(ActiveVfx(7, 0));
                sensei.SetActive(false);
                DisplayMagic(true);
                GameManager.Instance.G_Sensei = (karma_joueur * 5) + elementchoix;
                DisplaySenseiIA(karma_joueur, elementchoix);
                senseichoixback.SetActive(false);
                PartieLive.Instance.Efface_Panel_Choix();
                PartieLive.Instance.AfficheCarteDefausse(GameManager.Instance.G_ChoixPlayer);

                if (!GameManager.Instance.G_Victory)
                { 
                    Preparation_Karma_Vol(2);
                }
            }
        }

    }

    /// <summary>
    /// Locks the player's side: the choice panel goes back to x 412, the hand and opponent overlays
    /// show, and the kun overlay hides.
    /// </summary>
    public void BlocUI_Joueur() {

        Bouge_Panel_Choix_Joueur(412);
        panel_main_off.gameObject.SetActive(true);
        panel_ia_off.gameObject.SetActive(true);
        panel_kun_joueur_off.gameObject.SetActive(false);

    }

    /// <summary>
    /// Applies an element pick on the current player's kun. Code 3 finishes an exchange with
    /// elementcible, codes 4 and 5 place or return the sensei or give a chakra back, and code 7
    /// does the two restitutions of Double_Chakra.
    /// </summary>
    public void Karma_Echange(int elementjoueur) {

        int ichoix = -1;
        int elementsensei = -1;
        bool senseichoix = false;

        // elementsensei is set only when the player owns the sensei; picking that element during
        // an exchange takes the sensei branch.
        if (GameManager.Instance.G_Sensei / 5 == GameManager.Instance.G_ChoixPlayer)
        {
            elementsensei = GameManager.Instance.G_Sensei % 5;
        }

        GestionCartes.Joueur joueur1 = GestionCartes.Instance.joueurs[GameManager.Instance.G_ChoixPlayerTour];

        int valueplchakra = joueur1.ObtenirNombreDeChakrasParType(elementjoueur);

        if (karma_Choix == 3 && elementsensei == elementjoueur)
        {
            senseichoix = true;
        }

        // Désactiver chakra si c'est le sensei
        if (GameManager.Instance.G_Sensei / 5 == karma_joueur && GameManager.Instance.G_Sensei % 5 == elementjoueur)
        {
            // If the picked opponent holds the sensei on this same element number, the count is
            // treated as zero, except for codes 4 and 5.
            if(karma_Choix!=5 && karma_Choix!=4)
                valueplchakra = 0;
        }

        //si valeur chakra on poursuit
        if (((valueplchakra > 0) && karma_Choix < 4) || senseichoix)
        {

            //vfx
            StartCoroutine(ActiveVfx(6, 0));


            // Reached for codes 1 to 3 with a chakra on the element, or when the player exchanges
            // the element holding their own sensei.
            for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
            {
                if (GameManager.Instance.G_Player[i] == karma_joueur)
                {
                    ichoix = i;
                }
            }

            GestionCartes.Joueur joueur2 = GestionCartes.Instance.joueurs[ichoix];
            joueur2.ObtenirNombreDeChakrasParType(elementcible);

            // A normal exchange swaps the player's element for the stored opponent element and
            // closes the flow.
            if (elementsensei != elementjoueur)
            {
                joueur1.EchangerChakras(elementjoueur, joueur2, elementcible);
                PartieLive.Instance.Efface_Panel_Choix();
                PartieLive.Instance.AfficheCarteDefausse(GameManager.Instance.G_ChoixPlayer);
         
                Preparation_Karma_Vol(2);
            }
            else if (elementsensei == elementjoueur)
            { //veut échanger le chakra du sensei / deplacement
                // Exchanging the sensei's element only takes the opponent's chakra; the sensei is
                // then moved, as set up below.
                joueur1.EnleverChakra(elementcible, joueur2);
                DisplayMessageSensei();
            }

            // karma_Choix is still 3 during this refresh, so the player's counts are written as
            // text.
            for (int i = 0; i < 5; i++)
            {
                int nbchakra = joueur2.ObtenirNombreDeChakrasParType(i);
                UpdateKunText(karma_joueur, i, nbchakra.ToString());
                nbchakra = joueur1.ObtenirNombreDeChakrasParType(i);
                UpdateKunJoueurText(i, nbchakra, karma_Choix);
            }

            if (elementsensei == elementjoueur)
            {

                // Switches to the sensei effect and reopens the choice for the same opponent,
                // which under code 4 opens even on an empty kun, so the player can place the
                // sensei on one of that opponent's empty elements.
                karma_Choix = 4;
                senseiback.SetActive(false);
                DisplayMessageSensei();
                BlocUI_Joueur();
                Display_Choix_KunIA(karma_joueur);

            }

        }
        else //sinon rien
        {

            //recupere le sensei depuis kun
            if (valueplchakra == 0 && karma_Choix == 4)
            {
                // Code 4 on an empty element of the player's own kun moves the sensei there.
                // UpdateKunJoueurText with code 4 calls UpdateKunJoueurSensei, which records
                // G_Sensei. Example: G_ChoixPlayer 1 and element 4 give 9.
                StartCoroutine(ActiveVfx(7, 1));
                DisplayMagic(true);
                UpdateKunJoueurText(elementjoueur, valueplchakra, karma_Choix);
                PartieLive.Instance.Efface_Panel_Choix();
                PartieLive.Instance.AfficheCarteDefausse(GameManager.Instance.G_ChoixPlayer);
                Preparation_Karma_Vol(2);
            }
            else if (valueplchakra > 0 && karma_Choix == 5)
            {
                // This test comes before the sensei branch, so an element that holds chakras is
                // given back even if the sensei sits on it.
                Karma_Partie_Restitution(elementjoueur);
                PartieLive.Instance.Efface_Panel_Choix();
                Preparation_Karma_Vol(2);
                BlocUI_Joueur();
                PartieLive.Instance.RetourMenuAnimation(false);

            }
            else if ( elementsensei == elementjoueur && karma_Choix == 5)
            {
                //display message sensei // display
                Display_Back_Sensei(0);
                // Reached when the sensei's element has no chakra left to give back;
                // Display_Back_Sensei has already returned the sensei to its base.
                PartieLive.Instance.Efface_Panel_Choix();
                PartieLive.Instance.AfficheCarteDefausse(GameManager.Instance.G_ChoixPlayer);
                Preparation_Karma_Vol(2);
            }
            else if (valueplchakra > 0 && doublechakra == 0 && karma_Choix == 7)
            {
                // First of the two restitutions; Karma_Partie_Restitution reads doublechakra
                // before it is raised, so this one is labelled "Double_Chakra0".
                Karma_Partie_Restitution(elementjoueur);
                BlocUI_Joueur();
                //replacer sensei
                PartieLive.Instance.RetourMenuAnimation(false);
                doublechakra = 1;

                // The 3-point cost is taken here. Example: 5 points this turn leave 2.
                GameManager.Instance.G_PointsparTour = GameManager.Instance.G_PointsparTour - 3;
                PartieLive.Instance.AffichePointsParTour();

                if (GameManager.Instance.G_language == 0){
                    PartieLive.Instance.DisplayExplain("Restituer encore 1 chakra.");
                }
                else{
                    PartieLive.Instance.DisplayExplain("Restitute 1 more chakra.");
                }
            }
            else if (valueplchakra > 0 && doublechakra == 1 && karma_Choix == 7)
            {
                // Second restitution, labelled "Double_Chakra1"; it closes the panel and resets
                // the code and the counter for the next play.
                Karma_Partie_Restitution(elementjoueur);
                BlocUI_Joueur();
                Prepa_Double_Chakra(false);
                karma_Choix = -1;
                doublechakra = 0;
            }
        }

    }

    /// <summary>
    /// Number of restitutions done in the current double chakra play: 0 before the first and 1
    /// between the first and the second.
    /// </summary>
    private int doublechakra = 0;

    /// <summary>
    /// Shows the sensei placement rule in French when G_language is 0 and in English otherwise.
    /// </summary>
    public void DisplayMessageSensei() {
        
        if (GameManager.Instance.G_language == 0)
        {
            PartieLive.Instance.DisplayExplain("Placer le Sensei sur un élément n'ayant aucun Chakra !");
        }
        else{
            PartieLive.Instance.DisplayExplain("Place the Sensei on an element with no Chakra!");
        }
       
    }

    /// <summary>
    /// Takes the sensei off every kun by setting G_Sensei to -5. In C#, -5/5 is -1 and -5%5 is 0,
    /// so owner checks against seats 0 and above fail, and G_Sensei &gt;= 0 tests are false.
    /// </summary>
    public void Display_Back_Sensei(int panel) {

        GameManager.Instance.G_Sensei = -5;

        // panel 1 plays the effect at the centre low spot; any other value uses spot 11, above the
        // player's kun.
        if (panel == 1)
        {
            StartCoroutine(ActiveVfx(7, 1));
        }
        else
        { 
            StartCoroutine(ActiveVfx(7, 11));
        }

        // Shrinks the two sensei-only magic cells and shows the sensei on its base instead of the
        // marker.
        DisplayMagic(false);
        Cache_Sensei(true, 0);
        if (panel > 0) {
            panel_joueur_off_appli(true);
        }

    }

    /// <summary>
    /// Shows or hides the sensei on its base; with fin 0 the marker senseiback takes the opposite
    /// state, and with any other fin it is left unchanged.
    /// </summary>
    public void Cache_Sensei(bool etat, int fin) {
        sensei.SetActive(etat);
        if (fin == 0)
        {
            senseiback.SetActive(!etat);
        }
    }

    /// <summary>
    /// Gives one chakra of the turn's player back to the board. The same rule as in Karma_Capture
    /// marks the empty cells of that circle, skipping its two magic cells.
    /// </summary>
    public void Karma_Partie_Restitution(int elementjoueur) {

        Debug.Log("Je restitue le Chakra : " + elementjoueur.ToString());

        // Outside restitution (code 5), the chosen card label records which double chakra step
        // this was.
        if (karma_Choix != 5)
        {
            GameManager.Instance.G_CarteChoixPlayer = "Double_Chakra" + doublechakra.ToString();
        }

        GestionCartes.Joueur joueur1 = GestionCartes.Instance.joueurs[GameManager.Instance.G_ChoixPlayerTour];
        joueur1.RestituerChakra(elementjoueur);

        foreach (var pos in GestionPositions.Instance.GetPositions())
        {
            if (pos.Cercle == elementjoueur && pos.Etat == 0)
            {
                if (elementjoueur != 3)
                {
                    if (pos.CaseIndex != 4 && pos.CaseIndex != 9)
                    {
                        PartieLive.Instance.Display_QuestionMark(pos.Cercle, pos.CaseIndex);
                    }
                }
                else
                {
                    if (pos.CaseIndex != 4 && pos.CaseIndex != 6)
                    {
                        PartieLive.Instance.Display_QuestionMark(pos.Cercle, pos.CaseIndex);
                    }
                }
            }
        }

        // In extreme mode the totals display is refreshed after the change.
        if (GameManager.Instance.G_Extrem)
        {
            PartieSecret.Instance.DisplayExtremTotal();
        }

    }
    /// <summary>
    /// Pawn cells hold state player id + 2. This finds the first cell holding the active player's
    /// pawn and marks it 10 on the display; when that cell is (0,4) or (1,9) and the sensei sits on
    /// a kun, the model is marked 10 too.
    /// </summary>
    public void Prepa_Karma_Meditation() {

        List<GestionPositions.Position> positions = GestionPositions.Instance.GetPositions();
        foreach (var pos in positions)
        {
            if (pos.Etat == GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif] + 2)
            {
                PartieLive.Instance.ChangeEtatSurCaseDouble(pos.Cercle, pos.CaseIndex, 10);

                if (pos.Cercle == 0 && pos.CaseIndex == 4 && GameManager.Instance.G_Sensei >= 0)
                {
                    GestionPositions.Instance.ChangeEtat(pos.Cercle, pos.CaseIndex, 10);
                    break;

                }
                else if (pos.Cercle == 1 && pos.CaseIndex == 9 && GameManager.Instance.G_Sensei >= 0)
                {
                    GestionPositions.Instance.ChangeEtat(pos.Cercle, pos.CaseIndex, 10);
                    break;
                }
                else
                {
                    // Every branch stops at the first matching cell, so only one pawn cell is
                    // processed.
                    break;
                }
            }

        }

        // The first cell with a state above 9 is set back to the active player's pawn in model and
        // display, and the meditation choices open only when the active player is the turn's
        // player.
        foreach (var pos in positions)
        {
            if (pos.Etat > 9)
            {
                GestionPositions.Instance.ChangeEtat(pos.Cercle, pos.CaseIndex, 
                    GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif] + 2);
                PartieLive.Instance.ChangeEtatSurCaseDouble(pos.Cercle, pos.CaseIndex, 
                    GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif] + 2);
                if (GameManager.Instance.G_JoueurActif == GameManager.Instance.G_ChoixPlayerTour) {
                    Karma_Meditation();
                }
                    break;
            }

        }

    }

    /// <summary>
    /// Collects, in list order, the empty (state 0) cells among (0,9), (1,4), (2,4) and (4,9), plus
    /// (0,4) and (1,9) while the sensei sits on a kun, and then checks each one for a chakra and
    /// marks it as a choice.
    /// </summary>
    public void Karma_Meditation()
    {

        // Six cells at most are tested, which the seven-slot arrays hold; unused slots stay -1 and
        // are never read, because the loop stops at count.
        int maxelement = 7;
        int[] cercleArray = new int[maxelement];
        int[] indcaseArray = new int[maxelement];
        int count = 0;

        List<GestionPositions.Position> positions = GestionPositions.Instance.GetPositions();
        Array.Fill(cercleArray, -1);
        Array.Fill(indcaseArray, -1);

        foreach (var pos in positions)
        {
            if (pos.Cercle == 0 && pos.CaseIndex == 9 && pos.Etat == 0)
            {
                cercleArray[count] = pos.Cercle;
                indcaseArray[count] = pos.CaseIndex;
                count++;
            }

            if (pos.Cercle == 1 && pos.CaseIndex == 4 && pos.Etat == 0)
            {
                cercleArray[count] = pos.Cercle;
                indcaseArray[count] = pos.CaseIndex;
                count++;
            }
            if (pos.Cercle == 2 && pos.CaseIndex == 4 && pos.Etat == 0)
            {
                cercleArray[count] = pos.Cercle;
                indcaseArray[count] = pos.CaseIndex;
                count++;
            }
            if (pos.Cercle == 4 && pos.CaseIndex == 9 && pos.Etat == 0)
            {
                cercleArray[count] = pos.Cercle;
                indcaseArray[count] = pos.CaseIndex;
                count++;
            }

            if (GameManager.Instance.G_Sensei >= 0)
            {
                if (pos.Cercle == 0 && pos.CaseIndex == 4 && pos.Etat == 0)
                {
                    cercleArray[count] = pos.Cercle;
                    indcaseArray[count] = pos.CaseIndex;
                    count++;
                }

                if (pos.Cercle == 1 && pos.CaseIndex == 9 && pos.Etat == 0)
                {
                    cercleArray[count] = pos.Cercle;
                    indcaseArray[count] = pos.CaseIndex;
                    count++;
                }

            }

        }

        for (int i = 0; i < count; i++)
        {
            PartieLive.Instance.VerifieSiChakra(cercleArray[i], indcaseArray[i]);
            PartieLive.Instance.Display_QuestionMark(cercleArray[i], indcaseArray[i]);
        }
    }

    /// <summary>
    /// Swaps the pawns of the active player and the chosen player. Pawn cells hold state id + 2.
    /// Example: choix 3 at (2,7) has state 5 and the current player 1 at (0,4) has state 3;
    /// afterwards (0,4) holds 5 and (2,7) holds 3.
    /// </summary>
    public void Karma_Transfert(int choix) {

        int cerclejoueur = -1;
        int indcasejoueur = -1;
        int cerclechoix = -1;
        int indcasechoix = -1;
        Vector3 positionichoix = Vector3.zero;
        Vector3 positioniactif = Vector3.zero;

        int currentplayer = GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif];

        List<GestionPositions.Position> positions = GestionPositions.Instance.GetPositions();
        foreach (var pos in positions)
        {
            // positioniactif takes the chosen player's world position, and positionichoix the
            // current player's below; each player is later placed at the other's former spot.
            if (pos.Etat == choix + 2)
            {
                cerclechoix = pos.Cercle;
                indcasechoix = pos.CaseIndex;
                positioniactif = pos.Coordonnees.transform.position;
                break;
            }
        }

        foreach (var pos in positions)
        {
            //echange les positions
            if (pos.Etat == currentplayer + 2)
            {
                cerclejoueur = pos.Cercle;
                indcasejoueur = pos.CaseIndex;
                positionichoix = pos.Coordonnees.transform.position;
                break;
            }
        }

        // Model and display are updated for both cells before the pawns are moved on screen.
        GestionPositions.Instance.ChangeEtat(cerclejoueur, indcasejoueur, choix + 2);
        PartieLive.Instance.ChangeEtatSurCaseDouble(cerclejoueur, indcasejoueur, choix + 2);

        GestionPositions.Instance.ChangeEtat(cerclechoix, indcasechoix, currentplayer + 2);
        PartieLive.Instance.ChangeEtatSurCaseDouble(cerclechoix, indcasechoix, currentplayer + 2);

        PartieLive.Instance.PositionneJoueurs(choix, cerclejoueur, indcasejoueur, positionichoix);
        StartCoroutine(ActiveVfx(choix, 0));
        PartieLive.Instance.PositionneJoueurs(currentplayer, cerclechoix, indcasechoix, positioniactif);
        StartCoroutine(ActiveVfx(currentplayer, 0));
        // Only the active player's new cell is checked for chakras: one found is collected
        // directly, and two open a choice.
        PartieLive.Instance.VerifieSiChakra(cerclechoix, indcasechoix);
        if (GameManager.Instance.positionOnChakra.Count == 1)
        {
            PartieLive.Instance.RecupereChakra(currentplayer);
        }
        else if (GameManager.Instance.positionOnChakra.Count == 2)
        {
            PartieLive.Instance.ChoixRecupereChakra();
        }

    }

    /// <summary>
    /// Plays Vfx[num], with sound num unless num is 10, at a spot chosen by numpos: 0 keeps its
    /// spot, 1 is (0,-8), 2 is (0,0) looping, 3 is (25,-20), 5 to 10 are opponent kun slots and 11
    /// is (0,3.5). After 3 seconds it is hidden and put back, except for numpos 2.
    /// </summary>
    public IEnumerator ActiveVfx(int num, int numpos)
    {

        // The start position is saved so the effect can be put back after it plays.
        Vector3 originepos = Vfx[num].transform.position;
        Vector3 newpos = originepos;

        if (num!=10 )
        {
            GestionMusicsSounds.Instance.PlaySound(num);
        }

        if (numpos == 1)
        {
            newpos.y = -8;
            newpos.x = 0f;
        }
        else if (numpos == 2)
        {
            //loop
            ParticleSystem ps = Vfx[num].GetComponent<ParticleSystem>();
            // Looping mode keeps the particle system running; together with the larger scale and
            // the skipped clean-up, the effect stays visible.
            if (ps != null)
            {
                var main = ps.main;
                main.loop = true;
            }

            newpos.y = 0;
            newpos.x = 0f;
        }
        else if (numpos == 3)
        {
            newpos.x = 25f; 
            newpos.y = -20f;
            numpos = 0;
        }
        else if (numpos > 4 && numpos < 11)
        {

            // numpos-5 is a seat; paddIndex is that seat's rank among the seats other than
            // G_ChoixPlayerTour. Example: 4 players, turn seat 1 and numpos 7 give seat 2; the
            // other seats 0, 2 and 3 rank 0, 1 and 2, so rank 1 gives (-13,-1.2).
            int index = 0;
            int paddIndex = -1;  // Index pour l'élément trouvé dans `G_Player`
            for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
            {
                if (i != GameManager.Instance.G_ChoixPlayerTour)
                {
                    if (numpos-5 == i)
                    {
                        paddIndex = index;
                    }
                    ++index;
                }
            }

            //Display ici selon les joueurs
            index = GameManager.Instance.G_NbPlayer;

            // With 2 players there is one fixed slot. With 3 to 5 players, a paddIndex of -1 (the
            // turn's own seat) matches no case and keeps the start position.
            if (index == 2)
            {
                newpos.x = -13f; // Position unique pour 2 joueurs
                newpos.y = -1.2f;
            }
            else if (index == 3)
            {
                switch (paddIndex) // Position pour 3 joueurs
                {
                    case 0: 
                        newpos.x = -12.5f; 
                        newpos.y = 0.6f;
                        break;
                    case 1:
                        newpos.x = -13.5f;
                        newpos.y = -3f;
                        break;
                }
            }
            else if (index == 4) // Position pour 4 joueurs
            {
                switch (paddIndex)
                {
                    case 0:
                        newpos.x = -11.8f;
                        newpos.y = 2.7f;
                        break;
                    case 1:
                        newpos.x = -13f;
                        newpos.y = -1.2f;
                        break;
                    case 2:
                        newpos.x = -14.2f;
                        newpos.y = -5.1f;
                        break;
                }
            }

            else if (index == 5) // Position pour 5 joueurs
            {
                switch (paddIndex)
                {
                    case 0:
                        newpos.x = -11.3f;
                        newpos.y = 3.6f;
                        break;
                    case 1:
                        newpos.x = -12.6f;
                        newpos.y = 0.2f;
                        break;
                    case 2:
                        newpos.x = -13.7f;
                        newpos.y = -3.4f;
                        break;
                    case 3:
                        newpos.x = -15.2f;
                        newpos.y = -8.5f;
                        break;
                }
            }

        }
        else if (numpos == 11)
        {
            //Activate VFX on Sensei KUN Joueur Position
            newpos.x = 0f; 
            newpos.y = 3.5f;
            numpos = 0;
        }

        Vfx[num].transform.position = newpos;

        // Only the looping mode is scaled up.
        if (numpos == 2) {   Vfx[num].transform.localScale = new Vector3(160f, 160f, 160f); }

        Vfx[num].SetActive(true);

        // The effect plays for 3 seconds; looping effects are never hidden here.
        yield return new WaitForSeconds(3f);

        if (numpos != 2)
        {
            Vfx[num].SetActive(false);
            Vfx[num].transform.position = originepos;
        }
    }

    /// <summary>
    /// Sets the start size of the two sensei-only magic effects: 0.115, the rest size AnimateSize
    /// returns to, when shown, and 0.01 when hidden.
    /// </summary>
    public void DisplayMagic(bool etat)
    {
        float newval = 0.115f;
        if (!etat)
        {
            newval = 0.01f;
        }

        // Indices 4 and 5 only, which DisplayMagic(int,int) uses for cells (0,4) and (1,9).
        for (int i = 4; i < 6; i++) {
            var mainModule = magicsystem[i].main;
            mainModule.startSize = newval;
        }
    }


    /// <summary>
    /// Shows or hides the kun overlay and, with the same flag, turns every Button under
    /// panel_joueur_off interactive or not, along with its Bouton_Scale if it has one.
    /// </summary>
    public void panel_joueur_off_appli(bool state)
    {

        // Désactivation du GameObject parent
        panel_kun_joueur_off.gameObject.SetActive(state);

        // Désactiver les boutons de l'UI
        foreach (Button btn in panel_joueur_off.GetComponentsInChildren<Button>())
        {
            btn.interactable = state;

            Bouton_Scale boutonScale = btn.GetComponent<Bouton_Scale>();
            if (boutonScale != null)
            {
                boutonScale.enabled = state;
            }

        }

    }

    /// <summary>
    /// Shows or hides the lower player choice panel and logs the state.
    /// </summary>
    public void Panel_ChoixJoueur_Off(bool open)
    {
        //affiche ou pas la partie du bas
        panel_choixjoueur_off.gameObject.SetActive(open);
        Debug.Log("Panel : " + open);
    }

    /// <summary>
    /// Shows the kun of every seated character except the player's; in extreme mode each gets its
    /// extra UI and the totals are refreshed once at the end.
    /// </summary>
    public void Display_Kun_Joueur_A()
    {
        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
        {
            if (GameManager.Instance.G_Player[i] != GameManager.Instance.G_ChoixPlayer)
            {
                kunIA[GameManager.Instance.G_Player[i]].SetActive(true);
                if (GameManager.Instance.G_Extrem)
                {
                    PartieSecret.Instance.DisplayExtremUI(GameManager.Instance.G_Player[i]);
                }
            }
        }
        if (GameManager.Instance.G_Extrem)
        {
            PartieSecret.Instance.DisplayExtremTotal();
        }
    }

    /// <summary>
    /// Sets the player's head, head outline and kun sprites from G_ChoixPlayer, skipping any
    /// missing Image or sprite.
    /// </summary>
    public void Display_Kun_Joueur_B()
    {
        // Met à jour l'image "heads"
        if (perso_heads != null && images_head[GameManager.Instance.G_ChoixPlayer] != null)
        {
            perso_heads.sprite = images_head[GameManager.Instance.G_ChoixPlayer];
            perso_heads_outline.sprite = images_head[GameManager.Instance.G_ChoixPlayer];
        }

        // Met à jour l'image "kun"
        if (kun != null && images_kun[GameManager.Instance.G_ChoixPlayer] != null)
        {
            kun.sprite = images_kun[GameManager.Instance.G_ChoixPlayer];
        }
    }

    /// <summary>
    /// Outline is black for headcolor 0 and white for any other value.
    /// </summary>
    public void Display_Kun_Joueur_Color(int headcolor) {

        if (headcolor == 0)
        {
            perso_heads_outline.color = Color.black;
        }
        else {
            perso_heads_outline.color = Color.white;
        }
    
    
    }


    /// <summary>
    /// kunNum is a character id from 0 to 4; any other value changes nothing.
    /// </summary>
    public void UpdateKunText(int kunNum, int element, string newText)
    {
        // Mise à jour selon des cas possibles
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
        }
    }

    /// <summary>
    /// Under code 4 the element names where the sensei goes and nbchakra is ignored. Otherwise the
    /// count is written only when element and nbchakra are both 0 or more.
    /// </summary>
    public void UpdateKunJoueurText(int element, int nbchakra, int karma_choix)
    {
        if (element > -1 && nbchakra > -1 && karma_choix !=4)
        {
            ChakraJoueur[element].text = nbchakra.ToString();
        }
        else if(karma_choix == 4){
            UpdateKunJoueurSensei(element);
        }
        
    }

    /// <summary>
    /// Moves the marker under the grandparent of that element's count text, at that parent's world
    /// position and 0.9 scale, and records G_Sensei as the player's id*5+element. A negative
    /// element does nothing.
    /// </summary>
    public void UpdateKunJoueurSensei(int element)
    {
        if (element >= 0)
        {
            sensei.SetActive(false);
            Transform parent = ChakraJoueur[element].transform.parent.parent;
            if (parent != null)
            {
                GameObject root = kun.gameObject;
                senseiback.transform.SetParent(parent);

                // Définir la position locale pour le repositionner sous le nouveau parent
                senseiback.transform.position = parent.position;
                senseiback.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);

                senseiback.SetActive(true);
                // This is the single place where placing the sensei on the player's own kun is
                // written to G_Sensei.
                GameManager.Instance.G_Sensei = (GameManager.Instance.G_ChoixPlayer * 5) + element;

            }
        }
    }


    /// <summary>
    /// Fills the choice panel with the counts of the opponent whose character id is numjoueur,
    /// found by seat in G_Player.
    /// </summary>
    public void UpdateKunIAText(int numjoueur)
    {
        int ik=-1;

        //si sensei existe et que ce n'est pas le bon joueurs on désactive l'image
        if (GameManager.Instance.G_Sensei / 5 != numjoueur)
        {
            // The choice panel is shared by all opponents, so the marker is hidden when this
            // opponent does not hold the sensei.
            if (senseichoixback.activeSelf == true) { 
                senseichoixback.SetActive(false);
            }
        }

        for (int j = 0; j < GameManager.Instance.G_NbPlayer; j++)
        {
            if (GameManager.Instance.G_Player[j] == numjoueur)
            {
                ik = j;
            }
        }
        //trouve le bon joueur
        GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[ik];

        for (int element = 0; element < 5; element++)
        {
            int nbchakra = joueur.ObtenirNombreDeChakrasParType(element);
            ChakraIA[element].text = nbchakra.ToString();

            // When this opponent holds the sensei on this element, the marker is moved to the
            // local position of the text's great-grandparent and shown.
            if(GameManager.Instance.G_Sensei / 5 == numjoueur && GameManager.Instance.G_Sensei % 5 == element)
            {

                Transform parent = ChakraIA[element].transform.parent.parent.parent;
                if (parent != null)
                {
                    senseichoixback.transform.localPosition = parent.localPosition;

                    senseichoixback.SetActive(true);
                    Debug.Log("Le parent du parent du parent est : " + parent.gameObject.name);
                }
            }
                
        }
     }

 

    /// <summary>
    /// Puts the sensei marker on an opponent's element text: only the slot for kunNum (0 to 4) is
    /// filled, the marker is parented to that text, centred on it at 1.6 scale, and shown.
    /// </summary>
    public void DisplaySenseiIA(int kunNum, int element)
    {
        //trouver le bon element et le bon kun

        GameObject[] txtGameObject = new GameObject[5];

        // The switch picks the per-character array, since each opponent kun has its own text set.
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


        // set en parent de l'image
        if (txtGameObject[kunNum] != null)
        {
            senseiback.transform.SetParent(txtGameObject[kunNum].transform);
        }
        else
        {
            Debug.LogError($"txtGameObject[{kunNum}] est nul. Vérifiez ChakraIA_{kunNum} ou l'indice element.");
        }

        // remet l'image en position
        senseiback.transform.localPosition = Vector3.zero;
        // Local position is zeroed after reparenting, so the marker sits centred on the text
        // whatever its earlier position.
        senseiback.transform.localScale = new Vector3(1.6f, 1.6f, 1.6f);

        //active echaixback
        senseiback.SetActive(true);
    }


}
