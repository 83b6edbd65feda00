using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Le jeu en réseau : le salon (scène 2), puis deux parties lancées, l'une hôte (ici), l'autre cliente (un second processus).
public class NetworkTests : IClassFixture<ApiServer>
{
    const string L = "Canvas_Multi/";

    /// <summary>
    /// Opens the multiplayer lobby for a new account. The lobby is first checked to stay closed
    /// before login. After login, the test waits for 400 XP before trying again.
    /// </summary>
    internal static Game Lobby(string name)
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
        // EFFACE removes the last character: 999 becomes 99, then 998.
        foreach (var k in "9 9 9 EFFACE 8".Split(' ')) game.Do("click " + L + "clavier/Key_" + k);
        Assert.Equal("998", game.Find<TMP_InputField>(L + "uno/portInputField").text);
        game.Do("click " + L + "uno/ipInputField/Focus_IP");
        foreach (var k in "1 . 2".Split(' ')) game.Do("click " + L + "clavier/Key_" + k);
        Assert.Equal("1.2", game.Find<TMP_InputField>(L + "uno/ipInputField").text);
        game.Do("click " + L + "uno/Bouton_ZeroTier");
        // The ZeroTier button replaces whatever address was typed.
        Assert.NotEqual("1.2", game.Find<TMP_InputField>(L + "uno/ipInputField").text);

        // Rejoindre : adresse puis port vérifiés ; héberger : un nombre de joueurs d'abord.
        game.Do("type " + L + "uno/ipInputField 300.1.1.1");
        game.Do("click " + L + "uno/Bouton_Client");
        Assert.True(game.Logged("IP invalide : 300.1.1.1"));
        game.Do("type " + L + "uno/ipInputField 127.0.0.1");
        game.Do("click " + L + "uno/Bouton_Client");
        // 998 is below the accepted range of 1024 to 65535.
        Assert.True(game.Logged("Port invalide (doit être entre 1024 et 65535) : 998"));
        game.Do("click " + L + "uno/Bouton_Hote");
        // Hosting is refused until a player count is chosen.
        Assert.Equal(" Choisir d'abord un nombre de joueurs.", Text(game, L + "statusText"));
        game.Do("type " + L + "uno/portInputField " + Net.FreePort());           // personne n'y écoute : l'essai et l'échec s'affichent
        game.Do("click " + L + "uno/Bouton_Client");
        Assert.EndsWith(" Tentative connexion Client : 127.0.0.1\n Échec de connexion Client !", Text(game, L + "statusText"));
        game.Do("type " + L + "uno/portInputField 998");
        game.Do("toggle " + L + "uno/nbPlayersGroup/Toggle_3 on");
        game.Do("click " + L + "uno/Bouton_Hote");
        Assert.True(game.Find(L + "duo").activeSelf);
        Assert.False(game.Find(L + "uno").activeSelf);
        game.Do("click " + L + "duo/Mode_2");
        Assert.True(GameManager.Instance.G_Extrem);
        Assert.False(Unity.Netcode.NetworkManager.Singleton.IsListening);   // port 998 refusé : pas d'hôte

        game.Do("click " + L + "Bouton_Retour");
        Assert.True(game.Until(() => SceneManager.GetActiveScene().name == "Gogyo_Menu", 10));
        // Going back to the menu removes the network manager.
        Assert.True(Unity.Netcode.NetworkManager.Singleton == null);
    }
}

// Deux parties lancées : l'hôte ici, le client dans un second processus (127.0.0.1, un port libre).
public class NetworkGameTests : IClassFixture<ApiServer>
{
    const string B = "Canvas_Plateau/";
    static int count;
    static GameManager G => GameManager.Instance;
    static List<GestionCartes.Carte> Main(int joueur) => GestionCartes.Instance.joueurs[joueur].Main;
    static string Pseudo(Game game, int joueur) => game.Find<TMP_Text>($"Decor/Players/Player_{G.G_Player[joueur]}/Pseudo").text;

    // Le salon : l'hôte choisit 2 joueurs et le mode, le client rejoint 127.0.0.1 ; le plateau se charge chez les deux.
    static (Game host, Peer client) Start(int mode, out string h, out string c)
    {
        // The static counter gives each game started here new account names. The prefix ++ numbers
        // the first pair 1.
        h = "Hote" + ++count; c = "Client" + count;
        Net.Account(c);
        var client = new Peer();
        Net.ToLobby(client, c);
        var host = NetworkTests.Lobby(h);
        int port = Net.FreePort();
        // The player count must be set before Bouton_Hote, or hosting is refused.
        host.Do("toggle Canvas_Multi/uno/nbPlayersGroup/Toggle_2 on");
        host.Do("click Canvas_Multi/uno/Bouton_Hote");
        // The port must be typed before the mode is chosen. Choosing the mode is what starts the
        // host, as the refused port 998 in the lobby test shows.
        host.Do("type Canvas_Multi/uno/portInputField " + port);
        host.Do("click Canvas_Multi/duo/Mode_" + mode);
        Assert.True(client.Until("scene 2 Gogyo_Multi_Menu"));
        client.Do("type Canvas_Multi/uno/ipInputField 127.0.0.1");
        client.Do("type Canvas_Multi/uno/portInputField " + port);
        var status = host.Find<TMP_Text>("Canvas_Multi/statusText");
        client.Do("click Canvas_Multi/uno/Bouton_Client");
        Assert.True(Net.Until(() => status.text.Contains("Total joueurs : 2/2\n Nombre requis atteint, lancement de la scène...")));
        Assert.True(client.Until("Main du joueur 1 créée avec 5 cartes"));
        Assert.True(Net.Until(() => Main(0).Count == 5));
        // Out parameters can't be captured in a lambda, so the client name is copied to a local
        // first.
        string name = c;
        // The board scene is loaded and the host shows the client's name on the second seat.
        Assert.True(Net.Until(() => SceneManager.GetActiveScene().name == "Gogyo_Multi_Plateau" && Pseudo(host, 1) == name));
        return (host, client);
    }

    [Fact]
    public void AClientWhoLeavesTheLobbyIsCountedOut()
    {
        Net.Account("Lou");
        using var client = new Peer();
        Net.ToLobby(client, "Lou");
        using var host = NetworkTests.Lobby("Max");
        int port = Net.FreePort();
        host.Do("toggle Canvas_Multi/uno/nbPlayersGroup/Toggle_3 on");
        host.Do("click Canvas_Multi/uno/Bouton_Hote");
        host.Do("type Canvas_Multi/uno/portInputField " + port);
        host.Do("click Canvas_Multi/duo/Mode_0");
        var status = host.Find<TMP_Text>("Canvas_Multi/statusText");
        Assert.True(client.Until("scene 2 Gogyo_Multi_Menu"));
        client.Do($"type Canvas_Multi/uno/ipInputField 127.0.0.1");
        client.Do("type Canvas_Multi/uno/portInputField " + port);
        client.Do("click Canvas_Multi/uno/Bouton_Client");
        // The total counts the host, so one client joining makes 2 of 3.
        Assert.True(Net.Until(() => status.text.Contains("Total joueurs : 2/3")));
        client.Do("click Canvas_Multi/Bouton_Retour");
        Assert.True(Net.Until(() => status.text.Contains(" Client 1 déconnecté. Clients restants : 0")));
        // Only the host is left connected.
        Assert.Equal(1, UnityEngine.Object.FindObjectOfType<Menu_Controller_Multi>().ConnectedPlayers.Value);
        // The client is given time to leave the lobby before its scene is asked for.
        client.Do("wait 3");
        client.Do("scene");
        Assert.True(client.Until("scene 0 Gogyo_Menu"));
    }

    // Une carte qui fait avancer ou reculer.
    static string Move(int joueur) => Main(joueur).First(k => k.Valeur != 0).Nom;

    [Fact]
    public void HostAndJoinShareTheSetUpPlayTurnsOverTheNetworkAndEndTogether()
    {
        var (host, client) = Start(0, out var h, out var c);
        using var _ = host;
        using var __ = client;
        // Même plateau : les héros, la main du client, les pseudos.
        Assert.True(client.Logged($"Joueur : {G.G_Player[1]}"));
        Assert.True(client.Logged("Groupe 1: " + string.Join(", ", Main(1).Select(k => k.Nom))));
        Assert.Equal(h, Pseudo(host, 0));
        client.Mark();
        client.Do("show");
        Assert.True(client.Until($"Decor/Players/Player_{G.G_Player[0]}/Pseudo = \"{h}\""));

        // Tour de l'hôte : une carte, un déplacement ; le client voit la défausse et les points.
        Assert.Equal(0, Initialise_Game_Multi.Instance.N_JoueurActif.Value);
        var carte = Move(0);
        // A turn starts with 5 points, the value Turns waits for. The card's cost is taken from
        // that, so a 2-point card leaves 3.
        int points = 5 - Main(0).First(k => k.Nom == carte).Points;
        host.Do($"click {B}Panel_Main/Card_{carte}(Clone)");
        var marks = host.Find("Decor/Question_Marks").transform;
        Assert.True(Net.Until(() => marks.childCount > 0, 5));
        host.Do("click Decor/Question_Marks/" + marks.GetChild(0).name);
        Assert.True(Net.Until(() => G.G_PointsparTour == points, 5));
        client.Mark();
        client.Do("wait 1");
        client.Do("show");
        Assert.True(client.Until($"{B}Panel_Defausse/Card_{carte}(Clone)/Card_1"));
        Assert.True(client.Logged($"{B}Planche_Point/Points_Txt = \"{points}\""));

        // Fin du tour : le client joue à son tour, l'hôte voit sa carte et son déplacement.
        EndHostTurn(host, client);
        Assert.Equal(5, Main(0).Count);
        int heros = G.G_Player[1];
        // The position is kept to check afterwards that the client's hero moved away from it.
        var avant = GestionPositions.Instance.GetPositions().First(p => p.Etat == heros + 2);
        var carteClient = Move(1);
        ClientMoves(client, carteClient);
        Assert.True(Net.Until(() => host.Find($"{B}Panel_Defausse").transform.Cast<Transform>().Any(t => t.name == $"Card_{carteClient}(Clone)"), 15));
        Assert.True(Net.Until(() => GestionPositions.Instance.GetPositions().First(p => p.Etat == heros + 2) != avant, 10));
        client.Mark();
        client.Do($"click {B}Bouton_FinDeTour");
        Assert.True(Net.Until(() => Initialise_Game_Multi.Instance.N_ActionEffectuee.Value, 15));
        Thread.Sleep(1000);                                   // l'hôte tarde à passer au joueur suivant : le client l'attend
        // The host is active again and the client has drawn back up to 5.
        Assert.True(Net.Until(() => Initialise_Game_Multi.Instance.N_JoueurActif.Value == 0 && Main(1).Count == 5, 15));
        Assert.True(client.Until("[SERVER] Début du tour du joueur 0"));
        Assert.Equal(0, client.Count("[SERVER] Début du tour du joueur 1"));

        // Quitter avant la fin : la question, puis les deux reviennent au menu.
        client.Mark();
        host.Do("call Transition_Plateau.RetourMenu");
        Assert.Equal("Voulez-vous mettre fin à la partie réseau ?", host.Find<TMP_Text>(B + "Transition_Plateau/Fin_Partie/questionTxt").text);
        host.Do($"click {B}Transition_Plateau/Fin_Partie/Bouton_Oui");
        Assert.True(Net.Until(() => SceneManager.GetActiveScene().name == "Gogyo_Menu", 10));
        client.Do("wait 2");
        client.Do("scene");
        Assert.True(client.Until("scene 0 Gogyo_Menu"));
    }

    // Les cases Ki (sorties vers un autre cercle) de chaque cercle : le test n'y fait ni partir ni s'arrêter.
    static readonly int[][] Ki = { new[] { 9 }, new[] { 4 }, new[] { 4, 9 }, new[] { 4, 6 }, new[] { 4, 9 } };
    /// <summary>
    /// Steps back n cases on a circle of 12, wrapping past zero. The added 12 keeps the operand
    /// non-negative, because C#'s % keeps the sign of the left side. For example, case 1 with n = 2
    /// gives (1 + 12 - 2) % 12 = 11. This only holds for n up to 12.
    /// </summary>
    static int Avant(GestionPositions.Position p, int n) => (p.CaseIndex + 12 - n) % 12;

    // Place le joueur à deux cases d'un chakra (par les appels réseau du jeu, sur les deux pairs), hors du cercle "sauf".
    static GestionPositions.Position NearChakra(Game host, int joueur, int sauf = -1)
    {
        var all = GestionPositions.Instance.GetPositions();
        // Throughout these tests a player's mark on the board is their hero number plus 2.
        int etat = G.G_Player[joueur] + 2;
        // The target is a chakra (state 1) whose two cases before it are not Ki exits. The case
        // one step before must be empty, and the case two steps before must be empty or already
        // hold this player. First throws if no chakra on the board qualifies, which fails the
        // test.
        var chakra = all.First(p => p.Etat == 1 && p.Cercle != sauf && !Ki[p.Cercle].Contains(Avant(p, 1)) && !Ki[p.Cercle].Contains(Avant(p, 2))
            && GestionPositions.Instance.ObtenirEtat(p.Cercle, Avant(p, 1)) == 0 && GestionPositions.Instance.ObtenirEtat(p.Cercle, Avant(p, 2)) is var e && (e == 0 || e == etat));
        // ToList takes a snapshot before the states are cleared, so the lazy filter isn't re-run
        // over cases being changed. A player can hold two cases at once.
        foreach (var ici in all.Where(p => p.Etat == etat).ToList()) PartieLive_Multi.Instance.ChangeEtatNetwork(ici.Cercle, ici.CaseIndex, 0);   // une case Ki et sa jumelle
        PartieLive_Multi.Instance.ChangeEtatNetwork(chakra.Cercle, Avant(chakra, 2), etat);
        // This passes only when the clearing has also arrived, so exactly one case holds the
        // player, and it is the one two steps before the chakra.
        Assert.True(Net.Until(() => all.Count(p => p.Etat == etat) == 1 && GestionPositions.Instance.ObtenirEtat(chakra.Cercle, Avant(chakra, 2)) == etat, 5));
        return chakra;
    }

    // Cette carte entre dans la main de l'hôte (à la place de la dernière si elle est pleine).
    static void Give(Game host, string carte)
    {
        var k = GestionCartes.Instance.AjouterCarteParNom(carte);
        // A hand holds at most 5 cards. When full, the last one is replaced.
        if (Main(0).Count < 5) Main(0).Add(k); else Main(0)[4] = k;
        // The list was changed directly, so the displayed hand is reset. The wait comes before any
        // card is clicked by name.
        PartieLive_Multi.Instance.EffacerMainDuJoueur(0);
        host.Wait(0.1f);
    }

    static void PlayTo(Game host, string carte, GestionPositions.Position cible)
    {
        var marks = host.Find("Decor/Question_Marks").transform;
        host.Do($"click {B}Panel_Main/Card_{carte}(Clone)");
        Assert.True(Net.Until(() => marks.childCount > 0, 5));
        // Picks the mark on the case just before the chakra, one step from where NearChakra put
        // the player. First throws if that mark was not offered.
        var qm = marks.Cast<Transform>().Select(t => t.GetComponent<QuestionMarkCliquee>())
            .First(q => q.questionMarkData.Tmpcercle == cible.Cercle && q.questionMarkData.Tmpcaseindex == Avant(cible, 1));
        host.Do("click Decor/Question_Marks/" + qm.name);
    }

    // L'hôte a déjà ces chakras (types), puis en prend un sur le plateau par un vrai déplacement (et choisit aussitôt la carte "ensuite").
    static GestionPositions.Position CollectAndWin(Game host, Func<int, bool> dejaPris, string ensuite = null)
    {
        var chakra = NearChakra(host, 0);
        var moi = GestionCartes.Instance.joueurs[0];
        // The chakra's own element is skipped so that the chakra taken from the board is the one
        // that completes the set. With dejaPris always true, the host starts with the other four.
        for (int t = 0; t < 5; t++) if (dejaPris(t) && t != chakra.Cercle) moi.RecupererChakra(t, 1);
        // The follow-up card takes slot 3 because Give puts Yang1 in slot 4 when the hand is full.
        // Sharing a slot would overwrite one of them.
        if (ensuite != null) Main(0)[3] = GestionCartes.Instance.AjouterCarteParNom(ensuite);
        Give(host, "Yang1");
        PlayTo(host, "Yang1", chakra);
        // This click falls while the chakra is still moving to the base, before victory is set.
        if (ensuite != null) { host.Wait(0.1f); host.Do($"click {B}Panel_Main/Card_{ensuite}(Clone)"); }   // pendant que le chakra vole vers le socle
        // Victory needs both the chakra in the host's base and the victory flag.
        Assert.True(Net.Until(() => moi.ObtenirNombreDeChakrasParType(chakra.Cercle) > 0 && G.G_Victory, 10));
        return chakra;
    }

    [Fact]
    public void CollectingTheLastElementWinsOnBothPeersThenBothGoBackToTheMenu()
    {
        var (host, client) = Start(0, out var h, out var c);
        using var _ = host;
        using var __ = client;
        var chakra = CollectAndWin(host, t => true, "Yin1");
        // The chakra's case is empty once the chakra is taken.
        Assert.Equal(0, GestionPositions.Instance.ObtenirEtat(chakra.Cercle, chakra.CaseIndex));
        var gagnant = PartieLive_Multi.Instance.DisplayleBonElementNetwork(G.G_Player[0]);
        client.Mark();
        client.Do("wait 2");
        client.Do("show");
        Assert.True(client.Until($"{B}Explain_Txt = \"Le joueur {gagnant} gagne la partie !\""));
        Assert.True(client.Until($"{B}Kuns_IA/Kun_IA_{G.G_Player[0]}/Chakra_{chakra.Cercle} = \"1\""));

        client.Mark();
        host.Do($"click {B}Bouton_Menu");
        Assert.True(Net.Until(() => SceneManager.GetActiveScene().name == "Gogyo_Menu", 10));
        client.Do("wait 2");
        client.Do("scene");
        Assert.True(client.Until("scene 0 Gogyo_Menu"));
    }

    [Fact]
    public void SecretAndExtremeModesReachTheClientAndDecideTheVictory()
    {
        // Secret : le client reçoit le mode et les objectifs ; l'hôte gagne en remplissant les siens.
        var (host, client) = Start(1, out _, out _);
        using (host)
        using (client)
        {
            Assert.True(G.G_Secret);
            var objectif = GestionMusicsSounds.Instance.GetObjectifSecret(1);
            client.Mark();
            client.Do($"click {B}Secret_All/Bouton_Secret");
            client.Do("show");
            foreach (var o in objectif) Assert.True(client.Until($"{B}Secret/Secret_Txt_{o.Key} = \"{o.Value}\"", 10));
            var miens = GestionMusicsSounds.Instance.GetObjectifSecret(0);
            var moi = GestionCartes.Instance.joueurs[0];
            // Each objective is filled by taking its element as many times as it asks.
            foreach (var o in miens) for (int n = 0; n < o.Value; n++) moi.RecupererChakra(o.Key, 0);
            // The test expects 5 from the secret check once every objective is met.
            Assert.Equal(5, PartieSecret.Instance.Test_Victory_Secret(0));
            client.Mark();
            CollectAndWin(host, t => false);
            Assert.True(client.Until("musicSource : music_6", 10));                       // la musique de victoire
            client.Mark();
            client.Do("show");
            foreach (var o in miens) Assert.True(client.Until($"{B}Secret/Secret_Txt_{o.Key} = \"{o.Value}\"", 10));
        }

        // Extrême : cinq éléments et une somme d'indices sous 10.
        (host, client) = Start(2, out _, out _);
        using (host)
        using (client)
        {
            Assert.True(G.G_Extrem);
            client.Mark();
            client.Do($"click {B}Extrem_All/Bouton_Extrem");
            client.Do("show");
            Assert.True(client.Until($"{B}Extrem_All/Extrem_Txt = ", 10));
            client.Mark();
            CollectAndWin(host, t => true);
            // In extreme mode the host's total must stay under 10 for the win.
            Assert.True(PartieSecret.Instance.Total_Extrem(0) < 10);
            Assert.True(client.Until("musicSource : music_6", 10));
            client.Mark();
            client.Do("show");
            Assert.True(client.Until($"{B}Kuns_IA/Extrem_Adv_{G.G_Player[0]}/Extrem_Txt = ", 10));
        }
    }

    // L'hôte finit son tour ; le client le voit commencer le sien.
    static void EndHostTurn(Game host, Peer client)
    {
        client.Mark();
        host.Do($"click {B}Bouton_FinDeTour");
        Assert.True(Net.Until(() => Initialise_Game_Multi.Instance.N_JoueurActif.Value == 1, 10));
        Assert.True(client.Until("[SERVER] Début du tour du joueur 1", 10));
    }

    // L'hôte finit son tour, le client passe le sien.
    static void Turns(Game host, Peer client)
    {
        EndHostTurn(host, client);
        client.Do($"click {B}Bouton_FinDeTour");
        Assert.True(Net.Until(() => Initialise_Game_Multi.Instance.N_JoueurActif.Value == 0 && G.G_PointsparTour == 5, 10));
        host.Wait(0.3f);
    }

    // Le client joue une carte puis clique le dernier point d'interrogation que son écran montre.
    static void ClientMoves(Peer client, string carte)
    {
        client.Mark();
        client.Do($"click {B}Panel_Main/Card_{carte}(Clone)");
        ClientClicksAMark(client);
    }

    static void ClientClicksAMark(Peer client)
    {
        client.Do("wait 1");
        client.Do("show");
        // The "scene" reply comes after everything show wrote, so once it arrives the list of
        // marks is complete.
        client.Do("scene");                                   // la fin de ce que show a écrit
        Assert.True(client.Until("scene 3 ", 10));
        string line;
        // Output is filled while the second process runs, so it is read under its lock. Last takes
        // the newest mark written by show and throws if there is none.
        lock (client.Output) line = client.Output.Last(l => l.StartsWith("Decor/Question_Marks/"));
        // Keeps only "Decor/Question_Marks/<name>" and drops the rest of the line.
        client.Do("click " + string.Join("/", line.Split('/').Take(3)));
    }

    static void Play(Game host, string carte) { Give(host, carte); host.Do($"click {B}Panel_Main/Card_{carte}(Clone)"); host.Wait(0.1f); }

    static void Sees(Peer client, string text)
    {
        client.Mark();
        client.Do("wait 1");
        client.Do("show");
        Assert.True(client.Until(text, 10), text);
    }

    // Le client joue une carte de déplacement qu'il a (et vole si c'est une carte "Main") ; si pioche, l'hôte (qui distribue) met cette carte en haut de la pioche.
    static void ClientTurn(Peer client, string pioche = null, string carte = null)
    {
        // OrderBy on a bool puts false first, so a card without "Main" is preferred and a stealing
        // card is used only when it's the only moving card. The result is null when every card has
        // value 0.
        carte ??= Main(1).OrderBy(k => k.Nom.Contains("Main")).FirstOrDefault(k => k.Valeur != 0)?.Nom;
        if (carte != null) ClientMoves(client, carte);
        else
        {   // Que des cartes Karma : deux ont les mêmes points (une seule Inversion à 5), il les joue en Double Karma.
            // First throws if no two cards share a point value.
            var paire = Main(1).GroupBy(k => k.Points).First(g => g.Count() > 1).Take(2).ToList();
            client.Mark();
            client.Do($"click {B}Coups_Speciaux/Bouton_DoubleKarma");
            foreach (var k in paire) client.Do($"click {B}Panel_Main/Card_{k.Nom}(Clone)");
            ClientClicksAMark(client);
        }
        // One card played leaves 4. Two cards for a Double Karma leave 3.
        Assert.True(Net.Until(() => Main(1).Count == (carte != null ? 4 : 3), 10));
        if (carte != null && carte.Contains("Main")) { client.Do("wait 2"); client.Do($"click {B}Kuns_IA/Kun_IA_{G.G_Player[0]}"); }   // il vole une carte à l'hôte
        // The host deals, so the card is put on top of the host's deck before the client ends the
        // turn and draws.
        if (pioche != null) GestionCartes.Instance.deck.Insert(0, GestionCartes.Instance.AjouterCarteParNom(pioche));
        client.Do("wait 1.5");
        client.Do($"click {B}Bouton_FinDeTour");
        Assert.True(Net.Until(() => Initialise_Game_Multi.Instance.N_JoueurActif.Value == 0 && Main(1).Count == 5, 10));
        // The condition is never true, so this is only a half-second pause. The result is ignored.
        Net.Until(() => false, 0.5f);
    }

    [Fact]
    public void StealAndKarmaCardsActOnBothPeers()
    {
        var (host, client) = Start(0, out _, out _);
        using var g1 = host;
        using var g2 = client;
        var moi = GestionCartes.Instance.joueurs[0];
        var lui = GestionCartes.Instance.joueurs[1];
        int hostHero = G.G_Player[0], clientHero = G.G_Player[1];
        string kun = $"click {B}Kuns_IA/Kun_IA_{clientHero}";
        var marks = host.Find("Decor/Question_Marks").transform;

        // Prendre un chakra, puis Restitution : il revient sur son cercle, chez les deux.
        var chakra = NearChakra(host, 0);
        Give(host, "Yang1");
        PlayTo(host, "Yang1", chakra);
        Assert.True(Net.Until(() => moi.ObtenirNombreDeChakrasParType(chakra.Cercle) == 1, 10));
        Sees(client, $"{B}Kuns_IA/Kun_IA_{hostHero}/Chakra_{chakra.Cercle} = \"1\"");
        Play(host, "Karma_Restitution");
        host.Do($"click {B}Kun_Joueur/Element_{chakra.Cercle}");
        Assert.True(Net.Until(() => marks.childCount > 0, 5));
        var retour = marks.GetChild(0).GetComponent<QuestionMarkCliquee>().questionMarkData;
        host.Do("click Decor/Question_Marks/" + marks.GetChild(0).name);
        Assert.True(Net.Until(() => GestionPositions.Instance.ObtenirEtat(retour.Tmpcercle, retour.Tmpcaseindex) == 1, 10));
        Assert.Equal(0, moi.NombreTotalDeChakras());
        Sees(client, $"{B}Kuns_IA/Kun_IA_{hostHero}/Chakra_{chakra.Cercle} = \"0\"");
        EndHostTurn(host, client);
        ClientTurn(client);

        // Un vol chez une main vide : rien n'est pris, la main du voleur est rendue.
        var saMain = lui.Main.ToList();
        // The client's hand is emptied only for this steal and put back afterwards.
        lui.Main.Clear();
        PartieChakraKarma_Multi.Instance.VolCarteAdversaire();
        host.Do(kun);
        // Stealing from an empty hand must not open the hand panel.
        Assert.False(host.Find(B + "panel_main_off").activeSelf);
        lui.Main.AddRange(saMain);

        // Une carte "Main" : déplacement puis vol d'une carte au client ; Transfert : les places s'échangent.
        Play(host, "Yang1_Main");
        host.Do("click Decor/Question_Marks/" + marks.GetChild(0).name);
        host.Wait(1.5f);
        host.Do(kun);
        // The host played a card and stole one, so it has 5 and the client has 4.
        Assert.True(Net.Until(() => lui.Main.Count == 4 && moi.Main.Count == 5, 10));
        Sees(client, $"{B}Panel_Defausse/Card_Yang1_Main(Clone)");
        Assert.True(Net.Until(() => client.Count($"{B}Panel_Main/") == 4, 5));
        // The positions are captured before Transfert so their states can be compared after the
        // swap.
        var ici = GestionPositions.Instance.GetPositions().First(p => p.Etat == hostHero + 2);
        var la = GestionPositions.Instance.GetPositions().First(p => p.Etat == clientHero + 2);
        Play(host, "Karma_Transfert");
        host.Do(kun);
        Assert.True(Net.Until(() => ici.Etat == clientHero + 2 && la.Etat == hostHero + 2, 10));
        host.Wait(2f);
        EndHostTurn(host, client);
        ClientTurn(client, pioche: "Yang1");

        // Chacun prend un chakra (le client avec le Yang1 pioché) ; chacun voit celui de l'autre.
        chakra = NearChakra(host, 0);
        Give(host, "Yang1");
        PlayTo(host, "Yang1", chakra);
        Assert.True(Net.Until(() => moi.ObtenirNombreDeChakrasParType(chakra.Cercle) > 0, 10));
        Sees(client, $"{B}Kuns_IA/Kun_IA_{hostHero}/Chakra_{chakra.Cercle} = \"{moi.ObtenirNombreDeChakrasParType(chakra.Cercle)}\"");
        EndHostTurn(host, client);
        var sien = NearChakra(host, 1);
        client.Do("wait 1");
        ClientMoves(client, "Yang1");
        Assert.True(Net.Until(() => lui.ObtenirNombreDeChakrasParType(sien.Cercle) > 0, 10));
        Sees(client, $"{B}Kun_Joueur/Element_{sien.Cercle}/Fond/Chakra = \"{lui.ObtenirNombreDeChakrasParType(sien.Cercle)}\"");
        var texte = host.Find<TMP_Text>($"{B}Kuns_IA/Kun_IA_{clientHero}/Chakra_{sien.Cercle}");
        Assert.True(Net.Until(() => texte.text == lui.ObtenirNombreDeChakrasParType(sien.Cercle).ToString(), 5));
        client.Do($"click {B}Bouton_FinDeTour");
        Assert.True(Net.Until(() => Initialise_Game_Multi.Instance.N_JoueurActif.Value == 0 && G.G_PointsparTour == 5, 10));
        host.Wait(0.5f);

        // Inversion : les socles s'échangent ; Capture : l'hôte reprend un chakra au client.
        int[] avant = { moi.ObtenirNombreDeChakrasParType(chakra.Cercle), lui.ObtenirNombreDeChakrasParType(chakra.Cercle) };
        Play(host, "Karma_Inversion");
        host.Do(kun);
        // Each player now holds the other's former count for that element.
        Assert.True(Net.Until(() => lui.ObtenirNombreDeChakrasParType(chakra.Cercle) == avant[0] && moi.ObtenirNombreDeChakrasParType(chakra.Cercle) == avant[1], 10));
        Sees(client, $"{B}Kun_Joueur/Element_{chakra.Cercle}/Fond/Chakra = \"{avant[0]}\"");
        Turns(host, client);
        Play(host, "Karma_Capture");
        host.Do(kun);
        host.Do($"click {B}Kun_Choix_IA/Element_{chakra.Cercle}");
        // The capture takes one chakra from what the client received in the swap.
        Assert.True(Net.Until(() => lui.ObtenirNombreDeChakrasParType(chakra.Cercle) == avant[0] - 1, 10));
        Sees(client, $"{B}Kun_Joueur/Element_{chakra.Cercle}/Fond/Chakra = \"{avant[0] - 1}\"");
        Turns(host, client);

        // Double Karma : deux cartes Karma de 4 points, défaussées, font avancer de 4 cases.
        Give(host, "Karma_Sensei");
        // Slot 3 again, so Give's Karma_Sensei in slot 4 stays in the hand beside it.
        Main(0)[3] = GestionCartes.Instance.AjouterCarteParNom("Karma_Capture");
        PartieLive_Multi.Instance.EffacerMainDuJoueur(0);
        host.Wait(0.1f);
        var depart = GestionPositions.Instance.GetPositions().First(p => p.Etat == hostHero + 2);
        host.Do($"click {B}Coups_Speciaux/Bouton_DoubleKarma");
        host.Do($"click {B}Panel_Main/Card_Karma_Sensei(Clone)");
        Sees(client, $"{B}Panel_Double_Karma/DoubleKarma_Txt = \"+4\"");
        host.Do($"click {B}Panel_Main/Card_Karma_Capture(Clone)");
        Assert.True(Net.Until(() => marks.childCount > 0, 5));
        host.Do($"click {B}Coups_Speciaux/Bouton_DoubleChakra");          // choisi à la place : les deux cartes reviennent dans la main
        host.Wait(0.1f);
        // Switching to Double Chakra returns both Karma cards, so the hand shows 5 again.
        Assert.Equal(5, host.Find(B + "Panel_Main").transform.childCount);
        host.Do($"click {B}Coups_Speciaux/Bouton_DoubleKarma");
        host.Do($"click {B}Panel_Main/Card_Karma_Sensei(Clone)");
        host.Do($"click {B}Panel_Main/Card_Karma_Capture(Clone)");
        Assert.True(Net.Until(() => marks.childCount > 0, 5));
        host.Do("click Decor/Question_Marks/" + marks.GetChild(0).name);
        // Two cards used leaves 3, and the host has left its starting case.
        Assert.True(Net.Until(() => depart.Etat != hostHero + 2 && moi.Main.Count == 3, 10));
        Sees(client, $"{B}Panel_Defausse/Card_Karma_Capture(Clone)");
    }

    // Le client prend un chakra (hors du cercle "sauf") avec le Yang1 qu'il a pioché, pioche la carte "pioche" (un autre Yang1 par défaut) et finit son tour.
    static int ClientCollects(Game host, Peer client, int sauf, string pioche = "Yang1")
    {
        var lui = GestionCartes.Instance.joueurs[1];
        int avant = lui.NombreTotalDeChakras();
        var chakra = NearChakra(host, 1, sauf);
        client.Do("wait 1");
        ClientTurn(client, pioche: pioche, carte: "Yang1");
        Assert.True(Net.Until(() => lui.NombreTotalDeChakras() == avant + 1, 10));
        return chakra.Cercle;
    }

    [Fact]
    public void MeditationExchangeSenseiAndDoubleChakraActOnBothPeers()
    {
        var (host, client) = Start(0, out _, out _);
        using var g1 = host;
        using var g2 = client;
        var moi = GestionCartes.Instance.joueurs[0];
        var lui = GestionCartes.Instance.joueurs[1];
        int hostHero = G.G_Player[0], clientHero = G.G_Player[1];
        var marks = host.Find("Decor/Question_Marks").transform;

        // Méditation : l'hôte, sur une case Ki (posé là par les appels réseau du jeu, avec sa jumelle de l'autre cercle),
        // va sur une autre case Ki libre ; le client voit son personnage y arriver. Puis l'hôte prend un chakra.
        var depart = new[] { (1, 4, 2, 9), (2, 4, 3, 4), (3, 6, 4, 9), (4, 4, 0, 9) }.First(k =>
            new[] { GestionPositions.Instance.ObtenirEtat(k.Item1, k.Item2), GestionPositions.Instance.ObtenirEtat(k.Item3, k.Item4) }.All(v => v == 0 || v == hostHero + 2));
        foreach (var ici in GestionPositions.Instance.GetPositions().Where(p => p.Etat == hostHero + 2).ToList()) PartieLive_Multi.Instance.ChangeEtatNetwork(ici.Cercle, ici.CaseIndex, 0);
        PartieLive_Multi.Instance.ChangeEtatNetwork(depart.Item1, depart.Item2, hostHero + 2);
        PartieLive_Multi.Instance.ChangeEtatNetwork(depart.Item3, depart.Item4, hostHero + 2);
        // Only the twin is awaited, because it was the last change sent.
        Assert.True(Net.Until(() => GestionPositions.Instance.ObtenirEtat(depart.Item3, depart.Item4) == hostHero + 2, 5));
        Play(host, "Karma_Meditation");
        Assert.True(Net.Until(() => marks.childCount > 0, 5));
        var ki = marks.GetChild(0).GetComponent<QuestionMarkCliquee>().questionMarkData;
        host.Do("click Decor/Question_Marks/" + marks.GetChild(0).name);
        Assert.True(Net.Until(() => GestionPositions.Instance.ObtenirEtat(ki.Tmpcercle, ki.Tmpcaseindex) == hostHero + 2, 10));
        Sees(client, $"[image] Decor/Players/Player_{hostHero}/Anim {GestionPositions.Instance.ObtenirCoordonnees(ki.Tmpcercle, ki.Tmpcaseindex)}");
        // A pause, not a check. The result is ignored.
        Net.Until(() => false, 1.5f);
        var chakra = NearChakra(host, 0);
        int x = chakra.Cercle, dejaX = moi.ObtenirNombreDeChakrasParType(x);
        Give(host, "Yang1");
        PlayTo(host, "Yang1", chakra);
        Assert.True(Net.Until(() => moi.ObtenirNombreDeChakrasParType(x) == dejaX + 1, 10));
        Net.Until(() => false, 1.5f);
        EndHostTurn(host, client);
        ClientTurn(client, pioche: "Yang1");

        // Le client prend deux chakras d'autres éléments.
        EndHostTurn(host, client);
        int a = ClientCollects(host, client, x);
        EndHostTurn(host, client);
        ClientCollects(host, client, x, "Karma_Sensei");

        // Échange : l'hôte donne un chakra de l'élément x contre un de l'élément a du client, chez les deux.
        int[] avant = { moi.ObtenirNombreDeChakrasParType(a), lui.ObtenirNombreDeChakrasParType(a), lui.ObtenirNombreDeChakrasParType(x) };
        Play(host, "Karma_Echange");
        host.Do($"click {B}Kuns_IA/Kun_IA_{clientHero}");
        host.Do($"click {B}Kun_Choix_IA/Element_{a}");
        host.Do($"click {B}Kun_Joueur/Element_{x}");
        // The host's count of x returns to its value before the Yang1 capture, while its count of
        // a gains one.
        Assert.True(Net.Until(() => moi.ObtenirNombreDeChakrasParType(a) == avant[0] + 1 && moi.ObtenirNombreDeChakrasParType(x) == dejaX, 10));
        // On the client, x gains one and a loses one.
        Sees(client, $"{B}Kun_Joueur/Element_{x}/Fond/Chakra = \"{avant[2] + 1}\"");
        Assert.True(client.Until($"{B}Kun_Joueur/Element_{a}/Fond/Chakra = \"{avant[1] - 1}\""));
        host.Wait(1f);
        EndHostTurn(host, client);

        // Sensei : le client le pose sur un élément vide de son socle, puis l'hôte sur un autre ; chez les deux.
        int m = Enumerable.Range(0, 5).First(t => lui.ObtenirNombreDeChakrasParType(t) == 0);
        client.Do($"click {B}Panel_Main/Card_Karma_Sensei(Clone)");
        client.Do($"click {B}Kun_Joueur/Element_{m}");
        // The sensei is stored as hero times 5 plus element. For example, hero 2 on element 3 is
        // 13.
        Assert.True(Net.Until(() => G.G_Sensei == clientHero * 5 + m && !host.Find("Decor/Sensei").activeSelf, 10));
        client.Do("wait 1");
        client.Do($"click {B}Bouton_FinDeTour");
        Assert.True(Net.Until(() => Initialise_Game_Multi.Instance.N_JoueurActif.Value == 0 && G.G_PointsparTour == 5, 10));
        host.Wait(0.3f);
        // A second empty element, different from the one the client chose.
        int e = Enumerable.Range(0, 5).First(t => lui.ObtenirNombreDeChakrasParType(t) == 0 && t != m);
        Play(host, "Karma_Sensei");
        host.Do($"click {B}Kuns_IA/Kun_IA_{clientHero}");
        host.Do($"click {B}Kun_Choix_IA/Element_{e}");
        Assert.True(Net.Until(() => G.G_Sensei == clientHero * 5 + e, 5));
        host.Wait(1f);
        EndHostTurn(host, client);

        // Double Chakra : le client rend ses deux chakras au plateau (3 points) et le sensei revient, chez les deux.
        int surPlateau = GestionPositions.Instance.GetPositions().Count(p => p.Etat == 1);
        // Lists each element once per chakra held. Counts of 1 on element 0 and 2 on element 2
        // give [0, 2, 2]. The loop returns the first two.
        var siens = Enumerable.Range(0, 5).SelectMany(t => Enumerable.Repeat(t, lui.ObtenirNombreDeChakrasParType(t))).ToList();
        client.Do($"click {B}Coups_Speciaux/Bouton_DoubleChakra");
        for (int n = 0; n < 2; n++)
        {
            client.Mark();
            client.Do($"click {B}Kun_Joueur/Element_{siens[n]}");
            ClientClicksAMark(client);
            // The total drops by one each round: siens.Count - 1, then siens.Count - 2.
            Assert.True(Net.Until(() => lui.NombreTotalDeChakras() == siens.Count - 1 - n, 10));
            if (n == 0) Sees(client, $"{B}Explain_Txt = \"Restituer encore 1 chakra.\"");
        }
        // Both returned chakras are back on the board.
        Assert.True(Net.Until(() => G.G_Sensei == -5 && GestionPositions.Instance.GetPositions().Count(p => p.Etat == 1) == surPlateau + 2, 10));
        Sees(client, $"{B}Planche_Point/Points_Txt = \"2\"");
    }
}
