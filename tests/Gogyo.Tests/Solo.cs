using TMPro;
using UnityEngine;
using Xunit;

// Une partie solo lancée depuis le menu, en temps simulé, et de quoi la mettre dans un état connu.
public static class Solo
{
    public const string Ui = "Canvas_Plateau/";
    public static GameManager Gm => GameManager.Instance;
    public static GestionPositions Pos => GestionPositions.Instance;
    /// <summary>
    /// Moi is the human player's entry, indexed by G_ChoixPlayerTour. Adv throws if the hero is not
    /// in the game, because IndexOf then returns -1.
    /// </summary>
    public static GestionCartes.Joueur Moi => GestionCartes.Instance.joueurs[Gm.G_ChoixPlayerTour];
    public static GestionCartes.Joueur Adv(int hero) => GestionCartes.Instance.joueurs[Array.IndexOf(Gm.G_Player, hero)];

    /// <summary>Du menu au plateau : nombre de joueurs, héros (0 = bois, qui joue en premier), mode (buttonSecret, buttonExtreme).</summary>
    public static Game Start(int nb = 2, int hero = 0, string mode = null, int? xp = 260, Game game = null)
    {
        game ??= new Game();
        game.Wait(1f);
        // A null xp keeps the current XP, for instance the XP of a logged-in account.
        if (xp != null) Gm.G_XP = xp.Value;
        // Counts the turn announcements made so far, so a second game in the same Game waits for a
        // new announcement.
        int tours = Turns(game);
        game.Do("call Menu_SOLO.DisplayText 0");
        game.Do("call Menu_SOLO.DisplayCache");
        game.Do("call Menu_SOLO.ValideToggle");
        if (mode != null) game.Do("click Canvas_Menu/Solo/" + mode);
        game.Do($"click Canvas_Menu/Solo/nbPlayersGroup/Toggle_{nb}");
        game.Do($"call Menu_SOLO.DisplayPersoChoice {hero + 1}");
        Assert.True(game.Until(() => Turns(game) > tours, 10));
        return game;
    }

    static int Turns(Game game) { lock (game.Log) return game.Log.Count(l => l.StartsWith("C'est au joueur")); }

    /// <summary>Attend le tour du joueur humain (les adversaires jouent le leur).</summary>
    public static void MyTurn(Game game) =>
        Assert.True(game.Until(() => Gm.G_JoueurActif == Gm.G_ChoixPlayerTour && Gm.G_PointsparTour == 5, 120));

    /// <summary>Vide le plateau : chaque joueur sur la case donnée (code cercle*12+case), pas de chakra sauf ceux donnés.</summary>
    public static void Board(Dictionary<int, int> joueurs, params int[] chakras)
    {
        // Etat 0 is empty, 1 is a chakra, and hero+2 is a player. Code 17 means circle 1, case 5.
        foreach (var p in Pos.GetPositions()) p.Etat = 0;
        foreach (var (hero, code) in joueurs) Place(hero, code);
        foreach (var c in chakras)
        {
            Pos.ChangeEtat(c / 12, c % 12, 1);
            // Creates the chakra object only when none is named by that code, so a chakra is never
            // shown twice.
            if (GameObject.Find("Decor/Chakras").transform.Find(c.ToString()) == null) PartieLive.Instance.RestitueChakra(c / 12, c % 12);
        }
    }

    public static void Place(int hero, int code)
    {
        // Clears the hero's old case, so only one case ever holds hero+2.
        foreach (var p in Pos.GetPositions()) if (p.Etat == hero + 2) p.Etat = 0;
        Pos.ChangeEtat(code / 12, code % 12, hero + 2);
        PartieLive.Instance.ChangeEtatSurCaseDouble(code / 12, code % 12, hero + 2);
    }

    /// <summary>
    /// Returns -1 when the hero is not on the board.
    /// </summary>
    public static int Where(int hero) => Pos.GetPositions().Where(p => p.Etat == hero + 2).Select(p => p.Cercle * 12 + p.CaseIndex).FirstOrDefault(-1);

    /// <summary>La main du joueur, affichée.</summary>
    public static void Hand(Game game, params string[] cartes)
    {
        GestionCartes.Instance.CreerMainJoueur(Gm.G_ChoixPlayerTour, cartes.ToList());
        PartieLive.Instance.EffacerMainDuJoueur(0);
        // Lets the new card objects appear before anything clicks them.
        game.Wait(0.05f);
    }

    public static void Card(Game game, string nom, int n = 1) => game.Do($"click {Ui}Panel_Main/Card_{nom}(Clone)" + (n > 1 ? "#" + n : ""));

    /// <summary>Les cases des points d'interrogation affichés.</summary>
    public static int[] Marks(Game game)
    {
        // Lets the marks from the last click appear. Sorting makes the result independent of child
        // order.
        game.Wait(0.05f);
        return game.Find("Decor/Question_Marks").transform.Cast<Transform>()
            .Select(t => t.GetComponent<QuestionMarkCliquee>().questionMarkData).Select(d => d.Tmpcercle * 12 + d.Tmpcaseindex).OrderBy(c => c).ToArray();
    }

    public static void ClickMark(Game game, int code, float attente = 1.5f)
    {
        var q = game.Find("Decor/Question_Marks").transform.Cast<Transform>()
            .First(t => t.GetComponent<QuestionMarkCliquee>().questionMarkData is var d && d.Tmpcercle * 12 + d.Tmpcaseindex == code);
        game.Do("click " + Driver.Path(q.gameObject));
        // The default 1.5 s lets the move and any chakra flight finish.
        game.Wait(attente);
    }

    // Le joueur a les éléments 1 à 4 ; un Yang1 l'arrête devant le chakra de l'élément 0 (case 2), qu'il prend.
    public static void TakeTheLastElement(Game game)
    {
        foreach (var e in new[] { 1, 2, 3, 4 }) Moi.RecupererChakra(e, 0);
        Board(new() { [0] = 0 }, 2);
        Hand(game, "Yang1", "Yang2", "Yin1", "Yang3", "Yang4");
        Card(game, "Yang1");
        ClickMark(game, 1);
    }

    public static string Text(Game game, string path) => game.Find<TMP_Text>(Ui + path).text;
}
