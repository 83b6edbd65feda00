using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GestionCartes : MonoBehaviour
{
    [System.Serializable]
    public class CarteInspector
    {
        public string Nom;
        public int Valeur;
        public int Points;
        public GameObject Prefab;
        public int NombreExemplaires;
    }
    /// <summary>
    /// Cards are compared by reference: two cards from the same inspector entry are still distinct
    /// to List.Remove.
    /// </summary>
    public class Carte
    {
        public string Nom { get; set; }
        public int Valeur { get; set; }
        public int Points { get; set; }
        public GameObject Prefab { get; set; }

        public Carte(string nom, int valeur, int points, GameObject prefab)
        {
            Nom = nom;
            Valeur = valeur;
            Points = points;
            Prefab = prefab;
        }
    }

    public class ChakraFixe
    {
        /// <summary>
        /// Must be 0..4 to match the five lists each Joueur creates.
        /// </summary>
        public int Type { get; private set; } // 0: Jaune, 1: Vert, 2: Bleu, 3: Rouge, 4: Noir
        /// <summary>
        /// Pool values come from chakraConfiguration, so 1 to 3.
        /// </summary>
        public int Indice { get; private set; } // Exemples spécifiques selon les règles

        public ChakraFixe(int type, int indice)
        {
            Type = type;
            Indice = indice;
        }

        public override string ToString()
        {
            return $"Type {Type}, Indice {Indice}";
        }
    }

    public class Joueur
    {
        public List<Carte> Main { get; private set; }
        public Dictionary<int, List<ChakraFixe>> Chakra { get; private set; }

        /// <summary>
        /// All five types 0..4 get a list up front, so indexing Chakra with any of them never
        /// throws; other types do.
        /// </summary>
        public Joueur()
        {
            Main = new List<Carte>();
            Chakra = new Dictionary<int, List<ChakraFixe>>();

            // Initialisation des 5 couleurs de chakra
            for (int type = 0; type < 5; type++)
            {
                Chakra[type] = new List<ChakraFixe>();
            }
        }

        /// <summary>
        /// Counts the types with at least one chakra, from 0 to 5.
        /// </summary>
        public int UnChakraParType()
        {
            int typeChakra = 0;
            foreach (int couleur in Chakra.Keys)
            {
                if (Chakra[couleur].Count != 0)
                {
                    typeChakra += 1;
                }
            }
            return typeChakra;
        }

        public int NombreTotalDeChakras()
        {
            int total = 0;

            foreach (var liste in Chakra.Values)
            {
                total += liste.Count;
            }

            return total;
        }

        public void AjouterCarteALaMain(Carte carte)
        {
            // A sixth card is dropped without any message; the caller cannot tell from this
            // method.
            if (Main.Count < 5)
            {
                Main.Add(carte);
            }
        }

        public Carte JouerCarte(int index)
        {
            // A negative index is not caught here and makes the list indexer throw.
            if (index < Main.Count)
            {
                Carte carteJouee = Main[index];
                Main.RemoveAt(index);
                return carteJouee;
            }
            return null;
        }

        /// <summary>
        /// Moves one chakra of the given type from the shared pool to this player; returns null
        /// when that type is absent from the pool or exhausted.
        /// </summary>
        public ChakraFixe RecupererChakra(int typeChakra, int indexExtrem)
        {
            // Reads the static pool of the enclosing class, which is null until
            // InitialiserChakrasFixes has run.
            if (!chakrasDisponibles.ContainsKey(typeChakra) || chakrasDisponibles[typeChakra].Count == 0)
            {
                return null;
            }
            var randomIndex = Random.Range(0, chakrasDisponibles[typeChakra].Count);
            // An Indice above zero asks for that exact chakra; the first one found in the pool is
            // taken. If none is left, or indexExtrem is zero or less, a random one is taken
            // (Unity's int Random.Range excludes the upper bound).
            if (indexExtrem > 0 && chakrasDisponibles[typeChakra].Exists(chakra => chakra.Indice == indexExtrem))
            {
                randomIndex = chakrasDisponibles[typeChakra].FindIndex(chakra => chakra.Indice == indexExtrem);
            }
            ChakraFixe chakra = chakrasDisponibles[typeChakra][randomIndex];
            chakrasDisponibles[typeChakra].RemoveAt(randomIndex);
            Chakra[typeChakra].Add(chakra);
            return chakra;
        }
        public void RestituerChakra(int typeChakra)
        {
            if (Chakra[typeChakra].Count == 0)
            {
                return;
            }

            // Sélectionner le chakra avec l'indice le plus élevé
            ChakraFixe chakraALaRestitue = Chakra[typeChakra].OrderByDescending(c => c.Indice).First();

            // Retirer le chakra du joueur
            Chakra[typeChakra].Remove(chakraALaRestitue);

            // Ajouter ce chakra au pool disponible
            chakrasDisponibles[typeChakra].Add(chakraALaRestitue);
        }

        public void AfficherChakras()
        {
            foreach (int type in Chakra.Keys)
            {
                Debug.Log($"Chakra[{type}] : {string.Join(", ", Chakra[type])}");
            }
        }
        public int ObtenirNombreDeChakrasParType(int typeChakra)
        {
            if (!Chakra.ContainsKey(typeChakra))
            {
                Debug.LogError($"Le type de chakra {typeChakra} est invalide ou non initialisé !");
                return 0;
            }

            return Chakra[typeChakra].Count;
        }
        /// <summary>
        /// Sum of an empty list is 0; a type outside 0..4 throws.
        /// </summary>
        public int ObtenirSommeIndicesChakra(int typeChakra)
        {
            return Chakra[typeChakra].Sum(ch => ch.Indice);
        }
        public int ObtenirSommeTotalChakra()
        {
            return Chakra.Values.SelectMany(liste => liste.Select(ch => ch.Indice)).Sum();
        }
        public int ObtenirIndiceMaxChakra(int typeChakra)
        {
            // 0 stands for "no chakra of this type".
            return Chakra[typeChakra].Count > 0 ?
                Chakra[typeChakra].Max(ch => ch.Indice) :
            0;
        }
        public void EnleverChakra(int typeChakra, Joueur cible)
        {
            if (cible.Chakra[typeChakra].Count == 0)
            {
                return;
            }
            // Sélectionner le chakra avec l'indice le plus bas
            ChakraFixe chakraExtracte = cible.Chakra[typeChakra].OrderBy(ch => ch.Indice).First();

            // Supprimer le chakra du joueur cible
            cible.Chakra[typeChakra].Remove(chakraExtracte);

            // Ajouter le chakra au joueur actuel
            Chakra[typeChakra].Add(chakraExtracte);
        }
        public void EchangerChakras(int typeBase, Joueur cible, int typeCible)
        {
            // Vérifie si les joueurs ont des chakras du type demandé
            if (Chakra[typeBase].Count == 0 || cible.Chakra[typeCible].Count == 0)
            {
                return;
            }
            // Sélectionner un chakra spécifique chez le joueur actuel
            ChakraFixe chakraDuJoueurActuel = Chakra[typeBase].OrderByDescending(c => c.Indice).First();

            // Sélectionner un chakra spécifique chez le joueur cible
            ChakraFixe chakraDuJoueurCible = cible.Chakra[typeCible].OrderBy(c => c.Indice).First();
            Chakra[typeBase].Remove(chakraDuJoueurActuel);
            // A cross-type swap: the current player gives their highest-Indice chakra of typeBase
            // and receives the target's lowest of typeCible, filed under typeCible; the target
            // receives under typeBase. With typeBase equal to typeCible this is a plain exchange
            // of one chakra.
            Chakra[typeCible].Add(chakraDuJoueurCible);

            cible.Chakra[typeCible].Remove(chakraDuJoueurCible);
            cible.Chakra[typeBase].Add(chakraDuJoueurActuel);
        }

        public bool InversionKun(Joueur joueurCible, int numjoueurBase, int numjoueurCible)
        {
            bool joueur1AChakra = Chakra.Values.Any(liste => liste.Count > 0);
            bool joueur2AChakra = joueurCible.Chakra.Values.Any(liste => liste.Count > 0);

            // Integer division: a player whose number equals G_Sensei / 5 counts as holding chakra
            // even with all five lists empty. Because of the else-if, only the base player gets
            // this when both numbers match.
            if (numjoueurBase == (GameManager.Instance.G_Sensei / 5))
            {
                joueur1AChakra = true;
            }
            else if (numjoueurCible == (GameManager.Instance.G_Sensei / 5))
            {
                joueur2AChakra = true;
            }
            if (!joueur1AChakra || !joueur2AChakra)
            {
                Debug.Log("Les deux joueurs doivent avoir au moins un chakra pour effectuer l'échange !");
                return false;
            }
            // New lists are built on both sides, so the two players never share a list afterwards;
            // a later change to one player's chakras cannot show up in the other's.
            for (int type = 0; type < 5; type++)
            {
                // Sauvegarde temporaire des chakras du joueur actuel
                var chakraJoueurActuel = new List<ChakraFixe>(Chakra[type]);

                // Échange les chakras avec le joueur cible
                Chakra[type] = new List<ChakraFixe>(joueurCible.Chakra[type]);
                joueurCible.Chakra[type] = new List<ChakraFixe>(chakraJoueurActuel);
            }
            Debug.Log("Échange de chakras effectué avec succès !");
            return true;
        }
    }

    public List<CarteInspector> cartesInspector;
    public List<Carte> deck;
    public List<Joueur> joueurs;

    private Dictionary<int, List<int>> chakraConfiguration; // Associe chaque taille de main à une liste d'indices

    /// <summary>
    /// Static, so one pool is shared by every Joueur; it is rebuilt on each InitialiserJoueurs,
    /// discarding any chakras still in it.
    /// </summary>
    public static Dictionary<int, List<ChakraFixe>> chakrasDisponibles;

    public static GestionCartes Instance { get; private set; }

    private void Awake()
    {
        // Only the first instance builds the configuration; later duplicates destroy their whole
        // GameObject.
        if (Instance == null)
        {
            Instance = this;
            InitialiserConfigurationChakras();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void InitialiserConfigurationChakras()
    {
        // Keys are player counts (see InitialiserJoueurs). Each of the five types gets one chakra
        // per listed Indice, so players + 1 per type: 3 players give 1, 2, 2, 3 per type, 20
        // chakras in all.
        chakraConfiguration = new Dictionary<int, List<int>>
        {
            { 2, new List<int> { 1, 2, 3 } },
            { 3, new List<int> { 1, 2, 2, 3 } },
            { 4, new List<int> { 1, 1, 2, 3, 3 } },
            { 5, new List<int> { 1, 1, 2, 2, 3, 3 } }
        };
    }

    // Créer et mélanger le deck de cartes
    public void InitialiseCartes()
    {
        deck = new List<Carte>();

        // Création des cartes en fonction du nombre souhaité
        joueurs = new List<Joueur>();
        foreach (var carteInspector in cartesInspector)
        {
            for (int i = 0; i < carteInspector.NombreExemplaires; i++)
            {
                Carte carte = new Carte(carteInspector.Nom, carteInspector.Valeur, carteInspector.Points, carteInspector.Prefab);
                deck.Add(carte);
                // The inspector copies are capped at 76, and one more card is always appended
                // after the loop, so a capped deck holds 77 cards. The outer check below stops the
                // remaining entries too.
                if (deck.Count == 76)
                {
                    break;
                }
            }
            if (deck.Count == 76)
            {
                break;
            }
        }
        // Needs at least two inspector entries: with G_Karma the extra card is the last entry,
        // otherwise the second to last.
        var derniereCarte = GameManager.Instance.G_Karma ? cartesInspector[cartesInspector.Count - 1] : cartesInspector[cartesInspector.Count - 2];
        deck.Add(new Carte(derniereCarte.Nom, derniereCarte.Valeur, derniereCarte.Points, derniereCarte.Prefab));

        Debug.Log($"Deck créé avec {deck.Count} cartes.");
        MelangerDeck();
        InitialiserJoueurs();
    }

    private void InitialiserJoueurs()
    {
        int nombreJoueurs = GameManager.Instance.G_NbPlayer;

        // When the count has no entry, joueurs stays the empty list set in InitialiseCartes and no
        // cards are dealt.
        if (!chakraConfiguration.ContainsKey(nombreJoueurs))
        {
            Debug.LogError("Configuration des chakras manquante pour ce nombre de joueurs !");
            return;
        }

        // Initialiser les chakras en fonction du nombre de joueurs
        InitialiserChakrasFixes(nombreJoueurs);

        joueurs = new List<Joueur>();
        for (int i = 0; i < nombreJoueurs; i++)
        {
            Joueur joueur = new Joueur();
            joueurs.Add(joueur);
        }

        DistribuerCartes();
    }
    private void InitialiserChakrasFixes(int nombreJoueurs)
    {
        if (!chakraConfiguration.ContainsKey(nombreJoueurs))
        {
            Debug.LogError($"Configuration des chakras non définie pour {nombreJoueurs} joueurs.");
            return;
        }

        // Initialiser le pool de chakras
        chakrasDisponibles = new Dictionary<int, List<ChakraFixe>>();

        // Pour chaque type de chakra (0, 1, 2, 3, 4)
        for (int typeChakra = 0; typeChakra < 5; typeChakra++)
        {
            // Créer les chakras selon la configuration pour ce nombre de joueurs
            chakrasDisponibles[typeChakra] = chakraConfiguration[nombreJoueurs]
                .Select(indice => new ChakraFixe(typeChakra, indice))
                .ToList();
        }

        Debug.Log("Pool de chakras disponibles initialisé : " + string.Join(", ", chakrasDisponibles.Select(kv => $"Type {kv.Key} -> [{string.Join(", ", kv.Value)}]")));
    }
    private void DistribuerCartes()
    {
        foreach (var joueur in joueurs)
        {
            // The five cards are copied first, then removed by reference; removing while reading
            // deck[i] would shift indices. Each player takes the current top five, so the deck
            // needs five cards per player.
            var mainJoueur = new List<Carte>();
            for (int i = 0; i < 5; i++)
            {
                mainJoueur.Add(deck[i]);
            }
            foreach (Carte carte in mainJoueur)
            {
                joueur.AjouterCarteALaMain(carte);
                deck.Remove(carte); // Retirer la carte du deck
            }
        }
    }

    // Mélanger les cartes avec l'algorithme de Fisher-Yates
    void MelangerDeck()
    {
        System.Random rng = new System.Random();
        int n = deck.Count;
        while (n > 1)
        {
            n--;
            // Next(n + 1) returns 0..n inclusive, so a card may stay in place; this keeps every
            // order equally likely.
            int k = rng.Next(n + 1);
            Carte temp = deck[k];
            deck[k] = deck[n];
            deck[n] = temp;
        }
    }

    public void JouerEtAjouterCarteAuDeck(int joueurIndex, int carteIndex)
    {
        if (joueurIndex < joueurs.Count)
        {
            Carte carteJouee = joueurs[joueurIndex].JouerCarte(carteIndex);
            if (carteJouee != null)
            {
                // Played cards go to the end of the deck, while draws take index 0, so they come
                // back only after the rest is drawn.
                deck.Add(carteJouee);  // Ajouter la carte au deck
            }
        }
    }

    // ***************************
    // MODIFS POUR LES CLIENTS ***
    // ***************************

    public void RemplacerDerniereCarteParNom(string nomCarte)
    {
        // Trouver la carte correspondante dans l'inspecteur
        var carteInspector = cartesInspector.Find(ci => ci.Nom == nomCarte);
        if (carteInspector != null)
        {
            // Créer une nouvelle instance de `Carte` basée sur les informations de `CarteInspector`
            Carte carte = new Carte(carteInspector.Nom, carteInspector.Valeur, carteInspector.Points, carteInspector.Prefab);

            // Remplacer la dernière carte du deck
            deck[deck.Count - 1] = carte;
            Debug.Log($"La carte '{nomCarte}' a remplacé la dernière carte du deck.");
        }
        else
        {
            Debug.LogWarning($"Carte '{nomCarte}' introuvable dans cartesInspector !");
        }
    }
    public Carte AjouterCarteParNom(string nomCarte)
    {
        // Trouver la carte correspondante dans l'inspecteur
        var carteInspector = cartesInspector.Find(ci => ci.Nom == nomCarte);
        if (carteInspector != null)
        {
            // Créer une nouvelle instance de `Carte` basée sur les informations de `CarteInspector`
            return new Carte(carteInspector.Nom, carteInspector.Valeur, carteInspector.Points, carteInspector.Prefab);
        }
        else
        {
            Debug.LogWarning($"Carte '{nomCarte}' introuvable dans cartesInspector !");
            return null;
        }
    }

    public void CreerMainJoueur(int joueurIndex, List<string> nomsCartes)
    {
        // Vérifie que l'indice du joueur est valide
        if (joueurIndex < 0 || joueurIndex >= joueurs.Count)
        {
            Debug.LogError("Indice de joueur invalide !");
            return;
        }

        // Récupère le joueur correspondant à l'indice
        Joueur joueur = joueurs[joueurIndex];

        // Vide la main actuelle du joueur
        joueur.Main.Clear();

        // Parcourt la liste des noms de cartes pour les ajouter à la main du joueur
        foreach (string nomCarte in nomsCartes)
        {
            // Trouve la carte correspondante dans l'inspecteur
            var carteInspector = cartesInspector.Find(c => c.Nom == nomCarte);
            if (carteInspector != null)
            {
                // Crée une nouvelle instance de Carte et l'ajoute à la main du joueur
                Carte carte = new Carte(carteInspector.Nom, carteInspector.Valeur, carteInspector.Points, carteInspector.Prefab);
                // Names past the fifth found card are dropped by AjouterCarteALaMain.
                joueur.AjouterCarteALaMain(carte);
            }
            else
            {
                Debug.LogWarning($"Carte '{nomCarte}' introuvable dans cartesInspector !");
            }
        }

        Debug.Log($"Main du joueur {joueurIndex} créée avec {joueur.Main.Count} cartes.");
    }

    public GameObject AfficheLaBonneCarte(string nomCarte)
    {
        // Trouver la carte correspondante dans l'inspecteur
        var carteInspector = cartesInspector.Find(c => c.Nom == nomCarte);
        if (carteInspector != null)
        {
            // Créer une nouvelle instance de `Carte` basée sur les informations de `CarteInspector`
            Carte carte = new Carte(carteInspector.Nom, carteInspector.Valeur, carteInspector.Points, carteInspector.Prefab);
            // Each call makes a new scene object from the prefab; the caller owns it and must
            // destroy it.
            return Instantiate(carte.Prefab);
        }
        else
        {
            Debug.LogWarning($"Carte '{nomCarte}' introuvable dans cartesInspector !");
            return null;
        }
    }


    public void CompleterMainJoueur(int joueurIndex)
    {
        // Vérifie que l'indice du joueur est valide
        if (joueurIndex < 0 || joueurIndex >= joueurs.Count)
        {
            Debug.LogError("Indice de joueur invalide !");
            return;
        }

        // Récupère le joueur correspondant à l'indice
        Joueur joueur = joueurs[joueurIndex];

        // Ajoute des cartes jusqu'à atteindre exactement 5 cartes dans la main
        while (joueur.Main.Count < 5)
        {
            // Tire une carte du deck
            Carte cartePiochee = deck[0];
            joueur.AjouterCarteALaMain(cartePiochee);
                    Debug.Log("CARTE AJOUTEE ! : " + cartePiochee.Nom);
            deck.RemoveAt(0); // Supprime la carte du deck
        }
    }

    public bool VerifierSiPlusieursCartesKarma(int joueurIndex, int key)
    {
        // Vérifie que l'indice du joueur est valide
        if (joueurIndex < 0 || joueurIndex >= joueurs.Count)
        {
            Debug.LogError("Indice de joueur invalide !");
            return false;
        }

        // Récupère le joueur correspondant à l'indice
        Joueur joueur = joueurs[joueurIndex];

        // Filtre les cartes Karma dans la main du joueur
        var cartesKarma = joueur.Main
            .Where(carte => carte.Nom.Contains("Karma"))
            .ToList();

        if (cartesKarma.Count == 0)
        {
            Debug.Log($"Joueur {joueurIndex} n'a aucune carte Karma !");
            return false;
        }

            // Vérifie s'il y a plus d'une carte Karma avec les mêmes Points
            var groupesCartesKarmaParPoints = cartesKarma
                .GroupBy(carte => carte.Points)
                .Where(group => group.Count() > 1)
                .ToDictionary(group => group.Key, group => group.Count());
        // True only when at least two Karma cards in the hand share Points equal to key.
        if (groupesCartesKarmaParPoints.TryGetValue(key, out int KarmaCount))
        {
            if (KarmaCount > 1)
            {
                return true;
            }
        }
        return false;
    }

    public bool VerifierCartesKarma(int joueurIndex)
    {
        // Vérifie que l'indice du joueur est valide
        if (joueurIndex < 0 || joueurIndex >= joueurs.Count)
        {
            Debug.LogError("Indice de joueur invalide !");
            return false; // Retourne false en cas d'erreur (pas de double Karma trouvé)
        }

        // Récupère le joueur correspondant à l'indice
        Joueur joueur = joueurs[joueurIndex];

        // Filtre les cartes Karma dans la main du joueur
        var cartesKarma = joueur.Main
            .Where(carte => carte.Nom.Contains("Karma"))
            .ToList();

        if (cartesKarma.Count == 0)
        {
            Debug.Log($"Joueur {joueurIndex} n'a aucune carte Karma !");
            return false;
        }

        // Nombre total de cartes Karma
        int totalKarmas = cartesKarma.Count;
        // Vérifie s'il y a plus d'une carte Karma avec les mêmes Points
        var groupesCartesKarmaParPoints = cartesKarma
            .GroupBy(carte => carte.Points)
            .Where(group => group.Count() > 1)
            .ToDictionary(group => group.Key, group => group.Count());

        // Affiche les informations dans la console
        Debug.Log($"Joueur {joueurIndex} - Nombre de cartes Karma : {totalKarmas}");

        // True when any Points value is shared by two or more Karma cards.
        if (groupesCartesKarmaParPoints.Any())
        {
            foreach (var kv in groupesCartesKarmaParPoints)
            {
                Debug.Log($"Valeur {kv.Key} - {kv.Value} cartes Karma avec ce nb de points");
            }
            return true; // Retourne true si un double Karma est trouvé
        }
        else
        {
            Debug.Log("Aucune carte Karma avec des points identiques.");
            return false; // Retourne false si aucun double Karma trouvé
        }
    }

    // ***************************
    // *** FIN DES CLIENTS*******
    // ***************************

    // Méthode pour afficher l'état actuel du deck et des mains
    public void AfficherEtatCartes()
    {
        int cartesDansDeck = deck.Count;
        List<int> cartesDansMains = new List<int>();
        foreach (var joueur in joueurs)
        {
            cartesDansMains.Add(joueur.Main.Count);
        }

        int totalCartes = cartesDansDeck + cartesDansMains.Sum();

        Debug.Log($"Nombre de cartes dans le deck : {cartesDansDeck}");
        for (int i = 0; i < cartesDansMains.Count; i++)
        {
            Debug.Log($"Joueur {i + 1} - Nombre de cartes dans la main : {cartesDansMains[i]}");
        }
        Debug.Log($"Total des cartes en jeu (deck + mains) : {totalCartes}");
    }

    public int VoldeCarte(int joueurSourceIndex, int joueurCibleIndex, int indexAleatoire)
    {
        if (joueurSourceIndex < 0 || joueurSourceIndex >= joueurs.Count || joueurCibleIndex < 0 || joueurCibleIndex >= joueurs.Count)
        {
            Debug.LogError("Indice de joueur invalide !");
            return -1;
        }

        Joueur joueurSource = joueurs[joueurSourceIndex];
        Joueur joueurCible = joueurs[joueurCibleIndex];

        if (joueurSource.Main.Count == 0)
        {
            Debug.LogWarning($"Le joueur {joueurSourceIndex} n'a pas de carte à transférer !");
            return -1;
        }

        // The hand limit is checked here because the card is added to Main directly, bypassing
        // AjouterCarteALaMain.
        if (joueurCible.Main.Count >= 5)
        {
            Debug.LogWarning($"La main du joueur {joueurCibleIndex} est pleine ! Impossible de transférer une carte.");
            return -1;
        }

        int cartePiocheIndex = -1;
        // -1 asks for a random card; any other value is used directly and must be a valid index in
        // the source hand.
        if (indexAleatoire == -1)
        {
            // Choisir une carte au hasard dans le joueur source
            cartePiocheIndex = UnityEngine.Random.Range(0, joueurSource.Main.Count);
        }
        else
        {
            cartePiocheIndex = indexAleatoire;
        }

        Carte carteVolee = joueurSource.Main[cartePiocheIndex];
        joueurSource.Main.RemoveAt(cartePiocheIndex);
        joueurCible.Main.Add(carteVolee);

        Debug.Log($"Carte '{carteVolee.Nom}' transférée aléatoirement de Joueur {joueurSourceIndex + 1} à Joueur {joueurCibleIndex + 1}.");
        // Returns the index taken from the source hand, or -1 when nothing moved.
        return cartePiocheIndex;
    }

}
