using UnityEngine;

public class Zoom : MonoBehaviour
{
    [Header("Tableau")]
    [SerializeField]
    private GameObject[] tableau;                   // Index 0 = FVN.

    private Vector3[] originalScale;
    private float mutiplicator = 1.284f;

    /// <summary>
    /// Stockage de la valeur initiale du scale.
    /// </summary>
    void Start()
    {
        originalScale = new Vector3[tableau.Length];
        for (int i = 0; i < tableau.Length; i++)
        {
            originalScale[i] = tableau[i].transform.localScale;
        }
    }
        
    /// <summary>
    /// Evenement lors d'un click qui modifie le Scale pour agrandir/réduire le soleil.
    /// </summary>
    /// <param name="partie">index de la partie choisi.</param>
    public void Zoom_Scale(int partie)
    {
        // Faire un zoom Click Touch Index 0 FVN.
        if (tableau[0].transform.localScale == originalScale[0])
        {
            tableau[0].transform.localScale = originalScale[0] * mutiplicator;
        }
        else
        {
            tableau[0].transform.localScale = originalScale[0];
        }

        // Faire un zoom Click Touch Partie.
        if (tableau[partie].transform.localScale == originalScale[partie])                  // Faire un zoom Click Touch Partie.
        {
            tableau[partie].transform.localScale = originalScale[partie] * mutiplicator;
        }
        else
        {
            tableau[partie].transform.localScale = originalScale[partie];
        }

        // Cas exceptionnel -i-DISHI-.
        if (partie == 3 || partie == 6)
        {
            if (tableau[partie + 1].transform.localScale == originalScale[partie + 1])     // Faire un zoom Click Touch 
            {
                tableau[partie + 1].transform.localScale = originalScale[partie + 1] * mutiplicator;
            }
            else
            {
                tableau[partie + 1].transform.localScale = originalScale[partie + 1];
            }
        }

        // Cas exceptionnel MOE -i-DISHI-.
        if (partie == 3)
        {
            if (tableau[partie + 2].transform.localScale == originalScale[partie + 2])     // Faire un zoom Click Touch 
            {
                tableau[partie + 2].transform.localScale = originalScale[partie + 2] * mutiplicator;
            }
            else
            {
                tableau[partie + 2].transform.localScale = originalScale[partie + 2];
            }
        }

        // Cas exceptionnel Karma.
        if (partie == 8 || partie == 9)
        {
            partie = 2;
            if (tableau[partie + 2].transform.localScale == originalScale[partie + 2])     // Faire un zoom Click Touch 
            {
                tableau[partie + 2].transform.localScale = originalScale[partie + 2] * mutiplicator;
            }
            else
            {
                tableau[partie + 2].transform.localScale = originalScale[partie + 2];
            }

        }
    }

    /// <summary>
    /// Evenement lors d'un click qui modifie le Scale pour agrandir/réduire le Plateau.
    /// </summary>
    /// <param name="partie">index de la partie choisi.</param>
    public void Zoom_Scale_Plateau(int partie)
    {
        if (tableau[partie].transform.localScale == originalScale[partie])                  // Faire un zoom Click Touch Partie.
        {
            tableau[partie].transform.localScale = originalScale[partie] * mutiplicator;
        }
        else
        {
            tableau[partie].transform.localScale = originalScale[partie];
        }
    }

    /// <summary>
    /// Evenement lors d'un click qui redéfini le Scale pour le reset automatique.
    /// </summary>
    public void De_Zoom()
    {
        for (int i = 0;i < tableau.Length; i++)
        {
            tableau[i].transform.localScale = originalScale[i];
        }    
    }
}
