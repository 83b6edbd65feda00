/*
 * Menu features that depend on the API stub: the share bonus, the questionnaire and the special
 * image. Every test except the image test first registers and logs in a new account, so XP starts
 * at zero. Each test then checks the XP, the panel state, the logged URL or the server output. The
 * xUnit fixture gives one ApiServer to all tests in the class.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Ce que le menu tient du serveur : bonus de partage, questionnaire, image spéciale du jour.
public class BonusTests : IClassFixture<ApiServer>
{
    readonly ApiServer api;
    public BonusTests(ApiServer api) { this.api = api; }

    /// <summary>
    /// The email is built from the name, so each test uses a distinct name to get a fresh account
    /// on the shared server. The wait ensures the login response has been applied before the test
    /// goes on.
    /// </summary>
    static Game LoggedIn(string name)
    {
        var game = new Game();
        game.Wait(1f);
        AccountTests.Register(game, name, name + "@example.org", "pw");
        AccountTests.Login(game, name + "@example.org", "pw");
        Assert.True(game.Until(() => GameManager.Instance.BDD_pseudo == name, 10));
        return game;
    }

    [Fact]
    public void ShareBonusAddsTenXpOncePerNetworkThenClosesThePanel()
    {
        using var game = LoggedIn("Fa");
        game.Do("click Canvas_Menu/Bouton_XP");
        game.Do("call Affiche_Text_XP.Display_fb");
        var fb = game.Find<Button>("Canvas_Menu/Panel_XP/bouton_fb");
        // The test disables the button by hand and then waits for it to become enabled again. This
        // shows that something after Display_fb re-enables it within 5 simulated seconds.
        fb.enabled = false;
        Assert.True(game.Until(() => fb.enabled, 5));
        game.Do("click Canvas_Menu/Panel_XP/bouton_fb");
        Assert.True(game.Logged("OpenURL: https://www.facebook.com/"));
        Assert.True(game.Until(() => !game.Find("Canvas_Menu/Panel_XP").activeSelf, 5));
        Assert.Equal(10, GameManager.Instance.G_XP);

        // A second share on the same network still closes the panel but pays nothing: XP stays at
        // 10.
        game.Do("click Canvas_Menu/Bouton_XP");
        game.Do("click Canvas_Menu/Panel_XP/bouton_fb");
        Assert.True(game.Until(() => !game.Find("Canvas_Menu/Panel_XP").activeSelf, 5));
        Assert.Equal(10, GameManager.Instance.G_XP);
        game.Do("click Canvas_Menu/Bouton_XP");
        game.Do("call Affiche_Text_XP.Display_fb");
        // After that share, Display_fb leaves the button disabled.
        Assert.True(game.Until(() => !fb.enabled, 5));

        // A different network still pays its own 10 XP, so the total reaches 20.
        game.Do("click Canvas_Menu/Panel_XP/bouton_insta");
        Assert.True(game.Until(() => GameManager.Instance.G_XP == 20, 5));
        Assert.True(game.Logged("OpenURL: https://www.instagram.com/"));
    }

    [Fact]
    public void QuestionnaireValidatesOnceEveryGroupIsAnsweredAndPaysOnce()
    {
        using var game = LoggedIn("Ga");
        game.Do("click Canvas_Menu/Bouton_XP");
        game.Do("click Canvas_Menu/Panel_XP/bouton_form");
        const string form = "Canvas_Menu/Panel_Questionnaire/";
        Assert.NotEqual("", game.Find<TMPro.TMP_Text>(form + "afficheDisplay").text);
        var validate = game.Find<Button>(form + "validateButton");
        // Four of the five groups are answered here, and the validate button stays disabled after
        // each one.
        foreach (var (group, answer) in new[] { ("0", "oui"), ("1", "non"), ("2", "oui"), ("3", "35") })
        {
            game.Do($"toggle {form}{group}/{answer} on");
            Assert.False(validate.interactable);
        }
        game.Do($"toggle {form}4/non on");
        Assert.True(validate.interactable);
        game.Do($"click {form}validateButton");
        // The test waits for both the server's "ok" line and the 10 XP, because they can arrive in
        // either order.
        Assert.True(game.Until(() => api.Received("ajouter_formulaire.php -> ok") && GameManager.Instance.G_XP == 10, 5));
        // The answers are logged in group order, 0 to 4, after the account id.
        Assert.True(game.Logged("Enregistrement Formulaire : " + GameManager.Instance.BDD_id + " :: oui :: non :: oui :: 35 :: non"));
        game.Wait(0.2f);
        Assert.False(game.Find("Canvas_Menu/Panel_Questionnaire").activeSelf);

        // A second submission leaves XP at 10 after a full simulated second.
        game.Do("click Canvas_Menu/Panel_XP/bouton_form");
        game.Do($"click {form}validateButton");
        game.Wait(1f);
        Assert.Equal(10, GameManager.Instance.G_XP);
    }

    [Fact]
    public void TheSpecialImageIsShownFromTheServerAndHiddenWithoutIt()
    {
        // With the server reachable, the sprite is loaded (1 pixel wide) and the image is fully
        // opaque.
        using (var game = new Game())
        {
            var image = game.Find<Image>("Canvas_Menu/Transition/imageAffichee");
            Assert.True(game.Until(() => image.sprite != null, 5));
            Assert.Equal(1, image.sprite.texture.width);
            Assert.Equal(1f, image.color.a);
        }
        var hosts = UnityEngine.Networking.UnityWebRequest.Hosts;
        // An empty host table leaves the game with no server. The finally block restores the table
        // so later tests in the class still reach the shared stub.
        UnityEngine.Networking.UnityWebRequest.Hosts = new();
        try
        {
            using var offline = new Game();
            offline.Wait(0.5f);
            Assert.Equal(0f, offline.Find<Image>("Canvas_Menu/Transition/imageAffichee").color.a);
        }
        finally { UnityEngine.Networking.UnityWebRequest.Hosts = hosts; }
    }
}
