// Stand-in for the ad server: sessions, heartbeats, units and their content, on 127.0.0.1 at a free
// port. Its ads are in ads.json and their files in content/.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace AdServer {
    public sealed class Server : IDisposable {
        private record Ad(string group, int ratioId, int ContentType, int Type, string Url, string VideoUrl);

        private HttpListener listener = new HttpListener();

        private string[] keys;

        private object settings;

        private List<Ad> ads = JsonSerializer.Deserialize<List<Ad>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ads.json")));

        private HashSet<string> tokens = new HashSet<string>();

        private int next;

        public string url;

        public int heartbeats;

        public Server(string[] keys, float timeoutDuration, float heartbeatDelay) {
            this.keys = keys;
            settings = new { timeoutDuration, heartbeatDelay };
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = String.Format("http://127.0.0.1:{0}/", ((IPEndPoint)probe.LocalEndpoint).Port);
            probe.Stop();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(Listen);
        }

        public void EndSessions() {
            lock (tokens) {
                tokens.Clear();
            }
        }

        public void Dispose() {
            listener.Close();
        }

        private async Task Listen() {
            while (listener.IsListening) {
                HttpListenerContext context = await listener.GetContextAsync();

                lock (tokens) {
                    Answer(context.Request.Url.AbsolutePath.Trim('/'), HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd()), context.Response);
                }
            }
        }

        private void Answer(string path, NameValueCollection form, HttpListenerResponse response) {
            bool live = tokens.Contains(form["token"]);
            string file = Path.Combine(AppContext.BaseDirectory, path);
            object answer = null;
            response.StatusCode = 404;

            if (path == "session") {
                string accessToken = keys.Contains(form["key"]) ? Guid.NewGuid().ToString() : null;

                if (accessToken != null) {
                    tokens.Add(accessToken);
                }

                answer = new { isActive = accessToken != null, accessToken, settings };
            }
            else if (path == "heartbeat") {
                heartbeats++;
                response.StatusCode = live ? 200 : 401;
            }
            else if (path == "unit" && live) {
                // Round robin: the first ad of that group and ratio after the last one served.
                Ad ad = ads.Skip(next).Concat(ads).FirstOrDefault((Ad a) => a.group == form["groupId"].Split('-')[0] && a.ratioId.ToString() == form["ratioId"]);
                next = ads.IndexOf(ad) + 1;
                answer = ad == null ? null : new { id = Guid.NewGuid().ToString(), resourceData = new { ad.ContentType, ad.Type, Url = url + "content/" + ad.Url, VideoUrl = url + "content/" + ad.VideoUrl } };
            }
            else if (path.StartsWith("content/") && File.Exists(file)) {
                response.StatusCode = 200;
                response.OutputStream.Write(File.ReadAllBytes(file));
            }

            if (answer != null) {
                response.StatusCode = 200;
                response.OutputStream.Write(JsonSerializer.SerializeToUtf8Bytes(answer));
            }

            response.Close();
        }
    }
}
