using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Transition : MonoBehaviour
{
    [Header("Transition")]
    [SerializeField]
    private Animator Boutons_Ronds;                     // Animator des boutons ronds du milieu.
    [SerializeField]
    private Animator Gogyo;                             // Animator du Icon Gogyo.
    [SerializeField]
    private Animator Affiche;                           // Animator Pop-up représentant les personnages.
    [SerializeField]
    private Animator Boutons_Ronds_Back;                // Animator des boutons ronds presence Background.
    [SerializeField]
    private Animator Transitions;                       // Animator Transition_Out du menu.
    [SerializeField]                                    
    private GameObject Planches;                        // Planches Parchemin.
    [SerializeField]                                    
    private GameObject Solo;                            // Canvas Solo.
    [SerializeField]                                    
    private GameObject Bloc_Texte;                      // Texte du menu.
    [SerializeField]
    private GameObject Bloc_Txt_PRINT;                  // Texte Planche Parchemin.

    [Header("Multi")]
    [SerializeField]
    private Button button_Multi;                        // Bouton Multijoueur
    [SerializeField]
    private GameObject cache_Multi;                     // Cache Multijoueur
        
    [Header("Pseudo")]
    public TextMeshProUGUI pseudoJoueur;                // Variable Pseudo Joueur
    public Image imageAffichee;                         // Image à modifier

    private string imageHashSauvegarde;                 // Hash de l'image sauvegardée
    private DateTime dateAffichage;                     // Date de sauvegarde
    private int joursAffichage = 1; // Image spéciale généré tout les X jours
    

    /// <summary>
    /// Chargement des données de l'image spéciale et initialisation du menu.
    /// </summary>
    private void Start()
    {
        imageHashSauvegarde = PlayerPrefs.GetString("HashImage", "");
        // A missing key falls back to the DateTime.MinValue text; if parsing fails, TryParse also
        // leaves DateTime.MinValue.
        DateTime.TryParse(PlayerPrefs.GetString("DateAffichage", DateTime.MinValue.ToString()), out dateAffichage);
        
        StartCoroutine(VerifierImageSpecial());

        // Mode flags and menu music are reset only when no game is in progress, so a game being
        // resumed keeps its flags.
        if (!GameManager.Instance.G_PartieEnCours)                                  // Verification d'une partie en cours.
        {
            GameManager.Instance.G_Victory = false;
            GameManager.Instance.G_Secret = false;
            GameManager.Instance.G_Extrem = false;
            GameManager.Instance.G_Multi = false;
            GestionMusicsSounds.Instance.LanceMusic();
        }        
    }    

    /// <summary>
    /// Action pendant la durée d'affichage de la scene.
    /// </summary>
    private void Update()
    {   
        // Checked every frame so Multi unlocks as soon as XP reaches 400; the enabled test makes
        // this a one-time change.
        if(GameManager.Instance.G_XP >= 400 && button_Multi.enabled == false)
        {
            button_Multi.enabled = true;
            cache_Multi.SetActive(false);
        }
        
        // The label is rewritten only when the name is missing from it, not on every frame.
        if (!pseudoJoueur.text.Contains(GameManager.Instance.BDD_pseudo))
        {
            pseudoJoueur.text = "Hello, " + GameManager.Instance.BDD_pseudo + " !";
        }
    }

    /// <summary>
    /// Peut servir d'entraînement.
    /// </summary>
    /// <param name="soundIndex">Index de la Sound à partir du tableau Sounds</param>
    public void FauxPlaySound(int soundIndex)
    {
        GestionMusicsSounds.Instance.PlaySound(soundIndex);
    }

    /// <summary>
    /// Reprendre la partie avec les argument sauvegardés dans GameManager.
    /// </summary>
    public void ResumeGame()
    {
        if (GameManager.Instance.G_PartieEnCours)
        {
            // Resuming loads scene 1 through the same path as a new solo game.
            StartNewGame(1);
        }
    }

    /// <summary>
    /// Démarrer une nouvelle partie.
    /// </summary>
    /// <param name="level">Argument correspondant à l'index de la scene NewGame.unity.</param>
    public void StartNewGame(int level)
    {
        Planches.SetActive(false);
        Bloc_Txt_PRINT.SetActive(false);
        Bloc_Texte.SetActive(false);
        Solo.SetActive(false);
        Transitions.Play("Transition_Out Animation");                       // Transitions.

        // The four coroutines run side by side, and LoadLevel is called right away without waiting
        // for them.
        StartCoroutine(PlayAnimationAndWait(Gogyo, "On_Off"));                        // On_Off icon Gogyo.
        StartCoroutine(PlayAnimationAndWait(Boutons_Ronds, "Cache"));                       // Cache Boutons_Ronds.
        StartCoroutine(PlayAnimationAndWait(Boutons_Ronds_Back, "Back_Off"));                    // Cache Backround.
        StartCoroutine(PlayAnimationAndWait(Affiche, "On_Off"));                            // Cache Affiches.

        GameManager.Instance.LoadLevel(level);                              // Scene NewGame.
    }

    /// <summary>
    /// Démarrer une nouvelle partie en mode Multijoueur.
    /// </summary>
    public void StartMulti()
    {
        Debug.Log("XP : " + GameManager.Instance.G_XP);

        // Same 400 XP threshold that unlocks the button in Update.
        if (GameManager.Instance.G_XP >= 400)
        {
            GameManager.Instance.G_Multi = true;                      // Mode multijoueur
            GameManager.Instance.G_PartieEnCours = false;             // Permet de lancer une nouvelle partie sur l'UI

            StartNewGame(2);                                          // Scene NewGame.
        }
    }   

    /// <summary>
    /// Permettre le lancement des animations.
    /// </summary>
    /// <param name="animator">Animator concerné.</param>
    /// <param name="animationName">animation à changer.</param>
    private IEnumerator PlayAnimationAndWait(Animator animator, string animationName)
    {
        animator.SetTrigger(animationName);                               
        // Waits until the state has played once through (normalizedTime reaches 1) and no
        // transition is running on layer 0.
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        while (stateInfo.normalizedTime < 1f || animator.IsInTransition(0))
        {
            yield return null;
            stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        }
    }

    /// <summary>
    /// Vérification et téléchargement d'une nouvelle image.
    /// </summary>
    private IEnumerator VerifierImageSpecial()
    {        
        // Charger les données de PlayerPrefs
        string hashSauvegarde = PlayerPrefs.GetString("HashImage", "");
        string dateStr = PlayerPrefs.GetString("DateAffichage", "");
        DateTime dateSauvegardee = DateTime.MinValue;

        if (!string.IsNullOrEmpty(dateStr))
        {
            DateTime.TryParse(dateStr, out dateSauvegardee);
        }

        // Télécharger l'image spéciale
        using UnityWebRequest www = UnityWebRequest.Get("https://menu-content.example/special/special.png");
        // The using declaration disposes the request when the coroutine ends.
        yield return www.SendWebRequest();

        if (www.result == UnityWebRequest.Result.Success)
        {
            byte[] imageData = www.downloadHandler.data;
            // Used only to detect a changed image: the Base64 text (a 4-byte file gives 8
            // characters) is hashed and stored as a decimal string.
            string hashTelechargee = Convert.ToBase64String(imageData).GetHashCode().ToString();

            if (hashTelechargee != hashSauvegarde)
            {
                // Nouvelle image spéciale détectée
                PlayerPrefs.SetString("HashImage", hashTelechargee);
                // Written with the current culture's format and read back with TryParse under the
                // same culture.
                PlayerPrefs.SetString("DateAffichage", DateTime.Now.ToString());
                PlayerPrefs.Save();

                imageAffichee.color = new Color(1, 1, 1, 1);
                yield return AfficherImageSpecial(imageData);
            }
            else
            {
                // Vérifier si l'image doit toujours être affichée
                DateTime maintenant = DateTime.Now;
                // With joursAffichage = 1, 23 hours since the save (0.96 days) still shows the
                // image, and 25 hours (1.04 days) does not.
                if ((maintenant - dateSauvegardee).TotalDays <= joursAffichage)
                {
                    // L'image doit toujours être affichée
                    imageAffichee.color = new Color(1, 1, 1, 1);
                    yield return AfficherImageSpecial(imageData);
                }
            }

            // dateSauvegardee is the date read at the start of this run, so right after a new
            // image it is the previous save date. MinValue means none was saved.
            if (dateSauvegardee != DateTime.MinValue)
            {
                Debug.Log($"Image affichée depuis le : {dateSauvegardee.ToString("dd/MM/yyyy HH:mm")}");
            }
        }
        else
        {
            Debug.Log("Erreur téléchargement image");
            // Alpha 0 hides the image. Both success branches set alpha back to 1 before showing
            // it.
            imageAffichee.color = new Color(1, 1, 1, 0); // Rendre transparent en cas d'échec
        }
    }    

    /// <summary>
    /// Changer la couleur de l'image et l'afficher.
    /// </summary>
    private IEnumerator AfficherImageSpecial(byte[] imageData)
    {
        // 2x2 is only a starting size. LoadImage resizes the texture to the decoded image, so the
        // rect below uses the size after loading.
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(imageData);

        imageAffichee.sprite = Sprite.Create(
            texture,
            new Rect(0, 0, texture.width, texture.height),
            new Vector2(0.5f, 0.5f)
        );

        // Waits one frame so the caller's yield resumes after the sprite is assigned.
        yield return null;
    }
    
}
