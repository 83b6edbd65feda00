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
        Plateau.Wire(Plateau.Board(live, karma, secret, init), live, karma, secret, init);

        // Quitter avant la fin de la partie : la question, oui ou non.
        var transition = Object.FindObjectsOfType<Transition_Plateau>(true)[0];
        var fin = Get<GameObject>(transition, "fin_Partie");
        foreach (var t in new[] { "questionTxt", "ouiTxt", "nonTxt" }) Set(transition, t, Make<TextMeshProUGUI>(t, fin.transform));
        Button("Bouton_Oui", fin.transform, transition.RetourMenuNormal);
        Button("Bouton_Non", fin.transform, () => fin.SetActive(false));
    }
}
