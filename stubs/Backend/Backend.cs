// Stands in for the servers the game talks to: the maker's remote configuration (config.json beside this file, with
// "$BACKEND" replaced by this server's base URL), geocoding (CSV "ip,cc,region,city,lat,lon,zip") and rate-us form,
// Google Analytics (the analytics collector: Measurement Protocol hits) and Sentry (the error reporter: store API).
// An HTTP server on 127.0.0.1 at a free port; what it receives is kept in the lists below (lock a list to read it
// while the server runs) and printed, a line per item ("backend: hit ...", "backend: error report ...",
// "backend: rate-us form ...").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Stubs {
  public class Backend {
    /// Every request, "METHOD /path?query".
    public readonly List<string> requests = new List<string>();
    /// Analytics hits (POST /collect body or GET /collect query), as fields.
    public readonly List<Dictionary<string, string>> hits = new List<Dictionary<string, string>>();
    /// Error reports (POST /api/<project>/store/), "X-Sentry-Auth header\nJSON body".
    public readonly List<string> errorReports = new List<string>();
    /// Rate-us form posts (POST /rate-us), as fields.
    public readonly List<Dictionary<string, string>> rateUsPosts = new List<Dictionary<string, string>>();
    /// Country code that geocoding gives the requester (this machine).
    public string country = "US";
    /// The configuration file served at /config.
    public string configFile = Path.Combine(AppContext.BaseDirectory, "config.json");

    HttpListener listener;
    public string url { get; private set; }

    /// Starts serving; returns the base URL, e.g. "http://127.0.0.1:40123".
    public string start() {
      var probe = new TcpListener(IPAddress.Loopback, 0);
      probe.Start();
      var port = ((IPEndPoint) probe.LocalEndpoint).Port;
      probe.Stop();
      url = "http://127.0.0.1:" + port;
      listener = new HttpListener();
      listener.Prefixes.Add(url + "/");
      listener.Start();
      Task.Run(async () => {
        while (listener.IsListening) {
          HttpListenerContext ctx;
          try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
          _ = Task.Run(() => serve(ctx));
        }
      });
      return url;
    }

    public void stop() => listener?.Close();

    void serve(HttpListenerContext ctx) {
      var req = ctx.Request;
      var path = req.Url.AbsolutePath;
      string body;
      using (var r = new StreamReader(req.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
      add(requests, req.HttpMethod + " " + req.Url.PathAndQuery);
      var status = 200;
      string answer = "", type = "text/plain";
      try {
        if (path == "/config") {
          answer = File.ReadAllText(configFile).Replace("$BACKEND", url);
          type = "application/json";
        }
        else if (path == "/geo") answer = $"\"{req.RemoteEndPoint.Address}\",\"{country}\",\"\",\"\",\"\",\"\",\"\"";
        else if (path == "/collect") {
          var hit = fields(req.HttpMethod == "POST" ? body : req.Url.Query.TrimStart('?'));
          add(hits, hit);
          Console.WriteLine($"backend: hit {hit.GetValueOrDefault("t")} " +
            string.Join("/", new[] { "ec", "ea", "el", "cd" }.Where(hit.ContainsKey).Select(k => hit[k])));
        }
        else if (path.StartsWith("/api/") && path.EndsWith("/store/")) {
          add(errorReports, req.Headers["X-Sentry-Auth"] + "\n" + body);
          Console.WriteLine("backend: error report " + JsonDocument.Parse(body).RootElement.GetProperty("message").GetString().Split('\n')[0]);
        }
        else if (path == "/rate-us") {
          var post = fields(body);
          add(rateUsPosts, post);
          Console.WriteLine("backend: rate-us form " + post.GetValueOrDefault("data"));
        }
        else status = 404;
      }
      catch (Exception e) {
        status = 500;
        answer = e.Message;
      }
      var bytes = Encoding.UTF8.GetBytes(answer);
      ctx.Response.StatusCode = status;
      ctx.Response.ContentType = type;
      ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
      ctx.Response.Close();
    }

    static void add<A>(List<A> list, A a) { lock (list) list.Add(a); }

    /// "a=1&b=x+y" -> {a: "1", b: "x y"}.
    public static Dictionary<string, string> fields(string form) {
      var d = new Dictionary<string, string>();
      foreach (var kv in form.Split('&').Where(s => s != "").Select(s => s.Split(new[] { '=' }, 2)))
        d[unescape(kv[0])] = kv.Length > 1 ? unescape(kv[1]) : "";
      return d;
    }

    static string unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
  }
}
