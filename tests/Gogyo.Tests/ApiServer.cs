/*
 * Runs the GameApi.dll stub in its own dotnet process on a free loopback port and points the
 * game's two API host names at it. Each line the process prints is kept in Requests, which lets
 * tests check what the server saw. The constructor returns only after the process prints a line
 * containing "listening". Dispose empties the host table before it kills the process.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using UnityEngine.Networking;

// Le serveur d'API de remplacement (stubs/GameApi), lancé sur un port libre de la boucle locale,
// et la table des hôtes du jeu pointée dessus.
public sealed class ApiServer : IDisposable
{
    readonly Process process;
    public readonly List<string> Requests = new();

    public ApiServer()
    {
        // Binding port 0 makes the OS pick a free port. The listener is stopped right away so the
        // child process can bind that port itself.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        var ready = new ManualResetEventSlim();
        process = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "GameApi.dll")}\" {port}")
        { RedirectStandardOutput = true, UseShellExecute = false });
        // This handler runs on another thread, so every access to Requests takes a lock on it. A
        // null Data marks the end of the output stream.
        process.OutputDataReceived += (_, e) => { if (e.Data == null) return; lock (Requests) Requests.Add(e.Data); if (e.Data.Contains("listening")) ready.Set(); };
        process.BeginOutputReadLine();
        // If no "listening" line arrives within 20 seconds, construction fails and the test class
        // never starts.
        if (!ready.Wait(TimeSpan.FromSeconds(20))) throw new TimeoutException("GameApi did not start");
        var url = "http://127.0.0.1:" + port;
        // Both host names map to the same local URL, so menu content and game API requests both go
        // to this one stub.
        UnityWebRequest.Hosts = UnityWebRequest.ParseHosts($"game-api.example={url},menu-content.example={url}");
    }

    /// <summary>
    /// Matches a substring of any recorded output line, not a whole line.
    /// </summary>
    public bool Received(string text) { lock (Requests) return Requests.Any(r => r.Contains(text)); }

    public void Dispose()
    {
        UnityWebRequest.Hosts = new();
        process.Kill();
        process.WaitForExit();
    }
}
