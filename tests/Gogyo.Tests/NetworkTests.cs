using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Le jeu en réseau : le salon (scène 2), puis deux parties lancées, l'une hôte (ici), l'autre cliente (un second processus).
public class NetworkTests : IClassFixture<ApiServer>
{
    const string L = "Canvas_Multi/";

    static Game Lobby(string name)
    {
        Net.Account(name);
        var game = new Game();
        game.Wait(1f);
        game.Do("click Canvas_Menu/button_Multi");
        game.Wait(3f);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);      // fermé sous 400 XP
        AccountTests.Login(game, name + "@example.org", "pw");
        Assert.True(game.Until(() => GameManager.Instance.G_XP == 400, 10));
        game.Wait(0.5f);
        game.Do("click Canvas_Menu/button_Multi");
        Assert.True(game.Until(() => SceneManager.GetActiveScene().name == "Gogyo_Multi_Menu", 10));
        game.Wait(0.5f);
        return game;
    }

    static string Text(Game game, string path) => game.Find<TMP_Text>(path).text;

    [Fact]
    public void LobbyTextsHelpKeyboardChecksAndBackToTheMenu()
    {
        using var game = Lobby("Lea");
        Assert.Equal("Nombre de Joueurs", Text(game, L + "nbJoueurs"));
        game.Do("click " + L + "Bouton_Aide");
        Assert.StartsWith("Tous les joueurs installent ZeroTier", Text(game, L + "Canvas_Explain_Multi/E0_Txt"));
        game.Wait(26f);
        Assert.False(game.Find(L + "Canvas_Explain_Multi").activeSelf);
        game.Do("click " + L + "Bouton_Discord");
        Assert.True(game.Logged("https://discord.com/"));

        // Clavier à l'écran : le champ choisi reçoit les touches.
        game.Do("click " + L + "uno/portInputField/Focus_Port");
        foreach (var k in "9 9 9 EFFACE 8".Split(' ')) game.Do("click " + L + "clavier/Key_" + k);
        Assert.Equal("998", game.Find<TMP_InputField>(L + "uno/portInputField").text);
        game.Do("click " + L + "uno/ipInputField/Focus_IP");
        foreach (var k in "1 . 2".Split(' ')) game.Do("click " + L + "clavier/Key_" + k);
        Assert.Equal("1.2", game.Find<TMP_InputField>(L + "uno/ipInputField").text);
        game.Do("click " + L + "uno/Bouton_ZeroTier");
        Assert.NotEqual("1.2", game.Find<TMP_InputField>(L + "uno/ipInputField").text);

        // Rejoindre : adresse puis port vérifiés ; héberger : un nombre de joueurs d'abord.
        game.Do("type " + L + "uno/ipInputField 300.1.1.1");
        game.Do("click " + L + "uno/Bouton_Client");
        Assert.True(game.Logged("IP invalide : 300.1.1.1"));
        game.Do("type " + L + "uno/ipInputField 127.0.0.1");
        game.Do("click " + L + "uno/Bouton_Client");
        Assert.True(game.Logged("Port invalide (doit être entre 1024 et 65535) : 998"));
        game.Do("click " + L + "uno/Bouton_Hote");
        Assert.Equal(" Choisir d'abord un nombre de joueurs.", Text(game, L + "statusText"));
        game.Do("toggle " + L + "uno/nbPlayersGroup/Toggle_3 on");
        game.Do("click " + L + "uno/Bouton_Hote");
        Assert.True(game.Find(L + "duo").activeSelf);
        Assert.False(game.Find(L + "uno").activeSelf);
        game.Do("click " + L + "duo/Mode_2");
        Assert.True(GameManager.Instance.G_Extrem);
        Assert.False(Unity.Netcode.NetworkManager.Singleton.IsListening);   // port 998 refusé : pas d'hôte

        game.Do("click " + L + "Bouton_Retour");
        Assert.True(game.Until(() => SceneManager.GetActiveScene().name == "Gogyo_Menu", 10));
        Assert.True(Unity.Netcode.NetworkManager.Singleton == null);
    }
}
