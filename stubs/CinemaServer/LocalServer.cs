// Stand-in for the servers the Cinema scene calls (country lookup and playlist): a local HTTP server.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

namespace CinemaServer
{
    // Stand-in for the servers the Cinema scene calls (the country lookup and the playlist host): serves the
    // files under Root by their URL path on 127.0.0.1 (the web-request stand-in sends every URL's host here). The
    // lookup's answer (Root/geo) gets its "country" from the Country setting when that is set.
    public static class LocalServer
    {
        static readonly string DefaultRoot = Path.Combine(AppContext.BaseDirectory, "CinemaServer", "Data");
        public static string Root = DefaultRoot;
        public static string Country;
        static HttpListener listener;
        static int port;

        public static string Host
        {
            get { return "127.0.0.1:" + port; }
        }

        // A fresh run: default data and country (the PLAYER_COUNTRY environment variable), and the server up.
        public static void Reset()
        {
            Root = DefaultRoot;
            Country = Environment.GetEnvironmentVariable("PLAYER_COUNTRY");
            Start();
        }

        public static void Start()
        {
            if (listener != null)
            {
                return;
            }
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            listener = new HttpListener();
            listener.Prefixes.Add("http://" + Host + "/");
            listener.Start();
            HttpListener serving = listener;
            System.Threading.Tasks.Task.Run(() => Serve(serving));
        }

        public static void Stop()
        {
            listener?.Close();
            listener = null;
        }

        static async System.Threading.Tasks.Task Serve(HttpListener serving)
        {
            while (serving.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await serving.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        static void Answer(HttpListenerContext context)
        {
            string root = Path.GetFullPath(Root) + Path.DirectorySeparatorChar;
            string file = Path.GetFullPath(Path.Combine(root, context.Request.Url.AbsolutePath.TrimStart('/')));
            byte[] body = new byte[0];
            if (!file.StartsWith(root) || !File.Exists(file))
            {
                context.Response.StatusCode = 404;
            }
            else if (file == root + "geo" && !string.IsNullOrEmpty(Country))
            {
                JsonNode geo = JsonNode.Parse(File.ReadAllText(file));
                geo["country"] = Country;
                body = Encoding.UTF8.GetBytes(geo.ToJsonString());
            }
            else
            {
                body = File.ReadAllBytes(file);
            }
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
