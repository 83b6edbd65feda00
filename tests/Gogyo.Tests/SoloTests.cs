/*
 * Exercises the solo game end to end by sending driver commands (call and click) to a running Game
 * and asserting on singletons, UI objects and the log. Each test follows the same order: Start
 * goes from the menu to the board, MyTurn waits for the human's turn, then Board and Hand force a
 * known layout before cards and question marks are clicked. The tests share static singletons such
 * as GameManager and GestionCartes, so state is read only after these waits. SoloVictoryTests also
 * needs the ApiServer fixture, because a victory sends XP to the server.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Solo;

// Les travaux de la partie solo, depuis le menu, par les commandes du pilote.
public class SoloTests
{
    /// <summary>
    /// The lock state only changes after DisplayCache and ValideToggle are called again. At XP 0
    /// the three-player toggle and the secret button are locked. At 150 the five-player toggle and
    /// the secret button open, but the extreme button stays locked.
    /// </summary>
    [Fact]
    public void MenuLocksThenSetsUpTheBoard()
    {
        using var game = new Game();
        game.Wait(1f);
        Gm.G_XP = 0;
        game.Do("call Menu_SOLO.DisplayText 0");
        game.Do("call Menu_SOLO.DisplayCache");
        game.Do("call Menu_SOLO.ValideToggle");
        const string solo = "Canvas_Menu/Solo/";
        Assert.False(game.Find<Toggle>(solo + "nbPlayersGroup/Toggle_3").interactable);
        Assert.False(game.Find<Button>(solo + "buttonSecret").enabled);
        Gm.G_XP = 150;
        game.Do("call Menu_SOLO.DisplayCache");
        game.Do("call Menu_SOLO.ValideToggle");
        Assert.True(game.Find<Toggle>(solo + "nbPlayersGroup/Toggle_5").interactable);
        Assert.True(game.Find<Button>(solo + "buttonSecret").enabled);
        Assert.False(game.Find<Button>(solo + "buttonExtreme").enabled);

        game.Do("click " + solo + "buttonSecret");
        game.Do("click " + solo + "nbPlayersGroup/Toggle_3");
        game.Do("call Menu_SOLO.StartScroll");
        // The loading screen must appear first, then be gone by the time the first turn is
        // announced in the log.
        Assert.True(game.Until(() => Gm.chargement.activeSelf, 5));
        Assert.True(game.Until(() => game.Logged("C'est au joueur"), 10));
        Assert.Equal("Gogyo_Plateau", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.False(Gm.chargement.activeSelf);

        Assert.True(Gm.G_Secret);
        Assert.Equal(3, Gm.G_Player.Length);
        Assert.Contains(Gm.G_ChoixPlayer, Gm.G_Player);
        // Each hero h starts on case 0 of its own circle, so at code h*12.
        foreach (var h in Gm.G_Player) Assert.Equal(h * 12, Where(h));
        Assert.Equal(20, Pos.GetPositions().Count(p => p.Etat == 1));
        Assert.Equal(20, game.Find("Decor/Chakras").transform.childCount);
        Assert.All(GestionCartes.Instance.joueurs, j => Assert.Equal(5, j.Main.Count));
        // Three players are each dealt five cards, so 15 cards leave the 77-card deck.
        Assert.Equal(77 - 15, GestionCartes.Instance.deck.Count);
        Assert.Equal(5, game.Find(Ui + "Panel_Main").transform.childCount);
        Assert.True(game.Find(Ui + "Secret_All").activeSelf);
    }

    /// <summary>
    /// Five points per turn: Yang3 costs three, leaving "2", so Yang5 is refused with no marks
    /// shown. The last part checks that a card picked while a chakra is still flying does not stop
    /// that chakra from being counted.
    /// </summary>
    [Fact]
    public void PlayerPlaysAMoveCardWithinFivePoints()
    {
        using var game = Start();
        MyTurn(game);
        Board(new() { [0] = 0 }, 2);
        Hand(game, "Yang3", "Yang5", "Yin1", "Yang2", "Yang1");
        Card(game, "Yang3");
        Assert.Equal(new[] { 4 }, Marks(game));
        ClickMark(game, 4);
        Assert.Equal(4, Where(0));
        // 5 points minus the 3 spent on Yang3 gives the "2" shown.
        Assert.Equal("2", Text(game, "Planche_Point/Points_Txt"));
        Assert.NotNull(game.Find(Ui + "Panel_Defausse/Card_Yang3(Clone)"));
        Assert.Equal(4, game.Find(Ui + "Panel_Main").transform.childCount);

        Card(game, "Yang5");
        Assert.Equal("Vous dépassez la limite des 5 points !", Text(game, "Explain_Txt"));
        Assert.Empty(Marks(game));

        Board(new() { [0] = 4 }, 6);
        Card(game, "Yang1");
        // The short wait makes the next Card click land while the chakra is still moving.
        ClickMark(game, 5, 0.1f);            // s'arrête devant le chakra de la case 6, qui vole vers le socle
        Card(game, "Yin1");                  // la carte suivante, choisie pendant ce vol
        game.Wait(1.5f);
        Assert.Equal(1, Moi.ObtenirNombreDeChakrasParType(0));
        Assert.Equal("1", Text(game, "Kun_Joueur/Element_0/Fond/Chakra"));
    }

    /// <summary>
    /// After the Yang2_Main move, the game asks for an opponent. Clicking that opponent's Kun takes
    /// one of their cards, so the hand goes from 4 back to 5 and the opponent drops from 5 to 4.
    /// </summary>
    [Fact]
    public void MainCardStealsFromTheClickedOpponent()
    {
        using var game = Start();
        MyTurn(game);
        int adv = Gm.G_Player.First(h => h != 0);
        Board(new() { [0] = 0, [adv] = adv * 12 });
        Hand(game, "Yang2_Main", "Yang5", "Yin1", "Yang2", "Yang1");
        Card(game, "Yang2_Main");
        ClickMark(game, 2);
        Assert.Equal("Sélectionner un advesaire pour lui voler une carte.", Text(game, "Explain_Txt"));
        game.Do($"click {Ui}Kuns_IA/Kun_IA_{adv}");
        game.Wait(2f);
        Assert.Equal(5, Moi.Main.Count);
        Assert.Equal(4, Adv(adv).Main.Count);
        Assert.Equal(5, game.Find(Ui + "Panel_Main").transform.childCount);
    }

    /// <summary>
    /// Ending the turn refills the hand from 4 to 5 at once. Then computer players 1 and 2 play in
    /// that order, which is why the second wait allows up to 120 s of simulated time.
    /// </summary>
    [Fact]
    public void EndOfTurnLetsTheComputersPlayUntilThePlayersTurn()
    {
        using var game = Start(nb: 3);
        MyTurn(game);
        Hand(game, "Yang1", "Yang5", "Yin1", "Yang2", "Yang3");
        Card(game, "Yang1");
        ClickMark(game, Marks(game)[0]);
        Assert.Equal(4, Moi.Main.Count);
        game.Do($"click {Ui}Bouton_FinDeTour");
        Assert.Equal(5, Moi.Main.Count);
        Assert.Equal(5, game.Find(Ui + "Panel_Main").transform.childCount);
        Assert.True(game.Until(() => game.Logged("C'est au joueur IA : 1 de jouer."), 5));
        Assert.True(game.Until(() => game.Logged("C'est au joueur IA : 2 de jouer."), 120));
        MyTurn(game);
    }

    /// <summary>
    /// The secret block checks the player's own objective and then an opponent's. The button for
    /// spying on an opponent is enabled through a direct call, and the Secret panel closes by
    /// itself within six seconds. The extreme block runs in a second game.
    /// </summary>
    [Fact]
    public void SecretAndExtremeShowObjectivesAndTheBonusLook()
    {
        using (var game = Start(nb: 3, mode: "buttonSecret"))
        {
            MyTurn(game);
            var mien = GestionMusicsSounds.Instance.GetObjectifSecret(Gm.G_ChoixPlayerTour);
            Assert.Equal(0, mien[0]);
            game.Do($"click {Ui}Secret_All/Bouton_Secret");
            Assert.True(game.Find(Ui + "Secret").activeSelf);
            Assert.Equal(mien[1].ToString(), Text(game, "Secret/Secret_Txt_1"));

            int adv = Gm.G_Player[2];
            game.Do("call PartieSecret.DisplayBouton_SecretAdv true");
            game.Do($"click {Ui}Bouton_SecretAdv");
            game.Do($"click {Ui}Kuns_IA/Kun_IA_{adv}");
            // Index 2 is the turn slot of adv = G_Player[2], the opponent that was clicked.
            var sien = GestionMusicsSounds.Instance.GetObjectifSecret(2);
            Assert.True(game.Find(Ui + "Secret_Background").activeSelf);
            Assert.Equal(sien[0].ToString(), Text(game, "Secret/Secret_Txt_0"));
            Assert.False(game.Find(Ui + "Bouton_SecretAdv").activeSelf);
            // The test waits six seconds so the Secret panel's own timer has closed it.
            game.Wait(6f);
            Assert.False(game.Find(Ui + "Secret").activeSelf);
        }
        using var extreme = Start(nb: 2, mode: "buttonExtreme");
        MyTurn(extreme);
        int adv2 = Gm.G_Player[1];
        Assert.True(extreme.Find(Ui + "Extrem_All").activeSelf);
        Assert.True(extreme.Find($"{Ui}Kuns_IA/Extrem_Adv_{adv2}").activeSelf);
        Moi.RecupererChakra(3, 3);
        extreme.Do($"click {Ui}Extrem_All/Bouton_Extrem");
        Assert.Equal("3", Text(extreme, "Secret/Secret_Txt_3"));
        extreme.Do("call PartieSecret.DisplayExtremTotal");
        Assert.Equal("3", Text(extreme, "Extrem_All/Extrem_Txt"));
    }

    /// <summary>
    /// The objectives are reassigned 500 times. After each one, the objectives of the five players,
    /// summed per element, must equal chakraDispo for that element and stay between 0 and 6.
    /// </summary>
    [Fact]
    public void SecretObjectivesAndChakrasStayWithinThePool()
    {
        using var game = Start(nb: 5, mode: "buttonSecret");
        MyTurn(game);
        var sons = GestionMusicsSounds.Instance;
        for (int n = 0; n < 500; n++)
        {
            sons.AssigneObjectifSecret();
            for (int e = 0; e < 5; e++)
            {
                int total = Enumerable.Range(0, 5).Sum(j => sons.GetObjectifSecret(j)[e]);
                Assert.Equal(total, sons.chakraDispo[e]);
                Assert.InRange(total, 0, 6);
            }
        }
        // La réserve du bois a deux chakras d'indice 3 : le troisième demandé en est un autre.
        Assert.All(GestionCartes.Instance.joueurs.Take(3), j => Assert.Equal(0, j.RecupererChakra(0, 3).Type));
    }

    [Fact]
    public void BoardHelpersRotateShowCountsExplainAndAnimate()
    {
        // A fixed seed makes the random parts of this game the same on every run.
        UnityEngine.Random.InitState(3);
        using var game = Start();
        MyTurn(game);
        var decor = game.Find("Decor").transform;
        for (int i = 0; i < 3; i++) game.Do($"click {Ui}Bouton_Gauche");
        // Adding 360 and taking % 360 keeps the angle in 0..360 before comparing to two decimals.
        // Three left clicks give 345, then one right click gives 352.5.
        Assert.Equal(345f, (decor.eulerAngles.y + 360) % 360, 2);
        game.Do($"click {Ui}Bouton_Droite");
        Assert.Equal(352.5f, (decor.eulerAngles.y + 360) % 360, 2);

        // The first click turns G_ExplainCard off and hides ExplainBack; the second click shows
        // ExplainBack again.
        game.Do($"click {Ui}Toggle_Explain");
        Assert.False(Gm.G_ExplainCard);
        Assert.False(game.Find(Ui + "ExplainBack").activeSelf);
        game.Do($"click {Ui}Toggle_Explain");
        Assert.True(game.Find(Ui + "ExplainBack").activeSelf);

        int adv = Gm.G_Player[1];
        game.Do($"click {Ui}Bouton_NbCartes");
        Assert.Equal("5", game.Find<TMP_Text>($"{Ui}Kuns_IA/Nb_Cards_{adv}/Nb").text);
        game.Do($"click {Ui}Bouton_Aide");
        Assert.Equal("Points par tour + nb cartes.", game.Find<TMP_Text>($"{Ui}Affiche_TextExplain_Plato/Canvas_Explain/X3_Txt").text);
        // 8.5 s is long enough for both the card-count badge and the help overlay to hide
        // themselves.
        game.Wait(8.5f);
        Assert.False(game.Find($"{Ui}Kuns_IA/Nb_Cards_{adv}").activeSelf);
        Assert.False(game.Find($"{Ui}Affiche_TextExplain_Plato/Canvas_Explain").activeSelf);

        var anim = game.Find("Decor/Players/Player_0/Anim");
        Assert.Contains("winkPlayer", anim.GetComponent<Animator>().triggers);
        Assert.NotEqual(Vector3.zero, game.Find("Decor/Players/Player_0/Anim_Outline").transform.localPosition);
    }
}

// Victoire avec l'XP envoyée au serveur, retour au menu, et reprise d'une partie laissée en cours.
public class SoloVictoryTests : IClassFixture<ApiServer>
{
    /// <summary>
    /// The parameter is not used. It makes xUnit create the ApiServer fixture, which is shared by
    /// every test in this class.
    /// </summary>
    public SoloVictoryTests(ApiServer api) { }

    /// <summary>
    /// Build index 0 is the scene reached with Bouton_Menu; index 1 holds Panel_Main, the board.
    /// </summary>
    static bool Scene(int index) => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == index;

    /// <summary>
    /// The player registers and logs in so that BDD_id is above 0 and the server accepts the XP
    /// update; after the win, G_XP reads 2. The second game is left mid-turn, so G_PartieEnCours
    /// stays true. ResumeGame then restores the position and the four cards left after playing
    /// Yang2.
    /// </summary>
    [Fact]
    public void VictorySendsXpBackToMenuThenAnUnfinishedGameResumes()
    {
        using var game = new Game();
        game.Wait(1f);
        AccountTests.Register(game, "Sora", "sora@example.org", "secret");
        AccountTests.Login(game, "sora@example.org", "secret");
        Assert.True(game.Until(() => Gm.BDD_id > 0, 10));

        // With xp null, Start does not overwrite the XP that came with the account.
        Start(game: game, xp: null);
        MyTurn(game);
        TakeTheLastElement(game);
        Assert.True(Gm.G_Victory);
        Assert.True(game.Until(() => game.Logged("XP mis à jour avec succès !"), 10));
        Assert.Equal(2, Gm.G_XP);
        game.Do($"click {Ui}Bouton_Menu");
        Assert.True(game.Until(() => Scene(0), 10));
        Assert.False(Gm.G_PartieEnCours);

        Start(game: game, xp: null);
        MyTurn(game);
        Hand(game, "Yang1", "Yang2", "Yin1", "Yang3", "Yang4");
        Card(game, "Yang2");
        ClickMark(game, Marks(game)[0]);
        int ici = Where(0);
        game.Do($"click {Ui}Bouton_Menu");
        Assert.True(game.Until(() => Scene(0), 10));
        Assert.True(Gm.G_PartieEnCours);
        game.Do("call Transition.ResumeGame");
        Assert.True(game.Until(() => Scene(1) && game.Find(Ui + "Panel_Main").transform.childCount == 4, 10));
        Assert.Equal(ici, Where(0));
        Assert.Equal(new[] { "Yang1", "Yin1", "Yang3", "Yang4" }, Moi.Main.Select(c => c.Nom));
        // Only the two calls to Start create a deck, so resuming the game does not log a new one.
        Assert.Equal(2, game.Log.Count(l => l.StartsWith("Deck créé")));
    }

    /// <summary>
    /// Without an account, reading the XP fails, and G_XP keeps the 260 set by Start.
    /// </summary>
    [Fact]
    public void AVictoryWhoseXpCannotBeReadKeepsTheXp()
    {
        using var game = Start(xp: 260);   // sans compte : le serveur ne lit pas l'XP de l'id 0
        MyTurn(game);
        TakeTheLastElement(game);
        Assert.True(game.Until(() => game.Logged("Erreur lecture XP"), 10));
        // The extra half second would let a late XP change land before the check.
        game.Wait(0.5f);
        Assert.Equal(260, Gm.G_XP);
    }
}
