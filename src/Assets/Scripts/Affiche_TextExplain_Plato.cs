/*
 * Shows a timed help overlay on the board, picking one of three canvases from the GameManager mode
 * flags: the secret flag is checked before the extreme flag, and the default canvas is used
 * otherwise. Opening stops any earlier timer, activates the canvas and starts ShowMessage.
 * ShowMessage fills that canvas's texts in French or English, waits eight seconds and hides it
 * through CacheTextExplain. Both public methods share the isActive flag, so a second call while
 * the overlay is open hides it instead.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class Affiche_TextExplain_Plato : MonoBehaviour
{
    [Header("Gogyo")]
    [SerializeField]private TextMeshProUGUI X1_Txt;
    [SerializeField]private TextMeshProUGUI X2_Txt;
    [SerializeField]private TextMeshProUGUI X3_Txt;
    [SerializeField]private TextMeshProUGUI X4_Txt;
    [SerializeField]private TextMeshProUGUI X5_Txt;
    [SerializeField]private TextMeshProUGUI X6_Txt;
    /// <summary>
    /// Canvas used when neither secret nor extreme mode is set; its texts are X1_Txt to X6_Txt.
    /// </summary>
    [SerializeField]private GameObject Canvas_Explain;
    [Header("Secret")]
    [SerializeField]private TextMeshProUGUI S1_Txt;
    [SerializeField]private TextMeshProUGUI S2_Txt;
    [SerializeField]private TextMeshProUGUI S3_Txt;
    [SerializeField]private TextMeshProUGUI S4_Txt;
    /// <summary>
    /// Secret-mode canvas holding S1_Txt to S4_Txt.
    /// </summary>
    [SerializeField]private GameObject Canvas_Explain_Secret;
    [Header("Secret")]
    [SerializeField]private TextMeshProUGUI E1_Txt;
    [SerializeField]private TextMeshProUGUI E2_Txt;
    [SerializeField]private TextMeshProUGUI E3_Txt;
    [SerializeField]private TextMeshProUGUI E4_Txt;
    /// <summary>
    /// Extreme-mode canvas holding E1_Txt to E4_Txt.
    /// </summary>
    [SerializeField]private GameObject Canvas_Explain_Extrem;
    
    /// <summary>
    /// True while an overlay is shown; flipped by DisplayTextExplain and forced false by
    /// CacheTextExplain.
    /// </summary>
    bool isActive;
    /// <summary>
    /// Handle of the latest ShowMessage run, kept so that reopening can stop the old eight-second
    /// timer, which would otherwise hide the new overlay early.
    /// </summary>
    Coroutine messageRoutine;
    public void DisplayTextExplain()
    {
        // Each call flips the state: a first call opens, the next closes, and so on.
        isActive = !isActive;

        if (isActive)
        {
            if (messageRoutine != null)
            {
                StopCoroutine(messageRoutine);
            }

            // Secret is tested before extreme, the same order as in CacheTextExplain and
            // ShowMessage, so the canvas that is shown is also the one filled and later hidden.
            if (GameManager.Instance.G_Secret)
            {
                Canvas_Explain_Secret.SetActive(isActive);
            }
            else if (GameManager.Instance.G_Extrem)
            {
                Canvas_Explain_Extrem.SetActive(isActive);
            }
            else
            {
                Canvas_Explain.SetActive(isActive);
            }
            // The coroutine runs up to its first yield inside StartCoroutine, so the texts are
            // written in the same frame the canvas appears.
            messageRoutine = StartCoroutine(ShowMessage());
        }
        else
        {
            CacheTextExplain();
        }
    }

    /// <summary>
    /// Hides the canvas for the current mode; resetting isActive means the next DisplayTextExplain
    /// opens again rather than closing.
    /// </summary>
    public void CacheTextExplain()
    {
        isActive = false;
        if (GameManager.Instance.G_Secret)
        {
              Canvas_Explain_Secret.SetActive(isActive);
        }
        else if (GameManager.Instance.G_Extrem)
        {
              Canvas_Explain_Extrem.SetActive(isActive);
        }
        else
        {
              Canvas_Explain.SetActive(isActive);
        }
    }

    IEnumerator ShowMessage()
    {
        if (GameManager.Instance.G_Secret){

            // G_language 0 selects French; any other value gives English.
            if(GameManager.Instance.G_language == 0){
                S1_Txt.text = "Dans ce mode de jeu, le joueur a un objectif secret excluant son élément de départ.\r\n";
                S2_Txt.text = "À chaque chakra récupéré sur le plateau, un bouton \"bonus\" peut apparaître, vous permettant de découvrir l'objectif d'un adversaire.";
                S3_Txt.text = "Vous devez toujours récupérer 5 chakras mais condensé sur 3 ou 4 éléments.";
                S4_Txt.text = "Le bouton \"secret\" vous permet de connaître votre objectif secret.";
            }else
            {
                S1_Txt.text = "In this game mode, the player has a secret objective that excludes his starting element.";
                S2_Txt.text = "For each chakra recovered on the board, a \"bonus\" button may appear, allowing you to discover an opponent's objective.";
                S3_Txt.text = "You still need to recover 5 chakras, but condensed into\r\n3 or 4 elements.";
                S4_Txt.text = "The “secret” button lets you know your secret goal.";
            }
        }else if (GameManager.Instance.G_Extrem){
            if(GameManager.Instance.G_language == 0){
                E1_Txt.text = "Dans ce mode de jeu, chaque chakra a une valeur cachée de 1, 2 ou 3.";
                E2_Txt.text = "Capture : obtenir la plus faible valeur.\r\nEchange : donner votre plus haute valeur et obtenir la plus faible.";
                E3_Txt.text = "Pour gagner, le total de valeur de vos chakras ne doit pas dépasser 9 !";
                E4_Txt.text = "Restitution : replacer la plus haute valeur.\r\nHelp : placer le senseï sur votre socle, afin d'utiliser\r\n\"double chakras\".";
            }else
            {
                E1_Txt.text = "In this game mode, each chakra has a hidden value of 1, 2 or 3.";
                E2_Txt.text = "Capture: obtain the lowest value.\r\nEchange: give your highest value and get the lowest.\r\n\r\n";
                E3_Txt.text = "To win, the total value of your chakras must not\r\nexceed 9!";
                E4_Txt.text = "Restitution: replace the highest value.\r\nHelp: place the sensei on your base to use\r\n\"double chakras\".";
            }
        }else{
            if(GameManager.Instance.G_language == 0){
                X1_Txt.text = "Socles de\r\nvos adversaires.";
                X2_Txt.text = "Votre socle :\r\nAu moins 1 chakra / élément et vous gagnez la partie !";
                X3_Txt.text = "Points par tour + nb cartes.";
                X4_Txt.text = "la carte que vous\r\navez sélectionné.";
                X5_Txt.text = "Pour une meilleure vision, \r\neffectuer une rotation du plateau.";
                X6_Txt.text = "Coups spéciaux.";
            }else
            {
                X1_Txt.text = "Your adversaries' bases.";
                X2_Txt.text = "Your base:\r\nAt least 1 chakra/element and you win the game!";
                X3_Txt.text = "Points / turn + nb of cards.";
                X4_Txt.text = "the card you have\r\nselected.";
                X5_Txt.text = "For a better view, \r\nrotate the game board.";
                X6_Txt.text = "Special moves.";
            }
        }

        // The overlay stays for eight seconds unless a reopen stops this coroutine first.
        yield return new WaitForSeconds(8f);

        CacheTextExplain();
    }
}
