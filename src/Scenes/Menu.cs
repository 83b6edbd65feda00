using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem.UI;
using static SceneTools;

// Scène 0 "Gogyo_Menu" : ce que la scène de Unity contient, construit en code (shared/SCENES.md).
// Les champs laissés vides sont remplis par le moteur, comme dans une scène où tout est câblé.
public static class Menu
{
    /// <summary>
    /// Builds the whole menu scene in code: the lasting root objects first, then the menu canvas
    /// and its panels.
    /// </summary>
    public static void Build()
    {
        // ---- Racines gardées d'une scène à l'autre : GameManager et l'écran de chargement.
        var root = Go("GameManager", ui: false);
        var gm = root.AddComponent<GameManager>();
        gm.G_Player = new int[5];   // un héros par joueur (5 au plus) : le plateau réseau le lit avant de le remplir
        var sons = root.AddComponent<GestionMusicsSounds>();
        // Fields are filled by name, so each string must stay equal to the field it targets.
        Set(sons, "musicSource", Make<AudioSource>("musicSource", root.transform));
        Set(sons, "soundSource", Make<AudioSource>("soundSource", root.transform));
        Set(sons, "musicTracks", Assets<AudioClip>("music", 7));
        Set(sons, "soundTracks", Assets<AudioClip>("sound", 24));
        // Every sound clip gets a length of one second, so anything that reads a clip's length
        // reads 1.
        foreach (var clip in Get<AudioClip[]>(sons, "soundTracks")) clip.length = 1f;
        root.AddComponent<GestionCartes>().cartesInspector = Cartes.Build(root.transform);
        var positions = root.AddComponent<GestionPositions>();
        var list = Get<System.Collections.Generic.List<GestionPositions.Position>>(positions, "positions");
        for (int cercle = 0; cercle < 5; cercle++)
            for (int c = 0; c < 12; c++) list.Add(new GestionPositions.Position(cercle, c, c == 2 ? 1 : 0));

        var chargementCanvas = Go("Canvas_Chargement");
        chargementCanvas.AddComponent<Canvas>();
        chargementCanvas.AddComponent<Canvas_Chargement>();
        gm.canvas_chargement = chargementCanvas;
        // The loading panel starts hidden, and the bad connection text is filled but disabled.
        gm.chargement = Go("chargement", chargementCanvas.transform, active: false);
        gm.slider_Chargement = Make<Slider>("slider_Chargement", gm.chargement.transform);
        gm.chargement_Txt = Make<TextMeshProUGUI>("chargement_Txt", gm.chargement.transform);
        gm.badConnexion_txt = Make<TextMeshProUGUI>("badConnexion_txt", chargementCanvas.transform);
        gm.badConnexion_txt.text = "bad connexion";
        gm.badConnexion_txt.enabled = false;

        var camera = Make<Camera>("Main Camera");
        // The tag lets Camera.main find this camera.
        camera.tag = "MainCamera";
        Make<UnityEngine.EventSystems.EventSystem>("EventSystem");

        // ---- Le menu
        var canvas = Make<Canvas>("Canvas_Menu").transform;
        canvas.GetComponent<Canvas>().worldCamera = camera;

        var transition = Make<Transition>("Transition", canvas);
        // Transition and the login panel get these same four objects, so both act on one set.
        var planches = Go("Planches", canvas, active: false);
        var blocTexte = Go("Bloc_Texte", canvas);
        var boutonsRonds = Make<Animator>("Boutons_Ronds", canvas);
        var boutonsRondsBack = Make<Animator>("Boutons_Ronds_Back", canvas);
        Set(transition, "Planches", planches);
        Set(transition, "Bloc_Texte", blocTexte);
        Set(transition, "Boutons_Ronds", boutonsRonds);
        Set(transition, "Boutons_Ronds_Back", boutonsRondsBack);
        var multi = Button("button_Multi", canvas, transition.StartMulti);
        // The Button component is disabled, so the multi button starts unclickable.
        multi.enabled = false;
        Set(transition, "button_Multi", multi);
        Set(transition, "cache_Multi", Go("cache_Multi", multi.transform));

        // Connexion : loginAll contient les panneaux login, login_register et forget.
        var loginAll = Go("Login", canvas, active: false);
        var textLogin = loginAll.AddComponent<Affiche_TextLogin>();
        Set(textLogin, "loginAll", loginAll);
        var login = Go("login", loginAll.transform);
        var register = Go("login_register", loginAll.transform, active: false);
        var forget = Go("forget", loginAll.transform, active: false);
        Set(textLogin, "login", login);
        Set(textLogin, "login_register", register);
        Set(textLogin, "forget", forget);
        Set(textLogin, "Con_inputField", new[] { Make<TMP_InputField>("Con_Email", login.transform), Make<TMP_InputField>("Con_Password", login.transform) });
        Set(textLogin, "toggleSouvenir", Make<Toggle>("toggleSouvenir", login.transform));
        Set(textLogin, "Reg_inputField", new[]
        {
            Make<TMP_InputField>("Reg_Pseudo", register.transform), Make<TMP_InputField>("Reg_Password", register.transform),
            Make<TMP_InputField>("Reg_Confirm", register.transform), Make<TMP_InputField>("Reg_Email", register.transform),
        });
        // The paths are relative to loginAll and must match the names given by Make; Find also
        // reaches the inactive login_register panel.
        foreach (var field in new[] { "login/Con_Password", "login_register/Reg_Password", "login_register/Reg_Confirm" })
            loginAll.transform.Find(field).GetComponent<TMP_InputField>().contentType = TMP_InputField.ContentType.Password;   // mots de passe cachés
        Set(textLogin, "Reset_inputField", Make<TMP_InputField>("Reset_Email", forget.transform));
        // Each space-separated name is both the child's name and the field it fills.
        foreach (var (panel, texts) in new[] { (login, "plancheLogin pseudoPlaceholder passwordPlaceholder remember buttonRegister infoBulle"),
            (register, "plancheRegister pseudo2Placeholder password2Placeholder passwordconfirmPlaceholder emailPlaceholder infoBulleRegister"),
            (forget, "forget_question forget_oui forget_non") })
            foreach (var name in texts.Split(' ')) Set(textLogin, name, Make<TextMeshProUGUI>(name, panel.transform));
        Set(textLogin, "bad", Go("bad", register.transform, active: false));
        Set(textLogin, "Planches", planches);
        Set(textLogin, "Bloc_Texte", blocTexte);
        Set(textLogin, "Boutons_Ronds", boutonsRonds);
        Set(textLogin, "Boutons_Ronds_Back", boutonsRondsBack);
        Button("Bouton_Register", login.transform, () => { login.SetActive(false); register.SetActive(true); });
        Button("Bouton_Login", register.transform, () => { register.SetActive(false); login.SetActive(true); });
        Button("Bouton_Forget", login.transform, () => { forget.SetActive(true); textLogin.Load_Reset(); });
        Button("Bouton_Oui", forget.transform, textLogin.Appel_Reset);
        Button("Bouton_Non", forget.transform, () => forget.SetActive(false));
        // Opening the login panel also refreshes its texts.
        gm.registerGo = Button("registerGo", canvas, () => { loginAll.SetActive(true); textLogin.DisplayTextLogin(); });

        // Solo : choix du nombre d'adversaires et du héros.
        var solo = Go("Solo", canvas);
        Set(transition, "Solo", solo);
        var menuSolo = solo.AddComponent<Menu_SOLO>();
        menuSolo.Transition = transition;
        Set(menuSolo, "images", Assets<Sprite>("perso", 6));
        Set(menuSolo, "nbPlayersGroup", NbPlayers(solo.transform, menuSolo.ChangeNbPlayer));
        var secret = Button("buttonSecret", solo.transform, menuSolo.StartSecret);
        var extreme = Button("buttonExtreme", solo.transform, menuSolo.StartExtrem);
        // Both mode buttons start disabled.
        secret.enabled = extreme.enabled = false;
        Set(menuSolo, "buttonSecret", secret);
        Set(menuSolo, "buttonExtreme", extreme);
        Set(menuSolo, "cacheSecret", Go("cacheSecret", secret.transform));
        Set(menuSolo, "cacheExtreme", Go("cacheExtreme", extreme.transform));
        Set(menuSolo, "cacheResume", Go("cacheResume", solo.transform, active: false));

        // Panneaux XP, questionnaire, tutoriel, paramètres : chacun s'ouvre par son bouton du menu.
        var panelXP = Go("Panel_XP", canvas, active: false);
        var xp = panelXP.AddComponent<Affiche_Text_XP>();
        Set(xp, "cadenas_OnOff", Objects("cadenas", 7, panelXP.transform));
        Set(xp, "bouton_fb", Button("bouton_fb", panelXP.transform, xp.Clic_fb));
        Set(xp, "bouton_insta", Button("bouton_insta", panelXP.transform, xp.Clic_insta));
        Button("Bouton_Buy", panelXP.transform, xp.OpenItchio);
        Set(xp, "bouton_back", Button("bouton_back", panelXP.transform, () => panelXP.SetActive(false)));
        Button("Bouton_XP", canvas, () => { panelXP.SetActive(true); xp.DisplayText(0); xp.DisplayXP(); xp.DisplayCadenasOnOff(); });

        var panelForm = Go("Panel_Questionnaire", canvas, active: false);
        var form = panelForm.AddComponent<Affiche_Text_Questionnaire>();
        var groups = new System.Collections.Generic.List<ToggleGroup>();
        // One answer list per question; the loop below runs over exactly these five, and question
        // 3 has three choices.
        string[][] answers = { new[] { "oui", "non" }, new[] { "oui", "non" }, new[] { "oui", "non" }, new[] { "30", "35", "40" }, new[] { "oui", "non" } };
        for (int q = 0; q < 5; q++)
        {
            var g = Make<ToggleGroup>(q.ToString(), panelForm.transform);
            // Joining the group lets only one answer per question be on.
            foreach (var a in answers[q]) Make<Toggle>(a, g.transform).group = g;
            groups.Add(g);
        }
        Set(form, "toggleGroups", groups);
        var validate = Button("validateButton", panelForm.transform, form.ValidateButton);
        // Validation starts blocked.
        validate.interactable = false;
        Set(form, "validateButton", validate);
        Set(form, "bouton_back", Button("bouton_back", panelForm.transform, () => panelForm.SetActive(false)));
        // Set here rather than with the XP panel because the click needs panelForm and form, which
        // only exist from this point.
        Set(xp, "bouton_form", Button("bouton_form", panelXP.transform, () => { panelForm.SetActive(true); form.DisplayText(0); }));

        var panelTuto = Go("Panel_Tuto", canvas, active: false);
        var tuto = panelTuto.AddComponent<Affiche_Text_Tuto>();
        Button("Bouton_Tuto", canvas, () => { panelTuto.SetActive(true); tuto.DisplayText(0); });

        var panelParam = Go("Panel_Param", canvas, active: false);
        var param = panelParam.AddComponent<Parametres>();
        foreach (var slider in new[] { "sliderSfx", "sliderMusic", "sliderReflexion" }) Set(param, slider, Make<Slider>(slider, panelParam.transform));
        var karma = Make<Toggle>("karmaToggle", panelParam.transform);
        // Both listeners ignore the new toggle value.
        karma.onValueChanged.AddListener(_ => param.OnToggledisplayCadenas());
        var circle = Make<Toggle>("circleToggle", panelParam.transform);
        circle.onValueChanged.AddListener(_ => param.OnToggleValueChanged());
        Set(param, "karmaToggle", karma);
        Set(param, "circleToggle", circle);
        Button("Bouton_Flag", panelParam.transform, param.DisplayFlag);
        Button("Bouton_Close", panelParam.transform, param.CloseParam);
        Button("Bouton_Param", canvas, param.OpenParam);

        // Aide, zoom, bouton Quitter, décor et curseur de manette.
        var explain = Make<Affiche_TextExplain>("Affiche_TextExplain", canvas);
        var canvasExplain = Go("Canvas_Explain", explain.transform, active: false);
        Set(explain, "Canvas_Explain", canvasExplain);
        foreach (var name in "XP_Txt Param_Txt Credits_Txt Tuto_Txt Multi_Txt Solo_Txt Exit_Txt".Split(' ')) Set(explain, name, Make<TextMeshProUGUI>(name, canvasExplain.transform));
        Set(explain, "buttonToDisable", Button("Bouton_Gogyo", canvas, explain.DisplayTextExplain));
        Set(Make<Zoom>("Zoom", canvas), "tableau", Objects("tableau", 10, canvas));
        // Bouton_Scale is given the quit button's own Image and Button.
        var quit = Button("Bouton_Quit", canvas).gameObject;
        quit.AddComponent<Animator>();
        var scale = quit.AddComponent<Bouton_Scale>();
        Set(scale, "cible", quit.GetComponent<Image>());
        Set(scale, "buttonToDisable", quit.GetComponent<Button>());
        quit.GetComponent<Button>().onClick.AddListener(scale.QuitGame);
        Make<CherryTree>("CherryTree", canvas).cherryTreeAni = Make<Animator>("cherryTreeAni", canvas);
        Make<CircleRotate>("CircleRotate", canvas);
        var hover = Button("Bouton_Credits", canvas).gameObject.AddComponent<HoverButton>();
        // Taken before VirtualMouse and its cursors are added to the canvas; they are appended
        // after it, so this index stays right.
        Set(hover, "originalIndex", hover.transform.GetSiblingIndex());

        var mouse = Go("VirtualMouse", canvas);
        mouse.AddComponent<VirtualMouseInput>();
        var virtualMouse = mouse.AddComponent<VirtualMouseUI>();
        // Adding the Canvas turned its transform into a RectTransform, which is what makes this
        // cast hold.
        Set(virtualMouse, "canvasRectTransform", (RectTransform)canvas);
        Set(virtualMouse, "gamepadCursor", Go("gamepadCursor", canvas));
        Set(virtualMouse, "mouseCursor", Go("mouseCursor", canvas));
    }
}
