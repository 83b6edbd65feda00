using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using Unity.Netcode;

public class Affiche_Text_Questionnaire : MonoBehaviour
{
    [Header("Textes")]
    [SerializeField]
    private TextMeshProUGUI afficheDisplay; // TextMeshProUI pour afficher la question
    [SerializeField]
    private TextMeshProUGUI blocDisplay; // TextMeshProUI pour afficher les reponse a choisr entre

    [Header("Groupes de toggles")]
    [SerializeField]
    private List<ToggleGroup> toggleGroups; // Liste des ToggleGroups du sondage

    [Header("Bouton de validation")]
    [SerializeField]
    private Button validateButton; // Bouton Valider à activer
    
    [Header("Simule Boutons")]
    [SerializeField]
    private Button bouton_back; // Bouton Back simule envoi (Pour ne pas pouvoir renvoyer plusieurs fois la requete)

    string[,] textAffiches = new string[,]
    {
        // question ouvert         
        {
            @"1) connaissez-vous un
site de financement paticipatif (kickstarter, ulule, gamefound) ?
  - oui          - non

2) avez-vous déjà participé à une campagne ?
  - oui          - non

3) aimeriez-vous voir gogyo sur vos tables afin de
jouer en famille ou entre amis ?
  - oui          - non",

            @"1) are you familiar
with a crowdfunding website (kickstarter,
ulule, gamefound)?
  - yes            - no

2) have you ever participated in a campaign?
  - yes            - no

3) would you like to see gogyo on your tables to play with family and
friends?
  - yes            - no",
        }
    };

    string[,] textBlocs = new string[,]
    {
        {
            @"    4) à quel prix aimeriez-vous acheter gogyo ?
  - 30€          - 35€          - 40€

    5) voulez-vous être prévenu du démarrage de la campagne pour gogyo ?
  - oui          - non",

            @"    4) what price would you like to pay for gogyo?\r\n  - 30$           - 35$           - 40$\r\n\r\n   5) would you like to be notified when the gogyo campaign
starts?\r\n  - yes            - no"
        }
    };

    private bool allSelected = true; // condition pour rendre possible la validation du formulaire (tous les champs sont remplis)
    private string[] result = new string[5];
    private UnityEngine.Events.UnityAction<bool> validationListener; // le même listener à chaque ouverture

    public void DisplayText(int index)
    {
        // Only the row is checked here; G_language is used as the column, so it must be 0 (French)
        // or 1 (English).
        if (index < 0 || index >= textAffiches.GetLength(0))
        {
            Debug.LogError("Index out of range.");
            return;
        }
        afficheDisplay.text = textAffiches[index, GameManager.Instance.G_language];
        blocDisplay.text = textBlocs[index, GameManager.Instance.G_language];
        
        // The delegate is cached so RemoveListener gets the same instance; a new lambda on each
        // call would not match, and listeners would pile up on every reopen.
        validationListener ??= delegate { ValidationButtonState(); };
        foreach (ToggleGroup group in toggleGroups)
        {
            foreach (Toggle toggle in group.GetComponentsInChildren<Toggle>())
            {
                // Ajouter un listener pour gérer l'état du bouton (une seule fois)
                toggle.onValueChanged.RemoveListener(validationListener);
                toggle.onValueChanged.AddListener(validationListener);
            }
        }
    }

    /// <summary>
    /// This runs on every toggle change. It stops at the first empty group, so result is only
    /// refreshed for the groups before it.
    /// </summary>
    private void ValidationButtonState()
    {
        allSelected = true;

        foreach (ToggleGroup group in toggleGroups)
        {
            if (!IsGroupSelected(group))
            {
                allSelected = false;
                break;
            }
        }

        validateButton.interactable = allSelected;
    }

    private bool IsGroupSelected(ToggleGroup group)
    {
        foreach (Toggle toggle in group.GetComponentsInChildren<Toggle>())
        {
            if (toggle.isOn)
            {
                // Each group's name must parse as an integer from 0 to 4, the slot in result;
                // anything else throws. The stored answer is the selected toggle's name.
                int indice = int.Parse(group.name.Trim());
                result[indice] = toggle.name.Trim();
                Debug.Log("Resultat : " + indice + " : " + result[indice]);
                return true; // Un bouton radio dans le groupe est sélectionné
            }
        }
        return false; // Aucun bouton radio n'est sélectionné dans le groupe
    }

    // Méthode à appeler lorsque le bouton "Valider" est cliqué
    public void ValidateButton()
    {
        // This mirrors validateButton.interactable, so a click is ignored while any group is
        // unanswered.
        if(allSelected)
        {
            // Envoyer donnée vers le serveur :
            if(GameManager.Instance.EstConnecteInternet())
            {
                Debug.Log("Je lance la coroutine form");
                // Neither coroutine is awaited, so the success message and the back click do not
                // depend on the server's response.
                StartCoroutine(GameManager.Instance.EnvoyerFormulaire(GameManager.Instance.BDD_id, result[0], result[1], result[2], result[3], result[4], response =>
                {
                    Debug.Log("Callback reçu : " + response);
                }));
                StartCoroutine(GameManager.Instance.RequestShare_form());  // message si réussi
                // The string must match SimulateClick's name. Firing back after 0.1 s closes the
                // form so the request cannot be sent twice.
                Invoke("SimulateClick", 0.1f);
            }
            else
            {
                StartCoroutine(GameManager.Instance.ClignoterBadConnexion());
            }
        }
    }

    public void SimulateClick()
    {
        if (bouton_back != null)
        {
            bouton_back.onClick.Invoke(); // Simule le clic
            Debug.Log("Clic simulé !");
        }
    }
}
