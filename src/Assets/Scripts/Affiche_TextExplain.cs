/*
 * Shows a panel of short descriptions for the main menu buttons and hides it again on a second
 * click or eight seconds after it appears. DisplayTextExplain flips a shared isActive flag. When
 * the flag turns on, it restarts the ShowMessage coroutine, which fills every label in the
 * language set by GameManager.G_language and then calls CacheTextExplain to reset the flag and
 * hide the panel. Two separate methods switch one linked button between interactable and not.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using UnityEngine.EventSystems;
using Unity.Netcode;
using System.Collections.Generic;
using Unity.Collections;
using UnityEngine.UI;

public class Affiche_TextExplain : MonoBehaviour
{

    [SerializeField] TextMeshProUGUI XP_Txt;
    [SerializeField] TextMeshProUGUI Param_Txt;
    [SerializeField] TextMeshProUGUI Credits_Txt;
    [SerializeField] TextMeshProUGUI Tuto_Txt;
    [SerializeField] TextMeshProUGUI Multi_Txt;
    [SerializeField] TextMeshProUGUI Solo_Txt;
    [SerializeField] TextMeshProUGUI Exit_Txt;

    [SerializeField] GameObject Canvas_Explain;

    [SerializeField] Button buttonToDisable; // Le bouton que tu veux dé/activer

    /// <summary>
    /// Tracks whether the panel is shown. CacheTextExplain sets it back to false, so the next click
    /// shows the panel again instead of hiding it.
    /// </summary>
    private bool isActive = false;

    private Coroutine messageCoroutine;

    // Désactive le bouton
    public void DisableTheButtonGogyo()
    {
        // Both button methods do nothing when no button is assigned in the Inspector.
        if (buttonToDisable != null)
        {
            buttonToDisable.interactable = false;  // Cela désactive le bouton
        }
    }

    // Active le bouton
    public void EnableTheButtonGogyo()
    {
        if (buttonToDisable != null)
        {
            buttonToDisable.interactable = true;  // Cela active le bouton
        }
    }

    public void DisplayTextExplain()
    {
        isActive = !isActive; // Inverse la variable à chaque clic

        if (isActive)
        {
            // Stopping the earlier coroutine keeps an older eight-second timer from hiding the
            // panel that this click has just reopened, for example after an on, off, on sequence
            // within eight seconds.
            if (messageCoroutine != null)
            {
                StopCoroutine(messageCoroutine); // Stoppe l'affichage du message
            }
            Canvas_Explain.SetActive(isActive); // Active l'affichage
            messageCoroutine = StartCoroutine(ShowMessage());
        }
        else
        {
            Canvas_Explain.SetActive(isActive); // Désactive l'affichage
        }
    }

    public void CacheTextExplain()
    {
        isActive = false; // Remet la variable à faux
        {
            Canvas_Explain.SetActive(isActive); // Désactive l'affichage
        }
    }

    private IEnumerator ShowMessage()
    {
        Canvas_Explain.SetActive(true);
        // Language 0 selects the French strings; any other value selects English.
        if (GameManager.Instance.G_language == 0)
        {
            XP_Txt.text = "Débloquer vite l'ensemble du jeu !";
            Param_Txt.text = "Gérer les paramètres techniques de votre jeu.";
            Credits_Txt.text = "information sur les divers créateurs du jeu.";
            Exit_Txt.text = "mettre fin à la partie.";
            Tuto_Txt.text = "Découvrir les règles du jeu.";
            Solo_Txt.text = "Jouer contre 1, 2, 3 ou 4 ordinateurs.";
            Multi_Txt.text = "Jouer en réseau contre d'autres joueurs.";      
        }
        else
        {
            XP_Txt.text = "Unlock the whole game fast!";
            Param_Txt.text = "Manage your game's technical parameters.";
            Credits_Txt.text = "information on the various game creators.";
            Exit_Txt.text = "end the game.";
            Tuto_Txt.text = "Discover the game's rules.";
            Solo_Txt.text = "Play against 1, 2, 3 or 4 computers.";
            Multi_Txt.text = "Network against other players.";  
        }
        // Hiding goes through CacheTextExplain rather than SetActive alone, so isActive also
        // returns to false and the next click opens the panel.
        yield return new WaitForSeconds(8);
        CacheTextExplain(); // Désactive l'affichage
    }
}
