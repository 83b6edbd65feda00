/*
 * Sets up a game scene and then runs its turn loop. On a fresh game (G_PartieEnCours false), Awake
 * resets positions, and Start resets the shared GameManager state, seats players at random and
 * initialises chakra places and cards; on a resumed game only the board positions are redefined.
 * Start then draws the board from the shared managers' state and launches GameCycle, which runs
 * TakeTurn over and over, advancing G_JoueurActif until G_Victory is set. Each turn waits until
 * other code sets G_ActionEffectuee to true, and TakeTurn clears it afterwards. Display_NbCards
 * toggles a timed overlay of the opponents' hand sizes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Random = System.Random;

public class Initialise_Game : MonoBehaviour
{
    /// <summary>
    /// DisplayKunBack activates exactly one of these two objects, chosen by the player count.
    /// </summary>
    [Header("Bloc IA")]
    [SerializeField] private GameObject bigkunIA;
    [SerializeField] private GameObject littlekunIA;

    [Header("Texte")] 
    [SerializeField] private GameObject[] Virgule_Left;
    [SerializeField] private GameObject[] Virgule_Right;
    [SerializeField] private TextMeshProUGUI adv_Text;
    
    [Header("Nb_Cards")]
    [SerializeField] private TextMeshProUGUI[] nb_cards_txt;
    [SerializeField] private GameObject[] nb_cards;

    [Header("VFX")] 
    [SerializeField] private GameObject Vfx_nbcards;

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

    /// <summary>
    /// Shown state of the card-count overlay; Display_NbCards flips it and Cache_NbCards forces it
    /// back to false.
    /// </summary>
    private bool isActive_cards;
    /// <summary>
    /// Handle to the running Show_NbCards coroutine, kept so a new toggle can stop the previous
    /// one.
    /// </summary>
    private Coroutine showNbCards_Routine;
    
    private void Awake()
    {
        // Awake runs before Start, so positions are ready before Start's fresh-game setup and
        // drawing. Positions are reset only for a new game; DefiniePositions runs in both cases.
        if(GameManager.Instance.G_PartieEnCours == false) { GestionPositions.Instance.ResetPositions(); }
        GestionPositions.Instance.DefiniePositions();
    }
    
    void Start()
    {
        Application.targetFrameRate = 60;
        Debug.Log("_________________________________En cours : " + GameManager.Instance.G_PartieEnCours + "--------- Nb Joueur : " + GameManager.Instance.G_NbPlayer);
        if (GameManager.Instance.G_PartieEnCours == false)
        {
            GameManager.Instance.G_Victory = false;
            // These shared values are reset only for a new game, so a resumed game keeps its turn,
            // karma and points state.
            GameManager.Instance.G_JoueurActif = 0;
            GameManager.Instance.G_Sensei = -5;
            GameManager.Instance.G_PointsparTour = 5;
            GameManager.Instance.G_DoubleKarma = 0;
            GameManager.Instance.G_CarteChoixPlayer = "";
            // This fills G_Player, which the loop below searches, so it has to run first.
            AssignePlaceJoueurs();
            GestionPositions.Instance.AssignePlaceChakra();
            GestionCartes.Instance.InitialiseCartes();
            // Finds the human's seat index in the sorted G_Player array; for example, G_Player
            // {0,2,4} with G_ChoixPlayer 2 gives G_ChoixPlayerTour 1.
            for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
            {
                if (GameManager.Instance.G_Player[i] == GameManager.Instance.G_ChoixPlayer)
                {
                    GameManager.Instance.G_ChoixPlayerTour = i;
                }
            }

            if(GameManager.Instance.G_Secret == true)
            {
                GestionMusicsSounds.Instance.AssigneObjectifSecret();
            }
        }
        
        //Animations des cercles + Joueurs
        CerclesAnime();
        foreach (GestionPositions.Position pos in GestionPositions.Instance.GetPositions())
        {
            // Etat values above 1 mark an occupied place. AssignePlaceJoueurs stores the character
            // id plus 2, so Etat-2 recovers the id.
            if (pos.Etat > 1)
            {
                PartieLive.Instance.PositionneJoueurs((pos.Etat-2), pos.Cercle, pos.CaseIndex, pos.Coordonnees.transform.position);
            }
        }
        
        //______________AFFICHAGE_____________________
        PartieSecret.Instance.DisplayActiveBouton();
        
        DisplayKunBack();
        Display_AdvText();
        PartieChakraKarma.Instance.Display_Kun_Joueur_A();
        PartieChakraKarma.Instance.Display_Kun_Joueur_B();
        PartieLive.Instance.PositionneChakra();
        
        // For each seat, the five chakra types are counted. Opponents' counts go to text keyed by
        // their character id, and the human's counts go to the player panel.
        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
        {
            GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[i];
            for (int j = 0; j < 5; j++)
            {
                int nbchakra = joueur.ObtenirNombreDeChakrasParType(j);
                
                if (i != GameManager.Instance.G_ChoixPlayerTour)
                {
                    PartieChakraKarma.Instance.UpdateKunText(GameManager.Instance.G_Player[i],j,nbchakra.ToString());
                }
                else
                {
                    PartieChakraKarma.Instance.UpdateKunJoueurText(j,nbchakra,0);
                }
            }
                
            if(i == GameManager.Instance.G_ChoixPlayerTour) 
            {
                PartieLive.Instance.Affiche_Pseudo(GameManager.Instance.G_ChoixPlayer);
            }
        }

        PartieChakraKarma.Instance.panel_joueur_off_appli(false);
        PartieChakraKarma.Instance.Preparation_Karma_Vol(3);
        PartieLive.Instance.AfficherMainDuJoueur(0,false );
        PartieLive.Instance.AffichePointsParTour();
        //______________AFFICHAGE_____________________
        
        StartCoroutine(GameCycle());
    }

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
        else if(GameManager.Instance.G_language == 1)
        {
            FindeTour_txt.text = "end of turn";
        }
    }

    /// <summary>
    /// Each turn finishes fully before the seat advances. Victory is checked only before a turn, so
    /// the turn that ends the game still advances G_JoueurActif and resets the points before the
    /// loop exits.
    /// </summary>
    private IEnumerator GameCycle()
    {
        while(!GameManager.Instance.G_Victory)
        {
            yield return StartCoroutine(TakeTurn());
            GameManager.Instance.G_JoueurActif = GameManager.Instance.G_JoueurActif + 1;

            // Wraps the seat index; with 3 players the index goes 0, 1, 2, then back to 0.
            if (GameManager.Instance.G_JoueurActif == GameManager.Instance.G_NbPlayer)
            {
                GameManager.Instance.G_JoueurActif = 0;
            }
            // Points per turn are reset to 5 for the next player, matching the value set at a
            // fresh start.
            GameManager.Instance.G_PointsparTour = 5;
            PartieLive.Instance.AffichePointsParTour();
        }
        Debug.Log("Fin de la partie !");
    }

    private IEnumerator TakeTurn()
    {
        // The VFX coroutine is started without yield, so the turn does not wait for it.
        StartCoroutine(PartieChakraKarma.Instance.ActiveVfx(11,0));
        PartieLive.Instance.ContourWhitePerso(GameManager.Instance.G_JoueurActif);
        
        if (GameManager.Instance.G_JoueurActif == GameManager.Instance.G_ChoixPlayerTour)
        {
            Debug.Log("C'est au joueur humain de jouer.");
            PartieChakraKarma.Instance.Display_Kun_Joueur_Color(1);
            PartieChakraKarma.Instance.Preparation_Karma_Vol(0);
            PartieLive.Instance.RetourMenuAnimation(true);
            // The victory test runs when the human's turn begins, before the turn waits for an
            // action.
            PartieLive.Instance.Test_Victory(GameManager.Instance.G_ChoixPlayer,GameManager.Instance.G_ChoixPlayerTour);
            // The human's turn ends only when other code sets G_ActionEffectuee to true.
            yield return new WaitUntil(() => GameManager.Instance.G_ActionEffectuee);
            PartieLive.Instance.RetourMenuAnimation(false);
            PartieChakraKarma.Instance.Display_Kun_Joueur_Color(0);
        }
        else
        {
            Debug.Log("C'est au joueur IA : " + GameManager.Instance.G_JoueurActif + " de jouer.");
            PartieLive.Instance.AfficherMainAdv();
            PartieLive.Instance.Efface_Panel_Choix();
            // This delay uses real time, so it is unaffected by Time.timeScale.
            yield return new WaitForSecondsRealtime(1.5f);
            PartieAdversaires.Instance.Reflexion_Adversaires();
            yield return new WaitUntil(() => GameManager.Instance.G_ActionEffectuee);
        }
        // Clearing the flag here stops the next turn's WaitUntil from passing at once.
        GameManager.Instance.G_ActionEffectuee = false;
        if(!GameManager.Instance.G_Victory)
        {
            PartieLive.Instance.ContourBlackPerso(GameManager.Instance.G_JoueurActif);
        }
        else
        {
            PartieLive.Instance.RetourMenuAnimation(true);
        }
    }

    public void DisplayKunBack()
    {
        // With fewer than 4 players the small block is shown; with 4 or more the big one is shown.
        if (GameManager.Instance.G_NbPlayer < 4)
        {
            littlekunIA.SetActive(true);
        }
        else
        {
            bigkunIA.SetActive(true);
        }
    }

    /// <summary>
    /// More than 2 players gives the plural label. Language 0 gives French and 1 gives English; any
    /// other value leaves the text unchanged, yet the comma arrays are still indexed by it.
    /// </summary>
    public void Display_AdvText()
    {
        if (GameManager.Instance.G_NbPlayer > 2)
        {
            if(GameManager.Instance.G_language == 0)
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
            if(GameManager.Instance.G_language == 0)
            {
                adv_Text.text = "adversaire";
            }
            else if(GameManager.Instance.G_language == 1)
            {
                adv_Text.text = "adversary";
            }
        }
        Virgule_Left[GameManager.Instance.G_language].SetActive(true);
        Virgule_Right[GameManager.Instance.G_language].SetActive(true);
    }

    /// <summary>
    /// Draws NbPlayer-1 distinct ids from 0 to 4 that differ from the human's choice, adds the
    /// human's id, then sorts. Distinct draws only exist while NbPlayer is at most 5. For example,
    /// with 3 players and choice 2, draws of 4 and 0 give {4,0,2}, which sorts to {0,2,4}.
    /// </summary>
    public void AssignePlaceJoueurs()
    {
        Random random = new Random();
        HashSet<int> selectedPlayers = new HashSet<int>();
    
        GameManager.Instance.G_Player = new int[GameManager.Instance.G_NbPlayer];

        selectedPlayers.Add(GameManager.Instance.G_ChoixPlayer);

        for (int i = 0; i < GameManager.Instance.G_NbPlayer - 1; i++)
        {
            int randomNum;
            do
            {
                randomNum = random.Next(0, 5);
            } while (selectedPlayers.Contains(randomNum));

            GameManager.Instance.G_Player[i] = randomNum;
            selectedPlayers.Add(randomNum);
        }

        GameManager.Instance.G_Player[GameManager.Instance.G_NbPlayer - 1] = GameManager.Instance.G_ChoixPlayer;
        // After sorting, seat order follows character id, so the human's seat index is found by a
        // search in Start rather than assumed to be last.
        System.Array.Sort(GameManager.Instance.G_Player); 
        
        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
        {
            // The +2 offset in the stored Etat is what Start's Etat-2 decodes back into the
            // character id.
            GestionPositions.Instance.ChangeEtat(GameManager.Instance.G_Player[i],0,(GameManager.Instance.G_Player[i]+2));
        }
    }

    public void Display_NbCards()
    {
        // Each call flips the overlay: the first call shows it and the next call hides it.
        isActive_cards = !isActive_cards;
        
        if (isActive_cards)
        {
            // Stopping the earlier routine keeps an old 5-second timer from hiding the freshly
            // shown overlay too soon.
            if (showNbCards_Routine != null) { StopCoroutine(showNbCards_Routine); }
            Vfx_nbcards.SetActive(isActive_cards);
            showNbCards_Routine = StartCoroutine(Show_NbCards());
        }
        else
        {
            Cache_NbCards();
        }
    }
    
    /// <summary>
    /// Called by the toggle and by the end of Show_NbCards. Only opponents' counters are hidden,
    /// since the human's seat never gets one.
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
    /// Shows each opponent's hand size on the counter for their character id. The human's hand is
    /// only written to the log.
    /// </summary>
    private IEnumerator Show_NbCards()
    {
        GestionMusicsSounds.Instance.PlaySound(16);
        
        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
        {
            if (i != GameManager.Instance.G_ChoixPlayerTour)
            {
                var joueur = GestionCartes.Instance.joueurs[i];
                nb_cards[GameManager.Instance.G_Player[i]].SetActive(true);
                nb_cards_txt[GameManager.Instance.G_Player[i]].text = joueur.Main.Count.ToString();
            }
            else
            {
                var joueur = GestionCartes.Instance.joueurs[i];
                for (int j = 0; j < joueur.Main.Count; j++)
                {
                    Debug.Log("Carte : " + joueur.Main[j].Nom);
                }
            }
        }
        
        GestionCartes.Instance.AfficherEtatCartes();
        // WaitForSeconds uses scaled time, so the overlay stays up longer or shorter when
        // Time.timeScale changes.
        yield return new WaitForSeconds(5);
        Cache_NbCards();
    }
}
