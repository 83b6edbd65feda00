/*
 * Drives the login and registration menu end to end. Each test builds a Game, sends it text
 * commands (click, type, toggle, key, call) that name scene objects by path, and checks panel
 * visibility, message texts and GameManager state. Through IClassFixture, xUnit shares one
 * ApiServer among all tests of the class, and tests assert on the request and reply strings it
 * reports through Received. Register and Login are internal static so that other tests can reuse
 * them: Register ends with the login panel shown again, while Login only sends the request and
 * leaves the waiting to its caller.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class AccountTests : IClassFixture<ApiServer>
{
    readonly ApiServer api;
    public AccountTests(ApiServer api) { this.api = api; }

    /// <summary>
    /// Both prefixes end in a slash so that a child name can be appended directly; TrimEnd('/')
    /// gives the panel itself, e.g. "Canvas_Menu/Login/login".
    /// </summary>
    const string Reg = "Canvas_Menu/Login/login_register/", Con = "Canvas_Menu/Login/login/";

    /// <summary>
    /// A null prefs argument is passed on unchanged to Game. The one-second wait runs before any
    /// command is sent.
    /// </summary>
    static Game Menu(string prefs = null)
    {
        var game = new Game(prefsFile: prefs);
        game.Wait(1f);
        return game;
    }

    /// <summary>
    /// Opens the register panel from the login panel's button, then fills pseudo, password,
    /// confirmation and email. It fails the calling test unless the login panel becomes active
    /// again, which the tests treat as a successful registration.
    /// </summary>
    internal static void Register(Game game, string pseudo, string email, string password)
    {
        game.Do("click " + Con + "Bouton_Register");
        game.Do($"type {Reg}Reg_Pseudo {pseudo}");
        game.Do($"type {Reg}Reg_Password {password}");
        game.Do($"type {Reg}Reg_Confirm {password}");
        game.Do($"type {Reg}Reg_Email {email}");
        game.Do("call Affiche_TextLogin.Appel_Register");
        Assert.True(game.Until(() => game.Find(Con.TrimEnd('/')).activeSelf, 10));
    }

    /// <summary>
    /// Sends the request without waiting for its outcome, so callers poll with Until for a message
    /// or a state change.
    /// </summary>
    internal static void Login(Game game, string email, string password)
    {
        game.Do($"type {Con}Con_Email {email}");
        game.Do($"type {Con}Con_Password {password}");
        game.Do("call Affiche_TextLogin.Appel_Connected");
    }

    static string Text(Game game, string path) => game.Find<TMP_Text>(path).text;

    [Fact]
    public void RegisterChecksFieldsRefusesAUsedEmailAndSwitchesToLogin()
    {
        using var game = Menu();
        game.Do("click " + Con + "Bouton_Register");
        game.Do($"type {Reg}Reg_Password secret");
        game.Do($"type {Reg}Reg_Confirm other");
        game.Do("call Affiche_TextLogin.Appel_Register");
        Assert.Equal("Password différent !", Text(game, Reg + "infoBulleRegister"));
        Assert.True(game.Find(Reg + "bad").activeSelf);

        game.Do($"type {Reg}Reg_Confirm secret");
        game.Do("call Affiche_TextLogin.Appel_Register");
        Assert.Equal("Pseudo est vide !", Text(game, Reg + "infoBulleRegister"));
        Assert.False(game.Find(Reg + "bad").activeSelf);
        game.Do($"type {Reg}Reg_Pseudo Akira");
        game.Do("call Affiche_TextLogin.Appel_Register");
        Assert.Equal("Email est vide !", Text(game, Reg + "infoBulleRegister"));
        // An empty email also moves the selection to the email field.
        Assert.Equal(game.Find(Reg + "Reg_Email"), EventSystem.current.currentSelectedGameObject);
        game.Do($"type {Reg}Reg_Email akira@example.org");
        // A type command with no value clears the field, so password and confirmation are both
        // empty while still matching.
        game.Do($"type {Reg}Reg_Password");
        game.Do($"type {Reg}Reg_Confirm");
        game.Do("call Affiche_TextLogin.Appel_Register");
        Assert.Equal("Password est vide !", Text(game, Reg + "infoBulleRegister"));

        game.Do($"type {Reg}Reg_Password secret");
        game.Do($"type {Reg}Reg_Confirm secret");
        game.Do("call Affiche_TextLogin.Appel_Register");
        Assert.True(game.Until(() => game.Find(Con.TrimEnd('/')).activeSelf, 10));
        Assert.False(game.Find(Reg.TrimEnd('/')).activeSelf);

        // The register fields still hold the values just registered, so this second attempt reuses
        // the same email. The refusal is written into the email input's own text rather than into
        // the info bubble.
        game.Do("click " + Con + "Bouton_Register");
        game.Do("call Affiche_TextLogin.Appel_Register");
        Assert.True(game.Until(() => game.Find<TMP_InputField>(Reg + "Reg_Email").text == "email déjà utilisé", 10));
    }

    [Fact]
    public void LoginChecksFieldsAndCredentialsThenOpensTheMenu()
    {
        // The first game is disposed without quitting, and the second game's login with the same
        // account is expected to be refused as already connected.
        using (var game = Menu())
        {
            Register(game, "Bo", "bo@example.org", "pw1");
            game.Do("call Affiche_TextLogin.Appel_Connected");
            Assert.Equal("Email est vide !", Text(game, Con + "infoBulle"));
            game.Do($"type {Con}Con_Email bo@example.org");
            game.Do("call Affiche_TextLogin.Appel_Connected");
            Assert.Equal("Password est vide !", Text(game, Con + "infoBulle"));
            Login(game, "bo@example.org", "wrong");
            Assert.True(game.Until(() => Text(game, Con + "infoBulle") == "Identifiants invalides", 10));

            Login(game, "bo@example.org", "pw1");
            Assert.True(game.Until(() => !game.Find("Canvas_Menu/Login").activeSelf, 10));
            Assert.Equal("Bo", GameManager.Instance.BDD_pseudo);
            Assert.Equal(0, GameManager.Instance.G_XP);
            // After login the client is expected to send a heartbeat request that the fixture
            // answers with ok.
            Assert.True(game.Until(() => api.Received("heartbeat.php -> ok"), 10));
            Assert.True(game.Find("Canvas_Menu/Planches").activeSelf);
            // A short wait before reading the greeting that the transition panel fills in with the
            // pseudo.
            game.Wait(0.1f);
            Assert.Equal("Hello, Bo !", Text(game, "Canvas_Menu/Transition/pseudoJoueur"));
        }
        using (var again = Menu())
        {
            Login(again, "bo@example.org", "pw1");
            Assert.True(again.Until(() => Text(again, Con + "infoBulle") == "User déjà connecté", 10));
        }
    }

    [Fact]
    public void RememberMeLogsInByItselfAtTheNextStart()
    {
        // Keeps the first game's prefs file so that the second Game starts from the PlayerPrefs
        // saved with "remember me" on, including idJoueur.
        string prefs;
        using (var game = Menu())
        {
            Register(game, "Cy", "cy@example.org", "pw2");
            game.Do($"toggle {Con}toggleSouvenir on");
            Login(game, "cy@example.org", "pw2");
            Assert.True(game.Until(() => PlayerPrefs.HasKey("idJoueur"), 10));
            game.Do("call Bouton_Scale.QuitGame");
            Assert.True(game.Until(() => Engine.QuitRequested, 5));
            prefs = game.PrefsFile;
        }
        // No login is sent here: the pseudo must appear by itself, after which the login panel is
        // expected to be hidden.
        using var next = new Game(prefsFile: prefs);
        Assert.True(next.Until(() => GameManager.Instance.BDD_pseudo == "Cy", 10));
        next.Wait(1f);
        Assert.False(next.Find("Canvas_Menu/Login").activeSelf);
        Assert.Equal("Hello, Cy !", Text(next, "Canvas_Menu/Transition/pseudoJoueur"));
    }

    [Fact]
    public void ForgottenPasswordSendsTheMailAndClosesThePanel()
    {
        using var game = Menu();
        Register(game, "Di", "di@example.org", "pw3");
        // An unknown email must leave the forget panel open and must not show the sent message,
        // while the server reports the error.
        game.Do($"type {Con}Con_Email nobody@example.org");
        game.Do($"click {Con}Bouton_Forget");
        game.Do("click Canvas_Menu/Login/forget/Bouton_Oui");
        Assert.True(game.Until(() => api.Received("forgot_password.php -> error: Email inconnu"), 10));
        game.Wait(0.5f);
        Assert.NotEqual("Email envoyé !", Text(game, Con + "infoBulle"));
        Assert.True(game.Find("Canvas_Menu/Login/forget").activeSelf);

        game.Do($"type {Con}Con_Email di@example.org");
        game.Do($"click {Con}Bouton_Forget");
        // Opening the forget panel copies the login email into Reset_Email.
        Assert.Equal("di@example.org", game.Find<TMP_InputField>("Canvas_Menu/Login/forget/Reset_Email").text);
        game.Do("click Canvas_Menu/Login/forget/Bouton_Oui");
        Assert.True(game.Until(() => Text(game, Con + "infoBulle") == "Email envoyé !", 10));
        Assert.False(game.Find("Canvas_Menu/Login/forget").activeSelf);
        Assert.True(api.Received("forgot_password.php -> ok"));
    }

    [Fact]
    public void PasswordsShowAndHideAndTabMovesBetweenFields()
    {
        using var game = Menu();
        var password = game.Find<TMP_InputField>(Con + "Con_Password");
        // Each call flips the login password field between Password and Standard content. The
        // variant taking 2 acts on the confirmation field of the register panel.
        game.Do("call Affiche_TextLogin.ConTogglePasswordVisibility");
        Assert.Equal(TMP_InputField.ContentType.Standard, password.contentType);
        game.Do("call Affiche_TextLogin.ConTogglePasswordVisibility");
        Assert.Equal(TMP_InputField.ContentType.Password, password.contentType);
        game.Do("call Affiche_TextLogin.TogglePasswordVisibility 2");
        Assert.Equal(TMP_InputField.ContentType.Standard, game.Find<TMP_InputField>(Reg + "Reg_Confirm").contentType);

        game.Find<TMP_InputField>(Con + "Con_Email").ActivateInputField();
        // Tab moves the selection from email to password and back again. Each wait lets the key
        // take effect before the selection is read.
        game.Do("key Tab");
        game.Wait(0.05f);
        Assert.Equal(password.gameObject, EventSystem.current.currentSelectedGameObject);
        game.Do("key Tab");
        game.Wait(0.05f);
        Assert.Equal(game.Find(Con + "Con_Email"), EventSystem.current.currentSelectedGameObject);
    }

    /// <summary>
    /// Unlike the disposed game in the login test, quitting logs out on the server first, so a new
    /// game can then log in with the same account.
    /// </summary>
    [Fact]
    public void QuitLogsOutThenEndsTheGame()
    {
        using (var game = Menu())
        {
            Register(game, "Eo", "eo@example.org", "pw4");
            Login(game, "eo@example.org", "pw4");
            Assert.True(game.Until(() => GameManager.Instance.BDD_pseudo == "Eo", 10));
            game.Do("call Bouton_Scale.QuitGame");
            Assert.True(game.Until(() => Engine.QuitRequested, 3f));
            Assert.True(game.Logged("Déconnexion réussie !"));
            Assert.True(api.Received("logout.php -> ok"));
        }
        using var again = Menu();
        Login(again, "eo@example.org", "pw4");
        Assert.True(again.Until(() => GameManager.Instance.BDD_pseudo == "Eo", 10));
    }
}
