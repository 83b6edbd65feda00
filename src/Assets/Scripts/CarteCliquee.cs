/*
 * Handles a click on a hand card, but only when the active player is the one whose turn is being
 * chosen. A card within G_PointsparTour is selected and its explanation shown, while a card above
 * it gets an over-limit message. G_DoubleKarma tracks the pairing of two Karma cards: it is 1 when
 * armed, the first card's points after that card is picked, and points plus 10 once the pair is
 * complete. Every display call goes to PartieLive_Multi or PartieLive according to G_Multi.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CarteCliquee : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Written to G_CarteChoixPlayer; a name containing "Karma" marks the card as a Karma card.
    /// </summary>
    [SerializeField] string nomCarte;
    /// <summary>
    /// Indexed by G_language, so it needs an entry for every language index in use.
    /// </summary>
    [SerializeField] string[] ExplainCarte;
    [SerializeField] int points;

    public void OnPointerClick(PointerEventData eventData)
    {

        if (GameManager.Instance.G_JoueurActif == GameManager.Instance.G_ChoixPlayerTour){
 
            // && binds tighter than ||, so the reset runs when a pairing is under way and a
            // non-Karma card is clicked, or after a pair is complete, e.g. 13 from two 3-point
            // cards.
            if(GameManager.Instance.G_DoubleKarma > 0 && !nomCarte.Contains("Karma") || GameManager.Instance.G_DoubleKarma > 10){
                GameManager.Instance.G_DoubleKarma=0;

                if(GameManager.Instance.G_Multi){PartieChakraKarma_Multi.Instance.Prepa_Double_Karma(false);}
                else{ PartieChakraKarma.Instance.Prepa_Double_Karma(false);}
            }
            // Normal selection needs the pairing state clear, which includes just after the reset
            // above.
            if (points <= GameManager.Instance.G_PointsparTour && GameManager.Instance.G_DoubleKarma == 0 )
            {
                GameManager.Instance.G_CarteChoixPlayer = nomCarte;

                if(GameManager.Instance.G_Multi){PartieLive_Multi.Instance.AfficheCarteChoixDuJoueur(0);
                }else{PartieLive.Instance.AfficheCarteChoixDuJoueur(0);}
                

                if(GameManager.Instance.G_Multi){ PartieLive_Multi.Instance.DisplayExplain(ExplainCarte[GameManager.Instance.G_language]);
                }else{ PartieLive.Instance.DisplayExplain(ExplainCarte[GameManager.Instance.G_language]);}

            }else if (points > GameManager.Instance.G_PointsparTour){
                if(GameManager.Instance.G_Multi){
                    if(GameManager.Instance.G_language == 0){ PartieLive_Multi.Instance.DisplayExplain("Vous dépassez la limite des 5 points !");
                    }else{ PartieLive_Multi.Instance.DisplayExplain("You've exceeded the 5-point limit!");}
                    PartieLive_Multi.Instance.TotPointsScale();

                }else{
                    if(GameManager.Instance.G_language == 0){ PartieLive.Instance.DisplayExplain("Vous dépassez la limite des 5 points !");
                    }else{ PartieLive.Instance.DisplayExplain("You've exceeded the 5-point limit!");}
                    PartieLive.Instance.TotPointsScale();
                }
                    
            }else if(GameManager.Instance.G_DoubleKarma == 1 && nomCarte.Contains("Karma")){

                // The pair is only started when VerifierSiPlusieursCartesKarma reports more Karma
                // cards with these points for this player; otherwise nothing happens.
                if(GestionCartes.Instance.VerifierSiPlusieursCartesKarma(GameManager.Instance.G_ChoixPlayerTour, points)){
                    
                    if(GameManager.Instance.G_Multi){
                        if(GameManager.Instance.G_language == 0){ PartieLive_Multi.Instance.DisplayExplain("Sélectionner une 2e carte Karma du même nombre de points.");
                        }else{ PartieLive_Multi.Instance.DisplayExplain("Select a 2nd Karma card with the same number of points.");}

                    }else{
                        if(GameManager.Instance.G_language == 0){ PartieLive.Instance.DisplayExplain("Sélectionner une 2e carte Karma du même nombre de points.");
                        }else{ PartieLive.Instance.DisplayExplain("Select a 2nd Karma card with the same number of points.");}
                        
                    }
                    // Example: a 3-point Karma card sets G_DoubleKarma to 3 and is shown in slot
                    // 1.
                    GameManager.Instance.G_DoubleKarma = points;
                    GameManager.Instance.G_CarteChoixPlayer = nomCarte;

                    if(GameManager.Instance.G_Multi){ PartieLive_Multi.Instance.AfficheCarteChoixDuJoueur(1);
                    }else{PartieLive.Instance.AfficheCarteChoixDuJoueur(1);}

                }
            }else if(GameManager.Instance.G_DoubleKarma == points && nomCarte.Contains("Karma")){

                GameManager.Instance.G_CarteChoixPlayer = nomCarte;
                // A second 3-point Karma card moves G_DoubleKarma to 13, above 10, so the next
                // click resets it.
                GameManager.Instance.G_DoubleKarma = points + 10;

                if(GameManager.Instance.G_Multi){ PartieLive_Multi.Instance.AfficheCarteChoixDuJoueur(2);
                }else{ PartieLive.Instance.AfficheCarteChoixDuJoueur(2);}
            }
        }
    }
}
