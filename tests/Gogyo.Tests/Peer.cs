using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Networking;

// Un second joueur : le jeu construit (Gogyo.dll) dans son propre processus, piloté par sa console,
// tourné vers le même serveur d'API. Il s'arrête de lui-même au bout de 3 minutes au plus.
public sealed class Peer : IDisposable
{
    readonly Process process;
    public readonly List<string> Output = new();

    public Peer()
    {
        var dir = Directory.CreateTempSubdirectory("gogyo-peer-").FullName;
        // timeout ends the peer after 180 s even if Dispose never runs. Gogyo.dll is taken from
        // the test output folder, next to this assembly.
        var start = new ProcessStartInfo("timeout", $"180 dotnet \"{Path.Combine(AppContext.BaseDirectory, "Gogyo.dll")}\"")
        { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = dir };
        // Passes the same host map as "key=value" pairs joined by commas, so both games reach the
        // same API server.
        start.Environment["GOGYO_HOSTS"] = string.Join(",", UnityWebRequest.Hosts.Select(h => h.Key + "=" + h.Value));
        // Each peer keeps its prefs in its own temp folder, so it shares no saved login or
        // settings with the local game.
        start.Environment["GOGYO_PREFS"] = Path.Combine(dir, "prefs.json");
        process = Process.Start(start);
        // This runs on a pool thread. Every reader takes the same lock on Output. A null Data
        // marks the end of the stream.
        process.OutputDataReceived += (_, e) => { if (e.Data != null) lock (Output) Output.Add(e.Data); };
        process.BeginOutputReadLine();
    }

    /// <summary>
    /// Index into Output where Logged and Count start reading. It stays 0 until Mark is called.
    /// </summary>
    int since;
    public void Do(string command) { process.StandardInput.WriteLine(command); process.StandardInput.Flush(); }
    /// <summary>Ce qui suit ne regarde que la sortie écrite à partir de maintenant.</summary>
    public void Mark() { lock (Output) since = Output.Count; }
    public bool Logged(string text) { lock (Output) return Output.Skip(since).Any(l => l.Contains(text)); }
    public int Count(string text) { lock (Output) return Output.Skip(since).Count(l => l.Contains(text)); }

    /// <summary>Attend (en temps réel) que le pair ait écrit ce texte, en faisant tourner le jeu local.</summary>
    public bool Until(string text, float seconds = 30) => Net.Until(() => Logged(text), seconds);

    public void Dispose()
    {
        // Kill(true) takes the whole tree, including the dotnet child of timeout. Errors are
        // ignored so that disposing a peer that has already exited cannot fail a test.
        try { Do("quit"); if (!process.WaitForExit(5000)) process.Kill(true); } catch (Exception) { }
    }
}

public static class Net
{
    /// <summary>Le jeu local tourne en temps réel tant que l'autre processus travaille.</summary>
    public static bool Until(Func<bool> condition, float seconds = 30)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < end)
        {
            if (condition()) return true;
            // Each pass advances the local game by 0.02 s and sleeps 20 ms, so simulated time
            // keeps pace with the peer's real time.
            Engine.Step(0.02f);
            Thread.Sleep(20);
        }
        // One last check after the deadline counts a condition that became true during the final
        // step.
        return condition();
    }

    public static int FreePort()
    {
        // Port 0 lets the OS pick a free port. The listener is stopped at once, so the port is
        // only reserved while it listens.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>Un compte à 400 XP (le jeu en réseau est ouvert à 400 XP), créé par l'API.</summary>
    public static void Account(string name)
    {
        using var http = new HttpClient();
        var api = UnityWebRequest.Hosts["game-api.example"] + "/api/";
        var signup = http.PostAsync(api + "signup.php", new FormUrlEncodedContent(new Dictionary<string, string>
            { ["pseudo"] = name, ["email"] = name + "@example.org", ["password"] = "pw" })).Result.Content.ReadAsStringAsync().Result;
        // Throws if the signup reply lacks user.id, which stops the test at account creation.
        var id = System.Text.Json.JsonDocument.Parse(signup).RootElement.GetProperty("user").GetProperty("id").GetInt32();
        // Wait makes sure the 400 XP is saved before the peer logs in.
        http.PostAsync(api + "save_xp.php", new FormUrlEncodedContent(new Dictionary<string, string> { ["id"] = id.ToString(), ["xp"] = "400" })).Wait();
    }

    /// <summary>Le pair se connecte à son compte et ouvre le salon du jeu en réseau.</summary>
    public static void ToLobby(Peer peer, string name)
    {
        // Commands are queued in the peer's console. The waits give its scenes time to load
        // between steps.
        peer.Do("wait 1");
        peer.Do($"type Canvas_Menu/Login/login/Con_Email {name}@example.org");
        peer.Do("type Canvas_Menu/Login/login/Con_Password pw");
        peer.Do("call Affiche_TextLogin.Appel_Connected");
        peer.Do("wait 2");
        peer.Do("click Canvas_Menu/button_Multi");
        peer.Do("wait 3");
        peer.Do("scene");
    }
}
