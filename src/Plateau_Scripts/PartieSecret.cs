/*
 * Shows and tests two alternative win conditions: a secret objective of chakra counts per element,
 * and an extrem goal based on summed chakra indices. The buttons call DisplaySecretJoueur or
 * DisplayExtremJoueur to toggle the current player's own view, while DisplaySecret and
 * DisplayExtrem called with another player's index force the view on. Each one starts a coroutine
 * that places the shared secret panel on the right (own) or left (opponent), fills five texts,
 * waits, and hides the panel through Cache_ObjectifSecret. Test_Victory_Secret and
 * Test_Victory_Extrem return 5 when their condition holds and 0 otherwise. A single Instance is
 * kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PartieSecret : MonoBehaviour
{
    //-- ===================================
    //-- SECRET
    //-- ===================================
    [Header("Secret Txt")]
    [SerializeField] private TextMeshProUGUI[] secret_txt;
    [Header("Secret")]
    [SerializeField] private GameObject secret;
    [SerializeField] private GameObject secretAdv;
    [SerializeField] private GameObject secretAll;
    [SerializeField] private GameObject secretBackground;

    /// <summary>
    /// extremAdvUI is indexed directly by a player index in DisplayExtremUI, so it needs one entry
    /// per player index used.
    /// </summary>
    [Header("Extrem")] 
    [SerializeField] private GameObject[] extremAdvUI;
    [SerializeField] private GameObject extremAll;
    [SerializeField] private GameObject extremAdv;
    /// <summary>
    /// DisplayExtremTotal indexes these texts by 5 for the current player and by G_Player entries
    /// for the others, so the array needs at least six entries.
    /// </summary>
    [SerializeField] private TextMeshProUGUI[] extrem_txt;
    
    
    
    /// <summary>
    /// Set in Awake by the first PartieSecret created; other scripts reach this component through
    /// it.
    /// </summary>
    public static PartieSecret Instance { get ; private set;}

    /// <summary>
    /// Toggle states of the two views: flipped by the own-view buttons, forced true when another
    /// player's values are shown, and both reset whenever the panel is hidden.
    /// </summary>
    private bool isActive_secret = false;
    private bool isActive_extrem = false;

    /// <summary>
    /// Index of the player whose values the next coroutine shows; it is compared with
    /// G_ChoixPlayerTour to choose the panel side.
    /// </summary>
    private int affichejoueur_secret;
    private int affichejoueur_extrem;
    /// <summary>
    /// Handles of the running display coroutines. A new display stops the old one, so the old timer
    /// cannot hide the newer view early.
    /// </summary>
    private Coroutine displaySecretCoroutine;
    private Coroutine displayExtremCoroutine;

    // --> SINGLETON 
    private void Awake()
    {
        //Si l'instance est nulle
        if (Instance == null)
        {
            // Je prends toute la place 
            Instance = this;
        }
        else
        {
            // A second PartieSecret destroys its whole GameObject, not just this component, and
            // the first Instance stays in place.
            Destroy(gameObject);
        }
    }


    // ===============================
    //-- Début partie
    public void Start()
    {
        //Init
        Array.Fill(indiceChakra, 0);
    }

    // Affiche le bouton des 2 côtés du joueur 

    public void DisplayActiveBouton()
    {
        // Only one mode button is shown: secret takes precedence when both G_Secret and G_Extrem
        // are set.
        if (GameManager.Instance.G_Secret)
        {
            secretAll.SetActive(true);
        }
        else if (GameManager.Instance.G_Extrem)
        {
            extremAll.SetActive(true);
        }
    }

    /// <summary>
    /// Scans the player's objective dictionary for the given element and returns its target count,
    /// or 0 when the element is not in the objective. For example, with {2:3, 4:1}, element 4 gives
    /// 1 and element 0 gives 0.
    /// </summary>
    public int DisplaySecretAdv (int choixJoueur, int element)
    {
        foreach (var pair in GestionMusicsSounds.Instance.GetObjectifSecret(choixJoueur))
        {
            if (pair.Key == element)
            {
                return pair.Value;
            }
        }

        return 0;
    } 
    
    public void DisplayBouton_SecretAdv (bool isActive)
    {
        secretAdv.SetActive(isActive);
    }
    
    //========================================
    //======= C'est le Bouton pour afficher 
    
    public void DisplaySecretJoueur()
    {
        // Each press alternates between showing and hiding the current player's own secret.
        isActive_secret = !isActive_secret;
        DisplaySecret(GameManager.Instance.G_ChoixPlayerTour);
    }
    public void DisplaySecret(int choixjoueur)
    {
        affichejoueur_secret = choixjoueur;
         //Si l'adversaire me fait voir son secret : je peux le voir
        if (choixjoueur != GameManager.Instance.G_ChoixPlayerTour)
        {
            // Another player's secret is always shown, whatever the toggle state. A press of the
            // own button while it is visible then flips the flag to false and hides it.
            isActive_secret = true;
        }
        //=====================================
        //=====================================
        if (isActive_secret)
        {
            // 🔹 Arrêter une ancienne coroutine si elle est encore en cours
            if (displaySecretCoroutine != null)
            {
                StopCoroutine(displaySecretCoroutine);
            }

            // 🔹 Lancer une nouvelle coroutine et stocker sa référence
            displaySecretCoroutine = StartCoroutine(DisplayObjectifSecret());
        }
        else
        {
            Cache_ObjectifSecret();
        }
    }

    /// <summary>
    /// Hides the panel and clears both toggle flags, so after any timeout the next button press
    /// shows the panel again instead of hiding it. The extrem view uses this same hide path.
    /// </summary>
    public void Cache_ObjectifSecret()
    {
        isActive_secret = false;
        isActive_extrem = false;
        secretBackground.SetActive(false);
        secret.SetActive(false);
        for (int i = 0; i < 5; i++)
        {
            secret_txt[i].text = "";
        }
    }
    
    public IEnumerator DisplayObjectifSecret()
    {
        float duree;
        // Pour que l'Applis ne bug pas 
        //------------------------------------
        duree = 5f;
        // The panel stays up for 5 seconds, or for 50 seconds once G_Victory is set.
        if (GameManager.Instance.G_Victory)
        {
            duree = 50f;
        }
        //-------------------------------------
        // ici je déplace le secret a gauche 
        RectTransform rectTransform = secret.GetComponent<RectTransform>();
        
        if (rectTransform != null)
        {
            Vector2 anchoredPos = rectTransform.anchoredPosition;
            //Si c'est ton secret : je le met à droite 
            if (affichejoueur_secret == GameManager.Instance.G_ChoixPlayerTour)
            {
                // Own values are placed at x = 795 and the explain text is cleared, on the network
                // or offline manager depending on G_Multi.
                anchoredPos.x = 795f;  // Position X (à droite)
                if (GameManager.Instance.G_Multi)
                {
                    PartieLive_Multi.Instance.DisplayExplain("");
                }
                else
                {
                    PartieLive.Instance.DisplayExplain("");
                }
            }
            else
            {
                // An opponent's values are placed at x = -564 with the background panel shown
                // behind them.
                anchoredPos.x = -564f; // Position X (à gauche)
                secretBackground.SetActive(true);
            }
            rectTransform.anchoredPosition = anchoredPos;
        }
        //-------------------------------------
        
        Dictionary <int, int> objectifs = GestionMusicsSounds.Instance.GetObjectifSecret(affichejoueur_secret);
        // All five texts are cleared first, so elements missing from the objective stay blank.
        for (int i = 0; i < 5; i++)
        {
            secret_txt[i].text = "";
        }
        if (objectifs != null)
        {
            foreach (var pair in objectifs)
            {
                // Each key is used as a text index, so keys must lie in 0..4. For example, {1:2,
                // 3:1} writes "2" in text 1 and "1" in text 3.
                secret_txt[pair.Key].text  = pair.Value.ToString();
            }
        }
        secret.SetActive(true);
        // Cache_ObjectifSecret runs after this wait unless a newer display stops the coroutine
        // first.
        yield return new WaitForSeconds(duree);
        // Et on le cache 
        Cache_ObjectifSecret();
    }

    public int Test_Victory_Secret(int indicejoueur)
    {
        var joueur = GestionCartes.Instance.joueurs[indicejoueur];
        Dictionary <int, int> objectifs = GestionMusicsSounds.Instance.GetObjectifSecret(indicejoueur);
        foreach (var pair in objectifs)
        {
            // Returns 0 as soon as one element falls short. For example, objective {0:2} with one
            // chakra of type 0 gives 0; only meeting every target gives 5.
            if (joueur.ObtenirNombreDeChakrasParType(pair.Key) < pair.Value)
                return 0;
        }
        return 5;
    }
    
    //===================================================
    //-- VICTOIRE  EXTREM :
    //===================================================
    
    // Entier qui indique l'elt qui est affiché
    private int[] indiceChakra = new int[5];
    
    // L'UI avec les deux elemnts 
    public void DisplayExtremUI (int joueur)
    {
        // The given index selects which entry of extremAdvUI is activated.
        Debug.Log($"J'active le joueur : {joueur}");
        extremAdvUI[joueur].SetActive(true);
    }
    
    public void DisplayBouton_ExtremAdv (bool isActive)
    {
        extremAdv.SetActive(isActive);
    }
    
    public void DisplayExtremJoueur()
    {
        isActive_extrem = !isActive_extrem;
        var joueur = GestionCartes.Instance.joueurs[GameManager.Instance.G_ChoixPlayerTour];
        for(int i=0; i < 5; i++)
        {
            // The current player's per-element index sums are recomputed on each press, before
            // DisplayExtrem applies the toggle.
            indiceChakra[i] = joueur.ObtenirSommeIndicesChakra(i);
        }  
        DisplayExtrem(GameManager.Instance.G_ChoixPlayerTour);
    }
    
    public void DisplayExtrem (int choixjoueur)
    {
        affichejoueur_extrem = choixjoueur;
        // For another player, the sums are read from that player and the view is forced on, as for
        // the secret.
        if (choixjoueur != GameManager.Instance.G_ChoixPlayerTour)
        {
            isActive_extrem = true;
            var joueur = GestionCartes.Instance.joueurs[choixjoueur];
            //--
            for(int i=0; i < 5; i++)
            {
                indiceChakra[i] = joueur.ObtenirSommeIndicesChakra(i);
            }
        }
        
        
        if (isActive_extrem)
        {
            // 🔹 Arrêter une ancienne coroutine si elle est encore en cours
            if (displayExtremCoroutine != null)
            {
                StopCoroutine(displayExtremCoroutine);
            }

            // 🔹 Lancer une nouvelle coroutine et stocker sa référence
            displayExtremCoroutine = StartCoroutine(DisplayObjectifExtrem());
        }
        else
        {
            // Hiding goes through the secret hide routine, which clears both flags and the same
            // shared panel.
            Cache_ObjectifSecret();
        }
    }
    

    public IEnumerator DisplayObjectifExtrem()
    {
        
        float duree;

        // Pour que l'Applis ne bug pas 
        //------------------------------
        duree = 5f;
        if (GameManager.Instance.G_Victory)
        {
            duree = 50f;
        }
        //------------------------------
        // ici on déplace le secret a gauche 
        RectTransform rectTransform = secret.GetComponent<RectTransform>();

        if (rectTransform != null)
        {
            Vector2 anchoredPos = rectTransform.anchoredPosition;
            //Si c'est ton secret : je le met à droite 
            if (affichejoueur_extrem == GameManager.Instance.G_ChoixPlayerTour)
            {
                anchoredPos.x = 795f;  // Position X (à droite)
                if (GameManager.Instance.G_Multi)
                {
                    PartieLive_Multi.Instance.DisplayExplain("");
                }
                else
                {
                    PartieLive.Instance.DisplayExplain("");
                }
            }
            else
            {
                anchoredPos.x = -564f; // Position X (à gauche)
                secretBackground.SetActive(true);
            }
            rectTransform.anchoredPosition = anchoredPos;
        }
        //-------------------------------------
        //-- 
        for (int i =0; i < 5; i++)
        {
            secret_txt[i].text = "";
        }
       
        //-- 
        for(int i=0; i < 5; i++)
        {
            // Unlike the secret view, all five texts always receive a value here: the per-element
            // index sum stored in indiceChakra.
            secret_txt[i].text = indiceChakra[i].ToString();
            secret_txt[i].color = new Color(1f, 0.7f, 0.5f, 1f);  // Jaune-orange
        }
        secret.SetActive(true);
        yield return new WaitForSeconds(duree);
        // Et on le cache 
        Cache_ObjectifSecret();
    }
    
    //==================================================
    //-- On peux l'afficher en haut pour les deux joueurs 
    public void DisplayExtremTotal()
    {
        
            //Pour multi : joueur 1 -> 0 & joueur 2 -> 1
            //Pour Ia : joueur 1 -> 0 & Ia - 1
            
        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
        {
            // Each player's total is the sum of their five per-element index sums.
            int value = 0;
            int index = -1;
            
            var joueur = GestionCartes.Instance.joueurs[i];
            //On obtient la valeur de chaque joueurs
            //Cumul
            for (int j = 0; j < 5; j++)
            {
                value += joueur.ObtenirSommeIndicesChakra(j);
            }

            // The current player's total always goes into text 5.
            if (i == GameManager.Instance.G_ChoixPlayerTour)
            {
                index = 5;
            }
            else
            {
                // Other players' totals go into the text given by G_Player[i], which must be a
                // valid index of extrem_txt.
                index = GameManager.Instance.G_Player[i];
            }
            
            //Affichage Text (i par rapport a quel joueur ?)
            extrem_txt[index].text = value.ToString();
            
            // Totals of 10 or more are drawn in red at size 40 and lower totals in orange at size
            // 65, matching the below-10 limit in Test_Victory_Extrem. For example, 9 stays orange
            // and 10 turns red.
            if (value > 9)
            {
                extrem_txt[index].color = Color.red;
                extrem_txt[index].fontSize = 40;
            }
            else
            {
                extrem_txt[index].color = new Color(1f, 0.43f, 0f, 1f);  // Jaune-orange
                extrem_txt[index].fontSize = 65;
            }
        }
    }
    
    public int Test_Victory_Extrem(int choixjoueur)
    {
        var value = 0;
        var joueur = GestionCartes.Instance.joueurs[choixjoueur];
        var Equilibre = joueur.UnChakraParType();

        for ( int i = 0; i < 5; i++)
        {
            value += joueur.ObtenirSommeIndicesChakra(i);
        }
        
        // Wins only when UnChakraParType reports 5 and the total is below 10. For example, a total
        // of 9 wins with that balance, while 10 returns 0.
        if (Equilibre == 5 && value < 10)
            return 5;

        return 0;
    }

    /// <summary>
    /// Computes the same sum as Test_Victory_Extrem and DisplayExtremTotal and returns it as is,
    /// with no threshold applied.
    /// </summary>
    public int Total_Extrem(int choixjoueur)
    {
        var value = 0;
        var joueur = GestionCartes.Instance.joueurs[choixjoueur];
        for ( int i = 0; i < 5; i++)
        {
            value += joueur.ObtenirSommeIndicesChakra(i);
        }

        return value;
    }
    
}
