/*
 * Ends a board game and returns to the menu scene, or first asks for confirmation. RetourMenu
 * sends a networked game with no victory yet to AttendreDecision, which fills a Yes/No question
 * and shows the fin_Partie panel; every other case goes straight to RetourMenuNormal. That method
 * tells the other network player, plays the outgoing UI animations and records a winner on the
 * board when there is a victory. It then either asks the server to end the game or, offline, sets
 * the in-progress flag and loads scene 0.
 */
using UnityEngine;
using TMPro;

public class Transition_Plateau : MonoBehaviour
{
    [Header("Gogyo Animation")]
    [SerializeField] private Animator retourMenu;
    [SerializeField] private Animator transition;
    [SerializeField] private Animator kun_IA_Fond;
    [SerializeField] private Animator kun_IA;
    [SerializeField] private Animator kun_Joueur;
    [SerializeField] private Animator coup_Speciaux;
    [SerializeField] private Animator planche_Point;
    [SerializeField] private GameObject fin_Partie;
    
    //-- 
    [SerializeField] private TextMeshProUGUI ouiTxt;
    [SerializeField]private TextMeshProUGUI nonTxt; 
    [SerializeField]private TextMeshProUGUI questionTxt; 

    /// <summary>
    /// Only the networked, not-yet-won case is diverted to the confirmation panel, so an undecided
    /// networked game is never ended directly from here.
    /// </summary>
    public void RetourMenu()
    {
        if (GameManager.Instance.G_Multi && GameManager.Instance.G_Victory == false)
        {
            AttendreDecision();
        }
        else
        {
            RetourMenuNormal();
        }
    }
    public void RetourMenuNormal()
    {
        // ========================================
        // Je préviens l'autre personne qui peux jouer que sa partie est terminé
        if (GameManager.Instance.G_Multi)
        {
            // The name shown belongs to the player whose turn it is (G_ChoixPlayerTour), and the
            // message is sent in French when G_language is 0, in English otherwise.
            var pseudo = PartieLive_Multi.Instance.DisplayleBonElementNetwork(GameManager.Instance.G_ChoixPlayerTour);
            if (GameManager.Instance.G_language == 0)
            {
                PartieLive_Multi.Instance.DisplayExplain("Le joueur " + pseudo + " met fin à la partie !");
            }
            else
            {
                PartieLive_Multi.Instance.DisplayExplain("The " + pseudo + " player ends the game!");
            }
        }
        
        // Animation
        retourMenu.SetTrigger("Out");                       //-- Objectif
        kun_IA_Fond.SetTrigger("OnOff");                    //-- Fond derrière les Kun
        kun_IA.SetTrigger("OnOff");                         //-- Kun IA
        kun_Joueur.SetTrigger("OnOff");                     //-- Kun Player
        coup_Speciaux.SetTrigger("OnOff");                  //-- Boutons Coups Spéciaux
        planche_Point.SetTrigger("OnOff");                  //-- Planche point
        
        //-- Transition
        transition.Play("Transition_Out Animation");           //-- Transition
        
        // The stored winner index is consumed here by the network or offline board manager, then
        // G_Winner is reset to -5 once it has been used.
        if (GameManager.Instance.G_Victory && GameManager.Instance.G_Multi)
        {
            //Je deviens gagnant du plateau
            PartieLive_Multi.Instance.ChangeLayer(22, GameManager.Instance.G_Winner);
            GameManager.Instance.G_Winner = -5;
        }
        //Si on a gagné en IA
        else if (GameManager.Instance.G_Victory && !GameManager.Instance.G_Multi)
        {
            PartieLive.Instance.ChangeLayer(22, GameManager.Instance.G_Winner);
            GameManager.Instance.G_Winner = -5;
        }
        
        // Online, the server request handles the end of the game and no scene is loaded locally;
        // offline, the scene change happens right away.
        if (GameManager.Instance.G_Multi)
        {
            PartieLive_Multi.Instance.RequestEndGameServerRpc();
        }
        else
        {
            // Offline, G_PartieEnCours stays true when the player leaves without a victory and
            // becomes false after one, and it is set before scene 0 is loaded.
            if (GameManager.Instance.G_Victory == false)
            {
                GameManager.Instance.G_PartieEnCours = true;
            }
            else if (GameManager.Instance.G_Victory == true)
            {
                GameManager.Instance.G_PartieEnCours = false;
            }
            GameManager.Instance.LoadLevel(0);
        }
    }
    
    //--- Fausse animation pour avoir le son 
    public void FauxPlatoPlaySound(int soundIndex)
    {
        GestionMusicsSounds.Instance.PlaySound(soundIndex);
    }

    //=====================================================================
    //-- Si Partie pas terminé, on demande au joueur d'aquieser 
    public void AttendreDecision()
    {
        // Language 0 fills the three labels in French and any other value in English; the panel is
        // activated only after its texts are set.
        if (GameManager.Instance.G_language == 0)
        {
            ouiTxt.text = "Oui";
            nonTxt.text = "Non";
            questionTxt.text = "Voulez-vous mettre fin à la partie réseau ?";
        }
        else
        {
            ouiTxt.text = "Yes";
            nonTxt.text = "No";
            questionTxt.text = "Do you want to end the network part?";
        }
        fin_Partie.SetActive(true);
        Debug.Log("La partie s'arrête ou pas ?");
    }
}
