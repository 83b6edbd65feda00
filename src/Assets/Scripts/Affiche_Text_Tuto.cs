/*
 * Fills tutorial panels with bilingual text. Each page index selects a row in two parallel tables
 * of French/English pairs, and the column comes from GameManager's current language. DisplayText
 * writes one page's main text and block text together. DisplayRajoutText writes only the
 * main-table text into a third label. The same index addresses both tables, so rows must stay in
 * matching order. The last method opens an external video playlist when GameManager reports a
 * connection, and otherwise starts its bad-connection coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Affiche_Text_Tuto : MonoBehaviour
{
    /// <summary>
    /// Receives the main tutorial text of the current page from textAffiches.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI afficheDisplay;
    /// <summary>
    /// Receives the secondary block text from textBlocs for the same page index.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI blocDisplay;
    /// <summary>
    /// Extra label filled by DisplayRajoutText, which reads textAffiches rather than a table of its
    /// own.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI rajoutDisplay;

    
    /// <summary>
    /// Rows are tutorial pages and columns are languages: column 0 holds French and column 1
    /// English, so G_language must be 0 or 1 or the lookup throws IndexOutOfRangeException. Row 0
    /// is the title page, rows 1 to 4 cover turns, yin/yang, chakra recovery and the Ki square, and
    /// rows 13 and 14 hold the totem bonus and special-move texts. Rows 5 to 12 hold positions so
    /// that the totem text stays at index 13.
    /// </summary>
    string[,] textAffiches = new string[,]
    {
        // Tuto Title          
        {
            @"Le jour de l'épreuve\r\nfinale est enfin arrivé.\r\nSous l'égide du sensei, affrontez d'autres\r\ndisciples afin de devenir\r\nle ""maître des 5 éléments"".\r\n\r\nchaque chakra récupéré vous fait passer maître de cet élément.\r\n\r\nlorsque vous êtes maître des 5 éléments, vous\r\ngagnez la partie.",
            @"The day of the final
test has finally arrived.
Under the aegis of sensei, face off against other disciples to become
""master of the 5 elements”.

each chakra you recover makes you master of that element.

when you're master of all
5 elements, you win the game."
        },

        // Turn
        {
            @"- Poser une carte yin,
  yang ou karma.

- effectuer son action. 

- Rééditer tant que vous ne dépassez pas 5 points d’action.

En fin de tour, votre main remonte à 5 cartes.",
            @"- Play a yin, yang or
  karma card.

- perform your action. 

- Repeat until you exceed 5
  action points.

At the end of the turn, your hand goes back up to 5 cards."
        },

        // Yin and Yang
        {
            @"les cartes yin vous permettent de reculer
de 1 à 3 cases.

les cartes yang vous permettent d’avancer de 1 à 5 cases.

logos supplémentaires :
la valeur de la carte est inférieur à son déplacement.

piocher une carte dans
le jeu d’un adversaire.",
            @"yin cards allow you to
move backwards from 1
to 3 squares.

yang cards allow you to move forward from 1 to 5 squares.

additional logos :
the value of the card is less than its movement.

pick a card from an opponent's deck."
        },

        // Chakra recuperation
        {
            @"pour récupérer un
chakra, vous devez :
- avoir effectué un déplacement (yin, yang, karma transfert ou karma meditation).
- vous arrêter sur la case précédant le chakra.

le chakra viendra alors se
poser sur votre socle.

vous pouvez récupérer
autant de chakras que
vous le désirez.",
            @"to recover a chakra,
you must :
- have performed a move
(yin, yang, karma transfer
or karma meditation).
- stop on the square preceding the chakra.

the chakra will then come to rest on your base.

you can collect as many chakras as you wish."
        },

        // Kit square
        {
            @"La case Ki est un 
passage entre 2
cercles éléments qui
offre à votre déplacement 2 directions possibles.

Elle compte comme une case normale.

Un joueur posé dessus ne
bloque pas le passage, il
sera simplement sauté par
les autres joueurs.",
            @"The Ki square is a
passage between 2 elemental circles that offer 2 possible directions.

It counts as a normal square.

A player standing on it does not block the passage, but is simply skipped by the other players."
        },

        {
            "", ""
        },

        {
            "", ""
        },

        {
            "", ""
        },

        {
            "", ""
        },

        {
            "", ""
        },

        {
            "", ""
        },

        {
            "", ""
        },

        {
            "", ""
        },

        // Bonus Totem
        {
            @"    Poser 2 cartes
karma de valeur
identique permet un déplacement du nombre de cases égal à cette valeur.





    Replacer 2 chakras sur les cercles éléments permet de replacer le sensei sur sa position de départ.   ",
            @"    Placing 2 karma
cards of the same value moves the number of squares equal to that value.





    Replacing 2 chakras on the element circles returns the sensei to its starting position."
        },
        
        // Coup Special
        {
            @"Les coups spéciaux ne sont à utiliser qu'en dernier recours !
C'est un aveu de faiblesse...",
            @"Special moves should only be used as a last resort!
It's an admission of weakness..."
        }
    };

    /// <summary>
    /// Same layout as textAffiches, one row per page and one column per language; row i here is
    /// shown beside row i of textAffiches, so inserting or removing a row shifts every later page.
    /// Rows 6 to 12 describe the special karma moves with their card and point costs, and row 13
    /// the totem passage rule.
    /// </summary>
    string[,] textBlocs = new string[,]
    {
        // Tuto Title
        {
            @"     
     5 éléments à maîtriser (bois,
     feu, terre, métal et
     eau).

     5 cartes en main.

     5 points par tour.",
            @"     
     5 elements to master (wood,
     fire, earth, metal and
     water).

     5 cards in hand.

     5 points per turn."
        },

        // Turn
        {
            @"

            2 points     +     3 points


                               =


                         5 points",
            @"

            2 points     +     3 points


                               =


                         5 points"
        },

        // Yin and Yang
        {
            "", ""
        },

        // Chakra recuperation
        {
            "", ""
        },

        // Kit square
        {
            "", ""
        },

        {
            "", ""
        },

        {
            @"   Inversion ( 1 carte, 5 points )

Intervertir votre socle (tous vos chakras, sensei compris) avec le socle d’un adversaire.",
            @"   Inversion ( 1 card, 5 points )

Invert your base (all your chakras, including sensei) with an opponent's base."
        },

        {
            @"   Sensei - (4 cartes, 4 points)

Placé sur l’un des 5 éléments vide d'un socle, le Pion Sensei empéche la récupération de tout chakra de cet élément.",
            @"   Sensei - (4 cards, 4 points)

Placed on one of the 5 empty elements of a base, the Sensei Pawn prevents the recovery of any chakra from that element."
        },

        {
            @"   Capture - (4 cartes, 4 points)

Capturer un Chakra d’un socle adverse et le placer sur votre socle.",
            @"   Capture - (4 cards, 4 points)

Capture a Chakra from an opponent's base and place it on your base."
        },

        {
            @"   Restitution - (3 cartes, 3 points)

Replacer un Chakra (ou le sensei) d'un socle vers son cercle élément originel (case au choix).",
            @"   Restitution - (3 cards, 3 points)

Return a Chakra (or sensei) from a base to its original element circle (any square)."
        },

        {
            @"   Échange - (5 cartes, 3 points)

Échanger un Chakra (ou le Sensei) d’un socle avec un chakra d’un autre socle.",
            @"   Exchange - (5 cards, 3 points)

Exchange a Chakra (or Sensei) from one base with a Chakra from another base.
"
        },

        {
            @"   Transfert - (3 cartes, 2 points)

Intervertir les positions de deux personnages.",
            @"   Transfer - (3 cards, 2 points)

Swap the positions of two characters."
        },

        {
            @"   Méditation - (3 cartes, 2 points)

Si votre personnage est déjà sur une case Ki, cette carte ouvre le voyage astral permettant de se déplacer sur une des autres cases Ki libres.",
            @"   Meditation - (3 cards, 2 points)

If your character is already on a Ki square, this card opens the astral journey to move to one of the other free Ki squares."
        },

        // Bonus Totem
        {
            @"       Le passage entre les cases Ki reliant le bois au feu ne peut être utilisé que si le sensei a été déplacé.
",
            @"       The passage between the Ki squares linking wood and fire can only be used if the sensei has been moved.
"
        }
    };
    
    /// <summary>
    /// Shows page index in both the main and block labels, reading the language column from
    /// GameManager.Instance on each call so a language change takes effect on the next display.
    /// Example: index 1 with G_language 1 writes the English turn steps and the 2 + 3 = 5 points
    /// diagram.
    /// </summary>
    public void DisplayText(int index)
    {
        // Bounds come from the row count of textAffiches; on a rejected index both labels keep
        // their previous text.
        if (index < 0 || index >= textAffiches.GetLength(0))
        {
            Debug.LogError("Index out of range.");
            return;
        }
        afficheDisplay.text = textAffiches[index, GameManager.Instance.G_language];
        blocDisplay.text = textBlocs[index, GameManager.Instance.G_language];
    }

    /// <summary>
    /// Writes only the main-table text into the extra label, leaving the other two labels
    /// untouched; for example, index 14 puts the special-move warning there in the current
    /// language.
    /// </summary>
    public void DisplayRajoutText(int index)
    {
        // Same bounds rule as DisplayText: an out-of-range index is logged and the label keeps its
        // text.
        if (index < 0 || index >= textAffiches.GetLength(0))
        {
            Debug.LogError("Index out of range.");
            return;
        }
        rajoutDisplay.text = textAffiches[index, GameManager.Instance.G_language];
    }
    

    /// <summary>
    /// Hands the playlist link to Application.OpenURL only when GameManager reports an internet
    /// connection.
    /// </summary>
    public void OpenYoutube()
    {
        if (GameManager.Instance.EstConnecteInternet())
        {
            Application.OpenURL("https://www.youtube.com/playlist?list=EXAMPLE_PLAYLIST_ID");
        } 
        else
        {
            // Without a connection, GameManager's blinking coroutine is started on this component,
            // so it stops if this object is deactivated or destroyed before it ends.
            StartCoroutine(GameManager.Instance.ClignoterBadConnexion());
        }
        
    }
}
