/*
 * Drives an XP and unlock screen: it shows the current XP from GameManager and covers or uncovers
 * locked content by comparing that XP with thresholds. It also picks bilingual explanation text by
 * page index and GameManager's language column. Share buttons start GameManager request coroutines
 * and, two seconds later, trigger the back button through SimulateClick. The Display_ methods ask
 * GameManager.GetField for a per-player flag and switch the matching button on or off from the
 * callback's result.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Affiche_Text_XP : MonoBehaviour
{
    /// <summary>
    /// Receives the unlock explanation from textBlocs.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI blocDisplay;
    [SerializeField]
    private TextMeshProUGUI xpDisplay;
    /// <summary>
    /// Cover object shown while XP is below the goal passed to DisplayCacheXP.
    /// </summary>
    [SerializeField]
    private GameObject cacheXP;
    /// <summary>
    /// One padlock per XP threshold in DisplayCadenasOnOff; it needs at least seven entries,
    /// indexed in threshold order.
    /// </summary>
    [SerializeField]
    private GameObject[] cadenas_OnOff;
    /// <summary>
    /// Only one of the two purchase objects is active at a time, chosen by language in DisplayBuy.
    /// </summary>
    [SerializeField]
    private GameObject buy_FR;
    [SerializeField]
    private GameObject buy_UK;
    
    [Header("Simule Boutons")]
    [SerializeField]
    private Button bouton_back; // Bouton Back simule envoi (Pour ne pas pouvoir renvoyer plusieurs fois la requete)
    /// <summary>
    /// The form, fb and insta buttons are switched on or off by the callbacks in Display_form,
    /// Display_fb and Display_insta.
    /// </summary>
    [SerializeField]
    private Button bouton_form;
    [SerializeField]
    private Button bouton_fb;
    [SerializeField]
    private Button bouton_insta;

    
    /// <summary>
    /// Nine rows of French/English pairs: row 0 explains XP without registration, rows 1 to 7
    /// announce successive unlocks, and row 8 is the purchase offer. Column 0 is French and column
    /// 1 English, matching DisplayBuy's treatment of language 0 as French.
    /// </summary>
    string[,] textBlocs = new string[,]
    {
        {
            @"   vous pouvez jouer contre une I.A. sans vous inscrire.
    pour commencer à débloquer le jeu, il suffit de s'inscrire.


chaque victoire vous
 rapporte 2 XP alors
  qu'une défaite 1 XP.",
            @"   you can play against an A.I. without registering.
    to start unlocking the game, simply register.


every win at
 earns you 2 XP, while a
  loss earns you 1 XP."
        },
        
        {
            @"   bravo, vous venez de débloquer les parties contre deux I.A.
   chaque victoire vous rapporte 4 XP supplémentaires.
 
   
gagner 10 xp bonus
 avec un partage
   facebook.",
            @"   bravo, you've just unlocked the games against two A.I.
   Each win earns you 4 extra XP.
 
 
   
win 10 bonus xp with
 a facebook share."
        },

        {
            @"   bravo, vous venez de débloquer la carte karma inversion.
   vous pouvez décider de jouer avec ou sans dans les paramètres.\r\n \r\n   \r\ngagner 10 xp bonus\r\n en répondant à ce
  petit questionnaire.",
            @"   bravo, you've just unlocked the karma inversion card.
   you can decide to play with or without it in the settings.


earn 10 xp bonus by
 answering this short
  questionnaire."
        },

        {
            @"   bravo, vous venez de débloquer les parties contre trois I.A.\r\n   chaque victoire vous rapporte
6 XP supplémentaires.\r\n \r\n   \r\ngagner 10 xp bonus\r\n avec un partage\r\n   instagram.",
            @"   bravo, you've just unlocked the games against three A.I. 
   each win earns you 6 extra XP.



earn 10 bonus xp with
 an instagram share."
        },

        {
            @"   bravo, vous venez de débloquer les parties contre quatre I.A.
   chaque victoire vous rapporte\r\n8 XP supplémentaires.


   les parties à 5 joueurs sont les
 plus difficiles à remporter en
  mode classique.",
            @"   bravo, you've just unlocked games against four A.I.
   each victory earns you 8 additional XP.


   5-player games are the hardest to win in classic mode."
        },

        {
            @"   bravo, vous venez de débloquer le mode secret.
   chaque victoire vous rapporte
(12 - 18) XP supplémentaires.   


dans ce mode, chaque joueur doit réaliser un objectif secret.
  Moins d'éléments à maîtriser, mais
    plusieurs chakras par élément.",
            @"   bravo, you've just unlocked the secret mode.
   each victory earns you an extra (12 - 18) XP.   


in this mode, each player must complete a secret objective.
  Fewer elements to master, but
   several chakras per element."
        },

        {
            @"   bravo, vous venez de débloquer le mode extrême.
   chaque victoire vous rapporte
(22 - 28) XP supplémentaires.   


dans ce mode, chaque chakra à une valeur comprise entre 1 et 3.
  vous devez maîtriser les 5
    éléments tout en obtenant un
     total chakra < 10.",
            @"   bravo, you've just unlocked extreme mode.
   each victory earns you an additional (22 - 28) XP.   


in this mode, each chakra has a value between 1 and 3.
  you need to master all 5
    elements while achieving a
      chakra total < 10."
        },

        {
            @"   bravo, vous venez de débloquer le mode multijoueurs.
   trouver des adversaires sur
notre Discord.


   affronter des amis proches ou des joueurs du monde entier
  dans des parties en ligne
   amusantes.",
            @"   bravo, you've just unlocked multiplayer mode.\r\nFind opponents on our Discord.


Face off against close friends or players from all over the world in fun online games."
        },

        {
            @"   Vous pouvez, en allant sur ce site sécurisé, payer la somme de
                         << 4€ >>
afin de débloquer l'entièreté du jeu.",
            @"   You can go to this secure site and pay the sum of
                         << 5$ >>
to unlock the entire game."
        }
    };

    /// <summary>
    /// Writes row index in the current language; an index outside 0 to 8 is only logged and the
    /// label keeps its text.
    /// </summary>
    public void DisplayText(int index)
    {
        if (index < 0 || index >= textBlocs.GetLength(0))
        {
            Debug.Log("Index out of range.");
            return;
        }
        blocDisplay.text = textBlocs[index, GameManager.Instance.G_language];
    }

    public void DisplayXP()
    {
        // Shows the raw integer XP; it must be called again after XP changes, as nothing here
        // refreshes it.
        xpDisplay.text = GameManager.Instance.G_XP.ToString();
    }

    public void DisplayCacheXP(int xpGoal)
    {
        // Strict comparison: the cover hides once XP reaches the goal, so with xpGoal 30 an XP of
        // 29 shows it and 30 hides it.
        if (GameManager.Instance.G_XP < xpGoal)
        {
            cacheXP.SetActive(true);
        }
        else
        {
            cacheXP.SetActive(false);
        }
    }

    public void DisplayCadenasOnOff()
    {
        // Padlock i stays visible until XP reaches niveau[i].
        int[] niveau = new int[7] {10, 30, 60, 100, 150, 250, 400};
        for(int i=0; i<7; i++)
        {
            // Each padlock is first shown and then hidden if its threshold is met, so the result
            // depends only on the current XP. Example: XP 65 hides padlocks 0 to 2 (10, 30, 60)
            // and shows 3 to 6.
            cadenas_OnOff[i].SetActive(true);
            if(GameManager.Instance.G_XP >= niveau[i])
            {
                cadenas_OnOff[i].SetActive(false);
            }
        }
    }

    public void DisplayBuy()
    {
        // Any language value other than 0 shows the English purchase object.
        if(GameManager.Instance.G_language == 0)
        {
            buy_FR.SetActive(true);
            buy_UK.SetActive(false);
        }
        else
        {
            buy_UK.SetActive(true);
            buy_FR.SetActive(false);
        }
    }

    public void OpenItchio()
    {
        // Opens the store page only with a connection; otherwise the bad-connection coroutine runs
        // on this component.
        if (GameManager.Instance.EstConnecteInternet())
        {
            Application.OpenURL("https://gamestudio.example/gogyo");
        } 
        else
        {
            StartCoroutine(GameManager.Instance.ClignoterBadConnexion());
        }
        
    }

    public void Clic_fb()
    {
        if (GameManager.Instance.EstConnecteInternet())
        {
            // The share request runs as a coroutine on this component while the delayed click is
            // scheduled separately.
            StartCoroutine(GameManager.Instance.RequestShare_fb());  // message si réussi
            // Invoke looks SimulateClick up by name, so renaming that method breaks this call
            // without a compile error. The two-second delay does not wait for the share request to
            // finish.
            Invoke("SimulateClick", 2f);
        }
        else
        {
            StartCoroutine(GameManager.Instance.ClignoterBadConnexion());
        }
        
    }

    public void Clic_insta()
    {
        if (GameManager.Instance.EstConnecteInternet())
        {
            // Same sequence as Clic_fb, using the Instagram request.
            StartCoroutine(GameManager.Instance.RequestShare_insta());  // message si réussi
            Invoke("SimulateClick", 2f);
        }
        else
        {
            StartCoroutine(GameManager.Instance.ClignoterBadConnexion());
        }
        
    }

    public void Display_form()
    {
        // GetField runs as a coroutine for the player's BDD_id and reports a bool through the
        // callback. The button and GameManager.BDD_form are updated only inside it, once the
        // result arrives.
        StartCoroutine(GameManager.Instance.GetField(GameManager.Instance.BDD_id, "form", success =>
        {
            Debug.Log("Form : " + success);
            if (success == false)
            {
                // Setting enabled to false turns the Button component off so it ignores clicks;
                // BDD_form records the same answer for other code that reads it.
                bouton_form.enabled = false;
                GameManager.Instance.BDD_form = false;
            }
            else if (success == true)
            {
                bouton_form.enabled = true;
                GameManager.Instance.BDD_form = true;
            }
        }));
    }

    public void Display_fb()
    {
        // Unlike Display_form, only the button changes; no GameManager flag is stored for the fb
        // answer.
        StartCoroutine(GameManager.Instance.GetField(GameManager.Instance.BDD_id, "fb", success =>
        {
            Debug.Log("Fb : " + success);
            if (success == false)
            {
                bouton_fb.enabled = false;
            }
            else if (success == true)
            {
                bouton_fb.enabled = true;
            }
        }));
    }
    public void Display_insta()
    {
        // Same as Display_fb, for the insta field.
        StartCoroutine(GameManager.Instance.GetField(GameManager.Instance.BDD_id, "insta", success =>
        {
            Debug.Log("insta : " + success);
            if (success == false)
            {
                bouton_insta.enabled = false;
            }
            else if (success == true)
            {
                bouton_insta.enabled = true;
            }
        }));
    }

    /// <summary>
    /// Public so that Invoke can find it by name; nothing happens when bouton_back is unassigned.
    /// </summary>
    public void SimulateClick()
    {
        if (bouton_back != null)
        {
            // onClick.Invoke calls the back button's listeners directly, without any pointer
            // event.
            bouton_back.onClick.Invoke(); // Simule le clic
            Debug.Log("Clic simulé !");
        }
    }
}
