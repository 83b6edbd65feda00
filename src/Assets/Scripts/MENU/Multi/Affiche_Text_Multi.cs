/*
 * Fills the multiplayer menu's labels in French or English and shows a timed help panel. Start
 * picks the label text from GameManager.Instance.G_language. DisplayTextExplain flips isActive:
 * when it turns on, it cancels any pending ShowMessage routine, shows the canvas and starts a new
 * routine. That routine writes the seven help blocks in the current language and hides the panel
 * after 25 seconds through CacheTextExplain. OpenURL opens one of the addresses set in the
 * inspector, chosen by index.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class Affiche_Text_Multi : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI nbJoueurs;                      // Bloc Texte nbJoueurs.
    [SerializeField]
    private TextMeshProUGUI hote;                           // Bloc Texte hote.
    [SerializeField]
    private TextMeshProUGUI discord;                        // Bloc Texte Discord.

    [Header("Explain Multi")]
    [SerializeField]
    private TextMeshProUGUI E0_Txt;                        // Bloc Texte du canvas "Explain Multi".
    [SerializeField]                                   
    private TextMeshProUGUI E1_Txt;                        // Bloc Texte du canvas "Explain Multi".
    [SerializeField]                                   
    private TextMeshProUGUI E2_Txt;                        // Bloc Texte du canvas "Explain Multi".
    [SerializeField]                                   
    private TextMeshProUGUI E3_Txt;                        // Bloc Texte du canvas "Explain Multi".
    [SerializeField]                                   
    private TextMeshProUGUI E4_Txt;                        // Bloc Texte du canvas "Explain Multi".
    [SerializeField]                                   
    private TextMeshProUGUI E5_Txt;                        // Bloc Texte du canvas "Explain Multi".
    [SerializeField]                                   
    private TextMeshProUGUI E6_Txt;                        // Bloc Texte du canvas "Explain Multi".
    [SerializeField]
    private GameObject Canvas_Explain_Multi;                // Canvas "Explain Multi".

    [Header("Adresse Site")]
    [SerializeField]
    private string[] url;                                   // Site site
    /// <summary>
    /// Tracks whether the help canvas is shown; CacheTextExplain resets it to false, so the next
    /// DisplayTextExplain call opens the panel again instead of closing it.
    /// </summary>
    private bool isActive;                                  // Gestion on/off.
    /// <summary>
    /// Keeps the running auto-hide routine so that reopening can cancel the old timer; otherwise an
    /// earlier routine could hide a freshly reopened panel before its own 25 seconds ran out.
    /// </summary>
    private Coroutine showMessageRoutine;                   // Minuterie d'affichage en cours.

    /// <summary>
    /// Contenu des textes.
    /// </summary>
    private void Start()
    {
        // Language 0 selects French; every other value falls through to English.
        if (GameManager.Instance.G_language == 0)
        {
            nbJoueurs.text = "Nombre de Joueurs";
            hote.text = "Hôte";
            discord.text = "Trouver des adversaires sur notre Discord !";
        }
        else
        {
            nbJoueurs.text = "Number of players";
            hote.text = "Host";
            discord.text = "Find opponents on our Discord!";
        }
    }

    /// <summary>
    /// Ouvrir le site d'explication du mode Multijoueur.
    /// </summary>
    /// <param name="num">Url</param>
    public void OpenURL(int num)
    {
        // num indexes the serialized url array; an index outside its length throws
        // IndexOutOfRangeException and nothing is opened.
        Application.OpenURL(url[num]);
    }

    /// <summary>
    /// Afficher l'explication du mode Multijoueur.
    /// </summary>
    public void DisplayTextExplain()
    {
        // Calls alternate: the first shows the panel, the second hides it, the third shows it
        // again.
        isActive = !isActive;

        if(isActive == true)
        {
            // Cancels the previous timer before starting a new one, so each opening gets the full
            // 25 seconds.
            if (showMessageRoutine != null) StopCoroutine(showMessageRoutine);
            Canvas_Explain_Multi.SetActive(isActive);
            showMessageRoutine = StartCoroutine(ShowMessage());
        }
        else
        {
            // Closing by hand does not stop the running routine; when it later fires,
            // CacheTextExplain only sets the hidden state again.
            CacheTextExplain();
        }
    }

    /// <summary>
    /// Masquer l'explication du mode Multijoueur.
    /// </summary>
    public void CacheTextExplain()
    {
        isActive = false;
        Canvas_Explain_Multi.SetActive(isActive);
    }


    /// <summary>
    /// The texts are rewritten at every opening, so a language change shows up the next time the
    /// panel opens.
    /// </summary>
    private IEnumerator ShowMessage()
    {
        if(GameManager.Instance.G_language == 0)
        {
            E0_Txt.text = "Tous les joueurs installent ZeroTier sur leur plateforme :";
            E1_Txt.text = "1) L'hôte va sur le site afin de créer un Network free :\r\n3) Il entre à l'intérieur afin de transmettre le “Network ID” à ses partenaires de jeu.";
            E2_Txt.text = "3) Les clients entrent cet “ID” dans l'application ZeroTier installée sur leur machine.";
            E3_Txt.text = "4) Lorsque le nombre de joueurs est atteint sur la page internet ZeroTier, l'hôte sélectionne et \"Authorize\" toutes les lignes de connexion.\r\n5) Il envoie, à tous les clients, l'adresse \"IP\" indiquée sur la ligne : \"Managed IPs\"";
            E4_Txt.text = "Tous les joueurs entrent la même adresse \"IP\".";
            E5_Txt.text = "6) L'hôte entre le nombre de joueurs, clique sur le bouton \"HÔTE\". Il sélectionne le mode de jeu, puis attend les Clients.";
            E6_Txt.text = "7) Les clients peuvent alors cliquer sur le bouton \"CLIENT\" pour lancer la partie.";
        }
        else
        {
            E0_Txt.text = "All players install ZeroTier on their platform:";
            E1_Txt.text = "1) The host goes to the site to create a Network free:\r\n3) He goes inside to transmit the “Network ID” to his game partners.";
            E2_Txt.text = "3) Clients enter this “ID” into the ZeroTier application installed on their machine.";
            E3_Txt.text = "4) When the number of players has been reached on the ZeroTier web page, the host selects and “Authorizes” all connection lines.\r\n5) It sends, to all clients, the “IP” address indicated on the line: “Managed IPs”.";
            E4_Txt.text = "All players enter the same \"IP\" address.";
            E5_Txt.text = "6) The host enters the number of players, clicks on the “HOST” button. He selects the game mode, then waits for the Clients.";
            E6_Txt.text = "7) Clients can then click on the “CLIENT” button to start the game.";
        }

        // WaitForSeconds counts scaled time, so while Time.timeScale is 0 the panel stays open.
        yield return new WaitForSeconds(25);
        // Hides the panel and resets isActive, so a later click starts a fresh opening.
        CacheTextExplain();
    }
}
