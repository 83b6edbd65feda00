/*
 * Checks the menu scene at launch. The login panel is hidden at first and appears after 0.8 s with
 * French labels. Calling DisplayFlag and then DisplayTextLogin switches those labels to English.
 */
using TMPro;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void Scene0OpensLoginPanelAndSwitchesLanguage()
    {
        using var game = new Game();
        Assert.Equal("Gogyo_Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.False(game.Find("Canvas_Menu/Login").activeSelf);
        game.Wait(0.8f);
        Assert.True(game.Find("Canvas_Menu/Login").activeInHierarchy);
        Assert.Equal("connexion", game.Find<TextMeshProUGUI>("Canvas_Menu/Login/login/plancheLogin").text);
        Assert.Equal("se souvenir de moi", game.Find<TextMeshProUGUI>("Canvas_Menu/Login/login/remember").text);

        // DisplayFlag alone leaves the labels unchanged; they are only rewritten by
        // DisplayTextLogin.
        game.Do("call Parametres.DisplayFlag");
        game.Do("call Affiche_TextLogin.DisplayTextLogin");
        Assert.Equal("login", game.Find<TextMeshProUGUI>("Canvas_Menu/Login/login/plancheLogin").text);
        Assert.Equal("remember me", game.Find<TextMeshProUGUI>("Canvas_Menu/Login/login/remember").text);
    }
}
