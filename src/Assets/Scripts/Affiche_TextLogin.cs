/*
 * Drives the login, registration and password-reset forms. It localizes their labels, checks
 * fields before starting GameManager's Login, Register and ResetPassword coroutines, and reacts to
 * the integer code each coroutine passes back. Reg_inputField is read as username, password,
 * password confirmation and email at indices 0 to 3. Con_inputField is read as email and password
 * at indices 0 and 1. Success handlers switch which panels are shown, while failures show a
 * message in infoBulle or infoBulleRegister or write into the email field. Tab moves focus forward
 * through either array.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using Unity.Netcode;
using Unity.Collections;
using UnityEngine.UI;

public class Affiche_TextLogin : MonoBehaviour
{
    [Header("Login")]
    [SerializeField] TextMeshProUGUI plancheLogin;
    [SerializeField] TextMeshProUGUI pseudoPlaceholder;
    [SerializeField] TextMeshProUGUI passwordPlaceholder;
    [SerializeField] TextMeshProUGUI remember;
    [SerializeField] TextMeshProUGUI buttonRegister;
    [SerializeField] TextMeshProUGUI infoBulle;
    [SerializeField] Toggle toggleSouvenir;

    [Header("Register")]
    [SerializeField] TextMeshProUGUI plancheRegister;
    [SerializeField] TextMeshProUGUI pseudo2Placeholder;
    [SerializeField] TextMeshProUGUI password2Placeholder;
    [SerializeField] TextMeshProUGUI passwordconfirmPlaceholder;
    [SerializeField] TextMeshProUGUI emailPlaceholder;
    /// <summary>
    /// Warning object shown while the two register passwords differ. It is hidden again once they
    /// match or the form passes every check.
    /// </summary>
    [SerializeField] GameObject bad;
    [SerializeField] TextMeshProUGUI infoBulleRegister;

    [Header("InputFiel_Register")]
    [SerializeField] TMP_InputField[] Reg_inputField;

    [Header("InputFiel_Connected")]
    [SerializeField] TMP_InputField[] Con_inputField;

    [Header("Reset_Password")]
    [SerializeField] TMP_InputField Reset_inputField;

    [Header("Forget")]
    [SerializeField] GameObject forget;
    [SerializeField] TextMeshProUGUI forget_oui;
    [SerializeField] TextMeshProUGUI forget_non;
    [SerializeField] TextMeshProUGUI forget_question;

    [Header("Form")]
    [SerializeField] GameObject login;
    [SerializeField] GameObject login_register;

    [Header("Animation")]
    [SerializeField] Animator Boutons_Ronds;
    [SerializeField] Animator Boutons_Ronds_Back;
    [SerializeField] GameObject Planches;
    [SerializeField] GameObject Bloc_Texte;
    [SerializeField] GameObject loginAll;
    [SerializeField] GameObject itemlogin;


    /// <summary>
    /// Scratch value shared by both toggle methods: it is true when the clicked field was masked
    /// just before the click.
    /// </summary>
    private bool isVisible = false;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // The selection is read once before both loops. A field moved to by the register loop
            // is not found again by the connection loop, so one Tab press moves focus only one
            // step.
            GameObject currentSelected = EventSystem.current.currentSelectedGameObject;
            for (int i = 0; i < Reg_inputField.Length; i++)
            {
                // Vérifie si l'input actuel est focalisé
                if (currentSelected == Reg_inputField[i].gameObject)
                {
                    // Calcule l'index de l'input suivant
                    int nextIndex = (i + 1) % Reg_inputField.Length;
                    // The modulo wraps the last field back to the first: with four register
                    // fields, Tab from index 3 selects index 0.
                    EventSystem.current.SetSelectedGameObject(Reg_inputField[nextIndex].gameObject);
                    break;
                }
            }
            for (int i = 0; i < Con_inputField.Length; i++)
            {
                // Vérifie si l'input actuel est focalisé
                if (currentSelected == Con_inputField[i].gameObject)
                {
                    // Calcule l'index de l'input suivant
                    int nextIndex = (i + 1) % Con_inputField.Length;
                    EventSystem.current.SetSelectedGameObject(Con_inputField[nextIndex].gameObject);
                    return; // Quitte la méthode après avoir changé l'input
                }
            }           
        }
    }

    /// <summary>
    /// Sets only the labels whose text differs by language, with 0 giving French and any other
    /// value English. The labels keep their last text until this runs again, so a language change
    /// needs another call.
    /// </summary>
    public void DisplayTextLogin()
    {
        if (GameManager.Instance.G_language == 0)
        {
            plancheLogin.text = "connexion";
            passwordPlaceholder.text = "mot de passe...";
            remember.text = "se souvenir de moi";
            buttonRegister.text = "enregistrement";

            plancheRegister.text = "enregistrement";
            password2Placeholder.text = "mot de passe...";
            passwordconfirmPlaceholder.text = "confirme mot de passe...";

            forget_oui.text = "OUI";
            forget_non.text = "NON";
            forget_question.text = "Lien pour réinitialiser votre mot de passe par mail ?";
        }
        else
        {
            plancheLogin.text = "login";
            passwordPlaceholder.text = "password...";
            remember.text = "remember me";
            buttonRegister.text = "registration";

            plancheRegister.text = "registration";
            password2Placeholder.text = "password...";
            passwordconfirmPlaceholder.text = "confirm password...";

            forget_oui.text = "YES";
            forget_non.text = "NO";
            forget_question.text = "Link to reset your password by email?";
        }
    }

    public void TogglePasswordVisibility(int num)
    {
        // num picks the register field, for example 1 for the password or 2 for its confirmation.
        // A masked field becomes plain text, and any other content type becomes masked.
        isVisible = Reg_inputField[num].contentType == TMP_InputField.ContentType.Password; // Inverse l'état du champ cliqué
        if (isVisible)
        {
            Reg_inputField[num].contentType = TMP_InputField.ContentType.Standard; // Affiche le mot de passe
        }
        else
        {
            Reg_inputField[num].contentType = TMP_InputField.ContentType.Password; // Cache le mot de passe
        }

        // Applique les changements
        Reg_inputField[num].ForceLabelUpdate();
    }

    public void ConTogglePasswordVisibility()
    {
        // Same toggle as above, fixed to the connection password at index 1.
        isVisible = Con_inputField[1].contentType == TMP_InputField.ContentType.Password; // Inverse l'état du champ cliqué
        if (isVisible)
        {
            Con_inputField[1].contentType = TMP_InputField.ContentType.Standard; // Affiche le mot de passe
        }
        else
        {
            Con_inputField[1].contentType = TMP_InputField.ContentType.Password; // Cache le mot de passe
        }

        // Applique les changements
        Con_inputField[1].ForceLabelUpdate();
    }

    /// <summary>
    /// Checks run in a fixed order: a password mismatch first, then an empty username, empty email
    /// and empty password. Each check after the mismatch stops at the first failure and focuses
    /// that field. Two empty passwords count as matching, so the empty-password check is what
    /// catches them.
    /// </summary>
    public void Appel_Register()
    {
        // Hides a warning left from an earlier mismatch once the two passwords agree.
        if (Reg_inputField[1].text == Reg_inputField[2].text && bad.activeSelf)
        {
            bad.SetActive(false);
        }
        if (Reg_inputField[1].text != Reg_inputField[2].text)
        {
            bad.SetActive(true);
            if (GameManager.Instance.G_language == 0)
            {
                infoBulleRegister.text = "Password différent !";
            }
            else
            {
                infoBulleRegister.text = "Different password!";
            }
        }
        else
        {
            if (string.IsNullOrEmpty(Reg_inputField[0].text))
            {
                EventSystem.current.SetSelectedGameObject(Reg_inputField[0].gameObject);
                if (GameManager.Instance.G_language == 0)
                {
                    infoBulleRegister.text = "Pseudo est vide !";
                }
                else
                {
                    infoBulleRegister.text = "Username is empty!";
                }
            }
            else if (string.IsNullOrEmpty(Reg_inputField[3].text))
            {
                EventSystem.current.SetSelectedGameObject(Reg_inputField[3].gameObject);
                if (GameManager.Instance.G_language == 0)
                {
                    infoBulleRegister.text = "Email est vide !";
                }
                else
                {
                    infoBulleRegister.text = "Email is empty!";
                }
            }
            else if (string.IsNullOrEmpty(Reg_inputField[1].text))
            {
                EventSystem.current.SetSelectedGameObject(Reg_inputField[1].gameObject);
                if (GameManager.Instance.G_language == 0)
                {
                    infoBulleRegister.text = "Password est vide !";
                }
                else
                {
                    infoBulleRegister.text = "Password is empty!";
                }
            }
            else
            {
                if (bad.activeSelf)
                {
                    bad.SetActive(false);
                }
                // Clears any earlier message before the request starts.
                infoBulleRegister.text = "";
                // Code 1 swaps back to the login form. Code 2 writes a notice into the email field
                // itself. Any other code leaves the form unchanged.
                StartCoroutine(GameManager.Instance.Register(Reg_inputField[0].text, Reg_inputField[1].text, Reg_inputField[3].text, success =>
                {
                    if (success == 1)
                    {
                        // Inscription réussie, déplace ou affiche un champ spécifique

                        login.SetActive(true);
                        login_register.SetActive(false);
                    }
                    else if (success == 2)
                    {
                        // The email field is focused with the caret at the start, then its typed
                        // address is replaced by the notice text.
                        Reg_inputField[3].ActivateInputField();
                        Reg_inputField[3].caretPosition = 0; // Replace le texte au début
                        if (GameManager.Instance.G_language == 0)
                        {
                            Reg_inputField[3].text = "email déjà utilisé";
                        }
                        else
                        {
                            Reg_inputField[3].text = "email already used";
                        }

                    }
                }));
            }
        }
    }

    /// <summary>
    /// Checks email, then password, stopping at the first empty field and focusing it.
    /// GameManager.Login starts only when both fields are filled.
    /// </summary>
    public void Appel_Connected()
    {
        if (string.IsNullOrEmpty(Con_inputField[0].text))
        {
            EventSystem.current.SetSelectedGameObject(Con_inputField[0].gameObject);
            Debug.Log("Le champ email est vide !");
            if (GameManager.Instance.G_language == 0)
            {
                infoBulle.text = "Email est vide !";
            }
            else
            {
                infoBulle.text = "Email is empty!";
            }
        }
        else if (string.IsNullOrEmpty(Con_inputField[1].text))
        {
            EventSystem.current.SetSelectedGameObject(Con_inputField[1].gameObject);
            Debug.Log("Le champ password est vide !");
            if (GameManager.Instance.G_language == 0)
            {
                infoBulle.text = "Password est vide !";
            }
            else
            {
                infoBulle.text = "Password is empty!";
            }
        }
        else
        {

            StartCoroutine(GameManager.Instance.Login(Con_inputField[0].text, Con_inputField[1].text, success =>
                {
                    if (success == 1)
                    {
                        // The remember-me choice is stored only after a successful login, through
                        // BDD_souvenir and Sauvegarde_Souvenir.
                        if (toggleSouvenir.isOn)
                        {
                            GameManager.Instance.BDD_souvenir = true;
                            GameManager.Instance.Sauvegarde_Souvenir();
                        }
                        // On success the whole login UI is hidden and the menu panels are shown,
                        // along with the On and Back_Off animator triggers.
                        Planches.SetActive(true);
                        Bloc_Texte.SetActive(false);
                        itemlogin.SetActive(false);
                        Boutons_Ronds.SetTrigger("On");
                        Boutons_Ronds_Back.SetTrigger("Back_Off");
                        loginAll.SetActive(false);
                    }
                    else if (success > 1)
                    {
                        // Any failure code above 1 puts focus back on the email field. Only codes
                        // 2 and 3 also set a message, so a higher code leaves infoBulle as it was.
                        Con_inputField[0].ActivateInputField();
                        Con_inputField[0].caretPosition = 0; // Replace le texte au début
                        if (success == 2) 
                        {
                            if (GameManager.Instance.G_language == 0)
                            {
                                infoBulle.text = "Identifiants invalides";
                            }
                            else
                            {
                                infoBulle.text = "Invalid identifiers";
                            }
                        }
                        else if (success == 3)
                        {
                            if (GameManager.Instance.G_language == 0)
                            {
                                infoBulle.text = "User déjà connecté";
                            }
                            else
                            {
                                infoBulle.text = "User already logged in";
                            }
                        }
                    }
                }));
        }
    }

    /// <summary>
    /// Copies the email already typed on the login form into the reset form. The reset field stays
    /// unchanged when the login email is empty.
    /// </summary>
    public void Load_Reset()
    {
        Debug.Log("Email : " + Con_inputField[0].text);
        if (!string.IsNullOrEmpty(Con_inputField[0].text))
        {
            Reset_inputField.text = Con_inputField[0].text;
        }
    }
    /// <summary>
    /// Does nothing when the reset field is empty. On code 1 the confirmation appears in the login
    /// form's infoBulle and the forget panel closes; other codes change nothing.
    /// </summary>
    public void Appel_Reset()
    {
        if (!string.IsNullOrEmpty(Reset_inputField.text))
        {
            StartCoroutine(GameManager.Instance.ResetPassword(Reset_inputField.text, success =>
            {
                if (success == 1)
                {
                    if (GameManager.Instance.G_language == 0)
                    {
                        infoBulle.text = "Email envoyé !";
                    }
                    else
                    {
                        infoBulle.text = "Reset email sent!";
                    }
                    forget.SetActive(false);
                    }
                }));
        }
    }
}
