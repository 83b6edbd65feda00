/*
 * Builds the network lobby scene in code: a NetworkManager with a Unity transport, a camera, an
 * event system and one canvas. On that canvas it adds the Transition_Multi return button, the
 * Menu_Controller_Multi panels and inputs, and the Affiche_Text_Multi help texts. Each button is
 * bound at build time to a method of one of these three scripts. Set hands each script the objects
 * it needs, through fields named as strings. Panels uno and clavier start visible; duo and wait
 * start hidden.
 */
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UI;
using static SceneTools;

// Scène 2 "Gogyo_Multi_Menu" : le salon du jeu en réseau (héberger ou rejoindre), construit en code (shared/SCENES.md).
public static class Lobby
{
    public static void Build()
    {
        // NetworkManager : gardé d'une scène à l'autre (il se garde lui-même), avec son transport.
        var nm = Go("NetworkManager", ui: false);
        var network = nm.AddComponent<NetworkManager>();
        nm.AddComponent<UnityTransport>();

        Make<Camera>("Main Camera").tag = "MainCamera";
        Make<UnityEngine.EventSystems.EventSystem>("EventSystem");
        var canvas = Make<Canvas>("Canvas_Multi").transform;

        var transition = Make<Transition_Multi>("Transition_Multi", canvas);
        // Transition_Multi gets the NetworkManager component built just above, not a lookup.
        Set(transition, "networkManager", network);
        Button("Bouton_Retour", canvas, transition.RetourMenu);

        // Menu_Controller_Multi : uno = choix du nombre de joueurs, Hôte / Client ; duo = choix du mode ; wait ; clavier.
        var menu = Make<Menu_Controller_Multi>("Menu_Controller_Multi", canvas);
        menu.statusText = Make<TextMeshProUGUI>("statusText", canvas);
        var uno = Go("uno", canvas);
        var duo = Go("duo", canvas, active: false);
        var clavier = Go("clavier", canvas);
        Set(menu, "uno", uno);
        Set(menu, "duo", duo);
        Set(menu, "wait", Go("wait", canvas, active: false));
        Set(menu, "clavier", clavier);
        // The player-count group is built under uno and reports changes to ChangeRequiredPlayers.
        Set(menu, "nbPlayersGroup", NbPlayers(uno.transform, menu.ChangeRequiredPlayers));
        var ip = Make<TMP_InputField>("ipInputField", uno.transform);
        var port = Make<TMP_InputField>("portInputField", uno.transform);
        Set(menu, "ipInputField", ip);
        Set(menu, "portInputField", port);
        // Detect_Focus takes 0 for the IP field and 1 for the port field.
        Button("Focus_IP", ip.transform, () => menu.Detect_Focus(0));
        Button("Focus_Port", port.transform, () => menu.Detect_Focus(1));
        Button("Bouton_ZeroTier", uno.transform, menu.DisplayZeroTier);
        Button("Bouton_Hote", uno.transform, menu.BeforeCheckStartHost);
        Button("Bouton_Client", uno.transform, menu.StartClient);
        // Splitting on spaces gives twelve keys: the ten digits, "." and "EFFACE". Each lambda
        // keeps its own key, because a foreach variable is fresh in every iteration.
        foreach (var key in "0 1 2 3 4 5 6 7 8 9 . EFFACE".Split(' '))
            Button("Key_" + key, clavier.transform, () => menu.Clavier_OnKeyPress(key));
        // Modes : normal, secret, extrême ; chacun lance l'hôte.
        for (int mode = 0; mode < 3; mode++)
        {
            // A copy is needed because the lambdas capture the for variable, which ends at 3.
            // Without m, every mode button would pass 3.
            int m = mode;
            // StartMulti runs before CheckStartHost, so the mode is set before the host check.
            Button("Mode_" + mode, duo.transform, () => { menu.StartMulti(m); menu.CheckStartHost(); });
        }

        // Textes et aide du mode réseau.
        var texts = Make<Affiche_Text_Multi>("Affiche_Text_Multi", canvas);
        foreach (var name in new[] { "nbJoueurs", "hote", "discord" }) Set(texts, name, Make<TextMeshProUGUI>(name, canvas));
        var explain = Go("Canvas_Explain_Multi", canvas, active: false);
        Set(texts, "Canvas_Explain_Multi", explain);
        // Seven help texts, E0_Txt to E6_Txt, numbered from 0.
        for (int i = 0; i < 7; i++) Set(texts, "E" + i + "_Txt", Make<TextMeshProUGUI>("E" + i + "_Txt", explain.transform));
        // Index 0 serves the ZeroTier button and index 1 the Discord button below.
        Set(texts, "url", new[] { "https://my.zerotier.com/", "https://discord.com/" });
        Button("Bouton_Aide", canvas, texts.DisplayTextExplain);
        Button("Bouton_ZeroTier_Site", explain.transform, () => texts.OpenURL(0));
        Button("Bouton_Discord", canvas, () => texts.OpenURL(1));
    }
}
