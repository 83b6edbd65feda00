/*
 * Rule tests that each start one game through the Solo helpers, set the board, hand, chakras and
 * points directly, then play cards or click UI paths with game.Do and assert positions,
 * highlighted squares, chakra counts per element and points. Steps within a test run on the same
 * game and share the static state in Gm, Moi, Pos and Adv, so each step inherits what the step
 * before it left. Square indices read as circle * 12 + square; for example, 17 is circle 1, square
 * 5.
 */
using UnityEngine;
using Xunit;
using static Solo;

// Les règles sur lesquelles reposent les travaux : déplacements, chakras, karmas, victoire.
public class RuleTests
{
    /// <summary>
    /// Starts a game with nb players and runs MyTurn on it before returning. The victory test calls
    /// Start with a mode instead, then calls MyTurn itself.
    /// </summary>
    static Game MyGame(int nb = 2)
    {
        var game = Start(nb);
        MyTurn(game);
        return game;
    }

    [Fact]
    public void MovesFollowTheLinkedKiSquaresAndTheSenseiPassage()
    {
        using var game = MyGame();
        Board(new() { [0] = 16 });   // case Ki (1,4) = (2,9)
        Hand(game, "Yang1", "Yin1", "Yang3", "Yang2", "Yin2");
        Card(game, "Yang1");
        // From 16, one step forward gives 17, and the linked square 34 is offered as well.
        Assert.Equal(new[] { 17, 34 }, Marks(game));
        Card(game, "Yin1");
        Assert.Equal(new[] { 15, 32 }, Marks(game));
        Place(0, 14);                // passe par la case Ki en avançant
        Card(game, "Yang3");
        // Three steps from 14 offer the same two squares as one step from 16.
        Assert.Equal(new[] { 17, 34 }, Marks(game));
        Board(new() { [0] = 4 });
        Card(game, "Yang1");
        // From 4, with the sensei still on its base, only the plain step to 5 is offered.
        Assert.Equal(new[] { 5 }, Marks(game));
        Gm.G_Sensei = 7;             // le sensei a quitté sa base : le passage bois-feu s'ouvre
        Card(game, "Yang2");
        Assert.Equal(new[] { 6, 22 }, Marks(game));
        ClickMark(game, 22);
        Assert.Equal(22, Where(0));
    }

    [Fact]
    public void StoppingBeforeAChakraCollectsItOrOffersTheChoiceOfTwo()
    {
        using var game = MyGame();
        // The extra arguments put chakras on the board. The chakra on square 2 lies just past
        // square 1, where the move stops.
        Board(new() { [0] = 0 }, 2);
        Hand(game, "Yang1", "Yang2", "Yin1", "Yang3", "Yang4");
        Card(game, "Yang1");
        ClickMark(game, 1);
        Assert.Equal(1, Moi.ObtenirNombreDeChakrasParType(0));
        Assert.Equal("1", Text(game, "Kun_Joueur/Element_0/Fond/Chakra"));
        // State 0 means circle 0, square 2 is now empty.
        Assert.Equal(0, Pos.ObtenirEtat(0, 2));
        // The decor object for the chakra is checked only after the game has run for a second.
        game.Wait(1f);
        Assert.Null(game.Find("Decor/Chakras").transform.Find("2"));

        Board(new() { [0] = 14 }, 17, 34);
        Card(game, "Yang2");
        // Two steps from 14 end on 16, which lies next to both chakras (17 and 34), so both are
        // offered.
        ClickMark(game, 16);
        Assert.Equal(new[] { 17, 34 }, Marks(game));
        ClickMark(game, 34);
        Assert.Equal(1, Moi.ObtenirNombreDeChakrasParType(2));
        Assert.Equal(0, Moi.ObtenirNombreDeChakrasParType(1));
        // Choosing 34 (circle 2) takes element 2. The chakra on 17 (circle 1, square 5) keeps
        // state 1 and stays in place.
        Assert.Equal(1, Pos.ObtenirEtat(1, 5));
    }

    [Fact]
    public void CaptureExchangeAndInversionMoveChakrasBetweenBases()
    {
        using var game = MyGame();
        // The second player's index, used both as a board key and in the names of the UI paths.
        int adv = Gm.G_Player[1];
        Adv(adv).RecupererChakra(1, 0);
        Adv(adv).RecupererChakra(2, 0);
        Moi.RecupererChakra(3, 0);
        Hand(game, "Karma_Capture", "Karma_Echange", "Karma_Inversion", "Yang1", "Yin1");
        Card(game, "Karma_Capture");
        game.Do($"click {Ui}Kuns_IA/Kun_IA_{adv}");
        Assert.True(game.Find(Ui + "Kun_Choix_IA").activeSelf);
        // Capture takes the chosen element (1) from the opponent.
        game.Do($"click {Ui}Kun_Choix_IA/Element_1");
        Assert.Equal(1, Moi.ObtenirNombreDeChakrasParType(1));
        Assert.Equal(0, Adv(adv).ObtenirNombreDeChakrasParType(1));
        Assert.Equal("1", Text(game, "Planche_Point/Points_Txt"));

        // Points are reset so the later point checks start from a known count.
        Gm.G_PointsparTour = 5;
        Card(game, "Karma_Echange");
        game.Do($"click {Ui}Kuns_IA/Kun_IA_{adv}");
        game.Do($"click {Ui}Kun_Choix_IA/Element_2");
        game.Do($"click {Ui}Kun_Joueur/Element_3");
        Assert.Equal(new[] { 0, 1, 1, 0, 0 }, Enumerable.Range(0, 5).Select(Moi.ObtenirNombreDeChakrasParType));
        // Exchange swaps the opponent's chosen element 2 for the player's element 3.
        Assert.Equal(new[] { 0, 0, 0, 1, 0 }, Enumerable.Range(0, 5).Select(Adv(adv).ObtenirNombreDeChakrasParType));

        Gm.G_PointsparTour = 5;
        Card(game, "Karma_Inversion");
        game.Do($"click {Ui}Kuns_IA/Kun_IA_{adv}");
        Assert.Equal(new[] { 0, 0, 0, 1, 0 }, Enumerable.Range(0, 5).Select(Moi.ObtenirNombreDeChakrasParType));
        Assert.Equal("1", Text(game, "Kun_Joueur/Element_3/Fond/Chakra"));
        // Inversion swaps the whole holdings: the player now has element 3 and the opponent has
        // element 1.
        Assert.Equal("1", Text(game, $"Kuns_IA/Kun_IA_{adv}/Chakra_1"));
    }

    [Fact]
    public void SenseiRestitutionAndDoubleChakraPlaceAndReturn()
    {
        using var game = MyGame();
        int adv = Gm.G_Player[1];
        Board(new() { [0] = 0, [adv] = adv * 12 });
        Hand(game, "Karma_Sensei", "Karma_Restitution", "Yang1", "Yang2", "Yin1");
        Card(game, "Karma_Sensei");
        game.Do($"click {Ui}Kuns_IA/Kun_IA_{adv}");
        game.Do($"click {Ui}Kun_Choix_IA/Element_0");
        // The sensei value reads as player * 5 + element, so with adv = 1 it becomes 5.
        Assert.Equal(adv * 5, Gm.G_Sensei);
        Assert.True(game.Find($"{Ui}Kuns_IA/Kun_IA_{adv}/Chakra_0/Sensei_Back").activeSelf);

        Gm.G_PointsparTour = 5;
        Adv(adv).RecupererChakra(1, 0);
        Card(game, "Karma_Restitution");
        game.Do($"click {Ui}Kuns_IA/Kun_IA_{adv}");
        game.Do($"click {Ui}Kun_Choix_IA/Element_1");
        Assert.Equal(0, Adv(adv).ObtenirNombreDeChakrasParType(1));
        var marks = Marks(game);
        // Restitution offers only squares on the circle of the returned element, here circle 1.
        Assert.All(marks, c => Assert.Equal(1, c / 12));
        ClickMark(game, marks[0]);
        Assert.Equal(1, Pos.ObtenirEtat(1, marks[0] % 12));
        // Restitution costs 3 of the 5 points.
        Assert.Equal(2, Gm.G_PointsparTour);

        Gm.G_PointsparTour = 5;
        Gm.G_Sensei = 4;             // le sensei est sur l'eau du joueur
        Moi.RecupererChakra(2, 0);
        Moi.RecupererChakra(3, 0);
        // Elements 2 and 3 are returned one after the other. The 3 points are taken as soon as the
        // first element is chosen.
        game.Do($"click {Ui}Coups_Speciaux/Bouton_DoubleChakra");
        game.Do($"click {Ui}Kun_Joueur/Element_2");
        Assert.Equal(2, Gm.G_PointsparTour);
        ClickMark(game, Marks(game)[0]);
        game.Do($"click {Ui}Kun_Joueur/Element_3");
        ClickMark(game, Marks(game)[0]);
        Assert.Equal(-5, Gm.G_Sensei);
        // Both elements are placed back on the board, leaving the player with no chakra.
        Assert.Equal(0, Moi.NombreTotalDeChakras());
    }

    [Fact]
    public void TransfertMeditationAndDoubleKarmaMoveThePlayer()
    {
        using var game = MyGame();
        int adv = Gm.G_Player[1];
        Board(new() { [0] = 0, [adv] = adv * 12 + 5 });
        Hand(game, "Karma_Transfert", "Karma_Meditation", "Karma_Transfert", "Karma_Meditation", "Yang1");
        Card(game, "Karma_Transfert");
        game.Do($"click {Ui}Kuns_IA/Kun_IA_{adv}");
        Assert.Equal(adv * 12 + 5, Where(0));
        // Transfer swaps the two players' squares.
        Assert.Equal(0, Where(adv));

        Place(0, 16);
        Card(game, "Karma_Meditation");
        // From 16, Meditation offers three squares, one of them 28.
        Assert.Equal(new[] { 9, 28, 57 }, Marks(game));
        ClickMark(game, 28);
        Assert.Equal(28, Where(0));
        Assert.Equal(1, Gm.G_PointsparTour);

        Gm.G_PointsparTour = 5;
        Board(new() { [0] = 0 });
        // In Double Karma, the two cards played together give a single target (2 from 0) and use
        // up both cards for 2 points.
        game.Do($"click {Ui}Coups_Speciaux/Bouton_DoubleKarma");
        Card(game, "Karma_Transfert");
        Card(game, "Karma_Meditation");
        Assert.Equal(new[] { 2 }, Marks(game));
        ClickMark(game, 2);
        Assert.Equal(2, Where(0));
        Assert.Equal(new[] { "Yang1" }, Moi.Main.Select(c => c.Nom));
        Assert.Equal(3, Gm.G_PointsparTour);
    }

    [Fact]
    public void DoubleKarmaGivesBothCardsBackWhenAnotherCardIsChosen()
    {
        using var game = MyGame();
        Hand(game, "Karma_Transfert", "Karma_Transfert", "Yang5", "Yang1", "Yin1");
        Gm.G_PointsparTour = 4;
        game.Do($"click {Ui}Coups_Speciaux/Bouton_DoubleKarma");
        Card(game, "Karma_Transfert");
        Card(game, "Karma_Transfert");
        Card(game, "Yang5");
        game.Wait(0.05f);
        // Choosing Yang5 after the pair puts both karma cards back, so the hand shows five cards
        // again after the short wait.
        Assert.Equal(5, game.Find(Ui + "Panel_Main").transform.childCount);
    }

    // L'ordinateur joue : il vise l'élément qui lui manque, restitue sur le cercle de sa case, médite vers le sensei du feu.
    [Fact]
    public void ComputerAimsRestitutesAndMeditatesByCircle()
    {
        using var game = MyGame();
        int adv = Gm.G_Player[1];
        var ia = PartieAdversaires.Instance;
        Gm.G_JoueurActif = 1;
        foreach (var e in new[] { 0, 1, 2, 3 }) Adv(adv).RecupererChakra(e, 0);
        Board(new() { [0] = 0, [adv] = adv * 12 });
        // The opponent lacks only element 4, and 53 = 4 * 12 + 5 is the card's square on circle 4.
        Assert.Equal(53, ia.TrouverPositionDuBonCercle(new() { new("Yang1", 5, 53) }, 1, 0).aResult);

        Moi.RecupererChakra(2, 0);
        // The computer's hands are set directly, so TestCarteKarma sees only these cards.
        ia.mainadv = new() { new("Yang1", 25) };
        ia.mainkarma = new() { new("Karma_Restitution") };
        Assert.Equal(1, ia.TestCarteKarma(26, -1, -1));
        Assert.Equal(0, Moi.ObtenirNombreDeChakrasParType(2));
        // Element 2 goes back to circle 2, square 2, the square that matches 26 = 2 * 12 + 2.
        Assert.Equal(1, Pos.ObtenirEtat(2, 2));

        Adv(adv).RecupererChakra(4, 0);
        Board(new() { [0] = 4, [adv] = 16 }, 22);
        Gm.G_Sensei = 0;             // le sensei est sur le bois du joueur : ses deux cases s'ouvrent
        ia.mainkarma = new() { new("Karma_Meditation") };
        Assert.Equal(21, ia.TestCarteKarma(16, -1, -1));
    }

    [Fact]
    public void VictoryNeedsFiveElementsTheSecretGoalOrAnExtremeTotalUnderTen()
    {
        using (var game = MyGame())
        {
            // TakeTheLastElement completes the five elements for player 0, and the assertions
            // below check the result.
            TakeTheLastElement(game);
            Assert.True(Gm.G_Victory);
            Assert.Equal(0, Gm.G_Winner);
            Assert.Equal("Le joueur Bois gagne la partie !", Text(game, "Explain_Txt"));
        }
        using (var game = Start(mode: "buttonSecret"))
        {
            MyTurn(game);
            // The secret goal asks for counts 0, 2, 2, 1, 0 by element. One of each element does
            // not meet it.
            GestionMusicsSounds.Instance.PutObjectifSecret(Gm.G_ChoixPlayerTour, new() { [0] = 0, [1] = 2, [2] = 2, [3] = 1, [4] = 0 });
            foreach (var e in new[] { 1, 2, 3, 4, 0 }) Moi.RecupererChakra(e, 0);
            PartieLive.Instance.Test_Victory(0, Gm.G_ChoixPlayerTour);
            Assert.False(Gm.G_Victory);
            Moi.RecupererChakra(1, 0);
            // With a second element 1 and a second element 2, the goal's counts are reached.
            Moi.RecupererChakra(2, 0);
            PartieLive.Instance.Test_Victory(0, Gm.G_ChoixPlayerTour);
            Assert.True(Gm.G_Victory);
        }
        using (var game = Start(mode: "buttonExtreme"))
        {
            MyTurn(game);
            // This starting holding fails the extreme check. The check passes only after elements
            // 0 and 1 are given back and taken again with the other argument.
            foreach (var e in new[] { 0, 1, 2, 3 }) Moi.RecupererChakra(e, 3);
            Moi.RecupererChakra(4, 1);
            PartieLive.Instance.Test_Victory(0, Gm.G_ChoixPlayerTour);
            Assert.False(Gm.G_Victory);
            Moi.RestituerChakra(0);
            Moi.RecupererChakra(0, 1);
            Moi.RestituerChakra(1);
            Moi.RecupererChakra(1, 1);
            PartieLive.Instance.Test_Victory(0, Gm.G_ChoixPlayerTour);
            Assert.True(Gm.G_Victory);
        }
    }
}
