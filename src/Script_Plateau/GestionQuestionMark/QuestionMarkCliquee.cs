using UnityEngine;

/// <summary>
/// Every instance reacts to a left click. Only the one whose own collider is the first raycast hit
/// acts. isActivated selects the action: 0 moves the piece, 1 takes a chakra, 2, 3 and 4 turn one
/// back. Any other value does nothing.
/// </summary>
public class QuestionMarkCliquee : MonoBehaviour
{
    //------------------
    //-- Pour afficher 
    public QuestionMarkData questionMarkData;
    
    // ---> 0 = Pré Injection sinon Post la carte 
    private int isActivated = 0;

    public void Activate(int state)
    {
        isActivated = state;
    }
    
    void Update()
    {
        // Each instance raycasts on the same click. The check further down filters out all but the
        // clicked one.
        if (Input.GetMouseButtonDown(0)) // Détecte un clic gauche
        {
            DetectClick();
        }
    }
    
    //-------------------------------------------------
    // 🔹 Fonction pour détecter un clic sur le GameObject
    private void DetectClick()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit))
        {
            if (questionMarkData == null)
            {
                // This only logs. Execution continues, and the own-component check below makes the
                // click return.
                Debug.LogError("OnMouseDown - Data is NULL");
            }
            //Le questionMarkData permet de modifier la position par clique
            //Et est caculer a chaque fois ++
            
            //------------------
            //-- Ici on test l'apparition chait / Karma
            QuestionMarkCliquee questionMarkCliquee= hit.collider.gameObject.GetComponent<QuestionMarkCliquee>();
            // Returns when the hit object is another question mark or has no QuestionMarkCliquee,
            // since the lookup then gives null, which is not this. It also returns when this
            // instance has no data.
            if (questionMarkCliquee != this || questionMarkCliquee.questionMarkData == null)
            {
                return;
            }
            
            //-------------------
            // Pose un personnage Chakra 
            if (isActivated == 0)
            {
                // The chakra on the target cell is checked before the player's piece is moved onto
                // it.
                Vector3 plateauPos = GestionPositions.Instance.ObtenirCoordonnees(questionMarkCliquee.questionMarkData.Tmpcercle,questionMarkCliquee.questionMarkData.Tmpcaseindex);
                //Si c'est une partie online 
                if (GameManager.Instance.G_Multi)
                {
                    //Prend le chakra si y'en a un 
                    PartieLive_Multi.Instance.VerifieSiChakra(questionMarkCliquee.questionMarkData.Tmpcercle,questionMarkCliquee.questionMarkData.Tmpcaseindex);
                    //Multi 
                    PartieLive_Multi.Instance.BougePerso(GameManager.Instance.G_ChoixPlayer, plateauPos, "");
                }
                else
                {
                    //Prend le chakra si y'en a un 
                    PartieLive.Instance.VerifieSiChakra(questionMarkCliquee.questionMarkData.Tmpcercle,questionMarkCliquee.questionMarkData.Tmpcaseindex);
                    //Version IA et Joueur VS
                    PartieLive.Instance.BougePerso(GameManager.Instance.G_ChoixPlayer, plateauPos, "");    
                }
                
            }
            //------------------
            // Récupérer un chakra (Carte Maître Kiba)
            else if (isActivated == 1)
            {
                //Si c'est une partie online 
                if (GameManager.Instance.G_Multi)
                {
                    // Cell index is cercle * 12 + caseindex, e.g. circle 2, case 5 gives 29. The
                    // index goes to the front of positionOnChakra, and the cell is then set to
                    // state 0 before the chakra is collected.
                    PartieLive_Multi.Instance.WriteSafe(GameManager.Instance.positionOnChakra, 0,
                        (questionMarkCliquee.questionMarkData.Tmpcercle * 12) +
                        questionMarkCliquee.questionMarkData.Tmpcaseindex);
                    PartieLive_Multi.Instance.ChangeEtatNetwork(questionMarkCliquee.questionMarkData.Tmpcercle,
                        questionMarkCliquee.questionMarkData.Tmpcaseindex, 0);
                    PartieLive_Multi.Instance.RecupereChakra(GameManager.Instance.G_ChoixPlayer);
                }
                else
                {
                    GameManager.Instance.positionOnChakra.Insert(0,
                        (questionMarkCliquee.questionMarkData.Tmpcercle * 12) +
                        questionMarkCliquee.questionMarkData.Tmpcaseindex);
                    GestionPositions.Instance.ChangeEtat(questionMarkCliquee.questionMarkData.Tmpcercle,
                        questionMarkCliquee.questionMarkData.Tmpcaseindex, 0);
                    PartieLive.Instance.RecupereChakra(GameManager.Instance.G_ChoixPlayer);
                }
            }

            //------------------
            //Résister a une torture d'un chakra (Kisame) 
            else if (isActivated == 2)
            {
                // States 2, 3 and 4 all play sound 12 and set the chosen cell to state 1 before
                // restoring its chakra.
                GestionMusicsSounds.Instance.PlaySound(12);
                if (GameManager.Instance.G_Multi)
                {
                    //Retourne le chakra selectioner (je le change de personnage)
                    PartieLive_Multi.Instance.ChangeEtatNetwork(questionMarkCliquee.questionMarkData.Tmpcercle, questionMarkCliquee.questionMarkData.Tmpcaseindex, 1);
                    PartieLive_Multi.Instance.RestitueChakra(questionMarkCliquee.questionMarkData.Tmpcercle, questionMarkCliquee.questionMarkData.Tmpcaseindex);
                    PartieLive_Multi.Instance.AfficheCarteDefausse(GameManager.Instance.G_ChoixPlayer);
                    //On retourne le chakra (avec anim ++ ) et on quitte la scene
                    PartieChakraKarma_Multi.Instance.Preparation_Karma_Vol(2);
                    // State 2 then shows the discard card, prepares the karma steal and leaves the
                    // board.
                    PartieLive_Multi.Instance.RetourMenuAnimation(true);
                }
                else
                {
                    //La tu changes la position du pion dans le tableau
                    GestionPositions.Instance.ChangeEtat(questionMarkCliquee.questionMarkData.Tmpcercle,
                        questionMarkCliquee.questionMarkData.Tmpcaseindex, 1);
                    PartieLive.Instance.RestitueChakra(questionMarkCliquee.questionMarkData.Tmpcercle, questionMarkCliquee.questionMarkData.Tmpcaseindex);
                    PartieLive.Instance.AfficheCarteDefausse(GameManager.Instance.G_ChoixPlayer);
                    PartieChakraKarma.Instance.Preparation_Karma_Vol(2);
                    PartieLive.Instance.RetourMenuAnimation(true);
                }
            }
            //------------------
            //Save d'un chakra (Kyubii)
            else if (isActivated == 3)
            {
                GestionMusicsSounds.Instance.PlaySound(12);
                if (GameManager.Instance.G_Multi)
                {
                    //Retourne le chakra selectioner (je le change de personnage)
                    //-----------------------
                    PartieLive_Multi.Instance.ChangeEtatNetwork(questionMarkCliquee.questionMarkData.Tmpcercle, questionMarkCliquee.questionMarkData.Tmpcaseindex, 1);
                    PartieLive_Multi.Instance.RestitueChakra(questionMarkCliquee.questionMarkData.Tmpcercle, questionMarkCliquee.questionMarkData.Tmpcaseindex);
                    // State 3 only closes the player panel and stays on the board, unlike states 2
                    // and 4.
                    PartieChakraKarma_Multi.Instance.panel_joueur_off_appli(true);
                }
                else
                {
                    //La tu changes la position du pion dans le tableau
                    GestionPositions.Instance.ChangeEtat(questionMarkCliquee.questionMarkData.Tmpcercle,
                        questionMarkCliquee.questionMarkData.Tmpcaseindex, 1);
                    PartieLive.Instance.RestitueChakra(questionMarkCliquee.questionMarkData.Tmpcercle,
                        questionMarkCliquee.questionMarkData.Tmpcaseindex);
                    PartieChakraKarma.Instance.panel_joueur_off_appli(true);
                }
            }

            //------------------
            //Retour Arriere d'un chakra (Maitre Iruka)
            else if (isActivated == 4)
            {
                GestionMusicsSounds.Instance.PlaySound(12);
                // Retourne le chakra choisi, ou Iruka est dessus, et il va au prochain sensei de ce joueur
                if (GameManager.Instance.G_Multi)
                {
                    PartieLive_Multi.Instance.ChangeEtatNetwork(questionMarkCliquee.questionMarkData.Tmpcercle, questionMarkCliquee.questionMarkData.Tmpcaseindex, 1);
                    PartieLive_Multi.Instance.RestitueChakra(questionMarkCliquee.questionMarkData.Tmpcercle, questionMarkCliquee.questionMarkData.Tmpcaseindex);
                    // The network path sends the current turn's player to the server. The solo
                    // path below always passes 2.
                    PartieChakraKarma_Multi.Instance.BackSenseiServerRpc(GameManager.Instance.G_ChoixPlayerTour);
                    PartieLive_Multi.Instance.Efface_Panel_Choix();
                    //On retourne le chakra (avec anim ++ ) et on quitte la scene
                    PartieChakraKarma_Multi.Instance.Preparation_Karma_Vol(2);
                    PartieLive_Multi.Instance.RetourMenuAnimation(true);    
                }
                else
                {
                    //La tu changes la position du pion dans le tableau
                    GestionPositions.Instance.ChangeEtat(questionMarkCliquee.questionMarkData.Tmpcercle,
                        questionMarkCliquee.questionMarkData.Tmpcaseindex, 1);
                    PartieLive.Instance.RestitueChakra(questionMarkCliquee.questionMarkData.Tmpcercle, questionMarkCliquee.questionMarkData.Tmpcaseindex);
                    PartieChakraKarma.Instance.Display_Back_Sensei(2);
                    PartieLive.Instance.Efface_Panel_Choix();
                    PartieChakraKarma.Instance.Preparation_Karma_Vol(2);
                    PartieLive.Instance.RetourMenuAnimation(true);
                }
            }
        }
    }
}
