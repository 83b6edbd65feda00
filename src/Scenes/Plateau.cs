/*
 * Builds the solo board scene. Board lays out what the solo and network boards share: camera, 3D
 * decor, hand and kun panels, secret and extreme panels, and help. It writes every created object
 * into the scripts' fields by name through Set, and returns the board's buttons without listeners.
 * The order matters. The game scripts are created first, so Board has targets for Set. Wire runs
 * after Board, because the buttons exist only once Board has returned. Wire takes dynamic
 * arguments, so one body serves both the solo and the _Multi scripts, provided they expose the
 * same method names.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneTools;

// Scène 1 "Gogyo_Plateau" : le plateau de la partie solo (shared/SCENES.md).
// Board() construit ce que le plateau solo et le plateau réseau ont en commun et remplit les champs
// de leurs scripts (mêmes noms) ; chaque scène branche ensuite ses boutons sur ses propres scripts.
public static class Plateau
{
    /// <summary>Les boutons du plateau, que chaque scène relie à ses scripts.</summary>
    public class Boutons
    {
        /// <summary>
        /// These fields stay null until Board fills them; Wire on a fresh Boutons would throw
        /// NullReferenceException.
        /// </summary>
        public Button finDeTour, gauche, droite, doubleKarma, doubleChakra, nbCartes, secretAdv, extremAdv;
        public Toggle explain;
        /// <summary>
        /// Five slots each, matching the five opponent kuns and the five elements that Board's
        /// loops create.
        /// </summary>
        public Button[] kunsIA = new Button[5], choixElements = new Button[5], joueurElements = new Button[5];
    }

    public static void Build()
    {
        // Ordre des Awake : PartieLive, PartieChakraKarma, PartieSecret, PartieAdversaires, puis Initialise_Game.
        var live = Make<PartieLive>("PartieLive");
        var karma = Make<PartieChakraKarma>("PartieChakraKarma");
        var secret = Make<PartieSecret>("PartieSecret");
        // No reference is kept: PartieAdversaires needs no field filled and no button here, and
        // only the solo scene creates it.
        Make<PartieAdversaires>("PartieAdversaires");
        var init = Make<Initialise_Game>("Initialise_Game");
        // Board first, then Wire, because Wire adds listeners to the buttons Board returns.
        Wire(Board(live, karma, secret, init), live, karma, secret, init);
    }

    /// <summary>Les boutons du plateau sur les scripts de la partie, solo ou réseau (mêmes noms de méthodes).</summary>
    public static void Wire(Boutons b, dynamic live, dynamic karma, PartieSecret secret, dynamic init)
    {
        b.finDeTour.onClick.AddListener(() => live.FindeTourJoueur(0));
        // Left passes +2.5 to MoveCamera and right passes -2.5.
        b.gauche.onClick.AddListener(() => live.MoveCamera(2.5f));
        b.droite.onClick.AddListener(() => live.MoveCamera(-2.5f));
        // The toggle's new value is ignored; every change, on or off, calls the same method.
        b.explain.onValueChanged.AddListener(_ => live.OnToggleDisplayExplainCard());
        b.doubleKarma.onClick.AddListener(() => karma.Double_Karma());
        b.doubleChakra.onClick.AddListener(() => karma.Double_Chakra());
        b.nbCartes.onClick.AddListener(() => init.Display_NbCards());
        b.secretAdv.onClick.AddListener(() => { karma.DisplayAdvSecret(); secret.DisplayBouton_SecretAdv(false); });
        b.extremAdv.onClick.AddListener(() => { karma.DisplayAdvSecret(); secret.DisplayBouton_ExtremAdv(false); });
        for (int i = 0; i < 5; i++)
        {
            // The copy is needed because the lambdas capture the for variable, which ends at 5.
            // Without n, every button would pass 5 instead of its own index.
            int n = i;
            // Opponent kun i calls Display_Choix_KunIA(i), choice element e calls
            // Karma_Capture(e), and player element e calls Karma_Echange(e).
            b.kunsIA[i].onClick.AddListener(() => karma.Display_Choix_KunIA(n));
            b.choixElements[i].onClick.AddListener(() => karma.Karma_Capture(n));
            b.joueurElements[i].onClick.AddListener(() => karma.Karma_Echange(n));
        }
    }

    /// <summary>Le plateau commun : live = PartieLive(_Multi), karma = PartieChakraKarma(_Multi), init = Initialise_Game(_Multi).</summary>
    public static Boutons Board(MonoBehaviour live, MonoBehaviour karma, PartieSecret secret, MonoBehaviour init)
    {
        var b = new Boutons();
        Make<Camera>("Main Camera").tag = "MainCamera";
        Make<UnityEngine.EventSystems.EventSystem>("EventSystem");
        // Inactive container: the chakra and question-mark templates created under it stay hidden.
        var prefabs = Go("Prefabs", active: false, ui: false);

        // ---- Le décor 3D : les 60 cases, les chakras, les personnages, les points d'interrogation.
        var decor = Go("Decor", ui: false);
        Set(live, "decor", decor);
        var positions = Go("Positions", decor.transform, ui: false);
        // Sixty positions on five rings of twelve, radius 10. The ring is n / 12 in integer
        // division, and its centre is shifted 30 units along x per ring. The angle steps by π/6.
        // For example, n = 15 is ring 1 at angle π/2, which gives roughly (30, 0, 10).
        for (int n = 0; n < 60; n++)
        {
            float a = n % 12 * Mathf.PI / 6;
            Go("Pos_" + n, positions.transform, ui: false).transform.localPosition = new Vector3(n / 12 * 30 + 10 * Mathf.Cos(a), 0, 10 * Mathf.Sin(a));
        }
        Set(live, "parentPositions", positions.transform);
        Set(live, "parentchakra", Go("Chakras", decor.transform, ui: false).transform);
        Set(live, "ref_questionMark", Go("Question_Marks", decor.transform, ui: false).transform);
        Set(live, "newColor", new Color(0.5f, 0f, 0.1f, 1f));

        // One chakra template per element index 0 to 4, each with a SpriteRenderer and a
        // Chakra_Parabole.
        var chakras = new GameObject[5];
        for (int e = 0; e < 5; e++)
        {
            chakras[e] = Go("Chakra_" + e, prefabs.transform, ui: false);
            chakras[e].AddComponent<SpriteRenderer>();
            chakras[e].AddComponent<Chakra_Parabole>();
        }
        Set(live, "chakra", chakras);
        var question = Go("Question_Mark", prefabs.transform, ui: false);
        // The BoxCollider lets a click ray hit the question mark; the Physics stub below returns
        // the clicked object's Collider.
        question.AddComponent<BoxCollider>();
        question.AddComponent<QuestionMarkCliquee>();
        Make<TextMeshPro>("Label", Make<SpriteRenderer>("Question_Mark_Sprite", question.transform).transform).text = "?";
        Set(live, "questionMark", question);

        var joueurs = Go("Players", decor.transform, ui: false);
        Set(live, "parentplayer", joueurs.transform);
        var player = new GameObject[5];
        var anim = new Animator[5];
        var outline = new Animator[5];
        var pseudo = new TextMeshPro[5];
        var pseudoOutline = new TextMeshPro[5];
        // Five inactive players, indexed h. Anim and Anim_Outline are separate children, each with
        // an Animator and a SpriteRenderer. PlayerAnim and BillBoard sit on the Anim child and
        // point at the outline. The arrays handed to live stay index-aligned with player.
        for (int h = 0; h < 5; h++)
        {
            player[h] = Go("Player_" + h, joueurs.transform, active: false, ui: false);
            anim[h] = Make<Animator>("Anim", player[h].transform);
            anim[h].gameObject.AddComponent<SpriteRenderer>();
            outline[h] = Make<Animator>("Anim_Outline", player[h].transform);
            outline[h].gameObject.AddComponent<SpriteRenderer>();
            var playerAnim = anim[h].gameObject.AddComponent<PlayerAnim>();
            Set(playerAnim, "anim", anim[h]);
            Set(playerAnim, "animOutline", outline[h]);
            Set(anim[h].gameObject.AddComponent<BillBoard>(), "outlinePlayer", outline[h].gameObject);
            pseudo[h] = Make<TextMeshPro>("Pseudo", player[h].transform);
            pseudoOutline[h] = Make<TextMeshPro>("Pseudo_Outline", player[h].transform);
        }
        Set(live, "player", player);
        Set(live, "playeranimator", anim);
        Set(live, "playeranimatoroutline", outline);
        Set(live, "Pseudo_txt", pseudo);
        Set(live, "Pseudo_Outline_txt", pseudoOutline);
        // Twelve inactive Vfx objects and six Magic particle systems go to the karma script, not
        // to live.
        var vfx = Objects("Vfx", 12, decor.transform, active: false);
        Set(karma, "Vfx", vfx);
        Set(karma, "magicsystem", Many<ParticleSystem>("Magic", 6, decor.transform));

        // ---- L'interface : main, défausse, carte choisie, points, explications.
        var canvas = Make<Canvas>("Canvas_Plateau").transform;
        Set(live, "panel_main", Go("Panel_Main", canvas).transform);
        Set(live, "panel_defausse", Go("Panel_Defausse", canvas).transform);
        Set(live, "panel_choix", Go("Panel_Choix", canvas).transform);
        Set(live, "trash_main", Go("Trash_Main", canvas, active: false).transform);
        if (live is PartieLive) Set(live, "panel_ADV", Go("Panel_ADV", canvas, active: false).transform);  // "SUPPRIMER" : la main de l'adversaire, cachée (solo seulement)
        Set(live, "cardDisplay", Make<TextMeshProUGUI>("Explain_Txt", canvas));
        var planche = Make<Animator>("Planche_Point", canvas);
        Set(live, "totPointsScale", planche);
        Set(live, "totPointsDisplay", Make<TextMeshProUGUI>("Points_Txt", planche.transform));
        // isOn is set before Wire adds the listener, so starting the toggle on calls
        // OnToggleDisplayExplainCard zero times.
        b.explain = Make<Toggle>("Toggle_Explain", canvas);
        b.explain.isOn = true;
        Set(live, "ToggleExplain", b.explain);
        Set(live, "ExplainBack", Go("ExplainBack", canvas));
        // The same Retour_Menu animator is given to live here and to Transition_Plateau further
        // down.
        var retourMenu = Make<Animator>("Retour_Menu", canvas);
        Set(live, "retourMenu", retourMenu);
        b.finDeTour = Button("Bouton_FinDeTour", canvas);
        // The end-of-turn label lives under the button but is filled in by init, not live.
        Set(init, "FindeTour_txt", Make<TextMeshProUGUI>("FindeTour_Txt", b.finDeTour.transform));
        b.gauche = Button("Bouton_Gauche", canvas);
        b.droite = Button("Bouton_Droite", canvas);
        var heads = Go("Heads", canvas);
        Set(live, "head_outline", Many<Image>("Head_Outline", 5, heads.transform));

        // ---- Les socles (kuns) : ceux des adversaires, celui choisi pendant un karma, celui du joueur.
        var kuns = Go("Kuns_IA", canvas);
        Set(karma, "kunParent", kuns);
        var kunIA = new GameObject[5];
        // Five opponent kun buttons start hidden. Each gets five chakra counters reading "0",
        // stored in the fields ChakraIA_0 to ChakraIA_4. kunIA holds the same objects as b.kunsIA.
        for (int h = 0; h < 5; h++)
        {
            b.kunsIA[h] = Button("Kun_IA_" + h, kuns.transform);
            kunIA[h] = b.kunsIA[h].gameObject;
            kunIA[h].SetActive(false);
            var texts = Many<TextMeshProUGUI>("Chakra", 5, kunIA[h].transform);
            foreach (var t in texts) t.text = "0";
            Set(karma, "ChakraIA_" + h, texts);
        }
        Set(karma, "kunIA", kunIA);
        var choix = Go("Kun_Choix_IA", canvas, active: false);
        Set(karma, "kun_Choix_IA", choix);
        Set(karma, "IA_perso_heads", Make<Image>("IA_perso_heads", choix.transform));
        Set(karma, "IA_kun", Make<Image>("IA_kun", choix.transform));
        var chakraIA = new TextMeshProUGUI[5];
        for (int e = 0; e < 5; e++)
        {
            b.choixElements[e] = Button("Element_" + e, choix.transform);
            // On the chosen opponent kun the counter is nested Element_e/Socle/Fond/Chakra. On the
            // player's kun it is Element_e/Fond/Chakra.
            chakraIA[e] = Make<TextMeshProUGUI>("Chakra", Go("Fond", Go("Socle", b.choixElements[e].transform).transform).transform);
        }
        Set(karma, "ChakraIA", chakraIA);
        var kunJoueur = Go("Kun_Joueur", canvas);
        Set(karma, "panel_joueur_off", kunJoueur.transform);
        Set(karma, "kun", kunJoueur.AddComponent<Image>());
        Set(karma, "perso_heads", Make<Image>("perso_heads", kunJoueur.transform));
        Set(karma, "perso_heads_outline", Make<Image>("perso_heads_outline", kunJoueur.transform));
        var chakraJoueur = new TextMeshProUGUI[5];
        for (int e = 0; e < 5; e++)
        {
            b.joueurElements[e] = Button("Element_" + e, kunJoueur.transform);
            chakraJoueur[e] = Make<TextMeshProUGUI>("Chakra", Go("Fond", b.joueurElements[e].transform).transform);
        }
        Set(karma, "ChakraJoueur", chakraJoueur);
        Set(karma, "sensei", Go("Sensei", decor.transform, ui: false));
        Set(karma, "senseiback", Go("Sensei_Back", canvas, active: false));
        Set(karma, "senseichoixback", Go("Sensei_Choix_Back", choix.transform, active: false));
        Set(karma, "images_head", Assets<Sprite>("head", 5));
        Set(karma, "images_kun", Assets<Sprite>("kun", 5));
        // Five panels, each named after the karma field it fills.
        foreach (var panel in new[] { "panel_ia_off", "panel_main_off", "panel_choixjoueur_off", "panel_choix_IA_off", "panel_kun_joueur_off" })
            Set(karma, panel, Go(panel, canvas).transform);
        var doubleKarma = Go("Panel_Double_Karma", canvas, active: false);
        Set(karma, "panel_double_karma", doubleKarma.transform);
        // The double karma text goes to live, although its panel belongs to karma.
        Set(live, "totPointsDoubleKarma", Make<TextMeshProUGUI>("DoubleKarma_Txt", doubleKarma.transform));
        Set(karma, "panel_double_chakra", Go("Panel_Double_Chakra", canvas, active: false).transform);
        var coups = Go("Coups_Speciaux", canvas);
        b.doubleKarma = Button("Bouton_DoubleKarma", coups.transform);
        b.doubleChakra = Button("Bouton_DoubleChakra", coups.transform);
        // One Adv_Text serves two scripts: karma gets an Animator added to it, and init gets the
        // text component itself.
        var advText = Make<TextMeshProUGUI>("Adv_Text", canvas);
        Set(karma, "adv_Text", advText.gameObject.AddComponent<Animator>());
        Set(init, "adv_Text", advText);

        // ---- Initialise_Game : fonds des socles, virgules, nombre de cartes des adversaires.
        Set(init, "bigkunIA", Go("BigKunIA", kuns.transform, active: false));
        Set(init, "littlekunIA", Go("LittleKunIA", kuns.transform, active: false));
        Set(init, "Virgule_Left", Objects("Virgule_Left", 2, canvas, active: false));
        Set(init, "Virgule_Right", Objects("Virgule_Right", 2, canvas, active: false));
        // Five hidden Nb_Cards objects under the kuns, each with an Nb text. nb_cards and
        // nb_cards_txt share the index h.
        var nbCards = Objects("Nb_Cards", 5, kuns.transform, active: false);
        var nbCardsTxt = new TextMeshProUGUI[5];
        for (int h = 0; h < 5; h++) nbCardsTxt[h] = Make<TextMeshProUGUI>("Nb", nbCards[h].transform);
        Set(init, "nb_cards", nbCards);
        Set(init, "nb_cards_txt", nbCardsTxt);
        Set(init, "Vfx_nbcards", Go("Vfx_nbcards", canvas, active: false));
        b.nbCartes = Button("Bouton_NbCartes", canvas);

        // ---- Modes secret et extrême.
        var secretPanel = Go("Secret", canvas, active: false);
        Set(secret, "secret", secretPanel);
        Set(secret, "secret_txt", Many<TextMeshProUGUI>("Secret_Txt", 5, secretPanel.transform));
        Set(secret, "secretBackground", Go("Secret_Background", canvas, active: false));
        var secretAll = Go("Secret_All", canvas, active: false);
        Set(secret, "secretAll", secretAll);
        Button("Bouton_Secret", secretAll.transform, secret.DisplaySecretJoueur);
        b.secretAdv = Button("Bouton_SecretAdv", canvas);
        // Both opponent-reveal buttons start hidden, and the secret script gets the same
        // GameObjects that Wire binds.
        b.secretAdv.gameObject.SetActive(false);
        Set(secret, "secretAdv", b.secretAdv.gameObject);
        var extremAll = Go("Extrem_All", canvas, active: false);
        Set(secret, "extremAll", extremAll);
        Button("Bouton_Extrem", extremAll.transform, secret.DisplayExtremJoueur);
        b.extremAdv = Button("Bouton_ExtremAdv", canvas);
        b.extremAdv.gameObject.SetActive(false);
        Set(secret, "extremAdv", b.extremAdv.gameObject);
        var extremAdvUI = Objects("Extrem_Adv", 5, kuns.transform, active: false);
        Set(secret, "extremAdvUI", extremAdvUI);
        // Six extreme texts. Indices 0 to 4 sit under each opponent's Extrem_Adv object, and index
        // 5 sits under Extrem_All.
        var extremTxt = new TextMeshProUGUI[6];
        for (int h = 0; h < 6; h++) extremTxt[h] = Make<TextMeshProUGUI>("Extrem_Txt", h < 5 ? extremAdvUI[h].transform : extremAll.transform);
        Set(secret, "extrem_txt", extremTxt);

        // ---- Retour au menu et aide du plateau.
        var transition = Make<Transition_Plateau>("Transition_Plateau", canvas);
        Set(transition, "retourMenu", retourMenu);
        // Fin_Partie starts hidden under the transition. MultiPlateau fetches it afterwards
        // through Get to add its question and its yes/no buttons.
        Set(transition, "fin_Partie", Go("Fin_Partie", transition.transform, active: false));
        Button("Bouton_Menu", canvas, transition.RetourMenu);
        var explain = Make<Affiche_TextExplain_Plato>("Affiche_TextExplain_Plato", canvas);
        // Each panel's field is named like its object. The texts run X1 to X6, S1 to S4 and E1 to
        // E4, numbered from 1.
        foreach (var (panel, prefix, count) in new[] { ("Canvas_Explain", "X", 6), ("Canvas_Explain_Secret", "S", 4), ("Canvas_Explain_Extrem", "E", 4) })
        {
            var p = Go(panel, explain.transform, active: false);
            Set(explain, panel, p);
            for (int i = 1; i <= count; i++) Set(explain, prefix + i + "_Txt", Make<TextMeshProUGUI>(prefix + i + "_Txt", p.transform));
        }
        Button("Bouton_Aide", canvas, explain.DisplayTextExplain);
        // Every Boutons field and array slot is filled at this point, so each listener Wire adds
        // has a target.
        return b;
    }
}
