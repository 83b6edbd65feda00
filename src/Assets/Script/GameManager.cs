/*
 * Keeps a single game manager alive across scene loads and stores the game settings and match
 * state in public fields. It also shows a loading bar while scenes load asynchronously, and
 * exchanges form POSTs with a web API for accounts, XP, per-account flags, a questionnaire and
 * logout. Each network method is a coroutine that reports through a callback rather than a return
 * value, so callers must start it with StartCoroutine and act inside the callback. At start, an
 * encrypted player id saved in PlayerPrefs leads to a secret-key request, then decryption and
 * auto-login; without one, the register button is clicked automatically. Login and auto-login copy
 * the account into the BDD_ fields and G_XP and start a heartbeat. Encrypt and Decrypt read a
 * static key that only GetSecretKeyFromServer sets, so that request must complete before they are
 * used.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{

    /// <summary>
    /// Set by the first Awake that runs and never cleared here, so Instance is null until some
    /// GameManager has woken up.
    /// </summary>
    private static GameManager instance = null;

    // Accesseur public pour permettre aux autres scripts d'accéder à l'instance de GameManager
    public static GameManager Instance
    {
        get { return instance; }
    }

    // Si la copie existe déjà
    void Awake()
    {
        // A second GameManager, such as one placed in a scene that is loaded again, destroys its
        // own GameObject and returns before touching instance. The first one's field values and
        // running coroutines are left in place.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this.gameObject);

        // DontDestroyOnLoad only works on root GameObjects, so the loading canvas is kept across
        // scenes only when it has no parent; otherwise only an error is logged.
        if (canvas_chargement.transform.parent == null)
        {
            DontDestroyOnLoad(canvas_chargement);
            Debug.Log("DontDestroyOnLoad applied to " + canvas_chargement.name);
        }
        else
        {
            Debug.LogError(canvas_chargement.name + " is not a root GameObject. DontDestroyOnLoad will not work.");
        }


    }

    /// <summary>
    /// The coroutine runs on this persistent object, so it keeps running while the old scene
    /// unloads.
    /// </summary>
    public void LoadLevel(int sceneIndex)
    {
        StartCoroutine(LoadAsync(sceneIndex));
    }

    IEnumerator LoadAsync(int sceneIndex)
    {

        float startTime = Time.time;
        chargement.SetActive(true);
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneIndex);
        // With activation disabled, Unity holds the load at progress 0.9 and isDone stays false
        // until activation is allowed, which keeps the loop below running.
        operation.allowSceneActivation = false;

        while (!operation.isDone)
        {


            // Rescales raw progress so that 0.9 shows as full. For example, raw 0.45 gives 0.5 and
            // "50%", and raw 0.9 gives 1 and "100%".
            float progress = Mathf.Clamp01(operation.progress / 0.9f);
            int percentage = Mathf.RoundToInt(progress * 100);

            slider_Chargement.value = progress;

            chargement_Txt.text = percentage + "%";

            // Activation needs both a fully loaded scene and at least one second since the call,
            // so the bar stays visible for a minimum time even on fast loads.
            if (operation.progress >= 0.9f && Time.time - startTime >= 1f)
            {
                operation.allowSceneActivation = true;
            }

            yield return null;
        }

        // Reached only after the new scene has activated, so the panel hides once the switch is
        // complete.
        chargement.SetActive(false);
    }


    // Gestion de l'XP pour l'unlock des héros et des différents packs de cartes
    public List<int> positionOnChakra = new List<int>();
    public int G_language;
    public int G_XP;
    // Variable pour savoir si on "joue" avec le karma ou non
    public bool G_Karma;
    // Variable pour savoir si le jeu classic a déjà été commencé ou non
    public bool G_PartieEnCours;
    // Variable pour savoir si on affiche les explication des cartes ou non
    public bool G_ExplainCard = true;
    // Variable pour savoir si on affiche les cartes en forme de cercle ou en forme de bandeau horizontal
    public bool G_Circle = true;
    // Variable pour la vitesse de la réflexion sur une carte
    public float G_Reflexion = 0.5f;

    // Variable pour le réglage du volume de musique
    public float G_Music = 0.25f;
    // Variable pour le réglage du volume des sons (SFX)
    public float G_SFX = 0.5f;

    public int G_Sensei = -5;
    public int G_PointsparTour = 5;
    public int G_Winner = -5;
    public bool G_Multi = true;

    public GameObject canvas_chargement;


    // Variable pour savoir si on joue en multi Classic, ou Multi Story
    public int G_ChoixPlayer;
    public int G_NbPlayer;
    public int G_ChoixPlayerTour;

    // Variable permettant de savoir si une action est affectuée pour pouvoir rejouer le jeu chinois ou non
    public int[] G_Player;

    public string G_CarteChoixPlayer;

    // Variable pour savoir combien d'argent doit être retirer/ajouter dans le cas où deux joueurs se rencontre
    public int G_DoubleKarma;
    // Variable en défi final, pour savoir quel joueur joue ou non
    public int G_JoueurActif;

    public bool G_Victory;

    public bool G_ActionEffectuee;

    public bool G_Secret;
    public bool G_Extrem;

    /// <summary>
    /// Account data copied from the server by Login and AutoLogin. BDD_souvenir is not part of any
    /// response parsed here, and Sauvegarde_Souvenir reads it to decide whether the id is stored.
    /// </summary>
    [Header("BDD")]
    public string BDD_pseudo;
    /// <summary>
    /// BDD_fb, BDD_insta and BDD_form are cleared locally only after ResetField succeeds for the
    /// field name of the same share.
    /// </summary>
    public bool BDD_fb;
    public bool BDD_insta;
    public bool BDD_form;
    public bool BDD_souvenir;
    public string BDD_steamID;
    public int BDD_id;



    /// <summary>
    /// Loading panel and its bar and percentage text, driven by LoadAsync; chargement is switched
    /// on at the start of each load.
    /// </summary>
    public GameObject chargement;
    public Slider slider_Chargement;
    public TextMeshProUGUI chargement_Txt;

    /// <summary>
    /// Text that ClignoterBadConnexion makes blink and then hides.
    /// </summary>
    public TextMeshProUGUI badConnexion_txt;

    void Start()
    {
        
        Cursor.SetCursor(cursorTexture, Vector2.zero, CursorMode.Auto);
        Application.runInBackground = true; // <--- Empêche le "Not Responding"

        // A stored encrypted id leads to op 2, which decrypts it and auto-logs in. The second
        // argument is not read on that path.
        if (PlayerPrefs.HasKey("idJoueur"))

        {

            StartCoroutine(GetSecretKeyFromServer(2, "test"));

        }
        else
        {

            Debug.Log("Aucune méthode d'auto-login disponible.");
            // Invoke finds the method by its name string, so renaming RegisterGo stops this
            // delayed click without any compile error.
            Invoke("RegisterGo", 0.7f);

        }
    }

    // ------------------------------------------ VARIABLE

    // BDD ONLINE

    public Texture2D cursorTexture;


    public Button registerGo;

    /// <summary>
    /// Filled only by GetSecretKeyFromServer and null until that request succeeds; Encrypt and
    /// Decrypt read it, so UTF-8 encoding of a null key throws before then.
    /// </summary>
    private static string key;
    /// <summary>
    /// The same IV is used by Encrypt and Decrypt, so data can only be decrypted while it keeps the
    /// value used to encrypt it.
    /// </summary>
    private static readonly string iv = "InitialVector123";

    // ------------------- INSCRIPTIONS / CONNEXIONS


    public bool EstConnecteInternet()
    {
        // Only reports whether the device has a network path, not whether the API answers.
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public IEnumerator ClignoterBadConnexion()
    {
        // Flips visibility every 0.1 s for about 3 s, roughly 30 flips. Afterwards the text is
        // forced hidden, whatever state the loop ended in.
        for (float tempsEcoule = 0f; tempsEcoule < 3f; tempsEcoule += 0.1f)
        {
            badConnexion_txt.enabled = !badConnexion_txt.enabled;
            yield return new WaitForSeconds(0.1f);
        }

        badConnexion_txt.enabled = false;


    }

    /// <summary>
    /// Loops until the coroutine is stopped or this object is destroyed. A failed beat is only
    /// logged, and the next one still follows 15 seconds later.
    /// </summary>
    public IEnumerator HeartbeatCoroutine(int id)
    {
        while (true)
        {
            WWWForm form = new WWWForm();
            form.AddField("id", id);

            using UnityWebRequest www = UnityWebRequest.Post("https://game-api.example/api/heartbeat.php", form);
            // The request created above with a using declaration is disposed at the end of each
            // loop pass, after the wait.
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log("Heartbeat failed: " + www.error);
            }

            yield return new WaitForSeconds(15); // Attends 15 secondes avant le prochain battement
        }
    }

    /// <summary>
    /// Same response shape as sign-up. On status "ok" it copies the account into the BDD_ fields
    /// and G_XP, as Login does, and starts the heartbeat. Failures are only logged, and no callback
    /// tells the caller.
    /// </summary>
    public IEnumerator AutoLogin(int id)
    {
        string url = "https://game-api.example/api/auto_login.php";

        WWWForm form = new WWWForm();
        form.AddField("id", id);

        using UnityWebRequest www = UnityWebRequest.Post(url, form);
        yield return www.SendWebRequest();

        if (www.result == UnityWebRequest.Result.Success)
        {
            // JsonUtility maps JSON keys to fields by name, so a body that is not this shape
            // cannot be read as a response.
            var res = JsonUtility.FromJson<SignupResponse>(www.downloadHandler.text);
            if (res.status == "ok")
            {
                Debug.Log("Connexion réussie : " + res.user.pseudo);
                BDD_pseudo = res.user.pseudo;
                BDD_fb = res.user.fb;
                BDD_insta = res.user.insta;
                BDD_form = res.user.form;
                BDD_id = res.user.id;
                G_XP = res.user.xp;
                BDD_steamID = res.user.steamID;

                StartCoroutine(HeartbeatCoroutine(res.user.id));
            }
            else
            {
                Debug.Log("Connexion automatique échouée : " + res.message);
            }
        }
        else
        {
            Debug.Log("Erreur de requête : " + www.error);
        }
    }

    /// <summary>
    /// Field names must match the server's JSON keys exactly. Keys that are absent leave the
    /// defaults, such as 0, false or null.
    /// </summary>
    [System.Serializable]
    public class UserData
    {
        public int id;
        public string email;
        public string pseudo;
        public int xp;
        public bool fb;
        public bool insta;
        public bool form;
        public string steamID;
    }

    [System.Serializable]
    public class SignupResponse
    {
        /// <summary>
        /// Used for sign-up, login and auto-login; user is read only when status is "ok", and
        /// share_url is not read anywhere in this class.
        /// </summary>
        public string status;
        public string message;
        public UserData user;
        public string share_url;
    }

    public IEnumerator Register(string pseudo, string password, string email, System.Action<int> callback)
    {
        // Unlike Login, a successful sign-up stores no account data and starts no heartbeat; the
        // caller only receives the code.
        int result = 0; // 0 = échec gênerique. 1 = Compte créé et connecté. 2 = email déjà utilisée.

        WWWForm form = new WWWForm();

        form.AddField("email", email);
        form.AddField("password", password);
        form.AddField("pseudo", pseudo);


        using UnityWebRequest www = UnityWebRequest.Post("https://game-api.example/api/signup.php", form);

        yield return www.SendWebRequest();

        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.Log("Erreur : " + www.error);
        }
        else
        {
            string response = www.downloadHandler.text;
            SignupResponse res = JsonUtility.FromJson<SignupResponse>(response);

            if (res.status == "ok")
            {
                result = 1;

            }
            else
            {
                Debug.Log("Erreur serveur : " + res.message);

                // Code 2 depends on this exact server message text; any other wording, like a
                // network error, leaves 0.
                if (res.message == "Email déjà utilisé")
                {

                    result = 2;
                }
            }
        }

        callback?.Invoke(result);
    }

    public IEnumerator Login(string email, string password, System.Action<int> callback)
    {
        // The callback always runs once at the end, with 0 for transport errors as well as
        // unrecognised server messages.
        int result = 0; // 0 = échec gênerique. 1 = Connecté. 2 = identifiants invalides. 3 = utilisateur déjà connecté.

        WWWForm form = new WWWForm();

        form.AddField("email", email);
        form.AddField("password", password);


        using UnityWebRequest www = UnityWebRequest.Post("https://game-api.example/api/login.php", form);

        yield return www.SendWebRequest();

        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.Log("Erreur : " + www.error);
        }
        else
        {

            string response = www.downloadHandler.text;
            SignupResponse res = JsonUtility.FromJson<SignupResponse>(response);

            if (res.status == "ok")
            {
                result = 1;

                // Après connexion réussie
                BDD_id = res.user.id;
                BDD_pseudo = res.user.pseudo;
                BDD_fb = res.user.fb;
                BDD_insta = res.user.insta;
                BDD_form = res.user.form;
                G_XP = res.user.xp;

                BDD_steamID = res.user.steamID;
                // Chaque personne a son id / quand jeu lancé, on envoie un appel vers le serveur tous les 15 secondes "Je suis toujours là"

                StartCoroutine(HeartbeatCoroutine(res.user.id));
            }
            else
            {
                Debug.Log("Connexion échouée : " + res.message);

                // Both checks run in turn, but the messages differ, so at most one changes the
                // code from 0.
                if (res.message == "Identifiants invalides")
                {

                    result = 2;
                }

                if (res.message == "Utilisateur déjà connecté")
                {

                    result = 3;
                }
            }
        }

        callback?.Invoke(result);
    }

    public IEnumerator ResetPassword(string email, System.Action<int> callback)
    {
        int result = 0; // 0 = échec gênerique. 1 = Email de réinitialisation envoyé.

        WWWForm form = new WWWForm();
        form.AddField("email", email);

        using UnityWebRequest request = UnityWebRequest.Post("https://game-api.example/api/forgot_password.php", form);
        yield return request.SendWebRequest();

        // Because && short-circuits, the body is parsed only after a successful transport. An "ok"
        // transport whose status is not "ok" also yields 0, and the log then shows an empty
        // request.error.
        if (request.result == UnityWebRequest.Result.Success && JsonUtility.FromJson<ResetFieldResponse>(request.downloadHandler.text).status == "ok")
        {
            Debug.Log("Email de réinitialisation envoyé !");
            result = 1;
        }
        else
        {
            Debug.Log("Erreur : " + request.error);
        }

        callback?.Invoke(result);
    }


    // ------------------- RESEAUX SOCIAUX -------------------

    [System.Serializable]
    public class XpResponse
    {
        public string status;
        public int xp;
    }

    [System.Serializable]
    public class SaveXpResponse
    {
        public string status;
        public string message;
    }

    [System.Serializable]
    public class ResetFieldResponse
    {
        public string status;
    }

    [System.Serializable]
    public class FieldResponse
    {
        /// <summary>
        /// GetField reads value as a flag, treating 1 as true.
        /// </summary>
        public string status;
        public string field;
        public int value;
        public string message;
    }

    // Envoyer une requête de partage et incrémenter l'XP joueur + champ
    public IEnumerator RequestShare_fb()
    {
        // Opens the page first, then chains three requests: read the server XP, clear the "fb"
        // field, and save that XP plus 10.
        Application.OpenURL("https://www.facebook.com/ExampleStudio/posts/example-post");

        // Waits only for GetCurrentXp. ResetField and SetCurrentXp start as separate coroutines
        // from the callbacks, so this coroutine can end before the reward is saved. If the XP read
        // fails, the callback never runs and nothing further happens.
        yield return StartCoroutine(GetCurrentXp(BDD_id, currentXp =>
        {
            Debug.Log("XP actuel : " + currentXp);

            StartCoroutine(ResetField(BDD_id, "fb", (bool result) =>
            {
                if (result)
                {
                    Debug.Log("Champ fb réinitialisé !");
                    // The local flag drops only after the server confirms the reset. The next
                    // call's argument assigns G_XP before the save is sent, so with a server value
                    // of 40, G_XP becomes 50 even if the save then fails.
                    BDD_fb = false;
                    // Puis mettre à jour l'XP :
                    StartCoroutine(SetCurrentXp(BDD_id, G_XP =currentXp + 10, (success, message) =>
                    {
                        if (success)
                            Debug.Log("XP mis à jour avec succès !");
                        else if (!string.IsNullOrEmpty(message))
                            Debug.Log("Erreur : " + message);
                        else
                            Debug.Log("Échec de la mise à jour de l'XP.");
                    }));
                }
                else
                    Debug.Log("Erreur : Champ fb non réinitialisé !");
            }));
        }));
    }

    public IEnumerator RequestShare_form()
    {
        // Same chain as the fb share, without opening a page: the "form" field is cleared and the
        // server XP plus 10 is saved.
        yield return StartCoroutine(GetCurrentXp(BDD_id, currentXp =>
        {
            Debug.Log("XP actuel : " + currentXp);

            StartCoroutine(ResetField(BDD_id, "form", (bool result) =>
            {
                if (result)
                {
                    Debug.Log("Champ form réinitialisé !");
                    BDD_form = false;
                    // Puis mettre à jour l'XP :
                    StartCoroutine(SetCurrentXp(BDD_id, G_XP =currentXp + 10, (success, message) =>
                    {
                        if (success)
                            Debug.Log("XP mis à jour avec succès !");
                        else if (!string.IsNullOrEmpty(message))
                            Debug.Log("Erreur : " + message);
                        else
                            Debug.Log("Échec de la mise à jour de l'XP.");
                    }));
                }
                else
                    Debug.Log("Erreur : Champ form non réinitialisé !");
            }));
        }));
    }

    public IEnumerator RequestShare_insta()
    {
        // Same chain as the fb share for the "insta" field, after opening its page.
        Application.OpenURL("https://www.instagram.com/examplestudio/");
        yield return StartCoroutine(GetCurrentXp(BDD_id, currentXp =>
        {
            Debug.Log("XP actuel : " + currentXp);

            StartCoroutine(ResetField(BDD_id, "insta", (bool result) =>
            {
                if (result)
                {
                    Debug.Log("Champ insta réinitialisé !");
                    BDD_insta = false;
                    // Puis mettre à jour l'XP :
                    StartCoroutine(SetCurrentXp(BDD_id, G_XP =  currentXp + 10, (success, message) =>
                    {
                        if (success)
                            Debug.Log("XP mis à jour avec succès !");
                        else if (!string.IsNullOrEmpty(message))
                            Debug.Log("Erreur : " + message);
                        else
                            Debug.Log("Échec de la mise à jour de l'XP.");
                    }));
                }
                else
                    Debug.Log("Erreur : Champ insta non réinitialisé !");
            }));
        }));
    }

    // Récupérer l'XP actuel de l'utilisateur
    public IEnumerator GetCurrentXp(int userId, System.Action<int> onXpReceived)
    {
        // The XP is read from the server rather than from G_XP, so rewards build on the stored
        // value.
        WWWForm form = new WWWForm();
        form.AddField("id", userId);

        using (UnityWebRequest www = UnityWebRequest.Post("https://game-api.example/api/get_xp.php", form))
        {
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                string json = www.downloadHandler.text;
                XpResponse response = JsonUtility.FromJson<XpResponse>(json);

                // On any failure the callback is skipped rather than called with a default, so
                // code placed inside it never runs.
                if (response.status == "ok")
                {
                    onXpReceived?.Invoke(response.xp);
                }
                else
                {
                    Debug.Log("Erreur lecture XP : " + json);   // XP non lue : rien à enregistrer
                }
            }
            else
            {
                Debug.Log("Erreur requête XP : " + www.error);
            }
        }
    }

    // Mettre à jour l'XP
    public IEnumerator SetCurrentXp(int userId, int newXp, System.Action<bool, string> onComplete)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", userId);
        form.AddField("xp", newXp);

        using (UnityWebRequest www = UnityWebRequest.Post("https://game-api.example/api/save_xp.php", form))
        {
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                string json = www.downloadHandler.text;
                Debug.Log("Réponse JSON : " + json);

                SaveXpResponse response = JsonUtility.FromJson<SaveXpResponse>(json);

                bool success = response.status == "ok";
                // The ?? turns a null message into "", letting callers test IsNullOrEmpty to
                // choose between a server message and a generic failure log.
                string message = response.message ?? "";

                onComplete?.Invoke(success, message);
            }
            else
            {
                Debug.Log("Erreur requête save_xp : " + www.error);
                // On transport failure the request's error text is passed in place of a server
                // message.
                onComplete?.Invoke(false, www.error);
            }
        }
    }

    /// <summary>
    /// The callback is optional and receives true only when transport succeeds and the parsed
    /// status is "ok".
    /// </summary>
    public IEnumerator ResetField(int id, string fieldName, System.Action<bool> onComplete = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        form.AddField("field", fieldName);

        using (UnityWebRequest request = UnityWebRequest.Post("https://game-api.example/api/reset_field.php", form))
        {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                var response = JsonUtility.FromJson<ResetFieldResponse>(request.downloadHandler.text);
                bool success = response.status == "ok";
                onComplete?.Invoke(success);
            }
            else
            {
                onComplete?.Invoke(false);
            }
        }
    }

    public IEnumerator GetField(int id, string fieldName, System.Action<bool> onComplete)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        form.AddField("field", fieldName);

        using (UnityWebRequest www = UnityWebRequest.Post("https://game-api.example/api/get_field.php", form))
        {
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log("Erreur de requête : " + www.error);
                onComplete?.Invoke(false);
                // yield break stops here so the body is not parsed after a failed request; the
                // callback has already received false.
                yield break;
            }

            string json = www.downloadHandler.text;

            Debug.Log("Réponse du serveur : " + json);

            FieldResponse response = JsonUtility.FromJson<FieldResponse>(json);

            if (response.status == "ok")
            {

                // Only a value of exactly 1 counts as true, so 0 or 2 give false. Errors also give
                // false, so a false result cannot tell an unset field from a failed request.
                bool result = (response.value == 1);
                onComplete?.Invoke(result);
            }
            else
            {
                Debug.Log("Erreur côté serveur : " + response.message);
                onComplete?.Invoke(false);
            }
        }
    }

    public IEnumerator EnvoyerFormulaire(int id, string q1, string q2, string q3, string q4, string q5, System.Action<string> onComplete)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        form.AddField("question1", q1);
        form.AddField("question2", q2);
        form.AddField("question3", q3);
        form.AddField("question4", q4);
        form.AddField("question5", q5);

        Debug.Log($"Enregistrement Formulaire : {id} :: {q1} :: {q2} :: {q3} :: {q4} :: {q5}");

        using (UnityWebRequest www = UnityWebRequest.Post("https://game-api.example/api/ajouter_formulaire.php", form))
        {
            yield return www.SendWebRequest();

            // The body is read before the result check, so the raw text is logged even when the
            // request failed.
            string response = www.downloadHandler.text;

            Debug.Log("Réponse brute du serveur : " + response);
            Debug.Log("Code HTTP : " + www.responseCode);
            Debug.Log("Résultat UnityWebRequest : " + www.result);

            if (www.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Formulaire envoyé avec succès !");
                // Success passes the raw server body unparsed, while failure passes a prefixed
                // error string. Both arrive as one string, so callers tell them apart only by
                // content.
                onComplete?.Invoke(response);
            }
            else
            {
                Debug.Log("Erreur lors de l'envoi : " + www.error);
                onComplete?.Invoke("Erreur UnityWebRequest : " + www.error);
            }
        }
    }

    /// <summary>
    /// Only logs the outcome. It does not stop the heartbeat or clear the BDD_ fields.
    /// </summary>
    public IEnumerator SendLogoutRequest(int id)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", id);

        using (UnityWebRequest www = UnityWebRequest.Post("https://game-api.example/api/logout.php", form))
        {
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log("Erreur lors de la requête de déconnexion : " + www.error);
            }
            else
            {
                string response = www.downloadHandler.text;
                Debug.Log("Réponse du serveur : " + response);

                // Vérification de la réponse du serveur
                ResetFieldResponse json = JsonUtility.FromJson<ResetFieldResponse>(response);
                if (json.status == "ok")
                {
                    Debug.Log("Déconnexion réussie !");

                }
                else
                {
                    Debug.Log("Échec de la déconnexion.");
                }
            }
        }
    }

    /// <summary>
    /// Adds newXp as a delta to the server's current value. For example, server 120 and newXp 30
    /// save 150 and set G_XP to 150 at once, while a negative newXp lowers the total.
    /// </summary>
    public IEnumerator RequestXpChange(int newXp)
    {
        yield return StartCoroutine(GetCurrentXp(BDD_id, currentXp =>
        {

            // Puis mettre à jour l'XP :
            StartCoroutine(SetCurrentXp(BDD_id, G_XP = currentXp + newXp, (success, message) =>
            {
                if (success)
                    Debug.Log("XP mis à jour avec succès !");
                else if (!string.IsNullOrEmpty(message))
                    Debug.Log("Erreur : " + message);
                else
                    Debug.Log("Échec de la mise à jour de l'XP.");
            }));

        }));
    }

    /// <summary>
    /// Uses Aes.Create defaults (CBC mode, PKCS7 padding) with the UTF-8 bytes of key and iv, and
    /// returns the ciphertext as Base64. Decrypt must use the same key and IV to reverse it.
    /// </summary>
    public string Encrypt(string plainText)
    {
        using (Aes aesAlg = Aes.Create())
        {
            aesAlg.Key = Encoding.UTF8.GetBytes(key);
            aesAlg.IV = Encoding.UTF8.GetBytes(iv);


            if (Encoding.UTF8.GetBytes(key).Length != 16 || Encoding.UTF8.GetBytes(iv).Length != 16)
            {
                Debug.Log("La clé ou l'IV n'ont pas la bonne longueur !");
            }

            using ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
            byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
            // TransformFinalBlock pads and encrypts the whole input in one call, so an empty
            // string still yields one padded block.
            byte[] encryptedBytes = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);

            return System.Convert.ToBase64String(encryptedBytes);
        }
    }

    // Méthode pour déchiffrer un texte en AES
    public string Decrypt(string encryptedText)
    {
        using (Aes aesAlg = Aes.Create())
        {
            aesAlg.Key = Encoding.UTF8.GetBytes(key);
            aesAlg.IV = Encoding.UTF8.GetBytes(iv);

            if (Encoding.UTF8.GetBytes(key).Length != 16 || Encoding.UTF8.GetBytes(iv).Length != 16)
            {
                Debug.Log("La clé ou l'IV n'ont pas la bonne longueur !");
            }

            using ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
            // The input must be valid Base64 made with the same key and IV. Otherwise
            // FromBase64String or the padding check throws, and GetSecretKeyFromServer catches
            // that.
            byte[] cipherBytes = System.Convert.FromBase64String(encryptedText);
            byte[] decryptedBytes = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);

            // Returns the original UTF-8 text, which for the remembered id is the decimal account
            // number.
            return Encoding.UTF8.GetString(decryptedBytes);
        }
    }

    // Fonction pour récupérer la clé secrète depuis le serveur
    public IEnumerator GetSecretKeyFromServer(int op, string libel)
    {

        // Création d'un formulaire pour la requête POST
        WWWForm form = new WWWForm();

        // Ajout du champ "authToken" dans le formulaire
        form.AddField("authToken", "YOUR_AUTH_TOKEN");

        // Envoi de la requête POST à l'URL où le serveur PHP retourne la clé secrète
        using (UnityWebRequest www = UnityWebRequest.Post("https://game-api.example/api/getSecretKey.php", form))
        {
            // Attente de la réponse de la requête
            yield return www.SendWebRequest();

            // Vérification du résultat de la requête
            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log("Erreur serveur : " + www.error);
                // On failure the static key keeps its previous value and neither op runs.
                yield break;
            }
            else
            {
                string jsonResponse = www.downloadHandler.text;

                // Récupère la réponse du serveur et la parse pour obtenir la clé secrète
                SecretKeyResponse response = JsonUtility.FromJson<SecretKeyResponse>(jsonResponse);
                // Stored in the static field before the op branch, so later Encrypt and Decrypt
                // calls reuse it.
                key = response.secretKey; // Stocke la clé secrète

                // Op 1 encrypts libel and saves it as the remembered id, while op 2 ignores libel
                // and decrypts the stored id. Any other op only refreshes the key.
                if (op == 1)
                {

                    // Gestion de l'encryption de l'ID utilisateur pour stocker la donnée pour une connexion ultérieure
                    string iddEncrypted = Encrypt(libel);
                    PlayerPrefs.SetString("idJoueur", iddEncrypted);
                    PlayerPrefs.Save();

                }
                else if (op == 2)
                {
                    // recupérer et déchiffrer
                    string iddEncrypted = PlayerPrefs.GetString("idJoueur");

                    // Covers bad Base64, a different key and non-numeric text. Any of these leaves
                    // the player logged out, with only a log line.
                    try
                    {
                        string decrypted = Decrypt(iddEncrypted);

                        // The decrypted text must be a plain integer, such as the string that op 1
                        // stored from BDD_id.ToString().
                        int iddUser = int.Parse(decrypted);

                        // On utilise autologin
                        StartCoroutine(AutoLogin(iddUser));


                    }
                    catch (System.Exception ex)
                    {
                        Debug.Log("Erreur lors du déchiffrement ou de la conversion de l'ID : " + ex.Message);
                    }
                }
            }

        }
    }

    // Classe pour la réponse de la requête getSecretKey.php
    [System.Serializable]
    public class SecretKeyResponse
    {
        public string secretKey; // La clé secrète renvoyée par le serveur
    }
    public void RegisterGo()
    {

        // Fires every onClick listener of the button as if it were clicked; it is called by name
        // through Invoke in Start.
        registerGo.onClick.Invoke();
    }

    /// <summary>
    /// Call after login, once BDD_id holds the account id. With BDD_souvenir true, it fetches the
    /// key and saves the encrypted id under the PlayerPrefs key that Start checks on the next
    /// launch.
    /// </summary>
    public void Sauvegarde_Souvenir()
    {
        if (BDD_souvenir)
        {
            StartCoroutine(GetSecretKeyFromServer(1, BDD_id.ToString()));

        }
        else
        {
            Debug.Log("Souvenir détecté — aucune sauvegarde PlayerPrefs nécessaire.");
        }
    }
}
