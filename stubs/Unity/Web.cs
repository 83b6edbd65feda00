// Stand-in for UnityEngine.Networking (UnityWebRequest, WWWForm): real HTTP through HttpClient.
// Setting GOGYO_HOSTS maps hosts to addresses on this machine, e.g.
// "game-api.example=http://127.0.0.1:8080,menu-content.example=http://127.0.0.1:8080".
// A host that is not mapped is never reached: the request fails as with no network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value ?? ""));
        public void AddField(string name, int value) => AddField(name, value.ToString());
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = Array.Empty<byte>();
        public string text => System.Text.Encoding.UTF8.GetString(data);
    }
    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        static int pending;
        /// <summary>Requêtes en cours (le moteur attend un peu entre deux images quand il y en a).</summary>
        public static int Pending => pending;
        /// <summary>La table des hôtes (réglage GOGYO_HOSTS, ou fixée par les tests).</summary>
        public static Dictionary<string, string> Hosts = ParseHosts(Environment.GetEnvironmentVariable("GOGYO_HOSTS"));

        public static Dictionary<string, string> ParseHosts(string s) =>
            (s ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
                .ToDictionary(p => p[0].Trim(), p => p[1].Trim().TrimEnd('/'));

        public string url { get; }
        public string method { get; }
        readonly WWWForm form;
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        /// <summary>
        /// This stub ignores this field, and every request uses the client's fixed 10-second
        /// timeout instead; Unity aborts a request after this many seconds when it is nonzero.
        /// </summary>
        public int timeout;
        public bool isDone { get; private set; }

        UnityWebRequest(string url, string method, WWWForm form) { this.url = url; this.method = method; this.form = form; }
        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET", null);
        public static UnityWebRequest Post(string url, WWWForm form) => new UnityWebRequest(url, "POST", form);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            Interlocked.Increment(ref pending);
            Task.Run(async () =>
            {
                try
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable) throw new HttpRequestException("Cannot resolve destination host");
                    var uri = new Uri(url);
                    if (!Hosts.TryGetValue(uri.Host, out var target)) throw new HttpRequestException("Cannot resolve destination host");
                    var real = target + uri.PathAndQuery;
                    using var msg = new HttpRequestMessage(method == "POST" ? HttpMethod.Post : HttpMethod.Get, real);
                    if (form != null) msg.Content = new FormUrlEncodedContent(form.fields);
                    using var resp = await client.SendAsync(msg);
                    responseCode = (long)resp.StatusCode;
                    downloadHandler.data = await resp.Content.ReadAsByteArrayAsync();
                    if (resp.IsSuccessStatusCode) result = Result.Success;
                    else { result = Result.ProtocolError; error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase; }
                }
                catch (Exception e)
                {
                    result = Result.ConnectionError;
                    error = e is TaskCanceledException ? "Request timeout" : e.Message;
                }
                finally
                {
                    Interlocked.Decrement(ref pending);
                    isDone = true;
                    op.progress = 1f;
                    op.isDone = true;
                }
            });
            return op;
        }

        /// <summary>
        /// This stub drops the header and never sends it, unlike Unity, which adds the header to
        /// the request.
        /// </summary>
        public void SetRequestHeader(string name, string value) { }
        /// <summary>
        /// This stub does nothing here, unlike Unity, which releases the request's native
        /// resources.
        /// </summary>
        public void Dispose() { }
    }
}
