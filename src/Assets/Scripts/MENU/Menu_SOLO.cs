using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Menu_SOLO : MonoBehaviour
{    
    string[,] textBlocs = new string[,] {
                                        {"                 Choix   Personnage\r\n\r\n\r\n\r\n\r\n                \r\n             nombre d'adversaires\r\n\r\n     1             2              3              4\r\n    adv        advs        advs        advs"
                                        ,"                 Select   Character\r\n\r\n\r\n\r\n\r\n                \r\n            number of adversaries\r\n\r\n     1             2              3              4\r\n    adv        advs        advs        advs"
                                        }
    };
    public Transition Transition;                                   // Gestion des animations de transition entre les scenes.
    [SerializeField]
    private Image displayImage;                                     // Image currentPersonnage choisit
    [SerializeField]
    private Sprite[] images;                                        // Images personnages
    [SerializeField]
    private TextMeshProUGUI blocDisplay;                            // Bloc Texte
    [SerializeField]
    private TextMeshProUGUI resumeGameButton;                       // Bloc Texte Reprendre Partie
    [SerializeField]
    private ToggleGroup nbPlayersGroup;                             // Toogle Nombre de joueurs

    [Header("Cache")]
    [SerializeField]
    private GameObject cacheResume;                                 // Cache du bouton Reprendre Partie
    [SerializeField]
    private GameObject cacheExtreme;                                // Cache du bouton Extreme
    [SerializeField]
    private GameObject cacheSecret;                                 // Cache du bouton Secret

    [Header("Button")]
    [SerializeField]
    private Button buttonSecret;                                    // Bouton Secret
    [SerializeField]
    private Button buttonExtreme;                                   // Bouton Extreme

    private float initialSpeed = 0.0005f;                           // Vitesse de défilement initiale
    private float deceleration = 1f;                                // Délai maximal entre deux images avant l'arrêt du défilement

    /// <summary>
    /// Fonction Cache des boutons Reprendre Partie et Mode Extreme.
    /// </summary>
    public void DisplayCache()
    {                        
        if (GameManager.Instance.G_PartieEnCours)
        {
            cacheResume.SetActive(true);
        }
        
        if (GameManager.Instance.G_XP >= 150)
        {
            buttonSecret.enabled = true;
            cacheSecret.SetActive(false);
        }

        if (GameManager.Instance.G_XP >= 250)
        {
            buttonExtreme.enabled = true;
            cacheExtreme.SetActive(false);
        }
    }

    /// <summary>
    /// Fonction Mode Secret.
    /// </summary>
    public void StartSecret()
    {
        GameManager.Instance.G_Secret = true;
        GameManager.Instance.G_Extrem = false;
    }

    /// <summary>
    /// Fonction Mode Extreme.
    /// </summary>
    public void StartExtrem()
    {
        GameManager.Instance.G_Extrem = true;
        GameManager.Instance.G_Secret = false;
    }

    /// <summary>
    /// Fonction d'affichage des textes en fonction de la langue selectionnée.
    /// </summary>
    /// <param name="index">Selectionne la partie du tableau textBlocs où le texte à été placé.</param>
    public void DisplayText(int index)
    {
        GameManager.Instance.G_Extrem = false;
        GameManager.Instance.G_Secret = false;
        Flash_ChoixPlayer = -1;

        if (index < 0 || index >= textBlocs.GetLength(0))
        {
            Debug.LogError("Index out of range.");
            return;
        }
        blocDisplay.text = textBlocs[index, GameManager.Instance.G_language];
    }
    
    /// <summary>
    /// Fonction de défilement d'images.
    /// </summary>
    public void StartScroll()
    {
        if (!isScrolling)
        {
            StartCoroutine(ScrollImages());
        }
    }

    private bool isScrolling;
    private int Flash_ChoixPlayer;
    /// <summary>
    /// Affichage de l'image du personnage choisi.
    /// </summary>
    /// <param name="choix">Index de l'image dans le tableau Images.</param>
    public void DisplayPersoChoice(int choix)
    {
        displayImage.sprite = images[choix];
        Flash_ChoixPlayer = choix - 1;
        CheckStartNewGame();
    }

    /// <summary>
    /// Coroutine de la fonction de défilement d'images.
    /// </summary>
    IEnumerator ScrollImages()
    {
        isScrolling = true;

        float currentSpeed = initialSpeed;

        int compteur = Random.Range(1,6);                                   // Image de départ tirée au hasard entre 1 et 5.
        
        while (currentSpeed < deceleration)
        {
            if (++compteur == 6) compteur = 1;                              // Ne pas atteindre 6 dans le tableau (Index 1, 2, 3, 4, 5).    
            displayImage.sprite = images[compteur];
        
            yield return new WaitForSeconds(currentSpeed);
        
            currentSpeed += currentSpeed;
        }
        isScrolling = false;

        if (++compteur == 6) compteur = 1;                                  // Ne pas atteindre 6 dans le tableau (Index 1, 2, 3, 4, 5).    
        displayImage.sprite = images[compteur];

        yield return new WaitForSeconds(0.5f);

        Flash_ChoixPlayer = compteur - 1;
        CheckStartNewGame();
    }
  
    /// <summary>
    /// Fonction bouton N"Reprendre la partie".
    /// </summary>
    public void DisplayTextResumeGame()
    {
        if (GameManager.Instance.G_language == 0)
        {
            resumeGameButton.text = "reprendre la partie";
        }
        else
        {
            resumeGameButton.text = "resume game";
        }
    }

    /// <summary>
    /// Vérifier si le jeux peux démarrer suite à la demande de l'utilisateur.
    /// </summary>
    public void CheckStartNewGame()
    {
        if (CheckIfToggleGroupIsValid() && Flash_ChoixPlayer > -1)
        {
            GameManager.Instance.G_ChoixPlayer = Flash_ChoixPlayer;
            GameManager.Instance.G_PartieEnCours = false;
            Transition.StartNewGame(1);
        }
    }    

    /// <summary>
    /// Check si au moins un toggle est activé.
    /// </summary>
    /// <returns>new_bool</returns>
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

    /// <summary>
    /// Fonction de changement de valeur dans G_NbPlayer
    /// </summary>
    /// <param name="CheckNbPlayer">Le chiffre fonction de l'index de celui qui a été clické.</param>
    public void ChangeNbPlayer(int CheckNbPlayer)
    {        
        GameManager.Instance.G_NbPlayer = CheckNbPlayer;                    // GameManager nombre de joueur
    } 
    
    /// <summary>
    /// Fonction de traitement des Toggle Lock.
    /// </summary>
    public void ValideToggle()
    {
        foreach (Toggle toggle in nbPlayersGroup.GetComponentsInChildren<Toggle>())
        {
            toggle.interactable = true;
            Transform background1 = toggle.transform.Find("Background");
            background1.GetComponent<Image>().color = new Color(1, 1, 1, 1);

            if (toggle.name == "Toggle_3" && GameManager.Instance.G_XP < 10)
            {
                toggle.interactable = false;
                Transform background = toggle.transform.Find("Background");
                Image image = background.GetComponent<Image>();
                if (image != null)
                {
                    image.color = new Color(0.5f,0.5f,0.5f,1);
                }
            }

            if (toggle.name == "Toggle_4" && GameManager.Instance.G_XP < 60)
            {
                toggle.interactable = false;
                Transform background = toggle.transform.Find("Background");
                Image image = background.GetComponent<Image>();
                if (image != null)
                {
                    image.color = new Color(0.5f, 0.5f, 0.5f, 1);
                }
            }
            
            if (toggle.name == "Toggle_5" && GameManager.Instance.G_XP < 100)
            {
                toggle.interactable = false;                
                Transform background = toggle.transform.Find("Background");
                Image image = background.GetComponent<Image>();
                if (image != null)
                {
                    image.color = new Color(0.5f, 0.5f, 0.5f, 1);
                }
            }
        }        
    }
}
