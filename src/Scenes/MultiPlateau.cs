using TMPro;
using UnityEngine;
using static SceneTools;

// Scène 3 "Gogyo_Multi_Plateau" : le plateau du jeu en réseau, "comme le plateau solo" (shared/SCENES.md) :
// le plateau commun de Plateau.Board avec les scripts réseau, sans PartieAdversaires.
public static class MultiPlateau
{
    public static void Build()
    {
        // Ordre des Awake : PartieLive_Multi, PartieChakraKarma_Multi, PartieSecret, puis Initialise_Game_Multi.
        var live = Make<PartieLive_Multi>("PartieLive_Multi");
        var karma = Make<PartieChakraKarma_Multi>("PartieChakraKarma_Multi");
        var secret = Make<PartieSecret>("PartieSecret");
        var init = Make<Initialise_Game_Multi>("Initialise_Game_Multi");
        var b = Plateau.Board(live, karma, secret, init);

        b.finDeTour.onClick.AddListener(() => live.FindeTourJoueur(0));
        b.gauche.onClick.AddListener(() => live.MoveCamera(2.5f));
        b.droite.onClick.AddListener(() => live.MoveCamera(-2.5f));
        b.explain.onValueChanged.AddListener(_ => live.OnToggleDisplayExplainCard());
        b.doubleKarma.onClick.AddListener(karma.Double_Karma);
        b.doubleChakra.onClick.AddListener(karma.Double_Chakra);
        b.nbCartes.onClick.AddListener(init.Display_NbCards);
        b.secretAdv.onClick.AddListener(() => { karma.DisplayAdvSecret(); secret.DisplayBouton_SecretAdv(false); });
        b.extremAdv.onClick.AddListener(() => { karma.DisplayAdvSecret(); secret.DisplayBouton_ExtremAdv(false); });
        for (int i = 0; i < 5; i++)
        {
            int n = i;
            b.kunsIA[i].onClick.AddListener(() => karma.Display_Choix_KunIA(n));
            b.choixElements[i].onClick.AddListener(() => karma.Karma_Capture(n));
            b.joueurElements[i].onClick.AddListener(() => karma.Karma_Echange(n));
        }

        // Quitter avant la fin de la partie : la question, oui ou non.
        var transition = Object.FindObjectsOfType<Transition_Plateau>(true)[0];
        var fin = Get<GameObject>(transition, "fin_Partie");
        foreach (var t in new[] { "questionTxt", "ouiTxt", "nonTxt" }) Set(transition, t, Make<TextMeshProUGUI>(t, fin.transform));
        Button("Bouton_Oui", fin.transform, transition.RetourMenuNormal);
        Button("Bouton_Non", fin.transform, () => fin.SetActive(false));
    }
}
