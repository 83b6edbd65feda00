/*
 * Drives a computer-controlled player's turn on a board of five element circles of twelve cases
 * each. A board position is packed as circle*12 + case, and a player/element pair as player
 * index*5 + element. Reflexion_Adversaires reads the board from GestionPositions, chakra counts
 * from GestionCartes and game flags from GameManager, sorts the active player's affordable cards
 * into mainadv and mainkarma, then tries karma cards, YinYang moves and last-turn fallbacks in a
 * fixed order. Most Adv_Karma_* helpers apply their effect as soon as they find a target, while
 * Meditation and Transfert only return a target for the coroutine to act on. The coroutine shows
 * the card, waits, moves the piece, and either ends the turn or calls Reflexion_Adversaires again
 * while affordable cards remain; dernierTour grants one extra pass after a first "no card" result.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Playables;

public class PartieAdversaires : MonoBehaviour
{
        /// <summary>
        /// Set by the first instance whose Awake runs; any later instance destroys its own game
        /// object, so static callers keep reaching the first one.
        /// </summary>
        public static PartieAdversaires Instance { get; private set; }

        /// <summary>
        /// Affordable non-karma cards of the active player for the current pass.
        /// Reflexion_Adversaires clears it at the start of every pass, and the Sensei analyses
        /// empty it so that later steps find nothing to play. In each entry's Pos_Adv, values above
        /// 99 carry a +100 marker that most readers subtract before treating the rest as a board
        /// position.
        /// </summary>
        public List<Carte_Adv> mainadv = new List<Carte_Adv>();
        /// <summary>
        /// Affordable karma cards of the active player, created with empty position lists. Only
        /// their names are read, by TestCarteKarma, the Sensei analyses and the double-karma
        /// search.
        /// </summary>
        public List<Carte_Adv> mainkarma = new List<Carte_Adv>();
        /// <summary>
        /// A card name with the board positions it can reach; the list starts with whatever the
        /// constructor receives and grows through AjouterPositions.
        /// </summary>
        public class Carte_Adv
        {
                public string Nom { get; set; }
                public List<int> Pos_Adv { get; set; }

                /// <summary>
                /// The params array is copied into a new List, so later AjouterPositions calls
                /// never touch the caller's array; passing new int[] {} gives an empty list.
                /// </summary>
                public Carte_Adv(string nom_adv, params int[] positions_adv)
                {
                        Nom = nom_adv;
                        Pos_Adv = new List<int>(positions_adv);
                }

                /// <summary>
                /// Appends without range or duplicate checks; marked values (position + 100) are
                /// stored as they come.
                /// </summary>
                public void AjouterPositions(int nouvellePosition)
                {
                        Pos_Adv.Add(nouvellePosition);
                }
        }

        /// <summary>
        /// Hand size captured on the first pass of a turn, with -1 meaning "not captured yet"; both
        /// turn-ending coroutines put it back to -1.
        /// </summary>
        private int nbcartesenMain = -1;
        /// <summary>
        /// Secret-mode target count per element, indexed 0..4 and reloaded at the start of each
        /// secret-mode pass. A count below objectifElement[i] means element i still needs chakras;
        /// 0 means the element is not part of the secret, and several searches skip such elements.
        /// </summary>
        private int[] objectifElement = new int[5];
        /// <summary>
        /// Last-turn flag. It is 0 in normal play and set to 1 by ChoixCarteAdversaire after a
        /// first -3 ("no card") result, which enables the last-turn fallbacks and the double-karma
        /// search on the next pass. A second -3 while it is 1 ends the turn, and both end paths
        /// reset it to 0.
        /// </summary>
        private int dernierTour = 0;
        /// <summary>
        /// Cleared when a Meditation leaves the active player's chakra total unchanged, which stops
        /// TestCarteKarma from choosing Meditation again; only the turn end inside
        /// ChoixCarteAdversaire sets it back to true.
        /// </summary>
        private bool meditationOneTime = true;
        /// <summary>
        /// Raised right after Double_Chakras runs, so ChoixCarteAdversaire adds one more delay and
        /// calls Prepa_Double_Chakra(false) before checking whether the turn is over; it is cleared
        /// there.
        /// </summary>
        private bool doubleChakras = false;

        /// <summary>
        /// Keeps only the first instance; a second one removes its whole game object, not just this
        /// component.
        /// </summary>
        private void Awake()
        {
                if (Instance == null)
                {
                        Instance = this;
                        return;
                }
                Destroy(gameObject);
        }

        /// <summary>
        /// Returns the last entry of mainadv, which during the card listing in
        /// Reflexion_Adversaires is the card appended just before ChoixBougePerso is called; null
        /// when mainadv is empty.
        /// </summary>
        public Carte_Adv ObtenirDerniereCarte()
        {
                if (mainadv.Count > 0)
                {
                        return mainadv[mainadv.Count - 1];
                }
                return null;
        }

        /// <summary>
        /// True as soon as one board position in the given circle has Etat 1, the value this class
        /// treats as a chakra lying on the board (Display_Restitution writes 1 when putting one
        /// back); otherwise false.
        /// </summary>
        public bool TestPresenceChakra ( int element )
        {
                List<GestionPositions.Position> Posi = GestionPositions.Instance.GetPositions();
                foreach (GestionPositions.Position pos in Posi)
                {
                if (pos.Cercle == element)
                {
                        if (pos.Etat == 1)
                        {
                        return true;
                        }
                }
                }
                return false;
        }

        /// <summary>
        /// Scans every position of every card in mainadv and returns the one whose circle is
        /// closest to a target circle, with its marker removed and its card name; returns (-1,
        /// null) when the list is empty or every candidate is blocked. The target starts as winMe
        /// and is re-aimed first when no chakra lies on that circle. cercle is the piece's current
        /// circle and only feeds the Yin rule. Distances compare circle numbers, so every case of
        /// the right circle scores 0.
        /// </summary>
        public (int aResult, string nameResult) TrouverPositionDuBonCercle(List<Carte_Adv> mainadv, int winMe, int cercle)
        {
                // The eight positions that TestCaseDouble pairs up; a candidate on one of them is
                // scored a second time as its partner further down.
                List<int> DoubleCase = new List<int> {9, 16, 28, 33, 40, 42, 52, 57 };
                if (mainadv == null || mainadv.Count == 0)
                {
                Debug.LogError("La liste de cartes est vide !");
                return (-1, null); // Retourne -1 si la liste est vide ou invalide
                }
                // When no chakra lies on the target circle, the target is swapped for another
                // element the active player is missing, and the highest such index wins. For
                // example, non-secret counts [1,0,1,0,1] with winMe 2 go to 1 and end at 3. If no
                // element qualifies, winMe stays as passed.
                bool TestPresenceChakraWin = TestPresenceChakra(winMe); // VERIF si le CERCLE a GAGNER est synchronisé avec un chakra du joueur pour le piège
                GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[GameManager.Instance.G_JoueurActif];
                if (TestPresenceChakraWin == false)
                {
                        if (GameManager.Instance.G_Secret == false)
                        {
                                for (int i = 0; i < 5; i++)
                                {
                                        int TestchakraCount = joueur.ObtenirNombreDeChakrasParType(i);
                                        if (TestchakraCount == 0 && i != winMe) // WinMe = 0
                                        {
                                                winMe = i;
                                        }
                                }
                        }
                        else if (GameManager.Instance.G_Secret == true)
                        {
                                // In secret mode "missing" means below objectifElement, so an
                                // element with objective 0 is never picked here.
                                for (int i = 0; i < 5; i++)
                                {
                                        int TestchakraCount = joueur.ObtenirNombreDeChakrasParType(i);
                                        if (TestchakraCount < objectifElement[i] && i != winMe) // WinMe = 0
                                        {
                                                winMe = i;
                                        }
                                }
                        }
                }
                int resultposUse = int.MaxValue; // Position correspondant à la valeur cible
                string resultCarteName = null; // Nom correspondant à la valeur cible
                // Smallest circle distance seen so far; Maj records whether any candidate was
                // accepted at all.
                int gagneDistance = int.MaxValue; // Distance minimale à minimiser
                // cible can be switched to 5 inside the loop and then stays 5 for every remaining
                // candidate of every card.
                int cible = winMe; // par défaut si -1 on travaille avec winChakra
                int n = 0;
                int p = 0;
                bool Maj = false;

                // Counts Yin and Yang cards in the hand; a name containing both words counts only
                // as Yin because of the else branch.
                for (int i = 0; i < mainadv.Count; i++)
                {
                        if (mainadv[i].Nom.Contains("Yin"))
                        {
                                n++;
                        }
                        else if (mainadv[i].Nom.Contains("Yang"))
                        {
                                p++;
                        }
                }
                // With exactly one Yin card, no Yang card and 5 points per turn, n is set to 0, so
                // the lone-Yin blocking rule further down is switched off.
                if (n == 1 && p == 0 && GameManager.Instance.G_PointsparTour == 5) // Yin seul on ne peux pas le finaliser via la carte yinyang seule car il faut choisir un chakra combleur
                {
                        n = 0;
                }
                foreach (var carte  in mainadv)
                {
                        foreach (int position in carte.Pos_Adv)
                        {
                                int PosAdv;
                                int positionFuture = position;
                                bool BlockAndGo = true;
                                // Marked entries lose their +100. For example, 127 becomes 27,
                                // which is circle 2 (27 / 12) and case 3 (27 % 12).
                                if (positionFuture > 59)
                        {
                                positionFuture -= 100;
                        }
                                PosAdv = positionFuture / 12;
                                // While the Sensei is off the board (G_Sensei < 0), circles wrap.
                                // When aiming at circle 1, circle 0 is read as 5 and scores 4
                                // instead of 1. When aiming at circle 0, the first candidate
                                // beyond circle 2 turns the target into 5: circle 4 then scores 1
                                // instead of 4, circle 0 (read as 5 below) still scores 0, and
                                // circles 1 and 2 now score 4 and 3, so the result depends on scan
                                // order.
                                if (PosAdv == 0 && cible == 1 && GameManager.Instance.G_Sensei < 0)
                        {
                                PosAdv = 5;
                        }
                        else if (PosAdv > 2 && cible == 0 && GameManager.Instance.G_Sensei < 0)
                        {
                                cible = 5;
                        }
                        if (PosAdv == 0 && cible == 5)
                        {
                                PosAdv = 5;
                        }
                                int distance = Mathf.Abs(PosAdv - cible); // Écart avec la valeur cible
                                // TestChakraCaseDouble is the candidate's partner, or 0 if
                                // unpaired. nbchakraPlayer counts the active player's chakras of
                                // the candidate's own circle and is used by the Extrem rule.
                                int TestChakraCaseDouble = TestCaseDouble(positionFuture); // VERIF si Chakra sur une Double Case
                                int nbchakraPlayer = joueur.ObtenirNombreDeChakrasParType(positionFuture / 12); // VERIF si je prends un chakra qui n'est pas le sien sur la case concernée
                                // A lone Yin card on an unpaired case is refused when it lands in
                                // circle cercle, or anywhere at all when winMe equals cercle;
                                // together the two branches block on either condition.
                                if (carte.Nom.Contains("Yin") && n == 1 && TestChakraCaseDouble == 0)
                                {
                                        // 002: YinYang - SI je gagne => Yin passe DSG par n = 0 ET Yang SI cercle si passage devant DSG (passe non comptabilisé) = 1
                                        if (positionFuture / 12 == cercle)
                                        {
                                                BlockAndGo = false;
                                        }
                                        else if (positionFuture / 12 != cercle && winMe == cercle)
                                        {
                                                BlockAndGo = false;
                                        }
                                }
                                // In Extrem mode a candidate is refused when the next case of its
                                // circle holds a chakra (Etat 1) and the active player already
                                // owns that circle's element. Case 11 wraps to 0; for example, 35
                                // checks circle 2, case 0.
                                if (GameManager.Instance.G_Extrem == true && BlockAndGo == true) 
                                {
                                        // 007 : YinYang - Je gagne
                                        int cercle_case = (positionFuture % 12) + 1;
                                        if (cercle_case == 12)
                                        {
                                                cercle_case = 0;
                                        }
                                        if (GestionPositions.Instance.ObtenirEtat(positionFuture / 12, cercle_case) == 1)
                                        {
                                                if (nbchakraPlayer > 0)
                                                {
                                                        BlockAndGo = false;
                                                }
                                        }
                                }
                                // Ties use <=, so among equally close candidates the last one
                                // scanned is kept.
                                if (distance <= gagneDistance && BlockAndGo == true)
                                {
                                        gagneDistance = distance; // Nouvelle distance minimale
                                        resultposUse = positionFuture; // Nouvelle position la plus proche
                                        resultCarteName = carte.Nom; // Nom de la carte correspondante
                                        Maj = true;
                                }

                                // A candidate on a paired case is scored again as its partner,
                                // which lies in a neighbouring circle; for example, 16 (circle 1)
                                // is rescored as 33 (circle 2). The partner is taken only when
                                // strictly closer than the best so far. The blocking rules are not
                                // applied to it, and the partner position, not the card's own, is
                                // what gets returned.
                                if (DoubleCase.Contains(positionFuture) && TestChakraCaseDouble > 0) // Si on teste une double Case
                {
                        positionFuture = TestChakraCaseDouble; //5 SINON on prend le chakra puisqu'il exite déjà
                        PosAdv = positionFuture / 12;
                                        if (PosAdv == 0 && cible == 1 && GameManager.Instance.G_Sensei < 0)
                                        {
                                                PosAdv = 5;
                                        }
                                        else if (PosAdv > 2 && cible == 0 && GameManager.Instance.G_Sensei < 0)
                                        {
                                                cible = 5;
                                        }
                                        if (PosAdv == 0 && cible == 5)
                                        {
                                                PosAdv = 5;
                                        }
                                        distance = Mathf.Abs(PosAdv - cible); // Écart avec la valeur cible
                                        if (distance < gagneDistance)
                        {
                                gagneDistance = distance; // Nouvelle distance minimale
                                resultposUse = positionFuture; // Nouvelle position la plus proche
                                resultCarteName = carte.Nom; // Nom de la carte correspondante
                                Maj = true; // Je met à jour les 2 tableaux
                        }   
                }
                        }

                }
                Debug.Log("Je cherchais le cercle : "+ winMe + " - Resultat : " + resultposUse);
                // Retourner la carte la plus proche si trouvée
                if (Maj)
                {
                        return (resultposUse, resultCarteName);
                }
                else
                {
                        return (-1, null); // Retourne -1 si rien n'est trouvé
                }
        } 

        /// <summary>
        /// Same scan as TrouverPositionDuBonCercle, but candidates are ranked by the raw difference
        /// between their position number and cible, a full position such as the piece's winChakra.
        /// Ties keep the first candidate (strict &lt;), no partner rescoring is done, and winMe
        /// only feeds the lone-Yin rule.
        /// </summary>
        public (int aResult, string nameResult) TrouverPositionLaPlusProchePourWin(List<Carte_Adv> mainadv, int cible, int winMe)
        {
                if (mainadv == null || mainadv.Count == 0)
                {
                Debug.LogError("La liste de cartes est vide !");
                return (-1, null); // Retourne -1 si la liste est vide ou invalide
                }
                int n = 0;
                int p = 0;
                for (int i = 0; i < mainadv.Count; i++)
                {
                        if (mainadv[i].Nom.Contains("Yin"))
                        {
                                n++;
                        }
                        else if (mainadv[i].Nom.Contains("Yang"))
                        {
                                p++;
                        }
                }
                if (n == 1 && p == 0 && GameManager.Instance.G_PointsparTour == 5) // Yin seul on ne peux pas le finaliser via la carte yinyang seule car il faut choisir un chakra combleur
                {
                        n = 0;
                }
                int bestDistance = int.MaxValue; // Distance minimale à minimiser
                int resultposUse = int.MaxValue; // Position correspondant à la valeur cible
                string resultCarteName = null; // Nom correspondant à la valeur cible
                bool Maj = false;
                // Phase d'analyse Z
                GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[GameManager.Instance.G_JoueurActif];

                // Analyser toutes les positions de la liste
                foreach (var carte in mainadv)
                {
                        foreach (int position in carte.Pos_Adv)
                        {
                                int positionFuture;
                                bool BlockAndGo = true;
                                if (position > 59)
                                {
                                positionFuture = position - 100;
                                }
                                else
                                {
                                positionFuture = position;
                                }
                                // The raw difference ignores circle borders: with cible 23 (circle
                                // 1, case 11), candidate 24 (circle 2, case 0) scores 1, while 12
                                // (circle 1, case 0) scores 11.
                                int distance = Mathf.Abs(positionFuture - cible); // Écart avec la valeur cible
                                int TestChakraCaseDouble = TestCaseDouble(positionFuture); // VERIF si Chakra sur une Double Case
                                int nbchakraPlayer = joueur.ObtenirNombreDeChakrasParType(positionFuture / 12); // VERIF si je prends un chakra qui n'est pas le sien sur la case concernée
                                if (carte.Nom.Contains("Yin") && n == 1 && TestChakraCaseDouble == 0)
                                {
                                        // 002: YinYang - SI je gagne => Yin passe DSG par n = 0 ET Yang SI cercle si passage devant DSG (passe non comptabilisé) = 1
                                        if (positionFuture / 12 == cible / 12)
                                        {
                                                BlockAndGo = false;
                                        }
                                        else if (positionFuture / 12 != cible / 12 && winMe == cible / 12)
                                        {
                                                BlockAndGo = false;
                                        }
                                }
                                if (GameManager.Instance.G_Extrem == true && BlockAndGo == true) 
                                {
                                        // 007 : YinYang - Je gagne
                                        int cercle_case = (positionFuture % 12) + 1;
                                        if (cercle_case == 12)
                                        {
                                                cercle_case = 0;
                                        }
                                        if (GestionPositions.Instance.ObtenirEtat(positionFuture / 12, cercle_case) == 1)
                                        {
                                                if (nbchakraPlayer > 0)
                                                {
                                                        BlockAndGo = false;
                                                }
                                        }
                                }
                                // Strict <: with cible 26, candidates 30 and then 22 both score 4,
                                // and 30 is kept.
                                if (distance < bestDistance && BlockAndGo == true)
                                {
                                bestDistance = distance; // Nouvelle distance minimale
                                resultposUse = positionFuture; // Nouvelle position la plus proche
                                resultCarteName = carte.Nom; // Nom de la carte correspondante
                                Maj = true;
                                }
                        }
                }
                Debug.Log("Je cherchais la position : "+ cible + " - Resultat : " + resultposUse);
                // Retourner la carte la plus proche si trouvée
                if (Maj)
                {
                return (resultposUse, resultCarteName);
                }
                else
                {
                return (-1, null); // Retourne -1 si rien n'est trouvé
                }
        } 
 
        /// <summary>
        /// Plans and starts one action of the active computer player, and is entered again by
        /// ChoixCarteAdversaire after each action while the turn goes on. The numbered analyses run
        /// in order. After the card listing, most of them act only while chakraWinCible (a karma
        /// result or pair cost) and resultFinal (a YinYang board position) are still -1. The
        /// closing if/else chain starts exactly one coroutine: karma, YinYang, double karma, or -3
        /// for "nothing playable".
        /// </summary>
        public void Reflexion_Adversaires()
        {
                // winChakra is the active piece's position (circle*12 + case), winAdv the index of
                // an opponent close to winning, and winMe ends up as an element the active player
                // needs to win; -1 in each means "not found".
                int winChakra = -1;
                int winAdv = -1;
                int winMe = -1;
                int resultFinal = -1;
                int joueurSensei = -1; 
                int chakraWinCible = -1;
                // "Double_Karma_Adv" names the synthetic card that the double-karma search appends
                // to mainadv. When a pair is found, the variable is reused for the first karma
                // name and xdoublekarma holds the second.
                string doublekarma = "Double_Karma_Adv";
                string xdoublekarma = "";
                bool goZDouble = false;
                // Threshold on UnChakraParType for "close to winning": 4 normally, 3 in secret
                // mode. The tests read FindX > seuil - 1, meaning FindX is at least the threshold.
                // winAdvTemp keeps the best opponent value found.
                int seuilpourWinAdv = 4;
                int winAdvTemp = 0;

                if (GameManager.Instance.G_Secret)
                {
                        seuilpourWinAdv = 3;
                        // Objectives are reloaded on every secret-mode pass for the active player
                        // index.
                        for (int i = 0; i < 5; i++)
                        {
                                objectifElement[i] = PartieSecret.Instance.DisplaySecretAdv(GameManager.Instance.G_JoueurActif, i); // Retourne 1 ou 2
                        }
                }

                // joueurSensei becomes the index whose G_Player id equals G_Sensei / 5, since
                // G_Sensei packs player id*5 + element; for example, 13 means player id 2, element
                // 3. It stays -1 when no index matches.
                for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
                {
                        if (GameManager.Instance.G_Player[i] == GameManager.Instance.G_Sensei / 5)
                        {
                        joueurSensei = i;
                        }
                }

                // Every pass starts from empty card lists, and GameManager.positionOnChakra is
                // cleared before the hand is listed again.
                GameManager.Instance.positionOnChakra.Clear();
                mainadv.Clear();
                mainkarma.Clear();

                // The active piece is the position whose Etat equals 2 + its player id (states 2
                // and up mark pieces, 1 a chakra, 0 an empty case). The first match is kept, and
                // winChakra stays -1 if there is none.
                foreach (GestionPositions.Position position in GestionPositions.Instance.GetPositions())
                {
                        if (position.Etat == (2 + GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif]))
                        {
                        winChakra = position.Cercle * 12 + position.CaseIndex;
                        Debug.Log("Joueur : " + GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif] + " - Cercle : " + position.Cercle + " - Case : " + position.CaseIndex);
                        break;
                        }
                }

                // ANALYSE 1 = VERIF SI QUELQU'UN PEUT SE REMPLIR
                // // Je stocke mon adversaire qui peut gagner.
                int registreWin = 0;
                // Analysis 1 only looks at players whose UnChakraParType value (FindX) is above 0.
                for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
                {
                        GestionCartes.Joueur _joueur = GestionCartes.Instance.joueurs[i];
                        int FindX = _joueur.UnChakraParType();
                        if (FindX > 0)  
                        {
                        // Stratégie de protection / soutient
                        if (i == GameManager.Instance.G_JoueurActif) // Si c'est moi 
                        {

                                // If the active piece stands on a paired case and the player
                                // already owns that circle's element, winChakra moves to the
                                // partner position and every later search aims from there. For
                                // example, a piece on 16 (circle 1) with at least one chakra of
                                // element 1 now aims from 33.
                                int TestchakraCount = _joueur.ObtenirNombreDeChakrasParType(winChakra / 12);
                                int TestBouge = TestCaseDouble(winChakra);
                                if (TestBouge > 0 && TestchakraCount > 0) // Si ma propre position est à protéger
                                {
                                        winChakra = TestBouge;
                                }
                        }
                        if (FindX > (seuilpourWinAdv - 1) && i == GameManager.Instance.G_JoueurActif)
                        {
                                // Outside secret mode this stores the player index only to mark
                                // winMe as active; the element loop after this analysis replaces
                                // it with the element to look for when one is missing.
                                if (GameManager.Instance.G_Secret == false)
                                {
                                        winMe = i;
                                }
                                else if (GameManager.Instance.G_Secret == true) // SI c'est secret il faut remplir tous les chakras du secret pour gagner
                                {
                                        // nbchakraobjectif measures progress toward the secret,
                                        // counting each element at most up to its objective, and
                                        // winMe becomes the last element still short. Example:
                                        // objectives [2,0,1,1,1] with counts [2,0,1,0,1] give
                                        // 2+1+0+1 = 4 and winMe 3. Below 3 the plan is dropped; at
                                        // 5 or more, PartieLive.Test_Victory is called.
                                        int nbchakraobjectif = 0;
                                        for (int j = 0; j < 5; j++)
                                        {
                                                int nbchakra = _joueur.ObtenirNombreDeChakrasParType(j);
                                                
                                                if (nbchakra >= objectifElement[j] && objectifElement[j] > 0)
                                                {
                                                nbchakraobjectif += objectifElement[j];
                                                }
                                                else if (nbchakra < objectifElement[j] && objectifElement[j] > 0)
                                                {
                                                nbchakraobjectif += nbchakra;
                                                winMe = j;
                                                }
                                        }
                                        if (nbchakraobjectif < 3)
                                        {
                                                winMe = -1;
                                        }
                                        else if (nbchakraobjectif >= 5)
                                        {
                                                PartieLive.Instance.Test_Victory(GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif], GameManager.Instance.G_JoueurActif);
                                        }
                                }
                                if (winMe > -1)
                                {
                                        Debug.Log("!!! J'ai activé WINME pour le joueur : " + winMe);
                                }

                        }
                        else if (FindX > (seuilpourWinAdv - 1) && i != GameManager.Instance.G_JoueurActif && FindX > winAdvTemp)
                        {
                                // An opponent replaces winAdv only when its FindX is strictly
                                // larger than the best kept in winAdvTemp, so on a tie the lower
                                // index stays.
                                if (GameManager.Instance.G_Secret == false)
                                {
                                        winAdv = i;
                                }
                                else if (GameManager.Instance.G_Secret == true) // Vérif du Secret
                                {
                                        winAdv = i;
                                        // The secret-mode check sums the opponent's counts over
                                        // every element whose index differs from the opponent
                                        // index i; below 4, winAdv goes back to -1 and winAdvTemp
                                        // is left unchanged.
                                        int nbchakraobjectif = 0;
                                        for (int j = 0; j < 5; j++)
                                        {
                                                if (j != i)
                                                {
                                                        int nbchakra = _joueur.ObtenirNombreDeChakrasParType(j);
                                                        nbchakraobjectif += nbchakra;
                                                }
                                                
                                        }
                                        if (nbchakraobjectif < 4)
                                        {
                                                winAdv = -1;
                                        }
                                }
                                if (winAdv > -1)
                                {
                                        winAdvTemp = FindX;
                                        Debug.Log("!!! J'ai activé WINADV pour le joueur : " + winAdv);
                                }
                        }
                        // registreWin keeps the largest FindX among opponents, with later ones
                        // winning ties.
                        if (i != GameManager.Instance.G_JoueurActif)
                        {
                                if (FindX >= registreWin)
                                {
                                registreWin = FindX;
                                }
                        }
                        } 
                }


                // On the extra pass that follows a first "no card" result with 5 points per turn,
                // winMe is forced active so the loop below picks a missing element.
                if (dernierTour == 1 && GameManager.Instance.G_PointsparTour == 5)
                {
                        winMe = 1;
                }       
                // winMe is rewritten to the last element with no chakra (in secret mode, below its
                // objective); for example, counts [1,0,2,0,1] give 3. If no element qualifies,
                // winMe keeps its earlier value.
                if (winMe > -1)
                {
                        GestionCartes.Joueur joueur2 = GestionCartes.Instance.joueurs[GameManager.Instance.G_JoueurActif];
                        for (int i = 0; i < 5; i++)
                        {
                                int TestchakraCount = joueur2.ObtenirNombreDeChakrasParType(i);
                        if (TestchakraCount == 0 && GameManager.Instance.G_Secret == false)
                        {
                                winMe = i;
                        }
                        else if (GameManager.Instance.G_Secret == true && TestchakraCount < objectifElement[i]) // 2D il faut le chakra pour gagner
                        {
                                winMe = i;
                        }

                    }
                        Debug.Log("JE VAIS GAGNER si je trouve ce CHAKRA : " + winMe);
                }

                // ANALYSE 2 - Mes cartes en main
                GestionCartes.Joueur joueurX = GestionCartes.Instance.joueurs[GameManager.Instance.G_JoueurActif];
                if (nbcartesenMain == -1)  
                {
                        nbcartesenMain = joueurX.Main.Count;
                }
                // Analysis 2 keeps only cards whose Points fit within G_PointsparTour. Non-karma
                // cards go to mainadv with no positions, and ChoixBougePerso is called with the
                // card's Valeur right after each append; karma cards go to mainkarma.
                for (int i = 0; i < joueurX.Main.Count; i++)
                {
                        var CarteX = joueurX.Main[i];
                        if (!CarteX.Nom.Contains("Karma") && CarteX.Points <= GameManager.Instance.G_PointsparTour) 
                        {
                        // Trouvé GOOD Cartes YinYang
                        mainadv.Add(new Carte_Adv(CarteX.Nom,new int[] {}));
                        PartieLive.Instance.ChoixBougePerso(CarteX.Valeur, GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif]);
                        }
                        else if (CarteX.Nom.Contains("Karma") && CarteX.Points <= GameManager.Instance.G_PointsparTour) 
                        {
                        // Trouvé GOOD Cartes Karmas
                        mainkarma.Add(new Carte_Adv(CarteX.Nom,new int[] {}));
                        }
                        Debug.Log("Carte " + i + " : " + CarteX.Nom);
                }
                // Cleared before the analyses below write in the name of the card they choose.
                GameManager.Instance.G_CarteChoixPlayer = "";      
                
                // ANALYSE 3 - Sensei Mode Actif en dehors de mon champ
                // Placer le Sensei Si plus de 2 chakra Et si Joueur Sensei est différent de moi
                int nbchakratotalfirst = 0;
                        for (int j = 0; j < 5; j++)
                        {
                        int nbchakra = joueurX.ObtenirNombreDeChakrasParType(j);
                        nbchakratotalfirst += nbchakra;                  
                        }
                        int chakratotalobjectif = 5;
                        if (GameManager.Instance.G_Extrem)
                        {
                                chakratotalobjectif = 4;
                        }
                // The Double_Chakras move needs the active player to hold the Sensei, a chakra
                // total above 5 (above 4 in Extrem mode) and more than 2 points; Double_Chakras
                // itself takes 3 points away.
                if (joueurSensei == GameManager.Instance.G_JoueurActif && nbchakratotalfirst > chakratotalobjectif && GameManager.Instance.G_PointsparTour > 2) 
                {
                        bool TestAlgoR = true;
                        // Outside Extrem mode, a held Karma_Echange cancels the move and leaves
                        // the Sensei for Adv_Karma_Echange, which can trade it away.
                        if (mainkarma != null && mainkarma.Count > 0 && GameManager.Instance.G_Extrem == false)
                        {
                                foreach ( Carte_Adv carteactive in mainkarma)
                                {
                                        if (carteactive.Nom.Contains("Karma_Echange"))
                                        {
                                                TestAlgoR = false;
                                        }
                                }
                        }

                        if (TestAlgoR)
                        {
                        
                                // Double_Chakras acts at once. Emptying both lists makes every
                                // later card analysis skip, so this pass ends with
                                // ChoixCarteAdversaire(-3) and doubleChakras set.
                                Double_Chakras();
                                mainadv.Clear();
                                mainkarma.Clear();
                                doubleChakras = true;
                        }
                }
                // ANALYSE 4 - Extrem Mode et Sensei sur joueurSensei
                if (joueurSensei != GameManager.Instance.G_JoueurActif && GameManager.Instance.G_Extrem == true)
                {
                        bool goSensei = false;
                        if (mainkarma != null && mainkarma.Count > 0)
                        {
                                foreach ( Carte_Adv carteactive in mainkarma)
                                {
                                        if (carteactive.Nom.Contains("Karma_Sensei"))
                                        {
                                                goSensei = true;
                                        }
                                }
                        }
                        int realtotalChakra = PartieSecret.Instance.Total_Extrem(GameManager.Instance.G_JoueurActif);

                        // Analysis 4: in Extrem mode, with the Sensei on another player, a held
                        // Karma_Sensei and a Total_Extrem above 8, the Sensei is placed
                        // immediately. The lists are emptied either way, so a failed placement
                        // leaves chakraWinCible at -1 and the pass ends with -3.
                        if (realtotalChakra > 8 && goSensei == true)
                        {
                                chakraWinCible = Adv_Karma_Sensei (winChakra, winAdv);    // Si c'est à moi ? 
                                if (chakraWinCible > -1)
                        {
                                GameManager.Instance.G_CarteChoixPlayer = "Karma_Sensei";
                        }
                                mainadv.Clear();
                                mainkarma.Clear();
                        }
                }

                // ANALYSE 5 - Toujours dans la phase Z, on cherche si l'une des cartes Karma est intéressante
                // // Sur la phase certaine, si un karma est opportun, il sera inclus et sera prioritaire sur les autres cartes de résultats
                if ((winAdv > -1 || winMe > -1))
                {
                        // Karma cards are tried here only when someone is close to winning. A
                        // value above -1 from TestCarteKarma means a card was chosen and, for most
                        // kinds, already applied.
                        if (mainkarma.Count > 0)
                        {
                                Debug.Log("*** Je teste les karma : " + winAdv + " / " + winMe);
                                chakraWinCible = TestCarteKarma(winChakra,winAdv, winMe); 
                        }
                }


                // ANALYSE 6, équivalent à Analyse 1 - Dans la phase Z, on cherche si l'une des cartes YinYang est intéressante 
                if (mainadv != null && mainadv.Count > 0 && chakraWinCible == -1)
                {
                        Debug.Log("*** Je teste les YinYang chakras : " + chakraWinCible);
                        // Analysis 6 looks only at marked entries (100..159), and robotrandom 200
                        // means "nothing picked yet". The kept value stays marked until 100 is
                        // subtracted at the end. Each test reads the active player's count of the
                        // entry's element.
                        int robotrandom = 200;
                        string nameI = "";
                
                        foreach (Carte_Adv carteactive in mainadv) // si on joue SENSEI ou sa deffense 
                        {
                                foreach (int positiontroute in carteactive.Pos_Adv)
                                {
                                        if (positiontroute > 99)
                                        {
                                                int TestChakraCount = joueurX.ObtenirNombreDeChakrasParType((positiontroute - 100) / 12); 
                                                // Once a pick exists, a lower marked entry replaces
                                                // it when its element is still missing (in secret
                                                // mode, it must also be part of the secret).
                                                if (robotrandom < 200 && TestChakraCount == 0 && positiontroute < robotrandom)
                                                {
                                                        if (GameManager.Instance.G_Secret == false)
                                                        {
                                                                robotrandom = positiontroute;
                                                                nameI = carteactive.Nom;
                                                        }
                                                        else if (GameManager.Instance.G_Secret == true && objectifElement[(positiontroute - 100) / 12] > 0 )
                                                        {
                                                                robotrandom = positiontroute;
                                                                nameI = carteactive.Nom;
                                                        }
                                                }
                                                else if (robotrandom < 200 && TestChakraCount > 1)
                                                {
                                                        // With two or more of that element, outside secret
                                                        // and Extrem modes, a one-in-three draw may replace
                                                        // the pick: Next(0, 3) returns 0, 1 or 2, and only 1
                                                        // takes it, with no comparison of positions.
                                                        if (GameManager.Instance.G_Secret == false && GameManager.Instance.G_Extrem == false)
                                                        {
                                                                int maichancechakra = new System.Random().Next(0,3);
                                                                if (maichancechakra == 1)
                                                                {
                                                                robotrandom = positiontroute;
                                                                nameI = carteactive.Nom;
                                                                Debug.Log("La chance a voulu encore ce CHAKRA");
                                                                }
                                                        }
                                                }
                                                else if (robotrandom < 200 && TestChakraCount == 1 && GameManager.Instance.G_Secret == true && objectifElement[(positiontroute - 100) / 12] > 1 )
                                                {
                                                        // Secret mode also replaces the pick with an element
                                                        // held once whose objective is 2 or more.
                                                        robotrandom = positiontroute;
                                                        nameI = carteactive.Nom;
                                                }
                                                // First pick when the element is missing: outside
                                                // secret mode it is taken directly, so the first
                                                // qualifying entry in card order starts the search.
                                                if (robotrandom == 200 && TestChakraCount == 0) // Il  n'y a pas encore de CHAKRA dessus
                                                {
                                                        // Prendre le premier de max
                                                        if (GameManager.Instance.G_Secret == false)
                                                        {
                                                        robotrandom = positiontroute;
                                                        nameI = carteactive.Nom;
                                                        Debug.Log("Je n'ai pas encore ce CHAKRA");
                                                        }
                                                        else if (GameManager.Instance.G_Secret == true)
                                                        {
                                                                // In secret mode, the piece's own element is taken
                                                                // if the secret needs it; another needed element is
                                                                // taken only once the piece's element already meets
                                                                // its objective.
                                                                int TestchakraCountNow = joueurX.ObtenirNombreDeChakrasParType(winChakra / 12);
                                                                if (objectifElement[(positiontroute - 100) / 12] > 0 && (positiontroute - 100) / 12 == winChakra / 12)
                                                                {
                                                                        robotrandom = positiontroute;
                                                                        nameI = carteactive.Nom;
                                                                }
                                                                else if (TestchakraCountNow >= objectifElement[winChakra / 12] && (positiontroute - 100) / 12 != winChakra / 12 && objectifElement[(positiontroute - 100) / 12] > 0)
                                                                {
                                                                        robotrandom = positiontroute;
                                                                        nameI = carteactive.Nom;
                                                                }
                                                        }
                                                }
                                                else if (robotrandom == 200 && TestChakraCount > 0) // Je cherche une case amie à doubler SI Double Case alors pas douvoir tous prendre
                                                {
                                                        // First pick for an element already owned: it is
                                                        // taken when the entry's position is a paired case,
                                                        // or in secret mode while still below its objective;
                                                        // both tests may set the same values.
                                                        int TestChakraCaseDoubleIsNow = TestCaseDouble(positiontroute - 100); // Avec le chakra c'est AVANT
                                                        Debug.Log("J'ai déjà ce Chakra mais - casedouble :"+ TestChakraCaseDoubleIsNow);
                                                        if (TestChakraCaseDoubleIsNow > 0) 
                                                        {
                                                                robotrandom = positiontroute;
                                                                nameI = carteactive.Nom;
                                                        }
                                                        if (GameManager.Instance.G_Secret == true && objectifElement[(positiontroute - 100) / 12] > TestChakraCount)
                                                        {
                                                                robotrandom = positiontroute;
                                                                nameI = carteactive.Nom;
                                                                Debug.Log("J'ai déjà ce Chakra mais je peux en prendre 2 !");
                                                        }
                                                }
                                        }
                                }
                        }
                        // The pick is unmarked (for example, 127 becomes 27), its card name is
                        // stored in G_CarteChoixPlayer, and the position is kept in resultFinal.
                        if (robotrandom < 200)
                        {
                                Debug.Log("J'ai trouvé un Chakra !");
                                robotrandom -= 100;
                                GameManager.Instance.G_CarteChoixPlayer = nameI;
                                resultFinal = robotrandom;
                        }
                }

                 // ANALYSE 7 
                if (resultFinal == -1 && chakraWinCible == -1 && mainkarma.Count > 0 )
                {
                        // Analysis 7 gives karma cards a second chance when no YinYang pick was
                        // found, including passes where nobody was close to winning.
                        Debug.Log("*** Je teste les karma : " + resultFinal + " / " + chakraWinCible );
                        chakraWinCible = TestCarteKarma(winChakra, winAdv, winMe); 
                }
                // ANALYSE 8, équivalent à ANALYSE 2
                if (mainadv != null && mainadv.Count > 0 && chakraWinCible == -1 && resultFinal == -1 )
                {
                        Debug.Log("*** Je teste les YinYang déplacement : " + chakraWinCible + " - " + resultFinal);
                        // Analysis 8 falls back to plain movement toward an element: toward the
                        // piece's own circle when its element is missing, toward a neighbouring
                        // circle when it is owned, or toward winMe when that is known.
                        int chakraWinCibleDistance = -1;
                        int nbchakraJoueur = joueurX.ObtenirNombreDeChakrasParType(winChakra / 12);
                        bool testChakraface = TestPresenceChakra(winChakra / 12);
                        // In secret mode, a single chakra of an element that needs two counts as
                        // none here.
                        if (nbchakraJoueur == 1 && nbchakraJoueur < objectifElement[winChakra / 12])
                        {
                                nbchakraJoueur = 0;
                        }

                        // This branch needs the piece's element missing, a chakra lying on the
                        // piece's circle and no known win element. The nearest raw position to
                        // winChakra is sought unless the secret ignores that element.
                        if (nbchakraJoueur == 0 && testChakraface == true && winMe == -1) // Pas de chakra prendre le + proche pour gagner / SI TestChakra & winMe = -1 je MASQUE CETTE ACTION
                        {
                        if (GameManager.Instance.G_Secret == false)
                        {
                                var resultat = TrouverPositionLaPlusProchePourWin(mainadv, winChakra, winMe);
                                if (resultat.aResult != -1)
                                {
                                        chakraWinCibleDistance = resultat.aResult;
                                        // Ici je link le nom de la carte YinYang en parallèle de la position future : -> resultat.nameResult contien le nom de la carte 
                                        GameManager.Instance.G_CarteChoixPlayer = resultat.nameResult;

                                        Debug.Log($"1 : La position la plus PROCHE de {winChakra} est {chakraWinCibleDistance}, associée à la carte {GameManager.Instance.G_CarteChoixPlayer}.");
                                }
                        }
                        else if (GameManager.Instance.G_Secret == true && objectifElement[winChakra / 12] > 0)
                        {
                                var resultat = TrouverPositionLaPlusProchePourWin(mainadv, winChakra, winMe);
                                if (resultat.aResult != -1)
                                {
                                        chakraWinCibleDistance = resultat.aResult;
                                        GameManager.Instance.G_CarteChoixPlayer = resultat.nameResult;

                                        Debug.Log($"2 : La position la plus PROCHE de {winChakra} est {chakraWinCibleDistance}, associée à la carte {GameManager.Instance.G_CarteChoixPlayer}.");
                                }
                        }
                        else if (GameManager.Instance.G_Secret == true && objectifElement[winChakra / 12] == 0) 
                        {
                                // When the secret ignores the piece's element, the first element
                                // below its objective is sought, starting at the piece's circle
                                // and wrapping 5 to 0; from circle 3 the order is 3, 4, 0, 1, 2.
                                int winCible = -1;
                                int valeurcible = winChakra / 12;
                                for (int i = 0; i < 5; i ++)
                                {
                                        if (valeurcible == 5)
                                        {
                                                valeurcible = 0;
                                        }
                                        if (joueurX.ObtenirNombreDeChakrasParType(valeurcible) < objectifElement[valeurcible])
                                        {
                                                winCible = valeurcible;
                                                break;
                                        }

                                valeurcible ++ ;
                                }
                                var resultat = TrouverPositionDuBonCercle(mainadv, winCible, winChakra / 12);
                                if (resultat.aResult != -1)
                                {
                                        chakraWinCibleDistance = resultat.aResult;
                                        // Ici je link le nom de la carte YinYang en parallèle de la position future : -> resultat.nameResult contien le nom de la carte 
                                        GameManager.Instance.G_CarteChoixPlayer = resultat.nameResult;
                                        Debug.Log($"3 : La position la plus PROCHE de {winChakra} est {chakraWinCibleDistance}, associée à la carte {GameManager.Instance.G_CarteChoixPlayer}.");
                                }
                        }
                        }
                        else if (nbchakraJoueur > 0 && winMe == -1)
                        {
                                // With the piece's element owned and no win element, the next
                                // circle is tried first (4 wraps to 0), then the previous one (0
                                // wraps to 4), then a full sweep.
                                int winCible = -1;
                                int chakrasuivant = winChakra / 12 + 1;
                                if (chakrasuivant == 5)
                                {
                                chakrasuivant = 0;
                                }
                                int TestchakraCountNext = joueurX.ObtenirNombreDeChakrasParType(chakrasuivant);
                                if (TestchakraCountNext == 0 && GameManager.Instance.G_Secret == false)
                                {
                                        winCible = chakrasuivant;
                                }
                                else if (GameManager.Instance.G_Secret && (objectifElement[chakrasuivant]) > TestchakraCountNext )
                                {
                                        winCible = chakrasuivant;
                                }
                                if (GameManager.Instance.G_Secret)
                                {
                                        Debug.Log("1 : Objectif : " + objectifElement[chakrasuivant] + " - Nb Chakra : " + TestchakraCountNext );
                                }
                                // For example, a piece on 19 (circle 1) tries circle 2, then
                                // circle 0.
                                if (winCible == -1)
                                {
                                        chakrasuivant = winChakra / 12 - 1 ; //   19 / 12 = 1 <<  17 / 12 = 1 << 4 car possdation * 12 s'additionne à 4 / 5 
                                        if (chakrasuivant == -1)
                                        {
                                                chakrasuivant = 4;
                                        }
                                        TestchakraCountNext = joueurX.ObtenirNombreDeChakrasParType(chakrasuivant);
                                        if (TestchakraCountNext == 0 && GameManager.Instance.G_Secret == false)
                                        {
                                        winCible = chakrasuivant;
                                        }
                                        else if (GameManager.Instance.G_Secret == true && (objectifElement[chakrasuivant]) > TestchakraCountNext )
                                        {
                                        winCible = chakrasuivant;
                                        }
                                        if (GameManager.Instance.G_Secret)
                                        {
                                        Debug.Log("2 : Objectif : " + objectifElement[chakrasuivant] + " - Nb Chakra : " + TestchakraCountNext );
                                        }
                                }

                                // The sweep starts with i = 0, the piece's own circle, and wraps
                                // above 4, so from circle 3 it checks 3, 4, 0, 1, 2. If none
                                // qualifies, winCible is still -1 when TrouverPositionDuBonCercle
                                // is called.
                                if (winCible == -1)  // SI PERSONNE CALCULER le cas où cette fonction serait une volontairement pour guider le joueur devant à sa reponse : winAdv etc...
                                {
                                        for (int i = 0; i < 5; i++)
                                        {
                                                chakrasuivant = winChakra / 12 + i;
                                                if (chakrasuivant > 4)
                                                {
                                                        chakrasuivant -= 5;
                                                }
                                                TestchakraCountNext = joueurX.ObtenirNombreDeChakrasParType(chakrasuivant);

                                                if (TestchakraCountNext == 0 && GameManager.Instance.G_Secret == false)
                                                {
                                                winCible = chakrasuivant;
                                                break;
                                                }
                                                else if (GameManager.Instance.G_Secret && (objectifElement[chakrasuivant]) > TestchakraCountNext )
                                                {
                                                winCible = chakrasuivant;
                                                break;
                                                }
                                        }
                                        if (GameManager.Instance.G_Secret)
                                        {
                                        Debug.Log("3 : Objectif : " + objectifElement[chakrasuivant] + " - Nb Chakra : " + TestchakraCountNext );
                                        }
                                }
                                var resultattrouve = TrouverPositionDuBonCercle(mainadv, winCible, winChakra / 12);
                                if (resultattrouve.aResult != -1)
                                {
                                        chakraWinCibleDistance = resultattrouve.aResult;
                                        // Ici je link le nom de la carte YinYang en parallèle de la position future : -> resultat.nameResult contien le nom de la carte 
                                        GameManager.Instance.G_CarteChoixPlayer = resultattrouve.nameResult;
                                        Debug.Log($"La position la plus ELOIGNEE de {winChakra} est {chakraWinCibleDistance}, associée à la carte {GameManager.Instance.G_CarteChoixPlayer}.");
                                }

                        }
                        else if (winMe > -1)
                        {
                                // With a known win element, the card position whose circle is
                                // nearest to winMe is used.
                                var resultat = TrouverPositionDuBonCercle(mainadv, winMe, winChakra / 12);
                                if (resultat.aResult != -1)
                                {
                                        chakraWinCibleDistance = resultat.aResult;
                                        // Ici je link le nom de la carte YinYang en parallèle de la position future : -> resultat.nameResult contien le nom de la carte 
                                        GameManager.Instance.G_CarteChoixPlayer = resultat.nameResult;

                                        Debug.Log($"La position du Cercle le plus PROCHE for WIN de {winMe} est {chakraWinCibleDistance}, associée à la carte {GameManager.Instance.G_CarteChoixPlayer}.");
                                }
                        }

                        // Last-turn fallback with 5 points. If the piece's element is missing,
                        // move to the nearest raw position, switching to the next circle in secret
                        // mode when the secret ignores that element. If the element is owned, aim
                        // at the next circle; once that is found, switch back to the nearest raw
                        // position in secret mode while the element is still below its objective.
                        if (dernierTour == 1 && chakraWinCibleDistance == -1 && GameManager.Instance.G_PointsparTour == 5)
                        {
                                int nbchakraJoueur2 = joueurX.ObtenirNombreDeChakrasParType(winChakra / 12);
                                if (nbchakraJoueur2 == 0)
                                {
                                        var resultat = TrouverPositionLaPlusProchePourWin(mainadv, winChakra, winMe);
                                        if (resultat.aResult != -1)
                                        {
                                                chakraWinCibleDistance = resultat.aResult;
                                                GameManager.Instance.G_CarteChoixPlayer = resultat.nameResult;
                                                if (GameManager.Instance.G_Secret && objectifElement[winChakra / 12] == 0)
                                                {
                                                        int chakrasuivant2 = winChakra / 12 + 1;
                                                        if (chakrasuivant2 == 5)
                                                        {
                                                        chakrasuivant2 = 0;
                                                        }
                                                        var resultat2 = TrouverPositionDuBonCercle(mainadv, chakrasuivant2, winChakra / 12);
                                                        if (resultat2.aResult != -1)
                                                        {
                                                                chakraWinCibleDistance = resultat2.aResult;
                                                                // Ici je link le nom de la carte YinYang en parallèle de la position future : -> resultat.nameResult contien le nom de la carte 
                                                                GameManager.Instance.G_CarteChoixPlayer = resultat2.nameResult;
                                                        }
                                                }
                                        }
                                }
                                else if (nbchakraJoueur2 > 0)
                                {
                                        int chakrasuivant2 = winChakra / 12 + 1;
                                        if (chakrasuivant2 == 5)
                                        {
                                        chakrasuivant2 = 0;
                                        }
                                        var resultat2 = TrouverPositionDuBonCercle(mainadv, chakrasuivant2, winChakra / 12);
                                        if (resultat2.aResult != -1)
                                        {
                                                chakraWinCibleDistance = resultat2.aResult;
                                                // Ici je link le nom de la carte YinYang en parallèle de la position future : -> resultat.nameResult contien le nom de la carte 
                                                GameManager.Instance.G_CarteChoixPlayer = resultat2.nameResult;
                                                if (GameManager.Instance.G_Secret && nbchakraJoueur2 < objectifElement[winChakra / 12])
                                                {
                                                        var resultat = TrouverPositionLaPlusProchePourWin(mainadv, winChakra, winMe);
                                                        if (resultat.aResult != -1)
                                                        {
                                                                chakraWinCibleDistance = resultat.aResult;
                                                                GameManager.Instance.G_CarteChoixPlayer = resultat.nameResult;
                                                        }
                                                }
                                        }
                                }
                                if (chakraWinCibleDistance > -1)
                                {
                                        Debug.Log("Je joue cette carte par DEFAUT !");
                                }
                        }
                        if (chakraWinCibleDistance > -1)
                        {
                                resultFinal = chakraWinCibleDistance;
                        }
                }


                // Phase de DECISION
                //
                // ANALYSE 9 SI RIEN ALORS CHERCHE une KARMA Spécial
                if (mainkarma != null && mainkarma.Count >= 4 && dernierTour == 1 && chakraWinCible == -1 && resultFinal == -1)
                {
                        // Analysis 9 runs only on the extra last-turn pass, with at least four
                        // karma cards and nothing chosen yet, and looks for two cards of equal
                        // cost. Costs are set by name and indexed like mainkarma: Capture and
                        // Sensei 4, Restitution and Echange 3, Transfert and Meditation 2; any
                        // other karma keeps 0.
                        int[] ValeurKarma = new int[5];
                        for (int i = 0; i < mainkarma.Count; i++)
                        {
                                if (mainkarma[i].Nom.Contains("Karma_Capture"))
                                {
                                        ValeurKarma[i] = 4;
                                }
                                else if (mainkarma[i].Nom.Contains("Karma_Sensei"))
                                {
                                        ValeurKarma[i] = 4;
                                }
                                else if (mainkarma[i].Nom.Contains("Karma_Restitution"))
                                {
                                        ValeurKarma[i] = 3;
                                }
                                else if (mainkarma[i].Nom.Contains("Karma_Echange"))
                                {
                                        ValeurKarma[i] = 3;
                                }
                                else if (mainkarma[i].Nom.Contains("Karma_Transfert"))
                                {
                                        ValeurKarma[i] = 2;
                                }
                                else if (mainkarma[i].Nom.Contains("Karma_Meditation"))
                                {
                                        ValeurKarma[i] = 2;
                                }
                        }
                        // The inner break leaves only the inner loop, so the last i that has a
                        // later equal cost decides. For example, costs [4,3,4,3] with 5 points
                        // give 4 at i=0, then 3 at i=1, and 3 is kept. Two cards at cost 0 also
                        // match but fail the later > 0 test.
                        int jepossededouble = 0;
                        for (int i = 0; i < mainkarma.Count; i++)
                        {
                        for (int j = i + 1; j < mainkarma.Count; j++)
                        {
                                if (ValeurKarma[i] == ValeurKarma[j] && ValeurKarma[i] <= GameManager.Instance.G_PointsparTour)
                                {
                                        jepossededouble = ValeurKarma[i];
                                break;
                                }
                        }
                        }
                        // A synthetic "Double_Karma_Adv" entry is appended and ChoixBougePerso is
                        // called with the pair cost, even when that cost is 0 and nothing is
                        // played.
                        mainadv.Add(new Carte_Adv(doublekarma, new int[] {}));
                        PartieLive.Instance.ChoixBougePerso(jepossededouble, GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif]);
                        if (jepossededouble > 0 && jepossededouble <= GameManager.Instance.G_PointsparTour)
                        {
                                // On calcul la position Yin Yang qui accompagnera les Karmas
                                int positiontrouveYinYang = -1;

                                // A marked entry of the synthetic card wins: the last one read,
                                // with its marker removed. Without any, the first unmarked entry
                                // is used, and -1 remains when the list is empty.
                                foreach (Carte_Adv carteactive in mainadv) // sur la Carte Double
                                {
                                        if (carteactive.Nom == doublekarma)
                                        {
                                                foreach (int positiontroute in carteactive.Pos_Adv)
                                                {
                                                        if (positiontroute > 99)
                                                        {
                                                                positiontrouveYinYang = positiontroute - 100;
                                                        }
                                                        else if (positiontrouveYinYang == -1 && positiontroute < 100)
                                                        {
                                                                positiontrouveYinYang = positiontroute;
                                                        }
                                                }
                                        }
                                }
                                // on nommme le ou les karma à récuperer
                                int firstKarma = 0;

                                // The first card with the pair's cost replaces doublekarma, and
                                // every later one overwrites xdoublekarma, so with three matching
                                // cards the third becomes the second name.
                                for (int i = 0; i < mainkarma.Count; i ++)
                                {
                                        if (ValeurKarma[i] == jepossededouble && firstKarma == 1)
                                        {
                                                xdoublekarma = mainkarma[i].Nom;
                                        }
                                        if (ValeurKarma[i] == jepossededouble && firstKarma == 0)
                                        {
                                                doublekarma = mainkarma[i].Nom;
                                                firstKarma ++;
                                        }
                                }
                                // chakraWinCible carries the pair cost here, not a karma result;
                                // goZDouble routes the decision to ChoixDoubleKarmaAdversaire
                                // instead of the karma branch.
                                chakraWinCible = jepossededouble;
                                resultFinal = positiontrouveYinYang;
                                goZDouble = true;
                        }
                }


                // ANALYSE 10 - DECISION Je joue une carte KARMA
                if (chakraWinCible > -1 && goZDouble == false)
                {
                        // Apart from the double-karma case, the guards above leave at most one of
                        // a karma result and a YinYang position set; the karma result is passed on
                        // as resultat.
                        Debug.Log("Je joue une carte KARMA !");
                        StartCoroutine(ChoixCarteAdversaire(chakraWinCible)); 
                }
                // ANALYSE 11 - DECISION Je joue une carte YINYANG
                else if (resultFinal > -1 && goZDouble == false)
                {
                        Debug.Log("Je joue une carte YINYANG !");
                        StartCoroutine(ChoixCarteAdversaire(resultFinal));
                }
                // ANALYSE 12 - DECISION Je joue une carte YINYANG et KARMA
                else if (goZDouble == true)
                {
                        Debug.Log("Je joue une DOUBLE carte KARMA :" + resultFinal + " - Name 1 : " + doublekarma + " / " + xdoublekarma);
                        StartCoroutine(ChoixDoubleKarmaAdversaire(chakraWinCible,doublekarma,xdoublekarma,resultFinal)); 
                }
                // ANALYSE FINAL SI AUCUN CHOIX POSSIBLE
                else
                {
                        // -3 tells ChoixCarteAdversaire that nothing could be played, which either
                        // grants the extra last-turn pass or ends the turn.
                        Debug.Log("Aucune carte possible !");
                        StartCoroutine(ChoixCarteAdversaire(-3));
                }
        }

        /// <summary>
        /// Plays two karma cards of equal cost along with a piece move: point is the shared cost,
        /// name1 and name2 are the card names, and resultat is the board position. G_DoubleKarma is
        /// 1 when Prepa_Double_Karma(true) runs, then point and point + 10 while each card is
        /// shown; for example, cost 3 gives 3 for the first card and 13 for the second.
        /// </summary>
        private IEnumerator ChoixDoubleKarmaAdversaire(int point, string name1, string name2, int resultat)
        {       
                // Delay in seconds: round(G_Reflexion * 20) / 10 + 1.2. For example, 0.37 gives 7
                // / 10 + 1.2 = 1.9. WaitForSecondsRealtime keeps counting when Time.timeScale is
                // changed.
                float BuildAdvtime = Mathf.RoundToInt( GameManager.Instance.G_Reflexion * 20)/10f + 1.2f;
                GameManager.Instance.G_DoubleKarma = 1;
                PartieChakraKarma.Instance.Prepa_Double_Karma(true);
                GameManager.Instance.G_DoubleKarma = point;
                GameManager.Instance.G_CarteChoixPlayer = name1;
                PartieLive.Instance.AfficheCarteChoixAdversaire(1);
                GameManager.Instance.G_DoubleKarma = point + 10;
                GameManager.Instance.G_CarteChoixPlayer = name2;
                PartieLive.Instance.AfficheCarteChoixAdversaire(2);

                yield return new WaitForSecondsRealtime(BuildAdvtime);
                // The position is split back into circle (/ 12) and case (% 12) for world
                // coordinates; name1 becomes the current choice again and name2 travels with the
                // move.
                Vector3 lieuP = GestionPositions.Instance.ObtenirCoordonnees(resultat / 12, resultat % 12);
                GameManager.Instance.G_CarteChoixPlayer = name1;
                PartieLive.Instance.BougePerso(GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif], lieuP, name2);
                yield return new WaitForSecondsRealtime(BuildAdvtime);
                // This path ends the turn unconditionally: the hand is refilled, the discard panel
                // is cleared unless the game is won, dernierTour and nbcartesenMain are reset, and
                // G_ActionEffectuee is raised; meditationOneTime is left untouched.
                PartieChakraKarma.Instance.Prepa_Double_Karma(false);
                RemonteMainAdvesaire();
                if (GameManager.Instance.G_Victory == false)
                {
                        PartieLive.Instance.Efface_Panel_Defausse();
                }
                dernierTour = 0;
                nbcartesenMain = -1;
                GameManager.Instance.G_ActionEffectuee = true;             
        }

        /// <summary>
        /// Carries out what Reflexion_Adversaires decided, after a delay. resultat is a board
        /// position for YinYang and Meditation, the target's Etat (2 + player id) for
        /// Karma_Transfert, 1 for the other karmas (whose effect is already applied), and -3 when
        /// nothing could be played.
        /// </summary>
        private IEnumerator ChoixCarteAdversaire(int resultat)
        {
                float BuildAdvtime = Mathf.RoundToInt( GameManager.Instance.G_Reflexion * 20)/10f + 1.2f;
                bool findeTour = true;
                if (resultat > -1)
                {
                        PartieLive.Instance.AfficheCarteChoixAdversaire(0);
                        yield return new WaitForSecondsRealtime(BuildAdvtime);
                        // Turns the Etat back into a player id; for example, 5 gives player id 3.
                        if (GameManager.Instance.G_CarteChoixPlayer == "Karma_Transfert")
                        {
                                PartieChakraKarma.Instance.Karma_Transfert(resultat-2);
                        }
                        // Karmas other than Meditation only need the panels updated here.
                        if (GameManager.Instance.G_CarteChoixPlayer.Contains("Karma") && GameManager.Instance.G_CarteChoixPlayer != "Karma_Meditation")
                        {
                                PartieLive.Instance.Efface_Panel_Choix();
                                PartieLive.Instance.AfficheCarteDefausse(GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif]);
                        }
                        else if (GameManager.Instance.G_CarteChoixPlayer == "Karma_Meditation")
                        {
                                // Meditation moves the piece to the chosen paired case. If the
                                // chakra total is the same before and after, meditationOneTime is
                                // cleared so TestCarteKarma will not pick Meditation again until
                                // the turn ends.
                                GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[GameManager.Instance.G_JoueurActif];
                        int nombretotalavantmedit = joueur.ObtenirSommeTotalChakra();
                                PartieChakraKarma.Instance.Prepa_Karma_Meditation();
                                Vector3 lieuP = GestionPositions.Instance.ObtenirCoordonnees(resultat/ 12, resultat % 12);
                                PartieLive.Instance.BougePerso(GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif], lieuP, "");
                        int nombretotalapresmedit = joueur.ObtenirSommeTotalChakra();
                                Debug.Log("Le nombre de Chakra après Meditation : " + nombretotalapresmedit);
                        if (nombretotalapresmedit == nombretotalavantmedit)
                        {
                                meditationOneTime = false;
                        }

                        }
                        // Non-karma cards move the piece to resultat, split into circle and case.
                        if (!GameManager.Instance.G_CarteChoixPlayer.Contains("Karma"))
                        {
                                Vector3 lieuP = GestionPositions.Instance.ObtenirCoordonnees(resultat/ 12, resultat % 12);
                                PartieLive.Instance.BougePerso(GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif], lieuP, "");
                        }
                        yield return new WaitForSecondsRealtime(BuildAdvtime);
                }
                if (doubleChakras)
                {
                        yield return new WaitForSecondsRealtime(BuildAdvtime);
                        PartieChakraKarma.Instance.Prepa_Double_Chakra(false);
                        doubleChakras = false;
                }
                // The turn continues while any card in hand costs no more than the points now
                // left.
                GestionCartes.Joueur joueurR = GestionCartes.Instance.joueurs[GameManager.Instance.G_JoueurActif];
                for (int i = 0; i < joueurR.Main.Count; i++)
                {
                        if (joueurR.Main[i].Points <= GameManager.Instance.G_PointsparTour)
                        {
                                findeTour = false;
                        }
                }
                // A first -3 keeps the turn going with dernierTour 1 so the next pass can use its
                // last-turn fallbacks. A second -3 in a row ends the turn even when cards still
                // fit, and a win ends it in every case.
                if (resultat == -3 && dernierTour == 0)
                {
                        findeTour = false;
                        dernierTour = 1;
                }
                else if (resultat == -3 && dernierTour == 1)
                {
                        findeTour = true;
                }      
                if (GameManager.Instance.G_Victory == true)
                {
                        findeTour = true;
                }
                Debug.Log("Fin de Tour : " + findeTour + " - Points : " + GameManager.Instance.G_PointsparTour);
                if (findeTour)
                {
                        RemonteMainAdvesaire();
                        if (GameManager.Instance.G_Victory == false)
                        {        
                                PartieLive.Instance.Efface_Panel_Defausse();
                        }
                        dernierTour = 0;
                        nbcartesenMain = -1;
                        meditationOneTime = true; 
                        GameManager.Instance.G_ActionEffectuee = true;              
                }          
                else if (GameManager.Instance.G_Victory == false)
                {
                        // Otherwise Reflexion_Adversaires plans the next action and starts a new
                        // coroutine, and this one finishes.
                        Reflexion_Adversaires();
                }
        }

        /// <summary>
        /// Tries the held karma kinds in a fixed order (Capture, Echange, Restitution, Sensei,
        /// Transfert, Meditation, Inversion), moving on only while the result is -1, and writes the
        /// successful kind into G_CarteChoixPlayer. From Capture to Meditation, only the first
        /// matching card of each kind is attempted, whether it succeeds or not. The returned value
        /// is the helper's result (1, a position or an Etat), or -1.
        /// </summary>
        public int TestCarteKarma(int NvaleurCible, int NwinAdvPossible, int NwinMePossible)
        {
                int cherchekarma = -1;
                foreach (Carte_Adv carteactive in mainkarma)
                {
                        if (carteactive.Nom.Contains("Karma_Capture"))
                        {
                                cherchekarma = Adv_Karma_Capture(NvaleurCible, NwinAdvPossible, NwinMePossible);
                                if (cherchekarma > -1)
                                {
                                        GameManager.Instance.G_CarteChoixPlayer = "Karma_Capture";
                        break;
                                }
                                else
                                {
                                        Debug.Log("Karma_Capture a echoué...");
                        break;
                                }
                        }
                }
                if (cherchekarma == -1)
                {
                        foreach (Carte_Adv carteactive in mainkarma)
                        {
                        if (carteactive.Nom.Contains("Karma_Echange"))
                        {
                                cherchekarma = Adv_Karma_Echange(NvaleurCible, NwinAdvPossible, NwinMePossible);
                                if (cherchekarma > -1)
                                {
                                        GameManager.Instance.G_CarteChoixPlayer = "Karma_Echange";
                                break;
                                }
                                else
                                {
                                        Debug.Log("Karma_Echange a echoué...");
                                break;
                                }
                        }
                        }
                }
                if (cherchekarma == -1)
                {
                        foreach (Carte_Adv carteactive in mainkarma)
                        {
                        if (carteactive.Nom.Contains("Karma_Restitution"))
                        {
                                cherchekarma = Adv_Karma_Restitution(NvaleurCible, NwinAdvPossible, NwinMePossible);
                                if (cherchekarma > -1)
                                {
                                        GameManager.Instance.G_CarteChoixPlayer = "Karma_Restitution";
                                break;
                                }
                                else
                                {
                                        Debug.Log("Karma_Restitution a echoué...");
                                break;
                                }
                        }
                        }
                }
                if (cherchekarma == -1)
                {
                        foreach (Carte_Adv carteactive in mainkarma)
                        {
                        if (carteactive.Nom.Contains("Karma_Sensei"))
                        {                                
                                cherchekarma = Adv_Karma_Sensei (NvaleurCible, NwinAdvPossible);    // Si c'est à moi ? 
                                if (cherchekarma > -1)
                                {
                                        GameManager.Instance.G_CarteChoixPlayer = "Karma_Sensei";
                                break;
                                }
                                else
                                {
                                        Debug.Log("Karma_Sensei a echoué...");
                                break;
                                }
                        }
                        }
                }
                if (cherchekarma == -1)
                {
                        foreach (Carte_Adv carteactive in mainkarma)
                        {
                        if (carteactive.Nom.Contains("Karma_Transfert"))
                        {
                                cherchekarma = Adv_Karma_Transfert(NwinMePossible);
                                if (cherchekarma > -1)
                                {
                                        GameManager.Instance.G_CarteChoixPlayer = "Karma_Transfert";
                                break;
                                }
                                else
                                {
                                        Debug.Log("Karma_Transfert a echoué...");
                                break;
                                }
                        }
                        }
                }
                if (cherchekarma == -1)
                {
                        foreach (Carte_Adv carteactive in mainkarma)
                        {
                        // Meditation is attempted only while meditationOneTime is set and
                        // NvaleurCible, the piece's position, is a paired case.
                        if (carteactive.Nom.Contains("Karma_Meditation") && meditationOneTime == true && TestCaseDouble(NvaleurCible) > 0)
                        {
                                cherchekarma = Adv_Karma_Meditation(NvaleurCible, NwinMePossible);
                                if (cherchekarma > -1)
                                {
                                        GameManager.Instance.G_CarteChoixPlayer = "Karma_Meditation";
                                break;
                                }
                                else
                                {
                                        Debug.Log("Karma_Meditation a echoué...");
                                break;
                                }
                        }
                        }
                }
                if (cherchekarma == -1)
                {
                        foreach (Carte_Adv carteactive in mainkarma)
                        {
                        if (carteactive.Nom.Contains("Karma_Inversion"))
                        {
                                cherchekarma = Adv_Karma_Inversion(NwinAdvPossible, NwinMePossible);
                                if (cherchekarma > -1)
                                {
                                        GameManager.Instance.G_CarteChoixPlayer = "Karma_Inversion";
                                }
                                else
                                {
                                        Debug.Log("Karma_Inversion a echoué...");
                                }
                        }
                        }
                }
        return cherchekarma;
        }

        /// <summary>
        /// Returns the partner of a paired case, each pair joining two neighbouring circles; for
        /// example, 16 (circle 1, case 4) pairs with 33 (circle 2, case 9), and 52 (circle 4) with
        /// 9 (circle 0). 0 means "not paired", and no pair uses position 0.
        /// </summary>
        public int TestCaseDouble ( int pos )
        {
                if (pos == 16) return 33;
                if (pos == 33) return 16;
                if (pos == 28) return 40;
                if (pos == 40) return 28;
                if (pos == 42) return 57;
                if (pos == 57) return 42;
                if (pos == 52) return 9;
                if (pos == 9) return 52;
        return 0;
        }

        /// <summary>
        /// Element name for 0..4, in French when G_language is 0 and in English otherwise: 0 Wood,
        /// 1 Fire, 2 Earth, 3 Metal, 4 Water. Any other number gives an empty string.
        /// </summary>
        public string DisplayleBonElement(int num)
        {
                string Bonneposition = "";
                switch (num)
                {
                        case 0: // Bois 2 et 7
                        if (GameManager.Instance.G_language == 0)
                        {
                                Bonneposition = "Bois";
                        }
                        else
                        {
                                Bonneposition = "Wood";
                        }
                        break;
                        case 1: // Feu 5 et 10
                        if (GameManager.Instance.G_language == 0)
                        {
                                Bonneposition = "Feu";
                        }
                        else
                        {
                                Bonneposition = "Fire";
                        }
                        break;
                        case 2: // Terre 8 et 0
                        if (GameManager.Instance.G_language == 0)
                        {
                                Bonneposition = "Terre";
                        }
                        else
                        {
                                Bonneposition = "Earth";
                        }
                        break;
                        case 3: // Métal 4 et 9
                        if (GameManager.Instance.G_language == 0)
                        {
                                Bonneposition = "Métal";
                        }
                        else
                        {
                                Bonneposition = "Metal";
                        }
                        break;
                        case 4: // Eau 6 et 11
                        if (GameManager.Instance.G_language == 0)
                        {
                                Bonneposition = "Eau";
                        }
                        else
                        {
                                Bonneposition = "Water";
                        }
                        break;
                }
                
        return  Bonneposition;              
        }

        /// <summary>
        /// Used when the active player holds the Sensei. It picks two of the player's elements and
        /// puts one chakra of each back on an empty case of its circle through Display_Restitution.
        /// It then sends the Sensei back to its base and takes 3 from G_PointsparTour.
        /// </summary>
        private void Double_Chakras()
        {                
                int[] DetectDoubleChakra = new int[2];
                Array.Fill(DetectDoubleChakra, -1);
                // Besides the eight paired cases, this list holds 4 and 21, which are never chosen
                // as restitution cases.
                List<int> DoubleCase = new List<int> {4,9,16,21, 28, 33, 40, 42, 52, 57};
                PartieChakraKarma.Instance.Prepa_Double_Chakra(true);
                GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[GameManager.Instance.G_JoueurActif];
                // Choix des Chakras :
                for (int i = 0; i < 5; i++)
                {
                        // Slot 0 takes the first element with exactly 2 chakras and slot 1 the
                        // next one. An element with more than 2 fills both slots whenever it is
                        // reached, so it is restituted twice; for example, counts [2,3,0,1,1] give
                        // 1 and 1.
                        int nbleschakra = joueur.ObtenirNombreDeChakrasParType(i);
                        if (nbleschakra == 2 && DetectDoubleChakra[0] < 0) // je me donne la priorité si possible mais si encore un SENSEI JOKER
                        {
                                DetectDoubleChakra[0] = i;
                        }
                        else if (nbleschakra == 2 && DetectDoubleChakra[0] > -1 && DetectDoubleChakra[1] < 0)
                        {
                                DetectDoubleChakra[1] = i;
                        }
                        else if (nbleschakra > 2) // Réservé au cas de Sensei sur mes chakras
                        {
                                DetectDoubleChakra[0] = i; 
                                DetectDoubleChakra[1] = i;
                        }
                }
                // If slot 1 is still empty, it takes the element other than slot 0 with the
                // highest positive ObtenirIndiceMaxChakra, the first one winning ties.
                if (DetectDoubleChakra[1] == -1) // Ramasser sur 1  Chakra mais peut prendre le dessus sur je laisse
                {
                        int chakracountnb = 0;
                        for (int i = 0; i < 5; i ++)
                        {
                                if (i != DetectDoubleChakra[0])
                                {
                                        int nbchakras = joueur.ObtenirIndiceMaxChakra(i); // Redondant avec l'indice 0 pour double chakra!!!
                                        if (nbchakras > chakracountnb)
                                        {
                                        chakracountnb = nbchakras;
                                        DetectDoubleChakra[1] = i;
                                        }
                                }
                        }
                }
                Debug.Log(string.Format("Double Chakras en : {0} et en : {1}", DetectDoubleChakra[0], DetectDoubleChakra[1]));
                // Each chakra is packed as active index*5 + element and restituted to an empty
                // case of its circle in board order: the first empty case is skipped, then the
                // next empty case not in DoubleCase is used.
                for (int i = 0; i < 2; i ++)
                {
                int PointSaveResult = -1; 
                        // Test SI je dois supprimer celui de l'adversaire
                int chakralechercher = GameManager.Instance.G_JoueurActif * 5 +  DetectDoubleChakra[i];
                List<GestionPositions.Position> Posi = GestionPositions.Instance.GetPositions();
                int TestZeroDuPremier = 0;
                foreach (GestionPositions.Position pos in Posi)
                {
                if (pos.Cercle == DetectDoubleChakra[i])
                {
                        if (pos.Etat == 0)
                        {
                                if (TestZeroDuPremier == 1)
                                {
                                if (!DoubleCase.Contains(pos.Cercle * 12 + pos.CaseIndex))
                                {
                                PointSaveResult = pos.Cercle * 12 + pos.CaseIndex;
                                break;
                                }
                                }
                                if (TestZeroDuPremier == 0)
                                {
                                        TestZeroDuPremier = 1;
                                }
                        }
                }
                }
                Display_Restitution(chakralechercher, PointSaveResult);
                }
                // After both restitutions, the Sensei goes back to its base and the points display
                // is refreshed with 3 fewer points.
                StartCoroutine(PartieChakraKarma.Instance.ActiveVfx(7, 11));
                if (GameManager.Instance.G_language == 0)
                {
                PartieLive.Instance.DisplayExplain("Replace le Sensei sur sa base.");
                }
                else
                {
                PartieLive.Instance.DisplayExplain("Return the Sensei on its base.");
                }
                PartieChakraKarma.Instance.Display_Back_Sensei(0);
                GameManager.Instance.G_PointsparTour = GameManager.Instance.G_PointsparTour - 3;
                PartieLive.Instance.AffichePointsParTour();
        }

        /// <summary>
        /// Returns the secret objective of one element, 0..4; other indexes throw
        /// IndexOutOfRangeException.
        /// </summary>
        public int TestobjectifElement(int element)
        {
                return objectifElement[element];
        }

        /// <summary>
        /// Swaps the active player's whole base with one opponent's through InversionKun, moving
        /// the Sensei along when either side holds it. Returns 1 after a swap and -1 otherwise.
        /// winAdvI packs the target as opponent index*5.
        /// </summary>
        private int Adv_Karma_Inversion (int winAdv, int winMe)
        {
                int winAdvI = -1;
                int TestLeSensei = -1;
                // The Sensei's element, kept so that it lands on the same element on the other
                // side of the swap.
                int saveSenseiMy = GameManager.Instance.G_Sensei % 5;
                if (GameManager.Instance.G_Sensei / 5 == GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif]) //SensieSurMonKun 
                {                        
                        TestLeSensei = GameManager.Instance.G_Sensei % 5;
                }
                GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[GameManager.Instance.G_JoueurActif];
                int chakraMySum = joueur.UnChakraParType();
                // With no chakra and no Sensei, the rule message is shown; the swap cannot happen
                // because the next tests need one of them.
                if (chakraMySum == 0 && TestLeSensei == -1) // Si pas de sensei et pas de chakra sur mon kun ! pareil joueur sensei ....
                {
                        if (GameManager.Instance.G_language == 0)
                        {
                                PartieLive.Instance.DisplayExplain("Chaque joueur doit avoir au moins 1 chakra ou le Sensei."); 
                        }
                        else
                        {
                                PartieLive.Instance.DisplayExplain("Each player must have at least 1 chakra or the Sensei.");
                        }
                }
                // In secret mode, a Sensei on an element outside the secret does not count as
                // something to swap.
                if (TestLeSensei > -1 && GameManager.Instance.G_Secret == true && objectifElement[TestLeSensei] == 0)
                {
                        TestLeSensei = -1;
                }
                if (chakraMySum > 0 || TestLeSensei > -1)
                {
                        if (winMe == -1)
                        {
                                // A known threatening opponent is targeted; in secret mode only
                                // when its UnChakraParType is above the active player's.
                                if (winAdv > -1)
                                {
                                        winAdvI = winAdv * 5; 
                                        if (GameManager.Instance.G_Secret == true && GestionCartes.Instance.joueurs[winAdv].UnChakraParType() <= chakraMySum)
                                        {
                                                winAdvI = -1;
                                        }
                                }
                                else 
                                {
                                        // Otherwise candidates pack index*5 + UnChakraParType and
                                        // the largest wins, so a higher index usually prevails.
                                        // For example, opponent 1 with 3 gives 8 and opponent 2
                                        // with 1 gives 11; since 11 % 5 = 1 is under 3, the swap
                                        // is dropped. It is also dropped when the active player's
                                        // own value is at least the target's.
                                        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i ++)
                                        {
                                                if (i != GameManager.Instance.G_JoueurActif)
                                                {
                                                        int FindWinAdv = GestionCartes.Instance.joueurs[i].UnChakraParType();
                                                        if (i * 5 + FindWinAdv > winAdvI)
                                                        {
                                                                winAdvI = i * 5 + FindWinAdv;
                                                        }
                                                }
                                        }
                                        if (chakraMySum >= (winAdvI % 5) || (winAdvI % 5) < 3)
                                        {
                                                winAdvI = -1;
                                        }                                
                                }
                        } 
                        else if (winMe > -1 && TestLeSensei > -1) // Ne joue pas le plus riche en chakra
                        {
                                // When the active player is close to winning and holds the Sensei,
                                // the last opponent with UnChakraParType above 3 is targeted.
                                for (int i = 0; i < GameManager.Instance.G_NbPlayer; i ++)
                                {
                                        if (i != GameManager.Instance.G_JoueurActif)
                                        {
                                                int search = GestionCartes.Instance.joueurs[i].UnChakraParType();
                                        if (search > 3)
                                        {
                                        winAdvI = i * 5;
                                        }
                                        }
                                }
                        }
                }
                // In Extrem mode, a target whose Total_Extrem is above 9 is not swapped with.
                if (GameManager.Instance.G_Extrem == true && winAdvI > -1)
                {
                        int totalchsumadv = PartieSecret.Instance.Total_Extrem(winAdvI / 5);
                        if (totalchsumadv > 9)
                        {
                                winAdvI = -1;
                        }
                }
                if (winAdvI > -1)
                {
                GestionCartes.Joueur joueurArobot = GestionCartes.Instance.joueurs[winAdvI / 5];
                if (joueur.InversionKun(joueurArobot,GameManager.Instance.G_JoueurActif,winAdvI / 5))
                {
                        if (GameManager.Instance.G_language == 0)
                        {
                                PartieLive.Instance.DisplayExplain("Inversion du socle avec tous les chakras.");
                        }
                        else
                        {
                                PartieLive.Instance.DisplayExplain("Invert the base with all chakras.");
                        }
                        if (winAdvI / 5 == GameManager.Instance.G_ChoixPlayerTour)
                        {
                                StartCoroutine(PartieChakraKarma.Instance.ActiveVfx(9, 1));
                        }
                        else
                        {
                                StartCoroutine(PartieChakraKarma.Instance.ActiveVfx(9, 5 + (winAdvI / 5)));
                        }
                        // The Sensei follows the swap and keeps its element; for example, G_Sensei
                        // 7 (player id 1, element 2) becomes 17 when the target's player id is 3.
                        if (GameManager.Instance.G_Sensei / 5 == GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif])
                        {
                                GameManager.Instance.G_Sensei = GameManager.Instance.G_Player[winAdvI / 5] * 5 + saveSenseiMy;
                                if (GameManager.Instance.G_Sensei / 5 == GameManager.Instance.G_ChoixPlayer)
                                {
                                PartieChakraKarma.Instance.UpdateKunJoueurSensei(GameManager.Instance.G_Sensei % 5);
                                } 
                                else
                                {
                                PartieChakraKarma.Instance.DisplaySenseiIA(GameManager.Instance.G_Sensei / 5, GameManager.Instance.G_Sensei % 5);
                                }
                        }
                        else if (GameManager.Instance.G_Sensei / 5 == GameManager.Instance.G_Player[winAdvI / 5])
                        {
                                GameManager.Instance.G_Sensei = GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif] * 5 + saveSenseiMy;
                                if (GameManager.Instance.G_Sensei / 5 == GameManager.Instance.G_ChoixPlayer)
                                {
                                PartieChakraKarma.Instance.UpdateKunJoueurSensei(GameManager.Instance.G_Sensei % 5);
                                } 
                                else
                                {
                                PartieChakraKarma.Instance.DisplaySenseiIA(GameManager.Instance.G_Sensei / 5, GameManager.Instance.G_Sensei % 5);
                                }
                        }
                        // The counts are redisplayed for the target, through UpdateKunJoueurText
                        // when its index equals G_ChoixPlayerTour and UpdateKunText otherwise, and
                        // then for the active player.
                        for (int i = 0; i < 5; i ++)
                        {
                                int Nbchakraafficher = joueurArobot.ObtenirNombreDeChakrasParType(i);
                                if (winAdvI / 5 == GameManager.Instance.G_ChoixPlayerTour)
                                {
                                PartieChakraKarma.Instance.UpdateKunJoueurText(i, Nbchakraafficher, 0);
                                }
                                else
                                {
                                PartieChakraKarma.Instance.UpdateKunText(GameManager.Instance.G_Player[winAdvI / 5], i, Nbchakraafficher.ToString());
                                }
                        }
                        for (int i = 0; i < 5; i ++)
                        {
                                int Nbchakraafficher = joueur.ObtenirNombreDeChakrasParType(i);
                                PartieChakraKarma.Instance.UpdateKunText(GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif], i, Nbchakraafficher.ToString());
                        }
                        Debug.Log("J'ai inversé mon Kun avec le joueur : " + winAdvI / 5);
                        return 1;
                }
                }
                return -1;
        }

        /// <summary>
        /// Takes one chakra back from a player and puts it on an empty board case; returns 1 when
        /// done and -1 otherwise. When the active player holds the Sensei and no opponent
        /// threatens, it instead sends the Sensei back to its base and returns 1 without any
        /// restitution.
        /// </summary>
        private int Adv_Karma_Restitution (int posAdv, int winAdv, int winMe)
        {
                int winAdvI =  -1;
                int winMeI = -1;
                int SaveTestLeSensei = -1;
                int winCible = -1;
                // Cases excluded as restitution targets: the eight paired cases plus 4 and 21.
                List<int> DoubleCase = new List<int> {4,9,16,21,28,33,40,42,52,57};
                if (GameManager.Instance.G_Sensei / 5 == GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif]) //SensieSurMonKun
                {
                        SaveTestLeSensei = GameManager.Instance.G_Sensei % 5;
                        if (winAdv == -1)
                        {
                                StartCoroutine(PartieChakraKarma.Instance.ActiveVfx(7, 11));
                                if (GameManager.Instance.G_language == 0)
                                {
                                        PartieLive.Instance.DisplayExplain("Replace le Sensei sur sa base.");
                                }
                                else
                                {
                                        PartieLive.Instance.DisplayExplain("Return the Sensei on its base.");
                                }
                                PartieChakraKarma.Instance.Display_Back_Sensei(0);
                                return 1;
                        }
                }

                // ANALYSE 1 : Base sure : si winMe différent de winChakra je dépose winMe
                if (winMe > -1 && winMe != SaveTestLeSensei)
                {
                        // winAdvI holds an element here: winMe when it differs from the Sensei's
                        // element, otherwise the piece's circle when that differs.
                        winAdvI = winMe;
                }
                // ANALYSE 2 : Base courante : si winMe = winChakra je regarde si Karma possible et favorable je change winAdvI (différent de winChakra)
                else if (posAdv / 12 != SaveTestLeSensei)
                {
                        winAdvI = posAdv / 12;
                }                
                // In Extrem mode, when Test_Victory_Extrem is above 9, an element whose
                // ObtenirIndiceMaxChakra is 3 is taken from the active player itself and sent to
                // the second empty, non-excluded case of its circle, and the YinYang search below
                // is skipped.
                if (GameManager.Instance.G_Extrem == true)
                {
                        GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[GameManager.Instance.G_JoueurActif]; 
                        int test_Victory = PartieSecret.Instance.Test_Victory_Extrem(GameManager.Instance.G_JoueurActif);
                        for (int i = 0; i < 5; i++)
                        {
                                if (joueur.ObtenirIndiceMaxChakra(i) == 3 && test_Victory > 9)
                                {
                                        winMeI = (GameManager.Instance.G_JoueurActif * 5 + i);
                                        List<GestionPositions.Position> Posi = GestionPositions.Instance.GetPositions();
                                        int TestZeroDuPremier = 0;
                                        foreach (GestionPositions.Position pos in Posi)
                                        {
                                        if (pos.Cercle == i)
                                        {
                                                if (pos.Etat == 0 ) 
                                                {
                                                if (TestZeroDuPremier == 1 && !DoubleCase.Contains(pos.Cercle *12 + pos.CaseIndex))
                                                {
                                                winCible = pos.Cercle *12 + pos.CaseIndex;
                                                winAdvI = -1;
                                                break;
                                                }
                                                if (TestZeroDuPremier == 0)
                                                {
                                                        TestZeroDuPremier = 1;
                                                }
                                                }
                                        }

                                        }
                                }
                        }
                }

                // ANALYSE 3 : YinYang possible
                if (mainadv != null && mainadv.Count > 0 && winAdvI > -1)
                {
                        // For YinYang entries in the chosen circle, the case just behind (Yin) or
                        // just ahead (Yang) in the same circle is a target when it is empty and
                        // not excluded; for example, Yin at 24 gives 35 and Yang at 35 gives 24.
                        // Marked entries (100 and up) divide to 8 or more and never match the
                        // circle.
                        foreach (Carte_Adv carteactive in mainadv)
                        {
                                foreach (int positiontroute in carteactive.Pos_Adv)
                                {
                                        int casedanger = 0;
                                        if (carteactive.Nom.Contains("Yin"))
                                        {
                                                casedanger = positiontroute - 1;
                                                if (((positiontroute %12) - 1) == -1)
                                                {
                                                casedanger = ((positiontroute / 12) * 12) + 11;
                                                }
                                        }
                                        else if (carteactive.Nom.Contains("Yang"))
                                        {
                                                casedanger = positiontroute + 1;
                                                if (((positiontroute %12) + 1) == 12 )
                                                {
                                                casedanger = ((positiontroute / 12) * 12);
                                                }
                                        }
                                        Debug.Log(string.Format("Restitution : Position futur : {0} - cercle_element : {1} - CaseDouble : {2}", positiontroute/12, winAdvI, DoubleCase.Contains(casedanger)));
                                        if (positiontroute / 12 == winAdvI && !DoubleCase.Contains(casedanger) )
                                        {
                                        foreach (GestionPositions.Position position in GestionPositions.Instance.GetPositions())
                                        {
                                        if (position.Cercle * 12 + position.CaseIndex == casedanger && position.Etat == 0 && winCible == -1)
                                        {
                                        winCible = casedanger;
                                        break;
                                        }
                                        }
                                }
                                        if (winCible > -1)
                                        {
                                        break;
                                        }
                                }
                        }
                        Debug.Log("Restitution avec carte YINYANG : " + winCible);
                }

                // ANALYSE 4 winCible à trouver si winAdvI is chakra diff du Sensei
                if (winCible > -1 && winMeI == -1)
                {
                        // With a target case found, the chakra comes from the first opponent, by
                        // index, that holds that circle's element.
                        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i ++)
                        {
                                if (i != GameManager.Instance.G_JoueurActif)
                                {
                                        int FindWinAdv = GestionCartes.Instance.joueurs[i].ObtenirNombreDeChakrasParType(winCible / 12);
                                        if (FindWinAdv > 0)
                                        {
                                                winMeI = i * 5 + winCible / 12;
                                                break;
                                        }
                                }
                        } 
                }
                // Otherwise a threatening opponent gives a chakra. Each element it holds once sets
                // winMeI, the last one winning; failing those, the first element held more than
                // once is used. The case must be empty, not excluded and more than one position
                // away from posAdv; for example, posAdv 30 skips 29, 30 and 31.
                if (winAdv > -1 && winMeI == -1)
                {
                        GestionCartes.Joueur joueurArobot = GestionCartes.Instance.joueurs[winAdv];
                        for (int i = 0; i < 5; i ++)
                        {
                                int nbchakras = joueurArobot.ObtenirNombreDeChakrasParType(i);
                                if (nbchakras == 1)
                                {
                                        winMeI = winAdv * 5 + i;
                                        if (winCible == -1 || winCible / 12 != i)
                                        {
                                        foreach (GestionPositions.Position position in GestionPositions.Instance.GetPositions())
                                        {
                                                int cible_position = position.Cercle * 12 + position.CaseIndex;
                                                if (position.Cercle == i && !DoubleCase.Contains(cible_position) && position.Etat == 0)
                                                {
                                                        if (cible_position > (posAdv + 1) || cible_position < (posAdv - 1))
                                                        {
                                                        winCible = (position.Cercle *12 + position.CaseIndex);
                                                        break;
                                                        }
                                                }
                                        }
                                        }
                                        
                                }
                                else if (nbchakras > 1 && winMeI == -1)
                                {
                                        winMeI = (winAdv * 5 + i);
                                        if (winCible == -1 || winCible / 12 != i)
                                        {
                                        foreach (GestionPositions.Position position in GestionPositions.Instance.GetPositions())
                                        {
                                                int cible_position = position.Cercle * 12 + position.CaseIndex;
                                                if (position.Cercle == i && !DoubleCase.Contains(cible_position) && position.Etat == 0)
                                                {
                                                        if (cible_position > (posAdv + 1) || cible_position < (posAdv - 1))
                                                        {
                                                        winCible = (position.Cercle *12 + position.CaseIndex);
                                                        break;
                                                        }
                                                }
                                        }
                                        }
                                }
                        }
                        Debug.Log("Restitution avec winAdv : " + winCible);
                }                                
                // Restitution happens only when both the chakra and the case are known.
                if (winMeI > -1 && winCible > -1)
                {
                        Display_Restitution(winMeI, winCible);
                        return 1;
                }
        return -1;
        } 

        /// <summary>
        /// resultFinal packs player index*5 + element and possFinal is a board position. The chakra
        /// is removed through RestituerChakra and the case is set to Etat 1 and shown. The new
        /// count is displayed through UpdateKunJoueurText when the player index equals
        /// G_ChoixPlayerTour, otherwise through UpdateKunText with its G_Player id.
        /// </summary>
        private void Display_Restitution(int resultFinal, int possFinal)
        {
                GestionMusicsSounds.Instance.PlaySound(12);
                string Bonneposition = DisplayleBonElement(resultFinal % 5);
                        if (GameManager.Instance.G_language == 0)
                        {
                        PartieLive.Instance.DisplayExplain("Restitution du chakra " + Bonneposition + "."); 
                        }
                        else
                        {
                        PartieLive.Instance.DisplayExplain(Bonneposition + " chakra restitution."); 
                        }                                
                GestionCartes.Joueur joueurArobot = GestionCartes.Instance.joueurs[resultFinal / 5];
                joueurArobot.RestituerChakra(resultFinal % 5);
                GestionPositions.Instance.ChangeEtat(possFinal / 12, possFinal % 12, 1);
                PartieLive.Instance.RestitueChakra(possFinal / 12, possFinal % 12);
                int nbremis = joueurArobot.ObtenirNombreDeChakrasParType(resultFinal % 5);
                if (resultFinal / 5 == GameManager.Instance.G_ChoixPlayerTour)
                {
                PartieChakraKarma.Instance.UpdateKunJoueurText(resultFinal % 5, nbremis, 0);
                }
                else
                {
                PartieChakraKarma.Instance.UpdateKunText(GameManager.Instance.G_Player[resultFinal / 5], resultFinal % 5, nbremis.ToString());
                }
                Debug.Log("J'ai restitué un Chakra : " + (resultFinal % 5) + " - du joueur : " + (resultFinal / 5));
        }

        /// <summary>
        /// Places the Sensei on one element of a chosen player and returns 1, or -1 when no spot is
        /// found; the new G_Sensei is the target's G_Player id*5 + element.
        /// </summary>
        private int Adv_Karma_Sensei (int posAdv, int winAdv)
        {                
                int winChakraI = -1;
                bool Suisjelaseul = false;
                int joueurSensei = -1;
                
                // D'abord on cherche qui est le Sensei
                for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
                {
                        if (GameManager.Instance.G_Player[i] == GameManager.Instance.G_Sensei / 5)
                        {
                                joueurSensei = i;
                        }
                }

                // In Extrem mode, above a Total_Extrem of 8 and without the Sensei, the active
                // player targets itself.
                if (joueurSensei != GameManager.Instance.G_JoueurActif && GameManager.Instance.G_Extrem == true && (PartieSecret.Instance.Total_Extrem(GameManager.Instance.G_JoueurActif) > 8))
                {
                        // Forge un passage obligatoire si au-dessus du ratio de victory.
                        winAdv = GameManager.Instance.G_JoueurActif;
                        Debug.Log("!!! Je place le SENSEI sur mon propre KUN !!!");
                }
                // The first element the target lacks is chosen. In secret mode, an element equal
                // to the target's G_Player id is refused and the search resumes with the next
                // lacking element.
                if (winAdv > -1 && winAdv != joueurSensei)
                {
                        GestionCartes.Joueur joueurArobot = GestionCartes.Instance.joueurs[winAdv];
                        for (int i = 0; i < 5; i ++)
                        {
                                int nbchakras = joueurArobot.ObtenirNombreDeChakrasParType(i);
                                if (nbchakras == 0 && winChakraI == -1)
                                {
                                        Debug.Log("Pose Sensei Nb Chakra : " + nbchakras);
                                        winChakraI = (winAdv * 5 + i);
                                        if (GameManager.Instance.G_Secret && GameManager.Instance.G_Player[winAdv] == i)
                                        {
                                                winChakraI = -1;
                                        }
                                }
                        }
                        Debug.Log("Je place mon SENSEI pour contrer : " + winChakraI / 5 + " - sur : "  + winChakraI % 5);
                }
                if (winChakraI == -1)
                {
                        // Fallback when the Sensei is unplaced or already held. It goes ahead only
                        // when the piece's circle is 0 or 1 with that element owned and the other
                        // of the two missing, or when the active player holds the Sensei.
                        if (GameManager.Instance.G_Sensei < 0 || joueurSensei == GameManager.Instance.G_JoueurActif)
                        {
                                // On retient si mon Kun est en danger et bloquer la case 4
                                GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[GameManager.Instance.G_JoueurActif];
                                int nbcaseplus1 = joueur.ObtenirNombreDeChakrasParType(0);
                                if (posAdv / 12 == 0 && nbcaseplus1 > 0 && joueur.ObtenirNombreDeChakrasParType(1) == 0)
                                {
                                        Suisjelaseul = true;
                                }
                                nbcaseplus1 = joueur.ObtenirNombreDeChakrasParType(1);
                                if (posAdv / 12 == 1 && nbcaseplus1 > 0 && joueur.ObtenirNombreDeChakrasParType(0) == 0)
                                {
                                Suisjelaseul = true;
                                }  
                                if (joueurSensei == GameManager.Instance.G_JoueurActif) // Si j'ai déjà un sensei en place
                                {
                                        Suisjelaseul = true;
                                }  
                                if (Suisjelaseul == true)
                                {
                                        // savetestplus1 is reset for each opponent, so the
                                        // comparison does not carry across opponents. Each
                                        // opponent offers up to its second lacking element (in
                                        // secret mode, not equal to its G_Player id), and the last
                                        // value assigned over all opponents is used.
                                        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i ++)
                                        {
                                        if (i != GameManager.Instance.G_JoueurActif)
                                        {
                                        int savetestplus1 = -1;
                                        int NbchakratestLibere = 0;
                                        GestionCartes.Joueur joueurArobot = GestionCartes.Instance.joueurs[i];
                                        int chakratestplus1 = joueurArobot.UnChakraParType();
                                        if (chakratestplus1 > savetestplus1)
                                                {
                                    
                                                for (int j = 0; j < 5; j++)
                                                {
                                                if (GameManager.Instance.G_Secret == false || (GameManager.Instance.G_Secret == true && GameManager.Instance.G_Player[i] != j))
                                                {
                                                int nbchakratestplus1 = joueurArobot.ObtenirNombreDeChakrasParType(j);
                                                        if (nbchakratestplus1 == 0 && NbchakratestLibere < 2)
                                                        {
                                                        winChakraI = (i * 5 + j);
                                                NbchakratestLibere ++;
                                                        }
                                                }

                                                }
                                    savetestplus1 = chakratestplus1;
                                        }
                                        }
                                        }
                                        if (winChakraI > -1)
                                {
                                        Debug.Log("Je me LIBERE le passage : " + winChakraI / 5 + " - sur : "  + winChakraI % 5);
                                }
                                }
                        }
                }
                if (winChakraI > -1)
                {
                        if (winChakraI / 5 == GameManager.Instance.G_ChoixPlayerTour)
                        {
                                StartCoroutine(PartieChakraKarma.Instance.ActiveVfx(7, 1));
                        }
                        else
                        {
                                StartCoroutine(PartieChakraKarma.Instance.ActiveVfx(7, 5 + (winChakraI / 5)));
                        }
                        // An unplaced Sensei is revealed first through Cache_Sensei and
                        // DisplayMagic.
                        if (GameManager.Instance.G_Sensei < 0)
                        {
                                PartieChakraKarma.Instance.Cache_Sensei(false,0);
                                PartieChakraKarma.Instance.DisplayMagic(true);
                        }                        
                        // For example, a target with G_Player id 2 and element 4 gives G_Sensei
                        // 14.
                        GameManager.Instance.G_Sensei = GameManager.Instance.G_Player[winChakraI / 5] * 5 + winChakraI % 5; // Sensei Winner Joueur winAdvI chakra winChakraI % 5
                        Debug.Log("SENSEI NEW VALUE : " + GameManager.Instance.G_Sensei);
                        string Bonneposition = DisplayleBonElement(winChakraI % 5);
                        if (GameManager.Instance.G_language == 0)
                        {
                                PartieLive.Instance.DisplayExplain("Place le Sensei sur " + Bonneposition + ".");
                        }
                        else
                        {
                                PartieLive.Instance.DisplayExplain("Place the Sensei on " + Bonneposition + ".");
                        }
                        if (winChakraI / 5 == GameManager.Instance.G_ChoixPlayerTour)
                        {
                                PartieChakraKarma.Instance.UpdateKunJoueurText(winChakraI % 5, 0, 4);
                        }
                        else
                        {
                                PartieChakraKarma.Instance.DisplaySenseiIA(GameManager.Instance.G_Sensei / 5, GameManager.Instance.G_Sensei % 5);
                        }
                        Debug.Log(string.Format("Je pose le Sensei sur le joueur {0} en {1}!", winChakraI / 5, winChakraI % 5));
                        return 1;
                }
        return -1;
        }                
        
        /// <summary>
        /// Trades one of the active player's chakras, or the Sensei it holds, for an opponent's
        /// chakra; returns 1 after the trade and -1 when no pair is formed. winCibler packs what is
        /// taken (opponent index*5 + element), and winAdvI is the element given.
        /// </summary>
        private int Adv_Karma_Echange (int posAdv, int winAdv, int winMe)
        {
                // CaseJamaisVue lists needed elements (uk entries) and CaseDoubleVue spare ones
                // (uy entries). woa is an element held once whose circle has a chakra on the
                // board, woy an element the threatening opponent lacks, and nowown a doubled
                // element of that opponent or the Sensei's next element.
                int[] CaseJamaisVue = new int[5];
                int[] CaseDoubleVue = new int[5];
                List<int[]> CaseDoubleMachine = new List<int[]>();
                int winCibler = -1;
                int winAdvI = -1;
                GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[GameManager.Instance.G_JoueurActif];
                int uk = 0;
                int uy = 0;
                int woa = -1;
                int woy = -1;
                int quicktest = -1;
                int nowown = -1;
                if (GameManager.Instance.G_Sensei / 5 == GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif])
                {
                        quicktest = GameManager.Instance.G_Sensei % 5;
                }
                // Classification: an element not held is needed (in secret mode, if it is in the
                // secret); one held more than once is spare (in secret mode, if above its
                // objective). One held exactly once is needed when its objective is 2, spare when
                // it is 0, and otherwise a woa candidate if a chakra lies on its circle.
                for (int i = 0; i < 5; i++)
                {
                        int countcase = joueur.ObtenirNombreDeChakrasParType(i);
                        if (countcase == 0)
                        {
                                if (GameManager.Instance.G_Secret == false)
                                {
                                CaseJamaisVue[uk] = i;
                                uk++;
                                }
                                else if (GameManager.Instance.G_Secret == true && objectifElement[i] > 0)
                                {
                                        CaseJamaisVue[uk] = i;
                                uk ++;
                                }
                        }    
                        else if (countcase > 1)
                        {
                                if (GameManager.Instance.G_Secret == false)
                                {
                                CaseDoubleVue[uy] = i;
                                uy ++;
                                }
                                else if (GameManager.Instance.G_Secret == true && countcase > objectifElement[i])
                                {
                                CaseDoubleVue[uy] = i;
                        uy ++;
                                }
                        
                        }  
                        else if (countcase == 1)
                        {
                                bool TestPresenceChakraWin = TestPresenceChakra(i);
                                if (GameManager.Instance.G_Secret == false)
                                {
                                
                                // Outside secret mode, woa takes the first such element and is
                                // overridden by the piece's own circle; in secret mode only the
                                // piece's circle qualifies.
                                if (TestPresenceChakraWin == true)
                                {
                                        if (woa == -1)
                                        {
                                                woa = i;
                                        }
                                        if (posAdv / 12 == i)
                                        {
                                                woa = i;
                                        }
                                }
                                }
                                else if (GameManager.Instance.G_Secret == true && (objectifElement[i] == 1) && TestPresenceChakraWin == true)
                                {
                                if (woa == -1 && posAdv / 12 == i)
                                {
                                        woa = i;
                                }
                                        
                                }
                                else if (GameManager.Instance.G_Secret == true && (objectifElement[i] == 2))
                                {
                                
                                        CaseJamaisVue[uk] = i;
                                uk ++;
                                        
                                }
                                else if (GameManager.Instance.G_Secret == true && (objectifElement[i] == 0))
                                {
                                        CaseDoubleVue[uy] = i;
                                uy ++;
                                }
                        }
                }
                
                // In Extrem mode, above a Total_Extrem of 8, winMe becomes the last element whose
                // ObtenirIndiceMaxChakra is 3.
                if (GameManager.Instance.G_Extrem == true && winMe == -1)
                {
                        int total_chSum = PartieSecret.Instance.Total_Extrem(GameManager.Instance.G_JoueurActif);
                        
                        if (total_chSum > 8)
                        {
                                for (int i = 0; i < 5; i++)
                                {
                                if (joueur.ObtenirIndiceMaxChakra(i) == 3)
                                {
                                        winMe = i;
                                }
                                }
                        }
                }
                // The win element is taken from the first opponent holding it, skipping an
                // opponent whose index equals G_Sensei / 5 while the Sensei sits on that element.
                // If the active player holds the Sensei and the opponent has UnChakraParType above
                // 4 and more than one of that element, the search moves on.
                if (winMe > -1)
                {
                        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i ++)
                        {
                                if (i != GameManager.Instance.G_JoueurActif)
                                {
                                        bool TestSenseiSurMonWin = true;
                                        if (i == GameManager.Instance.G_Sensei / 5 && winMe == GameManager.Instance.G_Sensei % 5)
                                        {
                                                TestSenseiSurMonWin = false;
                                        }
                                GestionCartes.Joueur joueurArobot = GestionCartes.Instance.joueurs[i];

                                int FindWinMe = joueurArobot.ObtenirNombreDeChakrasParType(winMe);
                                if (FindWinMe > 0 && TestSenseiSurMonWin == true )
                                        {
                                        winCibler = i * 5 + winMe; 
                                        if (quicktest > -1 && joueurArobot.UnChakraParType() > 4 && FindWinMe > 1)
                                        {
                                                winCibler = -1;
                                        }
                                        if (winCibler > -1)
                                        {
                                        break;
                                        }
                                        }
                                }
                        } 
                Debug.Log(string.Format("Echange de WinMe : {0} - WinMe : {1} - WinAdv : {2}", winCibler, winMe, winAdv));
                }
                // 50 + i marks a fallback element the threatening opponent holds once but the
                // active player does not need. A needed element overrides it, and the element
                // under the active player's Sensei is taken at once. Values above 49 are decoded
                // to winAdv*5 + i; for example, opponent 2 with element 3 turns 53 into 13.
                // Failing all of these, a doubled element (nowown) is taken.
                if (winAdv > -1 && winCibler == -1)
                {
                        int reserved = -1;
                        GestionCartes.Joueur joueurArobot = GestionCartes.Instance.joueurs[winAdv];
                        if (GameManager.Instance.G_Sensei / 5 == winAdv)
                        {
                                reserved = GameManager.Instance.G_Sensei % 5;
                        }
                        for (int i = 0; i < 5; i ++)
                        {
                                if (i != reserved)
                                {
                                int nbchakras = joueurArobot.ObtenirNombreDeChakrasParType(i);
                                if (nbchakras == 1)
                                {
                                        for (int j = 0; j < uk; j ++)
                                        {
                                                if (CaseJamaisVue[j] == i)
                                                {
                                                        winCibler = winAdv * 5 + i;
                                                }
                                        }
                                        if (winCibler == -1)
                                        {
                                        winCibler = 50 + i;
                                        }
                                        if (i == quicktest)
                                        {
                                        winCibler = winAdv * 5 + i;
                                        break;
                                        }
                                }
                                else if (nbchakras == 0)
                                {
                                        woy = i;  
                                                                        
                                }
                                else if (nbchakras == 2)
                                {
                                        nowown = (winAdv * 5 + i);
                                        
                                }
                                }
                        }
                        if (winCibler > 49)
                        {
                        winCibler = winAdv * 5 + (winCibler - 50);
                        }
                        else if (winCibler == -1 && nowown > -1)
                        {
                                winCibler = nowown;
                        }
                Debug.Log(string.Format("Echange de WinAdv : {0} - WinAdv : {1}", winCibler, winAdv));
                }

                // Fallback: pairs of (opponent, needed element it holds) are gathered, and an
                // opponent holding the element under the active player's Sensei is targeted
                // directly, the last one winning (in secret mode, only elements in the secret).
                if (winCibler == -1)
                {
                for (int i = 0; i < GameManager.Instance.G_NbPlayer; i ++)
                {
                if (i != GameManager.Instance.G_JoueurActif)
                {
                        GestionCartes.Joueur joueurArobot = GestionCartes.Instance.joueurs[i];
                        for (int j = 0; j < uk; j ++)
                        {     
                                if (joueurArobot.ObtenirNombreDeChakrasParType(CaseJamaisVue[j]) >  0) // Eventuellement 1 ou 2 en secret 
                                {
                                        CaseDoubleMachine.Add(new int[]{i, CaseJamaisVue[j]});
                                }
                        }       
                        for (int j = 0; j < 5; j ++)   
                        {
                                int nbchakrastest = joueurArobot.ObtenirNombreDeChakrasParType(j);  
                                if (nbchakrastest > 0 &&  j == quicktest && GameManager.Instance.G_Secret == false)
                                {
                                        winCibler = i * 5 + j;
                                }
                                else if (nbchakrastest > 0 && j == quicktest && GameManager.Instance.G_Secret == true && objectifElement[j] > 0)
                                {
                                        winCibler = i * 5 + j;
                                }
                        }

                }
                }
                Debug.Log(string.Format("Echange Classic : {0} - ResultCount : {1}", winCibler, CaseDoubleMachine.Count));
                if (CaseDoubleMachine != null && CaseDoubleMachine.Count > 0 && winCibler == -1)
                {
                                // The piece's circle maps to a preferred element (0→3, 1→4, 2→0,
                                // 3→2, 4→1). The last pair offering it wins; otherwise the first
                                // pair gathered is used.
                                int Cerclededepart = (posAdv / 12);
                                int Centre = -1;
                                switch (Cerclededepart)
                                {
                                case 0: // Bois 2
                                Centre = 3;
                                break; 
                                case 1: // Feu 5
                                Centre = 4;
                                break;
                                case 2: // Terre 8
                                Centre = 0;
                                break;
                                case 3: // Métal 4
                                Centre = 2;
                                break;
                                case 4: // Eau 6
                                Centre = 1;
                                break;
                                }
                                for (int t = 0; t < CaseDoubleMachine.Count; t++)
                                {
                                if (CaseDoubleMachine[t][1] == Centre)
                                {
                                        winCibler = CaseDoubleMachine[t][0] * 5 + Centre; // marche arrière
                                }
                                }
                                if (winCibler == -1)
                                {
                                winCibler = CaseDoubleMachine[0][0] * 5 + CaseDoubleMachine[0][1]; // si rien situation de double playmaker
                                }
                }
        }
                if (winCibler > -1)
                {
                        if (winCibler > 99)
                        {
                                winCibler -= 100;
                        }
                        int quicktestBackNow = -1;

                        // quicktestBackNow is the Sensei's element when the target player holds
                        // it, so that element is never given.
                        if (winCibler / 5 == GameManager.Instance.G_Sensei / 5)
                        {
                                quicktestBackNow = GameManager.Instance.G_Sensei % 5;
                        }
                        // When holding the Sensei, the active player gives it away: winAdvI is its
                        // element, and nowown becomes the target's last lacking element other than
                        // the one taken (or that one if there is none), which is the Sensei's new
                        // element.
                        if (quicktest > -1)
                        {
                                winAdvI = quicktest;
                                GestionCartes.Joueur joueurArobot = GestionCartes.Instance.joueurs[winCibler / 5];
                                for (int i = 0; i < 5; i ++)
                                {
                                        if (joueurArobot.ObtenirNombreDeChakrasParType(i) == 0 && i != (winCibler % 5))
                                        {
                                        nowown = i;
                                        }
                                }
                                if (nowown == -1)
                                {
                                        nowown = (winCibler % 5);
                                }

                        }
                        else if (uy > 0)
                        {
                                // Otherwise the last spare element that differs from both the
                                // taken element and the target's Sensei element is given.
                                for (int i = 0; i < uy; i++)
                                {
                                        if (CaseDoubleVue[i] != (winCibler % 5) && CaseDoubleVue[i] != quicktestBackNow)
                                        {
                                                winAdvI = CaseDoubleVue[i];
                                        }
                                }
                        }
                        else if (woa != (winCibler % 5) && woa != quicktestBackNow)
                        {
                                // Otherwise woa is given when a threat is known and woa differs
                                // from woy; without a threat, only when no chakra lies on the
                                // taken element's circle. A woa of -1 leaves winAdvI at -1 and the
                                // trade fails.
                                if (winAdv > -1 && woa != woy)
                                {
                                        winAdvI = woa;
                                }
                                else
                                {
                                        int TestOzero = 0;
                                        foreach (GestionPositions.Position position in GestionPositions.Instance.GetPositions())
                                        {
                                                if (position.Etat == 1 && position.Cercle == (winCibler % 5))
                                                {
                                                        TestOzero = 1;
                                                }
                                        }
                                        if (TestOzero == 0)
                                        {
                                        winAdvI = woa;
                                        }
                                        
                                }
                        }
                        if (winAdvI > -1)
                        {
                                string Bonneposition = DisplayleBonElement(winAdvI);
                                string Bonneposition2 = DisplayleBonElement(winCibler % 5);
                                if (GameManager.Instance.G_language == 0 && quicktest < 0)
                                {
                                PartieLive.Instance.DisplayExplain("Echange un chakra " + Bonneposition + " contre un chakra " + Bonneposition2 + "."); 
                                }
                                else if (GameManager.Instance.G_language == 0 && quicktest > -1)
                                {
                                PartieLive.Instance.DisplayExplain("Echange le Sensei contre un chakra " + Bonneposition2 + "."); 
                                }
                                else if (GameManager.Instance.G_language != 0 && quicktest < 0)
                                {
                                PartieLive.Instance.DisplayExplain("exchange an " + Bonneposition + " chakra for a "  + Bonneposition2 + " chakra."); 
                                } 
                                else if (GameManager.Instance.G_language != 0 && quicktest > -1)
                                {
                                PartieLive.Instance.DisplayExplain("exchange the Sensei for a "  + Bonneposition2 + " chakra."); 
                                }
                                if (winCibler / 5 == GameManager.Instance.G_ChoixPlayerTour)
                                {
                                        StartCoroutine(PartieChakraKarma.Instance.ActiveVfx(6, 1));
                                }
                                else
                                {
                                        StartCoroutine(PartieChakraKarma.Instance.ActiveVfx(6, 5 + (winCibler / 5)));
                                }                              
                                // EchangerChakras swaps winAdvI for the taken element. With the
                                // Sensei, EnleverChakra takes the element and G_Sensei moves to
                                // the target's G_Player id*5 + nowown. All four affected counts
                                // are redisplayed afterwards.
                                GestionCartes.Joueur joueurArobot = GestionCartes.Instance.joueurs[winCibler / 5];
                                if (quicktest < 0)
                                {
                                        joueur.EchangerChakras(winAdvI, joueurArobot, winCibler % 5);
                                }
                                else if (quicktest > -1)    
                                {
                                        joueur.EnleverChakra(winCibler % 5 ,joueurArobot); 
                                        GameManager.Instance.G_Sensei = GameManager.Instance.G_Player[winCibler / 5] * 5 + nowown; 
                                        Debug.Log("SENSEI ECHANGE NEW VALUE : " + GameManager.Instance.G_Sensei);
                                        if (GameManager.Instance.G_Sensei / 5 == GameManager.Instance.G_ChoixPlayer)
                                        {
                                        PartieChakraKarma.Instance.UpdateKunJoueurText(nowown, 0, 4);
                                        }
                                        else
                                        {
                                        PartieChakraKarma.Instance.DisplaySenseiIA(GameManager.Instance.G_Sensei / 5, GameManager.Instance.G_Sensei % 5);
                                        }
                                }  
                                int nbthistype = joueurArobot.ObtenirNombreDeChakrasParType(winCibler % 5);
                                if (winCibler / 5 == GameManager.Instance.G_ChoixPlayerTour)
                                {
                                PartieChakraKarma.Instance.UpdateKunJoueurText(winCibler % 5, nbthistype, 0);
                                }
                                else
                                {
                                PartieChakraKarma.Instance.UpdateKunText(GameManager.Instance.G_Player[winCibler / 5], winCibler % 5, nbthistype.ToString());
                                }
                                int nbthistype2 = joueurArobot.ObtenirNombreDeChakrasParType(winAdvI);
                                if (winCibler / 5 == GameManager.Instance.G_ChoixPlayerTour)
                                {
                                PartieChakraKarma.Instance.UpdateKunJoueurText(winAdvI, nbthistype2, 0);
                                }
                                else
                                {
                                PartieChakraKarma.Instance.UpdateKunText(GameManager.Instance.G_Player[winCibler / 5], winAdvI, nbthistype2.ToString());
                                }
                                int nbthistype3 = joueur.ObtenirNombreDeChakrasParType(winCibler % 5);
                                PartieChakraKarma.Instance.UpdateKunText(GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif], winCibler % 5, nbthistype3.ToString());
                                int nbthistype4 = joueur.ObtenirNombreDeChakrasParType(winAdvI);
                                PartieChakraKarma.Instance.UpdateKunText(GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif], winAdvI, nbthistype4.ToString());
                        Debug.Log(string.Format("Je suis le joueur : {0} et j'échange mon {1} contre le {2} du joueur {3}", GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif], winAdvI, winCibler % 5, GameManager.Instance.G_Player[winCibler / 5]));
                        return 1;
                        }
                }
        return -1;  
        }

        /// <summary>
        /// Takes one chakra from an opponent by calling EnleverChakra on the active player with the
        /// victim as argument; returns 1, or -1 when no target is found. The element sought is
        /// winMe first, then one held by the threatening opponent, then any needed element some
        /// opponent holds.
        /// </summary>
        private int Adv_Karma_Capture (int posAdv, int winAdv, int winMe)
        {
                int[] CaseJamaisVue = new int[5];
                List<int[]> CaseDoubleMachine = new List<int[]>();
                int winCibler = -1;
                int quicktestSensei = -1; // Je prend pas parce que je suis le Sensei !
                if (GameManager.Instance.G_Sensei / 5 == GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif])
                {
                        quicktestSensei = GameManager.Instance.G_Sensei % 5;
                }
                GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[GameManager.Instance.G_JoueurActif];
                int uk = 0;
                // Needed elements are those not held (in secret mode, below their objective),
                // leaving out the element where the active player's Sensei sits.
                for (int i = 0; i < 5; i++)
                {
                        int countcase = joueur.ObtenirNombreDeChakrasParType(i);
                        if (GameManager.Instance.G_Secret == false && countcase == 0 && quicktestSensei != i)
                        {
                                CaseJamaisVue[uk] = i;
                                uk ++;
                        }
                        else if (GameManager.Instance.G_Secret == true && (objectifElement[i] > countcase) && quicktestSensei != i)
                        {
                                CaseJamaisVue[uk] = i;
                        uk ++;
                        }
                }

                // The win element comes from the first opponent, by index, that holds it.
                if (winMe > -1 && winMe != quicktestSensei)
                {                    
                        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i ++)
                        {
                        if (i != GameManager.Instance.G_JoueurActif)
                        {
                        GestionCartes.Joueur joueurArobot = GestionCartes.Instance.joueurs[i];
                        int FindWinMe = joueurArobot.ObtenirNombreDeChakrasParType(winMe);
                        if (FindWinMe > 0)
                        {
                                winCibler = i * 5 + winMe; 
                                break;
                        }
                        }
                        }
                }
                // From a threatening opponent, an element it holds once is taken, preferring a
                // needed one (the last needed one wins). Outside Extrem mode, the first other
                // element held once is kept as 50 + i and decoded to winAdv*5 + i.
                if (winAdv > -1 && winCibler == -1)
                {
                GestionCartes.Joueur joueurArobot = GestionCartes.Instance.joueurs[winAdv];
                        for (int i = 0; i < 5; i ++)
                        {
                        int nbchakras = joueurArobot.ObtenirNombreDeChakrasParType(i);
                        if (nbchakras == 1 && quicktestSensei != i)
                        {
                        for (int j = 0; j < uk; j ++)
                        {
                        if (CaseJamaisVue[j] == i)
                        {
                                winCibler = winAdv * 5 + i;
                        }
                        }
                        if (winCibler == -1 && GameManager.Instance.G_Extrem == false)
                                {
                                winCibler = 50 + i;
                                }
                        }
                        }
                        if (winCibler > 49)
                        {
                        winCibler = winAdv * 5 + (winCibler - 50);
                        }
                Debug.Log("Le joueur : " + winAdv + " allait gagner, je capture : " + winCibler % 5);
                }
                // Fallback as in Adv_Karma_Echange: (opponent, needed element) pairs are gathered,
                // the piece-circle mapping chooses among them, and otherwise the first pair is
                // used.
                if (winCibler == -1)
                {
                for (int i = 0; i < GameManager.Instance.G_NbPlayer; i ++)
                {
                if (i != GameManager.Instance.G_JoueurActif)
                {
                        GestionCartes.Joueur joueurArobot = GestionCartes.Instance.joueurs[i];
                        for (int j = 0; j < uk; j ++)
                        {     
                                if (joueurArobot.ObtenirNombreDeChakrasParType(CaseJamaisVue[j]) >  0)
                                {
                                        CaseDoubleMachine.Add(new int[]{i, CaseJamaisVue[j]});
                                }
                        }           
                }
                }
                if (CaseDoubleMachine != null && CaseDoubleMachine.Count > 0)
                {
                int Cerclededepart = (posAdv / 12);
                int Centre = -1;
                switch (Cerclededepart)
                {
                        case 0: // Bois 2
                        Centre = 3;
                        break; 
                        case 1: // Feu 5
                        Centre = 4;
                        break;
                        case 2: // Terre 8
                        Centre = 0;
                        break;
                        case 3: // Métal 4
                        Centre = 2;
                        break;
                        case 4: // Eau 6
                        Centre = 1;
                        break;
                }
                for (int i = 0; i < CaseDoubleMachine.Count; i ++)
                {
                        if (CaseDoubleMachine[i][1] == Centre)
                        {
                                winCibler = CaseDoubleMachine[i][0] * 5 + Centre; 
                        }
                }
                if (winCibler == -1)
                {
                        winCibler = CaseDoubleMachine[0][0] * 5 + CaseDoubleMachine[0][1];
                }
                }
        }
                if (winCibler > -1)
                {
                        string Bonneposition = DisplayleBonElement(winCibler % 5);
                        if (GameManager.Instance.G_language == 0)
                        {
                        PartieLive.Instance.DisplayExplain("Capture un chakra " + Bonneposition + "."); 
                        }
                        else
                        {
                        PartieLive.Instance.DisplayExplain(Bonneposition + " chakra capture."); 
                        }
                        if (winCibler / 5 == GameManager.Instance.G_ChoixPlayerTour)
                        {
                                StartCoroutine(PartieChakraKarma.Instance.ActiveVfx(5, 1));
                        }
                        else
                        {
                                StartCoroutine(PartieChakraKarma.Instance.ActiveVfx(5, 5 + (winCibler / 5)));
                        }
                        GestionCartes.Joueur joueurArobot = GestionCartes.Instance.joueurs[winCibler / 5];
                        // The victim's displayed count is lowered by one, never below 0, before
                        // EnleverChakra runs; the active player's count is read again after it.
                        int nbthistype = joueurArobot.ObtenirNombreDeChakrasParType(winCibler % 5);
                        if (nbthistype > 0)
                        {
                                nbthistype --;
                        }
                        if (winCibler / 5 == GameManager.Instance.G_ChoixPlayerTour)
                        {
                                PartieChakraKarma.Instance.UpdateKunJoueurText(winCibler % 5, nbthistype, 0);
                        }
                        else
                        {
                                PartieChakraKarma.Instance.UpdateKunText(GameManager.Instance.G_Player[winCibler / 5], winCibler % 5, nbthistype.ToString());
                        }
                        joueur.EnleverChakra(winCibler % 5,joueurArobot);
                        nbthistype = joueur.ObtenirNombreDeChakrasParType(winCibler % 5);        
                        PartieChakraKarma.Instance.UpdateKunText(GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif], winCibler % 5, nbthistype.ToString());
                        Debug.Log("J'ai volé un Chakra : " + (winCibler % 5) + " - au joueur : " + (winCibler / 5));
                        return 1;      
                }
        return -1;
        }

        /// <summary>
        /// Picks a destination case for Meditation and returns its position, or -1;
        /// ChoixCarteAdversaire moves the piece later.
        /// </summary>
        private int Adv_Karma_Meditation (int posAdv, int winmepossible)
        {
                List<int> DoubleCase = new List<int> {9,16,28,33,40,42,52,57};
                int winChakra = -1;
                int savecaseadv = -1;
                int quicktestSensei = -1;
                if (GameManager.Instance.G_Sensei / 5 == GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif])
                {
                        quicktestSensei = GameManager.Instance.G_Sensei % 5;
                }
                // With a win element w, the cases tried are w*12 + 4 and w*12 + 9 (42 for element
                // 3); for example, w = 2 gives 28 and 33. With the Sensei unplaced, element 0 uses
                // 9 for both and element 1 uses 16 for both. Whichever of the two is empty first
                // in board order is returned.
                if (winmepossible > -1)
                {
                        winChakra = winmepossible * 12 + 4;                    
                        savecaseadv = winmepossible * 12 + 9;
                        if (winmepossible == 3)
                        {
                        savecaseadv = 42;       
                        }
                        if (GameManager.Instance.G_Sensei < 0 && winmepossible == 0) // je prend PAS sur 4 et cherche la case adjacante 9
                        {
                        winChakra = savecaseadv;                       
                        }
                        else if (GameManager.Instance.G_Sensei < 0 && winmepossible == 1) // je prend PAS sur 5 et cherche la case adjacante 4
                        {
                        savecaseadv = winChakra;
                        }

                        Debug.Log("1 : Meditation WinMe");
                foreach (GestionPositions.Position position in GestionPositions.Instance.GetPositions())
                {
                        if (position.Etat == 0 && position.Cercle * 12 + position.CaseIndex == winChakra)
                        {
                                return winChakra;
                        }
                        else if (position.Etat == 0 && position.Cercle * 12 + position.CaseIndex == savecaseadv)
                        {
                                return savecaseadv;
                        }
                }
                }
                List<GestionPositions.Position> positions = GestionPositions.Instance.GetPositions();
                // Priorité 1 - Chakra en vue
                foreach (GestionPositions.Position pos in positions)
                {
                // Priority 1: an empty paired case whose next case, or whose partner's next case,
                // holds a chakra, provided neither of the two is posAdv. The listed cases sit at
                // indexes 4, 6 or 9, so index + 1 never wraps.
                if (pos.Etat == 0 && DoubleCase.Contains(pos.Cercle * 12 + pos.CaseIndex))
                {
                int chakraTestPosition = pos.Cercle * 12 + pos.CaseIndex;
                        int ChakraPresence = GestionPositions.Instance.ObtenirEtat(pos.Cercle, pos.CaseIndex + 1);
                        int TestChakraCaseDouble = TestCaseDouble(chakraTestPosition); // VERIF SI Chakra DOUBLE CASE (une des 2 case)
                        int ChakraPresence2 = GestionPositions.Instance.ObtenirEtat(TestChakraCaseDouble / 12, (TestChakraCaseDouble % 12) + 1);
                        if (ChakraPresence == 1)
                        {
                        Debug.Log("Un Chakra devant le joueur : " + ChakraPresence + " - Cercle : " + chakraTestPosition / 12 + " - Case : " + chakraTestPosition % 12);
                        }
                        else if (ChakraPresence2 == 1)
                        {
                        Debug.Log("Un Chakra devant le joueur : " + ChakraPresence2 + " - Cercle : " + TestChakraCaseDouble / 12 + " - Case : " + TestChakraCaseDouble % 12);
                        }
                        else if (ChakraPresence != 1 && ChakraPresence2 != 1)
                        {
                        Debug.Log("Pas de Chakra ici !");
                        }
                        Debug.Log("2 : Meditation Chakra");
                        if (chakraTestPosition != posAdv && TestChakraCaseDouble != posAdv && ChakraPresence == 1)
                        {
                        return chakraTestPosition;
                        }
                        else if (chakraTestPosition != posAdv && TestChakraCaseDouble != posAdv && ChakraPresence2 == 1)
                        {
                        return TestChakraCaseDouble;
                        }
                }
                }
                // Priorité 2 - Cases Amies
                foreach (GestionPositions.Position pos in positions)
                { 
                        // Priority 2: an empty paired case not tied to posAdv, or its partner,
                        // whose element the active player lacks (in secret mode, it must also be
                        // in the secret).
                        if (pos.Etat == 0 && DoubleCase.Contains(pos.Cercle * 12 + pos.CaseIndex))
                        { 
                                int chakraTestPosition = pos.Cercle * 12 + pos.CaseIndex;
                                int TestChakraCaseDouble = TestCaseDouble(chakraTestPosition); // VERIF SI Chakra DOUBLE CASE (une des 2 case)
                                Debug.Log("3 : Meditation CaseDouble");
                                if (chakraTestPosition != posAdv && TestChakraCaseDouble != posAdv)
                                {
                                int joueurpossedeA = GestionCartes.Instance.joueurs[GameManager.Instance.G_JoueurActif].ObtenirNombreDeChakrasParType(chakraTestPosition / 12);
                                if (joueurpossedeA == 0 && GameManager.Instance.G_Secret == false)
                                {
                                        return chakraTestPosition;
                                }
                                else if (joueurpossedeA == 0 && GameManager.Instance.G_Secret == true && objectifElement[chakraTestPosition / 12] > 0)
                                {
                                        return chakraTestPosition;
                                }
                        int joueurpossedeB = GestionCartes.Instance.joueurs[GameManager.Instance.G_JoueurActif].ObtenirNombreDeChakrasParType(TestChakraCaseDouble / 12);
                                if (joueurpossedeB == 0 && GameManager.Instance.G_Secret == false)
                                {
                                        return TestChakraCaseDouble;
                                }
                                else if (joueurpossedeB == 0 && GameManager.Instance.G_Secret == true && objectifElement[TestChakraCaseDouble / 12] > 0)
                                {
                                        return TestChakraCaseDouble;
                                }
                                }
                        }
                }
                // Priorité 3 - Votre element senseien
                if (GameManager.Instance.G_Sensei > -1)
                {
                        Debug.Log("Place du Sensei : " + GameManager.Instance.G_Sensei);
                        // Priority 3, with the Sensei placed: position 4 (circle 0, case 4) or 21
                        // (circle 1, case 9), when empty and the active player's Sensei does not
                        // sit on that element, if the next case holds a chakra or the player lacks
                        // that element.
                        int ca1 = GestionPositions.Instance.ObtenirEtat(0,4);
                        int ca2 = GestionPositions.Instance.ObtenirEtat(0,5);
                        if (ca1 == 0 && ca1 != posAdv && quicktestSensei != 0)
                        {
                                int Testwood = GestionCartes.Instance.joueurs[GameManager.Instance.G_JoueurActif].ObtenirNombreDeChakrasParType(0);
                                if (ca2 == 1)
                                {
                                        return 4;
                                }
                                else if (ca2 == 0 && Testwood == 0)
                                {
                                        return 4;
                                }
                        }
                        int ca3 = GestionPositions.Instance.ObtenirEtat(1,9);
                        int ca4 = GestionPositions.Instance.ObtenirEtat(1,10);
                        if (ca3 == 0 && ca3 != posAdv && quicktestSensei != 1)
                        {
                                int Testfire =  GestionCartes.Instance.joueurs[GameManager.Instance.G_JoueurActif].ObtenirNombreDeChakrasParType(1);
                                if (ca4 == 1)
                                {
                                        return 21;
                                }
                                else if (ca4 == 0 && Testfire == 0)
                                {
                                        return 21;
                                }
                        }
                }
        return -1;
        }

        /// <summary>
        /// Chooses another player's piece as the Karma_Transfert target and returns that case's
        /// Etat (2 + player id), or -1; ChoixCarteAdversaire subtracts 2 before calling
        /// Karma_Transfert.
        /// </summary>
        private int Adv_Karma_Transfert (int winMe)
        {               
                int incrementation = 0;
                // Room for up to eight candidate pieces.
                int[] PEspace = new int[8];
                int winChakra = -1;
                int DepartPos = -1;
                int psnSensei = -1;
                if (GameManager.Instance.G_Sensei / 5 == GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif])
                {
                        psnSensei = GameManager.Instance.G_Sensei % 5;
                }
                // Condition 1 : Les cases possèdant un chakra devant un autre joueur
                // On fabrique un tableau de position chakra possible sans les Double Cases
                // on fabrique un tableau de positin chakra possible devant la premiere case mais pas possible si double Case
                List<GestionPositions.Position> positions = GestionPositions.Instance.GetPositions();
                foreach (GestionPositions.Position pos in positions)
                {
                // Candidates are other players' pieces outside the circle of the active player's
                // Sensei, marked +100 when the next case (11 wraps to 0) holds a chakra; the
                // active piece's position goes into DepartPos.
                if (pos.Etat > 1 && pos.Etat != (2 + GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif]) && psnSensei != pos.Cercle)
                {
                        PEspace[incrementation] = pos.Cercle * 12 + pos.CaseIndex;
                        int nextcase = pos.CaseIndex+1;
                        if (nextcase == 12)
                        {
                        nextcase = 0;
                        }

                        if (GestionPositions.Instance.ObtenirEtat(pos.Cercle,nextcase) == 1)
                        {
                                PEspace[incrementation] = PEspace[incrementation] + 100;
                                Debug.Log("Un Chakra devant le joueur : " + (pos.Etat - 2) + " - Cercle : " + pos.Cercle + " - Case : " + nextcase);
                        }
                        incrementation++;
                }
                else if (pos.Etat == 2 + GameManager.Instance.G_Player[GameManager.Instance.G_JoueurActif])
                {
                        DepartPos = pos.Cercle *12 + pos.CaseIndex;
                }
                }
                GestionCartes.Joueur joueur = GestionCartes.Instance.joueurs[GameManager.Instance.G_JoueurActif];
                // On passe à la vérification du tableau
                for (int i = 0; i < incrementation; i ++)
                {
                        
                // A marked candidate is taken if the active player lacks its element; if the
                // player owns it, the whole scan stops there and keeps any earlier pick.
                if (PEspace[i] > 99)
                {
                        PEspace[i] = PEspace[i] - 100;
                        if (joueur.ObtenirNombreDeChakrasParType(PEspace[i] / 12) > 0)
                        {
                                break;
                        }
                        winChakra = PEspace[i];
                }
                else 
                {
                // An unmarked candidate in an owned circle is taken only to pair circles. From
                // circle 0 or 4, with both 0 and 4 owned, a candidate in circle 1 or 2 is taken
                // when 1 or 2 is missing (in secret mode, below objective); from circle 1 or 2 the
                // reverse applies. In secret mode, circles outside the secret count as -1 and are
                // skipped.
                int pointAubois =  joueur.ObtenirNombreDeChakrasParType(PEspace[i] / 12);
                if (GameManager.Instance.G_Secret == true && objectifElement[PEspace[i] / 12] == 0)
                {
                        pointAubois = -1;
                }
                if (pointAubois > 0)
                {
                        if (DepartPos / 12 == 0 || DepartPos / 12 == 4)
                        {
                        int chianteseul = joueur.ObtenirNombreDeChakrasParType(0);
                        int chianteseul2 = joueur.ObtenirNombreDeChakrasParType(4);
                        if (chianteseul > 0 && chianteseul2 > 0 && (PEspace[i] / 12 == 1 || PEspace[i] / 12 == 2))
                        {
                                chianteseul = joueur.ObtenirNombreDeChakrasParType(1);
                                chianteseul2 = joueur.ObtenirNombreDeChakrasParType(2);
                                if (chianteseul == 0 || chianteseul2 == 0)
                                {
                                        if (GameManager.Instance.G_Secret == false)
                                        {
                                                winChakra = PEspace[i];
                                        }
                                        else if (GameManager.Instance.G_Secret == true && (objectifElement[1] > chianteseul || objectifElement[2] > chianteseul2))
                                        {
                                                winChakra = PEspace[i];
                                        }
                                }
                        }  
                        }
                        else if (DepartPos / 12 == 1 || DepartPos / 12 == 2)
                        {
                        int chianteseul = joueur.ObtenirNombreDeChakrasParType(1);
                        int chianteseul2 = joueur.ObtenirNombreDeChakrasParType(2);
                        if (chianteseul > 0 && chianteseul2 > 0 && (PEspace[i] / 12 ==  0 || PEspace[i] / 12 == 4)) // Feu en prendre un sur les deux sauf Fire si le jouer a zero GG pour lui
                        {
                                chianteseul = joueur.ObtenirNombreDeChakrasParType(0);
                                chianteseul2 = joueur.ObtenirNombreDeChakrasParType(4);
                                if (chianteseul == 0 || chianteseul2 == 0)
                                {
                                        if (GameManager.Instance.G_Secret == false)
                                        {
                                                winChakra = PEspace[i];
                                        }
                                        else if (GameManager.Instance.G_Secret == true && (objectifElement[0] > chianteseul || objectifElement[4] > chianteseul2))
                                        {
                                                winChakra = PEspace[i];
                                        }
                                }
                        }
                        }

                }
                else if (pointAubois == 0)
                {
                        // Le transfert des Chakras cad que je ne l'ai pas dans ma liste
                int nbchakraD =  joueur.ObtenirNombreDeChakrasParType(DepartPos / 12);
                // An unmarked candidate in a missing circle is taken, if nothing is picked yet, in
                // two cases: the active player owns its own circle's element and a chakra lies on
                // the candidate's circle, or it owns none of its own circle's element and no
                // chakra lies on that circle.
                if (winChakra == -1)
                {
                foreach (GestionPositions.Position pos in positions)
                {
                        if (nbchakraD > 0 && pos.Etat == 1 && pos.Cercle == (PEspace[i] / 12))
                        {
                        winChakra = PEspace[i];
                        break;
                        }
                        else if (nbchakraD == 0 && winChakra == -1)
                        {
                        int TestOzero = 0;
                        foreach (GestionPositions.Position position in GestionPositions.Instance.GetPositions())
                        {
                                if (position.Etat == 1 && position.Cercle == (DepartPos / 12))
                                {
                                        TestOzero = 1;
                                }
                        }
                        if (TestOzero == 0)
                        {
                        winChakra = PEspace[i];
                        }
                        }
                }
                }
                }
                }
                }
                // With a win element, the last candidate in that circle overrides the pick.
                // Entries left marked after an early stop divide to 8 or more and never match.
                if (winMe > -1 && winChakra / 12 != winMe)
                {
                        for (int k = 0; k < incrementation; k++)
                        {
                                if (PEspace[k] / 12 == winMe)
                                {
                                winChakra = PEspace[k];
                                }
                        }
                }
        
                // The chosen position is turned into its Etat, which is 2 + the player id of the
                // piece standing there.
                if (winChakra > -1)
                {
                        List<GestionPositions.Position> pos1 = GestionPositions.Instance.GetPositions();
                        foreach (GestionPositions.Position pos2 in pos1)
                {
                if (pos2.Cercle == winChakra / 12 && pos2.CaseIndex == winChakra % 12)
                {
                                winChakra = pos2.Etat;
                break;
                        }
                        }
                        
                }
                Debug.Log("Decision Transfert : " + (winChakra - 2));
                return winChakra;  
        }

        /// <summary>
        /// Refills the active player's hand through GestionCartes.
        /// </summary>
        private void RemonteMainAdvesaire()
        {
                GestionCartes.Instance.CompleterMainJoueur(GameManager.Instance.G_JoueurActif);
        }

        /// <summary>
        /// Enumerates every non-empty subset of valeurs with a bitmask (2^n - 1 masks) and logs,
        /// grouped by sum, the sums that are non-zero, below 6 in absolute value and not already
        /// one of the values. For example, [2,-3,4] gives -1 (2,-3), 1 (-3,4) and 3 (all three),
        /// while 6 (2,4) is too large. n must stay below 31 for 1 &lt;&lt; n.
        /// </summary>
        private void SommeFiltre(int[] valeurs)
        {
                int maxFix = 6;
                Dictionary<int, List<List<int>>> result = new Dictionary<int, List<List<int>>>();

                int n = valeurs.Length;

                // Parcourir toutes les combinaisons possibles (bitmask)
                for (int mask = 1; mask < (1 << n); mask++)
                {
                        int sum = 0;
                        List<int> combination = new List<int>();

                        // Calculer somme et combinaison actuelle
                        for (int i = 0; i < n; i++)
                        {
                        if ((mask & (1 << i)) != 0)
                        {
                                sum += valeurs[i];
                                combination.Add(valeurs[i]);
                        }
                        }

                        // Ajouter au résultat filtré
                        if (Math.Abs(sum) < maxFix && !valeurs.Contains(sum) && sum != 0)
                        {
                        if (!result.ContainsKey(sum))
                        {
                                result[sum] = new List<List<int>>();
                        }
                        result[sum].Add(combination);
                        }
                }
                // Mise de côté du FiltreKarma
                foreach (var sumGroup in result)
                {
                Debug.Log("SOMME : " + sumGroup.Key);
                foreach (var combination in sumGroup.Value)
                {
                        Debug.Log(" - Combinaison : ");
                        foreach (var val in combination)
                        {
                        Debug.Log(" - Valeurs : " + val);
                        }
                }
                }
        }
}
