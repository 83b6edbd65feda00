/*
 * Plays the game's music and sounds, keeps its saved settings, and builds each player's secret
 * objective. On Start it loads volumes, reflection level, language and two flags from PlayerPrefs
 * into GameManager, and SaveVolume writes them back. LanceMusic shuffles the first six music clips
 * into a queue that PlayMusicQueue cycles with one-second fades until G_Victory is set, while clip
 * 6 loops as victory music. AssigneObjectifSecret resets chakraDispo, the per-element count of
 * points handed out, and builds objectives player by player, so earlier players draw from a fuller
 * pool. PutObjectifSecret keeps that count in step.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class GestionMusicsSounds : MonoBehaviour
{
    // Public
    public int[] chakraDispo = new int[5];

    /// <summary>
    /// Maps a player index to an objective, and each objective maps the five elements 0 to 4 to a
    /// level from 0 to 2.
    /// </summary>
    public Dictionary<int, Dictionary<int, int>> secretObjectives = new Dictionary<int, Dictionary<int, int>>();

    [Header("Musics")]
    [SerializeField] private AudioSource musicSource;
    [SerializeField] private AudioClip[] musicTracks;

    [Header("Sounds")]
    [SerializeField] private AudioSource soundSource;
    [SerializeField] private AudioClip[] soundTracks;

    /// <summary>
    /// Shuffled playlist. Each played clip is put back at the end, so the shuffled order repeats.
    /// </summary>
    private Queue<AudioClip> musicQueue;
    //Rand des objectifs
    private static System.Random random = new System.Random();

    // ---- Instance ----
    public static GestionMusicsSounds Instance { get; private set; }

    // ---- Constantes prefs ----
    private const string VolumeMusicPrefKey = "VolumeMusic";
    private const string VolumeSoundPrefKey = "VolumeSound";
    private const string ReflexionPrefKey = "Reflexion";
    private const string LanguagePrefKey = "Language";
    /// <summary>
    /// Karma and Circle are stored as 1 or 0 because PlayerPrefs has no bool type.
    /// </summary>
    private const string KarmaPrefKey = "Karma";
    private const string CirclePrefKey = "Circle";

    // ---- Unity lifecycle ----
    private void Awake()
    {
        // Keeps the first instance; any later copy destroys its own GameObject.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // Missing keys fall back to these defaults: music 0.25, effects 0.5, reflection 0.5 and
        // language 0.
        GameManager.Instance.G_Music     = PlayerPrefs.HasKey(VolumeMusicPrefKey) ? PlayerPrefs.GetFloat(VolumeMusicPrefKey) : 0.25f;
        GameManager.Instance.G_SFX       = PlayerPrefs.HasKey(VolumeSoundPrefKey) ? PlayerPrefs.GetFloat(VolumeSoundPrefKey) : 0.5f;
        GameManager.Instance.G_Reflexion = PlayerPrefs.HasKey(ReflexionPrefKey)   ? PlayerPrefs.GetFloat(ReflexionPrefKey)   : 0.5f;
        GameManager.Instance.G_language  = PlayerPrefs.HasKey(LanguagePrefKey)    ? PlayerPrefs.GetInt(LanguagePrefKey)      : 0;

        int karmaValue = PlayerPrefs.HasKey(KarmaPrefKey) ? PlayerPrefs.GetInt(KarmaPrefKey) : 0;
        GameManager.Instance.G_Karma = (karmaValue == 1);

        // Circle defaults to 1, so G_Circle starts true on a first run, while Karma starts false.
        int circleValue = PlayerPrefs.HasKey(CirclePrefKey) ? PlayerPrefs.GetInt(CirclePrefKey) : 1;
        GameManager.Instance.G_Circle = (circleValue == 1);

        UpdateVolumeMusic(GameManager.Instance.G_Music);
        UpdateVolumeSound(GameManager.Instance.G_SFX);
    }

    // ---- Méthodes Musics ----
    public void LanceMusic()
    {
        ShuffleMusic();
        StopCoroutine(PlayMusicVictory());
        StartCoroutine(PlayMusicQueue());
    }

    public void UpdateVolumeMusic(float newVolume)
    {
        musicSource.volume = newVolume;
    }

    // ---- Méthodes Sounds ----
    public void UpdateVolumeSound(float newVolume)
    {
        soundSource.volume = newVolume;
    }

    public void UpdateNiveauReflexion(float newReflexion)
    {
        GameManager.Instance.G_Reflexion = newReflexion;
    }

    /// <summary>
    /// Updates GameManager first, then writes every value. PlayerPrefs.Save writes them to disk at
    /// once rather than waiting for the application to quit.
    /// </summary>
    public void SaveVolume(float newVolumeMusic, float newVolumeSound, int newLanguage, bool newKarma, bool newCircle, float newReflexion)
    {
        // Met à jour la variable dans GameManager
        GameManager.Instance.G_Music     = newVolumeMusic;
        GameManager.Instance.G_SFX       = newVolumeSound;
        GameManager.Instance.G_language  = newLanguage;
        GameManager.Instance.G_Karma     = newKarma;
        GameManager.Instance.G_Circle    = newCircle;
        GameManager.Instance.G_Reflexion = newReflexion;

        // Sauvegarde dans PlayerPrefs
        PlayerPrefs.SetFloat(VolumeMusicPrefKey, newVolumeMusic);
        PlayerPrefs.SetFloat(VolumeSoundPrefKey, newVolumeSound);
        PlayerPrefs.SetFloat(ReflexionPrefKey,   newReflexion);
        PlayerPrefs.SetInt(LanguagePrefKey,      newLanguage);

        int newKarmaInt = newKarma ? 1 : 0;
        PlayerPrefs.SetInt(KarmaPrefKey, newKarmaInt);

        int newCircleInt = newCircle ? 1 : 0;
        PlayerPrefs.SetInt(CirclePrefKey, newCircleInt);

        // Toujours sauvegarder après modif
        PlayerPrefs.Save();
    }

    public void ShuffleMusic()
    {
        // Exclure la dernière musique pour ne pas l'utiliser dans la queue
        List<AudioClip> tracksToShuffle = new List<AudioClip>(musicTracks.Take(6));
        // Fisher-Yates shuffle: slot i swaps with a random slot from i to the end, because Range
        // on ints excludes its max. With three clips, i=0 picks 0, 1 or 2, i=1 picks 1 or 2, and
        // i=2 keeps itself.
        for (int i = 0; i < tracksToShuffle.Count; i++)
        {
            AudioClip temp = tracksToShuffle[i];
            int randomIndex = UnityEngine.Random.Range(i, tracksToShuffle.Count);
            tracksToShuffle[i] = tracksToShuffle[randomIndex];
            tracksToShuffle[randomIndex] = temp;
        }
        musicQueue = new Queue<AudioClip>(tracksToShuffle);
    }

    private System.Collections.IEnumerator PlayMusicQueue()
    {
        while (!GameManager.Instance.G_Victory)
        {
            if (musicQueue.Count > 0)
            {
                // Récupère la musique actuelle
                AudioClip currentTrack = musicQueue.Dequeue();

                // Fade out avant de changer
                StartCoroutine(FadeOutMusic(1f)); // Fade out en 1 seconde
                // The fade-out runs alongside this loop. Waiting its one second lets the volume
                // reach zero before the clip changes.
                yield return new WaitForSeconds(1f);

                // Applique la nouvelle musique
                musicSource.clip = currentTrack;

                // Fade in pour la nouvelle musique
                StartCoroutine(FadeInMusic(1f));
                // FadeInMusic raises the volume from 0 to G_Music over one second while the new
                // clip plays, and the wait below lasts the clip's full length.
                musicSource.Play();
                yield return new WaitForSeconds(musicSource.clip.length);

                // Remet la musique dans la queue pour qu'elle soit rejouée
                musicQueue.Enqueue(currentTrack);
            }
            else
            {
                yield return null; // Attendre si la queue est vide
            }
        }
    }

    private System.Collections.IEnumerator FadeOutMusic(float duration)
    {
        float startVolume = musicSource.volume;
        // The loop ends before t reaches duration, so the line after it sets the exact final
        // volume.
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            musicSource.volume = Mathf.Lerp(startVolume, 0, t / duration);
            yield return null;
        }
        musicSource.volume = 0;
    }

    private System.Collections.IEnumerator FadeInMusic(float duration)
    {
        // Fades toward the saved music setting, not the volume held before the fade-out.
        float targetVolume = GameManager.Instance.G_Music;
        musicSource.volume = 0;
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            musicSource.volume = Mathf.Lerp(0, targetVolume, t / duration);
            yield return null;
        }
        musicSource.volume = targetVolume;
    }


    public System.Collections.IEnumerator PlayMusicVictory()
    {
        musicSource.Stop(); // Arrête la musique actuelle
        while (true)
        {
            musicSource.clip = musicTracks[6];
            musicSource.Play();
            yield return new WaitForSeconds(musicSource.clip.length);
        }
    }


    // ---- Méthodes Sons ----
    public void PlaySound(int soundIndex)
    {
        // Only one sound plays at a time, so a new request cuts off the current one.
        if (soundSource.isPlaying)
        {
            soundSource.Stop();
        }

        if (soundIndex >= 0 && soundIndex < soundTracks.Length)
        {
            soundSource.clip = soundTracks[soundIndex];
            soundSource.Play();
        }
        else
        {
            Debug.LogWarning("Index de son invalide !");
        }
    }

    /// <summary>
    /// Génère un objectif secret pour un joueur.
    /// Retourne un Dictionnaire représentant les avancées pour chaque élément (sur une échelle de 0 à 2).
    /// </summary>
    public static Dictionary<int, int> GenerateSecretObjective(int playerElement)
    {
        // Hands out 5 points among the four other elements. An element is eligible only while its
        // chakraDispo count, summed over objectives made so far, is at most the player count.
        // Example: with 3 elements picked, each gets 1, leaving 2, and the second pass raises two
        // of them to 2; with 4 picked, only one reaches 2.
        int nbJoueurs = GameManager.Instance.G_NbPlayer;
        List<int> elementsDispo = new List<int> { 0,1,2,3,4 };
        elementsDispo.Remove(playerElement);

        Dictionary<int, int> objective = new Dictionary<int, int>();
        int remainingPoints = 5;
        // 3 ou 4 éléments différents à faire avancer d'abord
        int nbElements = random.Next(3, 5);
        // random.Next(3, 5) excludes 5 and gives 3 or 4. Capping the pick at the number of
        // eligible elements lets the loop below finish; with none eligible it is 0 and nothing is
        // drawn.
        nbElements = Math.Min(nbElements, elementsDispo.FindAll(e => Instance.chakraDispo[e] <= nbJoueurs).Count);
        List<int> selectedElements = new List<int>();
        while (selectedElements.Count < nbElements)
        {
            // Draws at random until enough distinct eligible elements are chosen. Repeated or
            // ineligible draws are simply retried.
            int elem = elementsDispo[random.Next(elementsDispo.Count)];
            if (!selectedElements.Contains(elem) && Instance.chakraDispo[elem] <= nbJoueurs)
            {
                selectedElements.Add(elem);
            }
        }

        foreach (int elem in selectedElements)
        {
            objective[elem] = 1;
            // Each point is counted in chakraDispo at once, so the later checks here and the later
            // players see it.
            Instance.chakraDispo[elem]++;
            remainingPoints--;
        }

        foreach (int elem in selectedElements)
        {
            if (objective[elem] == 1 && Instance.chakraDispo[elem]<= nbJoueurs)
            {
                objective[elem] = 2;
                Instance.chakraDispo[elem]++;
                remainingPoints--;
            }
            if (remainingPoints == 0) break;
        }

        // Adds any missing key with level 0, including the player's own element, so the result
        // holds exactly the five keys 0 to 4.
        for (int i = 0; i < 5; i++)
        {
            if (!objective.ContainsKey(i))
            {
                objective[i] = 0;
            }
        }

        // Leftover points go to untouched eligible elements in index order. If none qualify, the
        // objective totals fewer than 5 points.
        if (remainingPoints > 0)
        {
            for (int i = 0; i < 5; i++)
            {
                if (objective[i] == 0 && Instance.chakraDispo[i] <= nbJoueurs && i != playerElement)
                {
                    objective[i] = 1;
                    Instance.chakraDispo[i]++;
                    remainingPoints--;
                    if (remainingPoints == 0) break;
                }
            }
        }

        return objective;
    }

    public void AssigneObjectifSecret()
    {
        // Starts from zero counts so earlier objectives do not limit this deal. Players 0 to
        // G_NbPlayer-1 are handled in order, each using G_Player[i] as their own element.
        Instance.chakraDispo = new int[5];
        Array.Fill(Instance.chakraDispo, 0);

        for (int i = 0; i < GameManager.Instance.G_NbPlayer; i++)
        {
            secretObjectives[i] = GenerateSecretObjective(GameManager.Instance.G_Player[i]);
        }
    }


    /// <summary>
    /// Retourne l'objectif secret d'un joueur.
    /// </summary>
    public Dictionary<int, int> GetObjectifSecret(int playerIndex)
    {
        if (secretObjectives.ContainsKey(playerIndex))
        {
            return secretObjectives[playerIndex];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Met à jour l'objectif secret d'un joueur.
    /// </summary>
    public void PutObjectifSecret(int playerIndex, Dictionary<int, int> playerObjective)
    {
        // Validation des données
        if (playerObjective == null || playerObjective.Count != 5)
        {
            Debug.LogWarning("Objectif secret invalide. Il doit contenir exactement 5 éléments.");
            return;
        }

        // Mise à jour des chakras disponibles
        if (secretObjectives.ContainsKey(playerIndex))
        {
            // Removes the old objective's points before adding the new ones, so chakraDispo stays
            // equal to the sum of the stored objectives.
            foreach (var objective in secretObjectives[playerIndex])
            {
                if (objective.Value > 0)
                {
                    Instance.chakraDispo[objective.Key] -= objective.Value;
                }
            }
        }

        // Stores a copy, so later edits to the caller's dictionary neither change the stored
        // objective nor leave chakraDispo out of step.
        secretObjectives[playerIndex] = new Dictionary<int, int>(playerObjective);

        foreach (var objective in playerObjective)
        {
            if (objective.Value > 0)
            {
                Instance.chakraDispo[objective.Key] += objective.Value;
            }
        }

        Debug.Log($"Objectif secret du joueur {playerIndex} mis à jour avec succès.");
    }
}
