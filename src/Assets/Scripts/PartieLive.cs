/*
 * Drives the board view of a turn-based card game as a scene-wide singleton. It lays out the local
 * hand, discard and choice panels, moves player figures on a board of five rings of 12 cases each,
 * lists the cases a move can reach, places and collects chakra pieces, detects victory and shows
 * timed explanation text. A board position is encoded as cercle * 12 + caseIndex (ring 2, case 5
 * gives 29), and that number names both the "Pos_N" anchors and the chakra instances. Turn state
 * is shared through GameManager.Instance, GestionCartes, GestionPositions and PartieChakraKarma. A
 * move runs ChoixBougePerso to list its targets, then BougePerso to update case states, which
 * discards the card through AfficheCarteDefausse (with its victory test) and finally calls
 * RecupereChakra or ChoixRecupereChakra.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PartieLive : MonoBehaviour
{

    /// <summary>
    /// AfficherMainAdv empties this panel and fills it again with prefabs from the active seat's
    /// hand.
    /// </summary>
    [Header("SUPPRIMER")]
    [SerializeField] private Transform panel_ADV;
    
    /// <summary>
    /// Indexed by ring number in PositionneChakra and RestitueChakra, so it needs one prefab for
    /// each ring from 0 to 4.
    /// </summary>
    [Header("Chakra")]
    [SerializeField] private GameObject[] chakra;
    

    [Header("Panel Cards")]
    [SerializeField] private Transform trash_main;
    /// <summary>
    /// Repositionne_Main applies its fan rules to this panel only if its GameObject is named
    /// exactly "Panel_Main".
    /// </summary>
    [SerializeField] private Transform panel_main;
    /// <summary>
    /// Shows the chosen card, or two cards side by side during a double play, as placed by the
    /// AfficheCarteChoix methods.
    /// </summary>
    [SerializeField] private Transform panel_choix;
    /// <summary>
    /// Repositionne_Main recognises this panel by the GameObject name "Panel_Defausse".
    /// </summary>
    [SerializeField] private Transform panel_defausse;
    /// <summary>
    /// Its children are named by encoded position, so RecupereChakra can find the piece to collect
    /// with Find.
    /// </summary>
    [SerializeField] private Transform parentchakra;

    [Header("Camera")]
    [SerializeField] private GameObject decor;
    
   
    [Header("Explain Cards")]
    [SerializeField] private TextMeshProUGUI cardDisplay;
    
    [Header("Total Points")]
    [SerializeField] private TextMeshProUGUI totPointsDisplay;
    /// <summary>
    /// Shows "+" followed by G_DoubleKarma when a first double card is placed on the left.
    /// </summary>
    [SerializeField] private TextMeshProUGUI totPointsDoubleKarma;
    [SerializeField] private Animator totPointsScale;
        
    [Header("Question")]
    [SerializeField] private GameObject questionMark;
    /// <summary>
    /// Parent of every question mark instance, so Efface_QuestionMark clears all of them by
    /// destroying its children.
    /// </summary>
    [SerializeField] private Transform ref_questionMark;
    /// <summary>
    /// Tint for question marks that lead to a chakra, and for the warning that no card can be
    /// played.
    /// </summary>
    [SerializeField] private Color newColor;

    [Header("Toggle")]
    [SerializeField] private Toggle ToggleExplain;
    [SerializeField] private GameObject ExplainBack;

    [Header("Player")]
    [SerializeField] private GameObject[] player;
    [SerializeField] private Transform parentplayer;

    [Header("Player Animation")]
    [SerializeField] private Animator[] playeranimator;
    [SerializeField] private Animator[] playeranimatoroutline;
    
    [Header("Head Outline")]
    [SerializeField] private Image[] head_outline;

    [Header("Positions CaseIndex")]
    [SerializeField] private Transform parentPositions;

    [Header("Gogyo Animation")]
    [SerializeField] private Animator retourMenu;

    [Header("Question Mark")]
    public QuestionMarkCliquee questionMarkCliquee;

    [Header("Pseudo")]
    [SerializeField] private TextMeshPro[] Pseudo_txt;
    [SerializeField] private TextMeshPro[] Pseudo_Outline_txt;

    /// <summary>
    /// Kept so that DisplayExplain can stop the previous timer before it clears text that is newer.
    /// </summary>
    private Coroutine displayExplainCoroutine;

    /// <summary>
    /// Static and only ever incremented, so question mark names stay unique across all displays.
    /// </summary>
    private static int instanceCount;

    /// <summary>
    /// Set by the first instance to run Awake. The other singletons are reached the same way.
    /// </summary>
    public static PartieLive Instance { get; private set; }

    /// <summary>
    /// Any later copy destroys its whole GameObject and not only this component, so this script
    /// should sit on its own object.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this; 
        }
        else
        {
            Destroy(gameObject); // Détruire les instances supplémentaires
        }
    }
    
    
    public void TotPointsScale()
    {
        // Fires a single trigger, "On_Off". Whether it shows or hides depends on the animator's
        // current state.
        totPointsScale.SetTrigger("On_Off");
    }
    
    /// <summary>
    /// numjoueur is a player number and indexes both animator arrays directly. The victory sequence
    /// uses 65 to draw the winner above the others.
    /// </summary>
    public void ChangeLayer(int layer, int numjoueur)
    {
        var spriteRenderer = playeranimator[numjoueur].GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
            spriteRenderer.sortingOrder = layer;
        
        var spriteRendererOutline = playeranimatoroutline[numjoueur].GetComponent<SpriteRenderer>();
        if (spriteRendererOutline != null)
            spriteRendererOutline.sortingOrder = layer;
        
    }
    
    public void RetourMenuAnimation(bool inout)
    {
        // true fires "In" and false fires "Out" on the same animator.
        if (inout)
        {
            retourMenu.SetTrigger("In");
        }
        else
        {
            retourMenu.SetTrigger("Out");            
        }
    }
    
    
    /// <summary>
    /// Binds each logical position to its scene anchor by name. It scans every child for every
    /// position, so the cost is positions × children.
    /// </summary>
    public void RechercherCoordonnees(List<GestionPositions.Position> positions)
    {

        foreach (var pos in positions)
        {
            foreach (Transform child in parentPositions)
            {
                // For example, Cercle 3 and CaseIndex 7 look for "Pos_43". The first match wins.
                if (child.name == $"Pos_{pos.Cercle * 12 + pos.CaseIndex}")
                {
                    pos.Coordonnees = child.gameObject;
                    break;
                }
            }

            // A position without an anchor keeps a null Coordonnees. BougePerso and
            // PositionneChakra later read Coordonnees.transform.
            if (pos.Coordonnees == null)
            {
                Debug.LogError($"Le GameObject pour la position {(pos.Cercle * 12 + pos.CaseIndex)} est introuvable !");
            }
        }
    }
    /// <summary>
    /// indicejoueur is a seat index mapped through G_Player to the player number that owns the
    /// outline sprites.
    /// </summary>
    public void ContourWhitePerso(int indicejoueur)
    {
        var spriteRenderer = playeranimatoroutline[GameManager.Instance.G_Player[indicejoueur]].gameObject.GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
            spriteRenderer.color = Color.white;
        
        head_outline[GameManager.Instance.G_Player[indicejoueur]].color = Color.white;
    }
    
    /// <summary>
    /// Same lookup as ContourWhitePerso but it paints black, and head_outline is recoloured as
    /// well.
    /// </summary>
    public void ContourBlackPerso(int indicejoueur)
    {
        var spriteRenderer = playeranimatoroutline[GameManager.Instance.G_Player[indicejoueur]].gameObject.GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
            spriteRenderer.color = Color.black;
        
        head_outline[GameManager.Instance.G_Player[indicejoueur]].color = Color.black;
    }
    
    /// <summary>
    /// Clears every per-turn choice: double-play counter, choice panel, set-aside cards, question
    /// marks and the PartieChakraKarma prompts. fin == 0 also refills the hand, and Test_Victory
    /// passes 1 to skip the refill.
    /// </summary>
    public void FindeTourJoueur(int fin)
    {
        GameManager.Instance.G_DoubleKarma = 0;
        Efface_Panel_Choix();
        // With an empty name and choix 0, this mostly returns set-aside cards from trash_main to
        // the hand.
        Efface_Tmp_CarteMain("", 0);
        Efface_QuestionMark();
        PartieChakraKarma.Instance.Efface_Kun_Choix_IA();
        PartieChakraKarma.Instance.Prepa_Double_Karma(false);
        PartieChakraKarma.Instance.Preparation_Karma_Vol(3);
        PartieChakraKarma.Instance.Prepa_Preparation_Karma(false, 0);
        if(fin == 0)
        {
            PartieChakraKarma.Instance.Prepa_Double_Chakra(false);
            Efface_Panel_Defausse();
            // The hand size is saved before refilling so that only new cards get prefabs. With 3
            // cards kept and a refill to 5, Main[3] and Main[4] are instantiated.
            int restemain = GestionCartes.Instance.joueurs[GameManager.Instance.G_ChoixPlayerTour].Main.Count;
            GestionCartes.Instance.CompleterMainJoueur(GameManager.Instance.G_ChoixPlayerTour);
            AfficherMainDuJoueur(restemain, false);
            // Marks the local player's action for this turn as done in the shared GameManager
            // state.
            GameManager.Instance.G_ActionEffectuee = true;
        }

    }
    
    /// <summary>
    /// A check that only logs a warning for any card in the data hand with no GameObject in
    /// panel_main. It changes nothing.
    /// </summary>
    private void TestMain()
    {
        foreach (var carte in GestionCartes.Instance.joueurs[GameManager.Instance.G_ChoixPlayerTour].Main)
        {
            bool trouve = false;
            foreach (Transform child in panel_main)
            {
                // Match by substring, so a card counts as present if some object's name contains
                // its Nom.
                if (child.gameObject.name.Contains(carte.Nom)) 
                {
                    trouve = true;
                    break;
                }
            }

            if (!trouve)
            {
                Debug.LogWarning($"!!! CATASTROPHE : Carte manquante -> {carte.Nom}");
            }
        }
    }
    
    public void AfficherMainAdv()
    {
        // Destroy is deferred to the end of the frame, so old children and new ones exist together
        // until then.
        foreach (Transform main in panel_ADV) Destroy(main.gameObject);
        
        GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[GameManager.Instance.G_JoueurActif];
        
        for (int i = 0; i < joueur.Main.Count; i++)
        {
            Instantiate(joueur.Main[i].Prefab, panel_ADV);
        }
    }
    
    /// <summary>
    /// Callers start this without yielding, so they go on at once. The one-second wait at the end
    /// only delays the end of this coroutine.
    /// </summary>
    private IEnumerator PlayAnimationAndWait(int njoueur, string animationName)
    {
        if(animationName != "victoryPlayer")
        {
            var animator = playeranimator[njoueur];
            var animatoroutline = playeranimatoroutline[njoueur];
            // Body and outline get the same trigger so their animations stay in sync.
            animator.SetTrigger(animationName);
            animatoroutline.SetTrigger(animationName);
        } else if (animationName == "victoryPlayer"){
            var animator = playeranimator[njoueur];
            // For victory it waits until base layer 0 leaves the "winkPlayer" state, then turns
            // off the PlayerAnim component.
            yield return new WaitUntil(() => !animator.GetCurrentAnimatorStateInfo(0).IsName("winkPlayer"));
            playeranimator[njoueur].gameObject.GetComponent<PlayerAnim>().Activate(false);
        }
        yield return new WaitForSeconds(1.0f);
    }

    /// <summary>
    /// numjoueur is a player number. The chakra collected is always positionOnChakra[0], so
    /// ChoixRecupereChakra writes its pick into slot 0 before calling this.
    /// </summary>
    public void RecupereChakra(int numjoueur)
    {
        Vector3 posberceau;
        int indicejoueur = -1;
        StartCoroutine(PlayAnimationAndWait(numjoueur, "chakraPlayer"));

        // Reverse lookup from player number to seat index. It stays -1 if no seat holds that
        // player.
        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
        {
            if (GameManager.Instance.G_Player[i] == numjoueur)
            {
                indicejoueur = i;
            }
        }
        
        Efface_QuestionMark();
        GestionMusicsSounds.Instance.PlaySound(20);
        
        // The arc target is z = -6.3 for the local player and +6.3 for any other, so the piece
        // flies toward that side.
        if(numjoueur == GameManager.Instance.G_ChoixPlayer)
        {
            posberceau = new Vector3(0.0f, 0f, -6.3f);
        }else
        {
            posberceau = new Vector3(0.0f, 0f, 6.3f);
        }
        
        // Finds the piece by the name PositionneChakra or RestitueChakra gave it, the encoded
        // position as a string.
        var activettableau = parentchakra.Find(GameManager.Instance.positionOnChakra[0].ToString()).GetComponent<Chakra_Parabole>();

        if (activettableau != null)
        {
            activettableau.Activate(posberceau);
        }
        
        // The case is cleared at once, decoding 29 back to ring 2 and case 5 with / 12 and % 12,
        // while the hand data update waits for the delay.
        GestionPositions.Instance.ChangeEtat(GameManager.Instance.positionOnChakra[0] / 12,GameManager.Instance.positionOnChakra[0] % 12, 0);
        
        // The position is passed by value, so later changes to positionOnChakra cannot change
        // which chakra is credited.
        StartCoroutine(Delay_RecupereChakra(numjoueur, indicejoueur, GameManager.Instance.positionOnChakra[0]));
        
    }
    
    
    
    /// <summary>
    /// Runs one second after RecupereChakra so the data and counter update matches the end of the
    /// flight animation.
    /// </summary>
    private IEnumerator Delay_RecupereChakra(int numjoueur, int indicejoueur, int poschakra)
    {

        yield return new WaitForSeconds(1.0f);
        
        GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[indicejoueur];
        
        Debug.Log("RECUPERE Chakra : " + poschakra.ToString());
        // The ring number is the chakra type, so a piece from ring 3 is taken as type 3.
        GestionCartes.ChakraFixe chakra = joueur.RecupererChakra(poschakra / 12, 0);

        // If no chakra object came back, the index is -1 and only a log line follows. The counters
        // are refreshed anyway.
        int chakraIndex = chakra != null ? chakra.Indice : -1; // -1 signifie qu'aucun chakra n'a été récupéré

        if (chakraIndex != -1)
        {
            Debug.Log($"Chakra récupéré avec succès : indice {chakraIndex}");
        }
        else
        {
            Debug.Log("Impossible de récupérer un chakra de ce type.");
        }
        
        int res = joueur.ObtenirNombreDeChakrasParType(poschakra / 12);
        
        // The local player's counter takes an int, while an opponent's counter takes the count as
        // a string.
        if(numjoueur == GameManager.Instance.G_ChoixPlayer)
        {
            PartieChakraKarma.Instance.UpdateKunJoueurText(poschakra / 12, res, 0);
        }else{
            PartieChakraKarma.Instance.UpdateKunText(numjoueur, poschakra / 12, res.ToString());
        }
        
        if(GameManager.Instance.G_Secret == true && numjoueur == GameManager.Instance.G_ChoixPlayer)
        {
            System.Random random = new System.Random();
            
            // Next(0, 3) returns 0, 1 or 2, so the extra button shows on about one pickup in
            // three. This applies only to the local player.
            int ran = random.Next(0, 3);
            if(ran == 1)
            {
                PartieSecret.Instance.DisplayBouton_SecretAdv(true);
            }
            
        }else if(GameManager.Instance.G_Extrem == true && numjoueur == GameManager.Instance.G_ChoixPlayer)
        {
            System.Random random = new System.Random();
            
            int ran = random.Next(0, 3);
            if(ran == 1)
            {
                PartieSecret.Instance.DisplayBouton_ExtremAdv(true);
            }
        }
        
        Test_Victory(numjoueur, indicejoueur);

    }

    /// <summary>
    /// Called after every discard and every chakra pickup. indicejoueur is a seat index and
    /// numjoueur is the matching player number.
    /// </summary>
    public void Test_Victory(int numjoueur, int indicejoueur)
    {
        // Outside Secret and Extrem modes the gauge comes from the seat's chakras per type. Those
        // two modes replace it with their own test.
        int gauge = GestionCartes.Instance.joueurs[indicejoueur].UnChakraParType();
        int XPplus = 1;
        
        if(GameManager.Instance.G_Secret)
        {
            gauge = PartieSecret.Instance.Test_Victory_Secret(indicejoueur);
        }else if(GameManager.Instance.G_Extrem)
        {
            PartieSecret.Instance.DisplayExtremTotal();
            gauge = PartieSecret.Instance.Test_Victory_Extrem(indicejoueur);
        }
        
        // A gauge of exactly 5 wins. G_Victory keeps the sequence from running twice, since both a
        // discard and a pickup can reach this test in one move.
        if(gauge == 5 && GameManager.Instance.G_Victory == false)
        {
            StartCoroutine(GestionMusicsSounds.Instance.PlayMusicVictory());
            // When the seat whose turn it is is the local seat, the turn is closed without a
            // refill and the local name text is reset to face one way.
            if(GameManager.Instance.G_JoueurActif == GameManager.Instance.G_ChoixPlayerTour)
            {
                FindeTourJoueur(1);
                PartieChakraKarma.Instance.Efface_Kun_Choix_IA();
                Tourne_Pseudo(Vector3.one);
            }else
            {
                Cache_Pseudo(GameManager.Instance.G_ChoixPlayer);
            }
            
            ContourWhitePerso(indicejoueur);
            // Moves the winner's figure to a fixed front spot at 1.7 scale, and ChangeLayer below
            // draws it above the board.
            player[numjoueur].transform.position = new Vector3(0f, 2.5f, -5f);
            player[numjoueur].transform.localScale = new Vector3(1.7f, 1.7f, 1.7f);
            
            ChangeLayer(65, numjoueur);
            GameManager.Instance.G_Winner = numjoueur;
            
            if(GameManager.Instance.G_Sensei <0)
            {
                PartieChakraKarma.Instance.Cache_Sensei(false, 1);
            }
            
            GameManager.Instance.G_Victory = true;
            StartCoroutine(PlayAnimationAndWait(numjoueur, "victoryPlayer"));
            // The victory effect and the animation run as coroutines alongside the text and the XP
            // request.
            StartCoroutine(PartieChakraKarma.Instance.ActiveVfx(9, 2));
            
            // XP depends on whether the active seat is the local seat. A non-local active seat
            // always gives 1.
            if(GameManager.Instance.G_Secret && GameManager.Instance.G_JoueurActif != GameManager.Instance.G_ChoixPlayerTour)
            {
                PartieSecret.Instance.DisplaySecret(GameManager.Instance.G_JoueurActif);
                XPplus = 1;
            }
            else if(GameManager.Instance.G_Secret && GameManager.Instance.G_JoueurActif == GameManager.Instance.G_ChoixPlayerTour)
            {
                PartieSecret.Instance.DisplaySecretJoueur();
                // Secret mode, local seat: 10 + (players - 1) * 2, so 4 players give 16.
                XPplus = 10 + ((GameManager.Instance.G_NbPlayer - 1) * 2);
            }else if(GameManager.Instance.G_Extrem && GameManager.Instance.G_JoueurActif != GameManager.Instance.G_ChoixPlayerTour)
            {
                PartieSecret.Instance.DisplayExtrem(GameManager.Instance.G_JoueurActif);
                XPplus = 1;
            }else if(GameManager.Instance.G_Extrem && GameManager.Instance.G_JoueurActif == GameManager.Instance.G_ChoixPlayerTour)
            {
                PartieSecret.Instance.DisplayExtremJoueur();
                // Extrem mode, local seat: 20 + (players - 1) * 2, so 4 players give 26.
                XPplus = 20 + ((GameManager.Instance.G_NbPlayer - 1) * 2);
            }else if(!GameManager.Instance.G_Extrem && !GameManager.Instance.G_Secret)
            {
                // Normal mode names the winner by element, in French when G_language is 0 and in
                // English otherwise.
                string displayelement = PartieAdversaires.Instance.DisplayleBonElement(numjoueur);
                if(GameManager.Instance.G_language == 0)
                {
                    DisplayExplain("Le joueur " + displayelement + " gagne la partie !");
                }else
                {
                    DisplayExplain("The " + displayelement + " player wins the game!");
                }
                
                if(GameManager.Instance.G_JoueurActif == GameManager.Instance.G_ChoixPlayerTour)
                {
                    // Normal mode, local seat: (players - 1) * 2, so 4 players give 6 and 2
                    // players give 2.
                    XPplus = (GameManager.Instance.G_NbPlayer - 1) * 2;
                }else if(GameManager.Instance.G_JoueurActif != GameManager.Instance.G_ChoixPlayerTour)
                {
                    XPplus = 1;
                }
            }

            // The XP request is sent only when a connection is reported. Otherwise the
            // bad-connection indicator blinks and the XP is not sent from here.
            if(GameManager.Instance.EstConnecteInternet())
            {
                StartCoroutine(GameManager.Instance.RequestXpChange(XPplus));
            }else
            {
                StartCoroutine(GameManager.Instance.ClignoterBadConnexion());
            }
            
        }
    }
    
    /// <summary>
    /// Called by BougePerso when VerifieSiChakra found two adjacent chakras. The local seat chooses
    /// through question marks, and any other seat chooses at once.
    /// </summary>
    public void ChoixRecupereChakra()
    {
        if(GameManager.Instance.G_JoueurActif == GameManager.Instance.G_ChoixPlayerTour)
        {
            for(int i = 0; i < GameManager.Instance.positionOnChakra.Count; i ++)
            {
                Vector3 pos2 = GestionPositions.Instance.ObtenirCoordonnees(GameManager.Instance.positionOnChakra[i] / 12, GameManager.Instance.positionOnChakra[i] % 12);
                // Each marker is placed 0.7 units above the case, shrunk to 70% and tinted
                // newColor so it stands apart from movement markers.
                pos2.y = pos2.y + 0.7f;
                GameObject questionInstance = Instantiate(questionMark, pos2, Quaternion.identity, ref_questionMark);
                
                // TRAITEMENT POUR QUESTION MARK BORDEAUX
                questionInstance.transform.localScale = questionInstance.transform.localScale * 0.7f;
                Transform qmarkTransform = questionInstance.transform.Find("Question_Mark_Sprite");
                
                if (qmarkTransform != null)
                {
                    SpriteRenderer spriteRenderer = qmarkTransform.GetComponent<SpriteRenderer>();
                    if (spriteRenderer != null)
                    {
                        spriteRenderer.color = newColor;
                    }
                }
                
                // The marker carries its ring and case in a new QuestionMarkData, and Activate(1)
                // puts it in chakra-pick mode.
                QuestionMarkData data = ScriptableObject.CreateInstance<QuestionMarkData>();
                data.Tmpcercle = GameManager.Instance.positionOnChakra[i] / 12;
                data.Tmpcaseindex = GameManager.Instance.positionOnChakra[i] % 12;
                
                var activettableau = questionInstance.GetComponent<QuestionMarkCliquee>();
                activettableau.questionMarkData = data;
                activettableau.Activate(1);
            }
        }else
        {
            GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[GameManager.Instance.G_JoueurActif];
            
            // The type of each candidate is its ring, positionOnChakra[i] / 12.
            int chakra1 = joueur.ObtenirNombreDeChakrasParType(GameManager.Instance.positionOnChakra[0] / 12);
            int chakra2 = joueur.ObtenirNombreDeChakrasParType(GameManager.Instance.positionOnChakra[1] / 12);
            
            if(GameManager.Instance.G_Secret == false)
            {
                // Normal mode takes the type the seat owns fewer of. Owning 2 of the first type
                // and 1 of the second copies slot 1 into slot 0. A tie is a coin flip from Next(0,
                // 2).
                if(chakra1 > chakra2)
                {
                    GameManager.Instance.positionOnChakra[0] = GameManager.Instance.positionOnChakra[1];
                }else if (chakra1 == chakra2 && new System.Random().Next(0,2) == 1)
                {
                    GameManager.Instance.positionOnChakra[0] = GameManager.Instance.positionOnChakra[1];
                }
            }else if(GameManager.Instance.G_Secret == true)
            {
                int chakra10 = PartieAdversaires.Instance.TestobjectifElement(GameManager.Instance.positionOnChakra[0] / 12);
                int chakra20 = PartieAdversaires.Instance.TestobjectifElement(GameManager.Instance.positionOnChakra[1] / 12);
                
                // Secret mode compares each count with its target from TestobjectifElement. The
                // second is taken if it is still below its target and the first is not. If both
                // are below, it is a coin flip. Otherwise the first is kept.
                if(chakra2 < chakra20 && chakra1 >= chakra10)
                {
                    GameManager.Instance.positionOnChakra[0] = GameManager.Instance.positionOnChakra[1];
                }else if (chakra1 < chakra10 && chakra2 < chakra20 && new System.Random().Next(0,2) == 1)
                {
                    GameManager.Instance.positionOnChakra[0] = GameManager.Instance.positionOnChakra[1];
                }
            }
            
            
            // RecupereChakra needs a player number, so the seat index is mapped through G_Player.
            // It always collects slot 0.
            RecupereChakra(GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif]);
        }
    }

    public void AfficherMainDuJoueur(int restemain, bool volCard)
    {
        StartCoroutine(AfficherMainDuJoueurCoroutine(restemain, volCard));
    }
    
    /// <summary>
    /// StartCoroutine runs this at once up to its first yield, so without volCard the cards exist
    /// and are laid out before AfficherMainDuJoueur returns.
    /// </summary>
    public IEnumerator AfficherMainDuJoueurCoroutine(int restemain, bool volCard)
    {
        GameObject card = null;
        
        GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[GameManager.Instance.G_ChoixPlayerTour];
        
        // Only cards from index restemain on are instantiated. Passing 0 rebuilds the whole hand,
        // on the assumption that the panel was emptied first.
        for(int i = restemain; i < joueur.Main.Count; i ++)
        {
            GestionCartes.Carte c = joueur.Main[i];
            card = Instantiate(c.Prefab, panel_main);
        }
        
        Repositionne_Main(panel_main);

        // volCard pulses the last card created, so it needs at least one new card.
        if(volCard)
        {
            Vector3 scaleCard = card.transform.localScale;
            float duration = 1.5f;           // durée totale de l'effet
            float blinkInterval = 0.15f;    // intervalle entre chaque changement
            float scaleFactor = 0.15f;
            
            float elapsed = 0f;
            bool visible = true;

            while (elapsed < duration)
            {
                visible = !visible;

                // The scale alternates between ×1.15 and ×0.85 every 0.15 s over 1.5 s, about ten
                // steps in all, starting with the larger one.
                float targetScale = visible ? -scaleFactor : scaleFactor;
                
                card.transform.localScale = scaleCard + (scaleCard * targetScale);

                yield return new WaitForSeconds(blinkInterval);

                elapsed += blinkInterval;
            }

            // Restores the scale taken before the pulse, so the card does not stay enlarged or
            // shrunk.
            card.transform.localScale = scaleCard;
        }
    }
    
    /// <summary>
    /// Rebuilds the whole local hand, for example after an opponent took a card from it.
    /// </summary>
    public void EffacerMainDuJoueur(int carteVole)
    {
        
        foreach (Transform main in panel_main)
        {
            Destroy(main.gameObject);
        }
        // Destroy only happens at the end of the frame, so detaching drops childCount to zero now
        // and keeps the rebuild from counting the dead cards.
        panel_main.DetachChildren(); // les cartes détruites ne comptent plus dans la main
        
        // The layout rebuild is marked after the frame ends, once the destroyed objects are really
        // gone.
        StartCoroutine(RepositionnerMainAvecDelai()); // <--- on ajoute un délai
        // This rebuilds synchronously because volCard is false, so the next Repositionne_Main and
        // TestMain see the new cards.
        AfficherMainDuJoueur(0, false);
        Repositionne_Main(panel_main);
        TestMain();
    }
    
    private IEnumerator RepositionnerMainAvecDelai()
    {
        yield return new WaitForEndOfFrame(); // Attendre que Destroy soit complété
        LayoutRebuilder.MarkLayoutForRebuild(panel_main as RectTransform); // Forcer la mise à jour du layout
    }

    /// <summary>
    /// Handles the card named by G_CarteChoixPlayer for the active seat. It removes the card from
    /// the hand, applies its points and any steal, shows it on the discard pile, checks whether the
    /// hand can still play, and runs the victory test.
    /// </summary>
    public void AfficheCarteDefausse(int numjoueur)
    {
        bool testkarma = true;
        string name;
        int indicejoueur = -1;
        bool testChakra = false;
        Debug.Log("Carte JOUE : " + GameManager.Instance.G_CarteChoixPlayer);
        name = "Card_";
        
        indicejoueur = GameManager.Instance.G_JoueurActif;
        GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[indicejoueur];
        // Only the first card whose Nom matches is played. Both breaks leave the loop after that
        // card.
        for(int i = 0; i < joueur.Main.Count; i++)
        {
            GestionCartes.Carte carte = joueur.Main[i];
            if(carte.Nom == GameManager.Instance.G_CarteChoixPlayer)
            {
                GestionCartes.Instance.JouerEtAjouterCarteAuDeck(indicejoueur, i);
                // Values of 11 and above mark the first step of a double play, which does not
                // reduce the turn's points. BougePerso resets the counter to 0 before the second
                // discard, so that card is charged.
                if(GameManager.Instance.G_DoubleKarma < 11)
                {
                    GameManager.Instance.G_PointsparTour -= carte.Points;
                    AffichePointsParTour();
                }
                // A card whose name contains "Main" steals. The local seat is asked to pick a
                // victim, while any other seat picks one at once.
                if(carte.Nom.Contains("Main"))
                {
                    testChakra = true;
                    if(GameManager.Instance.G_JoueurActif == GameManager.Instance.G_ChoixPlayerTour)
                    {
                        StartCoroutine(PartieChakraKarma.Instance.ActiveVfx(8, 0));
                        
                        if(GameManager.Instance.G_language == 0)
                        {
                            DisplayExplain("Sélectionner un advesaire pour lui voler une carte.");
                        }else
                        {
                            DisplayExplain("Select an advesary to steal a card.");
                        }
                        
                        PartieChakraKarma.Instance.VolCarteAdversaire();
                    }else
                    {
                        int indiceChakra = -1;
                        int nbchakra = -1;
                        
                        for(int j = 0; j < GameManager.Instance.G_NbPlayer; j ++)
                        {
                            if(j != GameManager.Instance.G_JoueurActif)
                            {
                                GestionCartes.Joueur joueurverif = GestionCartes.Instance.joueurs[j];
                                int testjoueur = joueurverif.UnChakraParType();
                                // The victim is the other seat with the highest UnChakraParType. A
                                // tie replaces the current pick when Next(0, 10) is even, about
                                // one time in two, so later seats in a tie are favoured.
                                if(testjoueur > nbchakra)
                                {
                                    nbchakra = testjoueur;
                                    indiceChakra = j;
                                }else if(testjoueur == nbchakra && new System.Random().Next(0,10) %2 == 0)
                                {
                                    nbchakra = testjoueur;
                                    indiceChakra = j;
                                }
                            }
                        }
                        // If the victim is the local seat, its hand is redrawn from the data and
                        // the stolen-card effect plays.
                        int newmain = GestionCartes.Instance.VoldeCarte(indiceChakra, GameManager.Instance.G_JoueurActif, -1);
                        if(indiceChakra == GameManager.Instance.G_ChoixPlayerTour)
                        {
                            StartCoroutine(PartieChakraKarma.Instance.ActiveVfx(8, 3));
                            EffacerMainDuJoueur(newmain);
                        }else
                        {
                            StartCoroutine(PartieChakraKarma.Instance.ActiveVfx(8, 0));
                        }
                    }
                    break;
                }
                break;
            }
        }
        
        // The last deck entry is treated as the card just played, and its prefab is added to the
        // discard fan.
        if (GestionCartes.Instance != null && GestionCartes.Instance.deck.Count > 0)
        {
            // Récupérer la dernière carte
            GestionCartes.Carte carte = GestionCartes.Instance.deck[GestionCartes.Instance.deck.Count - 1];
            name += $"{carte.Nom}(Clone)";
            if(indicejoueur == GameManager.Instance.G_ChoixPlayerTour)
            {
                foreach (Transform child0 in trash_main)
                {
                    if (child0.name == name)
                    {
                        // DestroyImmediate takes the set-aside copy out of trash_main at once, so
                        // later childCount checks in BougePerso no longer see it.
                        DestroyImmediate(child0.gameObject);
                        break;
                    }
                }
            }
            
            Instantiate(carte.Prefab, panel_defausse);
            Repositionne_Main(panel_defausse);            
        }
        

        // Vérifier si toutes les cartes du joueur dépassent les points requis
        for(int i = 0; i < joueur.Main.Count; i++)
        {
            // testkarma stays true only if every card left costs more than G_PointsparTour. With 3
            // points left and cards of 4 and 5, it is true. An empty hand also leaves it true.
            if (joueur.Main[i].Points <= GameManager.Instance.G_PointsparTour)
            {
                testkarma = false;
            }
        }

        Debug.Log("Fin de Tour : " + testkarma);

        if (testkarma && indicejoueur == GameManager.Instance.G_ChoixPlayerTour)
        {
            if(GameManager.Instance.G_language == 0)
            {
                DisplayExplain("Toutes vos cartes sont trop fortes pour être jouées.");
            }else
            {
                DisplayExplain("All your cards are too strong to play.");
            }
            // This runs after DisplayExplain has set its own colour synchronously, so the warning
            // colour replaces the player colour.
            cardDisplay.color = newColor;
        }else if (testChakra && indicejoueur == GameManager.Instance.G_ChoixPlayerTour)
        {
            if(GameManager.Instance.G_language == 0)
            {
                DisplayExplain("Sélectionner un advesaire pour lui voler une carte.");
            }else
            {
                DisplayExplain("Select an advesary to steal a card.");
            }
        }
        
        
        
        // The victory test goes through the seat whose turn it is, G_JoueurActif, and not through
        // a lookup of numjoueur.
        Test_Victory(numjoueur, GameManager.Instance.G_JoueurActif);
    }
    
    public void AffichePointsParTour()
    {
        totPointsDisplay.text = GameManager.Instance.G_PointsparTour.ToString();
    }
    
    /// <summary>
    /// Shows the card an opponent picked. choix 0 shows it at prefab size. choix 1 and 2 show the
    /// first and second card of a double play at 45% scale, left at x = -40 and right at x = +40.
    /// </summary>
    public void AfficheCarteChoixAdversaire(int choix)
    {
        if(GameManager.Instance.G_CarteChoixPlayer != null)
        {
            Vector3 panelposition = new Vector3(0,0,0);
            GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[GameManager.Instance.G_JoueurActif];
        
            for(int i = 0; i < joueur.Main.Count; i++)
            {
                GestionCartes.Carte carte = joueur.Main[i];
                
                if(carte.Nom == GameManager.Instance.G_CarteChoixPlayer)
                {
                    // Karma cards play no card sound here.
                    if(!carte.Nom.Contains("Karma"))
                    {
                        GestionMusicsSounds.Instance.PlaySound(21);
                    }
                    
                    // choix 2 keeps the card already shown so the two appear together. Lower
                    // values clear the panel first.
                    if(choix < 2)
                    {
                        Efface_Panel_Choix();
                    }
                    
                    GameObject card = Instantiate(carte.Prefab, panel_choix);
                
                    if(choix == 1)
                    {
                        card.transform.localScale = card.transform.localScale * 0.45f;
                        panelposition.x = -40.0f;
                        panelposition.y = 14.5f;
                        card.transform.localPosition = panelposition;
                        totPointsDoubleKarma.text = "+" + GameManager.Instance.G_DoubleKarma.ToString();
                        
                        
                        
                    }else if(choix == 2)
                    {
                        card.transform.localScale = card.transform.localScale * 0.45f;
                        panelposition.x = 40.0f;
                        panelposition.y = 14.5f;
                        card.transform.localPosition = panelposition;
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Local version of AfficheCarteChoixAdversaire. It also sets the card aside from the hand and,
    /// for choix 0 and 2, starts the move preview.
    /// </summary>
    public void AfficheCarteChoixDuJoueur(int choix)
    {
        if(GameManager.Instance.G_CarteChoixPlayer != null)
        {
            GestionMusicsSounds.Instance.PlaySound(21);
            PartieChakraKarma.Instance.Prepa_Double_Chakra(false);
            
            GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[GameManager.Instance.G_ChoixPlayerTour];
            Vector3 panelposition = new Vector3(0,0,0);
            
            for(int i = 0; i < joueur.Main.Count; i++)
            {
                GestionCartes.Carte carte = joueur.Main[i];
                
                if(carte.Nom == GameManager.Instance.G_CarteChoixPlayer)
                {
                    
                    // As for opponents, choix 2 keeps the first card of the pair on screen.
                    if(choix < 2)
                    {
                        Efface_Panel_Choix();
                        
                    }
                    Efface_QuestionMark();
                    GameObject card = Instantiate(carte.Prefab, panel_choix);
                    PartieChakraKarma.Instance.Preparation_Karma_Vol(2);
                    // choix 0 returns earlier set-aside cards to the hand first. 1 and 2 keep
                    // them, so both halves of a double play stay out of the fan.
                    Efface_Tmp_CarteMain(carte.Nom, choix);
                    
                
                    if(choix == 0)
                    {
                        // A card with a non-zero Valeur moves by that many cases, and negative
                        // values go backwards. A Karma card with value 0 opens its own display
                        // only when no double play is running.
                        if(carte.Valeur != 0)
                        {
                            ChoixBougePerso(carte.Valeur, GameManager.Instance.G_ChoixPlayer);
                        }
                        else if(carte.Nom.Contains("Karma") && GameManager.Instance.G_DoubleKarma == 0)
                        {
                            PartieChakraKarma.Instance.DisplayCartesKarma(carte.Nom);
                        }
                    }else if(choix == 1)
                    {
                        card.transform.localScale = card.transform.localScale * 0.45f;
                        panelposition.x = -40.0f;
                        panelposition.y = 14.5f;
                        card.transform.localPosition = panelposition;
                        // The counter shows the bonus as "+" and the current G_DoubleKarma.
                        totPointsDoubleKarma.text = "+" + GameManager.Instance.G_DoubleKarma.ToString();
                        
                        
                        
                    }else if(choix == 2)
                    {
                        card.transform.localScale = card.transform.localScale * 0.45f;
                        panelposition.x = 40.0f;
                        panelposition.y = 14.5f;
                        card.transform.localPosition = panelposition;
                        // In a double play G_DoubleKarma carries the move plus 10, so 13 moves 3
                        // cases.
                        ChoixBougePerso(GameManager.Instance.G_DoubleKarma - 10, GameManager.Instance.G_ChoixPlayer);
                    }
                    break;
                }
            }
        }else
        {
            // Logged when no card name is set, and then nothing is shown.
            Debug.Log("________________________________________WARNING : " + GameManager.Instance.G_CarteChoixPlayer);
        }
    }

    /// <summary>
    /// Moves the hand card named "Card_" + name + "(Clone)" into trash_main. The (Clone) suffix is
    /// the one Unity adds to instantiated prefabs.
    /// </summary>
    public void Efface_Tmp_CarteMain(string name, int choix)
    {
        string tmp_namecarte = "Card_" + name + "(Clone)";
        // Emptied one child at a time because SetParent takes child 0 out of trash_main. Passing
        // false keeps each card's local transform.
        if(choix == 0)
        {
            while (trash_main.childCount > 0)
            {
                trash_main.GetChild(0).SetParent(panel_main, false);
            }
        }
        // Only the first card with that name is set aside, so duplicates of one card leave the
        // others in the hand.
        foreach (Transform child in panel_main)
        {
            if (child.name == tmp_namecarte)
            {
                child.gameObject.transform.SetParent(trash_main, false);
                tmp_namecarte = "";
                break;
            }
        }

        // The fan is laid out again so the gap left by the removed card closes.
        Repositionne_Main(panel_main);
    }

    /// <summary>
    /// Fans the panel's children. Each child must have a "Card_1" child, whose local y is set.
    /// </summary>
    public void Repositionne_Main(Transform panel)
    {
        int childCount = 0, par = 2;
        Transform parentPanel = panel.transform;
        childCount = parentPanel.childCount;
        
        for (int i = 0; i < childCount; i++)
        {
            Transform card = parentPanel.GetChild(i);
            RectTransform rectTransform = card.GetComponent<RectTransform>();
            // par shifts the fan so small hands stay centred: 2 normally, 1 for two cards and 0
            // for one card in Panel_Main.
            if(panel.name == "Panel_Main" && childCount == 2)
            {
                par = 1;
            }else if(panel.name == "Panel_Main" && childCount == 1)
            {
                par = 0;
            }
            
            // The angle is 5 * (count - i - par) - 1. Five cards give 14, 9, 4, -1 and -6 degrees
            // from first to last.
            rectTransform.localRotation = Quaternion.Euler(0, 0, (5 * (childCount - i - par)) -1);
            
            Transform delcard = card.Find("Card_1");
            
            Vector3 uppanel = delcard.localPosition;
            // The default lift is 15. The rules below lower the ends or raise the middle.
            uppanel.y = 15f;
            
            if(panel.name == "Panel_Defausse")
            {
                // On the discard pile the first card and, when there are at least two, the last
                // card sit at 0.
                if(i+1 == childCount && i != 0)
                {
                    uppanel.y = 0f;
                }
                if(i == 0)
                {
                    uppanel.y = 0f;
                }
                
            }
            
            if(panel.name == "Panel_Main")
            {
                if(i == 0)
                {
                    // The first hand card sits at -20 - 5 * (count - 5): -20 for five cards, -10
                    // for three, 0 for one.
                    uppanel.y = -20-(5 * (childCount - 5));
                }
                if(i == childCount-1 && childCount != 1)
                {
                    uppanel.y = 0f;
                }
                // With exactly five cards the middle one is raised to 25 to round the arc.
                if(i == 2 && childCount == 5)
                {
                    uppanel.y = 25f;   
                }
            }
            delcard.localPosition = uppanel;
        }
    }

    /// <summary>
    /// Shows the figure, places it at pos and faces it by the sign of its x scale for its ring and
    /// case. The y and z scale are kept.
    /// </summary>
    public void PositionneJoueurs(int joueur, int cercle, int inxcase, Vector3 pos)
    {
        if(!player[joueur].activeSelf)
        {
            player[joueur].SetActive(true);
        }
        Vector3 scaleperso = player[joueur].transform.localScale;
        // Each ring flips at different cases. Ring 0 faces +1 on cases 5 to 9, and ring 2 uses the
        // same range with the signs reversed. A ring outside 0 to 4 keeps the current facing.
        switch (cercle)
        {
            case 0:
                if(inxcase > 4 && inxcase < 10)
                {
                    scaleperso.x = 1;
                }else
                {
                    scaleperso.x = -1;
                }
                break;
            case 1:
                if(inxcase > 2 && inxcase < 9)
                {
                    scaleperso.x = 1;
                }else
                {
                    scaleperso.x = -1;
                }
                break;
            case 2:
                if(inxcase > 4 && inxcase < 10)
                {
                    scaleperso.x = -1;
                }else
                {
                    scaleperso.x = 1;
                }
                break;
            case 3:
                if(inxcase > 1 && inxcase < 8)
                {
                    scaleperso.x = 1;
                }else
                {
                    scaleperso.x = -1;
                }
                break;
            case 4:
                if(inxcase > 2 && inxcase < 9)
                {
                    scaleperso.x = -1;
                }else
                {
                    scaleperso.x = 1;
                }
                break;
        }
        
        // Exceptions on two linked cases: (4,4) and (0,9) always face -1, whatever the ring tables
        // say.
        if(cercle == 4 && inxcase == 4)
        {
            scaleperso.x = -1;
        }else if(cercle == 0 && inxcase == 9)
        {
            scaleperso.x = -1;
        }
        
        
        player[joueur].transform.localScale = scaleperso;
        player[joueur].transform.position = pos;
        
        // Only the local player's name text is counter-flipped, so it stays readable when the
        // figure mirrors.
        if(joueur == GameManager.Instance.G_ChoixPlayer)
        {
            Tourne_Pseudo(scaleperso);
        }
    }
    
    /// <summary>
    /// Sets the name's x scale to the opposite of sens.x. A figure at -1 gives text at +1. It
    /// always acts on the local player's text.
    /// </summary>
    public void Tourne_Pseudo(Vector3 sens)
    {
        Vector3 textscale = Pseudo_txt[GameManager.Instance.G_ChoixPlayer].transform.localScale;
        textscale.x = -sens.x;
        Pseudo_txt[GameManager.Instance.G_ChoixPlayer].transform.localScale = textscale;
        
        Vector3 textscaleOutline = Pseudo_Outline_txt[GameManager.Instance.G_ChoixPlayer].transform.localScale;
        textscaleOutline.x = -sens.x;
        Pseudo_Outline_txt[GameManager.Instance.G_ChoixPlayer].transform.localScale = textscaleOutline;
        
    }
    
    /// <summary>
    /// Copies a state to the linked twin of a case. The pairs are (1,4)/(2,9), (2,4)/(3,4),
    /// (3,6)/(4,9) and (4,4)/(0,9). ChoixBougePerso and VerifieSiChakra use the same table and must
    /// change with it.
    /// </summary>
    public void ChangeEtatSurCaseDouble(int Dcercle, int Dcase, int Detat)
    {
        if(Dcercle == 1 && Dcase == 4)
        {
            GestionPositions.Instance.ChangeEtat(2,9, Detat);
        }else if(Dcercle == 2 && Dcase == 9)
        {
            GestionPositions.Instance.ChangeEtat(1,4, Detat);
        }else if(Dcercle == 2 && Dcase == 4)
        {
           GestionPositions.Instance.ChangeEtat(3,4, Detat); 
        }else if(Dcercle == 3 && Dcase == 4)
        {
            GestionPositions.Instance.ChangeEtat(2,4, Detat);
        }else if(Dcercle == 3 && Dcase == 6)
        {
            GestionPositions.Instance.ChangeEtat(4,9, Detat);
        }else if(Dcercle == 4 && Dcase == 9)
        {
            GestionPositions.Instance.ChangeEtat(3,6, Detat);
        }else if(Dcercle == 4 && Dcase == 4)
        {
            GestionPositions.Instance.ChangeEtat(0,9, Detat); 
        }else if(Dcercle == 0 && Dcase == 9)
        {
            GestionPositions.Instance.ChangeEtat(4,4, Detat);  
        }
    }
    
    /// <summary>
    /// Commits a move. It clears the old case, occupies the new one, repositions the figure,
    /// discards the played card or cards, and then collects any chakra that VerifieSiChakra found.
    /// </summary>
    public void BougePerso(int joueur, Vector3 pos, string name2)
    {
        // Case states: 0 means empty, 1 means a chakra, and joueur + 2 means held by that player
        // number, so player 0 writes 2.
        List<GestionPositions.Position> optimPos = GestionPositions.Instance.GetPositions();
        GestionMusicsSounds.Instance.PlaySound(23);
        // Parcours des positions pour remettre à jour celle du joueur actif
        foreach (var oldpos in optimPos)
        {
            // Only the first case held by this player is cleared, along with its twin, because
            // both carry the player's state.
            if (oldpos.Etat == joueur + 2)
            {
                GestionPositions.Instance.ChangeEtat(oldpos.Cercle, oldpos.CaseIndex, 0);
                ChangeEtatSurCaseDouble(oldpos.Cercle, oldpos.CaseIndex, 0);
                if(GameManager.Instance.G_CarteChoixPlayer == "Karma_Meditation" && GameManager.Instance.G_DoubleKarma == 0)
                {
                    PartieChakraKarma.Instance.DisplayMagic(oldpos.Cercle, oldpos.CaseIndex);
                    GestionMusicsSounds.Instance.PlaySound(10);
                }
                break;
            }
        }
        if(joueur == GameManager.Instance.G_ChoixPlayer)
        {
            Efface_QuestionMark();
        }
        
        // Parcours des positions pour récupérer le nouveau CercleIndex et CaseIndex + changer état si il y a un obstacle ou un collier
        foreach (var optpos in optimPos)
        {
            // The target case is found by comparing anchor positions with pos. Unity's Vector3 ==
            // allows only a tiny tolerance, so pos must come from the same anchors.
            if (optpos.Coordonnees.transform.position == pos)
            {
                GestionPositions.Instance.ChangeEtat(optpos.Cercle, optpos.CaseIndex, joueur + 2);
                // VerifieSiChakra runs while the figure is on the new case and fills
                // positionOnChakra, which the end of this method reads.
                VerifieSiChakra(optpos.Cercle, optpos.CaseIndex);
                ChangeEtatSurCaseDouble(optpos.Cercle, optpos.CaseIndex, joueur + 2);
                
                PositionneJoueurs(joueur, optpos.Cercle, optpos.CaseIndex, pos);
                if(GameManager.Instance.G_CarteChoixPlayer == "Karma_Meditation" && GameManager.Instance.G_DoubleKarma == 0)
                {
                    PartieChakraKarma.Instance.DisplayMagic(optpos.Cercle, optpos.CaseIndex);
                }
                break;
            }
        }
        
        
        
        // A double play resets its own prompt. Otherwise the choice panel is cleared only here, so
        // the played card stays visible until the move is committed.
        if(GameManager.Instance.G_DoubleKarma > 10)
        {
            PartieChakraKarma.Instance.Prepa_Double_Karma(false);
        }else
        {
            Efface_Panel_Choix(); //Seulement ici, pour pouvoir afficher la carte jouée sur le panel choix.
        }
        
        AfficheCarteDefausse(joueur);
        
        if(trash_main.transform.childCount > 0 && GameManager.Instance.G_DoubleKarma > 10 && joueur == GameManager.Instance.G_ChoixPlayer)
        {
            // The local second card is taken from the first set-aside object. "Card_X(Clone)"
            // becomes "X" and is stored as the chosen card.
            string childName = trash_main.transform.GetChild(0).name.Replace("(Clone)", "").Trim();
            GameManager.Instance.G_CarteChoixPlayer = childName.Replace("Card_", "").Trim();

            // Mise à jour du nom de la carte
            Debug.Log("Nom de la carte : " + GameManager.Instance.G_CarteChoixPlayer);
            
            // Resetting to 0 before the second discard means that card is charged points, unlike
            // the first.
            GameManager.Instance.G_DoubleKarma = 0;
            AfficheCarteDefausse(joueur);
        }else if(GameManager.Instance.G_DoubleKarma > 10 && joueur != GameManager.Instance.G_ChoixPlayer)
        {
            // An opponent's second card comes from name2, since its cards are not set aside in
            // trash_main.
            GameManager.Instance.G_CarteChoixPlayer = name2;
            
            // Mise à jour du nom de la carte
            GameManager.Instance.G_DoubleKarma = 0;
            AfficheCarteDefausse(joueur);
        }
        
        
        // Test si le joueur actif récupère un chakra
        if(GameManager.Instance.positionOnChakra.Count == 1)
        {
            // One adjacent chakra is collected at once. Two go through ChoixRecupereChakra, which
            // picks or asks the player to pick.
            RecupereChakra(joueur);
        }else if(GameManager.Instance.positionOnChakra.Count == 2)
        {
            ChoixRecupereChakra();
        }
        
        
        
    }
    
    public void Efface_Panel_Defausse()
    {
        // Destroy is deferred, so these panels still report their children until the frame ends.
        // Callers that count children at once should not rely on these methods.
        foreach (Transform child in panel_defausse){
            if (child != null)
            {
                Destroy(child.gameObject);
            }
        }
    }
    
    public void Efface_Panel_Choix()
    {
        foreach (Transform child in panel_choix){
            if (child != null)
            {
                Destroy(child.gameObject);
            }
        }
    }

    public void Efface_QuestionMark()
    {
        foreach (Transform child in ref_questionMark){
            if (child != null)
            {
                Destroy(child.gameObject);
            }
        }
    }
    
    /// <summary>
    /// Lists every case reachable by moving nbCase empty cases, forward if positive and backward if
    /// negative, branching at linked cases. It then shows question marks for the local player or
    /// queues encoded targets on an opponent's last card.
    /// </summary>
    public void ChoixBougePerso(int nbCase, int joueur)
    {
        
        //Position temporaire permettant de lister toutes les positions disponibles
        int[] postempcercle = { -1, -1, -1, -1, -1, -1, -1 };
        int[] postempcaseindex = { -1, -1, -1, -1, -1, -1, -1 };
        // Slot j is a branch, with its ring, its current case and postemp[j], the signed count of
        // empty cases walked so far. There are at most seven branches.
        int[] postemp = { 0, 0, 0, 0, 0, 0, 0 };
        
        int etat = 0;
        List<GestionPositions.Position> positions = GestionPositions.Instance.GetPositions();
        // Fill all values with -1
        Array.Fill(postempcercle, -1);
        Array.Fill(postempcaseindex, -1);
        Array.Fill(postemp, 0);
        
        int nbpostmax = 0;
        
        foreach (var pos in positions)
        {
            // Slot 0 starts on the player's case. If that case is linked, slot 1 starts on its
            // twin, so the walk may leave from either ring.
            if (pos.Etat == joueur + 2)
            {
                postempcercle[0] = pos.Cercle;
                postempcaseindex[0] = pos.CaseIndex;
                
                if(pos.Cercle == 1 && pos.CaseIndex == 4)
                {
                    postempcercle[1] = 2;
                    postempcaseindex[1] = 9;
                }else if(pos.Cercle == 2 && pos.CaseIndex == 9)
                {
                    postempcercle[1] = 1;
                    postempcaseindex[1] = 4;
                }else if(pos.Cercle == 2 && pos.CaseIndex == 4)
                {
                    postempcercle[1] = 3;
                    postempcaseindex[1] = 4;
                }else if(pos.Cercle == 3 && pos.CaseIndex == 4)
                {
                    postempcercle[1] = 2;
                    postempcaseindex[1] = 4;
                }else if(pos.Cercle == 3 && pos.CaseIndex == 6)
                {
                    postempcercle[1] = 4;
                    postempcaseindex[1] = 9;
                }else if(pos.Cercle == 4 && pos.CaseIndex == 9)
                {
                    postempcercle[1] = 3;
                    postempcaseindex[1] = 6;
                }else if(pos.Cercle == 4 && pos.CaseIndex == 4)
                {
                    postempcercle[1] = 0;
                    postempcaseindex[1] = 9;
                }else if(pos.Cercle == 0 && pos.CaseIndex == 9)
                {
                    postempcercle[1] = 4;
                    postempcaseindex[1] = 4;
                }else if(pos.Cercle == 0 && pos.CaseIndex == 4 && GameManager.Instance.G_Sensei > -1)
                {
                    // The (0,4)/(1,9) link exists only while G_Sensei is not negative, and
                    // ChangeEtatSurCaseDouble does not copy states across it.
                    postempcercle[1] = 1;
                    postempcaseindex[1] = 9;
                }else if(pos.Cercle == 1 && pos.CaseIndex == 9 && GameManager.Instance.G_Sensei > -1)
                {
                    postempcercle[1] = 0;
                    postempcaseindex[1] = 4;
                }
                // nbpostmax is the highest slot in use, 1 when a twin start exists and 0
                // otherwise.
                if(postempcercle[1] > -1)
                {
                    nbpostmax = 1;
                    break;
                }
                break;
            }
        }
        // The bound is read again on each pass, so branches spawned while walking earlier slots
        // are walked too.
        for(int j = 0; j < nbpostmax + 1; j ++)
        {
            if(postemp[j] != nbCase && GameManager.Instance.G_Sensei > -1)
            {
                
                // A branch standing on (0,4) or (1,9) counts that case as one step when it is
                // empty. Crossing this link therefore costs a step, unlike the other links, whose
                // twin shares the occupant's state.
                if((postempcaseindex[j] == 4 && postempcercle[j] == 0) || (postempcaseindex[j] == 9 && postempcercle[j] == 1))
                {
                        etat = GestionPositions.Instance.ObtenirEtat(postempcercle[j] , postempcaseindex[j]);
                        if(nbCase > 0 && etat == 0)
                        {
                            postemp[j] += 1;
                        }else if(nbCase <0 && etat == 0)
                        {
                            postemp[j] -=1;
                        }
                    
                }
            }
            // A branch already at nbCase, for example when nbCase is 0, does not walk and ends on
            // its start case.
            if(postempcaseindex[j] > -1 && postemp[j] != nbCase)
            {
                do
                {
                    // Cases wrap within a ring: forward 11 goes to 0 and backward 0 goes to 11.
                    if(nbCase > 0)
                    {
                        postempcaseindex[j]++;
                        if(postempcaseindex[j] > 11)
                        {
                            postempcaseindex[j] = 0;
                        }
                    }else if(nbCase <0)
                    {
                        postempcaseindex[j]--;
                        if(postempcaseindex[j] < 0)
                        {
                            postempcaseindex[j] = 11;
                        }
                    }
                    etat = GestionPositions.Instance.ObtenirEtat(postempcercle[j] , postempcaseindex[j]);
                    // Only empty cases count toward nbCase. Cases holding a chakra or a player are
                    // passed over without counting.
                    if(nbCase > 0 && etat == 0)
                    {
                        postemp[j] += 1;
                    }else if(nbCase <0 && etat == 0)
                    {
                        postemp[j] -=1;
                    }
                    // gestion de fin de boucle
                    if(postempcercle[j] != 3 && postemp[j] != nbCase)
                    {
                        // Outside ring 3, passing case 4 before the walk ends spawns a branch on
                        // the next ring (4 wraps to 0), and passing case 9 spawns one on the
                        // previous ring. The new branch copies the steps taken so far.
                        if(postempcaseindex[j] == 4)
                        {
                            // Ring 0 at case 4 links outward only through the Sensei link, which
                            // needs G_Sensei to be at least 0.
                            if(postempcercle[j] != 0 || GameManager.Instance.G_Sensei > -1)
                            {
                                nbpostmax ++;
                                
                                postempcercle[nbpostmax] = postempcercle[j] + 1;
                                if(postempcercle[nbpostmax] > 4)
                                {
                                    postempcercle[nbpostmax] = 0;
                                }
                                // Landing cases going outward: rings 0, 1 and 2 enter at case 9,
                                // and ring 3 at case 4.
                                switch (postempcercle[nbpostmax])
                                {
                                    case 0:
                                        postempcaseindex[nbpostmax] = 9;
                                    break;
                                    case 1:
                                        postempcaseindex[nbpostmax] = 9;
                                        break;
                                    case 2:
                                        postempcaseindex[nbpostmax] = 9;
                                        break;
                                    case 3:
                                        postempcaseindex[nbpostmax] = 4;
                                        break;
                                }
                            
                            
                            
                            postemp[nbpostmax] = postemp[nbpostmax] + postemp[j];
                            }
                        }else if(postempcaseindex[j] == 9)
                        {
                            // Ring 1 at case 9 links inward only through the Sensei link.
                            if(postempcercle[j] != 1 || GameManager.Instance.G_Sensei > -1)
                            {
                                nbpostmax ++;
                                
                                postempcercle[nbpostmax] = postempcercle[j] - 1;
                                if(postempcercle[nbpostmax] < 0)
                                {
                                    postempcercle[nbpostmax] = 4;
                                }
                                // Landing cases going inward: rings 0, 1 and 4 enter at case 4,
                                // and ring 3 at case 6.
                                switch (postempcercle[nbpostmax])
                                {
                                    case 0:
                                        postempcaseindex[nbpostmax] = 4;
                                        break;
                                    case 1:
                                        postempcaseindex[nbpostmax] = 4;
                                        break;
                                    case 3:
                                        postempcaseindex[nbpostmax] = 6;
                                        break;
                                    case 4:
                                        postempcaseindex[nbpostmax] = 4;
                                        break;
                                }
                            
                            
                            
                            
                            postemp[nbpostmax] = postemp[nbpostmax] + postemp[j];
                            }
                        }
                    }
                    // Ring 3 links at cases 4 and 6 instead of 4 and 9, going to (2,4) and (4,9).
                    if(postempcercle[j] == 3 && postemp[j] != nbCase)
                    {
                        if(postempcaseindex[j] == 4)
                        {
                            nbpostmax ++;
                            
                            postempcercle[nbpostmax] = 2;
                        
                        
                        
                            postempcaseindex[nbpostmax] = 4;
                            // Example: from (1,3) with nbCase 3, stepping onto (1,4) makes 1 and
                            // spawns (2,9) with 1. Slot 0 ends at (1,6), and the new slot walks
                            // (2,10) and (2,11).
                            postemp[nbpostmax] = postemp[j];
                            
                        }else if(postempcaseindex[j] == 6)
                        {
                            nbpostmax ++;
                            
                            postempcercle[nbpostmax] = 4;
                        
                        
                        
                            postempcaseindex[nbpostmax] = 9;
                            postemp[nbpostmax] = postemp[j];
                            
                        }
                        
                    }
                    
                    
                
                }while (postemp[j] != nbCase);
                
            }
        }
        
        if(joueur == GameManager.Instance.G_ChoixPlayer)
        {
            Efface_QuestionMark();
        }
        // An opponent's targets are stored on its last card through AjouterPositions instead of
        // being shown.
        PartieAdversaires.Carte_Adv cartetempadv = PartieAdversaires.Instance.ObtenirDerniereCarte();
        
        for(int i = 0; i < nbpostmax + 1; i ++)
        {
            // VerifieSiChakra rewrites positionOnChakra for each end case, so the checks just
            // after it describe that case only.
            VerifieSiChakra(postempcercle[i] , postempcaseindex[i]);
            if(joueur == GameManager.Instance.G_ChoixPlayer)
            {
                Display_QuestionMark(postempcercle[i],postempcaseindex[i]);
            }else if(joueur != GameManager.Instance.G_ChoixPlayer)
            {
                if(GameManager.Instance.positionOnChakra.Count > 0)
                {
                    // 100 is added when a chakra lies next to the target. Ring 2, case 3 becomes
                    // 27 + 100 = 127.
                    cartetempadv.AjouterPositions(postempcercle[i] * 12 +  postempcaseindex[i]+ 100);
                }else
                {
                    cartetempadv.AjouterPositions(postempcercle[i] * 12 +  postempcaseindex[i]);
                }
                
            }
        }
        
        if(GameManager.Instance.positionOnChakra.Count == 0)
        {
            GameManager.Instance.positionOnChakra.Clear();
        }
    
    }

    /// <summary>
    /// Creates one clickable marker for a move target under ref_questionMark, carrying its ring and
    /// case in a new QuestionMarkData.
    /// </summary>
    public void Display_QuestionMark(int cercle, int caseindex)
    {
        int testvol = 0;
        QuestionMarkData data = ScriptableObject.CreateInstance<QuestionMarkData>();
        data.Tmpcercle = cercle;
        data.Tmpcaseindex = caseindex;
        Vector3 pos = GestionPositions.Instance.ObtenirCoordonnees(cercle, caseindex);
        GameObject questionInstance = Instantiate(questionMark, pos, Quaternion.identity , ref_questionMark);
        
        // The static counter gives every marker a distinct name, even across repeated displays.
        questionInstance.name = "Question_Mark_" + instanceCount;
        instanceCount++;
        var activettableau = questionInstance.GetComponent<QuestionMarkCliquee>();
        activettableau.questionMarkData = data;
        // Some cards give the marker a special mode through Activate: 2 for Karma_Restitution
        // outside a double play, and 3 or 4 for the two Double_Chakra cards. Other markers are not
        // activated here.
        if(GameManager.Instance.G_CarteChoixPlayer == "Karma_Restitution" && GameManager.Instance.G_DoubleKarma == 0)
        {
            testvol = 2;
        }else if(GameManager.Instance.G_CarteChoixPlayer == "Double_Chakra0")
        {
            testvol = 3;
        }else if(GameManager.Instance.G_CarteChoixPlayer == "Double_Chakra1")
        {
            testvol = 4;
        }
        
        if(testvol != 0)
        {
            activettableau.Activate(testvol);
        }
        
        // This relies on VerifieSiChakra having just run for this case. Plain markers leading to a
        // chakra are tinted, and special-mode markers keep their colour.
        if(GameManager.Instance.positionOnChakra.Count > 0)
        {
            
            Transform qmarkTransform = questionInstance.transform.Find("Question_Mark_Sprite");
            if (qmarkTransform != null)
            {
                SpriteRenderer spriteRenderer = qmarkTransform.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null && testvol == 0)
                {
                    spriteRenderer.color = newColor;
                }
            }
        }
    }
    
    /// <summary>
    /// Spawns one piece for each case in state 1, using the prefab of its ring and naming it by
    /// encoded position so RecupereChakra can find it.
    /// </summary>
    public void PositionneChakra()
    {
        List<GestionPositions.Position> positions = GestionPositions.Instance.GetPositions();
        foreach (var pos in positions)
        {
            if(pos.Etat == 1)
            {
                GameObject chakraInstance = Instantiate(chakra[pos.Cercle], pos.Coordonnees.transform.position, Quaternion.identity, parentchakra);
                chakraInstance.name = (pos.Cercle * 12 + pos.CaseIndex).ToString();
            }
        }
    }
    
    /// <summary>
    /// Puts a chakra back on a case. It drops from 10 units above over 0.35 s and refreshes the
    /// local seat's counter for that ring's type.
    /// </summary>
    public void RestitueChakra(int numcercle, int numcase)
    {
        float animationDuration = 0.35f;
        Efface_QuestionMark();
        Vector3 endPosition = GestionPositions.Instance.ObtenirCoordonnees(numcercle, numcase);
        Vector3 startPosition = endPosition;
            
        startPosition.y = startPosition.y + 10.0f;
        GameObject chakraInstance = Instantiate(chakra[numcercle], startPosition, Quaternion.identity, parentchakra);
        chakraInstance.name = (numcercle * 12 + numcase).ToString();
        

        StartCoroutine(MoveObject(chakraInstance, startPosition, endPosition, animationDuration));
        
        // The count is read from the local seat, G_ChoixPlayerTour, whatever ring is restored.
        int res = GestionCartes.Instance.joueurs[GameManager.Instance.G_ChoixPlayerTour].ObtenirNombreDeChakrasParType(numcercle);
        PartieChakraKarma.Instance.UpdateKunJoueurText(numcercle, res, 0);
    }
    
    /// <summary>
    /// Moves linearly by elapsed / duration once per frame.
    /// </summary>
    private IEnumerator MoveObject(GameObject obj, Vector3 startPos, Vector3 endPos, float duration)
    {
        float elapsedTime = 0f;
        
        obj.transform.position = startPos;

        while (elapsedTime < duration)
        {
            obj.transform.position = Vector3.Lerp(startPos, endPos, elapsedTime / duration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        
        // The last frame usually stops short of t = 1, so the object is snapped onto the target.
        obj.transform.position = endPos;
    }
    
    /// <summary>
    /// Fills positionOnChakra with the encoded chakras one case ahead of (ncercle, ncaseindex), at
    /// most two of them. Callers read the count right after the call.
    /// </summary>
    public void VerifieSiChakra(int ncercle, int ncaseindex)
    {
        int TempInxCase;
        int keepsensei = -1;
        // The list is cleared on every call, so it always reflects the last case checked.
        GameManager.Instance.positionOnChakra.Clear();
        
        // G_Sensei packs a player number and a ring as player * 5 + ring. 7 bars player 1 from
        // ring 2. -1 gives -1 / 5 = 0 but -1 % 5 = -1, which bars no ring.
        if(GameManager.Instance.G_Sensei / 5 == GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif])
        {
            keepsensei = GameManager.Instance.G_Sensei % 5;
        }
        
        // Only the next case forward is checked, wrapping 11 to 0, whatever the direction of the
        // move.
        TempInxCase = (ncaseindex+1);
            
        if(TempInxCase > 11)   
        {
            TempInxCase = 0;
        }
        // A linked case looks ahead on both of its rings. (1,4) and (2,9) check (2,10) and (1,5),
        // each on its own ring.
        if((ncaseindex == 4 && ncercle == 1) || (ncaseindex == 9 && ncercle == 2))
        {
            if(GestionPositions.Instance.ObtenirEtat(2,10) == 1 && keepsensei != 2)
            {
                GameManager.Instance.positionOnChakra.Add(2*12+10);
            }
            if(GestionPositions.Instance.ObtenirEtat(1,5) == 1 && keepsensei != 1)
            {
                GameManager.Instance.positionOnChakra.Add(1*12+5);
            }      
        }else if((ncaseindex == 4 && ncercle == 2) || (ncaseindex == 4 && ncercle == 3))
        {
            if(GestionPositions.Instance.ObtenirEtat(3,5) == 1 && keepsensei != 3)
            {
                GameManager.Instance.positionOnChakra.Add(3*12+5);
            }
            if(GestionPositions.Instance.ObtenirEtat(2,5) == 1 && keepsensei != 2)
            {
                GameManager.Instance.positionOnChakra.Add(2*12+5);
            }
        }else if((ncaseindex == 6 && ncercle == 3) || (ncaseindex == 9 && ncercle == 4))
        {
            if(GestionPositions.Instance.ObtenirEtat(4,10) == 1 && keepsensei != 4)
            {
                GameManager.Instance.positionOnChakra.Add(4*12+10);
            }
            if(GestionPositions.Instance.ObtenirEtat(3,7) == 1 && keepsensei != 3)
            {
                GameManager.Instance.positionOnChakra.Add(3*12+7);
            }
        }else if((ncaseindex == 4 && ncercle == 4) || (ncaseindex == 9 && ncercle == 0))
        {
            if(GestionPositions.Instance.ObtenirEtat(4,5) == 1 && keepsensei != 4)
            {
                GameManager.Instance.positionOnChakra.Add(4*12+5);
            }
            if(GestionPositions.Instance.ObtenirEtat(0,10) == 1 && keepsensei != 0)
            {
                GameManager.Instance.positionOnChakra.Add(0*12+10);
            }
        }else if(GestionPositions.Instance.ObtenirEtat(ncercle,TempInxCase) == 1 && ncercle != keepsensei)
        {
            // A plain case adds its ring's next case, unless this ring is the barred one.
            GameManager.Instance.positionOnChakra.Add(ncercle*12 + TempInxCase);
        }
    }
    
    
    
    // -------------------------------------- Afficher pseudo & Cacher pseudo ----------------------------------------
    
    public void Affiche_Pseudo(int num)
    {
        // Both the text and its outline copy take the stored name, so they always match.
        Pseudo_txt[num].text = GameManager.Instance.BDD_pseudo;
        Pseudo_Outline_txt[num].text = GameManager.Instance.BDD_pseudo;
    }
    
    public void Cache_Pseudo(int num)
    {
        Pseudo_txt[num].text = "";
        Pseudo_Outline_txt[num].text = "";
    }
    
    
    // -------------------------------------- Displayer Explain Card ----------------------------------------

    public void OnToggleDisplayExplainCard()
    {
        // The explanation flag also controls whether the local name is shown, and turning it off
        // clears any current explanation.
        GameManager.Instance.G_ExplainCard = !GameManager.Instance.G_ExplainCard;

        if(GameManager.Instance.G_ExplainCard)
        {
            Affiche_Pseudo(GameManager.Instance.G_ChoixPlayer);
        }else
        {
            cardDisplay.text = "";
            Cache_Pseudo(GameManager.Instance.G_ChoixPlayer);
        }
        
        
        // The background follows the flag so no empty panel is left on screen.
        ExplainBack.SetActive(GameManager.Instance.G_ExplainCard);
    }

    /// <summary>
    /// The previous timer is stopped so it cannot clear a newer message early. The new one runs for
    /// its full time.
    /// </summary>
    public void DisplayExplain(string explain)
    {
        if (displayExplainCoroutine != null)
        {
            StopCoroutine(displayExplainCoroutine);
        }

        displayExplainCoroutine = StartCoroutine(DisplayExplainAttack(explain));
    }

    public IEnumerator DisplayExplainAttack(string explain)
    {
        // Text stays 8 s, or 50 s once the game is won, so the winner's message lasts.
        float temps = 8.0f; 
        if(GameManager.Instance.G_Victory)
        {
            temps = 50.0f;
        }
        
        // The colour follows the active seat's player number and is set even when the text is not
        // shown. Callers can replace it right after, because this part runs before the first
        // yield.
        switch(GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif])
        {
            case 0:
                cardDisplay.color = new Color(0.0f,0.3f, 0.0f, 1.0f);
                break;
            case 1:
                cardDisplay.color = new Color(0.4f,-0.0f, 0.0f, 1.0f);
                break;
            case 2:
                cardDisplay.color = new Color(0.5f, 0.4f, 0.0f, 1.0f);
                break;
            case 3:
                cardDisplay.color = new Color(0.2f, 0.2f, 0.2f, 1.0f);
                break;
            case 4:
                cardDisplay.color = new Color(0.0f, 0.3f,0.6f, 1.0f);
                break;
        }
        
        // Nothing is shown while explanations are turned off. The text is cleared when the time
        // runs out, unless a newer call stopped this one first.
        if(explain != null && GameManager.Instance.G_ExplainCard)
        {
            cardDisplay.text = explain;
            yield return new WaitForSeconds(temps);
            cardDisplay.text = "";
        }
    }
    
    
    // -------------------------------------- Camera Pivot ----------------------------------------
    public void MoveCamera(float deg)
    {
        // Turns the decor about y. The angle is first brought into the range -180 to 180 so the
        // limits below work on both sides of zero.
        Quaternion rot = decor.transform.rotation;
        Vector3 eulerAngle = rot.eulerAngles;
        
        if(eulerAngle.y > 180.0f)
        {
            eulerAngle.y -= 360.0f;
        }
        
        // Each step turns by deg * -3, so 2.5 gives -7.5 degrees and -2.5 gives +7.5. The bounds
        // check only those two exact values. At y = 17.5, a further -2.5 is refused.
        if(eulerAngle.y < -14.0f && deg == 2.5)
        {
            return;
        }
        
        if(eulerAngle.y > 14.0f && deg == -2.5)
        {
            return;
        }
        
        eulerAngle.y += deg * -3;
        
        rot = Quaternion.Euler(eulerAngle);
        decor.transform.rotation = rot;
    }
    
}
