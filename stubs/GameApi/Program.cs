// Stands in for the game's web API server (hosts game-api.example and menu-content.example) for local runs and tests.
// Usage: GameApi [port]   (default 8080; listens on 127.0.0.1 only, accounts kept in memory)
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Web;

int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
var api = new Api();
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"GameApi listening on http://127.0.0.1:{port}");
Console.Out.Flush();
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => Http.Serve(client, api));
}

// A minimal HTTP/1.1 server: one request per connection, body by Content-Length, answer with Connection: close.
static class Http
{
    static readonly byte[] BlankPng = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP4//8/AwAI/AL+eMSysAAAAABJRU5ErkJggg==");

    public static async Task Serve(TcpClient client, Api api)
    {
        using var _ = client;
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        try
        {
            var stream = client.GetStream();
            var buf = new byte[65536];
            int n = 0, headEnd;
            while ((headEnd = buf.AsSpan(0, n).IndexOf("\r\n\r\n"u8)) < 0)
            {
                if (n == buf.Length) throw new InvalidDataException("request head too large");
                int r = await stream.ReadAsync(buf.AsMemory(n), timeout.Token);
                if (r == 0) return;
                n += r;
            }
            var lines = Encoding.Latin1.GetString(buf, 0, headEnd).Split("\r\n");
            var start = lines[0].Split(' ');
            if (start.Length != 3) throw new InvalidDataException("bad request line");
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in lines.Skip(1))
            {
                int colon = line.IndexOf(':');
                if (colon > 0) headers[line[..colon].Trim()] = line[(colon + 1)..].Trim();
            }
            int length = headers.TryGetValue("Content-Length", out var cl) ? int.Parse(cl) : 0;
            if (length < 0 || length > 1 << 20) throw new InvalidDataException("bad Content-Length");
            var body = new byte[length];
            int have = Math.Min(length, n - headEnd - 4);
            Array.Copy(buf, headEnd + 4, body, 0, have);
            if (have < length && headers.TryGetValue("Expect", out var expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                await stream.WriteAsync("HTTP/1.1 100 Continue\r\n\r\n"u8.ToArray(), timeout.Token);
            while (have < length)
            {
                int r = await stream.ReadAsync(body.AsMemory(have), timeout.Token);
                if (r == 0) throw new EndOfStreamException("body cut short");
                have += r;
            }

            string method = start[0], path = start[1].Split('?')[0];
            int status; string type, outcome; byte[] content;
            if (path == "/special/special.png" && method == "GET")
                (status, type, content, outcome) = (200, "image/png", BlankPng, $"png {BlankPng.Length} bytes");
            else if (path.StartsWith("/api/") && api.Knows(path[5..]))
            {
                if (method != "POST")
                    (status, type, content, outcome) = (405, "text/plain", "POST only"u8.ToArray(), "405 method not allowed");
                else
                {
                    var form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body), Encoding.UTF8);
                    (content, outcome) = api.Handle(path[5..], form);
                    (status, type) = (200, "application/json; charset=utf-8");
                }
            }
            else
                (status, type, content, outcome) = (404, "text/plain", "Not found"u8.ToArray(), "404 not found");

            var head = $"HTTP/1.1 {status} {Reason(status)}\r\nContent-Type: {type}\r\nContent-Length: {content.Length}\r\nConnection: close\r\n\r\n";
            await stream.WriteAsync(Encoding.ASCII.GetBytes(head), timeout.Token);
            if (method != "HEAD") await stream.WriteAsync(content, timeout.Token);
            Log($"{method} {path} -> {outcome}");
        }
        catch (Exception e)
        {
            Log($"connection dropped: {e.GetType().Name}: {e.Message}");
        }
    }

    static string Reason(int status) => status switch { 200 => "OK", 404 => "Not Found", 405 => "Method Not Allowed", _ => "Error" };

    static readonly object LogLock = new();
    public static void Log(string line)
    {
        lock (LogLock) { Console.WriteLine(line); Console.Out.Flush(); }
    }
}

class Account
{
    public int Id, Xp;
    public string Email, Pseudo, SteamId = "";
    public byte[] Salt, PasswordHash;
    public bool Fb = true, Insta = true, Form = true;   // true while the bonus can still be claimed
    public bool Session;                                // from login until logout
    public long LastSeen;                               // Environment.TickCount64 at login or last heartbeat
    public List<string[]> Forms = new();                // questionnaire answers
}

class ApiError(string message) : Exception(message);

class Api
{
    const long ConnectedForMs = 30_000;   // a user stays connected this long after a heartbeat
    static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    readonly Dictionary<int, Account> accounts = new();
    readonly string secretKey = RandomNumberGenerator.GetString("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789", 16);
    readonly Dictionary<string, Func<NameValueCollection, object>> endpoints;

    public Api()
    {
        endpoints = new()
        {
            ["signup.php"] = Signup, ["login.php"] = Login, ["auto_login.php"] = AutoLogin,
            ["forgot_password.php"] = ForgotPassword, ["heartbeat.php"] = Heartbeat, ["logout.php"] = Logout,
            ["get_xp.php"] = GetXp, ["save_xp.php"] = SaveXp, ["reset_field.php"] = ResetField,
            ["get_field.php"] = GetField, ["ajouter_formulaire.php"] = AddForm, ["getSecretKey.php"] = GetSecretKey,
        };
    }

    public bool Knows(string endpoint) => endpoints.ContainsKey(endpoint);

    // Runs one endpoint; every answer is JSON, errors as {"status":"error","message":...}.
    public (byte[] body, string outcome) Handle(string endpoint, NameValueCollection form)
    {
        object answer; string outcome;
        lock (accounts)
        {
            try { answer = endpoints[endpoint](form); outcome = "ok"; }
            catch (ApiError e) { answer = new { status = "error", message = e.Message }; outcome = "error: " + e.Message; }
        }
        return (JsonSerializer.SerializeToUtf8Bytes(answer, Json), outcome);
    }

    static string Need(NameValueCollection f, string name) =>
        string.IsNullOrWhiteSpace(f[name]) ? throw new ApiError("Champ manquant : " + name) : f[name];

    Account User(NameValueCollection f) =>
        int.TryParse(f["id"], out int id) && accounts.TryGetValue(id, out var a) ? a : throw new ApiError("Utilisateur introuvable");

    Account ByEmail(string email) =>
        accounts.Values.FirstOrDefault(a => a.Email.Equals(email.Trim(), StringComparison.OrdinalIgnoreCase));

    static bool Connected(Account a) => a.Session && Environment.TickCount64 - a.LastSeen < ConnectedForMs;

    static byte[] Hash(string password, byte[] salt) =>
        Rfc2898DeriveBytes.Pbkdf2(password, salt, 10_000, HashAlgorithmName.SHA256, 32);

    static object UserJson(Account a) =>
        new { id = a.Id, email = a.Email, pseudo = a.Pseudo, xp = a.Xp, fb = a.Fb, insta = a.Insta, form = a.Form, steamID = a.SteamId };

    static ref bool Flag(Account a, string field)
    {
        switch (field)
        {
            case "fb": return ref a.Fb;
            case "insta": return ref a.Insta;
            case "form": return ref a.Form;
            default: throw new ApiError("Champ invalide");
        }
    }

    object StartSession(Account a, string message)
    {
        if (Connected(a)) throw new ApiError("Utilisateur déjà connecté");
        a.Session = true;
        a.LastSeen = Environment.TickCount64;
        return new { status = "ok", message, user = UserJson(a) };
    }

    object Signup(NameValueCollection f)
    {
        string email = Need(f, "email").Trim(), password = Need(f, "password"), pseudo = Need(f, "pseudo").Trim();
        if (!email.Contains('@')) throw new ApiError("Email invalide");
        if (ByEmail(email) != null) throw new ApiError("Email déjà utilisé");
        var a = new Account { Id = accounts.Count + 1, Email = email, Pseudo = pseudo, Salt = RandomNumberGenerator.GetBytes(16) };
        a.PasswordHash = Hash(password, a.Salt);
        accounts[a.Id] = a;
        return new { status = "ok", message = "Compte créé", user = UserJson(a) };
    }

    object Login(NameValueCollection f)
    {
        var a = ByEmail(Need(f, "email"));
        string password = Need(f, "password");
        if (a == null || !CryptographicOperations.FixedTimeEquals(Hash(password, a.Salt), a.PasswordHash))
            throw new ApiError("Identifiants invalides");
        return StartSession(a, "Connexion réussie");
    }

    object AutoLogin(NameValueCollection f) => StartSession(User(f), "Connexion automatique réussie");

    object ForgotPassword(NameValueCollection f)
    {
        if (ByEmail(Need(f, "email")) == null) throw new ApiError("Email inconnu");
        return new { status = "ok", message = "Email de réinitialisation envoyé" };
    }

    object Heartbeat(NameValueCollection f)
    {
        var a = User(f);
        if (!Connected(a)) throw new ApiError("Utilisateur non connecté");
        a.LastSeen = Environment.TickCount64;
        return new { status = "ok" };
    }

    object Logout(NameValueCollection f)
    {
        User(f).Session = false;
        return new { status = "ok" };
    }

    object GetXp(NameValueCollection f) => new { status = "ok", xp = User(f).Xp };

    object SaveXp(NameValueCollection f)
    {
        var a = User(f);
        if (!int.TryParse(Need(f, "xp"), out int xp) || xp < 0) throw new ApiError("XP invalide");
        a.Xp = xp;
        return new { status = "ok", message = "XP mis à jour" };
    }

    object ResetField(NameValueCollection f)
    {
        ref bool flag = ref Flag(User(f), Need(f, "field"));
        if (!flag) throw new ApiError("Bonus déjà réclamé");
        flag = false;
        return new { status = "ok" };
    }

    object GetField(NameValueCollection f)
    {
        string field = Need(f, "field");
        return new { status = "ok", field, value = Flag(User(f), field) ? 1 : 0 };
    }

    object AddForm(NameValueCollection f)
    {
        var a = User(f);
        a.Forms.Add(Enumerable.Range(1, 5).Select(i => Need(f, "question" + i)).ToArray());
        return new { status = "ok", message = "Formulaire enregistré" };
    }

    object GetSecretKey(NameValueCollection f)
    {
        Need(f, "authToken");
        return new { status = "ok", secretKey };
    }
}
