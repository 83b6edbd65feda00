/*
 * Starts the game in simulated time, with its own preferences file and engine output captured. The
 * constructor order matters: the env var is set, prefs are reloaded, the engine is reset, output
 * is redirected, then scene 0 is loaded and stepped once. After that, the helpers send driver
 * commands, advance simulated time and find objects by path. Dispose resets the engine and sends
 * its output back to the console.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Lance le jeu comme Program.Main, mais en temps simulé : la liste des scènes du programme, puis la scène 0.
public sealed class Game : IDisposable
{
    public readonly List<string> Log = new();
    /// <summary>
    /// A fresh GUID gives each instance empty preferences, unless a file from an earlier run is
    /// passed in.
    /// </summary>
    readonly string prefs = Path.Combine(Path.GetTempPath(), "gogyo-prefs-" + Guid.NewGuid() + ".json");

    public Game(string prefsFile = null)
    {
        if (prefsFile != null) prefs = prefsFile;
        // The variable has to be set before Reload so that PlayerPrefs reads the chosen file.
        Environment.SetEnvironmentVariable("GOGYO_PREFS", prefs);
        PlayerPrefs.Reload();
        Engine.Reset();
        Engine.Output = line => { lock (Log) Log.Add(line); };
        Program.RegisterScenes();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        // A single step lets scene 0 objects exist before the first Find.
        Engine.Step();
    }

    public string PrefsFile => prefs;

    /// <summary>Une commande du pilote console.</summary>
    public void Do(string command) => Driver.Execute(command);
    public void Wait(float seconds) => Engine.Run(seconds);
    /// <summary>
    /// The default limit is 30 simulated seconds. Returns false if the condition never becomes true
    /// within that time.
    /// </summary>
    public bool Until(Func<bool> condition, float seconds = 30) => Engine.RunUntil(condition, seconds);
    public GameObject Find(string path) => Driver.Resolve(path);
    public T Find<T>(string path) => Find(path).GetComponent<T>();
    public bool Logged(string text) { lock (Log) return Log.Any(l => l.Contains(text)); }

    public void Dispose()
    {
        // Resetting here keeps one test's scene from leaking into the next Game created.
        Engine.Reset();
        Engine.Output = Console.WriteLine;
    }
}
