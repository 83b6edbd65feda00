using System.Collections.Generic;
using UnityEngine;
using System;
public class GestionPositions : MonoBehaviour
{
    [Serializable]
    public class Position
    {
        public int Cercle;
        public int CaseIndex;
        public int Etat;
        public GameObject Coordonnees;

        public Position(int cercle, int caseIndex, int etat)
        {
            Cercle = cercle;
            CaseIndex = caseIndex;
            Etat = etat;
        }
    }

    [SerializeField]
    private List<Position> positions = new List<Position>();

    public static GestionPositions Instance { get; private set; }

    /// <summary>
    /// The first instance stays; any later one destroys its whole GameObject, not just this
    /// component.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this; // Définir l'instance si elle n'existe pas encore
        }
        else
        {
            Destroy(gameObject); // Supprimer le doublon
        }
    }

    /// <summary>
    /// Réinitialise les positions à leur état initial.
    /// </summary>
    public void ResetPositions()
    {
        // Every entry with case index 2 starts at state 1 on every circle; all other entries go
        // back to 0.
        foreach (var position in positions)
        {
            position.Etat = 0; // État par défaut
            if (position.CaseIndex == 2)
            {
                position.Etat = 1; // État d'occupation pour les sanctuaires/calices
            }
        }
        Debug.Log("Toutes les positions ont été réinitialisées !");
    }

    /// <summary>
    /// Définie les positions des différents éléments du jeu.
    /// </summary>
    public void DefiniePositions()
    {
        // The coordinates are filled in by the multiplayer or the solo game manager, depending on
        // G_Multi.
        if (GameManager.Instance.G_Multi)
        {
            PartieLive_Multi.Instance.RechercherCoordonnees(positions);
        }
        else
        {
            PartieLive.Instance.RechercherCoordonnees(positions);
        }
    }

    public List<Position> GetPositions()
    {
        return positions; // Retourne la liste des positions
    }

    /// <summary>
    /// Retourne les coordonnées pour un cercle et une case.
    /// </summary>
    public Vector3 ObtenirCoordonnees(int cercle, int caseIndex)
    {
        // Find returns the first match, so if a circle/case pair appears twice only the first
        // entry is used.
        var position = positions.Find(p => p.Cercle == cercle && p.CaseIndex == caseIndex);

        if (position != null)
        {
            return position.Coordonnees.transform.position;
        }

        // An unknown pair logs an error and returns Vector3.zero.
        Debug.LogError($"La position [Cercle: {cercle}, Case: {caseIndex}] est introuvable !");
        return Vector3.zero;
    }

    /// <summary>
    /// Retourne l'état pour un cercle et une case.
    /// </summary>
    public int ObtenirEtat(int cercle, int caseIndex)
    {
        var position = positions.Find(p => p.Cercle == cercle && p.CaseIndex == caseIndex);

        if (position != null)
        {
            return position.Etat;
        }

        Debug.LogError($"La position [Cercle: {cercle}, Case: {caseIndex}] est introuvable !");
        // -1 never occurs as a state set in this class (0 or 1), so callers can tell a missing
        // pair from a real state.
        return -1; // Valeur par défaut si la position est introuvable
    }

    /// <summary>
    /// Met à jour l'état d'une position déjà dans la liste.
    /// </summary>
    public void ChangeEtat(int cercle, int caseIndex, int etat)
    {
        // An unknown pair is ignored without any log, unlike the lookups above.
        var position = positions.Find(p => p.Cercle == cercle && p.CaseIndex == caseIndex);
        if (position != null)
        {
            position.Etat = etat;
        }
    }

    /// <summary>
    /// Trouve le cercle et l'index d'une case associés à une position donnée.
    /// </summary>
    /// <param name="position">La position cible.</param>
    /// <returns>Un tuple (cercle, caseIndex) ou (-1, -1) si non trouvé.</returns>
    public (int cercle, int caseIndex) ObtenirCercleEtCase(Vector3 position)
    {
        // Rechercher l'élément correspondant dans la liste
        var element = positions.Find(p => p.Coordonnees != null && p.Coordonnees.transform.position == position);

        // Unity's Vector3 == allows only a tiny tolerance, so the position must be almost exactly
        // that of a slot's transform.
        if (element != null)
        {
            return (element.Cercle, element.CaseIndex); // Retourner les indices trouvés
        }

        Debug.LogError($"Aucune correspondance trouvée pour la position {position}");
        return (-1, -1); // Retourne des indices invalides si non trouvé
    }

    /// <summary>
    /// For each circle 0 to 4, marks G_NbPlayer distinct random cases among 0-11 with state 1.
    /// Reserved cases are skipped: 0, 2, 4, 6 on circle 3 and 0, 2, 4, 9 elsewhere. Other states
    /// are left as they are.
    /// </summary>
    public void AssignePlaceChakra()
    {
        System.Random random = new System.Random();
        int randomIndex;
        List<int> combinedList = new List<int>();
        
        //Boucle pour parcourir tous les cercles (5)
        for (int j = 0; j < 5 ; j++)
        {
            // Ensemble (stockage dynamique) pour les indices utilisés
            HashSet<int> placesChakra = new HashSet<int>();
            //on vérifie si on est dans le sacre
            if (j == 3)
            {
                // Liste combinée pour le sanctuaire
               combinedList = new List<int> { 0, 2, 4, 6};
            }
            else
            {
                // Liste combinée pour les autres cercles
                combinedList = new List<int> { 0, 2, 4, 9};
            }  
            // Boucle while pour garantir d'avoir GameManager.Instance.G_NbPlayer indices
            int count = 0;
            // Only 8 of the 12 cases are free, so G_NbPlayer must be at most 8 or this loop never
            // ends.
            while (count < GameManager.Instance.G_NbPlayer)
            {
                // Sélectionner un indice aléatoire entre 0 et 11
                randomIndex = random.Next(0, 12);

                // Ignorer si l'indice est déjà dans combinedList
                if (combinedList.Contains(randomIndex))
                {
                    // A rejected draw is not counted, so the loop keeps drawing until it finds a
                    // free case.
                    continue;
                }


                // Ajouter à l'ensemble des places et à la liste combinée
                placesChakra.Add(randomIndex);
                // Adding the pick to the reserved list stops the same case from being chosen twice
                // in this circle.
                combinedList.Add(randomIndex);

                count++;

            }

            // Applique l'état aux cases retenues
            foreach (int place in placesChakra)
            {
                ChangeEtat(j, place, 1); // Change l'état du cercle et de la case
            }
        }
    }
}
