/*
 * Turns a fixed card table into the card manager's inspector records, plus one hidden template
 * object per card. Build walks the table in order. For each row it creates a Card_ object with an
 * Image, a face label and a CarteCliquee component, fills that component's name, cost and
 * bilingual help through Set, and adds a record pointing at the template. The returned list keeps
 * the table order, which the deck's choice of entries depends on.
 */
using System.Collections.Generic;
using UnityEngine;
using static SceneTools;

// Les données des cartes (GestionCartes.cartesInspector) et leurs prefabs.
// Le deck prend les 76 premières cartes de la liste, puis l'avant-dernière entrée (sans karma)
// ou la dernière (Karma_Inversion, avec karma) : les entrées avant ces deux-là font 76 cartes.
// Valeur = cases à parcourir (yang : avance, yin : recule, karma : 0) ; Points = son coût dans les 5 points du tour.
public static class Cartes
{
    /// <summary>
    /// Columns are name, move value, point cost, copies, French help and English help. The first
    /// twenty rows hold 34 yang, 20 yin and 22 karma copies, 76 in all. Each _Plus row moves one
    /// square more than it costs: Yang4_Plus moves 4 squares for 3 points, and Yin3_Plus moves back
    /// 3 for 2.
    /// </summary>
    static readonly (string nom, int valeur, int points, int nombre, string fr, string en)[] Liste =
    {
        ("Yang1", 1, 1, 6, "Avancer de 1 case.", "Move forward 1 square."),
        ("Yang2", 2, 2, 6, "Avancer de 2 cases.", "Move forward 2 squares."),
        ("Yang3", 3, 3, 5, "Avancer de 3 cases.", "Move forward 3 squares."),
        ("Yang4", 4, 4, 4, "Avancer de 4 cases.", "Move forward 4 squares."),
        ("Yang5", 5, 5, 3, "Avancer de 5 cases.", "Move forward 5 squares."),
        ("Yang3_Plus", 3, 2, 3, "Avancer de 3 cases pour 2 points.", "Move forward 3 squares for 2 points."),
        ("Yang4_Plus", 4, 3, 2, "Avancer de 4 cases pour 3 points.", "Move forward 4 squares for 3 points."),
        ("Yang5_Plus", 5, 4, 2, "Avancer de 5 cases pour 4 points.", "Move forward 5 squares for 4 points."),
        ("Yang2_Main", 2, 2, 3, "Avancer de 2 cases et piocher une carte dans le jeu d'un adversaire.", "Move forward 2 squares and pick a card from an opponent's hand."),
        ("Yin1", -1, 1, 5, "Reculer de 1 case.", "Move back 1 square."),
        ("Yin2", -2, 2, 5, "Reculer de 2 cases.", "Move back 2 squares."),
        ("Yin3", -3, 3, 4, "Reculer de 3 cases.", "Move back 3 squares."),
        ("Yin3_Plus", -3, 2, 2, "Reculer de 3 cases pour 2 points.", "Move back 3 squares for 2 points."),
        ("Yin2_Main", -2, 2, 4, "Reculer de 2 cases et piocher une carte dans le jeu d'un adversaire.", "Move back 2 squares and pick a card from an opponent's hand."),
        ("Karma_Sensei", 0, 4, 4, "Sensei : placer le sensei sur un élément vide d'un socle.", "Sensei: place the sensei on an empty element of a base."),
        ("Karma_Capture", 0, 4, 4, "Capture : prendre un chakra d'un socle adverse.", "Capture: take a chakra from an opponent's base."),
        ("Karma_Restitution", 0, 3, 3, "Restitution : replacer un chakra d'un socle sur son cercle.", "Restitution: return a chakra from a base to its circle."),
        ("Karma_Echange", 0, 3, 5, "Échange : échanger un chakra avec celui d'un adversaire.", "Exchange: swap a chakra with an opponent's."),
        ("Karma_Transfert", 0, 2, 3, "Transfert : intervertir votre position avec celle d'un adversaire.", "Transfer: swap your position with an opponent's."),
        ("Karma_Meditation", 0, 2, 3, "Méditation : depuis une case Ki, aller sur une autre case Ki libre.", "Meditation: from a Ki square, go to another free Ki square."),
        ("Yang1_Main", 1, 1, 1, "Avancer de 1 case et piocher une carte dans le jeu d'un adversaire.", "Move forward 1 square and pick a card from an opponent's hand."),
        ("Karma_Inversion", 0, 5, 1, "Inversion : intervertir votre socle avec celui d'un adversaire.", "Inversion: swap your base with an opponent's."),
    };

    /// <summary>Les entrées de l'inspecteur, avec un prefab Card_Nom par carte sous un parent inactif.</summary>
    public static List<GestionCartes.CarteInspector> Build(Transform parent)
    {
        // Inactive parent: the templates under it stay hidden, and in Unity their components do
        // not run Awake while it stays inactive.
        var modeles = Go("Cartes", parent, active: false);
        var list = new List<GestionCartes.CarteInspector>();
        foreach (var c in Liste)
        {
            var card = Go("Card_" + c.nom, modeles.transform);
            card.AddComponent<UnityEngine.UI.Image>();
            // For Yang3_Plus the face reads "Yang3_Plus (2 pts)".
            Make<TMPro.TextMeshProUGUI>("Card_1", card.transform).text = c.nom + " (" + c.points + " pts)";  // la face de la carte
            var clic = card.AddComponent<CarteCliquee>();
            Set(clic, "nomCarte", c.nom);
            Set(clic, "points", c.points);
            // The help texts go in a two-entry array, French at index 0 and English at index 1.
            Set(clic, "ExplainCarte", new[] { c.fr, c.en });
            // The record's Prefab is the hidden template itself, and NombreExemplaires carries the
            // copy count from the table.
            list.Add(new GestionCartes.CarteInspector { Nom = c.nom, Valeur = c.valeur, Points = c.points, NombreExemplaires = c.nombre, Prefab = card });
        }
        return list;
    }
}
